/*
 * Queries one printer over SNMP through a single SnmpCommunication and turns the raw replies into
 * drawer levels, toner levels, status values, page counters and diagnostic records. Brand
 * detection matches the device description and model name, then confirms each candidate by reading
 * that brand's counters, and falls back to trying every brand. When the instance was built from an
 * IDevice, several methods write drawer and toner results back into that device, so those methods
 * need the device constructor. Status and error replies are decoded into localized texts, and the
 * OIDs live in the nested MIB class and the MIBP prefixes.
 */
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.Core.Util;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;
using quaravan.ToolBox.Misc.Snmp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using quaravan.Core.DB;
using quaravan.Core.DB.SnmpTable;
using quaravan.Core.App;

namespace quaravan.Core.Util.Snmp
{
    /// <summary>
    /// Each instance talks to one address through the connection created in its constructor, and
    /// every query below goes through that connection.
    /// </summary>
    public sealed class Snmp
    {
        /// <summary>
        /// Assigned once in every constructor and read-only afterwards, so address, port, timeout
        /// and community cannot change; another device needs a new instance.
        /// </summary>
        private readonly SnmpCommunication snmp;

        private string ip;
        /// <summary>
        /// Holds the address actually used for SNMP, the resolved one when the device had it; the
        /// log lines in IsDeviceReady tag their entries with it.
        /// </summary>
        public string IP { get => ip; private set { } }
        /// <summary>
        /// Only the IDevice constructor sets this, and it stays null with the other two
        /// constructors; GetAndSetDrawerStatus, SetTonerLevels, SetHpTonerLevels and
        /// SetHpDrawerLevels write into it and so need an instance made from a device.
        /// </summary>
        private IDevice _device;

        /// <summary>
        /// Prefers ResolvedIpAddress over IpAddress when it is non-empty. A timeout of 0 means the
        /// device's own SnmpTimeout is used, so passing 0 and omitting the argument behave the
        /// same; for example snmpTimeout 0 with device.SnmpTimeout 3000 passes 3000 on.
        /// </summary>
        public Snmp(IDevice device, int snmpTimeout = 0, bool throwSocketException = false)
        {
            _device = device;

            if (!string.IsNullOrEmpty(device.ResolvedIpAddress))
            {
                ip = device.ResolvedIpAddress;
            }
            else
            {
                ip = device.IpAddress;
            }

            snmp = new SnmpCommunication(ip, device.SnmpPort, (snmpTimeout == 0 ? device.SnmpTimeout : snmpTimeout), device.SnmpCommunity, throwSocketException);
        }

        /// <summary>
        /// Builds the connection from explicit values and leaves _device null, so the methods that
        /// write drawer or toner data cannot be used on such an instance.
        /// </summary>
        public Snmp(string ip, int snmpPort, int snmpTimeout, string publicCommunity, bool throwSocketException = false)
        {
            this.ip = ip;
            snmp = new SnmpCommunication(ip, snmpPort, snmpTimeout, publicCommunity, throwSocketException);
        }

        /// <summary>
        /// Shorthand that takes port, timeout and community from Config and passes false for
        /// throwSocketException.
        /// </summary>
        public Snmp(string ip) : this(ip, Config.SnmpPort, Config.SnmpTimeout, Config.SnmpCommunity, false)
        {
        }

        /// <summary>
        /// Collects level and paper format for each configured drawer and, when at least one drawer
        /// was found, replaces the device's drawer list with the result.
        /// </summary>
        public List<DrawerStatus> GetAndSetDrawerStatus()
        {
            List<DrawerStatus> result = new List<DrawerStatus>();

            try
            {
                // Indexes 0..7 give drawer ids 1..8; with 6 and 7 skipped below, ids 1-5 and 8 are
                // queried, which IsOneDrawerLowOrEmpty relies on for its external drawers 5 and 8.
                for (int i = 0; i < 8; i++)
                {
                    // Drucker kann 10 Eingabeschacht haben doch ist nicht ganze vorkonfiguriert und 5 und 6 sind keine richtigen Schacht für alle Druckern.
                    if (i == 5 || i == 6)
                    {
                        continue;
                    }

                    int drawerId = i + 1;

                    // The level OID is the drawer prefix with the id appended, for example
                    // LEVEL_DRAWER + 3. A failed read yields -1 through AsInt(-1), so unreachable
                    // and unconfigured drawers are dropped the same way, while a drawer at level 0
                    // is kept.
                    int level = snmp.Receive(MIB.Solvimex.LEVEL_DRAWER + drawerId).AsInt(-1);

                    if (level < 0)
                    {
                        continue; // Nicht vorkonfigurierter Schacht verhalten sich so wie der printerStatus unknown
                    }

                    try
                    {
                        // The numeric format code is turned into text and parsed as
                        // MIB_PaperFormat, falling back to Unknown when it matches no member; a
                        // failed read gives 0, which goes through the same parse.
                        int paper_format = snmp.Receive(MIB.Solvimex.PAPER_FORMAT_DRAWER + drawerId).AsInt(0);
                        string format = EnumUtil.Parse<MIB_PaperFormat>(paper_format.ToString(), MIB_PaperFormat.Unknown).ToString();
                        // A leading underscore in the enum name is removed so the stored format
                        // text matches what is later parsed into PaperFormat.
                        if (format.StartsWith("_"))
                        {
                            format = format.Substring(1);
                        }

                        DrawerStatus status = new DrawerStatus();
                        status.PaperFormat = format;
                        status.Level = level;
                        status.DrawerId = drawerId;

                        // A drawer is added only when both reads succeed. An exception from the
                        // format read drops just that drawer in the inner catch, while an
                        // exception from a level read ends the loop through the outer catch and
                        // keeps the drawers collected so far.
                        result.Add(status);
                    }
                    catch (Exception)
                    {
                        // Nothing.
                        // Einige Drucker liefern nach einem ungültigen Schacht nach einem gültigen Schacht nur einige Werte, wie zb den Level im OID. Der Paperformat dann nicht da.
                    }
                }
            }
            catch (Exception)
            {
                // Nothing.
            }

            // The device is rewritten only when at least one drawer was found; with an empty list
            // its previous drawers stay as they were. RemoveAllDrawers runs first so drawers no
            // longer reported do not linger, and format text that is not a PaperFormat member is
            // stored as A4.
            if (result != null && result.Count > 0)
            {
                _device.RemoveAllDrawers();
                foreach (DrawerStatus ds in result)
                {
                    _device.SetDrawer(ds.DrawerId, ds.Level, EnumUtil.Parse<PaperFormat>(ds.PaperFormat, PaperFormat.A4));
                }
            }

            return result;
        }

        /// <summary>
        /// Reads fresh drawer data through GetAndSetDrawerStatus, which also updates the device,
        /// and reports whether any drawer is at level 25 or below. The three out strings are built
        /// for a log line, a per-drawer text and a summary text. Only levels of 0 and above reach
        /// this method, since negative levels are dropped during collection.
        /// </summary>
        public bool IsOneDrawerLowOrEmpty(out string messageForLog, out string messageForEwb, out string messageForEwbInfo)
        {
            /*
             * Unknown (-3):           Der Schacht existiert, ist jedoch leer
             * Unlimited (-2 ):        Es gibt keine Beschränkung
             * Other (-1):             Der Schacht wurde in APL noch nicht vorkonfiguriert
             * Max Capacity Unknown:   Maximale Kapazität Unbekannt
             * 
             * 1..n
             */

            messageForLog = string.Empty;
            messageForEwb = string.Empty;
            messageForEwbInfo = Core.Misc.Text.GetTextEwb("ewb.print.low_or_no_paper.info");
            string detailLow = string.Empty;
            List<DrawerStatus> result = GetAndSetDrawerStatus();

            // count is the drawer's position in the returned list, starting at 1, not its
            // DrawerId, and it is the number shown in all messages; if drawer 2 is missing, drawer
            // 3 is reported as 2.
            int count = 1;
            bool hasLow = false;

            // Drawers 5 and 8 are treated as one external source whose levels are summed here;
            // externe stays null when neither is present, and then no external message appears.
            int? externe = null;
            int externeDrawerId = 0;
            string externePaperFormat = string.Empty;

            foreach (DrawerStatus status in result)
            {
                // Example: drawer 5 at 10 and drawer 8 at 12 give externe 22, which is at or below
                // 25 and is reported once, labelled with drawer 5's position and format.
                if (status.DrawerId == 5 || status.DrawerId == 8)
                {
                    externe = externe.GetValueOrDefault() + status.Level;
                    if (status.DrawerId == 5)
                    {
                        // Only drawer 5 sets the label, so if only drawer 8 is present the label
                        // position stays 0 and the format empty.
                        externeDrawerId = count;
                        externePaperFormat = status.PaperFormat;
                    }
                }
                else if (status.Level <= 25)
                {
                    // Each non-external drawer at or below 25 adds one entry to every message; the
                    // per-drawer text comes from a format template with position and format as its
                    // argument.
                    messageForLog += "Drawer_" + count + "_" + status.PaperFormat + "->" + status.Level + " ";
                    messageForEwb += string.Format(Core.Misc.Text.GetTextEwb("ewb.print.low_or_no_paper.drawer"), count + " " + status.PaperFormat);
                    detailLow += count + " " + status.PaperFormat + ", ";
                    hasLow = true;
                }

                // Incremented for external drawers too, so positions keep matching the list order.
                count++;
            }

            // Checked after the loop, so the external entry comes last in every message.
            if (externe != null && externe <= 25)
            {
                messageForLog += "Drawer_" + externeDrawerId + "_" + externePaperFormat + "->" + externe + " ";
                messageForEwb += string.Format(Core.Misc.Text.GetTextEwb("ewb.print.low_or_no_paper.drawer"), externeDrawerId + " " + externePaperFormat);
                detailLow += externeDrawerId + " " + externePaperFormat + ", ";
                hasLow = true;
            }

            // Removes the separator left after the final entry.
            if (detailLow.EndsWith(", "))
            {
                detailLow = detailLow.Remove(detailLow.Length - 2);
            }

            // Turns the last separator into the localized "and" text, so "1 A4, 2 A3, 3 A4"
            // becomes "1 A4, 2 A3 and 3 A4" when that text is "and". With a single entry there is
            // no separator and the text is unchanged.
            detailLow = ReplaceLastOccurrence(detailLow, ", ", " " + Core.Misc.Text.GetTextEwb("ewb.print.low_or_no_paper.info.and") + " ");

            // The info template fetched at the start is filled with the list; when nothing is low
            // the list is empty but the template is still formatted.
            messageForEwbInfo = string.Format(messageForEwbInfo, detailLow);

            return hasLow;
        }

