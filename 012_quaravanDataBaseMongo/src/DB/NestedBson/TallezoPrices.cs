/*
 * Maps eight price-line slots of a nested BSON document to PriceType values. Each slot is stored
 * as its enum member name under line1 to line8 and read back with no_printing as the fallback.
 * GetAllPriceLines walks Keys.AllKeys and returns every slot in one map keyed by the raw field
 * names, using the same parsing and default as the single properties. Adding a line means adding a
 * key constant, its property and an entry in AllKeys.
 */
using quaravan.Core.DB.NestedBson;
using quaravan.ToolBox.Misc;

namespace quaravan.DataBase.Mongo.DB.NestedBson
{
    internal abstract class TalleZoPrices : DBBson.DBNestedBson, ITallezoPrices
    {
        internal struct Keys
        {
            internal const string LINE1 = "line1";
            internal const string LINE2 = "line2";
            internal const string LINE3 = "line3";
            internal const string LINE4 = "line4";
            internal const string LINE5 = "line5";
            internal const string LINE6 = "line6";
            internal const string LINE7 = "line7";
            internal const string LINE8 = "line8";
            /// <summary>
            /// Drives GetAllPriceLines: its order is the order of insertion into the map, and a key
            /// left out here never appears in that map.
            /// </summary>
            internal static string[] AllKeys = { LINE1, LINE2, LINE3, LINE4, LINE5, LINE6, LINE7, LINE8 };
        }

        internal TalleZoPrices(DBBson parent, string bsonKey) : base(parent, bsonKey) { }

        /// <summary>
        /// Each LineN getter parses the stored name and returns no_printing for an unset slot. The
        /// setter stores value.ToString(), which is the enum member name, so the getter can parse
        /// it back.
        /// </summary>
        public PriceType Line1 { get { return EnumUtil.Parse<PriceType>(this.GetAsString(Keys.LINE1), PriceType.no_printing); } set { PriceType _value = value; this.SetString(Keys.LINE1, _value.ToString()); } }
        public PriceType Line2 { get { return EnumUtil.Parse<PriceType>(this.GetAsString(Keys.LINE2), PriceType.no_printing); } set { PriceType _value = value; this.SetString(Keys.LINE2, _value.ToString()); } }
        public PriceType Line3 { get { return EnumUtil.Parse<PriceType>(this.GetAsString(Keys.LINE3), PriceType.no_printing); } set { PriceType _value = value; this.SetString(Keys.LINE3, _value.ToString()); } }
        public PriceType Line4 { get { return EnumUtil.Parse<PriceType>(this.GetAsString(Keys.LINE4), PriceType.no_printing); } set { PriceType _value = value; this.SetString(Keys.LINE4, _value.ToString()); } }
        public PriceType Line5 { get { return EnumUtil.Parse<PriceType>(this.GetAsString(Keys.LINE5), PriceType.no_printing); } set { PriceType _value = value; this.SetString(Keys.LINE5, _value.ToString()); } }
        public PriceType Line6 { get { return EnumUtil.Parse<PriceType>(this.GetAsString(Keys.LINE6), PriceType.no_printing); } set { PriceType _value = value; this.SetString(Keys.LINE6, _value.ToString()); } }
        public PriceType Line7 { get { return EnumUtil.Parse<PriceType>(this.GetAsString(Keys.LINE7), PriceType.no_printing); } set { PriceType _value = value; this.SetString(Keys.LINE7, _value.ToString()); } }
        public PriceType Line8 { get { return EnumUtil.Parse<PriceType>(this.GetAsString(Keys.LINE8), PriceType.no_printing); } set { PriceType _value = value; this.SetString(Keys.LINE8, _value.ToString()); } }


        /// <summary>
        /// Explicit interface implementation, so it can only be called through an ITallezoPrices
        /// reference. Map keys are the stored strings "line1" to "line8", not the property names.
        /// </summary>
        Map<string, PriceType> ITallezoPrices.GetAllPriceLines()
        {
            Map<string, PriceType> ret = new Map<string, PriceType>();
            foreach (var key in Keys.AllKeys)
            {
                // Reads each field directly instead of through the LineN properties, so this
                // default must stay the same as theirs for both views to agree.
                ret.Put(key, EnumUtil.Parse<PriceType>(GetAsString(key), PriceType.no_printing));
            }
            return ret;
        }
    }
}
