/*
 * Pairs a domain OID with a GUID and keeps both as one string: the OID text, then '_', then the
 * GUID. ToString returns that string, Parse reads it back, and equality and hashing compare it.
 */
using quaravan.Core.DB;
using quaravan.Core.Log;
using System;
using System.Collections.Generic;

namespace quaravan.Core.App.SecurityGroups
{
    public class DomainGuid : IEquatable<DomainGuid>
    {
        private static readonly char splitSymbol = '_';

        public OID DomainOID { get; private set; }

        public Guid Guid { get; private set; }

        private string id;

        public DomainGuid(IDomain domain, Guid guid) : this(domain.Oid, guid)
        {
            // Nothing to do here
        }

        public DomainGuid(OID domainOid, Guid guid)
        {
            // A null OID gives an empty prefix, so the id then starts with '_'.
            id = $"{domainOid?.ToString()}{splitSymbol}{guid.ToString()}";
            DomainOID = domainOid;
            Guid = guid;
        }

        public override string ToString()
        {
            return this.id;
        }

        public static DomainGuid Parse(string domainGuidString)
        {
            // Only the first two pieces are used. A string without '_' throws, and new Guid throws
            // on a malformed second piece.
            var splitted = domainGuidString.Split(splitSymbol);
            return new DomainGuid(DataBase.Oid.Parse(splitted[0]), new Guid(splitted[1]));
        }

        public static List<DomainGuid> Parse(List<string> domainGuidStrings)
        {
            List<DomainGuid> result = new List<DomainGuid>();

            try
            {
                // The first failing string ends the loop: it is logged, and only the entries
                // parsed before it are returned.
                foreach (var domainGuidString in domainGuidStrings)
                {
                    result.Add(Parse(domainGuidString));
                }
            }
            catch (Exception ex)
            {
                Logger.System().Error(ex);
            }

            return result;
        }

        #region IEquatable

        public bool Equals(DomainGuid other)
        {
            // Two instances are equal when their combined strings match, so instances built from
            // the same OID text and GUID behave as the same dictionary key.
            return other != null && id == other.id;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DomainGuid);
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }

        #endregion
    }
}
