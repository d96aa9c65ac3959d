/*
 * Plain data holders for device details and page counters, with no logic beyond property storage
 * and a few computed views. TestSnmpData bundles descriptive fields, readiness and status, a list
 * of status errors, a found-counters flag, and two counter sets, SnmpCounter and RawSnmpCounter.
 * SnmpCounter exposes its values both as an ordered list and as a name-keyed dictionary, each
 * rebuilt on every read. CounterResult totals colour and black-and-white pages from its print and
 * copy counts.
 */
namespace quaravan.Terminal.Misc
{
    using quaravan.ToolBox.Misc;
    using System.Collections.Generic;
    public sealed class TestSnmpData
    {
        public string DeviceDesc { get; set; }
        public string Model { get; set; }
        public SnmpDeviceBrand Brand { get; set; }
        public bool IsReady { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Has no initializer, so it is null until assigned; callers must set it before adding
        /// errors.
        /// </summary>
        public List<string> StatusErrors { get; set; }
        public bool FoundCounters { get; set; }
        public SnmpCounter SnmpCounter { get; set; }
        public RawSnmpCounter RawSnmpCounter { get; set; }
    }

    public sealed class DrawerStatus
    {
        public string PaperFormat { get; set; }
        public int Level { get; set; }
    }

    public sealed class SnmpCounter
    {
        public int BW { get; set; }
        public int COLOR { get; set; }
        public int TOTAL { get; set; }
        public int PRINT_A4 { get; set; }
        public int PRINT_A4_COLOR { get; set; }
        public int PRINT_A3_COLOR { get; set; }
        public int PRINT_A3 { get; set; }
        public int COPY_A4 { get; set; }
        public int COPY_A4_COLOR { get; set; }
        public int COPY_A3 { get; set; }
        public int COPY_A3_COLOR { get; set; }
        public int SCAN4MAIL { get; set; }
        public int SCAN4NET { get; set; }
        public int SENDFAX { get; set; }
        public int RECEIVEFAX { get; set; }
        /// <summary>
        /// Builds a new 17-item list on every access, holding the int values as they are at that
        /// moment, so later property changes do not show in a list already taken. Order differs
        /// from declaration: PRINT_A3_COLOR comes before PRINT_A3, and the two plotter values come
        /// last.
        /// </summary>
        public List<int> AllCounters => new List<int>() { this.BW, this.COLOR, this.TOTAL, this.PRINT_A4, this.PRINT_A4_COLOR, this.PRINT_A3_COLOR, this.PRINT_A3, this.COPY_A4, this.COPY_A4_COLOR, this.COPY_A3, this.COPY_A3_COLOR, this.SCAN4MAIL, this.SCAN4NET, this.SENDFAX, this.RECEIVEFAX, this.PLOTTERRUNNING, this.PLOTTERSQUARE };
        public int PLOTTERRUNNING { get; set; }
        public int PLOTTERSQUARE { get; set; }

        /// <summary>
        /// Rebuilds a 17-entry dictionary on each read, keyed by strings matching the property
        /// names. The keys are distinct, so the initializer does not throw on a duplicate key.
        /// </summary>
        public Dictionary<string, int> countersDictionary => new Dictionary<string, int>() { 
            {"BW", this.BW },
            {"COLOR", this.COLOR},
            {"TOTAL", this.TOTAL},
            {"PRINT_A4", this.PRINT_A4},
            {"PRINT_A4_COLOR", this.PRINT_A4_COLOR},
            {"PRINT_A3_COLOR", this.PRINT_A3_COLOR},
            {"PRINT_A3", this.PRINT_A3 },
            {"COPY_A4", this.COPY_A4},
            {"COPY_A4_COLOR", this.COPY_A4_COLOR },
            {"COPY_A3", this.COPY_A3 },
            {"COPY_A3_COLOR", this.COPY_A3_COLOR },
            {"SCAN4MAIL", this.SCAN4MAIL },
            {"SCAN4NET", this.SCAN4NET },
            {"SENDFAX", this.SENDFAX },
            {"RECEIVEFAX", this.RECEIVEFAX },
            {"PLOTTERRUNNING", this.PLOTTERRUNNING },
            {"PLOTTERSQUARE", this.PLOTTERSQUARE} };
    }

    public sealed class CounterResult
    {
        public int PRINT_A4 { get; set; }
        public int PRINT_A4_COLOR { get; set; }
        public int PRINT_A3_COLOR { get; set; }
        public int PRINT_A3 { get; set; }
        public int COPY_A4 { get; set; }
        public int COPY_A4_COLOR { get; set; }
        public int COPY_A3 { get; set; }
        public int COPY_A3_COLOR { get; set; }
        public int SCAN4MAIL { get; set; }
        public int SCAN4NET { get; set; }
        public int SENDFAX { get; set; }
        public int RECEIVEFAX { get; set; }
        public int PLOTTERRUNNING { get; set; }
        public int PLOTTERSQUARE { get; set; }

        /// <summary>
        /// Adds only the four colour print and copy counts. Scan, fax and plotter counts are left
        /// out. For example, 2 + 10 + 1 + 5 gives 18.
        /// </summary>
        public int getColorPages()
        {
            return this.PRINT_A3_COLOR + this.PRINT_A4_COLOR + this.COPY_A3_COLOR + this.COPY_A4_COLOR;
        }
        /// <summary>
        /// The black-and-white counterpart of getColorPages, summing the four non-colour print and
        /// copy counts. For example, PRINT_A3 3 and PRINT_A4 20 with no copies gives 23.
        /// </summary>
        public int getBWPages()
        {
            return this.PRINT_A3 + this.PRINT_A4 + this.COPY_A3 + this.COPY_A4;
        }
    }
    /// <summary>
    /// Unlike SnmpCounter, it also carries TWO_COLOR and LOW_COLOR and offers no list or dictionary
    /// view.
    /// </summary>
    public sealed class RawSnmpCounter
    {
        public int BW { get; set; }
        public int TWO_COLOR { get; set; }
        public int LOW_COLOR { get; set; }
        public int COLOR { get; set; }
        public int TOTAL { get; set; }
        public int PRINT_A4 { get; set; }
        public int PRINT_A4_COLOR { get; set; }
        public int PRINT_A3 { get; set; }
        public int PRINT_A3_COLOR { get; set; }
        public int COPY_A4 { get; set; }
        public int COPY_A4_COLOR { get; set; }
        public int COPY_A3 { get; set; }
        public int COPY_A3_COLOR { get; set; }
        public int SCAN4MAIL { get; set; }
        public int SCAN4NET { get; set; }
        public int SENDFAX { get; set; }
        public int RECEIVEFAX { get; set; }
        public int PLOTTERSQUARE { get; set; }
        public int PLOTTERRUNNING { get; set; }
    }
}
