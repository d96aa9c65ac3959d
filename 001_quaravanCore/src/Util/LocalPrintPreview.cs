/*
 * Renders one page of a stored print job into a JPEG preview file in the preview directory and
 * returns that file's name, or an empty string when there is no preview. The constructor makes
 * sure the preview directory exists and, on the first construction, starts the PCL converter on a
 * background thread. CreatePreview works out the expected file name for the job's language and
 * returns it early if the file already exists. Otherwise it copies the spool file (decrypting IPP
 * jobs), converts the copy, deletes it and checks the disk for the result. PDF is converted
 * in-process; PCL and PostScript go through an external converter whose standard output is
 * captured. RemovePreview deletes a job's preview files on a background thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.FilePrint;
using quaravan.Core.Log;
using quaravan.ToolBox;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Common;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Util
{
    using PushbackStream = iTextSharp.text.rtf.parser.PushbackStream;
    internal class LocalPrintPreview : PrintPreview
    {
        /// <summary>
        /// These flags are set to true by CreatePreview as soon as it handles a job of that
        /// language. For PCL and PostScript they decide whether the ".enc" suffix is added to the
        /// returned name, and for PCL whether output is piped through PreviewFileWriter.
        /// </summary>
        internal static bool EncryptPCL = false;
        internal static bool EncryptPostScript = false;
        internal static bool EncryptPdf = false;
        /// <summary>
        /// Cleared by the first constructor call that sees it set, so InitConverter is normally
        /// launched once per process.
        /// </summary>
        private static bool init = true;

        /// <summary>
        /// The base receives the job id, name, language and IPP flag; CreatePreview later reads
        /// them through parsingParameters. A failure to create the directory is only logged, so
        /// construction still succeeds.
        /// </summary>
        public LocalPrintPreview(IJob dbJob, string sourceOrNull = null) : base(dbJob.JobId, dbJob.DocumentName, dbJob.PJL, dbJob.IsIpp, sourceOrNull)
        {
            try
            {
                if (!Directory.Exists(Application.PrintPreviewAbsoluteDir))
                {
                    Directory.CreateDirectory(Application.PrintPreviewAbsoluteDir);
                }
            }
            catch (Exception ex)
            {
                Logger.General().Error(dbJob.JobId, "Can't create '" + Application.PrintPreviewAbsoluteDir + "'; Exception=" + ex);
            }


            if (init)
            {
                init = false;
                new Thread(InitConverter) { Name = SmallBusiness.GetNameForThread() }.Start();
            }
        }

        /// <summary>
        /// Starts the PCL converter executable once, with no arguments, hidden and with both output
        /// streams redirected. The process is neither awaited nor disposed here, and a failure to
        /// start it is only logged.
        /// </summary>
        private static void InitConverter()
        {
            try
            {
                new Process { StartInfo = new ProcessStartInfo(Application.Pcl6Exe) { UseShellExecute = false, WindowStyle = ProcessWindowStyle.Hidden, RedirectStandardError = true, RedirectStandardOutput = true } }.Start();
            }
            catch (Exception e)
            {
                Logger.General().Error(null, e);
            }
        }

        /// <summary>
        /// Returns a name relative to the preview directory. It returns "" when previews are
        /// disabled, the language is unknown, the IPP spool file is missing, or conversion left no
        /// file. dpi is passed to the converters as both horizontal and vertical resolution.
        /// </summary>
        public override string CreatePreview(int page, int dpi = 72)
        {
            var sw = new Stopwatch();
            sw.Start();

            var previewAbsoluteDir = Application.PrintPreviewAbsoluteDir;
            if (!Config.EnablePrintPreview)
            {
                if (Config.DebugPrintPreview)
                {
                    Logger.System().Info("Config.EnablePrintPreview=" + Config.EnablePrintPreview);
                }
                return string.Empty;
            }

            var secondPreviewFilename = "";
            string previewFilename, previewFilePath;
            if (Config.DebugPrintPreview)
            {
                Logger.System().Info("DbJobPJL=" + parsingParameters.DbJobPJL);
            }
            // PCL naming: page 3 of job 42 gives "preview_42_0003.jpg". With EncryptPCL set, the
            // returned name becomes "preview_42_0003.jpg.enc", while previewFilePath keeps the
            // bare ".jpg" path that is later handed to PreviewFileWriter.
            if (parsingParameters.DbJobPJL == PrintJobLanguage.PCL || parsingParameters.DbJobPJL == PrintJobLanguage.PCL)
            {
                EncryptPCL = true;
                var pageString = page.ToString("0000");
                previewFilename = "preview_" + parsingParameters.DbJobId + "_" + pageString + ".jpg";
                previewFilePath = previewAbsoluteDir + previewFilename;
                if (EncryptPCL)
                {
                    previewFilename += ".enc";
                }
                if (File.Exists(previewFilePath) || EncryptPCL && File.Exists(previewFilePath + ".enc"))
                {
                    return previewFilename;
                }
            }
            else if (parsingParameters.DbJobPJL == PrintJobLanguage.POSTSCRIPT)
            {
                EncryptPostScript = true;
                var pageString = page.ToString("0000");
                previewFilename = "preview_" + parsingParameters.DbJobId + "_" + pageString + ".jpg";
                // firstPreview always names page 0001. secondPreviewFilename holds the same value
                // as previewFilename and is the name returned for PostScript.
                var firstPreview = "preview_" + parsingParameters.DbJobId + "_0001.jpg";
                secondPreviewFilename = "preview_" + parsingParameters.DbJobId + "_" + pageString + ".jpg";
                if (EncryptPostScript)
                {
                    previewFilename += ".enc";
                    firstPreview += ".enc";
                    secondPreviewFilename += ".enc";
                }

                // A requested page that already exists is returned without running Ghostscript
                // again.
                if (File.Exists(previewAbsoluteDir + secondPreviewFilename) || File.Exists(previewAbsoluteDir + secondPreviewFilename + ".enc"))
                {
                    return secondPreviewFilename;
                }
                // The PostScript run below writes every page of the document in a single pass. If
                // page 1 exists but the requested page does not, the document is shorter than the
                // requested page.
                if (File.Exists(previewAbsoluteDir + firstPreview) || File.Exists(previewAbsoluteDir + firstPreview + ".enc"))
                {
                    return ""; //last preview file exists -> file is only one page
                }
                previewFilePath = previewAbsoluteDir + previewFilename;
            }
            else if (parsingParameters.DbJobPJL == PrintJobLanguage.PDF)
            {
                EncryptPdf = true;
                var pageString = page.ToString("0000");
                // For PDF the name already ends in ".jpg.enc", and previewFilePath points at that
                // same encrypted name. The second existence check looks for an extra ".enc"
                // suffix.
                previewFilename = "preview_" + parsingParameters.DbJobId + "_" + pageString + ".jpg.enc";
                if (File.Exists(previewAbsoluteDir + previewFilename) || File.Exists(previewAbsoluteDir + previewFilename + ".enc"))
                {
                    return previewFilename;
                }
                previewFilePath = previewAbsoluteDir + previewFilename;
            }
            else
            {
                Logger.System().Error("Job '" + parsingParameters.DbJobDocumentName + "' (" + parsingParameters.DbJobId + ") has an unknown PJL type");
                return "";
            }
            try
            {
                var spoolFile = string.Empty;
                string copiedSpoolFile;
                if (parsingParameters.IsIppJob)
                {
                    // IPP spool files are decrypted fully into memory and written next to the
                    // original as ".previewcopy". A missing spool file ends the call with "".
                    // Other failures are only logged, and conversion continues with whatever copy
                    // exists.
                    spoolFile = spoolDir + parsingParameters.DbJobId + ".IPP";
                    copiedSpoolFile = Path.Combine(spoolFile + ".previewcopy");
                    CryptoStream fileCryptoStreamIn = null;
                    MemoryStream decryptedCryptoStream = null;
                    try
                    {
                        if (File.Exists(spoolFile))
                        {
                            fileCryptoStreamIn = Crypter.DecryptCsFile(spoolFile).CryptoStream;
                            decryptedCryptoStream = Crypter.GetDecryptedCryptoStreamAsMemoryStream(fileCryptoStreamIn);
                            using (var fileStream = new FileStream(copiedSpoolFile, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                            {
                                decryptedCryptoStream.WriteTo(fileStream);
                            }
                        }
                        else
                        {
                            Logger.General().Error(parsingParameters.DbJobId, "Job does not exists in '" + spoolDir + "'");
                            return "";
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.General().Error(parsingParameters.DbJobId, e.ToString());
                    }
                    finally
                    {
                        fileCryptoStreamIn?.Dispose();
                        decryptedCryptoStream?.Dispose();
                    }
                }
                else
                {
                    spoolFile = spoolDir + parsingParameters.DbJobId + ".SPL";
                    copiedSpoolFile = spoolFile + ".previewcopy";
                    try
                    {
                        // File.Copy without overwrite throws IOException when an earlier copy is
                        // still present. That exception is logged, and the existing copy is then
                        // used.
                        File.Copy(spoolFile, copiedSpoolFile);
                    }
                    catch (IOException e)
                    {
                        Logger.General().Error(parsingParameters.DbJobId, e.ToString());
                    }
                }
                if (parsingParameters.DbJobPJL == PrintJobLanguage.PDF)
                {
                    using (var fileStream = new FileStream(copiedSpoolFile, FileMode.Open))
                    {
                        // The stream produced for the requested page is copied byte for byte to
                        // previewFilePath.
                        var previewFileStream = SimplePrint.CreatePreviewEncryptedStream(fileStream, page);
                        using (var file = new FileStream(previewFilePath, FileMode.OpenOrCreate))
                        {
                            previewFileStream.CopyTo(file);
                        }
                    }
                }
                else
                {
                    using (var p = new Process())
                    {
                        if (parsingParameters.DbJobPJL == PrintJobLanguage.PCL || parsingParameters.DbJobPJL == PrintJobLanguage.PCL)
                        {
                            p.StartInfo.FileName = Application.Pcl6Exe;
                            if (EncryptPCL)
                            {
                                // Only the requested page is rendered. "-sOutputFile=-" sends the
                                // JPEG to standard output, so it can pass through
                                // PreviewFileWriter before it reaches disk. In the unencrypted
                                // branch the converter writes previewFilePath itself.
                                p.StartInfo.Arguments = "-dNOPAUSE -dFirstPage=" + page + " -dLastPage=" + page + " -sDEVICE=jpeg" + " -r" + dpi + "x" + dpi + @" -sOutputFile=- -sstderr=%stderr """ + copiedSpoolFile + @"""";
                                p.StartInfo.StandardOutputEncoding = Encoding.GetEncoding(1252);
                            }
                            else
                            {
                                p.StartInfo.Arguments = "-dNOPAUSE -dFirstPage=" + page + " -dLastPage=" + page + " -sDEVICE=jpeg" + " -r" + dpi + "x" + dpi + @" -sOutputFile=""" + previewFilePath + @""" """ + copiedSpoolFile + @"""";
                            }
                        }
                        else
                        {
                            p.StartInfo.FileName = Application.Gswin32cExe;
                            // Ghostscript is given no page range, so every page is rendered to
                            // standard output. Standard input is redirected so that the showpage
                            // prompts can be answered from the loop below.
                            p.StartInfo.Arguments = "-sDEVICE=jpeg" + " -r" + dpi + "x" + dpi + @" -q -dBATCH -sOutputFile=%stdout """ + copiedSpoolFile + @"""";
                            p.StartInfo.RedirectStandardInput = true;
                            p.StartInfo.StandardOutputEncoding = Encoding.GetEncoding(1252);
                        }
                        Logger.General().Info(parsingParameters.LogHeader, p.StartInfo.FileName);
                        Logger.General().Info(parsingParameters.LogHeader, p.StartInfo.Arguments);
                        p.StartInfo.UseShellExecute = false;
                        p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        p.StartInfo.RedirectStandardError = true;
                        p.StartInfo.RedirectStandardOutput = true;
                        p.Start();
                        // Reading standard error asynchronously keeps it drained. Without this,
                        // the converter can block on a full error pipe while standard output is
                        // being read.
                        p.BeginErrorReadLine();

                        if (parsingParameters.DbJobPJL == PrintJobLanguage.PCL || parsingParameters.DbJobPJL == PrintJobLanguage.PCL)
                        {
                            Stream standardOutput = p.StandardOutput.BaseStream;
                            PreviewFileWriter previewFileWriter = null;
                            try
                            {
                                // If the converter produced no bytes, for example for a page past
                                // the end, EndOfStreamException skips writing. No preview file is
                                // created, and the final existence check then returns "".
                                standardOutput = CheckStreamIsNotEmpty(standardOutput);
                                if (!Directory.Exists(Application.UploadDirectory))
                                {
                                    Directory.CreateDirectory(Application.UploadDirectory);
                                }
                                previewFileWriter = new PreviewFileWriter(previewFilePath, Application.PrintPreviewAbsoluteDir, EncryptPCL);

                                standardOutput.CopyTo(previewFileWriter.StreamCryptOut);
                            }
                            catch (EndOfStreamException)
                            {
                            }
                            standardOutput.Close();
                            previewFileWriter?.Dispose();
                            try
                            {
                                p.PriorityClass = ProcessPriorityClass.BelowNormal;
                            }
                            catch (Exception)
                            {
                                //Running as a service elevated privileges are needed
                            }
                            // The process gets at most 5 seconds after its output has been
                            // consumed and is then killed regardless. Kill throws once the process
                            // has already exited, which is ignored.
                            p.WaitForExit(5000);
                            try
                            {
                                p.Kill();
                            }
                            catch
                            {
                                // ignored
                            }
                        }
                        else
                        {
                            var outVal = -1;
                            var previewFileNumber = 1;
                            // The page number before ".jpg" or ".jpg.enc" is swapped for a literal
                            // marker, so each page number can be substituted later. For example,
                            // "preview_42_0003.jpg.enc" becomes "preview_42_%d%d%d%d.jpg.enc", and
                            // page 1 is written to "preview_42_0001.jpg.enc". The first file is
                            // always page 0001, whatever page was requested.
                            var match = Regex.Match(previewFilePath, @"_[0-9]{4,}(?=\.jpg(\.enc)?$)");
                            const string format = "_%d%d%d%d";
                            var pathWithUnderline = previewFilePath.Substring(0, match.Index) + format + previewFilePath.Substring(match.Index + match.Length);
                            var csEncrypt = Crypter.GetCsEncrypt(pathWithUnderline.Replace(format, "_" + previewFileNumber.ToString("0000")), out var previewEncrypt);
                            var newLine = false;
                            var newPreviewFile = false;
                            var lastPage = false;
                            var buffer = new List<byte>();
                            string bufferString = null;
                            // Standard output is read one byte at a time and accumulated in
                            // buffer. Each time a CR or LF arrives, the buffered bytes are handled
                            // as one line.
                            while ((outVal = p.StandardOutput.BaseStream.ReadByte()) != -1)
                            {
                                buffer.Add((byte)outVal);
                                if (outVal == 13 || outVal == 10)
                                {
                                    bufferString = Encoding.Default.GetString(buffer.ToArray());
                                    newLine = true;
                                }
                                else if (!newLine)
                                {
                                    continue;
                                }
                                if (!newLine)
                                {
                                    continue;
                                }
                                // The Ghostscript banner line is dropped entirely.
                                if (bufferString.Contains("%%[ ProductName: GPL Ghostscript ]%%"))
                                {
                                    buffer.Clear();
                                    bufferString = null;
                                    newLine = false;
                                    continue;
                                }
                                else if (bufferString.StartsWith("%%[") && bufferString.EndsWith("]%%\n") || bufferString.StartsWith("%%[") && bufferString.EndsWith("]%%\r") || bufferString.StartsWith("%%[Page:") || bufferString.StartsWith("%%[LastPage]%%"))
                                {
                                    if (bufferString.Contains("LastPage"))
                                    {
                                        lastPage = true; //don't open new file; previous page was last page
                                    }
                                    buffer.Clear();
                                    bufferString = null;
                                    newLine = false;
                                    continue;
                                }
                                // After a showpage prompt, the current page file is closed and the
                                // next one is opened under the incremented page number.
                                if (newPreviewFile && !lastPage)
                                {
                                    csEncrypt?.Close();
                                    csEncrypt = Crypter.GetCsEncrypt(pathWithUnderline.Replace(format, "_" + previewFileNumber.ToString("0000")), out previewEncrypt);
                                    newPreviewFile = false;
                                }
                                if (!lastPage)
                                {
                                    // Lines are written unchanged, including their line-ending
                                    // byte.
                                    csEncrypt.Write(buffer.ToArray(), 0, buffer.ToArray().Length);
                                    buffer.Clear();
                                    newLine = false;
                                }

                                // The prompt marks the end of a page. The counter advances, and a
                                // return is sent so that Ghostscript continues with the next page.
                                if (bufferString != null && bufferString.Contains(">>showpage, press <return> to continue<<"))
                                {
                                    previewFileNumber++;
                                    p.StandardInput.WriteLine("\r");
                                    newPreviewFile = true;
                                }
                                if (lastPage)
                                {
                                    csEncrypt?.Close();
                                }
                            }

                            // Closes the last page file once standard output ends, then waits for
                            // Ghostscript to exit.
                            csEncrypt.Close();
                            p.WaitForExit();
                        }
                    }
                }

                if (Config.DebugPrintPreview)
                {
                    Logger.System().Info("Created preview file in " + sw.ElapsedMilliseconds + "ms");
                }

                try
                {
                    // The copy is deleted only after conversion has finished. A deletion failure
                    // is logged and does not affect the result.
                    File.Delete(copiedSpoolFile);
                    Logger.General().Info(copiedSpoolFile, "Removing Copy of the spoolfile as preview was generated  " + copiedSpoolFile);
                }
                catch (IOException e)
                {
                    Logger.General().Error(copiedSpoolFile, "Exception on deleting file " + e);
                }

                // The name is returned only if the file is now on disk. For PostScript this is the
                // requested page, so asking for page 5 of a 3-page document yields "".
                if ((parsingParameters.DbJobPJL == PrintJobLanguage.PCL || parsingParameters.DbJobPJL == PrintJobLanguage.PCL) && (File.Exists(previewFilePath) || EncryptPCL && File.Exists(previewFilePath + ".enc")))
                {
                    return previewFilename;
                }
                if (parsingParameters.DbJobPJL == PrintJobLanguage.POSTSCRIPT && File.Exists(previewAbsoluteDir + secondPreviewFilename))
                {
                    return secondPreviewFilename;
                }
                if (parsingParameters.DbJobPJL == PrintJobLanguage.PDF && File.Exists(previewAbsoluteDir + previewFilename))
                {
                    return previewFilename;
                }
            }
            catch (Exception e)
            {
                Logger.General().Error(parsingParameters.LogHeader, e);
            }
            return "";
        }

        /// <summary>
        /// Peeks at one byte: -1 means the stream ended without data and raises
        /// EndOfStreamException. Otherwise the byte is pushed back so the returned wrapper yields
        /// the whole stream. Callers must read from the returned stream, not the original.
        /// </summary>
        private static Stream CheckStreamIsNotEmpty(Stream inputStream)
        {
            var pushbackStream = new PushbackStream(inputStream);
            var bufferStart = pushbackStream.ReadByte();
            if (bufferStart == -1)
            {
                throw new EndOfStreamException();
            }
            pushbackStream.Unread(bufferStart);
            return pushbackStream;
        }

        /// <summary>
        /// Returns immediately and deletes on a background thread every file in dir matching
        /// "preview_" + jobId + "*". Because the try surrounds the whole loop, the first failed
        /// delete stops the remaining deletions; the error is logged.
        /// </summary>
        public static void RemovePreview(string dir, string jobId)
        {
            new Thread(() =>
            {
                try
                {
                    if (Directory.Exists(dir))
                    {
                        var files = Directory.GetFiles(dir, "preview_" + jobId + "*");
                        foreach (var file in files)
                        {
                            File.Delete(file);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.System().Error(e);
                }
            })
            { Name = SmallBusiness.GetNameForThread() }.Start();
        }
    }
}
