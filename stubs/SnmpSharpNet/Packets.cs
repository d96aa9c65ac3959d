// Stand-in for the SNMP library SnmpSharpNet (not served here): SNMPv1/v2c messages (version,
// community, PDU) and their BER encoding and decoding.
using System;
using System.Collections.Generic;

namespace SnmpSharpNet
{
    public class SnmpException : Exception
    {
        public SnmpException(string message) : base(message)
        {
        }

        public SnmpException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// The agent could not be reached or did not answer in time.
    /// </summary>
    public class SnmpNetworkException : SnmpException
    {
        public SnmpNetworkException(string message) : base(message)
        {
        }

        public SnmpNetworkException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class SnmpDecodingException : SnmpException
    {
        public SnmpDecodingException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// An SNMP message: version, community and one PDU.
    /// </summary>
    public abstract class SnmpPacket
    {
        protected SnmpPacket(SnmpVersion version, string community, Pdu pdu)
        {
            Version = version;
            Community = new OctetString(community ?? string.Empty);
            PduBase = pdu;
        }

        public SnmpVersion Version { get; protected set; }

        public OctetString Community { get; set; }

        protected Pdu PduBase { get; set; }

        public Pdu Pdu => PduBase;

        /// <summary>
        /// The version field of a received message (0 = v1, 1 = v2c), or -1 when the buffer is no SNMP message.
        /// </summary>
        public static int GetProtocolVersion(byte[] buffer, int length)
        {
            try
            {
                var pos = 0;
                int seqLength;
                if (Ber.ReadHeader(buffer, ref pos, length, out seqLength) != AsnType.SEQUENCE)
                {
                    return -1;
                }
                return Ber.ReadInteger(buffer, ref pos, pos + seqLength);
            }
            catch (SnmpException)
            {
                return -1;
            }
        }

        public byte[] encode()
        {
            var content = new List<byte>();
            new Integer32((int)Version).Encode(content);
            Community.Encode(content);
            PduBase.Encode(content);
            var message = new List<byte>();
            Ber.Write(message, AsnType.SEQUENCE, content);
            return message.ToArray();
        }

        /// <summary>
        /// Reads the message from the first length bytes of the buffer; returns the bytes read.
        /// </summary>
        public int decode(byte[] buffer, int length)
        {
            var pos = 0;
            int seqLength;
            if (Ber.ReadHeader(buffer, ref pos, length, out seqLength) != AsnType.SEQUENCE)
            {
                throw new SnmpDecodingException("SNMP message expected");
            }
            var end = pos + seqLength;
            var version = Ber.ReadInteger(buffer, ref pos, end);
            if (version != (int)Version)
            {
                throw new SnmpDecodingException("SNMP version " + version + " where " + Version + " was expected");
            }
            Community = AsnType.Decode(buffer, ref pos, end) as OctetString ?? throw new SnmpDecodingException("Community expected");
            PduBase.Decode(buffer, ref pos, end);
            return end;
        }
    }

    public class SnmpV1Packet : SnmpPacket
    {
        public SnmpV1Packet() : this(string.Empty)
        {
        }

        public SnmpV1Packet(string community) : base(SnmpVersion.Ver1, community, new Pdu())
        {
        }
    }

    public class SnmpV2Packet : SnmpPacket
    {
        public SnmpV2Packet() : this(string.Empty)
        {
        }

        public SnmpV2Packet(string community) : base(SnmpVersion.Ver2, community, new Pdu())
        {
        }
    }

    /// <summary>
    /// An SNMPv1 trap message.
    /// </summary>
    public class SnmpV1TrapPacket : SnmpPacket
    {
        public SnmpV1TrapPacket() : this(string.Empty)
        {
        }

        public SnmpV1TrapPacket(string community) : base(SnmpVersion.Ver1, community, new TrapPdu())
        {
        }

        public new TrapPdu Pdu => (TrapPdu)PduBase;

        public TrapPdu TrapPdu => (TrapPdu)PduBase;
    }
}