        /// <summary>
        /// Replaces only the last match: for source "a, b, c" with find ", " and replace " &amp; "
        /// the result is "a, b &amp; c". When find does not occur, the source comes back unchanged.
        /// </summary>
        public static string ReplaceLastOccurrence(string source, string find, string replace)
        {
            int place = source.LastIndexOf(find);

            if (place == -1)
                return source;

            return source.Remove(place, find.Length).Insert(place, replace);
        }

        /// <summary>
        /// Pairs an OID prefix with a count of indexes to probe under it. ToString returns the
        /// prefix, so concatenating the object with a string, as in TONER_LEVEL + "1", yields the
        /// full OID.
        /// </summary>
        private class PartialMIB
        {
            public int Length;
            public string Mib;

            public PartialMIB(int length, string mib) { Length = length; Mib = mib; }

            public override string ToString()
            {
                return Mib;
            }
        }

        /// <summary>
        /// Holds the two probing prefixes: TONER_LEVEL gives six indexes for the toner reads,
        /// INPUT_UNIT_LEVEL gives ten for SetHpDrawerLevels.
        /// </summary>
        private struct MIBP
        {
            static public readonly PartialMIB TONER_LEVEL = new PartialMIB(6, "1.3.6.1.2.1.43.11.1.1.9.1.");
            static public readonly PartialMIB INPUT_UNIT_LEVEL = new PartialMIB(10, "1.3.6.1.2.1.43.8.2.1.10.1.");
        }

        /// <summary>
        /// Reads drawers 1-5 with the HP OID builders and returns level and format; unlike
        /// GetAndSetDrawerStatus it writes nothing to the device and does not assign DrawerId, so
        /// entries are identified by list order.
        /// </summary>
        public List<DrawerStatus> GetHpDrawerStatus()
        {
            List<DrawerStatus> result = new List<DrawerStatus>();

            try
            {
                for (int i = 0; i < 5; i++)
                {
                    int drawerId = i + 1;

                    // A negative level, including the -1 returned for a failed read, skips the
                    // drawer.
                    int level = snmp.Receive(MIB.Hp.LEVEL_FOR_DRAWER(drawerId)).AsInt(-1);

                    if (level < 0)
                    {
                        continue; // Nicht vorkonfigurierter Schacht verhalten sich so wie der printerStatus unknown
                    }

                    try
                    {
                        // Format codes are parsed as MIB_HpPaperFormat with Unknown as fallback;
                        // no underscore is stripped here.
                        int paper_format = snmp.Receive(MIB.Hp.PAPER_FORMAT_FOR_DRAWER(drawerId)).AsInt(0);
                        string format = EnumUtil.Parse<MIB_HpPaperFormat>(paper_format.ToString(), MIB_HpPaperFormat.Unknown).ToString();

                        DrawerStatus status = new DrawerStatus();
                        status.PaperFormat = format;
                        status.Level = level;

                        result.Add(status);
                    }
                    catch (Exception)
                    {
                        // Nothing.
                        // Einige Drucker liefern nach einem ungültigen Schacht nach einem gültigen Schacht nur einige Werte, wie zb den Level im OID. Der Paperformat dann nicht da.
                    }
                }
            }
            catch (Exception)
            {
                // Nothing.
            }

            return result;
        }

        /// <summary>
        /// GetString and GetInt are pass-throughs for arbitrary OIDs; GetInt passes 0 as the
        /// fallback, so a real 0 cannot be told apart from a missing value.
        /// </summary>
        public string GetString(string oid)
        {
            return snmp.GetAsString(oid);
        }

        public int GetInt(string oid)
        {
            return snmp.GetAsInt(oid, 0);
        }

        /// <summary>
        /// Returns the value rendered as hex text, the form that GetDeviceStatus and parseSError
        /// compare against.
        /// </summary>
        public string GetHex(string oid)
        {
            return snmp.Receive(oid).AsHex();
        }

        /// <summary>
        /// GetModel and GetModelName read the same OID and return the same value.
        /// </summary>
        public string GetModel()
        {
            return snmp.GetAsString(MIB.MODEL_NAME);
        }

        // Funktioniert nur für SOLVIMEX eSTUDIO888
        public string GetSerialNumber()
        {
            return snmp.GetAsString(MIB.SERIAL_NUMBER);
        }

        public string GetModelName()
        {
            return snmp.GetAsString(MIB.MODEL_NAME);
        }

        /// <summary>
        /// Each location getter reads one vendor-specific OID with no fallback to the others, so
        /// the caller must pick the one matching the device brand.
        /// </summary>
        public string GetDeviceLocation()
        {
            return snmp.GetAsString(MIB.Solvimex.LOCATION);
        }

        public string GetEsfDeviceLocation()
        {
            return snmp.GetAsString(MIB.Lexmark.LOCATION);
        }

        public string GetHpDeviceLocation()
        {
            return snmp.GetAsString(MIB.Hp.LOCATION);
        }

        /// <summary>
        /// Combines the device state with the error register into one DeviceStatus.
        /// </summary>
        public DeviceStatus GetDeviceStatus()
        {
            try
            {
                // The hex text is compared exactly, so only "02" and "03" pass; any other device
                // state is Error.
                string deviceStatus = snmp.Receive(MIB.DEVICE_STATE).AsHex();

                // An empty reply means nothing usable came back and is reported as Exception
                // rather than Error.
                if (string.IsNullOrEmpty(deviceStatus))
                {
                    return DeviceStatus.Exception;
                }
                if (!(deviceStatus == "02" || deviceStatus == "03"))
                {
                    return DeviceStatus.Error;
                }

                // The error register is read only when the device state was acceptable. Listed
                // codes decide directly; for any other code a device state of "03" gives Warning
                // and "02" gives Ok.
                switch (snmp.Receive(MIB.S_ERROR).AsHex())
                {
                    case "40":
                    case "48":
                    case "C8":
                    case "C0":
                        return DeviceStatus.Offline; // Printer Offline 
                    case "80":
                        return DeviceStatus.Warning; // Input tray missing - 
                    case "0C":
                        return DeviceStatus.Warning; // Warm up 

                    default:
                        if (deviceStatus == "03") return DeviceStatus.Warning;
                        break;
                }

                return DeviceStatus.Ok;
            }
            catch
            {
                // Any exception from either read maps to Exception, so callers get a value without
                // their own try.
                return DeviceStatus.Exception;
            }
        }

