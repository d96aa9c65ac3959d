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
                return snmpV2Packet.Pdu.VbList[0].Value.ToString();
            }

            return string.Empty;
        }

        public int GetAsInt(string oidString, int defaultValue = 0)
        {
            if (string.IsNullOrEmpty(oidString))
            {
                return -1000;
            }

            var oid = new Oid(oidString);
            var snmpV2Packet = Receive(oid, PduType.Get);
            if (snmpV2Packet != null)
            {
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
            var agentparameters = new AgentParameters(new OctetString(writeCommunity));
            agentparameters.Version = SnmpVersion.Ver2;
            var snmpTarget = new UdpTarget(new IpAddress(ip), port, timeout, 1);
            var pdu = new Pdu(PduType.Set);
            pdu.VbList.Clear();
            pdu.VbList.Add(oid, new Integer32(value));
            SnmpV2Packet snmpV2Packet = null;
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

            if (snmpV2Packet.Pdu.ErrorStatus != 0)
            {
                return snmpV2Packet.Pdu.ErrorStatus.ToString();
            }

            return snmpV2Packet.Pdu[0].Value.ToString();
        }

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

        public SnmpResult Receive(string mibstring)
        {
            var array = new byte[1024];
            var array2 = new byte[1024];
            var community = this.community;
            var num = this.community.Length;
            var array3 = mibstring.Split(new[]
                                             {
                                                 '.'
                                             });
            var num2 = array3.Length;
            var num3 = 0;
            for (var i = 0; i < array3.Length; i++)
            {
                var num4 = Convert.ToInt32(array3[i]);
                if (num4 > 32767)
                {
                    array2[num3] = Convert.ToByte(128 | (266338304 & num4) >> 21);
                    array2[num3 + 1] = Convert.ToByte(128 | (2080768 & num4) >> 14);
                    array2[num3 + 2] = Convert.ToByte(128 | (16256 & num4) >> 7);
                    array2[num3 + 3] = Convert.ToByte(127 & num4);
                    num3 += 4;
                    num2 += 3;
                }
                else if (num4 > 16383)
                {
                    array2[num3] = Convert.ToByte(128 | (2080768 & num4) >> 14);
                    array2[num3 + 1] = Convert.ToByte(128 | (16256 & num4) >> 7);
                    array2[num3 + 2] = Convert.ToByte(127 & num4);
                    num3 += 3;
                    num2 += 2;
                }
                else if (num4 > 127)
                {
                    array2[num3] = Convert.ToByte(128 | num4 >> 7);
                    array2[num3 + 1] = Convert.ToByte(127 & num4);
                    num3 += 2;
                    num2++;
                }
                else
                {
                    array2[num3] = Convert.ToByte(num4);
                    num3++;
                }
            }

            var num5 = 29 + num + num2 - 1;
            var num6 = 0;
            array[num6++] = 48;
            array[num6++] = Convert.ToByte(num5 - 2);
            array[num6++] = 2;
            array[num6++] = 1;
            array[num6++] = 0;
            array[num6++] = 4;
            array[num6++] = Convert.ToByte(num);
            var bytes = Encoding.ASCII.GetBytes(community);
            for (var j = 0; j < bytes.Length; j++)
            {
                array[num6++] = bytes[j];
            }

            array[num6++] = 160;
            array[num6++] = Convert.ToByte(20 + num2 - 1);
            array[num6++] = 2;
            array[num6++] = 4;
            array[num6++] = 0;
            array[num6++] = 0;
            array[num6++] = 0;
            array[num6++] = 1;
            array[num6++] = 2;
            array[num6++] = 1;
            array[num6++] = 0;
            array[num6++] = 2;
            array[num6++] = 1;
            array[num6++] = 0;
            array[num6++] = 48;
            array[num6++] = Convert.ToByte(6 + num2 - 1);
            array[num6++] = 48;
            array[num6++] = Convert.ToByte(6 + num2 - 1 - 2);
            array[num6++] = 6;
            array[num6++] = Convert.ToByte(num2 - 1);
            array[num6++] = 43;
            for (var k = 2; k < num2; k++)
            {
                array[num6++] = Convert.ToByte(array2[k]);
            }

            array[num6++] = 5;
            array[num6++] = 0;
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, timeout);
            var ipEndPoint = new IPEndPoint(IPAddress.Parse(ip), port);
            EndPoint endPoint = ipEndPoint;
            socket.SendTo(array, num5, SocketFlags.None, ipEndPoint);
            try
            {
                var received = socket.ReceiveFrom(array, ref endPoint);
                Array.Resize(ref array, received);
            }
            catch (SocketException ex)
            {
                if (throwSocketException)
                {
                    throw ex;
                }

                array[0] = 255;
            }
            finally
            {
                socket.Close();
            }

            return parseResponse(array);
        }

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

            var num = Convert.ToInt16(response[6]);
            if (23 + num >= response.Length)
            {
                return SnmpResult.Empty;
            }

            var num2 = Convert.ToInt16(response[23 + num]);
            if (25 + num + num2 >= response.Length)
            {
                return SnmpResult.Empty;
            }

            var num3 = Convert.ToInt16(response[24 + num + num2]);
            var num4 = Convert.ToInt16(response[25 + num + num2]);
            var num5 = 26 + num + num2;
            if (num5 >= response.Length || num5 + num4 > response.Length)
            {
                return SnmpResult.Empty;
            }

            return new SnmpResult(BitConverter.ToString(response, num5, num4));
        }

        private readonly string ip;

        private readonly int port;

        private readonly int timeout;

        private readonly string community;

        private readonly bool throwSocketException;
    }
}
