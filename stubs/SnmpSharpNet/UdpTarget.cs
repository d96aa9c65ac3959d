// Stand-in for the SNMP library SnmpSharpNet (not served here): sending a request to an SNMP agent over
// UDP and waiting for the matching response, with timeout and retries.
using System;
using System.Net;
using System.Net.Sockets;

namespace SnmpSharpNet
{
    /// <summary>
    /// Version and community of the requests.
    /// </summary>
    public class AgentParameters
    {
        public AgentParameters(OctetString community)
        {
            Community = community;
            Version = SnmpVersion.Ver1;
        }

        public AgentParameters(SnmpVersion version, OctetString community)
        {
            Community = community;
            Version = version;
        }

        public OctetString Community { get; set; }

        public SnmpVersion Version { get; set; }
    }

    /// <summary>
    /// An SNMP agent at an address and UDP port.
    /// </summary>
    public class UdpTarget : IDisposable
    {
        private UdpClient client;

        public UdpTarget(IPAddress address, int port, int timeout, int retry)
        {
            Address = address;
            Port = port;
            Timeout = timeout;
            Retry = retry;
        }

        public UdpTarget(IPAddress address) : this(address, 161, 2000, 1)
        {
        }

        public IPAddress Address { get; }

        public int Port { get; set; }

        /// <summary>
        /// Milliseconds to wait for each answer.
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// How often a request is sent again after a timeout.
        /// </summary>
        public int Retry { get; set; }

        /// <summary>
        /// Sends the PDU and returns the agent's response (SnmpV1Packet or SnmpV2Packet after the
        /// version of the parameters). Throws SnmpNetworkException when no matching answer comes.
        /// </summary>
        public SnmpPacket Request(Pdu pdu, AgentParameters parameters)
        {
            var community = parameters.Community == null ? string.Empty : parameters.Community.ToString();
            SnmpPacket request = parameters.Version == SnmpVersion.Ver1 ? (SnmpPacket)new SnmpV1Packet(community) : new SnmpV2Packet(community);
            request.Pdu.Type = pdu.Type;
            request.Pdu.ErrorStatus = pdu.ErrorStatus;
            request.Pdu.ErrorIndex = pdu.ErrorIndex;
            request.Pdu.SetVbList(pdu.VbList);
            request.Pdu.RequestId = pdu.RequestId != 0 ? pdu.RequestId : Pdu.NewRequestId();
            pdu.RequestId = request.Pdu.RequestId;
            var data = request.encode();

            if (client == null)
            {
                client = new UdpClient(Address.AddressFamily);
            }
            var endPoint = new IPEndPoint(Address, Port);
            for (var attempt = 0; attempt <= Math.Max(0, Retry); attempt++)
            {
                try
                {
                    client.Send(data, data.Length, endPoint);
                }
                catch (SocketException ex)
                {
                    throw new SnmpNetworkException("Sending to " + endPoint + " failed: " + ex.Message, ex);
                }
                var deadline = DateTime.UtcNow.AddMilliseconds(Timeout);
                while (true)
                {
                    var left = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                    if (left <= 0)
                    {
                        break;
                    }
                    client.Client.ReceiveTimeout = left;
                    byte[] answer;
                    try
                    {
                        var from = new IPEndPoint(IPAddress.Any, 0);
                        answer = client.Receive(ref from);
                    }
                    catch (SocketException ex)
                    {
                        if (ex.SocketErrorCode == SocketError.TimedOut || ex.SocketErrorCode == SocketError.WouldBlock)
                        {
                            break;
                        }
                        throw new SnmpNetworkException("Receiving from " + endPoint + " failed: " + ex.Message, ex);
                    }
                    SnmpPacket response = parameters.Version == SnmpVersion.Ver1 ? (SnmpPacket)new SnmpV1Packet() : new SnmpV2Packet();
                    try
                    {
                        response.decode(answer, answer.Length);
                    }
                    catch (SnmpException)
                    {
                        continue; // not an answer of this version: wait on
                    }
                    if (response.Pdu.RequestId == request.Pdu.RequestId)
                    {
                        return response;
                    }
                }
            }
            throw new SnmpNetworkException("Request to " + endPoint + " has reached maximum retries.");
        }

        public void Close()
        {
            client?.Close();
            client = null;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
