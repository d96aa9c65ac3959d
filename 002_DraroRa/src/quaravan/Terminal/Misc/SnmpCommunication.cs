/*
 * Reads and writes values on an SNMP agent with a fixed address, port, timeout and community.
 * GetAsString, GetAsInt and Send use the SnmpSharpNet library with SNMP version 2, and
 * Receive(Oid, PduType) makes the request for the two getters. Receive(string) instead builds a
 * GetRequest packet byte by byte, sends it over a plain UDP socket and passes the reply to
 * parseResponse, which wraps the value bytes in an SnmpResult. SnmpResult keeps those bytes as a
 * hex string and turns them into int, long or ASCII text on request.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using quaravan.Terminal.Misc;
using SnmpSharpNet;

namespace quaravan.Terminal.Misc
{
    public class SnmpCommunication
    {
        private readonly string ip;
        private readonly int port;
        private readonly int timeout;
        private readonly string community;
        /// <summary>
        /// When true, a socket failure in Receive(string) is rethrown to the caller; when false it
        /// yields SnmpResult.Empty.
        /// </summary>
        private readonly bool throwSocketException;

        public SnmpCommunication(string ip, int snmpPort, int snmpTimeout, string publicCommunity, bool throwSocketException)
        {
            this.ip = ip;
            port = snmpPort;
            timeout = snmpTimeout;
            community = publicCommunity;
            this.throwSocketException = throwSocketException;
        }

        public string GetAsString(string oidString)
        {
            var requestOid = new Oid(oidString);

            var response = Receive(requestOid, PduType.Get);
            if (response == null)
            {
                // An empty string covers both no reply and a request that threw.
                return string.Empty;
            }

            // Only the first variable binding is read, which is the one requested.
            return response.Pdu.VbList[0].Value.ToString();
        }

        public int GetAsInt(string oidString, int defaultValue = 0)
        {
            if (string.IsNullOrEmpty(oidString))
            {
                // A null or empty OID returns -1000 without any network request, which is separate
                // from defaultValue.
                return -1000;
            }

            var requestOid = new Oid(oidString);

            var response = Receive(requestOid, PduType.Get);
            if (response == null)
            {
                return defaultValue;
            }

            int  res;
            if (int.TryParse(response.Pdu.VbList[0].Value.ToString(), out res))
            {
                return res;
            }

            // A reply whose value does not parse as an int also yields defaultValue.
            return defaultValue;
        }

        /// <summary>
        /// Returns an empty string when the request throws or gets no reply, the agent's error
        /// status number as text when the agent reports one, and otherwise the value the agent
        /// sends back.
        /// </summary>
        public string Send(string oidString, string value, string writeCommunity)
        {
            var requestOid = new Oid(oidString);

            // Uses the writeCommunity argument, not the community given to the constructor.
            AgentParameters param = new AgentParameters(new OctetString(writeCommunity));
            param.Version = SnmpVersion.Ver2;

            IpAddress agent = new IpAddress(ip);
            // Construct target
            UdpTarget target = new UdpTarget((IPAddress)agent, port, timeout, 1);
            // Pdu class used for all requests
            Pdu pdu = new Pdu(PduType.Set);


            pdu.VbList.Clear();
            // The value string goes into an Integer32, so only integer values can be set.
            pdu.VbList.Add(requestOid, new Integer32(value));

            SnmpV2Packet result = null;
            try
            {
                // Make SNMP request
                result = target.Request(pdu, param) as SnmpV2Packet;
            }
            catch (Exception exception)
            {
                Logger.General("Send", "C:\\workspace_vs\\Projects\\bririTo\\Terminal\\Misc\\Snmp\\SnmpCommunication.cs", 79).Info(ip, string.Format("Request failed with exception: {0}", exception.Message), new object[0]);
                target.Close();
                return string.Empty;
            }

            target.Close();

            // If result is null then agent didn't reply or we couldn't parse the reply.
            if (result == null)
            {
                Logger.General("Send", "C:\\workspace_vs\\Projects\\bririTo\\Terminal\\Misc\\Snmp\\SnmpCommunication.cs", 84).Info(ip, "Error in sending SNMP request.", new object[0]);
                return string.Empty;
            }

            // ErrorStatus other then 0 is an error returned by 
            // the Agent - see SnmpConstants for error definitions
            if (result.Pdu.ErrorStatus != 0)
            {
                Logger.General("Send", "C:\\workspace_vs\\Projects\\bririTo\\Terminal\\Misc\\Snmp\\SnmpCommunication.cs", 89).Info(ip, string.Format("SNMP agent returned ErrorStatus {0} on index {1}", result.Pdu.ErrorStatus, result.Pdu.ErrorIndex), new object[0]);
                return result.Pdu.ErrorStatus.ToString();
            }


            Logger.General("Send", "C:\\workspace_vs\\Projects\\bririTo\\Terminal\\Misc\\Snmp\\SnmpCommunication.cs", 94).Info(ip, string.Format("Agent response {0}: {1}", result.Pdu[0].Oid.ToString(), result.Pdu[0].Value.ToString()), new object[0]);
            return result.Pdu[0].Value.ToString();
        }

        public SnmpV2Packet Receive(Oid oid, PduType pduType)
        {
            // SNMP community name
            AgentParameters param = new AgentParameters(new OctetString(community));
            // Set SNMP version 2
            param.Version = SnmpVersion.Ver2;
            // Construct the agent address object
            // IpAddress class is easy to use here because
            //  it will try to resolve constructor parameter if it doesn't
            //  parse to an IP address
            IpAddress agent = new IpAddress(ip);

            // Construct target
            UdpTarget target = new UdpTarget((IPAddress)agent, port, timeout, 1);

            // Pdu class used for all requests
            Pdu pdu = new Pdu(pduType);


            pdu.VbList.Clear();
            pdu.VbList.Add(oid);

            SnmpV2Packet result = null;

            // Any exception, including a failed cast when the reply is not an SnmpV2Packet, leaves
            // result null; the target is closed on both paths.
            try
            {
                // Make SNMP request
                result = (SnmpV2Packet)target.Request(pdu, param);
            }
            catch (Exception exception)
            {
                Logger.General("Receive", "C:\\workspace_vs\\Projects\\bririTo\\Terminal\\Misc\\Snmp\\SnmpCommunication.cs", 118).Info(ip, "Could not receive data through SNMP. Exception: " + exception.Message, new object[0]);
            }

            target.Close();

            return result;
        }

        /// <summary>
        /// Builds the packet in two steps: the OID parts are first encoded into mib, and then the
        /// full message is written into response, a buffer that later also receives the reply.
        /// </summary>
        public SnmpResult Receive(string mibstring)
        {
            byte[] response = new byte[1024];
            byte[] mib = new byte[1024];
            int currPkgLength;

            int communityLength = community.Length;
            int j = 0;
            string[] parts_mib = mibstring.Split('.');
            // mibLength starts at the number of parts and each branch below adds its extra bytes,
            // so after the loop it equals the encoded byte count i.
            int mibLength = parts_mib.Length;

            int i = 0;
            // Each dotted part is encoded in base 128, high group first, with bit 128 set on every
            // byte but the last; 200 becomes 0x81 0x48 because 200 = 1*128 + 72. Parts up to 127
            // take one byte, up to 16383 two, up to 2097151 three, and larger ones four.
            for (int k = 0; k < parts_mib.Length; k++)
            {
                string mibpart = parts_mib[k];
                // the following code encodes the mib variable, so that it is sent in the correct format
                if (Convert.ToInt32(mibpart) > 2097151)
                {
                    mib[i] = Convert.ToByte(128 | (266338304 & Convert.ToInt32(mibpart)) >> 21);
                    mib[i + 1] = Convert.ToByte(128 | (2080768 & Convert.ToInt32(mibpart)) >> 14);
                    mib[i + 2] = Convert.ToByte(128 | (16256 & Convert.ToInt32(mibpart)) >> 7);
                    mib[i + 3] = Convert.ToByte(127 & Convert.ToInt32(mibpart));
                    i += 4;
                    mibLength += 3;
                }
                else if (Convert.ToInt32(mibpart) > 16383)
                {
                    mib[i] = Convert.ToByte(128 | (2080768 & Convert.ToInt32(mibpart)) >> 14);
                    mib[i + 1] = Convert.ToByte(128 | (16256 & Convert.ToInt32(mibpart)) >> 7);
                    mib[i + 2] = Convert.ToByte(127 & Convert.ToInt32(mibpart));
                    i += 3;
                    mibLength += 2;
                }
                else if (Convert.ToInt32(mibpart) > 127)
                {
                    mib[i] = Convert.ToByte(128 | Convert.ToInt32(mibpart) >> 7);
                    mib[i + 1] = Convert.ToByte(127 & Convert.ToInt32(mibpart));
                    i += 2;
                    mibLength += 1;
                }
                else
                {
                    mib[i] = Convert.ToByte(Convert.ToInt32(mibpart));
                    i += 1;
                }
            }

            // The total size is 29 fixed bytes of tags, lengths and integer fields, plus the
            // community, plus the OID content, which is mibLength - 1 because the first two parts
            // share one byte. For "1.3.6.1.2.1.1.1.0" and community "public": 29 + 6 + 9 - 1 = 43.
            currPkgLength = 29 + communityLength + mibLength - 1;

            response[j++] = 0x30;
            // Every length is one byte that gives the size of what follows it; this outer one is
            // the total minus its own tag and length byte. Convert.ToByte throws if a length
            // exceeds 255.
            response[j++] = Convert.ToByte(currPkgLength - 2);
            // Version field 0 (SNMPv1), then the community as an octet string.
            response[j++] = 0x02;
            response[j++] = 0x01;
            response[j++] = 0x00;
            response[j++] = 0x04;
            response[j++] = Convert.ToByte(communityLength);
            byte[] communityArray = Encoding.ASCII.GetBytes(community);
            for (int k = 0; k < communityArray.Length; k++)
            {
                response[j++] = communityArray[k];
            }

            // A GetRequest PDU with request ID 1 and error status and error index 0, then one
            // variable binding.
            response[j++] = 0xa0;
            response[j++] = Convert.ToByte(20 + mibLength - 1);
            response[j++] = 0x02;
            response[j++] = 0x04;
            response[j++] = 0x00;
            response[j++] = 0x00;
            response[j++] = 0x00;
            response[j++] = 0x01;
            response[j++] = 0x02;
            response[j++] = 0x01;
            response[j++] = 0x00;
            response[j++] = 0x02;
            response[j++] = 0x01;
            response[j++] = 0x00;
            response[j++] = 0x30;
            response[j++] = Convert.ToByte(6 + mibLength - 1);
            response[j++] = 0x30;
            response[j++] = Convert.ToByte(6 + mibLength - 1 - 2);
            response[j++] = 0x06;
            response[j++] = Convert.ToByte(mibLength - 1);
            // 0x2B encodes the leading arcs 1.3 as 40*1+3, and the copy starts at k = 2 to skip
            // their encodings, so mibstring must begin with "1.3".
            response[j++] = 0x2B;
            for (int k = 2; k < mibLength; k++)
            {
                response[j++] = Convert.ToByte(mib[k]);
            }

            // The binding's value is NULL, since a get request carries no value.
            response[j++] = 0x05;
            response[j++] = 0x00;

            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, timeout);
            // IPAddress.Parse needs ip to be a numeric address here, whereas the library path also
            // resolves names.
            IPEndPoint iep = new IPEndPoint(IPAddress.Parse(ip), port);
            EndPoint ep = iep;

            // Only the first currPkgLength bytes of the 1024-byte buffer are sent.
            socket.SendTo(response, currPkgLength, SocketFlags.None, iep);

            try
            {

                // Waits up to timeout milliseconds for one datagram, which overwrites the buffer
                // from the start.
                socket.ReceiveFrom(response, ref ep);
            }
            catch (SocketException se)
            {
                if (throwSocketException)
                {
                    throw se;
                }
                // 0xff in the first byte marks that no reply came; an SNMP message starts with
                // 0x30, so parseResponse can tell the two apart.
                response[0] = 0xff;
            }
            finally
            {
                socket.Close();
            }

            return parseResponse(response);
        }


        /// <summary>
        /// The offsets assume single-byte lengths and one-byte request ID, error status and error
        /// index in the reply. Byte 6 holds the community length c, byte 23 + c the OID length m,
        /// the value length sits at 25 + c + m, and the value starts at 26 + c + m.
        /// </summary>
        private SnmpResult parseResponse(byte[] response)
        {
            if (response[0] == 0xff)
            {
                return SnmpResult.Empty;
            }

            Int16 communityLength = Convert.ToInt16(response[6]);
            Int16 mibLength = Convert.ToInt16(response[23 + communityLength]);
            Int16 typeLength = Convert.ToInt16(response[24 + communityLength + mibLength]);
            Int16 valueLength = Convert.ToInt16(response[25 + communityLength + mibLength]);

            int valueStartindex = 26 + communityLength + mibLength;


            // BitConverter gives "01-2C" for bytes 0x01 0x2C; SnmpResult strips the dashes.
            return new SnmpResult(BitConverter.ToString(response, valueStartindex, valueLength));
        }

    }

    /// <summary>
    /// Empty is one shared instance with an empty hex string, so its AsInt and AsLong return the
    /// default and AsString returns an empty string.
    /// </summary>
    public class SnmpResult
    {
        public static readonly SnmpResult Empty = new SnmpResult(string.Empty);


        private string hexResult;

        public SnmpResult(string hexValue)
        {
            if (hexValue == null) { hexValue = string.Empty; }

            // Null becomes empty and dashes are removed, so hexResult holds only hex digits, for
            // example "012C".
            hexResult = hexValue.Replace("-", "");
        }

        public string AsHex()
        {
            return hexResult;
        }


        public int AsInt(int defaultValue = 0)
        {
            int res;

            // "012C" gives 300. An empty string or more than eight digits gives defaultValue.
            // Eight digits with the top bit set give a negative number, so "FFFFFFFF" gives -1.
            if (int.TryParse(hexResult, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out res))
            {
                return res;
            }

            return defaultValue;
        }

        public long AsLong(long defaultValue = 0)
        {
            long res;

            // Works like AsInt but accepts up to sixteen hex digits.
            if (long.TryParse(hexResult, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out res))
            {
                return res;
            }

            return defaultValue;
        }

        public string AsString()
        {
            // Each pair of hex digits becomes one byte, and the bytes are read as ASCII; "4869"
            // gives "Hi". An odd trailing digit is dropped by the integer division.
            byte[] valueBytes = new byte[hexResult.Length / 2];
            for (int i = 0; i < valueBytes.Length; i++)
            {
                valueBytes[i] = Convert.ToByte(hexResult.Substring(i * 2, 2), 16);
            }

            return Encoding.ASCII.GetString(valueBytes);
        }
    }
}
