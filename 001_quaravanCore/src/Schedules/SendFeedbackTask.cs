/*
 * Gathers a usage report and POSTs it as a form-encoded body to a fixed license feedback URL. The
 * report holds the host name, OS and .NET versions, device, queue and user counts, page and job
 * counters, and one server string per monitor. Execute calls FetchDataToSend, which fills a
 * 50-slot string array and turns it into a query string, passing every value through Encrypt. The
 * page, job and size counters it reads from Config are shared with the rest of the application.
 * ResetAllCounters zeroes them in Execute's finally block, so each report covers only the time
 * since the previous run, whether or not that send succeeded. Most collection steps swallow their
 * own errors, so a failed item just leaves its slot empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Security.Cryptography;
using System.Web;
using Microsoft.Win32;
using quaravan.ToolBox.Misc;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;

namespace quaravan.Core.Schedules
{
    class SendFeedbackTask : IScheduleTask
    {
        public string TaskName
        {
            get;
            set;
        }


        /// <summary>
        /// Target of the POST; the request body is the string built by FetchDataToSend.
        /// </summary>
        private const string Address = "https://license.vendor.example/license/feedback";

        /// <summary>
        /// Sends one report; args and taskManuallyExecuted are not read here. Any failure while
        /// building or sending lands in the empty catch, including the device and queue lookups
        /// that sit outside FetchDataToSend's inner try blocks. The finally block still resets the
        /// counters.
        /// </summary>
        public void Execute(Map<string, object> args, bool taskManuallyExecuted)
        {
            try
            {
                // read all the data to send
                string jsonStr = FetchDataToSend();

                // The body is encoded first because ContentLength below must equal this exact byte
                // count.
                byte[] bytesToSend = Encoding.UTF8.GetBytes(jsonStr);


                // build request
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Address);
                req.Method = "POST";
                // Form encoding matches the body's key=value&... layout; each value has already
                // been URL-encoded by Encrypt.
                req.ContentType = "application/x-www-form-urlencoded";
                req.ContentLength = bytesToSend.Length;

                // send request
                Stream requestStream = req.GetRequestStream();
                requestStream.Write(bytesToSend, 0, bytesToSend.Length);
                // Closing the request stream completes the body before GetResponse is called.
                requestStream.Close();

                // get response
                HttpWebResponse res = (HttpWebResponse)req.GetResponse();
                Stream responseStream = res.GetResponseStream();
                StreamReader readStream = new StreamReader(responseStream);

                // read response
                char[] read = new char[256];
                // Reads the response in 256-character chunks until Read returns 0 at the end of
                // the stream.
                int count = readStream.Read(read, 0, 256);
                string str = String.Empty;
                while (count > 0)
                {
                    str += new String(read, 0, count);
                    count = readStream.Read(read, 0, 256);
                }

                readStream.Close();
                responseStream.Close();
                res.Close();
            }
            catch
            {

            }
            finally
            {
                // Runs after success and failure alike, so counts gathered for a failed send are
                // discarded rather than carried into the next report.
                ResetAllCounters();
            }
        }


        /// <summary>
        /// 3DES key and IV for Encrypt, taken as the UTF-8 bytes of fixed strings. TripleDES needs
        /// a 16- or 24-byte key and an 8-byte IV, so any replacement strings must keep those byte
        /// lengths or CreateEncryptor throws.
        /// </summary>
        private readonly Byte[] Key = Encoding.UTF8.GetBytes("REPLACE_WITH_24_BYTE_KEY");
        private readonly Byte[] IV = Encoding.UTF8.GetBytes("IV_PLCHD");

        /// <summary>
        /// Builds the request body from slots of dv in a fixed layout: 0 OS, 1 .NET, 2 to 9 device,
        /// job, printer and user statistics, 10 the server analyser strings, and 11 onward one per
        /// monitor. Unset slots are skipped when the string is assembled.
        /// </summary>
        private string FetchDataToSend()
        {
            string hostname = string.Empty;
            try
            {
                RegistryKey reg;
                reg = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters");
                if (reg != null)
                {
                    hostname += ((string)reg.GetValue("Hostname", ""));
                    hostname = hostname + "@" + (string)reg.GetValue("Domain", "");
                    reg.Close();
                }
            }
            catch { }
            // 50 slots: indexes 0 to 10 are fixed, 11 to 48 take monitor strings, and the monitor
            // loop's cutoff never fills 49.
            string[] dv = new string[50];

            String operatingSystemName = String.Empty;
            try
            {
                // Registry.GetValue takes the full key path, so the hive name from
                // LocalMachine.ToString() is prefixed.
                operatingSystemName = (string)Registry.GetValue(Registry.LocalMachine.ToString() + "\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "ProductName", string.Empty);
            }
            catch
            {
            }

            // Falls back to the framework's version string when ProductName is missing or empty;
            // the service pack is appended only in the registry case.
            if (String.IsNullOrEmpty(operatingSystemName))
            {
                try
                {
                    operatingSystemName = Environment.OSVersion.VersionString;
                }
                catch
                {
                }
            }
            else
            {
                // Get Service Pack information if there is any
                if (!String.IsNullOrEmpty(Environment.OSVersion.ServicePack))
                {
                    operatingSystemName += " " + Environment.OSVersion.ServicePack;
                }
            }

            // IntPtr.Size is the pointer size of the running process, so the suffix reports the
            // process bitness: 8 bytes gives " 64-bit".
            dv[0] = operatingSystemName + (IntPtr.Size == 8 ? " 64-bit" : " 32-bit");

            try
            {
                String frameworkVersion = ".NET";
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP");
                // Appends every NDP subkey that starts with "v", with the "v" removed: subkeys
                // v2.0.50727 and v4 give ".NET 2.0.50727 4". If the key is absent, regKey is null,
                // the loop throws, and dv[1] stays unset.
                foreach (String SubKeyName in regKey.GetSubKeyNames())
                {
                    if (SubKeyName.StartsWith("v"))
                    {
                        frameworkVersion = frameworkVersion + " " + SubKeyName.Substring(1);
                    }
                }
                dv[1] = frameworkVersion;
                regKey.Close();
            }
            catch
            {
            }





            // ebx
            List<IDevice> deviceList = DeviceFactory.GetAllForTypes(new List<DeviceType>() { DeviceType.Ebx, DeviceType.Hp, DeviceType.Esf, DeviceType.Eb3 });
            // deviceList is fetched before this try, so a failure there propagates out of
            // FetchDataToSend and aborts the whole send. Its count covers all four listed device
            // types, while the second number counts only Esf devices.
            try
            {
                dv[2] = string.Format("ebx/esf/assigned/available {0}/{1}/{2}/{3};", deviceList.Count, DeviceFactory.GetAllForType(DeviceType.Esf).Count, DeviceFactory.LicensesAssigned, DeviceFactory.LicensesAvailable);
            }
            catch { }
            // mfp
            try
            {
                // Each counter line reports pages, jobs and average size for one device type and
                // creator pair; ResetAllCounters zeroes the same pairs.
                dv[3] = string.Format("mfp winspool pages/jobs/avarage_size {0}/{1}/{2}", Config.GetPagesCounter(FeedbackDeviceType.Mfp, FeedbackCreatorType.Winspool), Config.GetJobsCounter(FeedbackDeviceType.Mfp, FeedbackCreatorType.Winspool), Config.GetJobSize(FeedbackDeviceType.Mfp, FeedbackCreatorType.Winspool));
            }
            catch
            {
                quaravan.Core.Log.Logger.System().Info(dv[3]);
            }
            // mfp sftp
            try
            {
                dv[4] = string.Format("mfp upload pages/jobs/avarage_size {0}/{1}/{2}", Config.GetPagesCounter(FeedbackDeviceType.Mfp, FeedbackCreatorType.Upload), Config.GetJobsCounter(FeedbackDeviceType.Mfp, FeedbackCreatorType.Upload), Config.GetJobSize(FeedbackDeviceType.Mfp, FeedbackCreatorType.Upload));
            }
            catch
            {
                quaravan.Core.Log.Logger.System().Info(dv[4]);
            }

            // scan copy
            try
            {
                // Copy and scan pages are keyed by job type rather than by device and creator;
                // ResetAllCounters sets both back to 0.
                dv[5] = string.Format("mfp copy/scan {0}/{1}", Config.GetPagesCounter(FeedbackJobType.Copy), Config.GetPagesCounter(FeedbackJobType.Scan));
            }
            catch
            {
                quaravan.Core.Log.Logger.System().Info(dv[5]);
            }

            // printer
            List<IQueue> queueList = QueueFactory.GetAllForType(QueueType.Direct);
            // Like deviceList, queueList is fetched outside a try. Its count is the Direct queues,
            // followed by the Virtual and EbxDirect counts.
            try
            {
                dv[6] = string.Format("printers/virtual/ebxdirect {0}/{1}/{2};", queueList.Count, QueueFactory.GetAllForType(QueueType.Virtual).Count, QueueFactory.GetAllForType(QueueType.EbxDirect).Count);
            }
            catch
            {
                quaravan.Core.Log.Logger.System().Info(dv[6]);
            }


            // winspool printer
            try
            {
                dv[7] = string.Format("printers winspool pages/jobs/avarage_size {0}/{1}/{2}", Config.GetPagesCounter(FeedbackDeviceType.Printer, FeedbackCreatorType.Winspool), Config.GetJobsCounter(FeedbackDeviceType.Printer, FeedbackCreatorType.Winspool), Config.GetJobSize(FeedbackDeviceType.Printer, FeedbackCreatorType.Winspool));
            }
            catch
            {
                quaravan.Core.Log.Logger.System().Info(dv[7]);
            }
            // printer sftp
            try
            {
                dv[8] = string.Format("printers upload pages/jobs/avarage_size {0}/{1}/{2}", Config.GetPagesCounter(FeedbackDeviceType.Printer, FeedbackCreatorType.Upload), Config.GetJobsCounter(FeedbackDeviceType.Printer, FeedbackCreatorType.Upload), Config.GetJobSize(FeedbackDeviceType.Printer, FeedbackCreatorType.Upload));
            }
            catch
            {
                quaravan.Core.Log.Logger.System().Info(dv[8]);
            }

            // users
            try
            {
                // User and login statistics are included only while the server analyser is active;
                // otherwise dv[9] stays unset and is left out.
                if (Config.ServerAnalyserIsActive)
                {
                    ServerAnalyser sa = ServerAnalyser.GetInstance();
                    dv[9] = string.Format("users count {0} logins: ebx/esf/hp/userPortal/mobile/netcard   {1}/{2}/{3}/{4}/{5}/{6}", UserFactory.GetTotalCount(), sa.EbxLogins, sa.EsfLogins, sa.HpLogins, sa.UserPortalLogins, sa.MobileLogins, sa.NetCardLogins);
                }
            }
            catch
            {
                quaravan.Core.Log.Logger.System().Info(dv[9]);
            }

            try
            {
                // DMs&&RMs
                if (Config.ServerAnalyserIsActive)
                {
                    ServerAnalyser sa = ServerAnalyser.GetInstance();
                    // The two analyser strings differ only in the second flag passed to
                    // GetFeedbackString and are reported under the DM and MongoDB labels.
                    dv[10] = "DM->" + sa.GetFeedbackString(false, false) + " MongoDB->" + sa.GetFeedbackString(false, true);

                    // Monitor strings start at slot 11. A monitor whose connection throws is
                    // skipped without using up a slot, so the numbering stays contiguous.
                    int index = 11;
                    foreach (IMonitor monitor in MonitorFactory.GetAll())
                    {
                        try
                        {
                            // Stops before slot 49, so at most 38 monitors (slots 11 to 48) are
                            // reported.
                            if (index >= 49)
                            {
                                break;
                            }
                            quaravan.Core.PrinterManager.PrinterManagerConnector printerManagerConnector = new quaravan.Core.PrinterManager.PrinterManagerConnector(monitor.IpAddress, monitor.Port);

                            string pmFeedback, pmRestApiFeedback;
                            Newtonsoft.Json.Linq.JObject pmJson;
                            printerManagerConnector.GetServerAnalyserStrings(out pmFeedback, out pmRestApiFeedback, out pmJson);

                            dv[index] = "PM->" + pmFeedback + " IppServer->" + pmRestApiFeedback;
                            index++;
                        }
                        catch (Exception)
                        {
                            
                        }
                    }
                    // Clears the analyser's counts for the next period. It is reached only when
                    // the analyser is active and nothing earlier in this outer try has thrown.
                    sa.Reset();
                }
            }
            catch (Exception)
            {
                
            }


            // build string
            StringBuilder sb = new StringBuilder();
            string key = Config.RegistrationKey;
            // A 10-character registration key is grouped 3-4-3. The second insert index counts the
            // first dash, so "ABCDEFGHIJ" becomes "ABC-DEFG-HIJ". Keys of other lengths are sent
            // unchanged.
            if (key.Length == 10)
            {
                key = key.Insert(3, "-").Insert(8, "-");
            }
            // The fixed fields e, v, s, r and h come first, and every value, constants included,
            // goes through Encrypt.
            sb.AppendFormat("e={0}&v={1}&s={2}&r={3}&h={4}", Encrypt("50"), Encrypt(ApplicationInfo.Product.Name + " 5.7.3"), Encrypt("bririTo"), Encrypt(key), Encrypt(hostname));
            for (int i = 0; i < dv.Length; ++i)
            {
                if (!String.IsNullOrEmpty(dv[i]))
                {
                    // Each non-empty slot becomes &d<index>=..., so parameter names keep the slot
                    // index and gaps appear where slots were empty, for example d0, d1, d2, d10.
                    sb.AppendFormat("&d{0}={1}", i, Encrypt(dv[i]));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Encrypts one value with 3DES in CBC mode under the shared Key and IV. It then
        /// Base64-encodes and URL-encodes the result so the +, / and = of Base64 survive in the
        /// form body.
        /// </summary>
        private string Encrypt(string plainText)
        {
            TripleDESCryptoServiceProvider encr = new TripleDESCryptoServiceProvider();
            encr.Mode = CipherMode.CBC;
            MemoryStream memStream = new MemoryStream();
            CryptoStream encrStream = new CryptoStream(memStream, encr.CreateEncryptor(this.Key, this.IV), CryptoStreamMode.Write);
            // Appends one random character with code 0 to 127, which is a single UTF-8 byte.
            // Because the IV is fixed, it changes the ciphertext only from the block that holds it
            // onward.
            byte[] plain = Encoding.UTF8.GetBytes(plainText + ((char)new Random().Next(128)).ToString());
            encrStream.Write(plain, 0, plain.Length);
            // FlushFinalBlock writes the padded last block; memStream is read only after it so the
            // output is complete.
            encrStream.FlushFinalBlock();
            String retVal = Convert.ToBase64String(memStream.ToArray());
            memStream.Close();
            encrStream.Close();
            return HttpUtility.UrlEncode(retVal);
        }

        /// <summary>
        /// Zeroes every counter that FetchDataToSend reads: pages, jobs and average size for the
        /// four device and creator pairs, plus the copy and scan page counts.
        /// </summary>
        private void ResetAllCounters()
        {
            Config.ResetPagesCounter(FeedbackDeviceType.Mfp, FeedbackCreatorType.Winspool);
            Config.ResetPagesCounter(FeedbackDeviceType.Mfp, FeedbackCreatorType.Upload);
            Config.ResetPagesCounter(FeedbackDeviceType.Printer, FeedbackCreatorType.Winspool);
            Config.ResetPagesCounter(FeedbackDeviceType.Printer, FeedbackCreatorType.Upload);

            Config.SetPagesCounter(0, FeedbackJobType.Copy);
            Config.SetPagesCounter(0, FeedbackJobType.Scan);

            Config.ResetJobsCounter(FeedbackDeviceType.Mfp, FeedbackCreatorType.Winspool);
            Config.ResetJobsCounter(FeedbackDeviceType.Mfp, FeedbackCreatorType.Upload);
            Config.ResetJobsCounter(FeedbackDeviceType.Printer, FeedbackCreatorType.Winspool);
            Config.ResetJobsCounter(FeedbackDeviceType.Printer, FeedbackCreatorType.Upload);

            Config.ResetJobSize(FeedbackDeviceType.Mfp, FeedbackCreatorType.Winspool);
            Config.ResetJobSize(FeedbackDeviceType.Mfp, FeedbackCreatorType.Upload);
            Config.ResetJobSize(FeedbackDeviceType.Printer, FeedbackCreatorType.Winspool);
            Config.ResetJobSize(FeedbackDeviceType.Printer, FeedbackCreatorType.Upload);
        }

        public void UpdateAfterExecute(ITask task)
        {
        }
    }
}
