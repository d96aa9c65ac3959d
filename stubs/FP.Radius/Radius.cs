// Stand-in for the FP.Radius RADIUS client library, which is not served here. It holds the members
// quaravan.Core's RadiusAuthentication calls and speaks real RADIUS (RFC 2865): an Access-Request
// with the User-Password hidden as PAP, sent over UDP, and the server's answer checked against its
// Response Authenticator.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace FP.Radius
{
    public enum RadiusCode : byte
    {
        ACCESS_REQUEST = 1,
        ACCESS_ACCEPT = 2,
        ACCESS_REJECT = 3,
        ACCOUNTING_REQUEST = 4,
        ACCOUNTING_RESPONSE = 5,
        ACCESS_CHALLENGE = 11,
        SERVER_STATUS = 12,
        STATUS_CLIENT = 13
    }

    public enum RadiusAttributeType : byte
    {
        USER_NAME = 1,
        USER_PASSWORD = 2,
        CHAP_PASSWORD = 3,
        NAS_IP_ADDRESS = 4,
        NAS_PORT = 5,
        SERVICE_TYPE = 6,
        FRAMED_PROTOCOL = 7,
        FRAMED_IP_ADDRESS = 8,
        FILTER_ID = 11,
        REPLY_MESSAGE = 18,
        STATE = 24,
        CLASS = 25,
        VENDOR_SPECIFIC = 26,
        SESSION_TIMEOUT = 27,
        IDLE_TIMEOUT = 28,
        CALLED_STATION_ID = 30,
        CALLING_STATION_ID = 31,
        NAS_IDENTIFIER = 32,
        NAS_PORT_TYPE = 61,
        MESSAGE_AUTHENTICATOR = 80
    }

    public class RadiusAttribute
    {
        public RadiusAttribute(RadiusAttributeType type, byte[] value)
        {
            if (value == null || value.Length > 253)
            {
                throw new ArgumentException("A RADIUS attribute holds 0 to 253 bytes.", "value");
            }
            Type = type;
            Value = value;
        }

        public RadiusAttributeType Type { get; private set; }

        public byte[] Value { get; private set; }

        public override string ToString()
        {
            return Type + "=" + Encoding.UTF8.GetString(Value);
        }
    }

    public class RadiusPacket
    {
        private readonly List<RadiusAttribute> attributes = new List<RadiusAttribute>();

        public RadiusPacket(RadiusCode packetType, byte identifier, byte[] authenticator)
        {
            PacketType = packetType;
            Identifier = identifier;
            Authenticator = authenticator;
        }

        public RadiusCode PacketType { get; private set; }

        public byte Identifier { get; private set; }

        public byte[] Authenticator { get; private set; }

        public IEnumerable<RadiusAttribute> Attributes
        {
            get { return attributes; }
        }

        public void SetAttribute(RadiusAttribute attribute)
        {
            attributes.Add(attribute);
        }

        internal byte[] AttributeBytes()
        {
            MemoryStream stream = new MemoryStream();
            foreach (RadiusAttribute attribute in attributes)
            {
                stream.WriteByte((byte)attribute.Type);
                stream.WriteByte((byte)(attribute.Value.Length + 2));
                stream.Write(attribute.Value, 0, attribute.Value.Length);
            }
            return stream.ToArray();
        }

        internal byte[] ToBytes()
        {
            byte[] attributeBytes = AttributeBytes();
            int length = 20 + attributeBytes.Length;
            byte[] data = new byte[length];
            data[0] = (byte)PacketType;
            data[1] = Identifier;
            data[2] = (byte)(length >> 8);
            data[3] = (byte)length;
            Buffer.BlockCopy(Authenticator, 0, data, 4, 16);
            Buffer.BlockCopy(attributeBytes, 0, data, 20, attributeBytes.Length);
            return data;
        }

        internal static RadiusPacket Parse(byte[] data, int count)
        {
            if (count < 20)
            {
                return null;
            }
            int length = (data[2] << 8) | data[3];
            if (length < 20 || length > count)
            {
                return null;
            }
            byte[] authenticator = new byte[16];
            Buffer.BlockCopy(data, 4, authenticator, 0, 16);
            RadiusPacket packet = new RadiusPacket((RadiusCode)data[0], data[1], authenticator);
            int i = 20;
            while (i + 2 <= length)
            {
                int attributeLength = data[i + 1];
                if (attributeLength < 2 || i + attributeLength > length)
                {
                    return null;
                }
                byte[] value = new byte[attributeLength - 2];
                Buffer.BlockCopy(data, i + 2, value, 0, value.Length);
                packet.attributes.Add(new RadiusAttribute((RadiusAttributeType)data[i], value));
                i += attributeLength;
            }
            return packet;
        }
    }

    public class RadiusClient
    {
        private static int nextIdentifier = new Random().Next(256);

        private readonly string host;
        private readonly byte[] secret;
        private readonly int timeout;
        private readonly uint port;
        private readonly uint sourcePort;

        public RadiusClient(string host, string sharedSecret, int timeout, uint port, uint sourcePort)
        {
            this.host = host;
            this.secret = Encoding.UTF8.GetBytes(sharedSecret ?? string.Empty);
            this.timeout = timeout;
            this.port = port;
            this.sourcePort = sourcePort;
        }

        /// <summary>
        /// An Access-Request for the user, its password hidden as RFC 2865 5.2 says.
        /// </summary>
        public RadiusPacket Authenticate(string username, string password)
        {
            byte[] authenticator = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(authenticator);
            }
            byte identifier = (byte)(System.Threading.Interlocked.Increment(ref nextIdentifier) & 0xff);
            RadiusPacket packet = new RadiusPacket(RadiusCode.ACCESS_REQUEST, identifier, authenticator);
            packet.SetAttribute(new RadiusAttribute(RadiusAttributeType.USER_NAME, Encoding.UTF8.GetBytes(username)));
            packet.SetAttribute(new RadiusAttribute(RadiusAttributeType.USER_PASSWORD, HidePassword(Encoding.UTF8.GetBytes(password), authenticator)));
            return packet;
        }

        /// <summary>
        /// Sends the request and waits for the matching, authenticated answer; each try waits the
        /// client's timeout. Null when no server answered.
        /// </summary>
        public Task<RadiusPacket> SendAndReceivePacket(RadiusPacket packet, int retries)
        {
            return Task.Run(() => Exchange(packet, Math.Max(1, retries)));
        }

        private RadiusPacket Exchange(RadiusPacket request, int tries)
        {
            byte[] data = request.ToBytes();
            using (UdpClient udp = Open())
            {
                udp.Client.ReceiveTimeout = timeout;
                IPEndPoint server = new IPEndPoint(Resolve(host), (int)port);
                for (int i = 0; i < tries; i++)
                {
                    udp.Send(data, data.Length, server);
                    DateTime end = DateTime.UtcNow.AddMilliseconds(timeout);
                    while (DateTime.UtcNow < end)
                    {
                        byte[] answer;
                        try
                        {
                            IPEndPoint from = null;
                            answer = udp.Receive(ref from);
                        }
                        catch (SocketException)
                        {
                            break;
                        }
                        RadiusPacket response = RadiusPacket.Parse(answer, answer.Length);
                        if (response != null && response.Identifier == request.Identifier && IsAuthentic(answer, request.Authenticator))
                        {
                            return response;
                        }
                    }
                }
            }
            return null;
        }

        private UdpClient Open()
        {
            try
            {
                return new UdpClient((int)sourcePort);
            }
            catch (SocketException)
            {
                return new UdpClient(0);
            }
        }

        private static IPAddress Resolve(string host)
        {
            IPAddress address;
            if (IPAddress.TryParse(host, out address))
            {
                return address;
            }
            return Dns.GetHostAddresses(host).First(a => a.AddressFamily == AddressFamily.InterNetwork);
        }

        private byte[] HidePassword(byte[] password, byte[] authenticator)
        {
            int length = Math.Max(16, (password.Length + 15) / 16 * 16);
            byte[] padded = new byte[length];
            Buffer.BlockCopy(password, 0, padded, 0, password.Length);
            byte[] result = new byte[length];
            byte[] previous = authenticator;
            using (MD5 md5 = MD5.Create())
            {
                for (int block = 0; block < length; block += 16)
                {
                    byte[] b = md5.ComputeHash(secret.Concat(previous).ToArray());
                    for (int j = 0; j < 16; j++)
                    {
                        result[block + j] = (byte)(padded[block + j] ^ b[j]);
                    }
                    previous = result.Skip(block).Take(16).ToArray();
                }
            }
            return result;
        }

        /// <summary>
        /// Response Authenticator = MD5(Code + Identifier + Length + Request Authenticator +
        /// Attributes + Secret).
        /// </summary>
        private bool IsAuthentic(byte[] answer, byte[] requestAuthenticator)
        {
            int length = (answer[2] << 8) | answer[3];
            byte[] check = new byte[length + secret.Length];
            Buffer.BlockCopy(answer, 0, check, 0, length);
            Buffer.BlockCopy(requestAuthenticator, 0, check, 4, 16);
            Buffer.BlockCopy(secret, 0, check, length, secret.Length);
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(check);
                for (int i = 0; i < 16; i++)
                {
                    if (hash[i] != answer[4 + i])
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
