/*
 * Queries a networked printer over SNMP for its identity, readiness, paper drawers, toner presence
 * and page counters, and sends it job-delete commands. Every read and write goes through the one
 * SnmpCommunication built in the constructor from the given address, port, timeout and community.
 * Brand detection reads the description strings and then probes counter OIDs through the same
 * brand switch that later reads counters, so detection and counting follow one set of rules.
 * Unanswered reads fall back to -1 or 0 defaults, and many methods turn those into unsupported,
 * not-ready or empty results instead of throwing. The TestSnmp methods combine these queries into
 * one diagnostic record with localized status and error texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using quaravan.Core;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;

namespace quaravan.Terminal.Misc
{
    /// <summary>
    /// Each instance is bound to one device address, and all its queries go through the single
    /// SnmpCommunication field. Callers can make these reads in any order, because no result is
    /// cached between calls. Each call therefore costs fresh network round trips.
    /// </summary>
    public sealed class Snmp
    {
        #region CONFIG CLASSES
        /// <summary>
        /// Holds OID prefixes that get a running index appended. Its PartialMIB values pair each
        /// prefix with the number of indices to walk.
        /// </summary>
        private struct MIBP
        {
            /// <summary>
            /// Walked from index 1 to 6 by HasNoColorToner. The trailing dot lets the index be
            /// appended directly, so index 3 yields the prefix followed by "3".
            /// </summary>
            public static readonly PartialMIB TONER_LEVEL = new PartialMIB(6, "1.3.6.1.2.1.43.11.1.1.9.1.");
            public static readonly PartialMIB INPUT_UNIT_LEVEL = new PartialMIB(10, "1.3.6.1.2.1.43.8.2.1.10.1.");
        }

        /// <summary>
        /// Concatenating an instance with a string calls ToString, so "prefix + index" produces a
        /// complete OID string. Length tells the caller how many indices to try.
        /// </summary>
        private class PartialMIB
        {
            /// <summary>
            /// Count of indices, starting at 1, that a caller should append to Mib; HasNoColorToner
            /// sizes its array from it.
            /// </summary>
            public int Length;
            public string Mib;

            public PartialMIB(int length, string mib)
            {
                this.Length = length;
                this.Mib = mib;
            }

            /// <summary>
            /// Returns only the OID text, without Length, so string concatenation yields a usable
            /// OID.
            /// </summary>
            public override string ToString()
            {
                return this.Mib;
            }
        }

        /// <summary>
        /// OID constants grouped by device family. Entries ending in a dot are prefixes that get an
        /// index appended, and KONICA_DELETE holds an %id placeholder that DeleteSuspendedJobs
        /// replaces with a job id read at run time.
        /// </summary>
        private static class MIB
        {
            public const string PRINTER_STATUS         = "1.3.6.1.2.1.25.3.5.1.1.1"; //hrPrinterStatus RFC 1759
            public const string RICOH_DELETE           = "1.3.6.1.4.1.367.3.2.1.3.2.1.5.0";
            public const string KONICA_JOBID           = "1.3.6.1.4.1.18334.1.1.4.1.2.1.1.3.1";
            public const string KONICA_DELETE          = "1.3.6.1.4.1.18334.1.1.4.1.3.1.1.4.1.%id";
            public const string KYOCERA_JOBID          = "1.3.6.1.4.1.1347.47.2.1.1.3.1";
            public const string KYOCERA_DELETE         = "1.3.6.1.4.1.1347.47.1.2.1.1.1";
            public const string DEVICE_DESCRIPTION     = "1.3.6.1.2.1.25.3.2.1.3.1"; //hrDeviceDescr RFC 1759
            public const string DEVICE_STATE           = "1.3.6.1.2.1.25.3.2.1.5.1"; //hrDeviceStatus RFC 1759

            /// <summary>
            /// Bitset 16 Bit. Reihenfolge 8:v.l.n.r., 8:v.l.n.r.
            /// s.a. https://tools.ietf.org/html/rfc3805
            /// </summary>
            public const string S_ERROR = "1.3.6.1.2.1.25.3.5.1.2.1"; //hrPrinterDetectedErrorState RFC 1759
            public const string SERIAL_NUMBER = "1.3.6.1.2.1.43.5.1.1.17.1"; //Produktnummer RFC 1759
            public const string MODEL_NAME             = "1.3.6.1.2.1.1.1.0"; // system description = "Produktname" RFC 1213
            public const string HOSTNAME               = "1.3.6.1.2.1.43.5.1.1.16.1"; // Print Net Name
            public const string UPTIME                 = "1.3.6.1.2.1.25.1.1";

            public static class General
            {
                public const string TOTAL = "1.3.6.1.2.1.43.10.2.1.4.1.1";
            }

            public static class Konica
            {
                public const string COLOR     = "1.3.6.1.4.1.18334.1.1.1.5.7.2.2.1.5.2.2"; 
                public const string TWO_COLORS = "1.3.6.1.4.1.18334.1.1.1.5.7.2.2.1.5.4.2"; 
                public const string BW        = "1.3.6.1.4.1.18334.1.1.1.5.7.2.2.1.5.1.2"; 
            }

            public static class Lexmark
            {
                public const string COLOR = "1.3.6.1.4.1.641.2.1.5.3.0";
                public const string TOTAL = "1.3.6.1.4.1.641.2.1.5.1.0";
            }

            public static class Ricoh
            {
                public const string COLOR = "1.3.6.1.4.1.367.3.2.1.2.19.5.1.9.19";
                public const string TOTAL = "1.3.6.1.4.1.367.3.2.1.2.19.5.1.9.8";
            }

            public static class Sharp
            {
                public const string COLOR = "1.3.6.1.4.1.2385.1.1.19.2.1.3.1.4.63";    // Totaler Farbwert
                public const string BW    = "1.3.6.1.4.1.2385.1.1.19.2.1.3.1.4.61";   // Totaler Monowert
            }

            public static class Solvimex
            {
                public const string DIRECTORY_SERVICE = "1.3.6.1.4.1.1129.2.3.50.1.6.1.35.2.1.1.4.1.1";
                /// <summary>
                /// Prefix: GetDrawerStatus appends drawer numbers 1 to 5; PAPER_FORMAT_DRAWER below
                /// is used the same way.
                /// </summary>
                public const string LEVEL_DRAWER = "1.3.6.1.4.1.1129.2.3.50.1.3.5.1.1.5.1.";
                public const string PAPER_FORMAT_DRAWER = "1.3.6.1.4.1.1129.2.3.50.1.3.5.1.1.1.1.";
                public const string JOB_STATUS_BLINK_REASON = /*stdJobStatusJobBlinkReason*/"1.3.6.1.4.1.1129.2.3.50.1.2.4.1.61.1.1";
                public const string COLOR 	  = "1.3.6.1.4.1.1129.2.3.50.1.3.21.6.1.3.1.1";
                public const string LOW_COLOR = "1.3.6.1.4.1.1129.2.3.50.1.3.21.6.1.3.1.5";
                public const string BW 	      = "1.3.6.1.4.1.1129.2.3.50.1.3.21.6.1.3.1.3";
                public const string LOCATION = "1.3.6.1.4.1.1129.2.3.50.1.2.4.1.4.1.1"; //parentPropertyNo
            }

            public static class SolvimexEsf
            {
                public const string BW 	   = "1.3.6.1.4.1.641.6.4.2.1.1.4.1.5";
                public const string COLOR = "1.3.6.1.4.1.641.6.4.2.1.1.4.1.6";
            }

            public static class Utax_TA
            {
                public const string COLOR 	  = "1.3.6.1.4.1.1347.42.3.1.2.1.1.1.3";
                public const string TOTAL 	  = "1.3.6.1.4.1.1347.42.3.1.1.1.1.1";
            }
        }
        #endregion

        /// <summary>
        /// Shared by every query in this class; it is created once per instance and never replaced.
        /// </summary>
        private readonly SnmpCommunication snmp;

        private string ip;
        /// <summary>
        /// Only reflects the address passed to the constructor; assignments through the private
        /// setter change nothing.
        /// </summary>
        public string IP
        {
            get { return this.ip; }
            private set { }
        }

        /// <summary>
        /// Stores the address and builds the SNMP client with all transport settings. The flag is
        /// handed straight to SnmpCommunication.
        /// </summary>
        public Snmp(string ip, int snmpPort, int snmpTimeout, string publicCommunity, bool throwSocketException)
        {
          this.ip = ip;
          this.snmp = new SnmpCommunication(ip, snmpPort, snmpTimeout, publicCommunity, throwSocketException);
        }

        #region CONSTRUCTORS

        /// <summary>
        /// Uses the application's configured SNMP port, timeout and community, and passes false for
        /// the socket-exception flag.
        /// </summary>
        public Snmp(string ip) : this(ip, Core.App.Config.SnmpPort, Core.App.Config.SnmpTimeout, Core.App.Config.SnmpCommunity, false)
        {
        }

        #endregion

        /// <summary>
        /// Tries drawers 1 to 5. A drawer is listed only when its level reads as 0 or more, so an
        /// unanswered level (-1) leaves it out. Any failure while building one entry drops only
        /// that drawer. A failure outside that step ends the scan and returns whatever was
        /// collected so far, possibly an empty list.
        /// </summary>
        public List<DrawerStatus> GetDrawerStatus()
        {
            List<DrawerStatus> drawerStatusList = new List<DrawerStatus>();

            try
            {
                for(int i=0; i < 5; i++)
                {
                    int element = i + 1;
                    // -1 is the fallback when the device gives no integer answer, which is how
                    // missing drawers are skipped.
                    int level = snmp.Receive(MIB.Solvimex.LEVEL_DRAWER + element).AsInt(-1);
                    if (level >= 0)
                    {
                        try
                        {
                            // A drawer with an unreadable format gets number 0, which is then
                            // looked up like any other number.
                            int paperNumber = snmp.Receive(MIB.Solvimex.PAPER_FORMAT_DRAWER + element).AsInt(0);
                            // Converts the numeric paper code to an MIB_PaperFormat name, with
                            // Unknown as the fallback passed in.
                            var parsed = ToolBox.Misc.EnumUtil.Parse(paperNumber.ToString(), MIB_PaperFormat.Unknown).ToString();
                            // A name that starts with an underscore, such as _X, is reported
                            // without it, so the stored text becomes X.
                            if (parsed.StartsWith("_"))
                            {
                                parsed = parsed.Substring(1);
                            }
                            DrawerStatus status = new DrawerStatus();
                            status.PaperFormat = parsed;
                            status.Level = level;
                            drawerStatusList.Add(status);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return drawerStatusList;
        }

        /// <summary>
        /// Returns the system description string, the same OID that GetDeviceBrand reads as the
        /// model name.
        /// </summary>
        public string GetModel()
        {
            return snmp.GetAsString(MIB.MODEL_NAME);
        }

        public string GetSerialNumber()
        {
            return snmp.GetAsString(MIB.SERIAL_NUMBER);
        }

        public string GetModelName()
        {
            return snmp.GetAsString(MIB.DEVICE_STATE);
        }

        public string GetDeviceLocation()
        {
            return snmp.GetAsString(MIB.Solvimex.LOCATION);
        }

        public DeviceStatus GetDeviceStatus()
        {
            try
            {
                // The value arrives as a hex string, so all the comparisons below are exact,
                // case-sensitive string matches such as "02".
                string deviceState = snmp.Receive(MIB.DEVICE_STATE).AsHex();

                // An empty answer means the device did not respond; like an exception, it is
                // reported as Exception.
                if (string.IsNullOrEmpty(deviceState))
                {
                    return DeviceStatus.Exception;
                }

                // hrDeviceStatus values 2 (running) and 3 (warning) are the only ones treated as
                // operational. Every other value is reported as Error.
                if (deviceState != "02" && deviceState != "03")
                {
                    return DeviceStatus.Error;
                }

                // Read only when the device state is 2 or 3. A match on one of the listed error
                // bytes overrides the final Ok/Warning choice below.
                string errorState = snmp.Receive(MIB.S_ERROR).AsHex();

                // Only these exact hex strings are recognized. Any other pattern, including
                // combinations of bits, falls through to the state-based result.
                switch (errorState)
                {
                    case "40":
                    case "48":
                        return DeviceStatus.Offline;
                    case "80":
                        return DeviceStatus.Warning;
                    case "0C":
                        return DeviceStatus.Warning;
                }

                // A device whose hrDeviceStatus is warning (3) is reported as Ok (ready), running (2)
                // as Warning (not ready).
                if (deviceState == "03")
                {
                    return DeviceStatus.Ok;
                }
                else
                {
                    return DeviceStatus.Warning;
                }
            }
            catch
            {
                return DeviceStatus.Exception;
            }
        }

        /// <summary>
        /// Maps the hrPrinterStatus hex value to PrinterStatus. An empty answer and the value "02"
        /// both give Unknown, any unlisted value gives Other, and an exception during the read
        /// gives Exception.
        /// </summary>
        public PrinterStatus GetPrinterStatus()
        {
            try
            {
                string printerStatus = snmp.Receive(MIB.PRINTER_STATUS).AsHex();
                if (String.IsNullOrEmpty(printerStatus))
                {
                    return PrinterStatus.Unknown;
                }

                switch (printerStatus)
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
        /// The integer read is used as TimeSpan ticks, in 100-nanosecond units. An unanswered read
        /// gives 0, which is TimeSpan.Zero.
        /// </summary>
        public TimeSpan GetUptime()
        {
            return new TimeSpan(snmp.Receive(MIB.UPTIME).AsLong(0L));
        }

        /// <summary>
        /// Reads two strings, then calls DoCountersWork for each candidate brand. That makes the
        /// result depend on counters being readable at call time, not only on the name the device
        /// reports. Returns Unknown only when no candidate's counters answer.
        /// </summary>
        public SnmpDeviceBrand GetDeviceBrand()
        {
            string deviceDescription = snmp.Receive(MIB.DEVICE_DESCRIPTION).AsString(); //hrDeviceDescr RFC 1759 z.B. "SHARP MX-M1054"
            string modelName=         snmp.Receive(MIB.MODEL_NAME).AsString(); //system description z.B. "SHARP MX-M1054"

            // Upper-casing makes the prefix tests case-insensitive. A null answer becomes an empty
            // string, so every StartsWith test fails and detection moves on to the enum scan.
            deviceDescription = deviceDescription == null ? string.Empty : deviceDescription.ToUpper(); 
            modelName = modelName == null ? string.Empty : modelName.ToUpper();

            // Prefix matching runs in a fixed order, and a brand is accepted only if its counters
            // can actually be read. If all prefixes fail, every enum value except Unknown is tried
            // in declaration order, so the first brand whose OIDs answer wins. Each trial costs
            // several SNMP round trips.
            if (deviceDescription.StartsWith("KONICA MINOLTA"))
            {
                SnmpDeviceBrand brand = SnmpDeviceBrand.KONICA_MINOLTA;
                if (this.DoCountersWork(brand)) return brand;
            }
            if (deviceDescription.StartsWith("RICOH"))
            {
                SnmpDeviceBrand brand = SnmpDeviceBrand.RICOH;
                if (this.DoCountersWork(brand)) return brand;
            }
            if (deviceDescription.StartsWith("LEXMARK"))
            {
                SnmpDeviceBrand brand = SnmpDeviceBrand.LEXMARK;
                if (this.DoCountersWork(brand)) return brand;
            }
            if (deviceDescription.StartsWith("SHARP"))
            {
                SnmpDeviceBrand brand = SnmpDeviceBrand.SHARP;
                if (this.DoCountersWork(brand)) return brand;
            }
            if (deviceDescription.StartsWith("SOLVIMEX"))
            {
                SnmpDeviceBrand brand = SnmpDeviceBrand.SOLVIMEX;
                if (this.DoCountersWork(brand)) return brand;
            }
            if (modelName.StartsWith("UTAX_TA"))
            {
                SnmpDeviceBrand brand = SnmpDeviceBrand.UTAX_TA;
                if (this.DoCountersWork(brand)) return brand;
            }
            if (modelName.StartsWith("HP"))
            {
                SnmpDeviceBrand brand = SnmpDeviceBrand.HP;
                if (this.DoCountersWork(brand)) return brand;
            }
            // Enum.GetNames returns names ordered by the enum's underlying values. This scan also
            // retries brands already rejected above, at the cost of further reads for each one.
            foreach(string brandName in System.Enum.GetNames(typeof(SnmpDeviceBrand)))
            {
                SnmpDeviceBrand brand = (SnmpDeviceBrand)System.Enum.Parse(typeof(SnmpDeviceBrand),brandName);
                if (brand == SnmpDeviceBrand.Unknown) continue;
                if (this.DoCountersWork(brand)) return brand;
            }

            return SnmpDeviceBrand.Unknown;
        }

        /// <summary>
        /// Reads device state, printer state and the error bits, with 0 as the fallback for each,
        /// so a silent device is reported as not ready. The error bits only appear in the log.
        /// Every brand requires device state 2 or 3 and printer state 3, with one exception: SHARP
        /// also accepts printer state 1.
        /// </summary>
        public bool IsDeviceReady(SnmpDeviceBrand snmpDeviceType, bool doLog, bool logReady)
        {
            int deviceStatus = snmp.Receive(MIB.DEVICE_STATE).AsInt(0);
            int printerStatus = snmp.Receive(MIB.PRINTER_STATUS).AsInt(0);
            int sError = snmp.Receive(MIB.S_ERROR).AsInt(0);
            if (doLog)
            {
                Logger.General("IsDeviceReady").Info(snmpDeviceType.ToString(), "deviceStatus=" + deviceStatus + " printerStatus=" + printerStatus + " sError=" + sError);
            }
            bool ready = true;

            switch (snmpDeviceType)
            {
                case SnmpDeviceBrand.KONICA_MINOLTA:
                    {
                        if (deviceStatus != 2 && deviceStatus != 3) { ready = false; }
                        if (printerStatus != 3) { ready = false; }
                        break;
                    }
                case SnmpDeviceBrand.RICOH:
                    {
                        if (deviceStatus != 2 && deviceStatus != 3) { ready = false; }
                        if (printerStatus != 3) { ready = false; }
                        break;
                    }
                case SnmpDeviceBrand.LEXMARK:
                    {
                        if (deviceStatus != 2 && deviceStatus != 3) { ready = false; }
                        if (printerStatus != 3) { ready = false; }
                        break;
                    }
                case SnmpDeviceBrand.UTAX_TA:
                case SnmpDeviceBrand.SOLVIMEX:
                case SnmpDeviceBrand.SOLVIMEX_ESF_BW:
                    {
                        if (deviceStatus != 2 && deviceStatus != 3) { ready = false; }
                        if (printerStatus != 3) { ready = false; }
                        break;
                    }
                case SnmpDeviceBrand.SHARP:
                    {
                        if (deviceStatus != 2 && deviceStatus != 3) { ready = false; }
                        // For example, deviceStatus 2 with printerStatus 1 is ready here, while
                        // every other case would report not ready.
                        if (printerStatus != 3 && printerStatus != 1) { ready = false; }
                        break;
                    }

                case SnmpDeviceBrand.SOLVIMEX_ESF:
                    {
                        if (deviceStatus != 2 && deviceStatus != 3) { ready = false; }
                        if (printerStatus != 3) { ready = false; }
                        break;
                    }

                case SnmpDeviceBrand.HP:
                    {
                        if (deviceStatus != 2 && deviceStatus != 3) { ready = false; }
                        if (printerStatus != 3) { ready = false; }
                        break;
                    }

                default:
                    {
                        if (deviceStatus != 2 && deviceStatus != 3) { ready = false; }
                        if (printerStatus != 3) { ready = false; }
                        break;
                    }
            }

            // With logReady true, only the ready outcome is logged. With logReady false, only the
            // not-ready outcome is logged. The doLog line above is independent of both.
            if (logReady && ready)
            {
                Logger.General("IsDeviceReady").Info(snmpDeviceType.ToString(), "Device is ready (deviceStatus=" + deviceStatus + " printerStatus=" + printerStatus + " sError=" + sError + ")");
            }
            if (!logReady && !ready)
            {
                Logger.General("IsDeviceReady").Info(snmpDeviceType.ToString(), "Device is not ready (deviceStatus=" + deviceStatus + " printerStatus=" + printerStatus + " sError=" + sError + ")");
            }

            return ready;
        }

        //
        // SNMP COUNTERS
        //
        public bool DoCountersWork(SnmpDeviceBrand brand)
        {
            // Runs a full brand counter read and discards the values, keeping only whether the
            // brand's required OIDs answered. GetDeviceBrand depends on this.
            bool supported = false;
            this.GetCounters(brand, out supported);
            return supported;
        }

        /// <summary>
        /// Convenience overload that drops the supported flag, so the caller cannot tell an empty
        /// counter from an unsupported brand.
        /// </summary>
        public SnmpCounter GetCounters(SnmpDeviceBrand brand)
        {
            bool supported;
            return GetCounters(brand,out supported);
        }

        public SnmpCounter GetCounters(SnmpDeviceBrand brand, out bool supported)
        {
            RawSnmpCounter raw;
            return GetCounters(brand, out supported, out raw);
        }

        public SnmpCounter GetCounters(OID snmpTableOid, out bool supported)
        {
            RawSnmpCounter raw;
            return GetCounters(snmpTableOid, out supported, out raw);
        }

        /// <summary>
        /// Reads counters using OIDs stored in a database table found by its OID instead of the
        /// hard-coded brand constants. If no table is found, supported stays false and an empty
        /// counter comes back. Every OID is read with -1 as the unanswered marker.
        /// </summary>
        public SnmpCounter GetCounters(OID snmpTableOid, out bool supported, out RawSnmpCounter raw)
        {
            SnmpCounter counter = new SnmpCounter();
            supported = false;
            raw = new RawSnmpCounter();

            var sqlTable = DataBase.SnmpTableFactory.FindByOID(snmpTableOid);
            if (sqlTable != null)
            {
                //TOTAL | PRINT_A4 
                raw.TOTAL =          snmp.GetAsInt(MIB.General.TOTAL,-1);
                // Each table column supplies the OID for one counter. The plotter values below are
                // kept only in raw and are never copied into the returned counter.
                raw.PRINT_A4 =       snmp.GetAsInt(sqlTable.PrintA4,-1);
                raw.PRINT_A4_COLOR = snmp.GetAsInt(sqlTable.PrintA4Color,-1);
                raw.PRINT_A3 =       snmp.GetAsInt(sqlTable.PrintA3,-1);
                raw.PRINT_A3_COLOR = snmp.GetAsInt(sqlTable.PrintA3Color,-1);
                raw.COPY_A4=         snmp.GetAsInt(sqlTable.CopyA4,-1);
                raw.COPY_A4_COLOR=   snmp.GetAsInt(sqlTable.CopyA4Color,-1);
                raw.COPY_A3 =        snmp.GetAsInt(sqlTable.CopyA3,-1);
                raw.COPY_A3_COLOR =  snmp.GetAsInt(sqlTable.CopyA3Color,-1);
                raw.SCAN4MAIL =      snmp.GetAsInt(sqlTable.Scan4Mail,-1);
                raw.SCAN4NET =       snmp.GetAsInt(sqlTable.Scan4Net,-1);
                raw.SENDFAX =        snmp.GetAsInt(sqlTable.SendFax,-1);
                raw.RECEIVEFAX =     snmp.GetAsInt(sqlTable.ReceiveFax,-1);
                raw.PLOTTERSQUARE = snmp.GetAsInt(sqlTable.PlotterSquare, -1);
                raw.PLOTTERRUNNING = snmp.GetAsInt(sqlTable.PlotterRunning, -1);

                // Both PRINT_A4 and the general TOTAL must answer for the result to count as
                // supported. After that, any other counter that reads -1 simply stays at its
                // default in the returned counter.
                if (raw.PRINT_A4 >= 0 && raw.TOTAL >= 0)
                {
                    counter.TOTAL = raw.TOTAL;
                    counter.PRINT_A4 = raw.PRINT_A4;
                    if (raw.PRINT_A4_COLOR >=0) counter.PRINT_A4_COLOR = raw.PRINT_A4_COLOR;
                    if (raw.PRINT_A3 >= 0) counter.PRINT_A3 = raw.PRINT_A3;
                    if (raw.PRINT_A3_COLOR >= 0) counter.PRINT_A3_COLOR = raw.PRINT_A3_COLOR;
                    if (raw.COPY_A4 >= 0) counter.COPY_A4 = raw.COPY_A4;
                    if (raw.COPY_A4_COLOR >= 0) counter.COPY_A4_COLOR = raw.COPY_A4_COLOR;
                    if (raw.COPY_A3 >= 0) counter.COPY_A3 = raw.COPY_A3;
                    if (raw.COPY_A3_COLOR >= 0) counter.COPY_A3_COLOR = raw.COPY_A3_COLOR;
                    if (raw.SCAN4MAIL >= 0) counter.SCAN4MAIL = raw.SCAN4MAIL;
                    if (raw.SCAN4NET >= 0) counter.SCAN4NET = raw.SCAN4NET;
                    if (raw.SENDFAX >= 0) counter.SENDFAX = raw.SENDFAX;
                    if (raw.RECEIVEFAX >= 0) counter.RECEIVEFAX = raw.RECEIVEFAX;
                    supported = true;
                }
            }

            return counter;
        }


        /// <summary>
        /// Returns the entries of currentCounters whose values differ from the entry with the same
        /// key in baseCounters. For example, a key with base 100 and current 120 is returned with
        /// 120, and keys with equal values are dropped. A key missing from the base dictionary
        /// makes the Dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public Dictionary<string, int> GetChangedCounters(SnmpCounter baseCounters, SnmpCounter currentCounters)
        {
            Dictionary<string, int> baseDictionary = baseCounters.countersDictionary;
            return currentCounters.countersDictionary.Where( entry => baseDictionary[entry.Key] != entry.Value).ToDictionary( entry => entry.Key,entry => entry.Value);
        }


        /// <summary>
        /// Reads brand-specific OIDs and derives black-and-white and color counts, reporting
        /// supported only when the OIDs a brand needs all answer. raw keeps the values as read,
        /// with -1 for anything not read or not answered, so callers can show them next to the
        /// derived counts. A brand with no case here leaves supported false and returns an empty
        /// counter.
        /// </summary>
        public SnmpCounter GetCounters(SnmpDeviceBrand brand, out bool supported, out RawSnmpCounter raw)
        {
            SnmpCounter counter = new SnmpCounter();
            // Starting all five raw fields at -1 marks the ones a brand does not read, which
            // TestSnmp then displays unchanged.
            raw = new RawSnmpCounter();
            raw.BW = -1;
            raw.COLOR= -1;
            raw.LOW_COLOR = -1;
            raw.TWO_COLOR = -1;
            raw.TOTAL = -1;
            supported = false;

            switch (brand)
            {
                case SnmpDeviceBrand.KONICA_MINOLTA:
                    {
                        raw.BW =        snmp.Receive(MIB.Konica.BW).AsInt(-1);
                        raw.COLOR =     snmp.Receive(MIB.Konica.COLOR).AsInt(-1);
                        raw.TWO_COLOR = snmp.Receive(MIB.Konica.TWO_COLORS).AsInt(-1);

                        // The optional second color counter is added only when it answers. For
                        // example, COLOR 400 and TWO_COLOR 50 give counter.COLOR 450, and with
                        // TWO_COLOR at -1 the result is 400.
                        if (raw.BW >= 0 && raw.COLOR >= 0)
                        {
                            if (raw.TWO_COLOR >= 0)
                            {
                                counter.COLOR = raw.COLOR + raw.TWO_COLOR;
                            }
                            else
                            {
                                counter.COLOR = raw.COLOR;
                            }
                            counter.BW = raw.BW;
                            supported = true;
                        }
                        break;
                    }
                case SnmpDeviceBrand.RICOH:
                    {
                        raw.COLOR =   snmp.Receive(MIB.Ricoh.COLOR).AsInt(-1);
                        raw.TOTAL =   snmp.Receive(MIB.Ricoh.TOTAL).AsInt(-1);

                        // These brands report a total and a color count, so black-and-white is
                        // derived. For example, TOTAL 1000 and COLOR 300 give BW 700. A total
                        // below the color count is rejected so BW can never go negative.
                        if (raw.TOTAL >= 0 && raw.COLOR >= 0 && raw.TOTAL >= raw.COLOR)
                        {
                            counter.BW = raw.TOTAL - raw.COLOR;
                            counter.COLOR = raw.COLOR;
                            supported = true;
                        }
                        break;
                    }
                case SnmpDeviceBrand.LEXMARK:
                    {
                        raw.COLOR =   snmp.Receive(MIB.Lexmark.COLOR).AsInt(-1);
                        raw.TOTAL =   snmp.Receive(MIB.Lexmark.TOTAL).AsInt(-1);

                        if (raw.TOTAL >= 0 && raw.COLOR >= 0 && raw.TOTAL >= raw.COLOR)
                        {
                            counter.BW = raw.TOTAL - raw.COLOR;
                            counter.COLOR = raw.COLOR;
                            supported = true;
                        }
                        break;
                    }
                case SnmpDeviceBrand.UTAX_TA:
                    {
                        raw.COLOR =   snmp.Receive(MIB.Utax_TA.COLOR).AsInt(-1);
                        raw.TOTAL =   snmp.Receive(MIB.Utax_TA.TOTAL).AsInt(-1);

                        if (raw.TOTAL >= 0 && raw.COLOR >= 0 && raw.TOTAL >= raw.COLOR)
                        {
                            counter.BW = raw.TOTAL - raw.COLOR;
                            counter.COLOR = raw.COLOR;
                            supported = true;
                        }
                        break;
                    }

                case SnmpDeviceBrand.SOLVIMEX:
                    {
                        raw.BW = snmp.Receive(MIB.Solvimex.BW).AsInt(-1);
                        raw.COLOR = snmp.Receive(MIB.Solvimex.COLOR).AsInt(-1);
                        raw.LOW_COLOR = snmp.Receive(MIB.Solvimex.LOW_COLOR).AsInt(-1);

                        // Same pattern as the two-part color sum above. LOW_COLOR is optional and
                        // added only when it is 0 or more, while BW and COLOR are both required.
                        if (raw.BW >= 0 && raw.COLOR >= 0)
                        {
                            if (raw.LOW_COLOR >= 0)
                            {
                                counter.COLOR = raw.COLOR + raw.LOW_COLOR;
                            }
                            else
                            {
                                counter.COLOR = raw.COLOR;
                            }
                            counter.BW = raw.BW;
                            supported = true;
                        }
                        break;
                    }

                case SnmpDeviceBrand.SOLVIMEX_ESF_BW:
                    {
                        // This brand reads the SolvimexEsf black-and-white OID and reports color as
                        // 0.
                        raw.BW = snmp.Receive(MIB.SolvimexEsf.BW).AsInt(-1);

                        // Only one OID is needed, so a black-and-white-only device is supported as
                        // soon as its BW counter answers.
                        if (raw.BW >= 0)
                        {
                            counter.BW = raw.BW;
                            counter.COLOR = 0;
                            supported = true;
                        }
                        break;
                    }

                case SnmpDeviceBrand.SHARP:
                    {
                        raw.BW =    snmp.Receive(MIB.Sharp.BW).AsInt(-1);
                        raw.COLOR = snmp.Receive(MIB.Sharp.COLOR).AsInt(-1);

                        if (raw.BW >= 0 && raw.COLOR >= 0)
                        {
                            counter.BW = raw.BW;
                            counter.COLOR = raw.COLOR;
                            supported = true;
                        }
                        break;
                    }

                case SnmpDeviceBrand.SOLVIMEX_ESF:
                    {
                        raw.BW =    snmp.Receive(MIB.SolvimexEsf.BW).AsInt(-1);
                        raw.COLOR = snmp.Receive(MIB.SolvimexEsf.COLOR).AsInt(-1);

                        if (raw.BW >= 0 && raw.COLOR >= 0)
                        {
                            counter.BW = raw.BW;
                            counter.COLOR = raw.COLOR;
                            supported = true;
                        }
                        break;
                    }

                case SnmpDeviceBrand.Unknown:
                    {
                        // Fallback for unidentified devices: the general page total is reported
                        // entirely as black-and-white, and COLOR stays at its default.
                        raw.TOTAL = snmp.Receive(MIB.General.TOTAL).AsInt(-1);

                        if (raw.TOTAL >= 0)
                        {
                            counter.BW = raw.TOTAL;
                            supported = true;
                        }
                        break;
                    }
            }

            return counter;
        }

        /// <summary>
        /// Chooses a delete route from the command name and returns whatever snmp.Send returns.
        /// Names that match no route return an empty string, and nothing is sent.
        /// </summary>
        public string DeleteSuspendedJobs(string deleteCommand,string writeCommunity)
        {
            string jobId = string.Empty;
            // Names are matched exactly and with case, so "ricoh" falls to the default.
            switch (deleteCommand)
            {
                #region InfoTec & Ricoh
                case "InfoTec":
                case "Ricoh":
                    return snmp.Send(MIB.RICOH_DELETE, "2",writeCommunity);
                #endregion
                #region Konica & Oce
                case "Konica":
                case "Oce":
                    jobId = snmp.GetAsString(MIB.KONICA_JOBID);
                    // The job id must be read before the OID is built, because it replaces the %id
                    // placeholder. For example, id 17 turns the OID ending in ".%id" into one
                    // ending in ".17".
                    StringBuilder command = new StringBuilder(MIB.KONICA_DELETE);
                    command.Replace("%id", jobId);
                    return snmp.Send(command.ToString(), "2",writeCommunity);
                #endregion
                #region TA, Kyocera & UTAX
                case "Kyocera":
                case "TA":
                case "UTAX":
                    // This route keeps the OID fixed and sends the job id that was just read as
                    // the value to set.
                    jobId = snmp.GetAsString(MIB.KYOCERA_JOBID);
                    return snmp.Send(MIB.KYOCERA_DELETE, jobId, writeCommunity);
                #endregion
                default:
                        return string.Empty;
            }
        }


        /// <summary>
        /// Probes the toner-level OIDs with indices 1 to 6 and reports missing color toner when
        /// entry 2, 3 or 4 does not answer. The loop stops at the first unanswered index after the
        /// first one, so later entries keep the array default 0.
        /// </summary>
        public bool HasNoColorToner()
        {
            int size = MIBP.TONER_LEVEL.Length;
            int[] tonerLevel = new int[size];
            for (int i = 0; i < size; i++)
            {
                int value = snmp.Receive(MIBP.TONER_LEVEL + (i + 1).ToString()).AsInt(-1);
                tonerLevel[i] = value;
                // A failure at index 1 (i == 0) does not stop the scan; only later failures do.
                if (value == -1 && i > 0) break;
            }
            // For example, if indices 1 and 2 answer and index 3 fails, tonerLevel[2] is -1, the
            // loop stops, and the result is true.
            if (tonerLevel[3] == -1 || tonerLevel[2] == -1 || tonerLevel[1] == -1) return true;
            return false;
        }

        /// <summary>
        /// An unanswered read gives 0, so a silent device reports no suspended jobs.
        /// </summary>
        public bool HasSuspendedJobs()
        {
            int blinkJobStatus = snmp.Receive(MIB.Solvimex.JOB_STATUS_BLINK_REASON).AsInt(0);
            // Both bounds are inclusive: 10 and 54 count as suspended, and 55 does not.
            if (blinkJobStatus >= 10 && blinkJobStatus <= 54) return true;
            return false;
        }

        /// <summary>
        /// Builds a diagnostic snapshot: upper-cased identity strings, the detected brand,
        /// readiness, localized status text, decoded error bits, and counters when the brand's
        /// counters answer. When the device returns neither description nor model, it returns the
        /// empty record without further queries.
        /// </summary>
        public TestSnmpData TestSnmp()
        {
            TestSnmpData testSnmpData = new TestSnmpData();

            string deviceDescription = snmp.Receive(MIB.DEVICE_DESCRIPTION).AsString();
            string modelName = snmp.Receive(MIB.MODEL_NAME).AsString();
            if (string.IsNullOrEmpty(deviceDescription) && string.IsNullOrEmpty(modelName)) return testSnmpData;

            testSnmpData.DeviceDesc = deviceDescription == null ? string.Empty : deviceDescription.ToUpper();
            testSnmpData.Model = modelName == null ? string.Empty : modelName.ToUpper();

            // GetDeviceBrand reads both description strings again and may probe many brands, so
            // this step dominates the method's network cost.
            SnmpDeviceBrand brand = this.GetDeviceBrand();

            testSnmpData.Brand = brand;
            int deviceState = snmp.Receive(MIB.DEVICE_STATE).AsInt(0);
            int printerStatus = snmp.Receive(MIB.PRINTER_STATUS).AsInt(0);
            string sErrorHex = snmp.Receive(MIB.S_ERROR).AsHex();
            // logReady true with doLog false means only a ready result is logged here.
            testSnmpData.IsReady = this.IsDeviceReady(brand, false, true);
            // For example, deviceState 2 and printerStatus 3 produce "<running text>[2] <idle
            // text>[3]". Unmapped values such as 0 give an empty text before the brackets.
            testSnmpData.Status = parseDeviceStatus(deviceState) + "[" + deviceState + "] " + parsePrinterStatus(printerStatus) + "[" + printerStatus + "]";
            testSnmpData.StatusErrors = parseSError(sErrorHex);
            // The raw hex is appended as a last line only when at least one error bit was decoded.
            if (testSnmpData.StatusErrors.Count > 0) testSnmpData.StatusErrors.Add("[" + sErrorHex + "]");

            bool supported = false;
            RawSnmpCounter raw = new RawSnmpCounter();
            // The counters and raw values are stored only when supported, so a failed read leaves
            // both properties unset.
            SnmpCounter counters = this.GetCounters(brand, out supported, out raw);
            testSnmpData.FoundCounters = supported;
            if (supported)
            {
                testSnmpData.SnmpCounter = counters;
                testSnmpData.RawSnmpCounter = raw;
            }
            return testSnmpData;
        }

        /// <summary>
        /// Same diagnostic as TestSnmp but with counters taken from the database table selected by
        /// tableId. Brand and IsReady are not filled in, so no brand probing takes place.
        /// </summary>
        public TestSnmpData TestSnmp (OID tableId)
        {
            TestSnmpData testSnmpData = new TestSnmpData();

            string deviceDescription = snmp.GetAsString(MIB.DEVICE_DESCRIPTION);
            string modelName = snmp.GetAsString(MIB.MODEL_NAME);
            // Same early return as the other overload: without any identity string, no status or
            // counters are read.
            if (string.IsNullOrEmpty(deviceDescription) && string.IsNullOrEmpty(modelName)) return testSnmpData;

            testSnmpData.DeviceDesc = deviceDescription == null ? string.Empty : deviceDescription.ToUpper();
            testSnmpData.Model = modelName == null ? string.Empty : modelName.ToUpper();

            int deviceState = snmp.GetAsInt(MIB.DEVICE_STATE, 0);
            int printerStatus = snmp.GetAsInt(MIB.PRINTER_STATUS, 0);
            string sErrorHex = snmp.Receive(MIB.S_ERROR).AsHex();
            testSnmpData.Status = parseDeviceStatus(deviceState) + "[" + deviceState + "] " + parsePrinterStatus(printerStatus) + "[" + printerStatus + "]";
            testSnmpData.StatusErrors = parseSError(sErrorHex);
            if (testSnmpData.StatusErrors.Count > 0) testSnmpData.StatusErrors.Add("[" + sErrorHex + "]");

            bool supported = false;
            RawSnmpCounter raw = new RawSnmpCounter();
            SnmpCounter counters = this.GetCounters(tableId, out supported, out raw);
            testSnmpData.FoundCounters = supported;
            if (supported)
            {
                testSnmpData.SnmpCounter = counters;
                testSnmpData.RawSnmpCounter = raw;
            }
            return testSnmpData;            
        }

        #region helper methods

        /// <summary>
        /// Maps hrDeviceStatus 1 to 5 to localized texts. Any other value, including the 0 fallback
        /// for an unanswered read, gives an empty string.
        /// </summary>
        string parseDeviceStatus(int deviceStatus)
        {
            string result = string.Empty;
            switch (deviceStatus)
            {
                case 1: //Unknown   (1),
                    result = Core.Misc.Text.GetText("queue.snmp.test.device_status.unknown");
                    break;
                case 2: //Running   (2),
                    result = Core.Misc.Text.GetText("queue.snmp.test.device_status.running");
                    break;
                case 3: //Warning   (3),
                    result = Core.Misc.Text.GetText("queue.snmp.test.device_status.warning");
                    break;
                case 4: //Testing   (4),
                    result = Core.Misc.Text.GetText("queue.snmp.test.device_status.testing");
                    break;
                case 5: //Down      (5)
                    result = Core.Misc.Text.GetText("queue.snmp.test.device_status.down");
                    break;
            }
            return result;
        }

        /// <summary>
        /// Maps hrPrinterStatus 1 to 5 to localized texts. Values outside that range give an empty
        /// string.
        /// </summary>
        string parsePrinterStatus(int printerStatus)
        {
            string result = string.Empty;
            switch (printerStatus)
            {
                case 1: //Other     (1),
                    result = Core.Misc.Text.GetText("queue.snmp.test.printer_status.other");
                    break;
                case 2: //Unknown   (2),
                    result = Core.Misc.Text.GetText("queue.snmp.test.printer_status.unknown");
                    break;
                case 3: //Idle      (3),
                    result = Core.Misc.Text.GetText("queue.snmp.test.printer_status.idle");
                    break;
                case 4: //Printing  (4),
                    result = Core.Misc.Text.GetText("queue.snmp.test.printer_status.printing");
                    break;
                case 5: //Warmup    (5)
                    result = Core.Misc.Text.GetText("queue.snmp.test.printer_status.warmup");
                    break;
            }
            return result;
        }

        /// <summary>
        /// Decodes the two-byte error bitset from its hex form into one localized text per set bit.
        /// Index i of the text table matches the i-th bit counted from the most significant bit of
        /// the first byte. sErrorText[15] is never assigned.
        /// </summary>
        List<string> parseSError(string sErrorHex)
        {
            String[] sErrorText = new String[16];
            sErrorText[0] = Core.Misc.Text.GetText("queue.snmp.test.s_error.low_paper");
            sErrorText[1] = Core.Misc.Text.GetText("queue.snmp.test.s_error.no_paper");
            sErrorText[2] = Core.Misc.Text.GetText("queue.snmp.test.s_error.low_toner");
            sErrorText[3] = Core.Misc.Text.GetText("queue.snmp.test.s_error.no_toner");
            sErrorText[4] = Core.Misc.Text.GetText("queue.snmp.test.s_error.door_open");
            sErrorText[5] = Core.Misc.Text.GetText("queue.snmp.test.s_error.jam");
            sErrorText[6] = Core.Misc.Text.GetText("queue.snmp.test.s_error.offline");
            sErrorText[7] = Core.Misc.Text.GetText("queue.snmp.test.s_error.service_requested");
            sErrorText[8] = Core.Misc.Text.GetText("queue.snmp.test.s_error.input_tray_missing");
            sErrorText[9] = Core.Misc.Text.GetText("queue.snmp.test.s_error.output_tray_missing");
            sErrorText[10] = Core.Misc.Text.GetText("queue.snmp.test.s_error.marker_supply_missing");
            sErrorText[11] = Core.Misc.Text.GetText("queue.snmp.test.s_error.output_near_full");
            sErrorText[12] = Core.Misc.Text.GetText("queue.snmp.test.s_error.output_full");
            sErrorText[13] = Core.Misc.Text.GetText("queue.snmp.test.s_error.input_tray_empty");
            sErrorText[14] = Core.Misc.Text.GetText("queue.snmp.test.s_error.overdue_prevent_maintenance");

            // Spaces are removed so hex with byte separators parses as a single number.
            sErrorHex = sErrorHex.Replace(" ", "");
            // A single byte is padded with a zero second byte, so "A1" is read as "A100" and its
            // bits fill the first eight positions.
            if (sErrorHex.Length == 2)
            {
                sErrorHex += "00";
            }
            // For example, "A100" is 41216, which gives the bits 1010000100000000. Positions 0, 2
            // and 7 are set, so the texts at those indices are returned.
            string bits = Convert.ToString(Convert.ToInt32(sErrorHex, 16), 2).PadLeft(16, '0');
            List<string> result = new List<string>();
            // Bits are scanned left to right, so the result keeps the table order, starting from
            // index 0.
            for (int i = 0; i < bits.Length; i++)
            {
                char c = bits[i];
                if (c == '1')
                {
                    result.Add(sErrorText[i]);
                }
            }
            return result;
        }

        #endregion
    }
}
