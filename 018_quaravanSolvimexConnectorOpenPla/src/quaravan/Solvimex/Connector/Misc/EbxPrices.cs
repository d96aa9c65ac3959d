using System;

namespace quaravan.Solvimex.Connector.Misc
{
    /// <summary>	
    /// Container class for the prices that the Solvimex MFP determined for a print/copy/... session.
    /// </summary>
    public sealed class EbxPrices
    {
        /// <value> The price of a full color (4+C) print on a small paper size.</value>
        public int FullColorSmall {get;set;}

        /// <value>The price of a full color (4+C) print on a large paper size.</value>
        public int FullColorLarge {get;set;}

        /// <value>The price of a multi color (2+C) print on a small paper size.</value>
        public int TwinColorSmall {get;set;}

        /// <value>The price of a multi color (2+C) print on a large paper size.</value>
        public int TwinColorLarge {get;set;}

        /// <value>The price of a black (4) print on a small page size.</value>
        public int BlackSmall {get;set;}

        /// <value>The price of a black (4) print on a large page size.</value>
        public int BlackLarge {get;set;}

        /// <value>The price of a mono color (2) print on a small page size.</value>
        public int MonoColorSmall {get;set;}

        /// <value>The price of a mono color (2) print on a large page size.</value>
        public int MonoColorLarge {get;set;}

        /// <value>The price of a black scan on the Solvimex MFP.</value>
        public int BlackScan {get;set;}

        /// <value>The price of a full color (4+C) on the Solvimex MFP.</value>
        public int ColorScan {get;set;}

        /// <value>The price of a erasable blue (4+BEB) print on a large page size.</value>
        public int ErasableBlueLarge {get;set;}

        /// <value>The price of a erasable blue (4+BEB) print on a small page size.</value>
        public int ErasableBlueSmall { get; set;}

        /// <summary>
        /// Returns a string that represents the current <see cref="EbxPrices"/>. Since this class holds prices,
        /// the string holds the prices for the various print, copy and/or scan actions.
        /// </summary>
        /// <returns>A string that represents the current <see cref="EbxPrices"/></returns>
        public override string ToString()
        {
            // Each price pair is printed small|large, except erasableblue, which prints
            // large|small because ErasableBlueLarge comes first in the arguments. With
            // ErasableBlueLarge 12 and ErasableBlueSmall 8 the text ends "erasableblue=12|8", so
            // parsers must not assume small comes first there.
            return String.Format("fullcolor={0}|{1}, twincolor={2}|{3}, black={4}|{5}, monocolor={6}|{7}, blackscan={8}, colorscan={9}, erasableblue={10}|{11}",
                FullColorSmall, FullColorLarge, TwinColorSmall, TwinColorLarge, BlackSmall, BlackLarge, MonoColorSmall, MonoColorLarge,
                BlackScan, ColorScan, ErasableBlueLarge, ErasableBlueSmall);
        }
    }
}
