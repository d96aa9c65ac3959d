// Stand-in for a LoadUp cash/card terminal. It lives on a loopback address of its own
// (127.x.y.z), announces itself to the server with the 256-byte UDP boot broadcast (MAC at byte 28,
// gateway at 248, own address at 252), and takes the server's connections on TCP 1234 and 1235.
// On 1234 it reads the server's VCC packets (STX, address, command, length, data, ETX, XOR
// checksum), acknowledges each one (the embedded-id request with "LoadUp"), keeps what it got for
// the caller, and sends the caller's input (card swipe, keypad) as packets of its own.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LoadUpTerminal
{
    public sealed class LoadUpTerminal : IDisposable
    {
        public const byte EmbeddedIdCommand = 148;
        private readonly TcpListener listener1234;
        private readonly TcpListener listener1235;
        private readonly List<TcpClient> connections = new List<TcpClient>();
        private NetworkStream stream;

        public IPAddress Address { get; private set; }
        /// <summary>The packets the server sent: command and data.</summary>
        public BlockingCollection<KeyValuePair<byte, byte[]>> Received { get; } = new BlockingCollection<KeyValuePair<byte, byte[]>>();

        /// <summary>The terminal on the given loopback address, else on a free one of its own.</summary>
        public LoadUpTerminal(IPAddress address = null)
        {
            Random random = new Random();
            for (int attempt = 0; ; attempt++)
            {
                Address = address ?? new IPAddress(new byte[] { 127, (byte)random.Next(1, 255), (byte)random.Next(1, 255), (byte)random.Next(2, 255) });
                try
                {
                    listener1234 = new TcpListener(Address, 1234);
                    listener1234.Start();
                    listener1235 = new TcpListener(Address, 1235);
                    listener1235.Start();
                    break;
                }
                catch (SocketException) when (attempt < 10 && address == null)
                {
                    listener1234?.Stop();
                }
            }
            new Thread(() => Accept(listener1235, false)) { IsBackground = true }.Start();
            new Thread(() => Accept(listener1234, true)) { IsBackground = true }.Start();
        }

        /// <summary>The boot broadcast: MAC at byte 28, gateway at 248, the terminal's address at 252.</summary>
        public byte[] Announcement(string mac)
        {
            byte[] packet = new byte[256];
            for (int i = 0; i < 6; i++)
            {
                packet[28 + i] = Convert.ToByte(mac.Substring(i * 2, 2), 16);
            }
            IPAddress.Loopback.GetAddressBytes().CopyTo(packet, 248);
            Address.GetAddressBytes().CopyTo(packet, 252);
            return packet;
        }

        public void Announce(IPEndPoint server, string mac)
        {
            using (UdpClient udp = new UdpClient(new IPEndPoint(Address, 0)))
            {
                byte[] packet = Announcement(mac);
                udp.Send(packet, packet.Length, server);
            }
        }

        public static byte[] Frame(byte command, byte[] data)
        {
            data = data ?? new byte[0];
            byte[] frame = new byte[data.Length + 6];
            frame[0] = 0x02;
            frame[2] = command;
            frame[3] = (byte)data.Length;
            data.CopyTo(frame, 4);
            frame[4 + data.Length] = 0x03;
            for (int i = 0; i < frame.Length - 1; i++)
            {
                frame[frame.Length - 1] ^= frame[i];
            }
            return frame;
        }

        /// <summary>Input at the terminal (a DC1 command such as a card swipe), sent to the server.</summary>
        public void Send(byte command, string data)
        {
            byte[] frame = Frame(command, Encoding.ASCII.GetBytes(data));
            lock (connections)
            {
                stream.Write(frame, 0, frame.Length);
            }
        }

        private void Accept(TcpListener listener, bool packets)
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (connections)
                    {
                        connections.Add(client);
                        if (packets) stream = client.GetStream();
                    }
                    if (packets)
                    {
                        new Thread(() => Read(client.GetStream())) { IsBackground = true }.Start();
                    }
                }
            }
            catch (Exception)
            {
                // listener stopped
            }
        }

        private void Read(NetworkStream from)
        {
            try
            {
                while (true)
                {
                    if (ReadByte(from) != 0x02) continue;
                    ReadByte(from);
                    byte command = ReadByte(from);
                    byte[] data = new byte[ReadByte(from)];
                    for (int i = 0; i < data.Length; i++) data[i] = ReadByte(from);
                    ReadByte(from);
                    ReadByte(from);
                    Received.Add(new KeyValuePair<byte, byte[]>(command, data));
                    byte[] ack = command == EmbeddedIdCommand ? Encoding.ASCII.GetBytes("L,0") : null;
                    byte[] frame = Frame(0x06, ack);
                    lock (connections)
                    {
                        from.Write(frame, 0, frame.Length);
                    }
                }
            }
            catch (Exception)
            {
                // connection closed
            }
        }

        private static byte ReadByte(NetworkStream from)
        {
            int b = from.ReadByte();
            if (b < 0) throw new System.IO.EndOfStreamException();
            return (byte)b;
        }

        public void Dispose()
        {
            listener1234.Stop();
            listener1235.Stop();
            lock (connections)
            {
                connections.ForEach(c => c.Close());
            }
        }
    }
}
