using System;
using System.Collections.Generic;
using System.Text;

namespace quaravan.LdapProxy.Ldap.Asn1
{
    /// <summary>
    /// The Asn1BerWriter defines a base class for writing BER encoded Asn.1
    /// structures as a byte array.
    /// </summary>
    internal abstract class Asn1BerWriter
    {
        /// <summary>
        /// Method returns a brand new LDAP simple value represented as
        /// a byte array.
        /// </summary>
        /// <param name="value">The simple value.</param>
        /// <returns>A byte array representing the simple value.</returns>
        protected byte[] GetSimpleValue(ILdapSimpleValue value)
        {
            // Init ASN.1 Identifier UNIVERSAL primitive value
            var id = new Asn1Identifier()
            {
                Class = Asn1Class.Universal,
                Primitive = true
            };

            // A value of any type not listed keeps zero content and tag number 0, and is written
            // as 0x00 0x00.
            byte[] bytes = new byte[0];

            if (value is LdapBool)
            {
                bytes = WriteContent(((LdapBool)value).Value);
                id.TagNumber = (int)Asn1Tag.Bool; // Boolean
            }
            else if (value is LdapInteger)
            {
                bytes = WriteContent(((LdapInteger)value).Value);
                id.TagNumber = (int)Asn1Tag.Integer; // Integer
            }
            else if (value is LdapString)
            {
                bytes = WriteContent(((LdapString)value).Value);
                id.TagNumber = (int)Asn1Tag.OctetString; // Octet string
            }
            else if (value is LdapEnumeration)
            {
                bytes = WriteContent(((LdapEnumeration)value).Value);
                id.TagNumber = (int)Asn1Tag.Enumerated; // Enumerated
            }

            byte[] bytesId = WriteIdentifier(id);
            byte[] bytesLength = WriteLength(bytes.Length);

            byte[] result = new byte[bytesId.Length + bytesLength.Length + bytes.Length];

            Buffer.BlockCopy(bytesId, 0, result, 0, bytesId.Length);
            Buffer.BlockCopy(bytesLength, 0, result, bytesId.Length, bytesLength.Length);
            Buffer.BlockCopy(bytes, 0, result, bytesId.Length + bytesLength.Length, bytes.Length);

            return result;
        }

        /// <summary>
        /// Method returns a brand new LDAP complex value.
        /// </summary>
        /// <param name="id">The ASN.1 identifier of the complex value.</param>
        /// <param name="args">Arguments to be used when creating the packet, these packets will be included in the total packet size.</param>
        /// <returns>A byte array representing the complex value.</returns>
        protected byte[] GetComplexValue(Asn1Identifier id, params byte[][] args)
        {
            // The identifier and length are followed by the arguments joined in the order given.
            int dataLength = 0;

            foreach (var arg in args)
            {
                dataLength += arg.Length;
            }

            var bytesId = WriteIdentifier(id);
            var bytesLength = WriteLength(dataLength);

            byte[] result = new byte[bytesId.Length + bytesLength.Length + dataLength];

            Buffer.BlockCopy(bytesId, 0, result, 0, bytesId.Length);
            Buffer.BlockCopy(bytesLength, 0, result, bytesId.Length, bytesLength.Length);

            int cnt = bytesId.Length + bytesLength.Length;

            foreach (var arg in args)
            {
                Buffer.BlockCopy(arg, 0, result, cnt, arg.Length);
                cnt += arg.Length;
            }

            return result;
        }

