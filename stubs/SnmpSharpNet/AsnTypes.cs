// Stand-in for the SNMP library SnmpSharpNet (not served here): the ASN.1/BER value types that the
// product's SNMP code builds and reads, with their BER encoding and decoding.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;

namespace SnmpSharpNet
{
    /// <summary>
    /// BER tags, lengths and the reading of tag-length-value triples.
    /// </summary>
    internal static class Ber
    {
        public static void WriteLength(List<byte> buffer, int length)
        {
            if (length < 0x80)
            {
                buffer.Add((byte)length);
                return;
            }
            var bytes = new List<byte>();
            while (length > 0)
            {
                bytes.Insert(0, (byte)(length & 0xFF));
                length >>= 8;
            }
            buffer.Add((byte)(0x80 | bytes.Count));
            buffer.AddRange(bytes);
        }

        public static void Write(List<byte> buffer, byte tag, IList<byte> content)
        {
            buffer.Add(tag);
            WriteLength(buffer, content.Count);
            buffer.AddRange(content);
        }

        /// <summary>
        /// Reads tag and length at pos; pos is left at the first content byte.
        /// </summary>
        public static byte ReadHeader(byte[] buffer, ref int pos, int end, out int length)
        {
            if (pos + 2 > end)
            {
                throw new SnmpDecodingException("Buffer too short for a BER header");
            }
            var tag = buffer[pos++];
            int first = buffer[pos++];
            if (first < 0x80)
            {
                length = first;
            }
            else
            {
                var count = first & 0x7F;
                if (count == 0 || count > 4 || pos + count > end)
                {
                    throw new SnmpDecodingException("Invalid BER length");
                }
                length = 0;
                for (var i = 0; i < count; i++)
                {
                    length = (length << 8) | buffer[pos++];
                }
            }
            if (length < 0 || pos + length > end)
            {
                throw new SnmpDecodingException("BER length beyond the end of the buffer");
            }
            return tag;
        }

        public static int ReadInteger(byte[] buffer, ref int pos, int end)
        {
            int length;
            var tag = ReadHeader(buffer, ref pos, end, out length);
            if (tag != AsnType.INTEGER)
            {
                throw new SnmpDecodingException("INTEGER expected, found tag 0x" + tag.ToString("X2"));
            }
            var value = (int)ToSigned(buffer, pos, length);
            pos += length;
            return value;
        }

        public static long ToSigned(byte[] buffer, int pos, int length)
        {
            if (length == 0)
            {
                return 0;
            }
            long value = (buffer[pos] & 0x80) != 0 ? -1 : 0;
            for (var i = 0; i < length; i++)
            {
                value = (value << 8) | buffer[pos + i];
            }
            return value;
        }

        public static ulong ToUnsigned(byte[] buffer, int pos, int length)
        {
            ulong value = 0;
            for (var i = 0; i < length; i++)
            {
                value = (value << 8) | buffer[pos + i];
            }
            return value;
        }

        public static byte[] FromSigned(long value)
        {
            var bytes = new List<byte>();
            do
            {
                bytes.Insert(0, (byte)(value & 0xFF));
                value >>= 8;
            }
            while (!((value == 0 && (bytes[0] & 0x80) == 0) || (value == -1 && (bytes[0] & 0x80) != 0)));
            return bytes.ToArray();
        }

        public static byte[] FromUnsigned(ulong value)
        {
            var bytes = new List<byte>();
            do
            {
                bytes.Insert(0, (byte)(value & 0xFF));
                value >>= 8;
            }
            while (value != 0);
            if ((bytes[0] & 0x80) != 0)
            {
                bytes.Insert(0, 0);
            }
            return bytes.ToArray();
        }
    }

    /// <summary>
    /// Base of every SNMP value.
    /// </summary>
    public abstract class AsnType
    {
        public const byte INTEGER = 0x02;
        public const byte OCTETSTRING = 0x04;
        public const byte NULL = 0x05;
        public const byte OBJECTIDENTIFIER = 0x06;
        public const byte SEQUENCE = 0x30;
        public const byte IPADDRESS = 0x40;
        public const byte COUNTER32 = 0x41;
        public const byte GAUGE32 = 0x42;
        public const byte TIMETICKS = 0x43;
        public const byte OPAQUE = 0x44;
        public const byte COUNTER64 = 0x46;
        public const byte NOSUCHOBJECT = 0x80;
        public const byte NOSUCHINSTANCE = 0x81;
        public const byte ENDOFMIBVIEW = 0x82;