        /// <summary>
        /// Maps the hex status text to PrinterStatus: "02" and an empty reply both give Unknown,
        /// unlisted codes fall under Other, and any exception gives Exception.
        /// </summary>
        public PrinterStatus GetPrinterStatus()
        {
            try
            {
                string deviceStatus = snmp.Receive(MIB.PRINTER_STATUS).AsHex();

                if (string.IsNullOrEmpty(deviceStatus))
                {
                    return PrinterStatus.Unknown;
                }

                switch (deviceStatus)
                {
                    case "01":
                        return PrinterStatus.Other;
                    case "02":
                        return PrinterStatus.Unknown;
                    case "03":
                        return PrinterStatus.Idle;
                    case "04":
                        return PrinterStatus.Printing;
                    case "05":
                        return PrinterStatus.Warmup;
                    default:
                        return PrinterStatus.Other;
                }
            }
            catch
            {
                return PrinterStatus.Exception;
            }
        }

        public string GetDirectoryService()
        {
            return snmp.Receive(MIB.Solvimex.DIRECTORY_SERVICE).AsString();
        }

        public string GetHostname()
        {
            return snmp.Receive(MIB.HOSTNAME).AsString();
        }

        /// <summary>
        /// Returns the raw value of the uptime OID converted by AsLong, with no scaling applied.
        /// </summary>
        public long GetUptime()
        {
            return snmp.Receive(MIB.UPTIME).AsLong();
        }

        /// <summary>
        /// Chooses a brand by matching description and model name, then confirms each candidate by
        /// reading its counters through DoCountersWork; a candidate whose counters fail is dropped
        /// and the following checks run. Each confirmation is a set of SNMP reads, so a device that
        /// matches nothing can cost many round trips.
        /// </summary>
        public SnmpDeviceBrand GetDeviceBrand()
        {
            string device_desc = snmp.Receive(MIB.DEVICE_DESCRIPTION).AsString();
            string modelName = snmp.Receive(MIB.MODEL_NAME).AsString();

            // Null replies become empty strings and both texts are upper-cased, so the prefix
            // checks ignore case and never see null.
            device_desc = device_desc == null ? string.Empty : device_desc.ToUpper();
            modelName = modelName == null ? string.Empty : modelName.ToUpper();

            SnmpDeviceBrand deviceType;

            // A failed confirmation falls through to the next block instead of returning, so a
            // description matching a brand whose counters fail still reaches the generic search at
            // the end.
            if (device_desc.StartsWith("KONICA MINOLTA"))
            {
                deviceType = SnmpDeviceBrand.KONICA_MINOLTA;
                if (DoCountersWork(deviceType))
                {
                    return deviceType;
                }
            }
            if (device_desc.StartsWith("RICOH"))
            {
                deviceType = SnmpDeviceBrand.RICOH;
                if (DoCountersWork(deviceType))
                {
                    return deviceType;
                }
            }
            if (device_desc.StartsWith("LEXMARK"))
            {
                deviceType = SnmpDeviceBrand.LEXMARK;
                if (DoCountersWork(deviceType))
                {
                    return deviceType;
                }
            }
            if (device_desc.StartsWith("SHARP"))
            {
                deviceType = SnmpDeviceBrand.SHARP;
                if (DoCountersWork(deviceType))
                {
                    return deviceType;
                }
            }

            if (device_desc.StartsWith("CANON"))
            {
                deviceType = SnmpDeviceBrand.CANON;
                if (DoCountersWork(deviceType))
                {
                    return deviceType;
                }
            }

            // This check must stay before the plain "SOLVIMEX" check, which also matches these
            // descriptions and would skip the Old/ESF split.
            if (device_desc.StartsWith("SOLVIMEX E-STUDIO"))
            {
                // Element 0 is the text after the prefix. Example: a remainder "350C" has three
                // digits followed by "C" and becomes Solvimex_Old, while "3505AC" becomes
                // Solvimex_ESF. If the first three characters do not parse as a number, the plain
                // Solvimex check below runs instead.
                string voraus = device_desc.Split(new string[] { "SOLVIMEX E-STUDIO" }, StringSplitOptions.RemoveEmptyEntries)[0];

                // Traced through the code: a remainder "350C" has a numeric first three characters
                // and the rest starts with C, giving SOLVIMEX_ESF; "3505AC" leaves "5AC" and gives
                // SOLVIMEX_ESF_BW. A remainder of three characters or fewer skips straight to the
                // plain check.
                if (voraus.Length > 3 && int.TryParse(voraus.Substring(0, 3), out _))
                {
                    if (voraus.Substring(3).StartsWith("C"))
                    {
                        deviceType = SnmpDeviceBrand.SOLVIMEX_ESF;
                    }
                    else
                    {
                        deviceType = SnmpDeviceBrand.SOLVIMEX_ESF_BW; // 641.x
                    }

                    if (DoCountersWork(deviceType))
                    {
                        return deviceType;
                    }
                }
            }

            if (device_desc.StartsWith("SOLVIMEX"))
            {
                deviceType = SnmpDeviceBrand.SOLVIMEX;
                if (DoCountersWork(deviceType))
                {
                    return deviceType;
                }
            }
            // This check uses the model name, not the description like the checks above.
            if (modelName.StartsWith("UTAX_TA"))
            {
                deviceType = SnmpDeviceBrand.UTAX_TA;
                if (DoCountersWork(deviceType))
                {
                    return deviceType;
                }
            }

            // Alle Druckern ausprobieren außer dem Importtyp invalide (0)
            var typeNames = Enum.GetNames(typeof(SnmpDeviceBrand));
            // The fallback tries every brand in the order Enum.GetNames returns, which is by
            // underlying value, skipping Unknown, and takes the first whose counters work. CANON
            // is accepted for any device answering the general total OID, and the Plockmatic case
            // never sets supported, so Plockmatic is never returned here.
            for (int i = 0; i < typeNames.Length; i++)
            {
                string typeName = typeNames[i];
                SnmpDeviceBrand type = (SnmpDeviceBrand)Enum.Parse(typeof(SnmpDeviceBrand), typeName);

                if (type == SnmpDeviceBrand.Unknown)
                    continue;

                if (DoCountersWork(type))
                {
                    return type;
                }
            }

            // Reached only when no brand, not even the general total counter, yields counters.
            return SnmpDeviceBrand.Unknown;
        }

        /// <summary>
        /// Decides readiness from device state and printer status; the error register is read only
        /// for logging.
        /// </summary>
        public bool IsDeviceReady(SnmpDeviceBrand snmpDeviceType, bool doLog, bool logReady)
        {
            // Failed reads give 0 for both numbers, which no brand accepts, so an unreachable
            // device is reported as not ready.
            int deviceStatus = snmp.Receive(MIB.DEVICE_STATE).AsInt(0);
            int printerStatus = snmp.Receive(MIB.PRINTER_STATUS).AsInt(0);
            string sError = snmp.Receive(MIB.S_ERROR).AsHex();

            // doLog logs the raw values before the decision; the two log blocks below depend on
            // logReady instead.
            if (doLog)
            {
                Logger.General().Info(IP, snmpDeviceType.ToString() + " deviceStatus=" + parseDeviceStatus(deviceStatus) + "[" + deviceStatus.ToString() + "]" +
                                                    " printerStatus= " + parsePrinterStatus(printerStatus) + "[" + printerStatus.ToString() + "]" +
                                                    " sError=" + string.Join(", ", parseSError(sError, false)) + "[" + sError + "]");
            }

            bool isReady = true;

            // Every brand requires device state 2 or 3. Printer status must be 3, with SHARP and
            // CANON also accepting 1; the default branch applies the common rule to any brand
            // without its own case.
            switch (snmpDeviceType)
            {
                case SnmpDeviceBrand.KONICA_MINOLTA:
                    if (!(deviceStatus == 3 || deviceStatus == 2)) isReady = false;
                    if (!(printerStatus == 3)) isReady = false;
                    break;
                case SnmpDeviceBrand.RICOH:
                    if (!(deviceStatus == 3 || deviceStatus == 2)) isReady = false;
                    if (!(printerStatus == 3)) isReady = false;
                    break;
                case SnmpDeviceBrand.LEXMARK:
                    if (!(deviceStatus == 3 || deviceStatus == 2)) isReady = false;
                    if (!(printerStatus == 3)) isReady = false;
                    break;
                case SnmpDeviceBrand.SOLVIMEX_ESF:
                case SnmpDeviceBrand.SOLVIMEX_ESF_BW:
                    if (!(deviceStatus == 3 || deviceStatus == 2)) isReady = false;
                    if (!(printerStatus == 3)) isReady = false;
                    break;
                case SnmpDeviceBrand.SHARP:
                    if (!(deviceStatus == 3 || deviceStatus == 2)) isReady = false;
                    if (!(printerStatus == 3 || printerStatus == 1)) isReady = false;
                    break;
                case SnmpDeviceBrand.SOLVIMEX:
                    if (!(deviceStatus == 3 || deviceStatus == 2)) isReady = false;
                    if (!(printerStatus == 3)) isReady = false;
                    break;
                case SnmpDeviceBrand.UTAX_TA:
                    if (!(deviceStatus == 3 || deviceStatus == 2)) isReady = false;
                    if (!(printerStatus == 3)) isReady = false;
                    break;
                case SnmpDeviceBrand.CANON:
                    if (!(deviceStatus == 3 || deviceStatus == 2)) isReady = false;
                    if (!(printerStatus == 3 || printerStatus == 1)) isReady = false;
                    break;
                default:
                    if (!(deviceStatus == 3 || deviceStatus == 2)) isReady = false;
                    if (!(printerStatus == 3)) isReady = false;
                    break;
            }

            // With logReady true only a ready result is logged, and with logReady false only a
            // not-ready result is, so each call writes at most one of these two lines. The single
            // & evaluates both operands but gives the same truth value as &&.
            if (logReady & isReady)
            {
                Logger.General().Info(IP, snmpDeviceType.ToString() + " Device is ready (deviceStatus = " + parseDeviceStatus(deviceStatus) + "[" + deviceStatus.ToString() + "]" +
                                                    " printerStatus = " + parsePrinterStatus(printerStatus) + "[" + printerStatus.ToString() + "]" +
                                                    " sError = " + string.Join(" ,", parseSError(sError, false)) + "[" + sError + "])");
            }

            if (!logReady & !isReady)
            {
                Logger.General().Info(IP, snmpDeviceType.ToString() + " Device is not ready (deviceStatus = " + parseDeviceStatus(deviceStatus) + "[" + deviceStatus.ToString() + "]" +
                                                    " printerStatus = " + parsePrinterStatus(printerStatus) + "[" + printerStatus.ToString() + "]" +
                                                    " sError = " + string.Join(" ,", parseSError(sError, false)) + "[" + sError + "])");
            }

            return isReady;

        }

