/*
 * Settable page counters with the same print, copy, scan and fax fields as RawSnmpCounter, but
 * only BW, COLOR and TOTAL for the summed figures. Unlike CounterResult it has no methods, so any
 * colour or black-and-white sum must be read from BW and COLOR.
 */
namespace quaravan.Core.Util.Snmp {

    public sealed class SnmpCounter {
        // accumulated page counter
        public int BW { get; set; }

        public int COLOR { get; set; }

        /// <summary>
        /// TOTAL is a plain property, and nothing here keeps it equal to BW plus COLOR.
        /// </summary>
        public int TOTAL { get; set; }

        //////////////////////////////////////////////
        // print A4
        public int PRINT_A4 { get; set; }

        public int PRINT_A4_COLOR { get; set; }

        //////////////////////////////////////////////
        // print A3
        public int PRINT_A3_COLOR { get; set; }

        public int PRINT_A3 { get; set; }

        //////////////////////////////////////////////
        // COPY A4
        public int COPY_A4 { get; set; }

        public int COPY_A4_COLOR { get; set; }

        //////////////////////////////////////////////
        // COPY A3
        public int COPY_A3 { get; set; }

        public int COPY_A3_COLOR { get; set; }

        //////////////////////////////////////////////
        public int SCAN4MAIL { get; set; }

        public int SCAN4NET { get; set; }

        public int SENDFAX { get; set; }

        public int RECEIVEFAX { get; set; }
    }
}