        /// <summary>
        /// The BER tag of the value.
        /// </summary>
        public byte Type { get; protected set; }

        internal abstract byte[] EncodeContent();

        internal void Encode(List<byte> buffer)
        {
            Ber.Write(buffer, Type, EncodeContent());
        }

        /// <summary>
        /// Reads one value at pos and moves pos past it.
        /// </summary>
        internal static AsnType Decode(byte[] buffer, ref int pos, int end)
        {
            int length;
            var tag = Ber.ReadHeader(buffer, ref pos, end, out length);
            var start = pos;
            pos += length;
            switch (tag)
            {
                case INTEGER:
                    return new Integer32((int)Ber.ToSigned(buffer, start, length));
                case OCTETSTRING:
                case OPAQUE:
                    var data = new byte[length];
                    Array.Copy(buffer, start, data, 0, length);
                    return new OctetString(data) { Type = tag };
                case NULL:
                    return new Null();
                case OBJECTIDENTIFIER:
                    return Oid.FromBer(buffer, start, length);
                case IPADDRESS:
                    if (length != 4)
                    {
                        throw new SnmpDecodingException("IpAddress of " + length + " bytes");
                    }
                    return new IpAddress(new[] { buffer[start], buffer[start + 1], buffer[start + 2], buffer[start + 3] });
                case COUNTER32:
                    return new Counter32((uint)Ber.ToUnsigned(buffer, start, length));
                case GAUGE32:
                    return new Gauge32((uint)Ber.ToUnsigned(buffer, start, length));
                case TIMETICKS:
                    return new TimeTicks((uint)Ber.ToUnsigned(buffer, start, length));
                case COUNTER64:
                    return new Counter64(Ber.ToUnsigned(buffer, start, length));
                case NOSUCHOBJECT:
                case NOSUCHINSTANCE:
                case ENDOFMIBVIEW:
                    return new V2Error(tag);
                default:
                    throw new SnmpDecodingException("Unknown value type 0x" + tag.ToString("X2"));
            }
        }
    }

    public class Integer32 : AsnType
    {
        public Integer32() : this(0)
        {
        }

        public Integer32(int value)
        {
            Type = INTEGER;
            Value = value;
        }

        public Integer32(string value) : this(int.Parse(value, CultureInfo.InvariantCulture))
        {
        }

        public int Value { get; set; }

        internal override byte[] EncodeContent()
        {
            return Ber.FromSigned(Value);
        }

        public override string ToString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Base of the unsigned 32-bit values (Counter32, Gauge32, TimeTicks).
    /// </summary>
    public abstract class UInteger32 : AsnType
    {
        protected UInteger32(byte type, uint value)
        {
            Type = type;
            Value = value;
        }

        public uint Value { get; set; }

        internal override byte[] EncodeContent()
        {
            return Ber.FromUnsigned(Value);
        }

        public override string ToString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }
    }

    public class Counter32 : UInteger32
    {
        public Counter32(uint value) : base(COUNTER32, value)
        {
        }
    }

    public class Gauge32 : UInteger32
    {
        public Gauge32(uint value) : base(GAUGE32, value)
        {
        }
    }

    /// <summary>
    /// Hundredths of a second; ToString gives the plain number.
    /// </summary>
    public class TimeTicks : UInteger32
    {
        public TimeTicks(uint value) : base(TIMETICKS, value)
        {
        }
    }

    public class Counter64 : AsnType
    {
        public Counter64(ulong value)
        {
            Type = COUNTER64;
            Value = value;
        }

        public ulong Value { get; set; }

        internal override byte[] EncodeContent()
        {
            return Ber.FromUnsigned(Value);
        }

        public override string ToString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Bytes; ToString gives the text when every byte is printable ASCII, otherwise the bytes as
    /// two-digit hex numbers separated by single spaces ("0A 1B").
    /// </summary>
    public class OctetString : AsnType
    {
        private byte[] data;

        public OctetString(string value) : this(Encoding.UTF8.GetBytes(value ?? string.Empty))
        {
        }

        public OctetString(byte[] value)
        {
            Type = OCTETSTRING;
            data = value ?? new byte[0];
        }

        public byte[] ToArray()
        {
            return (byte[])data.Clone();
        }

        public int Length => data.Length;

        internal override byte[] EncodeContent()
        {
            return data;
        }

        public bool IsPrintable => data.All(b => (b >= 0x20 && b < 0x7F) || b == '\r' || b == '\n' || b == '\t');

