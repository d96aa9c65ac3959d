/*
 * Answers SNMP requests on UDP port 161 with fixed values, so this machine can reply like a
 * printer when polled. Start launches a listener thread that binds the socket and blocks on
 * receive. Each datagram goes to its own thread, which decodes it, picks a canned reply by the
 * first requested OID and sends it back through the shared socket. Stop sets a flag and disposes
 * that socket, which makes the pending receive throw so the listener can tell a requested shutdown
 * from a real error.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using quaravan.PrinterManager.Log;
using quaravan.ToolBox.Cloud;
using SnmpSharpNet;

namespace quaravan.PrinterManager.Misc
{
	public class SnmpDeviceEmulator
	{
		/// <summary>
		/// Shared by every GetInstance caller; socket and stop are read by the listener thread, its
		/// worker threads and whoever calls Stop.
		/// </summary>
		static SnmpDeviceEmulator server;
		Socket socket;
		bool stop;

		/// <summary>
		/// Creates the instance on first call and returns that same object on every later call.
		/// </summary>
		public static SnmpDeviceEmulator GetInstance()
		{
			if (server == null)
			{
				server = new SnmpDeviceEmulator();
			}
			return server;
		}

		/// <summary>
		/// Returns at once; binding happens on the new thread, so a bind failure is only logged and
		/// never reaches the caller.
		/// </summary>
		public void Start()
		{
			new Thread(Listen) { Name = SmallBusiness.GetNameForThread(nameof(Start), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 24) }.Start();
		}

		/// <summary>
		/// Does nothing until Listen has created the socket. The flag must be set before disposing,
		/// because the receive exception caused by disposal is checked against it; otherwise the
		/// listener would log an error, sleep ten seconds and retry.
		/// </summary>
		public void Stop()
		{
			if (socket != null)
			{
				stop = true;
				Logger.General(nameof(Stop), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 31).Info(null, "STOP initialized.");

				try
				{
					socket.Dispose();
				}
				catch { }
			}
		}

		void Listen()
		{
			int port = -1;
			stop = false;

			try
			{
				port = 161;
				socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				EndPoint ep = new IPEndPoint(IPAddress.Any, port);
				socket.Bind(ep);
				// A receive timeout of zero makes ReceiveFrom wait indefinitely, so the loop wakes
				// only on data or on disposal.
				socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 0);
				Logger.General(nameof(Listen), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 51).Info(null, "START listening on Port '{0}'", port);

				while (true)
				{
					try
					{
						// A fresh buffer and endpoint each pass are needed because the worker
						// thread captures them; reusing one would let the next datagram overwrite
						// data still being processed.
						byte[] indata = new byte[16 * 1024];
						// Server listens on port 161, but client can receive from any port, so prepare temporary EP by setting port to 0.
						IPEndPoint p = new IPEndPoint(IPAddress.Any, 0);
						EndPoint inep = p;

						// Blocking point! Program flow stops here until data arrives!
						int inlen = socket.ReceiveFrom(indata, ref inep);

						Thread processor = new Thread(() =>
						{
							try
							{
								Process(inlen, indata, inep, socket);
							}
							catch (Exception ex)
							{
								Logger.General(nameof(Listen), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 65).Error(null, ex);
							}
						})
						{ Name = SmallBusiness.GetNameForThread(nameof(Listen), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 68) };
						processor.Start();
					}
					catch (Exception ex)
					{
						// After Stop this exception is expected and ends the loop; any other
						// receive error is logged and retried after ten seconds.
						if (stop)
						{
							Logger.General(nameof(Listen), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 72).Info(null, "STOP listening.");
							break;
						}

						Logger.General(nameof(Listen), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 75).Error(null, ex);
						Thread.Sleep(10 * 1000);
					}
				}
			}
			catch (Exception ex)
			{
				// Code 10048 is treated as the port already being taken and is logged as
				// information rather than as an error.
				if (typeof(SocketException) == ex.GetType() && ((SocketException)ex).ErrorCode == 10048)
				{
					Logger.General(nameof(Listen), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 82).Info(null, "Port {0} is already in use", port);
				}
				else
				{
					Logger.General(nameof(Listen), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 84).Error(null, ex);
				}
			}
		}

		/// <summary>
		/// Decodes one datagram, answers only its first variable binding and replies to the
		/// sender's endpoint; a zero-length datagram or an unknown OID sends nothing back.
		/// </summary>
		void Process(int inlen, byte[] indata, EndPoint inep, Socket socket)
		{
			try
			{
				bool debug = Config.DebugSnmpDeviceEmulator;
				string ip = "";

				if (inlen > 0)
				{
					ip = inep.ToString().Split(':')[0];
					if (debug) Logger.General(nameof(Process), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 97).Info(ip, "Incoming SNMP request");
					// Only version 1 has its own branch; every other version falls through and is
					// decoded as a version 2 packet.
					int ver = SnmpPacket.GetProtocolVersion(indata, inlen);

					// Version = v1
					if (ver == (int)SnmpVersion.Ver1)
					{
						SnmpV1Packet resPkt = new SnmpV1Packet();
						resPkt.decode(indata, inlen);
						int requestId = resPkt.Pdu.RequestId;
						// Only this first OID decides the answer; further OIDs in the request are
						// dropped with the rest.
						string requestOid = resPkt.Pdu.GetVb(0).Oid.ToString();

						// Remove old pdu variables and queries
						for (int i = resPkt.Pdu.VbCount - 1; i >= 0; i--)
						{
							resPkt.Pdu.VbList.RemoveAt(i);
						}

						// The one recognised OID gets three bindings back: itself plus two fixed
						// ones.
						if (requestOid == "1.3.6.1.2.1.25.3.2.1.5.1")
						{
							resPkt.Pdu.VbList.Add(new Oid(requestOid), new Integer32(2));
							if (debug) Logger.General(nameof(Process), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 114).Info(ip, "SNMP V1. OID=" + requestOid + " -> 2 (Int32)");

							resPkt.Pdu.VbList.Add(new Oid("1.3.6.1.2.1.25.3.5.1.1.1"), new Integer32(3));
							if (debug) Logger.General(nameof(Process), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 116).Info(ip, "SNMP V1. OID=1.3.6.1.2.1.25.3.5.1.1.1 -> 3 (Int32)");

							resPkt.Pdu.VbList.Add(new Oid("1.3.6.1.2.1.25.3.5.1.2.1"), new OctetString("80"));
							if (debug) Logger.General(nameof(Process), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 118).Info(ip, "SNMP V1. OID=1.3.6.1.2.1.25.3.5.1.2.1 -> 80 (OctetString)");
						}
						else
						{
							resPkt.Pdu.VbList.Add(new Oid(requestOid), new Integer32(0));
							if (debug) Logger.General(nameof(Process), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 123).Warning(ip, "SNMP V1. Unknown OID=" + requestOid + " -> no answers");
							return;
						}

						// The reply always uses community "public" whatever the request carried,
						// and copies the request id so the client can match it.
						SnmpV1Packet outPkt = new SnmpV1Packet("public");
						outPkt.Pdu.SetVbList(resPkt.Pdu.VbList);
						outPkt.Pdu.Type = PduType.GetResponse;
						outPkt.Pdu.RequestId = requestId;
						byte[] send_outdata = outPkt.encode();
						socket.SendTo(send_outdata, inep);

						return;
					}

					// Version = v2
					SnmpV2Packet resP = new SnmpV2Packet();
					resP.decode(indata, inlen);
					int req_Id = resP.Pdu.RequestId;
					string req_Oid = resP.Pdu.GetVb(0).Oid.ToString();

					// Remove old pdu variables and queries
					for (int i = resP.Pdu.VbCount - 1; i >= 0; i--)
					{
						resP.Pdu.VbList.RemoveAt(i);
					}

					switch (req_Oid)
					{
						// All printer
						case "1.3.6.1.4.1.1129.2.3.50.1.3.21.7.1.2.1.1":
							resP.Pdu.VbList.Add(new Oid(req_Oid), new Integer32(3));
							if (debug) Logger.General(nameof(Process), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 149).Info(ip, "SNMP V2. OID=" + req_Oid + " -> 3 (Int32)");
							break;
						case "1.3.6.1.4.1.1129.2.3.50.1.2.4.1.3.1.1":
							resP.Pdu.VbList.Add(new Oid(req_Oid), new OctetString("SOLVIMEX e-STUDIO2515AC"));
							if (debug) Logger.General(nameof(Process), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 153).Info(ip, "SNMP V2. OID=" + req_Oid + " -> SOLVIMEX e-STUDIO2515AC (OctetString)");
							break;
						case "1.3.6.1.4.1.1129.2.3.50.1.3.21.7.1.3.1.1":
							resP.Pdu.VbList.Add(new Oid(req_Oid), new Integer32(5));
							if (debug) Logger.General(nameof(Process), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 157).Info(ip, "SNMP V2. OID=" + req_Oid + " -> 5 (Int32)");
							break;
						case "1.3.6.1.4.1.1129.2.3.50.1.3.21.7.1.16.1.1":
							resP.Pdu.VbList.Add(new Oid(req_Oid), new Integer32(3));
							if (debug) Logger.General(nameof(Process), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 161).Info(ip, "SNMP V2. OID=" + req_Oid + " -> 3 (Int32)");
							break;
						case "1.3.6.1.4.1.1129.2.3.50.1.3.21.7.1.11.1.1":
							resP.Pdu.VbList.Add(new Oid(req_Oid), new Integer32(3));
							if (debug) Logger.General(nameof(Process), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 165).Info(ip, "SNMP V2. OID=" + req_Oid + " -> 3 (Int32)");
							break;
						case "1.3.6.1.4.1.1129.2.3.50.1.3.21.7.1.8.1.1":
							resP.Pdu.VbList.Add(new Oid(req_Oid), new Integer32(4));
							if (debug) Logger.General(nameof(Process), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 169).Info(ip, "SNMP V2. OID=" + req_Oid + " -> 4 (Int32)");
							break;
						case "1.3.6.1.4.1.1129.2.3.50.1.3.21.7.1.17.1.1":
							resP.Pdu.VbList.Add(new Oid(req_Oid), new Integer32(4));
							if (debug) Logger.General(nameof(Process), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 173).Info(ip, "SNMP V2. OID=" + req_Oid + " -> 4 (Int32)");
							break;

						// Other
						default:
							resP.Pdu.VbList.Add(new Oid(req_Oid), new Integer32(0));
							if (debug) Logger.General(nameof(Process), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 178).Warning(ip, "SNMP V2. Unknown OID=" + req_Oid + " -> no answers");
							return;
					}

					SnmpV2Packet outP = new SnmpV2Packet("public");
					outP.Pdu.SetVbList(resP.Pdu.VbList);
					outP.Pdu.Type = PduType.GetResponse;
					outP.Pdu.RequestId = req_Id;
					byte[] outdata = outP.encode();
					socket.SendTo(outdata, inep);
				}
			}
			catch (Exception ex)
			{
				Logger.General(nameof(Process), @"C:\workspace_vs\Projects\bririTo\PrinterManager\Misc\SnmpDeviceEmulator.cs", 192).Error(null, ex);
			}
		}
	}
}
