// Stand-in for the SNMP library SnmpSharpNet (not served here): variable bindings and PDUs with their
// BER encoding and decoding.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace SnmpSharpNet
{
    public enum SnmpVersion
    {
        Ver1 = 0,
        Ver2 = 1
    }

    /// <summary>
    /// PDU types with their BER tags.
    /// </summary>
    public enum PduType : byte
    {
        Get = 0xA0,
        GetNext = 0xA1,
        GetResponse = 0xA2,
        Set = 0xA3,
        Trap = 0xA4,
        GetBulk = 0xA5,
        Inform = 0xA6,
        V2Trap = 0xA7,
        Report = 0xA8
    }

    /// <summary>
    /// One variable binding: an OID and its value.
    /// </summary>
    public class Vb
    {
        public Vb(Oid oid, AsnType value)
        {
            Oid = oid;
            Value = value ?? new Null();
        }

        public Oid Oid { get; set; }

        public AsnType Value { get; set; }

        public override string ToString()
        {
            return Oid + ": " + Value;
        }
    }

    public class VbCollection : IEnumerable<Vb>
    {
        private readonly List<Vb> items = new List<Vb>();

        public VbCollection()
        {
        }

        public VbCollection(IEnumerable<Vb> vbs)
        {
            foreach (var vb in vbs)
            {
                items.Add(new Vb(vb.Oid, vb.Value));
            }
        }

        public Vb this[int index] => items[index];

        public int Count => items.Count;

        /// <summary>
        /// Adds the OID with a Null value, as a GET asks for it.
        /// </summary>
        public void Add(Oid oid)
        {
            items.Add(new Vb(oid, new Null()));
        }

        public void Add(Oid oid, AsnType value)
        {
            items.Add(new Vb(oid, value));
        }

        public void Add(Vb vb)
        {
            items.Add(vb);
        }

        public void Clear()
        {
            items.Clear();
        }

        public void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }

        public IEnumerator<Vb> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal void Encode(List<byte> buffer)
        {
            var content = new List<byte>();
            foreach (var vb in items)
            {
                var pair = new List<byte>();
                vb.Oid.Encode(pair);
                vb.Value.Encode(pair);
                Ber.Write(content, AsnType.SEQUENCE, pair);
            }
            Ber.Write(buffer, AsnType.SEQUENCE, content);
        }

        internal static VbCollection Decode(byte[] buffer, ref int pos, int end)
        {
            int length;
            if (Ber.ReadHeader(buffer, ref pos, end, out length) != AsnType.SEQUENCE)
            {
                throw new SnmpDecodingException("Varbind list expected");
            }
            var listEnd = pos + length;
            var result = new VbCollection();
            while (pos < listEnd)
            {
                int pairLength;
                if (Ber.ReadHeader(buffer, ref pos, listEnd, out pairLength) != AsnType.SEQUENCE)
                {
                    throw new SnmpDecodingException("Varbind expected");
                }
                var pairEnd = pos + pairLength;
                var oid = AsnType.Decode(buffer, ref pos, pairEnd) as Oid;
                if (oid == null)
                {
                    throw new SnmpDecodingException("Varbind without OID");
                }
                var value = AsnType.Decode(buffer, ref pos, pairEnd);
                result.Add(oid, value);
                pos = pairEnd;
            }
            return result;
        }
    }

    /// <summary>
    /// A GET, GET-NEXT, SET, response, SNMPv2 trap or inform PDU.
    /// </summary>
    public class Pdu
    {
        private static int nextRequestId = new Random().Next(1, 0x3FFFFFFF);

        public Pdu() : this(PduType.Get)
        {
        }

        public Pdu(PduType type)
        {
            Type = type;
            VbList = new VbCollection();
        }

        public PduType Type { get; set; }

        /// <summary>
        /// Set on the way out when still 0.
        /// </summary>
        public int RequestId { get; set; }

        public int ErrorStatus { get; set; }

        public int ErrorIndex { get; set; }

        /// <summary>
        /// For GET-BULK: the fields that hold the error status and index in the other PDUs.
        /// </summary>
        public int NonRepeaters { get { return ErrorStatus; } set { ErrorStatus = value; } }

        public int MaxRepetitions { get { return ErrorIndex; } set { ErrorIndex = value; } }

        public VbCollection VbList { get; private set; }

        public int VbCount => VbList.Count;

        public Vb GetVb(int index)
        {
            return VbList[index];
        }

        public Vb this[int index] => VbList[index];

        public void SetVbList(VbCollection list)
        {
            VbList = new VbCollection(list);
        }

        internal static int NewRequestId()
        {
            return Interlocked.Increment(ref nextRequestId) & 0x7FFFFFFF;
        }

        internal virtual void Encode(List<byte> buffer)
        {
            if (RequestId == 0)
            {
                RequestId = NewRequestId();
            }
            var content = new List<byte>();
            new Integer32(RequestId).Encode(content);
            new Integer32(ErrorStatus).Encode(content);
            new Integer32(ErrorIndex).Encode(content);
            VbList.Encode(content);
            Ber.Write(buffer, (byte)Type, content);
        }

        internal virtual void Decode(byte[] buffer, ref int pos, int end)
        {
            int length;
            var tag = Ber.ReadHeader(buffer, ref pos, end, out length);
            if (tag < 0xA0 || tag > 0xA8 || tag == (byte)PduType.Trap)
            {
                throw new SnmpDecodingException("Unexpected PDU type 0x" + tag.ToString("X2"));
            }
            var pduEnd = pos + length;
            Type = (PduType)tag;
            RequestId = Ber.ReadInteger(buffer, ref pos, pduEnd);
            ErrorStatus = Ber.ReadInteger(buffer, ref pos, pduEnd);
            ErrorIndex = Ber.ReadInteger(buffer, ref pos, pduEnd);
            VbList = VbCollection.Decode(buffer, ref pos, pduEnd);
            pos = pduEnd;
        }
    }

    /// <summary>
    /// The SNMPv1 Trap-PDU: enterprise, agent address, generic and specific trap, time stamp, varbinds.
    /// </summary>
    public class TrapPdu : Pdu
    {
        public TrapPdu() : base(PduType.Trap)
        {
            Enterprise = new Oid("0.0");
            AgentAddress = new IpAddress("0.0.0.0");
        }

        public Oid Enterprise { get; set; }

        public IpAddress AgentAddress { get; set; }

        public int Generic { get; set; }

        public int Specific { get; set; }

        public uint TimeStamp { get; set; }

        internal override void Encode(List<byte> buffer)
        {
            var content = new List<byte>();
            Enterprise.Encode(content);
            AgentAddress.Encode(content);
            new Integer32(Generic).Encode(content);
            new Integer32(Specific).Encode(content);
            new TimeTicks(TimeStamp).Encode(content);
            VbList.Encode(content);
            Ber.Write(buffer, (byte)PduType.Trap, content);
        }

        internal override void Decode(byte[] buffer, ref int pos, int end)
        {
            int length;
            if (Ber.ReadHeader(buffer, ref pos, end, out length) != (byte)PduType.Trap)
            {
                throw new SnmpDecodingException("SNMPv1 Trap-PDU expected");
            }
            var pduEnd = pos + length;
            Enterprise = AsnType.Decode(buffer, ref pos, pduEnd) as Oid ?? throw new SnmpDecodingException("Trap without enterprise OID");
            AgentAddress = AsnType.Decode(buffer, ref pos, pduEnd) as IpAddress ?? throw new SnmpDecodingException("Trap without agent address");
            Generic = Ber.ReadInteger(buffer, ref pos, pduEnd);
            Specific = Ber.ReadInteger(buffer, ref pos, pduEnd);
            var timeStamp = AsnType.Decode(buffer, ref pos, pduEnd) as TimeTicks ?? throw new SnmpDecodingException("Trap without time stamp");
            TimeStamp = timeStamp.Value;
            SetVbList(VbCollection.Decode(buffer, ref pos, pduEnd));
            pos = pduEnd;
        }
    }
}