        public override string ToString()
        {
            if (IsPrintable)
            {
                return Encoding.ASCII.GetString(data);
            }
            return string.Join(" ", data.Select(b => b.ToString("X2")));
        }
    }

    public class Null : AsnType
    {
        public Null()
        {
            Type = NULL;
        }

        internal override byte[] EncodeContent()
        {
            return new byte[0];
        }

        public override string ToString()
        {
            return "Null";
        }
    }

    /// <summary>
    /// The SNMPv2 exceptions in a response varbind: noSuchObject, noSuchInstance, endOfMibView.
    /// </summary>
    public class V2Error : AsnType
    {
        public V2Error(byte type)
        {
            Type = type;
        }

        internal override byte[] EncodeContent()
        {
            return new byte[0];
        }

        public override string ToString()
        {
            switch (Type)
            {
                case NOSUCHOBJECT: return "noSuchObject";
                case NOSUCHINSTANCE: return "noSuchInstance";
                default: return "endOfMibView";
            }
        }
    }

    /// <summary>
    /// An object identifier, written dotted ("1.3.6.1.2.1.1.1.0").
    /// </summary>
    public class Oid : AsnType
    {
        private uint[] arcs;

        public Oid(string value)
        {
            Type = OBJECTIDENTIFIER;
            arcs = (value ?? string.Empty).Trim().TrimStart('.').Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => uint.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        }

        public Oid(uint[] value)
        {
            Type = OBJECTIDENTIFIER;
            arcs = (uint[])value.Clone();
        }

        public uint[] ToArray()
        {
            return (uint[])arcs.Clone();
        }

        public int Length => arcs.Length;

        /// <summary>
        /// True when this OID lies below (or is) the given root.
        /// </summary>
        public bool IsRootOf(Oid child)
        {
            return child.arcs.Length >= arcs.Length && arcs.SequenceEqual(child.arcs.Take(arcs.Length));
        }

        internal static Oid FromBer(byte[] buffer, int pos, int length)
        {
            var values = new List<uint>();
            uint current = 0;
            for (var i = 0; i < length; i++)
            {
                var b = buffer[pos + i];
                current = (current << 7) | (uint)(b & 0x7F);
                if ((b & 0x80) == 0)
                {
                    if (values.Count == 0)
                    {
                        var first = Math.Min(current / 40, 2u);
                        values.Add(first);
                        values.Add(current - first * 40);
                    }
                    else
                    {
                        values.Add(current);
                    }
                    current = 0;
                }
            }
            return new Oid(values.ToArray());
        }

        internal override byte[] EncodeContent()
        {
            var bytes = new List<byte>();
            if (arcs.Length == 0)
            {
                return bytes.ToArray();
            }
            var subIds = new List<uint> { arcs[0] * 40 + (arcs.Length > 1 ? arcs[1] : 0) };
            subIds.AddRange(arcs.Skip(2));
            foreach (var subId in subIds)
            {
                var chunk = new List<byte> { (byte)(subId & 0x7F) };
                var rest = subId >> 7;
                while (rest > 0)
                {
                    chunk.Insert(0, (byte)(0x80 | (rest & 0x7F)));
                    rest >>= 7;
                }
                bytes.AddRange(chunk);
            }
            return bytes.ToArray();
        }

        public override string ToString()
        {
            return string.Join(".", arcs.Select(a => a.ToString(CultureInfo.InvariantCulture)));
        }

        public override bool Equals(object obj)
        {
            return obj is Oid other && arcs.SequenceEqual(other.arcs);
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }

    /// <summary>
    /// An IPv4 address value; converts to System.Net.IPAddress.
    /// </summary>
    public class IpAddress : AsnType
    {
        private readonly byte[] address;

        public IpAddress(string value) : this(IPAddress.Parse(value).GetAddressBytes())
        {
        }

        public IpAddress(byte[] value)
        {
            Type = IPADDRESS;
            if (value == null || value.Length != 4)
            {
                throw new ArgumentException("An IPv4 address has 4 bytes");
            }
            address = (byte[])value.Clone();
        }

        public IpAddress(IPAddress value) : this(value.GetAddressBytes())
        {
        }

        public static implicit operator IPAddress(IpAddress value)
        {
            return value == null ? null : new IPAddress(value.address);
        }

        internal override byte[] EncodeContent()
        {
            return (byte[])address.Clone();
        }

        public override string ToString()
        {
            return string.Join(".", address.Select(b => b.ToString(CultureInfo.InvariantCulture)));
        }
    }
}
