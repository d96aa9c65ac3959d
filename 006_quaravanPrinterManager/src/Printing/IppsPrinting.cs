/*
 * Runs an external ippclient executable, found in a bin folder one level above the application
 * base directory, either to send a file to a printer URL or to ask a printer which IPP version it
 * speaks. Both methods start the tool hidden with redirected output, log its output lines, and
 * poll every 100 ms until it exits or Config.IppsPrintingTimeout milliseconds pass, killing it and
 * throwing on timeout. Print lets that exception, or one for a nonzero exit code, reach the caller
 * and deletes the file only after success. Test catches every exception and always returns a
 * string: a version, "NO IPP" or the exception message.
 */
using quaravan.PrinterManager.Log;
using quaravan.PrinterManager.Misc;
using System;
using System.Diagnostics;
using System.IO;
using System.Timers;

namespace quaravan.PrinterManager.Printing
{
    public class IppsPrinting
    {
        /// <summary>
        /// GetFullPath resolves the appended "..\" to the parent of the base directory, so a base
        /// of C:\app\bin\ gives C:\app\.
        /// </summary>
        internal static readonly string BaseDirectory = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + @"\..\");
        internal static readonly string IppsExe = BaseDirectory + @"bin\ippclient.exe";

        /// <summary>
        /// The file is deleted only after the tool exits with code 0 and debug printing is off; a
        /// timeout or failure throws first, so the file is left in place.
        /// </summary>
        public static void Print(string ip, string url, string filename, string userName)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            bool debug = Config.DebugIppPrint;
            Logger.General("Print").Info(ip, "IPPS Printing of " + filename + " to " + url);
            using (Process proc = new Process())
            {
                proc.StartInfo.FileName = IppsExe;
                // The url goes in unquoted, while filename and userName are quoted with inner
                // quotes escaped, so filename x"y and user u give: url "x\"y" "u".
                proc.StartInfo.Arguments = url + @" """ + EscapeQuotes(filename) + @""" """ + EscapeQuotes(userName) + @"""";
                if (debug)
                {
                    Logger.General("Print").Info(ip, proc.StartInfo.FileName + " " + proc.StartInfo.Arguments);
                }

                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // Standard error is redirected and drained unread, so its output is discarded.
                proc.StartInfo.RedirectStandardError = true;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.UseShellExecute = false;
                // Data is null at end of stream and empty for blank lines; neither is logged.
                proc.OutputDataReceived += (sender, args) =>
                {
                    if (!string.IsNullOrEmpty(args.Data))
                    {
                        Logger.General("Print").Info(ip, "IPPS Printing " + args.Data);
                    }
                };

                proc.Start();
                proc.BeginOutputReadLine();
                proc.BeginErrorReadLine();

                DateTime start = DateTime.Now;
                while (proc.HasExited == false)
                {
                    System.Threading.Thread.Sleep(100);
                    // The timeout counts from just after start and is checked once per 100 ms
                    // sleep, so a 30000 ms setting allows about 300 polls and may overrun by up to
                    // one sleep.
                    if (DateTime.Now - start > TimeSpan.FromMilliseconds(Config.IppsPrintingTimeout))
                    {
                        Logger.General("Print").Error(ip, "Timeout reached (" + Config.IppsPrintingTimeout + " ms) for " + filename);
                        // After Kill the exception leaves the using block, which disposes the
                        // process.
                        proc.Kill();
                        throw new Exception("IPPS printing. Timeout reached (" + Config.IppsPrintingTimeout + " ms) for " + filename);
                    }
                }
                // ExitCode is only valid here because the loop has already seen HasExited become
                // true.
                if (proc.ExitCode != 0)
                {
                    Logger.General("Print").Error(ip, "IPPS printing of " + filename + " failed with exit code " + proc.ExitCode);
                    throw new Exception("IPPS printing of " + filename + " failed with exit code " + proc.ExitCode);
                }
            }

            Logger.General("Print").Info(ip, "IPPS Printing of " + filename + " to " + url + " done in " + sw.ElapsedMilliseconds + " ms");

            if (!debug)
            {
                File.Delete(filename);
                Logger.General("Print").Info(null, "File.Deleted->" + filename);
            }
        }


        /// <summary>
        /// The tool's "identify" output is collected and scanned for a "{ version:" entry; anything
        /// else returns "NO IPP".
        /// </summary>
        public static string Test(string url)
        {
            Logger.General("Test").Info(null, "IPPS testing of " + url);
            string ipp = "NO IPP";
            try
            {
                string result = String.Empty;
                using (Process proc = new Process())
                {
                    proc.StartInfo.FileName = IppsExe;
                    proc.StartInfo.Arguments = "identify " + url;
                    proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    proc.StartInfo.RedirectStandardError = true;
                    proc.StartInfo.RedirectStandardOutput = true;
                    proc.StartInfo.UseShellExecute = false;
                    proc.OutputDataReceived += (sender, args) =>
                    {
                        // Every event appends a newline, even for empty or null data, so each
                        // collected line ends with one and the later newline search after the
                        // marker always finds a match.
                        result += args.Data + Environment.NewLine;
                        if (!string.IsNullOrEmpty(args.Data))
                        {
                            Logger.General("Test").Info(null, "IPPS testing result " + args.Data);
                        }
                    };

                    proc.Start();
                    proc.BeginOutputReadLine();
                    proc.BeginErrorReadLine();

                    DateTime start = DateTime.Now;
                    while (proc.HasExited == false)
                    {
                        System.Threading.Thread.Sleep(100);
                        if (DateTime.Now - start > TimeSpan.FromMilliseconds(Config.IppsPrintingTimeout))
                        {
                            Logger.General("Test").Error(null, "Timeout reached (" + Config.IppsPrintingTimeout + " ms) for testing " + url);
                            proc.Kill();
                            throw new Exception("IPPS testing. Timeout reached (" + Config.IppsPrintingTimeout + " ms) for testing " + url);
                        }
                    }
                    // Waits until the asynchronous output handler has received end of stream.
                    proc.WaitForExit();
                }

                if (!String.IsNullOrEmpty(result))
                {
                    //look for this string: version: 1.1
                    int pos = result.IndexOf("{ version:");
                    String tempipp = String.Empty;
                    if (pos >= 0)
                    {
                        // Example: the line "{ version: '2.0'," leaves " '2.0'," after the marker;
                        // trimming and stripping the leading quote, trailing comma and trailing
                        // quote give "2.0".
                        pos += "{ version:".Length;
                        int posEnd = result.IndexOf(Environment.NewLine, pos);
                        tempipp = result.Substring(pos, posEnd - pos);
                        tempipp = tempipp.Trim();
                        if (tempipp.StartsWith(@"'") || tempipp.StartsWith("\""))
                        {
                            tempipp = tempipp.Substring(1);
                        }
                        if (tempipp.EndsWith(","))
                        {
                            tempipp = tempipp.Substring(0, tempipp.Length - 1);
                        }
                        if (tempipp.EndsWith(@"'") || tempipp.EndsWith("\""))
                        {
                            tempipp = tempipp.Substring(0, tempipp.Length - 1);
                        }

                        // Only a value with at least two dot-separated parts is accepted, and the
                        // whole trimmed text such as "1.1" becomes the result.
                        string[] split = tempipp.Split(new char[] { '.' });
                        if (split.Length > 1)
                        {
                            int majors = -1, minors = -1;
                            int.TryParse(split[0], out majors);
                            int.TryParse(split[1], out minors);
                            if ((majors != -1) && (minors != -1))
                            {
                                ipp = tempipp;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A timeout thrown above also lands here, so Test reports it as text instead of
                // throwing.
                Logger.General("Test").Info(null, "IPPS testing of " + url + " Exception:" + ex.ToString());
                ipp = "Exception: " + ex.Message;
            }

            Logger.General("Test").Info(null, "IPPS testing. Found IPP version: " + ipp + " for URL " + url);
            return ipp;
        }

        /// <summary>
        /// Puts a backslash before each double quote so a value cannot end its quoted command-line
        /// argument early; null is returned unchanged and concatenates as empty text.
        /// </summary>
        private static string EscapeQuotes(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("\"", "\\\"");
        }
    }
}
