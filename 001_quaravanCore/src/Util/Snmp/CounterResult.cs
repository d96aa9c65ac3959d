/*
 * Holds page counts split by print or copy, A4 or A3, and colour or black-and-white, plus scan and
 * fax counts. The two methods below add the colour fields and the black-and-white fields into
 * separate totals.
 */
namespace quaravan.Core.Util.Snmp {
    public sealed class CounterResult {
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

        public int SCAN4MAIL { get; set; }

        public int SCAN4NET { get; set; }

        public int SENDFAX { get; set; }

        public int RECEIVEFAX { get; set; }


		//////////////////////////////////////////////
        public int getColorPages(){
			// Adds only the four colour print and copy fields; scan and fax counts are left out.
			// For example, PRINT_A4_COLOR 10 and COPY_A3_COLOR 2 with the rest 0 give 12.
			return this.PRINT_A3_COLOR + this.PRINT_A4_COLOR + this.COPY_A3_COLOR + this.COPY_A4_COLOR;
		}

		/// <summary>
		/// Adds the four non-colour fields, so no page counted as colour is included. For example,
		/// PRINT_A4 100 and COPY_A4 5 give 105.
		/// </summary>
		public int getBWPages(){
			return this.PRINT_A3 + this.PRINT_A4 + this.COPY_A3 + this.COPY_A4;
		}

    }
}
