/*
 * Asks the server whether a popup is pending for this user and machine, over an HTTPS POST for
 * cloud hosts and over TLS on a raw TCP connection otherwise. Both paths send the same
 * status_request JSON and read one length-prefixed string. "no_new_data" means nothing is pending;
 * any other reply starts a PopUp on the UI thread. True only when a popup started, which ends
 * Program.StartAction's loop; timeouts sleep 10 s.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace EF.PrintClient
{
	sealed class Status
	{
		public static bool StatusAbfragen()
		{
			Console.WriteLine("StatusAbfragen start");
			Program.infoFenster.addDebug("StatusAbfragen start");
			// argsServerIP is set by now, since polling starts only after GetValidServer
			// succeeded.
			if (Program.argsServerIP.Contains(Program.CLOUD_DOMAIN) || Program.cloud)
            {
				return AsynHttpStatusAbfragen();
			}
			return TcpClientStatusAbfragen();
		}

		private static bool AsynHttpStatusAbfragen()
        {
			Stream stream = null;
			try
			{
				using (var httpClient = new HttpClient())
				{
					httpClient.Timeout = TimeSpan.FromMilliseconds(Program.httpTimeout);
					var jObject = new JObject
					{
					  { "op", "status_request" },
					  { "windows_identy", Program.user.WindowsIdentity },
					  { "machine_name", Program.user.MachineName },
					};

					// Blocks the polling thread on both the POST and the body. An expired
					// HttpClient.Timeout surfaces as OperationCanceledException and is handled
					// below as a missed connection.
					stream = httpClient.PostAsync($"https://{Program.argsServerIP}:{Program.argsServerPort}", new StringContent(jObject.ToString(Formatting.None))).GetAwaiter().GetResult().Content.ReadAsStreamAsync().GetAwaiter().GetResult();

					Console.WriteLine("connection achieved");
					Program.missedConnections = 0;
					Program.infoFenster.Connection = true;
					var br = new BinaryReader(stream);
					// ReadString expects a 7-bit-encoded length prefix followed by UTF-8 bytes, so
					// the reply must be in BinaryWriter format.
					var serversays = br.ReadString();
					if (serversays != "no_new_data")
					{
						Program.infoFenster.addDebug("Popup start " + serversays);
						// Invoke blocks until the PopUp constructor has run on the UI thread,
						// which owns a message loop; this worker thread has none.
						Program.infoFenster.Invoke((MethodInvoker)(() =>
						{
							new PopUp(serversays);
						}));
						stream.Close();
						return true;
					}
					Program.infoFenster.addDebug("StatusAbfragen " + serversays);
				}
			}
			catch (Exception tex) when (tex is TimeoutException || tex is OperationCanceledException)
			{
				Program.missedConnections++;
				Program.infoFenster.Connection = false;
				Console.WriteLine(Program.noConnection);
				Thread.Sleep(10000);
			}
			catch (Exception ex)
			{
				Program.infoFenster.addLog("ST01 Exception: " + ex);
				Program.infoFenster.ShowInfoFenster();
			}
			if (stream != null)
			{
				stream.Close();
			}
			return false;
		}

		private static bool TcpClientStatusAbfragen()
        {
			SslStream sslStream = null;
			try
			{
				using (var tcpClient = new TcpClient())
				{
					var asyncResult = tcpClient.BeginConnect(Program.argsServerIP, Program.argsServerPort, null, null);
					var asyncResultHandle = asyncResult.AsyncWaitHandle;
					// Waits up to connectionTimeout (5000 ms); the result is ignored and Connected
					// decides.
					asyncResultHandle.WaitOne(TimeSpan.FromMilliseconds(Program.connectionTimeout), false);
					if (!tcpClient.Connected)
					{
						tcpClient.Close();
						throw new TimeoutException();
					}
					tcpClient.EndConnect(asyncResult);
					asyncResultHandle.Close();

					sslStream = new SslStream(tcpClient.GetStream(), false, new RemoteCertificateValidationCallback(Program.ValidateServerCertificate), null);
					sslStream.AuthenticateAsClient("");
					Program.missedConnections = 0;
					Program.infoFenster.Connection = true;
					BinaryWriter bw = new BinaryWriter(sslStream);
					BinaryReader br = new BinaryReader(sslStream);
					var jObject = new JObject();
					jObject.Add("op", "status_request");
					jObject.Add("windows_identy", Program.user.WindowsIdentity);
					jObject.Add("machine_name", Program.user.MachineName);
					// BinaryWriter.Write(string) adds the length prefix, matching how the reply is
					// read.
					bw.Write(jObject.ToString());
					string serversays = br.ReadString();
					if (serversays != "no_new_data")
					{
						Program.infoFenster.addDebug("Popup start " + serversays);
						Program.infoFenster.Invoke((MethodInvoker)(() =>
						{

							new PopUp(serversays);
						}));
						sslStream.Close();
						return true;
					}
					Program.infoFenster.addDebug("StatusAbfragen " + serversays);
				}
			}
			catch (TimeoutException)
			{
				Program.missedConnections++;
				Program.infoFenster.Connection = false;
				Console.WriteLine(Program.noConnection);
				Thread.Sleep(10000);
			}
			catch (Exception ex)
			{
				Program.infoFenster.addLog("ST01 Exception: " + ex);
				Program.infoFenster.ShowInfoFenster();
			}
			if (sslStream != null)
			{
				sslStream.Close();
			}
			return false;
		}
	}
}