        /// <summary>
        /// Performs a full counter read and keeps only the supported flag, so it costs as many SNMP
        /// requests as GetCounters for that brand.
        /// </summary>
        public bool DoCountersWork(SnmpDeviceBrand brand)
        {
            bool supported = false;

            GetCounters(brand, out supported);

            return supported;
        }

        /// <summary>
        /// These overloads fill the unused out parameters with discards and forward to the
        /// four-argument forms.
        /// </summary>
        public SnmpCounter GetCounters(SnmpDeviceBrand brand)
        {
            return GetCounters(brand, out _);
        }

        public SnmpCounter GetCounters(SnmpDeviceBrand brand, out bool supported)
        {
            return GetCounters(brand, out supported, out _);
        }

        public SnmpCounter GetCounters(OID snmpTableOid, out bool supported)
        {
            return GetCounters(snmpTableOid, out supported, out _);
        }

        /// <summary>
        /// Reads counters from OIDs stored in a table that the database finds by snmpTableOid.
        /// Without a table nothing is read, supported stays false and an empty SnmpCounter comes
        /// back.
        /// </summary>
        public SnmpCounter GetCounters(OID snmpTableOid, out bool supported, out RawSnmpCounter raw)
        {
            SnmpCounter result = new SnmpCounter();
            supported = false;
            raw = new RawSnmpCounter();

            ISnmpTable snmpTable = DataBase.SnmpTableFactory.FindByOID(snmpTableOid);
            if (snmpTable != null)
            {
                // Every raw value uses -1 as the failure marker, so a genuine 0 counter can be
                // told apart from a missing OID.
                raw.TOTAL = snmp.GetAsInt(MIB.General.TOTAL, -1);
                raw.COPY_A4 = snmp.GetAsInt(snmpTable.CopyA4, -1);
                raw.COPY_A4_COLOR = snmp.GetAsInt(snmpTable.CopyA4Color, -1);
                raw.PRINT_A4 = snmp.GetAsInt(snmpTable.PrintA4, -1);
                raw.PRINT_A4_COLOR = snmp.GetAsInt(snmpTable.PrintA4Color, -1);
                raw.PRINT_A3 = snmp.GetAsInt(snmpTable.PrintA3, -1);
                raw.PRINT_A3_COLOR = snmp.GetAsInt(snmpTable.PrintA3Color, -1);
                raw.COPY_A3 = snmp.GetAsInt(snmpTable.CopyA3, -1);
                raw.COPY_A3_COLOR = snmp.GetAsInt(snmpTable.CopyA3Color, -1);
                raw.SCAN4MAIL = snmp.GetAsInt(snmpTable.Scan4Mail, -1);
                raw.SCAN4NET = snmp.GetAsInt(snmpTable.Scan4Net, -1);
                raw.SENDFAX = snmp.GetAsInt(snmpTable.SendFax, -1);
                raw.RECEIVEFAX = snmp.GetAsInt(snmpTable.ReceiveFax, -1);

                // Support depends on two values only, the general total and the A4 print counter.
                // Each other counter is copied only when it was read; otherwise the result keeps
                // its default while raw keeps -1.
                if (raw.PRINT_A4 >= 0 && raw.TOTAL >= 0)
                {
                    result.TOTAL = raw.TOTAL;
                    result.PRINT_A4 = raw.PRINT_A4;

                    if (raw.PRINT_A4_COLOR >= 0)
                    {
                        result.PRINT_A4_COLOR = raw.PRINT_A4_COLOR;
                    }
                    if (raw.PRINT_A3 >= 0)
                    {
                        result.PRINT_A3 = raw.PRINT_A3;
                    }
                    if (raw.PRINT_A3_COLOR >= 0)
                    {
                        result.PRINT_A3_COLOR = raw.PRINT_A3_COLOR;
                    }
                    if (raw.COPY_A4 >= 0)
                    {
                        result.COPY_A4 = raw.COPY_A4;
                    }
                    if (raw.COPY_A4_COLOR >= 0)
                    {
                        result.COPY_A4_COLOR = raw.COPY_A4_COLOR;
                    }
                    if (raw.COPY_A3 >= 0)
                    {
                        result.COPY_A3 = raw.COPY_A3;
                    }
                    if (raw.COPY_A3_COLOR >= 0)
                    {
                        result.COPY_A3_COLOR = raw.COPY_A3_COLOR;
                    }

                    if (raw.SCAN4MAIL >= 0)
                    {
                        result.SCAN4MAIL = raw.SCAN4MAIL;
                    }
                    if (raw.SCAN4NET >= 0)
                    {
                        result.SCAN4NET = raw.SCAN4NET;
                    }
                    if (raw.SENDFAX >= 0)
                    {
                        result.SENDFAX = raw.SENDFAX;
                    }
                    if (raw.RECEIVEFAX >= 0)
                    {
                        result.RECEIVEFAX = raw.RECEIVEFAX;
                    }

                    supported = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Schwarz - Copier-Zähler                1.3.6.1.4.1.1129.2.3.50.1.3.21.6.1.3.1.3 
        /// Schwarz - Drucker-Zähler               1.3.6.1.4.1.1129.2.3.50.1.3.21.6.1.3.1.4 
        /// Schwarz - MFP-Zähler                   1.3.6.1.4.1.1129.2.3.50.1.3.21.6.1.3.1.5
        ///
        /// Color - Copier-Zähler                  1.3.6.1.4.1.1129.2.3.50.1.3.21.6.1.3.1.1 
        /// Color - Drucker-Zähler                 1.3.6.1.4.1.1129.2.3.50.1.3.21.6.1.3.1.2
        /// Color - MFP-Zähler                     1.3.6.1.4.1.1129.2.3.50.1.3.21.6.1.3.1.6 
        /// </summary>
        /// <param name="brand">Druckertyp</param>
        /// <param name="supported">ob dieser Druckertyp den Abfragewert bietet oder nicht</param>
        /// <returns>COPY_BW PRINT_BW SCAN_BW FAX_BW COPY_FC PRINT_FC SCAN_FC FAX_FC</returns>
        public SnmpCounter GetCounters(SnmpDeviceBrand brand, out bool supported, out RawSnmpCounter raw)
        {
            // Reads the counter OIDs for one brand and derives black and color totals; supported
            // becomes true only when the values the brand needs were read.
            SnmpCounter result = new SnmpCounter();
            raw = new RawSnmpCounter();
            // Fields the chosen brand does not read keep -1 in raw, so -1 there means either not
            // queried or failed.
            raw.BW = -1;
            raw.COLOR = -1;
            raw.LOW_COLOR = -1;
            raw.TWO_COLOR = -1;
            raw.TOTAL = -1;
            supported = false;

            switch (brand)
            {
                case SnmpDeviceBrand.KONICA_MINOLTA:
                    
                    raw.BW = snmp.Receive(MIB.Konica.BW).AsInt(-1);
                    raw.COLOR = snmp.Receive(MIB.Konica.COLOR).AsInt(-1);
                    raw.TWO_COLOR = snmp.Receive(MIB.Konica.TWO_COLORS).AsInt(-1);

                    // Black and color are both required; the two-color counter is optional and
                    // added to color when present, so COLOR 100 and TWO_COLOR 20 give 120.
                    if (raw.BW >= 0 && raw.COLOR >= 0)
                    {
                        if (raw.TWO_COLOR >= 0)
                        {
                            result.COLOR = raw.COLOR + raw.TWO_COLOR;
                        }
                        else
                        {
                            result.COLOR = raw.COLOR;
                        }
                        result.BW = raw.BW;
                        supported = true;
                    }
                    break;

                case SnmpDeviceBrand.RICOH:

                    raw.COLOR = snmp.Receive(MIB.Ricoh.COLOR).AsInt(-1);
                    raw.TOTAL = snmp.Receive(MIB.Ricoh.TOTAL).AsInt(-1);

                    // TOTAL => color + bw;
                    if (raw.TOTAL >= 0 && raw.COLOR >= 0 && raw.TOTAL >= raw.COLOR)
                    {
                        // Black is derived as total minus color, so total 1000 and color 300 give
                        // 700; the guard requires total >= color, so the result is never negative.
                        result.BW = raw.TOTAL - raw.COLOR;
                        result.COLOR = raw.COLOR;
                        supported = true;
                    }
                    break;

                case SnmpDeviceBrand.LEXMARK:

                    raw.COLOR = snmp.Receive(MIB.Lexmark.COLOR).AsInt(-1);
                    raw.TOTAL = snmp.Receive(MIB.Lexmark.TOTAL).AsInt(-1);

                    // TOTAL => color + bw;
                    if (raw.TOTAL >= 0 && raw.COLOR >= 0 && raw.TOTAL >= raw.COLOR)
                    {
                        // Same derivation as RICOH, using the Lexmark OIDs.
                        result.BW = raw.TOTAL - raw.COLOR;
                        result.COLOR = raw.COLOR;
                        supported = true;
                    }
                    break;

                case SnmpDeviceBrand.SOLVIMEX:

                    raw.BW = snmp.Receive(MIB.Solvimex.BW).AsInt(-1);
                    raw.COLOR = snmp.Receive(MIB.Solvimex.COLOR).AsInt(-1);
                    raw.LOW_COLOR = snmp.Receive(MIB.Solvimex.LOW_COLOR).AsInt(-1);

                    // LOW_COLOR is optional and added to color, as in the KONICA_MINOLTA branch;
                    // 400 plus 50 gives 450.
                    if (raw.BW >= 0 && raw.COLOR >= 0)
                    {
                        if (raw.LOW_COLOR >= 0)
                        {
                            result.COLOR = raw.COLOR + raw.LOW_COLOR;
                        }
                        else
                        {
                            result.COLOR = raw.COLOR;
                        }
                        result.BW = raw.BW;
                        supported = true;
                    }
                    break;

                case SnmpDeviceBrand.SOLVIMEX_ESF:

                    raw.BW = snmp.Receive(MIB.SolvimexEsf.BW).AsInt(-1);
                    raw.COLOR = snmp.Receive(MIB.SolvimexEsf.COLOR).AsInt(-1);

                    if (raw.BW >= 0 && raw.COLOR >= 0)
                    {
                        result.BW = raw.BW;
                        result.COLOR = raw.COLOR;
                        supported = true;
                    }
                    break;

                case SnmpDeviceBrand.SOLVIMEX_ESF_BW:

                    raw.BW = snmp.Receive(MIB.SolvimexEsf.BW).AsInt(-1);

                    // Only the black counter is read; color is set to 0 rather than left at its
                    // default, and raw.COLOR stays -1.
                    if (raw.BW >= 0)
                    {
                        result.BW = raw.BW;
                        result.COLOR = 0;
                        supported = true;
                    }
                    break;

                case SnmpDeviceBrand.SHARP:

                    raw.BW = snmp.Receive(MIB.Sharp.BW).AsInt(-1);
                    raw.COLOR = snmp.Receive(MIB.Sharp.COLOR).AsInt(-1);

                    if (raw.BW >= 0 && raw.COLOR >= 0)
                    {
                        result.BW = raw.BW;
                        result.COLOR = raw.COLOR;
                        supported = true;
                    }
                    break;
                case SnmpDeviceBrand.UTAX_TA:

                    raw.COLOR = snmp.Receive(MIB.Utax_TA.COLOR).AsInt(-1);
                    raw.TOTAL = snmp.Receive(MIB.Utax_TA.TOTAL).AsInt(-1);

                    // TOTAL => color + bw;
                    if (raw.TOTAL >= 0 && raw.COLOR >= 0 && raw.TOTAL >= raw.COLOR)
                    {
                        // Same total-minus-color derivation as RICOH, using the UTAX OIDs.
                        result.BW = raw.TOTAL - raw.COLOR;
                        result.COLOR = raw.COLOR;
                        supported = true;
                    }

                    break;

                case SnmpDeviceBrand.Plockmatic:
                    // Only the device state is read, stored in raw.LOW_COLOR, and supported is
                    // left false, so DoCountersWork never confirms this brand.
                    raw.LOW_COLOR = snmp.Receive(MIB.DEVICE_STATE).AsInt(-1);
                    break;

                case SnmpDeviceBrand.CANON:
                case SnmpDeviceBrand.Unknown:

                    // The general total counter becomes BW and COLOR is not set; any device
                    // answering this OID counts as supported.
                    raw.TOTAL = snmp.Receive(MIB.General.TOTAL).AsInt(-1);

                    // TOTAL => color + bw;
                    if (raw.TOTAL >= 0)
                    {
                        result.BW = raw.TOTAL;
                        supported = true;
                    }
                    break;
            }

            // Brands without a case fall out of the switch with supported false and an empty
            // result.
            return result;
        }

        /// <summary>
        /// Kyocera
        ///KMP1:
        /// OID = 1.3.6.1.4.1.1347.47.2.1.1.3.1
        /// getCommunity= "public"
        /// 
        /// delete-command:
        /// STRING = 1.3.6.1.4.1.1347.47.1.2.1.1.1:X
        /// OID = 1.3.6.1.4.1.1347.47.1.2.1.1.1.X
        /// setCommunity = WRITE_COMMUNITY
        /// </summary>
        public string DeleteSuspendedJobs(string deleteCommand, string writeCommunity)
        {
            string jobId = string.Empty;
            // deleteCommand selects the vendor by exact, case-sensitive name; an unknown name
            // returns an empty string without any SNMP traffic. Otherwise the result is whatever
            // Send returns.
            switch (deleteCommand)
            {
                // Ricoh needs no job id: the fixed value "2" is written to a single OID.
                case "InfoTec":
                case "Ricoh":
                    // String(ASCII) Druckerbeschreibung
                    // 		2.2			wird nicht gedruckt

                    return snmp.Send(MIB.RICOH_DELETE, "2", writeCommunity);

                case "Konica":
                case "Oce":
                    // The current job id is read and substituted for the %id placeholder, so id 17
                    // gives a delete OID ending in .4.1.17.
                    jobId = snmp.GetAsString(MIB.KONICA_JOBID);
                    StringBuilder oid1 = new StringBuilder(MIB.KONICA_DELETE);
                    oid1.Replace("%id", jobId);
                    return snmp.Send(oid1.ToString(), "2", writeCommunity);

                case "Kyocera":
                case "TA":
                case "UTAX":

                    // Here the job id is the value written, not part of the OID.
                    jobId = snmp.GetAsString(MIB.KYOCERA_JOBID);
                    return snmp.Send(MIB.KYOCERA_DELETE, jobId, writeCommunity);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Reports whether any of the first three color toner slots fails to answer.
        /// </summary>
        public bool HasNoColorToner()
        {
            // Probes up to six toner indexes, 1 through 6.
            int length = MIBP.TONER_LEVEL.Length;

            int[] tonerLevels = new int[length];

            for (int i = 0; i < length; i++)
            {
                int tonerLevel = snmp.Receive(MIBP.TONER_LEVEL + (i + 1).ToString()).AsInt(-1);
                tonerLevels[i] = tonerLevel;

                // A failure at the first index does not stop the loop, but any later failure does.
                // Entries after the break stay 0 from array creation, so only the failing index
                // holds -1; levels 80 then a failure at array position 1 break the loop and make
                // the method return true.
                if (tonerLevel == -1 && i > 0)
                {
                    break;
                }
            }

            // Positions 1, 2 and 3 are the entries SetTonerLevels writes as cyan, magenta and
            // yellow; one of them missing means no color toner.
            if (tonerLevels[3] == -1 || tonerLevels[2] == -1 || tonerLevels[1] == -1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads all six indexes without stopping early, then writes either a black-only or a
        /// four-color set to the device.
        /// </summary>
        public void SetTonerLevels()
        {
            int length = MIBP.TONER_LEVEL.Length;

            int[] tonerLevels = new int[length];

            for (int i = 0; i < length; i++)
            {
                int tonerLevel = snmp.Receive(MIBP.TONER_LEVEL + (i + 1).ToString()).AsInt(-1);
                tonerLevels[i] = tonerLevel;
            }

            // Same rule as HasNoColorToner: any of positions 1-3 failing means a black-only
            // device. Position 5 then decides whether an erasable blue level is stored, and the
            // absent toners get -1.
            if (tonerLevels[3] == -1 || tonerLevels[2] == -1 || tonerLevels[1] == -1)
            {
                if (tonerLevels[5] == -1)
                {
                    // Black + Already implemented
                    _device.TonerBlack = tonerLevels[0];
                    _device.TonerCyan = -1;
                    _device.TonerMagenta = -1;
                    _device.TonerYellow = -1;
                    _device.TonerErasableBlue = -1;
                }
                else
                {
                    // Black (number 2 show the content of of the tonner "Kein Toner" (no toner) und content not change
                    _device.TonerBlack = tonerLevels[0];
                    _device.TonerCyan = -1;
                    _device.TonerMagenta = -1;
                    _device.TonerYellow = -1;
                    _device.TonerErasableBlue = tonerLevels[5];
                }
            }
            else
            {
                // In this branch TonerErasableBlue is not written, so it keeps whatever the device
                // held before.
                _device.TonerYellow = tonerLevels[3];
                _device.TonerMagenta = tonerLevels[2];
                _device.TonerCyan = tonerLevels[1];
                _device.TonerBlack = tonerLevels[0];
            }
        }

        /// <summary>
        /// Asks IsBwPrinter first and reads only index 1 for black-only devices, saving five
        /// requests; color devices read six and use the first four as black, cyan, magenta and
        /// yellow. Erasable blue is set to -1 in both branches.
        /// </summary>
        public void SetHpTonerLevels()
        {
            bool isBwPrinter = IsBwPrinter();

            int length = isBwPrinter ? 1 : MIBP.TONER_LEVEL.Length;

            int[] tonerLevels = new int[length];

            for (int i = 0; i < length; i++)
            {
                var oidKey = i + 1;
                var snmpResult = snmp.Receive(MIB.Hp.LEVEL_FOR_TONER(oidKey));

                tonerLevels[i] = snmpResult.AsInt(-1);
            }

            if (isBwPrinter)
            {
                _device.TonerBlack = tonerLevels[0];
                _device.TonerYellow = -1;
                _device.TonerMagenta = -1;
                _device.TonerCyan = -1;
                _device.TonerErasableBlue = -1;
            }
            else
            {
                _device.TonerYellow = tonerLevels[3];
                _device.TonerMagenta = tonerLevels[2];
                _device.TonerCyan = tonerLevels[1];
                _device.TonerBlack = tonerLevels[0];
                _device.TonerErasableBlue = -1;
            }
        }

        /// <summary>
        /// A device counts as color only when the text at the checked OID starts with "cyan",
        /// ignoring case; a null reply counts as black-only.
        /// </summary>
        public bool IsBwPrinter()
        {
            var snmpResult = snmp.Receive(MIB.COLOR_PRINTER_CHECK);
            return snmpResult == null || !snmpResult.AsString().ToLower().StartsWith("cyan");
        }

        /// <summary>
        /// Converts level and maximum into a percentage per drawer for indexes 1..10, skipping 6,
        /// and writes them with format A4. Existing drawers are not cleared first, so drawers that
        /// are not written keep their previous values.
        /// </summary>
        public void SetHpDrawerLevels()
        {
            int length = MIBP.INPUT_UNIT_LEVEL.Length;

            for (int i = 0; i < length; i++)
            {
                var drawerId = i + 1;
                if (drawerId == 6)
                {
                    continue; // 6 soll externe Schacht ausschließen
                }

                int drawerValue = snmp.Receive(MIB.Hp.LEVEL_FOR_DRAWER(drawerId)).AsInt(-1);
                int drawerValueMax = snmp.Receive(MIB.Hp.MAX_LEVEL_FOR_DRAWER(drawerId)).AsInt(-1);

                // Level 250 of max 500 gives 50, and the cast truncates, so 249 of 500 gives 49. A
                // maximum of 0 or less is excluded, which keeps the division away from zero.
                if (drawerValue >= 0 && drawerValueMax > 0)
                {
                    double pr = (double)drawerValue / (double)drawerValueMax * 100;
                    _device.SetDrawer(drawerId, (int)pr, PaperFormat.A4); // HP 650 no format available
                }
                else if (drawerValue == -3)
                {
                    // A level of -3 is stored as 1 rather than 0; any other negative level, or a
                    // missing maximum, leaves the drawer unwritten.
                    _device.SetDrawer(drawerId, 1, PaperFormat.A4);
                }
            }
        }

        /// <summary>
        /// Reports a staple unit only when the value read is 3; every other value gives false.
        /// </summary>
        internal bool GetStaple()
        {
            int stapleUnit = snmp.Receive(MIB.Solvimex.STAPLE).AsInt();
            return stapleUnit == 3;
        }

        /// <summary>
        /// Solvimex
        /// Job-Status-Statusanzeige
        /// Job Status Blink Reason	1.3.6.1.4.1.1129.2.3.50.1.2.4.1.61.1.1
        ///
        /// Keine Aufträge vorhanden			0
        /// Suspend wurde durchgeführt			10
        /// Kommunikationsfehler				20
        /// Druck- und Verarbeitungsfehler		30
        /// Verwahrzeit abgelaufen				40
        /// Fehler aufgrund eines gelöschten Ordners		41
        /// Fehler aufgrund einer verwahrten Datei		42
        /// 
        /// Auftrag angehalten					50
        /// angehalten weil sich ein anderer Auftrag im Suspend-Modus befindet	51
        /// angehalten da das Auftragspasswort geprüft wird						52
        /// angehalten weil der Ordnerinhalt geprüft wird						53
        /// angehalten weil die verwahrte Datei geprüft wird					54
        /// </summary>
        public bool HasSuspendedJobs()
        {
            // The range 10..54 inclusive covers every code in the table above except 0, and codes
            // between the listed ones count as suspended too.
            int jrbr = snmp.Receive(MIB.Solvimex.JOB_STATUS_BLINK_REASON).AsInt();
            if (jrbr >= 10 && jrbr <= 54)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Works like TestSnmp() without the counter read, and low-level errors may be hidden
        /// depending on Config.DirectQueueIgnoreLowErrors.
        /// </summary>
        public TestSnmpData GetDirectQueueStatusSnmpData()
        {
            TestSnmpData result = new TestSnmpData();

            string device_desc = snmp.Receive(MIB.DEVICE_DESCRIPTION).AsString();
            string modelName = snmp.Receive(MIB.MODEL_NAME).AsString();

            // Without description and model the device is treated as unreachable, and a default
            // record comes back with no brand or status.
            if (string.IsNullOrEmpty(device_desc) && string.IsNullOrEmpty(modelName))
            {
                return result;
            }

            result.DeviceDesc = device_desc == null ? string.Empty : device_desc.ToUpper();
            result.Model = modelName == null ? string.Empty : modelName.ToUpper();

            // GetDeviceBrand reads description and model again and may probe many brands before
            // any status is read.
            SnmpDeviceBrand type = GetDeviceBrand();
            result.Brand = type;

            int deviceStatus = snmp.Receive(MIB.DEVICE_STATE).AsInt();
            int printerStatus = snmp.Receive(MIB.PRINTER_STATUS).AsInt();
            string sError = snmp.Receive(MIB.S_ERROR).AsHex();

            // IsDeviceReady reads the three status OIDs again itself; with doLog false and
            // logReady true it writes a log line only when the device is ready.
            result.IsReady = IsDeviceReady(type, false, true);
            result.Status = parseDeviceStatus(deviceStatus) + "[" + deviceStatus.ToString() + "]" +
                                                    " " + parsePrinterStatus(printerStatus) + "[" + printerStatus.ToString() + "]";
            result.StatusErrors = parseSError(sError, Config.DirectQueueIgnoreLowErrors);
            // The raw hex is appended only when at least one error text was produced, so a device
            // without errors yields an empty list.
            if (result.StatusErrors.Count > 0)
            {
                result.StatusErrors.Add("[" + sError + "]");
            }

            return result;
        }

        /// <summary>
        /// Fills a diagnostic record with brand, readiness, status texts, decoded error bits and,
        /// when the brand's counters can be read, both the derived and the raw counters.
        /// </summary>
        public TestSnmpData TestSnmp()
        {
            TestSnmpData result = new TestSnmpData();

            string device_desc = snmp.Receive(MIB.DEVICE_DESCRIPTION).AsString();
            string modelName = snmp.Receive(MIB.MODEL_NAME).AsString();

            if (string.IsNullOrEmpty(device_desc) && string.IsNullOrEmpty(modelName))
            {
                return result;
            }

            result.DeviceDesc = device_desc == null ? string.Empty : device_desc.ToUpper();
            result.Model = modelName == null ? string.Empty : modelName.ToUpper();

            SnmpDeviceBrand type = GetDeviceBrand();
            result.Brand = type;

            int deviceStatus = snmp.Receive(MIB.DEVICE_STATE).AsInt();
            int printerStatus = snmp.Receive(MIB.PRINTER_STATUS).AsInt();
            string sError = snmp.Receive(MIB.S_ERROR).AsHex();

            result.IsReady = IsDeviceReady(type, false, true);
            result.Status = parseDeviceStatus(deviceStatus) + "[" + deviceStatus.ToString() + "]" +
                                                    " " + parsePrinterStatus(printerStatus) + "[" + printerStatus.ToString() + "]";
            result.StatusErrors = parseSError(sError, false);
            if (result.StatusErrors.Count > 0)
            {
                result.StatusErrors.Add("[" + sError + "]");
            }

            bool supported = false;
            RawSnmpCounter raw = new RawSnmpCounter();
            // The out values are what matter; the callee assigns a new RawSnmpCounter, replacing
            // the one created here.
            var counter = GetCounters(type, out supported, out raw);

            result.FoundCounters = supported;
            // Counters are attached only when supported; otherwise SnmpCounter and RawSnmpCounter
            // keep their defaults.
            if (supported)
            {
                result.SnmpCounter = counter;
                result.RawSnmpCounter = raw;
            }
            return result;
        }

        /// <summary>
        /// Variant for a database counter table: it skips brand detection and the readiness check,
        /// so Brand and IsReady keep their defaults, and it reads counters through the table-based
        /// GetCounters.
        /// </summary>
        public TestSnmpData TestSnmp(OID tableId)
        {
            TestSnmpData result = new TestSnmpData();

            string device_desc = snmp.GetAsString(MIB.DEVICE_DESCRIPTION);
            string modelName = snmp.GetAsString(MIB.MODEL_NAME);

            if (string.IsNullOrEmpty(device_desc) && string.IsNullOrEmpty(modelName))
            {
                return result;
            }

            result.DeviceDesc = device_desc == null ? string.Empty : device_desc.ToUpper();
            result.Model = modelName == null ? string.Empty : modelName.ToUpper();

            int deviceStatus = snmp.GetAsInt(MIB.DEVICE_STATE);
            int printerStatus = snmp.GetAsInt(MIB.PRINTER_STATUS);
            string sError = snmp.Receive(MIB.S_ERROR).AsHex();

            result.Status = parseDeviceStatus(deviceStatus) + "[" + deviceStatus.ToString() + "]" +
                                                    " " + parsePrinterStatus(printerStatus) + "[" + printerStatus.ToString() + "]";
            result.StatusErrors = parseSError(sError, false);
            if (result.StatusErrors.Count > 0)
            {
                result.StatusErrors.Add("[" + sError + "]");
            }

            bool supported = false;
            RawSnmpCounter raw = new RawSnmpCounter();
            var counter = GetCounters(tableId, out supported, out raw);

            result.FoundCounters = supported;
            if (supported)
            {
                result.SnmpCounter = counter;
                result.RawSnmpCounter = raw;
            }
            return result;
        }



        /// <summary>
        /// Maps device state codes 1..5 to localized texts; any other value, including the 0 that
        /// IsDeviceReady uses for a failed read, gives an empty string.
        /// </summary>
        private string parseDeviceStatus(int deviceStatus)
        {
            string deviceStatusText = string.Empty;

            switch (deviceStatus)
            {
                case 1:
                    deviceStatusText = Misc.Text.GetText("queue.snmp.test.device_status.unknown");
                    break;
                case 2:
                    deviceStatusText = Misc.Text.GetText("queue.snmp.test.device_status.running");
                    break;
                case 3:
                    deviceStatusText = Misc.Text.GetText("queue.snmp.test.device_status.warning");
                    break;
                case 4:
                    deviceStatusText = Misc.Text.GetText("queue.snmp.test.device_status.testing");
                    break;
                case 5:
                    deviceStatusText = Misc.Text.GetText("queue.snmp.test.device_status.down");
                    break;
            }

            return deviceStatusText;
        }

        /// <summary>
        /// Maps printer status codes 1..5 to localized texts; other values give an empty string.
        /// </summary>
        private string parsePrinterStatus(int printerStatus)
        {
            string printerStatusText = string.Empty;

            switch (printerStatus)
            {
                case 1:
                    printerStatusText = Misc.Text.GetText("queue.snmp.test.printer_status.other");
                    break;
                case 2:
                    printerStatusText = Misc.Text.GetText("queue.snmp.test.printer_status.unknown");
                    break;
                case 3:
                    printerStatusText = Misc.Text.GetText("queue.snmp.test.printer_status.idle");
                    break;
                case 4:
                    printerStatusText = Misc.Text.GetText("queue.snmp.test.printer_status.printing");
                    break;
                case 5:
                    printerStatusText = Misc.Text.GetText("queue.snmp.test.printer_status.warmup");
                    break;
            }

            return printerStatusText;
        }

        /// <summary>
        /// Decodes the error register's hex text into a list of localized error texts, one per set
        /// bit.
        /// </summary>
        private List<string> parseSError(string sErrorHex, bool ignoreLowError)
        {
            try
            {
                // The position in this list is the bit index counted from the most significant bit
                // of a 16-bit value, so the order of the entries must not change.
                List<string> errors = new List<string>
                {
                    Misc.Text.GetText("queue.snmp.test.s_error.low_paper"),
                    Misc.Text.GetText("queue.snmp.test.s_error.no_paper"),
                    Misc.Text.GetText("queue.snmp.test.s_error.low_toner"),
                    Misc.Text.GetText("queue.snmp.test.s_error.no_toner"),
                    Misc.Text.GetText("queue.snmp.test.s_error.door_open"),
                    Misc.Text.GetText("queue.snmp.test.s_error.jam"),
                    Misc.Text.GetText("queue.snmp.test.s_error.offline"),
                    Misc.Text.GetText("queue.snmp.test.s_error.service_requested"),
                    Misc.Text.GetText("queue.snmp.test.s_error.input_tray_missing"),
                    Misc.Text.GetText("queue.snmp.test.s_error.output_tray_missing"),
                    Misc.Text.GetText("queue.snmp.test.s_error.marker_supply_missing"),
                    Misc.Text.GetText("queue.snmp.test.s_error.output_near_full"),
                    Misc.Text.GetText("queue.snmp.test.s_error.output_full"),
                    Misc.Text.GetText("queue.snmp.test.s_error.input_tray_empty"),
                    Misc.Text.GetText("queue.snmp.test.s_error.overdue_prevent_maintenance"),
                    null
                };

                // Spaces are removed so a multi-byte reply such as "40 00" parses as one number.
                sErrorHex = sErrorHex.Replace(" ", "");
                // Wenn die Fehler Zahl nur zwei ziffern hat, zb sErrorHex = 12  Auch 8 möglich
                if (sErrorHex.Length == 2)
                {
                    // A single byte is treated as the high byte, so "12" becomes "1200". A
                    // one-character value such as "8" is not padded and lands in the low bits: 0x8
                    // becomes 0000000000001000, bit index 12, the output_full text.
                    sErrorHex += "00";
                }
                // Example: "40" becomes "4000", binary 0100000000000000; only index 1 is set,
                // giving the no_paper text.
                string die14BitArraystring = Convert.ToString(Convert.ToInt32(sErrorHex, 16), 2).PadLeft(16, '0');

                List<string> sErrors = new List<string>();
                // Values above 0xFFFF give more than 16 digits: the padding has no effect, bit
                // meanings shift, and a set bit at index 16 or more throws and ends in the catch
                // below.
                for (int i = 0; i < die14BitArraystring.Length; i++)
                {
                    if (die14BitArraystring[i] != '0')
                    {
                        // With ignoreLowError, indexes 0, 2 and 11 are skipped, which are
                        // low_paper, low_toner and output_near_full in the list above.
                        if (!ignoreLowError || (i != 0 && i != 2 && i != 11))
                        {
                            sErrors.Add(errors[i]);
                        }
                    }

                }

                return sErrors;
            }
            catch (Exception ex)
            {
                // Invalid hex, a null input or an out-of-range bit all land here; the error is
                // logged and a single unknown-error text is returned, so callers get a non-empty
                // list on failure.
                Logger.System().Error("Can't parse sErrorHex=" + sErrorHex + " Exception= " + ex);
                return new List<string>() { Misc.Text.GetText("queue.snmp.test.s_error.unknown") };
            }
        }

        /// <summary>
        /// OID catalogue for the queries above. Entries ending in a dot, and the Hp methods, are
        /// prefixes completed with an index at the call site; KONICA_DELETE holds a %id placeholder
        /// that DeleteSuspendedJobs replaces.
        /// </summary>
        private static class MIB
        {
            #region MIB Information Collection

            public const string PRINTER_STATUS = "1.3.6.1.2.1.25.3.5.1.1.1";

            public const string RICOH_DELETE = "1.3.6.1.4.1.367.3.2.1.3.2.1.5.0";

            public const string KONICA_JOBID = "1.3.6.1.4.1.18334.1.1.4.1.2.1.1.3.1";
            public const string KONICA_DELETE = "1.3.6.1.4.1.18334.1.1.4.1.3.1.1.4.1.%id";

            public const string KYOCERA_JOBID = "1.3.6.1.4.1.1347.47.2.1.1.3.1";
            public const string KYOCERA_DELETE = "1.3.6.1.4.1.1347.47.1.2.1.1.1";

            public const string DEVICE_DESCRIPTION = "1.3.6.1.2.1.25.3.2.1.3.1";

            public const string DEVICE_STATE = "1.3.6.1.2.1.25.3.2.1.5.1";

            public const string S_ERROR = "1.3.6.1.2.1.25.3.5.1.2.1";

            // SOLVIMEX eSTUDIO888
            public const string SERIAL_NUMBER = "1.3.6.1.2.1.43.5.1.1.17.1";

            /// <summary>
            /// Backs GetModel, GetModelName and the brand match on the model name.
            /// </summary>
            public const string MODEL_NAME = "1.3.6.1.2.1.1.1.0";
            public const string HOSTNAME = "1.3.6.1.2.1.43.5.1.1.16.1";

            public const string UPTIME = "1.3.6.1.2.1.25.1.1";
            #endregion

            /// <summary>
            /// IsBwPrinter reads this OID and checks whether its text starts with "cyan".
            /// </summary>
            public const string COLOR_PRINTER_CHECK = "1.3.6.1.2.1.43.12.1.1.4.1.2";

            #region Hersteller Hp

            /// <summary>
            /// Fixed HP OIDs plus builders that append a drawer or toner index; LEVEL_FOR_TONER
            /// yields the same OIDs as MIBP.TONER_LEVEL.
            /// </summary>
            public static class Hp
            {
                public const string LOCATION = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.3.11.0";
                /// <summary>
                /// The same OID string as DEVICE_STATE.
                /// </summary>
                public const string STATUS = "1.3.6.1.2.1.25.3.2.1.5.1";
                public const string SERIAL = "1.3.6.1.2.1.43.5.1.1.17.1";
                public const string SYSTEM_UP_TIME = "1.3.6.1.2.1.1.3.0";
                public const string TOTAL_PRINTED = "1.3.6.1.2.1.43.10.2.1.4.1.1";
                // 1.3.6.1.2.1.43.11.1.1.9.1.2 (oid vorrat farbtoner) 0-100 meistens
                public const string TOTAL_COLOR_PRINTED = "1.3.6.1.4.1.11.2.3.9.4.2.1.4.1.2.7.0";
                public const string TOTAL_PRINTED_BLACK = "1.3.6.1.4.1.11.2.3.9.4.2.1.4.1.10.11.1.0";
                public const string TOTAL_PRINTED_CYAN = "1.3.6.1.4.1.11.2.3.9.4.2.1.4.1.10.11.2.0";
                public const string TOTAL_PRINTED_MAGENTA = "1.3.6.1.4.1.11.2.3.9.4.2.1.4.1.10.11.3.0";
                public const string TOTAL_PRINTED_YELLOW = "1.3.6.1.4.1.11.2.3.9.4.2.1.4.1.10.11.4.0";

                //Drawers
                public static string LEVEL_FOR_DRAWER(int i)
                {
                    return "1.3.6.1.2.1.43.8.2.1.10.1." + i;
                }
                public static string MAX_LEVEL_FOR_DRAWER(int i)
                {
                    return "1.3.6.1.2.1.43.8.2.1.9.1." + i;
                }

                public static string PAPER_FORMAT_FOR_DRAWER(int i)
                {
                    return "1.3.6.1.4.1.11.2.3.9.4.2.1.4.1.3.3." + i + ".1.0";
                }

                //Toners
                public static string LEVEL_FOR_TONER(int i)
                {
                    return "1.3.6.1.2.1.43.11.1.1.9.1." + i;
                }
            }
            #endregion

            /// <summary>
            /// Read by the table-based GetCounters and by the CANON/Unknown branch; the string
            /// equals Hp.TOTAL_PRINTED.
            /// </summary>
            public static class General
            {
                public const string TOTAL = "1.3.6.1.2.1.43.10.2.1.4.1.1";
            }

            #region Hersteller Konica
            public static class Konica
            {
                public const string COLOR = "1.3.6.1.4.1.18334.1.1.1.5.7.2.2.1.5.2.2";
                public const string TWO_COLORS = "1.3.6.1.4.1.18334.1.1.1.5.7.2.2.1.5.4.2";
                public const string BW = "1.3.6.1.4.1.18334.1.1.1.5.7.2.2.1.5.1.2";
            }
            #endregion

            #region Hersteller Lexmark
            public static class Lexmark
            {
                public const string COLOR = "1.3.6.1.4.1.641.2.1.5.3.0";
                public const string TOTAL = "1.3.6.1.4.1.641.2.1.5.1.0";
                public const string LOCATION = "1.3.6.1.2.1.1.6.0";
            }
            #endregion

            #region Hersteller Ricoh
            public static class Ricoh
            {
                public const string COLOR = "1.3.6.1.4.1.367.3.2.1.2.19.5.1.9.19";
                public const string TOTAL = "1.3.6.1.4.1.367.3.2.1.2.19.5.1.9.8";
            }
            #endregion

            #region Hersteller Sharp
            public static class Sharp
            {
                public const string COLOR = "1.3.6.1.4.1.2385.1.1.19.2.1.3.1.4.63";
                public const string BW = "1.3.6.1.4.1.2385.1.1.19.2.1.3.1.4.61";
            }
            #endregion

            #region Hersteller Solvimex
            public static class Solvimex
            {
                public const string DIRECTORY_SERVICE = "1.3.6.1.4.1.1129.2.3.50.1.6.1.35.2.1.1.4.1.1";

                /// <summary>
                /// Both drawer prefixes end in a dot, and GetAndSetDrawerStatus appends the drawer
                /// id to them.
                /// </summary>
                public const string LEVEL_DRAWER = "1.3.6.1.4.1.1129.2.3.50.1.3.5.1.1.5.1.";
                public const string PAPER_FORMAT_DRAWER = "1.3.6.1.4.1.1129.2.3.50.1.3.5.1.1.1.1.";

                /// <summary>
                /// Read by HasSuspendedJobs.
                /// </summary>
                public const string JOB_STATUS_BLINK_REASON = "1.3.6.1.4.1.1129.2.3.50.1.2.4.1.61.1.1";

                /// <summary>
                /// Used by the SOLVIMEX branch of GetCounters, where LOW_COLOR is added to COLOR.
                /// </summary>
                public const string COLOR = "1.3.6.1.4.1.1129.2.3.50.1.3.21.6.1.3.1.1";
                public const string LOW_COLOR = "1.3.6.1.4.1.1129.2.3.50.1.3.21.6.1.3.1.5";
                public const string BW = "1.3.6.1.4.1.1129.2.3.50.1.3.21.6.1.3.1.3";

                public const string LOCATION = "1.3.6.1.4.1.1129.2.3.50.1.2.4.1.4.1.1";

                public const string STAPLE = "1.3.6.1.4.1.1129.2.3.50.1.3.20.1.1.4.1.1";
            }
            #endregion

            /// <summary>
            /// Shared by both SOLVIMEX_ESF brands; the black-only brand reads just BW.
            /// </summary>
            public static class SolvimexEsf
            {
                public const string BW = "1.3.6.1.4.1.641.6.4.2.1.1.4.1.5";
                public const string COLOR = "1.3.6.1.4.1.641.6.4.2.1.1.4.1.6";
            }

            #region Hersteller TA_Utax
            /// <summary>
            /// GetCounters subtracts COLOR from TOTAL to obtain the black count.
            /// </summary>
            public static class Utax_TA
            {
                public const string COLOR = "1.3.6.1.4.1.1347.42.3.1.2.1.1.1.3";
                public const string TOTAL = "1.3.6.1.4.1.1347.42.3.1.1.1.1.1";
            }
            #endregion
        }
    }
}
