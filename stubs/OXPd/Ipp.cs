// Stand-in for the OXPd SDK's IPP message classes (OXPd.Helpers.IppRequest, IppResponse): encodes
// requests and decodes responses in the IPP binary form (RFC 8010), using the tree's IppAttribute*,
// IppAttributeGroup and IppBinaryReader.
namespace OXPd.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Threading;

    /// <summary>An IPP request: version 2.0, operation id, request id, attribute groups, document data.</summary>
    public class IppRequest
    {
        private static int lastRequestId;

        private short operationId;
        private readonly int requestId;
        private readonly List<IppAttributeGroup> attributeGroups = new List<IppAttributeGroup>();

        public IppRequest()
        {
            requestId = Interlocked.Increment(ref lastRequestId);
        }

        /// <summary>The document bytes sent after the attributes, or null.</summary>
        public byte[] Data { get; set; }

        public int RequestId
        {
            get { return requestId; }
        }

        public void SetOperationId(IppConstants.IppOperation operation)
        {
            operationId = (short)operation;
        }

        public void AddAttributeGroup(IppAttributeGroup attributeGroup)
        {
            attributeGroups.Add(attributeGroup);
        }

        public byte[] ToArray()
        {
            List<byte> bytes = new List<byte>();
            bytes.Add(2);
            bytes.Add(0);
            bytes.AddRange(IppAttribute.ToByteArray(operationId));
            bytes.AddRange(IppAttribute.ToByteArray(requestId));
            foreach (IppAttributeGroup group in attributeGroups)
                bytes.AddRange(group.GetBytes());
            bytes.Add((byte)IppConstants.IppTag.IPP_TAG_END);
            if (Data != null)
                bytes.AddRange(Data);
            return bytes.ToArray();
        }
    }

    /// <summary>An IPP response decoded from the bytes a printer sent.</summary>
    public class IppResponse
    {
        private readonly List<IppAttributeGroup> attributeGroups = new List<IppAttributeGroup>();

        /// <summary>Throws EndOfStreamException or InvalidDataException when the bytes are cut short.</summary>
        public IppResponse(byte[] response)
        {
            if (response == null)
                throw new ArgumentNullException("response");
            OriginalResponse = response;
            using (IppBinaryReader reader = new IppBinaryReader(new MemoryStream(response)))
            {
                MajorVersion = reader.ReadByte();
                MinorVersion = reader.ReadByte();
                StatusCode = (IppConstants.IppStatus)reader.ReadInt16();
                RequestId = reader.ReadInt32();

                IppAttributeGroup group = null;
                while (true)
                {
                    byte tag = reader.ReadByte();
                    if (tag == (byte)IppConstants.IppTag.IPP_TAG_END)
                        break;
                    if (tag < 0x10)
                    {
                        group = new IppAttributeGroup(tag);
                        attributeGroups.Add(group);
                        continue;
                    }
                    if (group == null)
                        throw new InvalidDataException("IPP attribute before any attribute group");
                    string name = reader.ReadString(reader.ReadInt16());
                    short length = reader.ReadInt16();
                    byte[] value = reader.ReadBytes(length);
                    if (value.Length != length)
                        throw new EndOfStreamException("IPP attribute value cut short");
                    group.AddAttribute(Decode(tag, name, value));
                }
                Data = reader.ReadToEnd();
            }
        }

        private static IIppAttribute Decode(byte tag, string name, byte[] value)
        {
            if ((tag == (byte)IppConstants.IppTag.IPP_TAG_INTEGER || tag == (byte)IppConstants.IppTag.IPP_TAG_ENUM) && value.Length == 4)
                return new IppAttributeInteger(tag, name, (value[0] << 24) | (value[1] << 16) | (value[2] << 8) | value[3]);
            bool text = tag >= (byte)IppConstants.IppTag.IPP_TAG_TEXT && tag <= (byte)IppConstants.IppTag.IPP_TAG_MEMBERNAME;
            if (text && Array.TrueForAll(value, b => b < 0x80))
                return new IppAttributeString(tag, name, Encoding.ASCII.GetString(value));
            return new IppAttributeBytes(tag, name, value);
        }

        public byte MajorVersion { get; private set; }
        public byte MinorVersion { get; private set; }
        public IppConstants.IppStatus StatusCode { get; private set; }
        public int RequestId { get; private set; }

        /// <summary>Bytes after the end-of-attributes tag, or null.</summary>
        public byte[] Data { get; private set; }

        public byte[] OriginalResponse { get; private set; }

        public List<IppAttributeGroup> AttributeGroups
        {
            get { return attributeGroups; }
        }

        /// <summary>The first attribute of this name in a group with this tag, or null.</summary>
        public IIppAttribute GetAttribute(IppConstants.IppTag groupTag, string name)
        {
            foreach (IppAttributeGroup group in attributeGroups)
            {
                if (group.Tag != (byte)groupTag)
                    continue;
                foreach (IIppAttribute attribute in group.Attributes)
                {
                    if (attribute.GetName() == name)
                        return attribute;
                }
            }
            return null;
        }

        private IIppAttribute GetJobAttribute(string name)
        {
            IIppAttribute attribute = GetAttribute(IppConstants.IppTag.IPP_TAG_JOB, name);
            if (attribute == null)
                throw new InvalidOperationException("IPP response (status " + StatusCode + ") holds no " + name);
            return attribute;
        }

        public int GetJobId()
        {
            return (int)GetJobAttribute(IppConstants.AttributeNameJobId).GetValue();
        }

        public string GetJobUUID()
        {
            return Encoding.UTF8.GetString(GetJobAttribute("job-uuid").GetValueBytes());
        }

        public IppConstants.IppJobState GetJobState()
        {
            return (IppConstants.IppJobState)(int)GetJobAttribute("job-state").GetValue();
        }
    }
}
