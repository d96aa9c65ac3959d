/*
 * Reads and writes values on an SNMP agent at one address, port, timeout and read community, all
 * fixed by the constructor. GetAsString, GetAsInt and Send use the SnmpSharpNet library, mainly
 * through Receive(Oid, PduType): a version 2 request carrying one variable, with the UDP target
 * closed after each request. Receive(string) instead builds a request packet byte by byte from a
 * dotted OID and sends it over a raw UDP socket. It hands the reply to parseResponse, which reads
 * the value at fixed offsets and wraps its bytes as hex in an SnmpResult. No connection or state
 * is kept between calls.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using SnmpSharpNet;
using Integer32 = SnmpSharpNet.Integer32;

namespace quaravan.ToolBox.Misc.Snmp
{
    public class SnmpCommunication
    {
        /// <summary>
        /// throwSocketException affects only Receive(string). When true, a receive failure there is
        /// rethrown instead of yielding SnmpResult.Empty.
        /// </summary>
        public SnmpCommunication(string ip, int snmpPort, int snmpTimeout, string publicCommunity, bool throwSocketException = false)
        {
            this.ip = ip;
            port = snmpPort;
            timeout = snmpTimeout;
            community = publicCommunity;
            this.throwSocketException = throwSocketException;
        }

        public string GetAsString(string oidString)
        {
            var oid = new Oid(oidString);
            var snmpV2Packet = Receive(oid, PduType.Get);
            if (snmpV2Packet != null)
            {
                // Only the first variable of the reply is read. An empty string comes back when
                // Receive returns null, while exceptions from Receive reach the caller.
                return snmpV2Packet.Pdu.VbList[0].Value.ToString();
            }

            return string.Empty;
        }

        public int GetAsInt(string oidString, int defaultValue = 0)
        {
            // A null or empty OID returns -1000 whatever defaultValue is.
            if (string.IsNullOrEmpty(oidString))
            {
                return -1000;
            }

            var oid = new Oid(oidString);
            var snmpV2Packet = Receive(oid, PduType.Get);
            if (snmpV2Packet != null)
            {
                // Only the parse is guarded. A reply whose value text is not a whole number, such
                // as "abc", yields defaultValue, but network errors from Receive propagate.
                try
                {
                    return int.Parse(snmpV2Packet.Pdu.VbList[0].Value.ToString());
                }
                catch (Exception)
                {
                    return defaultValue;
                }
            }

            return defaultValue;
        }

        public string Send(string oidString, string value, string writeCommunity)
        {
            var oid = new Oid(oidString);
            // Set requests authenticate with the writeCommunity argument, not the read community
            // stored in the instance. The value is sent as an Integer32 built from the string.
            var agentparameters = new AgentParameters(new OctetString(writeCommunity));
            agentparameters.Version = SnmpVersion.Ver2;
            var snmpTarget = new UdpTarget(new IpAddress(ip), port, timeout, 1);
            var pdu = new Pdu(PduType.Set);
            pdu.VbList.Clear();
            pdu.VbList.Add(oid, new Integer32(value));
            SnmpV2Packet snmpV2Packet = null;
            // Any request failure, including a timeout, becomes an empty string, and finally still
            // closes the target.
            try
            {
                snmpV2Packet = snmpTarget.Request(pdu, agentparameters) as SnmpV2Packet;
            }
            catch (Exception)
            {
                return string.Empty;
            }
            finally
            {
                snmpTarget.Close();
            }

            if (snmpV2Packet == null)
            {
                return string.Empty;
            }

            // A nonzero agent error status is returned as its number in text form instead of the
            // value. Callers therefore need to compare the result against the value they expect.
            if (snmpV2Packet.Pdu.ErrorStatus != 0)
            {
                return snmpV2Packet.Pdu.ErrorStatus.ToString();
            }

            return snmpV2Packet.Pdu[0].Value.ToString();
        }

        /// <summary>
        /// Exceptions from Request go to the caller after the target is closed. So does an
        /// InvalidCastException if the reply is not an SnmpV2Packet. The last UdpTarget argument,
        /// 1, is the retry count.
        /// </summary>
        public SnmpV2Packet Receive(Oid oid, PduType pduType)
        {
            var agentparameters = new AgentParameters(new OctetString(community));
            agentparameters.Version = SnmpVersion.Ver2;
            var udpTarget = new UdpTarget(new IpAddress(ip), port, timeout, 1);
            var pdu = new Pdu(pduType);
            pdu.VbList.Clear();
            pdu.VbList.Add(oid);
            SnmpV2Packet snmpV2Packet;
            try
            {
                snmpV2Packet = (SnmpV2Packet)udpTarget.Request(pdu, agentparameters);
            }
            finally
            {
                udpTarget.Close();
            }

            return snmpV2Packet;
        }

        /// <summary>
        /// Builds the request in a 1024-byte buffer using single-byte length fields, so
        /// Convert.ToByte throws OverflowException once any length passes 255. The OID must be
        /// dotted decimal with no leading dot, because Convert.ToInt32 throws on an empty or
        /// non-numeric part.
        /// </summary>
        public SnmpResult Receive(string mibstring)
        {
            var packet = new byte[1024];
            var oidBytes = new byte[1024];
            var communityLength = community.Length;
            var oidParts = mibstring.Split(new[]
                                             {
                                                 '.'
                                             });
            var oidLength = oidParts.Length;
            var oidByteIndex = 0;
            // Each component is split into 7-bit groups, high group first, with the top bit set on
            // every byte except the last. oidLength starts at the component count and gains one
            // per extra byte, so it ends as the total encoded size. Example: 200 gives 129, 72 and
            // 20000 gives 129, 156, 32.
            for (var i = 0; i < oidParts.Length; i++)
            {
                var subIdentifier = Convert.ToInt32(oidParts[i]);
                if (subIdentifier > 32767)
                {
                    oidBytes[oidByteIndex] = Convert.ToByte(128 | (266338304 & subIdentifier) >> 21);
                    oidBytes[oidByteIndex + 1] = Convert.ToByte(128 | (2080768 & subIdentifier) >> 14);
                    oidBytes[oidByteIndex + 2] = Convert.ToByte(128 | (16256 & subIdentifier) >> 7);
                    oidBytes[oidByteIndex + 3] = Convert.ToByte(127 & subIdentifier);
                    oidByteIndex += 4;
                    oidLength += 3;
                }
                else if (subIdentifier > 16383)
                {
                    oidBytes[oidByteIndex] = Convert.ToByte(128 | (2080768 & subIdentifier) >> 14);
                    oidBytes[oidByteIndex + 1] = Convert.ToByte(128 | (16256 & subIdentifier) >> 7);
                    oidBytes[oidByteIndex + 2] = Convert.ToByte(127 & subIdentifier);
                    oidByteIndex += 3;
                    oidLength += 2;
                }
                else if (subIdentifier > 127)
                {
                    oidBytes[oidByteIndex] = Convert.ToByte(128 | subIdentifier >> 7);
                    oidBytes[oidByteIndex + 1] = Convert.ToByte(127 & subIdentifier);
                    oidByteIndex += 2;
                    oidLength++;
                }
                else
                {
                    oidBytes[oidByteIndex] = Convert.ToByte(subIdentifier);
                    oidByteIndex++;
                }
            }

            var packetLength = 29 + communityLength + oidLength - 1;
            var position = 0;
            packet[position++] = 48;
            // Each length field excludes its own tag and length bytes, hence the subtractions here
            // and below. In the 39-byte example this byte is 37.
            packet[position++] = Convert.ToByte(packetLength - 2);
            packet[position++] = 2;
            packet[position++] = 1;
            packet[position++] = 0;
            packet[position++] = 4;
            packet[position++] = Convert.ToByte(communityLength);
            // ASCII encoding yields one byte per community character, which matches the
            // communityLength taken from the string length.
            var bytes = Encoding.ASCII.GetBytes(community);
            for (var j = 0; j < bytes.Length; j++)
            {
                packet[position++] = bytes[j];
            }

            packet[position++] = 160;
            packet[position++] = Convert.ToByte(20 + oidLength - 1);
            packet[position++] = 2;
            packet[position++] = 4;
            packet[position++] = 0;
            packet[position++] = 0;
            packet[position++] = 0;
            packet[position++] = 1;
            packet[position++] = 2;
            packet[position++] = 1;
            packet[position++] = 0;
            packet[position++] = 2;
            packet[position++] = 1;
            packet[position++] = 0;
            packet[position++] = 48;
            packet[position++] = Convert.ToByte(6 + oidLength - 1);
            packet[position++] = 48;
            packet[position++] = Convert.ToByte(6 + oidLength - 1 - 2);
            packet[position++] = 6;
            packet[position++] = Convert.ToByte(oidLength - 1);
            // This fixed byte stands in for the first two encoded OID bytes. That is why the loop
            // below starts at index 2, and those two bytes are never sent.
            packet[position++] = 43;
            for (var k = 2; k < oidLength; k++)
            {
                packet[position++] = oidBytes[k];
            }

            packet[position++] = 5;
            packet[position++] = 0;
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // timeout is applied as the socket's ReceiveTimeout in milliseconds. SendTo runs
            // outside the try, so send errors always propagate.
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, timeout);
            var ipEndPoint = new IPEndPoint(IPAddress.Parse(ip), port);
            EndPoint endPoint = ipEndPoint;
            socket.SendTo(packet, packetLength, SocketFlags.None, ipEndPoint);
            try
            {
                var received = socket.ReceiveFrom(packet, ref endPoint);
                // Shrinks the buffer to the reply so that parseResponse checks its bounds against
                // the real length.
                Array.Resize(ref packet, received);
            }
            catch (SocketException ex)
            {
                if (throwSocketException)
                {
                    throw ex;
                }

                // After a failed receive the buffer still holds the outgoing request. Its first
                // byte is overwritten with 255, which parseResponse treats as no reply.
                packet[0] = 255;
            }
            finally
            {
                socket.Close();
            }

            return parseResponse(packet);
        }

        /// <summary>
        /// Reads the reply at fixed offsets, so it depends on every length in the reply taking one
        /// byte. The community length is at index 6 and the OID length at 23 plus that; the value
        /// length is on the second byte after the OID, followed by the value. Example: community
        /// length 6 and OID length 8 put the OID length at 29, the value length at 39 and the value
        /// from 40. Any offset past the end returns SnmpResult.Empty.
        /// </summary>
        private SnmpResult parseResponse(byte[] response)
        {
            if (response.Length == 0 || response[0] == 255)
            {
                return SnmpResult.Empty;
            }

            if (response.Length <= 6)
            {
                return SnmpResult.Empty;
            }

            var communityLength = Convert.ToInt16(response[6]);
            if (23 + communityLength >= response.Length)
            {
                return SnmpResult.Empty;
            }

            var oidLength = Convert.ToInt16(response[23 + communityLength]);
            if (25 + communityLength + oidLength >= response.Length)
            {
                return SnmpResult.Empty;
            }

            var valueType = Convert.ToInt16(response[24 + communityLength + oidLength]);
            var valueLength = Convert.ToInt16(response[25 + communityLength + oidLength]);
            var valueStart = 26 + communityLength + oidLength;
            if (valueStart >= response.Length || valueStart + valueLength > response.Length)
            {
                return SnmpResult.Empty;
            }

            // BitConverter.ToString gives dash-separated hex such as 01-2C; SnmpResult strips the
            // dashes.
            return new SnmpResult(BitConverter.ToString(response, valueStart, valueLength));
        }

        private readonly string ip;

        private readonly int port;

        private readonly int timeout;

        private readonly string community;

        private readonly bool throwSocketException;
    }
}
