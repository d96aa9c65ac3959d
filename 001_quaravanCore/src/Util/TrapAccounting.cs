/*
 * Turns one trap from a device into an accounting record. ProcessTrap logs the trap and handles
 * login and logout traps by logging them only. For other traps it picks the account name, maps the
 * job type to a record type, and requires a known device of an accepted type. It then finds the
 * user, links an online job named in the document name, and records the page counts. Print-like
 * jobs also get a cost from the user's and device's prices. The private converters turn the trap's
 * numeric string codes into enums and log any code they don't know.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using quaravan.Core.App;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using quaravan.TrapServer;
using quaravan.TrapServer.Server;

namespace quaravan.Core.Util
{
    using Trap = quaravan.TrapServer.Server.Trap;
    /// <summary>
    /// One instance belongs to a single device address. Every method reads its ip field, so the
    /// instance cannot be reused for traps from other devices.
    /// </summary>
    internal sealed class TrapAccounting
    {
        /// <summary>
        /// Set once by the constructor. It is the context of every log line, the Device written
        /// into the record, and the key for finding the device in the database.
        /// </summary>
        private String ip = String.Empty;

        public TrapAccounting(String ip)
        {
            this.ip = ip;
        }

        /// <summary>
        /// Returns without recording anything in these cases: login traps, unknown devices,
        /// rejected device types, users that can't be found, and traps with zero pages. Each of
        /// these is logged, and some also raise a warning event.
        /// </summary>
        public void ProcessTrap(Trap trap)
        {
            Logger.General().Info(ip, "trapID {0}, jobID {1}", trap.LogID, trap.JobID);

            // Job type "8" traps are never accounted. Subtypes "101" and "102" are logged as login
            // and logout, and any other subtype is logged as its raw code.
            if ("8".Equals(trap.JobType)) //process login-traps
            {
                string operation = "";
                if ("101".Equals(trap.JobSubType)) operation = "login";
                else if ("102".Equals(trap.JobSubType)) operation = "logout";
                else operation = trap.JobSubType;
                Logger.General().Info(ip, "username '{0}', operation {1}", trap.Username, operation);
                return;
            }

            string alias = "";

            // With no username in the trap, the account falls back to the user whose OID is
            // Config.AccountingUserSystem. If that lookup throws or finds nobody, alias stays
            // empty and processing still goes on.
            if (String.IsNullOrEmpty(trap.Username))
            {
                Logger.General().Info(ip, "no username in Trap. JobType '{0}', JobSubType '{1}'", trap.JobType, trap.JobSubType);
                IUser rootUser = null;
                try { rootUser = DataBase.UserFactory.FindByOID(Config.AccountingUserSystem); }
                catch (Exception) {}
                if (rootUser != null) {
                    alias = rootUser.Name;
                    Logger.General().Info(ip, "using AccountingUserSystem '{0}'", alias);
                }
            }
            else
            {
                alias = trap.Username;
            }            

            // The mapping comes first so that the job and subtype pairs checked below can override
            // its result.
            RecordType recordType = this.ConvertJobType(trap.JobType);

            // For job type "6" with any subtype except "2", the configured fax-received user
            // replaces whatever alias was chosen above, including a username sent in the trap.
            // This happens only if that user is found.
            if ("6".Equals(trap.JobType) && !"2".Equals(trap.JobSubType)) //fax received
            {
                IUser castingUser = null;
                try { castingUser = DataBase.UserFactory.FindByOID(Config.AccountingUserFaxReceived); }
                catch (Exception) { }
                if (castingUser != null) { alias = castingUser.Name; }
            }

            if ("5".Equals(trap.JobType) && "10".Equals(trap.JobSubType)) //fax send as scan!            
                recordType = RecordType.Print; //bug in firmware: send fax as scannig shows up as print
            // A job of type "1" with subtype "3" would map to Copy, but it is recorded as a scan.
            if ("1".Equals(trap.JobType) && "3".Equals(trap.JobSubType)) //panel scan over printer
                recordType = RecordType.Scan;
            RecordData trapData = new RecordData();
            trapData.Device = ip;
            trapData.DeviceType = RecordDeviceType.Trap; //assume it's a mfp from the beginning
            // The device is looked up by this instance's address, either directly or as a resolved
            // address.
            IDevice device = DataBase.DeviceFactory.FindByIpOrResolvedIp(ip);

            if (device == null)
            {
                Logger.General().Error(ip, "Received trap for unknown device '{0}'. Skipping this trap.", ip);
                EventLogger.Warning("event.trap_accounting.unknown_device", ip);
                return;
            }
            // Generic devices are accepted as they are. Ebx and Eb3 devices pass only while
            // Config.TrapAccountingForEbx is set.
            if (device.Type == DeviceType.SOLVIMEXGENERIC)
            {
                // accept trap accounting for mfp device
                //do nothing --> go on
            }
            else if (device.Type == DeviceType.Ebx || device.Type == DeviceType.Eb3)
            {
                // Ebx and Eb3 devices are only accounted when this option is set; otherwise the
                // trap is dropped with a warning event.
                if (!Config.TrapAccountingForEbx) 
                {
                    Logger.General().Error(ip, "Received trap for e-BridgeX device '{0}'. Enable trap accounting for Ebx with TrapAccountingForEbx = 1.", ip);
                    EventLogger.Warning("event.trap_accounting.ebx_device", ip);
                    return;
                }
            }

            // Drops every device type not accepted above. Ebx and Eb3 devices that got past the
            // setting check also pass here.
            if (device.Type != DeviceType.SOLVIMEXGENERIC && device.Type != DeviceType.Ebx && device.Type != DeviceType.Eb3)
            {
                Logger.General().Error(ip, "Received trap for device '{0}' with unknown deviceType. Skipping this trap.", ip);
                return;
            }

            trapData.Description = device.Description;
            trapData.NameForReport = device.NameForReport;

            // The database lookup by name, alias or UPN comes first. Authentication by name is
            // tried only when that lookup finds no user.
            IUser user = DataBase.UserFactory.FindByNameOrAliasOrUpn(alias, true);

            if (user == null)
            {
                try
                {
                    user = new Authentication().AuthenticateByName(alias, false);
                }
                catch (AuthException authEx)
                {
                    // An AuthException puts its message into the warning event. Any other
                    // exception logs only the alias in the event.
                    Logger.General().Error(ip, "Received trap for unknown user '{0}'. Skipping this trap. {1}", alias, authEx.ToString());
                    EventLogger.Warning("event.trap_accounting.unknown_user", alias + " (" + authEx.Message + ")");
                    return;
                }
                catch (Exception federationEx)
                {
                    Logger.General().Error(ip, "Received trap for unknown user '{0}'. Skipping this trap. {1}", alias, federationEx.ToString());
                    EventLogger.Warning("event.trap_accounting.unknown_user", alias);
                    return;
                }
            }

            trapData.Username = user.Name;
            trapData.UserFullname = user.Fullname;

            trapData.SendingHost = trap.FromIPAddress;

            //search job with DocumentName == online-job-ID --> this is a pull-print online job!
            if (!String.IsNullOrEmpty(trap.DocumentName))
            {
                // The full document name is stored first, so it stays in the record if the job
                // lookup below fails.
                trapData.DocumentName = trap.DocumentName;

                //navigate from DocumentName to DBJob to documentName to recordData

                IJob thejob = null;
                try {
                    // Takes the last 8 characters as the job id and everything before the 9th-last
                    // character as the document name. For example, "Report.pdf_12345678" (19
                    // characters) gives DocumentName "Report.pdf" and job id "12345678". The
                    // separator character itself is never checked. Names of 9 characters or fewer
                    // throw.
                    if (trap.DocumentName.Length <= 9)
                    { throw new Exception("Document name is too short."); }
                    trapData.DocumentName = trap.DocumentName.Substring(0, trap.DocumentName.Length - 9);
                    thejob = DataBase.JobFactory.FindByJobId(trap.DocumentName.Substring(trap.DocumentName.Length - 8)); 
                    if (thejob == null)
                    { throw new Exception("Can't find job in database."); }
                    trapData.JobId = thejob.JobId;
                    trapData.Project = thejob.ProjectName;
                    trapData.Subproject = thejob.SubprojectName;
                    // The job row is deleted once its project data has been copied into the
                    // record. Any failure in this block is only logged at Info level, and the trap
                    // is still recorded without job data.
                    DataBase.JobFactory.Delete(thejob);
                } catch (Exception ex) { Logger.General().Info(ip, "Error while getting DBJob from documentName '{0}'. Exception: '{1}'", trap.DocumentName, ex.Message); }
            }


            // Scans count only OriginalPage. A missing or unparsable value leaves 0, so the trap
            // is skipped. No cost is set on this path.
            if (recordType == RecordType.Scan)
            {
                int originalPages = 0;
                int.TryParse(trap.OriginalPage, out originalPages);
                trapData.ScanPages = originalPages;
                
                if (originalPages > 0)
                {
                    new Accounting(user).RecordTrap(trapData, device, recordType);
                }
                else
                {
                    Logger.General().Info(ip, "0 originalPages (scan). Skipping trap.");
                }              
                
            }
            else if (recordType == RecordType.Fax)
            {
                // Faxes are handled like scans: FaxPages comes from OriginalPage, no cost is set,
                // and zero pages means the trap is skipped.
                int originalPages = 0;
                int.TryParse(trap.OriginalPage, out originalPages);
                trapData.FaxPages = originalPages;

                if (originalPages > 0)
                {
                    new Accounting(user).RecordTrap(trapData, device, recordType);
                }
                else
                {
                    Logger.General().Info(ip, "0 originalPages (fax). Skipping trap.");
                }  
            }
            else
            {
                // Print, copy and unknown job types end up here. The trap carries 20 per-counter
                // slots, and each slot gives one print entry.
                List<RecordData.Print> prints = new List<RecordData.Print>();

                for (int i = 0; i < 20; i++)
                {
                    // A slot is skipped if its page count is null, can't be parsed, or is not
                    // positive. Size, duplex and colour are read from the same index.
                    if (trap.PrintCountPages[i] != null)
                    {
                        int pages = 0;
                        if (int.TryParse(trap.PrintCountPages[i], out pages))
                        {
                            if (pages > 0)
                            {
                                RecordData.Print tmp = new RecordData.Print();
                                tmp.Pages = pages;
                                tmp.Format = ConvertPaperSize(trap.PrintCountPaperSize[i]);
                                tmp.Duplex = IsDuplex(trap.PrintCountDuplex[i]);
                                tmp.ColorMode = ConvertColorMode(trap.PrintCountColorMode[i]);
                                // Color is derived from the colour mode, so both fields always
                                // agree.
                                tmp.Color = tmp.ColorMode.HasColor();

                                prints.Add(tmp);
                            }
                        }
                    }
                }

                // Only when no slot gave pages is a single entry built from the trap's top-level
                // page, size, duplex and colour fields.
                if (prints.Count == 0)
                {
                    Logger.General().Info(ip, "No printPages. Searching now for originalPages.");
                    int originalPages = 0;
                    if (int.TryParse(trap.OriginalPage, out originalPages))
                    {
                        if (originalPages > 0)
                        {
                            RecordData.Print tmp = new RecordData.Print();
                            tmp.Pages = originalPages;
                            tmp.Format = this.ConvertPaperSize(trap.OriginalSize);
                            tmp.Duplex = this.IsDuplex(trap.Duplex);
                            tmp.ColorMode = this.ConvertColorMode(trap.ColorMode);
                            tmp.Color = tmp.ColorMode.HasColor();
                            prints.Add(tmp);
                        }
                    }
                }

                trapData.Prints = prints;

                PriceCalculator calculator = new PriceCalculator();
                // Prices come from both the user and the device.
                PriceCalculator.Prices prices = calculator.GetPrices(user, device);

                int totalCost = 0;
                foreach (RecordData.Print print in prints)
                {
                    // A format counts as large when it is in Config.EbxLargeFormats. This check
                    // applies to every accepted device type, not just Ebx.
                    bool large = Config.EbxLargeFormats.Contains(print.Format);
                    // Each entry adds pages times one price. For example, 3 full-colour A3 pages,
                    // with A3 listed as large, add 3 × FullColorLarge. Then 2 monochrome A4 pages,
                    // with A4 not listed, add 2 × BlackSmall. Unknown colour modes fall to the
                    // default case and are charged at the full-colour rate.
                    switch (print.ColorMode)
                    {
                        case RecordColorMode.GrayScale4bit:
                        case RecordColorMode.GrayScale8bit:
                        case RecordColorMode.Monochrome:
                            totalCost += print.Pages * (large ? prices.BlackLarge : prices.BlackSmall);
                            break;

                        case RecordColorMode.MonoColor:
                        case RecordColorMode.TwinColor:
                            totalCost += print.Pages * (large ? prices.TwinColorLarge : prices.TwinColorSmall);
                            break;
                        case RecordColorMode.ErasableBlue:
                            totalCost += print.Pages * (large ? prices.ErasableBlueLarge : prices.ErasableBlueSmall);
                            break;
                        default:
                            totalCost += print.Pages * (large ? prices.FullColorLarge : prices.FullColorSmall);
                            break;
                    }
                }
                // The cost is the integer sum of the entries' costs. It is set even when prices is
                // empty and nothing gets recorded.
                trapData.Cost = totalCost;

                //Eject record only when there is at least one paper
                if (prints.Count > 0)
                {
                    new Accounting(user).RecordTrap(trapData, device, recordType);
                }
                else
                {
                    Logger.General().Info(ip, "0 pages. Skipping trap.");
                }
            }
        }

        /// <summary>
        /// Unknown job types are logged and return Unknown. Unknown then goes through the print
        /// branch of ProcessTrap like any printed job.
        /// </summary>
        private RecordType ConvertJobType(String jobType)
        {
            switch (jobType)
            {
                case "0": return RecordType.Unknown; //Print Unknown
                case "1": return RecordType.Copy; //Local-Copy (ROR)
                case "2": return RecordType.Print; //Print ok
                case "3": return RecordType.Scan; //Panel Scan
                case "4": return RecordType.Print; //NetworkScan
                case "5": return RecordType.Fax;    //Fax Send
                case "6": return RecordType.Print;  //Fax Receive and Print
                case "7": return RecordType.Fax;    //Paperless-fax-receive, save as PDF
                default:
                    Logger.General().Error(ip, "unknown jobType '{0}'", jobType);
                    return RecordType.Unknown;
            }
        }

        /// <summary>
        /// Only a few codes map to named formats, and "28" also maps to A3. A null value or an
        /// unlisted code reaches the default case, which logs an error and also returns Unknown.
        /// </summary>
        private PaperFormat ConvertPaperSize(String paperSize)
        {
            switch (paperSize)
            {
                case "-2": return PaperFormat.Unknown;  //Unknown non-standard sizes
                case "1": return PaperFormat.A3;
                case "2": return PaperFormat.A4;
                case "3": return PaperFormat.B4;
                case "4": return PaperFormat.B5;
                case "5": return PaperFormat.Letter;
                case "6": return PaperFormat.Tabloid;
                case "7": return PaperFormat.Unknown; //30.48x43.18  --> medias greater than A3/Ledger
                case "8": return PaperFormat.Unknown; //20.32x60.96 / 8x24in
                case "9": return PaperFormat.Legal;  //even if sharp says: Legal.
                case "10": return PaperFormat.Unknown;
                case "11": return PaperFormat.Unknown;
                case "12": return PaperFormat.Unknown;
                case "13": return PaperFormat.Unknown;
                case "14": return PaperFormat.Unknown;
                case "15": return PaperFormat.Unknown; //30.48x43.18 --> medias greater than A3/Ledger
                case "16": return PaperFormat.Unknown;
                case "17": return PaperFormat.Unknown;
                case "18": return PaperFormat.Unknown;
                case "19": return PaperFormat.Unknown;
                case "20": return PaperFormat.Unknown;
                case "21": return PaperFormat.Unknown;
                case "22": return PaperFormat.Unknown;
                case "23": return PaperFormat.Unknown;
                case "24": return PaperFormat.Unknown;
                case "25": return PaperFormat.Unknown;
                case "26": return PaperFormat.Unknown;
                case "27": return PaperFormat.Unknown;
                case "28": return PaperFormat.A3;
                case "29": return PaperFormat.Unknown;   // 8x24in --> medias greater than A3/Ledger (8x24")
                case "30": return PaperFormat.Unknown;
                case "31": return PaperFormat.Unknown;
                case "32": return PaperFormat.Unknown;
                case "33": return PaperFormat.Unknown;
                case "34": return PaperFormat.Unknown;
                case "35": return PaperFormat.Unknown;
                case "36": return PaperFormat.Unknown;
                case "37": return PaperFormat.Unknown;
                case "38": return PaperFormat.Unknown;
                case "39": return PaperFormat.Unknown;
                case "40": return PaperFormat.Unknown;
                case "41": return PaperFormat.Unknown;
                case "42": return PaperFormat.Unknown;
                case "43": return PaperFormat.Unknown;
                case "44": return PaperFormat.Unknown;
                case "45": return PaperFormat.Unknown;
                case "46": return PaperFormat.Unknown;
                case "47": return PaperFormat.Unknown;
                default:
                    Logger.General().Error(ip, "unknown paperSize '{0}'", paperSize);
                    return PaperFormat.Unknown;
            }
        }

        /// <summary>
        /// Code "12" maps to GrayScale8bit, so it is priced at the black rate. Code "15" maps to
        /// MonoColor, so it is priced at the twin-colour rate. Unlisted codes such as "14" are
        /// logged and return Unknown.
        /// </summary>
        private RecordColorMode ConvertColorMode(String pageCountColorMode)
        {
            switch (pageCountColorMode)
            {
                case "0":  //Mono 1Bit
                    return RecordColorMode.Monochrome;
                case "1":  //Mono 8Bit
                    return RecordColorMode.GrayScale8bit;
                case "2":  //Full Color 24Bit
                case "3":  //Full Color 32Bit
                case "4":  //Full Color 48Bit
                case "5":  //Full Color 64Bit
                case "6":  //Full Color 
                    return RecordColorMode.FullColor;
                case "7": return RecordColorMode.TwinColor;
                case "8": return RecordColorMode.Unknown;   //Undetermined 1Bit
                case "9": return RecordColorMode.Unknown;   //Undetermined 8Bit
                case "10": return RecordColorMode.Unknown;  //Undetermined 24Bit
                case "11": return RecordColorMode.Unknown;  //Undetermined 32Bit
                case "12": return RecordColorMode.GrayScale8bit;  //SpotColor 16Bit
                case "13": return RecordColorMode.Unknown;  //Undetermined 16Bit
                case "15": return RecordColorMode.MonoColor; //Erasable 16bit
                case "20": return RecordColorMode.Unknown;  //undetermined 
                default:
                    Logger.General().Error(ip, "unknown colorMode '{0}'", pageCountColorMode);
                    return RecordColorMode.Unknown;
            }
        }

        private Boolean IsDuplex(String pageCountDuplex)
        {
            // Only "2" and "3" mean duplex. Any other value, including null, is treated as
            // simplex.
            return pageCountDuplex == "2" || pageCountDuplex == "3" ? true : false;
        }
    }
}
