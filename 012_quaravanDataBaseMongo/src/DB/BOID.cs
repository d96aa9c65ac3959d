using System;
using MongoDB.Bson;
using quaravan.Core.DB;

namespace quaravan.DataBase.Mongo.DB
{
    /// <summary>
    /// class representing Identifier
    /// </summary>
    internal sealed class BOID : BsonObjectId, OID, IEquatable<OID>
    {
        /// <summary>
        /// One shared empty instance backs Null, so every caller gets the same object.
        /// </summary>
        private static BOID empty = new BOID(ObjectId.Empty);
        private ObjectId value;

        /// <summary>
        /// empty oid
        /// </summary>
        public static OID Null
        {
            get
            {
                return (OID)BOID.empty;
            }
        }

        internal BOID(ObjectId oid)
          : base(oid)
        {
            this.value = oid;
        }

        /// <summary>
        /// returns true if the oid is null otherwise false
        /// </summary>
        public bool IsNull
        {
            get
            {
                // Three checks count as null: the empty ObjectId value, equality with the shared
                // empty instance, and a BSON null.
                return (ObjectId)this.value == ObjectId.Empty || (this.Equals(BOID.Null) || this.IsBsonNull);
            }
        }

        /// <summary>
        /// compares the current identifier with the <paramref name="other"/>
        /// </summary>
        /// <param name="other">identifier to be compared</param>
        /// <returns>true if both identifiers are equal</returns>
        public bool Equals(OID other)
        {
            // Compares only the ObjectId values, so two distinct BOID instances wrapping the same
            // id are equal; the argument must convert to a BOID.
            return this.value == ((BOID)other.ToBoid()).value;
        }

        /// <summary>
        /// Explicit implementation so the OID interface exposes the raw id bytes from the BSON
        /// base.
        /// </summary>
        byte[] OID.ToByteArray()
        {
            return base.ToByteArray();
        }
    }
}
