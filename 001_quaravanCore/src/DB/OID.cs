/*
 * OID is an equatable identifier with a null state and a byte-array form, and OIDFactory parses
 * one or many strings into OIDs and tests an OID for null.
 */
using System;
using System.Collections.Generic;

namespace quaravan.Core.DB
{
    public interface OID : IEquatable<OID>
    {
        bool IsNull { get; }

        byte[] ToByteArray();
    }
    public interface OIDFactory
    {
        OID Parse(string value);
        List<OID> Parse(List<string> values);
        bool IsNull(OID oid);
    }
}
