/*
 * Process entry point plus a set of private test routines. Main sets process-wide HTTP settings,
 * registers the configuration factories, and reads command-line flags that choose console or
 * service mode and the database address and credentials. In cloud mode it moves configuration into
 * the database and stops the process if the database cannot be reached. It then either starts
 * PrinterManagerApplication in the console or hands PrinterManagerService to the service runtime.
 * Each test routine drives one subsystem (raw printing, XPS, PostScript or PCL XL analysis, stream
 * encryption or SNMP) against fixed files or devices and prints what comes back.
 */
using quaravan.PrinterManager.DB;
using quaravan.PrinterManager.Log;
using quaravan.PrinterManager.Misc;
using quaravan.PrinterManager.Monitor;
using quaravan.PrinterManager.Service;
using quaravan.ToolBox.Common;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Text;
using System.Threading;

namespace quaravan.PrinterManager
{
    class Program
    {
        /// <summary>
        /// Fills a ReleaseJobInfo by hand for a raw-port job, with matching device and header types
        /// and the PCLXL language, and passes it with the device address to
        /// RawPrint.ChangeHeaderAndSend.
        /// </summary>
        private static void PrintTest()
        {
            string device = "192.168.1.106";

            ToolBox.Misc.ReleaseJobInfo releaseJobInfo = new quaravan.ToolBox.Misc.ReleaseJobInfo();

            releaseJobInfo.Size = 34201L;
            releaseJobInfo.ConnectionType = DeviceConnectionType.Raw;
            releaseJobInfo.Copies = "1";
            releaseJobInfo.DeviceIP = device;
            releaseJobInfo.DeviceType = DeviceType.Hp;
            releaseJobInfo.DirectRawOrIppPrint = false;
            releaseJobInfo.FileName = "K7E00001.SPL";
            releaseJobInfo.JobID = "12345678";
            releaseJobInfo.Keep = true;
            releaseJobInfo.NewJobName = "Test_12345678";
            releaseJobInfo.NewLdapName = "bririTo.1000";
            releaseJobInfo.NewUserLogin = "h.test";
            releaseJobInfo.OriginalDuplex = EbxDuplexMode.Simplex;
            releaseJobInfo.Pjl = PrintJobLanguage.PCLXL;
            releaseJobInfo.PjlHeaderType = PjlHeaderType.Hp;
            releaseJobInfo.RawPort = 9100;
            releaseJobInfo.SetColor = "";
            releaseJobInfo.SetCopies = "";
            releaseJobInfo.SetDuplex = EbxDuplexMode.Simplex;
            // Copies and duplex are given again inside the nested parameter block, as an int and a
            // bool, separate from the string Copies and the duplex enums set above.
            releaseJobInfo.Hp = new ToolBox.Misc.ReleaseJobInfo.HpPrintParameters();
            releaseJobInfo.Hp.HpAdminPass = "<HP_ADMIN_PASSWORD>";
            releaseJobInfo.Hp.HpOxpPort = 80;
            releaseJobInfo.Hp.HpOxpSsl = false;
            releaseJobInfo.Hp.uiContextId = string.Empty;
            releaseJobInfo.Hp.HpColorMode = string.Empty;
            releaseJobInfo.Hp.copies = 1;
            releaseJobInfo.Hp.duplex = false;            

            quaravan.PrinterManager.Printing.RawPrint.ChangeHeaderAndSend(device, releaseJobInfo);
        }


        /// <summary>
        /// Marks the job as IPP and runs AnalyseXps over the .IPP file that EncryptTest writes,
        /// then prints the page counts, copies, duplex mode, format and XPS user name it found.
        /// </summary>
        private static void XpsTest()
        {
            PrintJobInfo printJob = new PrintJobInfo();
            printJob.DocumentName = "Test";
            printJob.IsIpp = true;


            AnalyseXps analyser = new AnalyseXps(@"C:\Windows\System32\spool\PRINTERS\foto_copies_3_A3.IPP", printJob);

            var analysis = analyser.Analyse();

            Console.WriteLine("BwPages=" + analysis.BwPages);
            Console.WriteLine("ColorPages=" + analysis.ColorPages);
            Console.WriteLine("TotalPages=" + analysis.TotalPages);
            Console.WriteLine("Copies=" + analysis.Copies);
            Console.WriteLine("Duplex=" + analysis.DuplexMode);
            Console.WriteLine("Format=" + analysis.Format);
            Console.WriteLine("XpsUsername=" + analysis.XpsUsername);
        }