        #region Private Methods
        /// <summary>
        /// Method writes the Asn1 identifier to a byte array.
        /// </summary>
        /// <param name="asn1ID">The Asn1 identifier structure.</param>
        /// <returns>Returns a byte array representing the Asn.1 identifier.</returns>
        private byte[] WriteIdentifier(Asn1Identifier asn1ID)
        {
            var iClass = (int)asn1ID.Class << 6;
            iClass |= asn1ID.Primitive ? 0 : 0x20;

            // Tags of 31 or more use the escape value 0x1F and are always written into a fixed
            // six-byte array. Unused leading positions stay 0x80, so tag 200 becomes 0x1F 0x80
            // 0x80 0x81 0x48 0x80 0x48 plus continuation bits; every byte except the last gets the
            // continuation bit.
            if (asn1ID.TagNumber >= 0x1F)
            {
                byte[] value = new byte[6];

                iClass |= 0x1f;
                value[0] = (byte)(iClass);

                int tagMask = asn1ID.TagNumber;

                for (int i = value.Length - 1; i > 0; --i)
                {
                    if (tagMask != 0)
                    {
                        //binary and to seven bits
                        value[i] = (byte)(tagMask & 0x7f);
                        //shift by seven
                        tagMask >>= 7;
                    }

                    if (i != value.Length - 1)
                        value[i] |= 0x80;
                }
                return value;
            }
            else
            {
                // Tags below 31 fit in the low five bits of a single byte.
                iClass |= asn1ID.TagNumber;
            }

            return new byte[1] { (byte)iClass };
        }

        /// <summary>
        /// Method writes the Asn1 length to a byte array.
        /// </summary>
        /// <param name="length">The length.</param>
        /// <returns>Returns a byte array representing the Asn.1 length.</returns>
        private byte[] WriteLength(int length)
        {
            // Indefinite form?
            if (length == -1)
                return new byte[] { 0x80 };

            // Short form?
            if (length < 128)
                return new byte[] { (byte)length };

            // Lengths of 128 or more always use the four-byte long form 0x84 plus four big-endian
            // bytes, e.g. 300 gives 84 00 00 01 2C. This form is never shortened.
            byte[] value = new byte[5];

            // Set the number of octets to 4 (= 32 bit)
            value[0] = 0x84;

            for (int i = value.Length - 1; i > 0; --i)
            {
                if (length != 0)
                {
                    //binary and to 1 byte (8 bits)
                    value[i] = (byte)(length & 0xff);
                    //shift by 8
                    length >>= 8;
                }
            }
            return value;
        }

        /// <summary>
        /// Method writes the Asn1 value for a boolean.
        /// </summary>
        /// <param name="content">The content of the value.</param>
        /// <returns>Returns a byte array representing the Asn.1 value.</returns>
        private byte[] WriteContent(bool content)
        {
            return new byte[] { content ? (byte)0x01 : (byte)0x00 };
        }

        /// <summary>
        /// Method writes the Asn1 value for an int.
        /// </summary>
        /// <param name="content">The content of the value.</param>
        /// <returns>Returns a byte array representing the Asn.1 value.</returns>
        private byte[] WriteContent(int content)
        {
            // Zero is written as one 0x00 byte; the general loop would emit nothing for it.
            if (content == 0)
                return new byte[1] { 0x00 };

            var result = new List<byte>();
            // Bytes are collected least significant first until the rest is pure sign fill and the
            // last byte's high bit matches the sign. This gives the minimal two's-complement form,
            // e.g. 128 becomes 00 80 and -129 becomes FF 7F.
            int expectedFillerValue = content < 0 ? -1 : 0;
            byte mostSignificantByte;

            do
            {
                mostSignificantByte = (byte)(content & 0xff);
                result.Add(mostSignificantByte);
                content >>= 8;
            } while (content != expectedFillerValue
                     || ((mostSignificantByte & 0x80) != 0) != (expectedFillerValue != 0));

            // The list is reversed into big-endian order.
            byte[] final = new byte[result.Count];
            int finalIdx = result.Count - 1;
            foreach (var b in result)
                final[finalIdx--] = b;

            return final;
        }

        /// <summary>
        /// Method writes the Asn1 value for a string.
        /// </summary>
        /// <param name="content">The content of the value.</param>
        /// <returns>Returns a byte array representing the Asn.1 value.</returns>
        private byte[] WriteContent(string content)
        {
            // UTF-8 with no terminator, so the content length equals the encoded byte count.
            return Encoding.UTF8.GetBytes(content);
        }
        #endregion
    }
}
