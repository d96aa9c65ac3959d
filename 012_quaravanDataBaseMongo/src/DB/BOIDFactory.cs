using System.Collections.Generic;
using MongoDB.Bson;
using quaravan.Core.DB;

namespace quaravan.DataBase.Mongo.DB
{
    /// <summary>
    /// class responsible for all data base operations
    /// which concern operations of OIDs
    /// </summary>
    public sealed class BOIDFactory : OIDFactory
    {
        /// <summary>
        /// converts strings to <see cref="OID"/>s
        /// </summary>
        public OID Parse(string value)
        {
            // A null or empty string maps to the empty ObjectId rather than throwing, so callers
            // get an OID whose IsNull is true; any other string must be valid ObjectId hex or the
            // constructor throws.
            return new BOID(string.IsNullOrEmpty(value) ? ObjectId.Empty : new ObjectId((string)value));
        }

        /// <summary>
        /// returns true if the oid is null otherwise false
        /// </summary>
        public bool IsNull(OID oid)
        {
            return oid.IsNull;
        }

        /// <summary>
        /// converts a <see cref="List"/> of strings to <see cref="List"/> of OIDs
        /// </summary>
        public List<OID> Parse(List<string> values)
        {
            List<OID> candidateList = new List<OID>();
            foreach (string str in values)
            {
                OID oid = this.Parse(str);
                // Null and empty entries are dropped, so the result can be shorter than the input
                // and positions do not line up.
                if (!oid.IsNull)
                    candidateList.Add(oid);
            }
            return candidateList;
        }
    }
}
