/*
 * Wraps a nested BSON sub-document that holds a balance: the current value, a limit, warning
 * settings and a prices sub-document. Every scalar property reads and writes one BaseKeys field
 * through the base class's typed getters and setters. The constructor makes sure the prices key
 * exists before the Prices property wraps it. Turning Warning off also clears the already-warned
 * flag.
 */
using MongoDB.Bson;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.Misc.Currency;

namespace quaravan.DataBase.Mongo.DB.NestedBson
{
    internal abstract class Balance : DBBson.DBNestedBson, IBalance
    {
        internal struct BaseKeys
        {
            //current balance
            internal const string VALUE = "value";
            //maximum balance
            internal const string LIMIT = "limit";
            //Should the user be warned ?
            internal const string WARNING = "warning";
            //level to reach to be warned
            internal const string WARN_LIMIT = "warn_limit";
            //Warning has already been sent for this period
            internal const string HAS_ALREADY_WARNED = "has_already_warned";
            //Allow overriding prices in case of ebx job
            internal const string USE_EBX_PRICES = "use_ebx_prices";
            //Prices object
            internal const string PRICES = "ebx_limit_prices";
        }

        internal Balance(DBBson parent, string bsonKey) : base(parent, bsonKey)
        {
            // A document loaded without prices gains an empty sub-document here, so the PricesBson
            // wrapper created under that key has a document to work on.
            if (!bson.Contains(BaseKeys.PRICES))
            {
                bson.Add(BaseKeys.PRICES, new BsonDocument());
            }
        }

        public int Value { get { return this.GetAsInt(BaseKeys.VALUE); } set { this.SetInt(BaseKeys.VALUE, value); } }
        public int Limit { get { return this.GetAsInt(BaseKeys.LIMIT); } set { this.SetInt(BaseKeys.LIMIT, value); } }
        /// <summary>
        /// Setting Warning to false also resets HasAlreadyWarned, so turning warnings back on later
        /// starts with the flag cleared. Setting it to true leaves the flag unchanged.
        /// </summary>
        public bool Warning { get { return this.GetAsBool(BaseKeys.WARNING, false); } set { this.SetBool(BaseKeys.WARNING, value); if (!value) HasAlreadyWarned = false; } }
        public int WarnLimit { get { return this.GetAsInt(BaseKeys.WARN_LIMIT); } set { this.SetInt(BaseKeys.WARN_LIMIT, value); } }
        public bool HasAlreadyWarned { get { return this.GetAsBool(BaseKeys.HAS_ALREADY_WARNED, false); } set { this.SetBool(BaseKeys.HAS_ALREADY_WARNED, value); } }
        public bool UseEbxPrices { get { return this.GetAsBool(BaseKeys.USE_EBX_PRICES, false); } set { this.SetBool(BaseKeys.USE_EBX_PRICES, value); } }
        /// <summary>
        /// Cache for the Prices wrapper, created on the first read of Prices; later reads return
        /// the same instance.
        /// </summary>
        IPrices balanceEbxLimitPrices = null;
        public IPrices Prices { get { return this.balanceEbxLimitPrices == null ? (this.balanceEbxLimitPrices = new PricesBson(this)) : this.balanceEbxLimitPrices; } }

        public string ToCurrencyString(bool useCurrencySymbol)
        {
            // Formats only Value; Limit and WarnLimit play no part in the string.
            return new CurrencyBuilder().Create(this.Value, useCurrencySymbol);
        }
        #region PricesBson

        public sealed class PricesBson : Prices
        {
            public PricesBson(Balance parent) : base(parent, Balance.BaseKeys.PRICES) { }
        }
        #endregion
    }
}