        private static void DecryptTest()
        {
            try
            {
                FileStream fsOut;
                // GetCsDecrypt opens the encrypted file and returns a decrypting stream, handing
                // back the underlying FileStream through fsOut so it can be closed after the using
                // block.
                using (var csDecrypt = quaravan.PrinterManager.Misc.Tools.GetCsDecrypt(@"C:\Windows\System32\spool\PRINTERS\virtual\J5800001.IPP", out fsOut))
                {
                    byte[] result = new byte[256];
                    int i = 0;
                    int count = 0;
                    bool firstRead = true;
                    // Read returns 0 only at the end of the stream, so count ends as the total
                    // number of decrypted bytes; it is printed after every chunk and once more at
                    // the end.
                    while ((i = csDecrypt.Read(result, 0, result.Length)) > 0)
                    {
                        count += i;

                        if (firstRead)
                        {
                            // Only the first chunk is decoded as text, with the system's default
                            // code page, for a quick look at the start of the decrypted data.
                            Console.WriteLine(Encoding.Default.GetString(result));
                            firstRead = false;
                        }

                        Console.WriteLine(count);
                    }
                    Console.WriteLine(count);
                }
                // Closed in its own empty catch so an error here does not reach the outer handler
                // and print as a test failure.
                try { fsOut.Close(); } catch (Exception) { }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }


        /// <summary>
        /// Copies the plain spool file into the encrypted .IPP file that XpsTest reads, streaming
        /// it through the stream from GetCsEncrypt in 256-byte chunks.
        /// </summary>
        private static void EncryptTest()
        {
            try
            {
                FileStream fsIn = new FileStream(@"C:\Windows\System32\spool\PRINTERS\foto_copies_3_A3.SPL", FileMode.Open);

                string outPath = @"C:\Windows\System32\spool\PRINTERS\foto_copies_3_A3.IPP";
                FileStream fsOut;

                byte[] buf = new byte[256];
                int i;

                using (var csEncrypt = Tools.GetCsEncrypt(outPath, out fsOut))
                {
                    while ((i = fsIn.Read(buf, 0, buf.Length)) > 0)
                    {
                        // Writes only the i bytes just read, so a last partial chunk, say 100 of
                        // 256, does not push stale bytes from the previous read into the output.
                        csEncrypt.Write(buf, 0, i);
                    }
                    // fsIn is closed here and again below; the second close and the close of fsOut
                    // each sit in an empty catch, so neither can reach the outer handler.
                    fsIn.Close();
                }

                try { fsIn.Close(); } catch (Exception) { }
                try { fsOut.Close(); } catch (Exception) { }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Builds an SnmpMini for a fixed device and prints the result of its single query.
        /// </summary>
        private static void SnmpTest()
        {
            quaravan.PrinterManager.Misc.SnmpMini snmp = new quaravan.PrinterManager.Misc.SnmpMini("192.168.1.101");
            Console.WriteLine(snmp.GetSolvimexOrEsf());
        }

        /// <summary>
        /// Runs PmUtils.AnalyzePostscript on a saved spool file for a non-IPP job with spooler id
        /// 123, then holds the thread for ten seconds.
        /// </summary>
        private static void AnaylsePostscript()
        {
            string file = @"c:\tmp\N6J000M1.SPL_2023_06_19__15_43_24_2859";
            var printJob = new quaravan.ToolBox.Misc.PrintJobInfo() { IsIpp = false, WinSpoolerID = 123 };
            PmUtils.AnalyzePostscript(file, printJob);

            System.Threading.Thread.Sleep(10000);
        }

        /// <summary>
        /// Runs LocalDeepPclXlParser on each listed file and prints, per file, the page counts,
        /// copies, format, duplex mode and speed, then the total time for the whole list.
        /// </summary>
        private static void ParsePclXlTest()
        {
            System.Threading.Thread.Sleep(1000);
            string[] hpFiles = new string[1] {
                 @"C:\Windows\System32\spool\PRINTERS\test_hp.SPL",
            };


            // swGess spans the whole list while sw restarts for each file, so TotalTime also
            // includes the console output between files.
            Stopwatch swGess = new Stopwatch();
            swGess.Start();
            foreach (var item in hpFiles)
            {
                Stopwatch sw = new Stopwatch(); 
                sw.Start();
                var result = (new quaravan.PrinterManager.Monitor.LocalDeepPclXlParser(item, new ToolBox.Misc.PrintJobInfo() { IsIpp = false, WinSpoolerID = 123 })).GetDeepAnalysisResult();


                Console.WriteLine(item);
                Console.WriteLine("Total/Bw/Color=" + result.TotalPages + "/" + result.BwPages + "/" + result.ColorPages);
                // Copies is nullable and is printed only when the parser found a copy count.
                if (result.Copies.HasValue)
                {
                    Console.WriteLine("Copies=" + result.Copies);
                }
                Console.WriteLine("Format=" + result.Format + " (" + result.DuplexMode.ToString() + ")");
                // Length / 1024 is integer division, giving whole KiB before the cast; dividing by
                // milliseconds gives KiB per ms, which is shown as roughly MB/s. A 10,485,760-byte
                // file parsed in 2000 ms gives 10240 / 2000 = 5.12. An elapsed time of 0 ms yields
                // Infinity or NaN from the double division, not an exception.
                Console.WriteLine("Time=" + sw.Elapsed.ToString() + " --> " + Math.Round((double)(new FileInfo(item).Length / 1024) / sw.ElapsedMilliseconds, 3) + "MB/s");
                Console.WriteLine();
            }
            Console.WriteLine("TotalTime=" + swGess.Elapsed.ToString());
        }

        /// <summary>
        /// Same PostScript analysis as AnaylsePostscript, but prints the counts, copies and duplex
        /// mode from the returned data instead of sleeping.
        /// </summary>
        private static void ParsePostscriptTest()
        {
            var data = Monitor.PmUtils.AnalyzePostscript(@"c:\tmp\N6J000M1.SPL_2023_06_19__15_43_24_2859", new ToolBox.Misc.PrintJobInfo() { IsIpp = false, WinSpoolerID = 111 });
            Console.WriteLine(data.BwPages + ", " + data.ColorPages + ", " + data.Copies + ", " + data.DuplexMode.ToString());
        }

        static void Main(string[] args)
        {
            // Names the main thread through SmallBusiness.GetNameForThread before any other
            // startup step.
            System.Threading.Thread.CurrentThread.Name = ToolBox.Cloud.SmallBusiness.GetNameForThread("Main");

            // Trust all certificates
            ServicePointManager.ServerCertificateValidationCallback += ((sender, cert, chain, sslPolicyErrors) => true);


            // The |= adds TLS 1.1 and 1.2 to the protocols already enabled instead of replacing
            // them; turning off Expect100Continue makes request bodies go out at once, without
            // waiting for a 100-Continue reply.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.Expect100Continue = false;

            // Registers the ConfigPMFactory and ConfigIppFactory instances before Config is first
            // read below.
            DataBase.RegisterConfigPMFactory(new DB.ConfigPMFactory(), new DB.ConfigIppFactory());


            // The logger takes its cloud flag from Config; in cloud mode IsPrinterManager and
            // HasIppServer are set on it as well.
            ToolBox.Logger.Log.CloudMode = Config.CloudMode;
            if (Config.CloudMode)
            {
                ToolBox.Logger.Log.IsPrinterManager = true;
                ToolBox.Logger.Log.HasIppServer = true;
            }

            string dbuser = string.Empty;
            string dbpass = string.Empty;
            int serverPort = 0;

            // Console mode is the default only in cloud mode; otherwise -noservice is the only way
            // to get it, and no flag can switch it back to service mode.
            bool runApp = false;
            if (Config.CloudMode)
            {
                runApp = true; /* can not be a service in cloud mode */
            }
            foreach (var item in args)
            {
                if (item.ToLower() == "-noservice")
                {
                    runApp = true;
                }
                else if (item.ToLower().StartsWith("-mongodb="))
                {
                    // Empty pieces are dropped and exactly two are required, so "-mongodb=" (one
                    // piece) and "-mongodb=a=b" (three pieces) are both ignored.
                    string[] cmd = item.Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    if (cmd.Length == 2)
                    {
                        string host = string.Empty;
                        string port = string.Empty;
                        int iPort = 0;

                        // "db1:27018" gives host db1 and port 27018; "db1" or "a:b:c" leave the
                        // port empty and use the whole text as host; an empty or non-numeric port
                        // falls back to 27017.
                        string[] parts = cmd[1].Split(":".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length == 2)
                        {
                            host = parts[0];
                            port = parts[1];
                        }
                        else
                        {
                            host = cmd[1];
                        }

                        if (!int.TryParse(port, out iPort))
                        {
                            iPort = 27017;
                        }
                        DB.MongoDbClient.SetServerAddress(host, iPort);
                    }
                }
                else if (item.ToLower().StartsWith("-dbport="))
                {
                    string[] cmd = item.Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    if (cmd.Length == 2)
                    {
                        // Always targets the local address; a non-numeric value makes int.Parse
                        // throw, and nothing in Main catches it.
                        serverPort = int.Parse(cmd[1]);
                        DB.MongoDbClient.SetServerAddress("127.0.0.1", serverPort);
                    }
                }
                else if (item.ToLower().StartsWith("-dbuser="))
                {
                    // Because empty pieces are dropped and exactly two are required, a user name
                    // containing "=" is ignored.
                    string[] cmd = item.Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    if (cmd.Length == 2)
                    {
                        dbuser = cmd[1];
                    }
                }
                else if (item.ToLower().StartsWith("-dbpass="))
                {
                    // Splitting into at most two pieces keeps any "=" inside the password, so
                    // "-dbpass=a=b" gives "a=b", while "-dbpass=" gives an empty password.
                    string[] cmd = item.Split("=".ToCharArray(), 2);
                    if (cmd.Length == 2)
                    {
                        dbpass = cmd[1];
                    }
                }
                else if (item.ToLower() == "-issmallbusinesshost")
                {
                    // This flag later decides both the extra setup in the cloud block and which
                    // start method the application uses.
                    ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost = true;
                }
            }

            if (Config.CloudMode)
            {
                // Small-business hosts set the static uid and initialise both configuration
                // factories with the same value before the database check runs.
                if (ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    ToolBox.Cloud.SmallBusiness.StaticUid = "bririTo.system";
                    DB.ConfigPMFactory.InitSmallBusiness("bririTo.system");
                    DB.ConfigIppFactory.InitSmallBusiness("bririTo.system");
                }
                // In cloud mode the process does not continue past this call unless the database
                // is reachable.
                TurnIntoDb(dbuser, dbpass);

                quaravan.PrinterManager.Log.Logger.System().Info("Application was started in CLOUD MODE");


                // The coloured banner is drawn inside a try, so a console error is printed and
                // waits for a key press instead of ending startup.
                try
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("    _______   ____  __  _____");
                    Console.ForegroundColor = ConsoleColor.DarkRed;
                    Console.WriteLine("   / ___/ /  / __ \\/ / / / _ \\");
                    Console.ForegroundColor = ConsoleColor.DarkMagenta;
                    Console.WriteLine("  / /__/ /__/ /_/ / /_/ / // /");
                    Console.ForegroundColor = ConsoleColor.Magenta;
                    Console.WriteLine("  \\___/____/\\____/\\____/____/");
                    Console.WriteLine();
                    Console.ForegroundColor = ConsoleColor.Gray;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("main: " + ex);
                    Console.ReadKey();
                }
            }


            // Console mode: the application starts in this process, and the banner shows the
            // active development flags, product name, cloud marker and bitness.
            if (runApp)
            {
                try
                {
                    PrinterManagerApplication app = new PrinterManagerApplication();
                    if (ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost)
                    {
                        app.StartSmallBusiness();
                    }
                    else
                    {
                        app.Start();
                    }
                    if (Config.DevelopmentMode)
                    {
                        Console.Write("DevelopmentMode");
                    }
                    if (Config.DevelopmentModeIP)
                    {
                        Console.Write(" DevelopmentModeIP");
                    }
                    if (Config.DevelopmentModeAC)
                    {
                        Console.Write(" DevelopmentModeAC");
                    }
                    Console.WriteLine();
                    Console.ForegroundColor = ConsoleColor.White;
                    Console.WriteLine();
                    // IntPtr.Size is 8 in a 64-bit process, so the banner shows x64 there and x86
                    // otherwise.
                    Console.WriteLine("--------- PrinterManager for " + ApplicationInfo.Product.Name + (Config.CloudMode ? " CLOUD " : " ") + "started " + (System.IntPtr.Size == 8 ? "(x64)" : "(x86)") + "---------");
                    Console.WriteLine();
                    Console.ForegroundColor = ConsoleColor.Gray;

                    Thread.Sleep(100);
                }
                catch (Exception ex)
                {
                    // A start failure is printed and waits for a key press before Main returns.
                    Console.WriteLine("main: " + ex);
                    Console.ReadKey();
                }
            }
            else
            {
                // Service mode: ServiceBase.Run blocks until the service stops, so Main returns
                // only after that.
                ServiceBase.Run(new ServiceBase[] { new PrinterManagerService() });
            }
        }



        /// <summary>
        /// Switches configuration to the database, applies credentials, and checks the database
        /// before marking it accessible.
        /// </summary>
        private static void TurnIntoDb(string dbuser, string dbpass)
        {
            Misc.Config.TurnIntoDb();

            // Credentials are applied only when both user and password were given; with only one
            // of them, neither is set.
            if (!string.IsNullOrEmpty(dbuser) && !string.IsNullOrEmpty(dbpass))
            {
                DB.MongoDbClient.SetCredentials(dbuser, dbpass);
            }
            if (MongoDbClient.CheckDbIsAccessible() == false)
            {
                // Ends the whole process with a fixed exit code when the check fails, so
                // IsAccessible is set to true only after a successful check.
                Environment.Exit(11088);
            }
            DB.MongoDbClient.IsAccessible = true;
        }
    }
}
