/*
 * Plain settable counters for one device: BW, two-colour, low-colour, colour and total figures
 * next to per-format print and copy counts and scan and fax counts. No code here ties the fields
 * to each other, so any total must be set by the caller.
 */
namespace quaravan.Core.Util.Snmp {

    public sealed class RawSnmpCounter {
        public int BW { get; set; }

        /// <summary>
        /// TWO_COLOR and LOW_COLOR have no counterpart in SnmpCounter, which keeps only BW, COLOR
        /// and TOTAL.
        /// </summary>
        public int TWO_COLOR { get; set; }

        public int LOW_COLOR { get; set; }

        public int COLOR { get; set; }

        /// <summary>
        /// TOTAL is stored, not computed, so it can differ from the sum of the other fields.
        /// </summary>
        public int TOTAL { get; set; }

        //////////////////////////////////////////////
        // print A4
        public int PRINT_A4 { get; set; }

        public int PRINT_A4_COLOR { get; set; }

        //////////////////////////////////////////////
        // print A3
        public int PRINT_A3 { get; set; }

        public int PRINT_A3_COLOR { get; set; }

        //////////////////////////////////////////////
        // COPY A4
        public int COPY_A4 { get; set; }

        public int COPY_A4_COLOR { get; set; }

        //////////////////////////////////////////////
        // COPY A3
        public int COPY_A3 { get; set; }

        public int COPY_A3_COLOR { get; set; }

        public int SCAN4MAIL { get; set; }

        public int SCAN4NET { get; set; }

        public int SENDFAX { get; set; }

        public int RECEIVEFAX { get; set; }
    }
}
