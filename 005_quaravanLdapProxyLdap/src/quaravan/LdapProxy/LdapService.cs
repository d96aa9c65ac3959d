/*
 * Runs the proxy's TCP listeners: one for plain connections and one for TLS, each created once per
 * mode and then shared. Start launches a listener thread, and every accepted client gets its own
 * thread. For TLS, that thread first completes the server handshake with a shared certificate and
 * sets five-second timeouts. Each connection loops through an LdapSession, writing whatever bytes
 * each request produces until the session reports Close. It always closes the stream and socket at
 * the end.
 */
using quaravan.Core;
using quaravan.Core.App;
using quaravan.Core.Misc;
using quaravan.Core.Properties;
using quaravan.LdapProxy.Ldap;
using quaravan.LdapProxy.Log;
using quaravan.ToolBox.Cloud;
using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace quaravan.LdapProxy
{
	internal sealed class LdapService
	{
        #region Singleton

        /// <summary>
        /// Static, so it is shared by all connections. It is loaded only when the TLS instance is
        /// constructed.
        /// </summary>
        private static X509Certificate2 serverCertificate;
		private static LdapService server;
        private static LdapService serverSsl;
		private TcpListener listener;
        /// <summary>
        /// The ssl flag picks which of the two instances is returned, and that instance is created
        /// on first request.
        /// </summary>
        public static LdapService GetInstance(bool ssl)
		{
            if (ssl)
			{
				if (serverSsl == null)
				{ 
					serverSsl = new LdapService(true); 
				}
                return serverSsl;
			}

            if (server == null)
			{
				server = new LdapService(false);
			}
            return server;
		}

        #endregion Singleton

        private bool ssl = true;

        private LdapService(bool ssl)
		{
			this.ssl = ssl;

			if (ssl)
			{
				// Create the new X509 certificate.
				serverCertificate = new X509Certificate2(Storage.cert_new, Storage.CertPassword);
			}
		}

		public void Start()
		{
			Thread th = new Thread(Listen) { Name = SmallBusiness.GetNameForThread() };
			th.Start();
		}

		public void Stop()
		{
			// Stopping the listener makes the blocking accept in Listen fail, which ends its loop.
			if (listener != null)
			{
				try
				{
					listener.Stop();
				}
				catch { }
				Logger.System().Info("STOP listening");
			}
		}

		private void Listen()
		{
			try
			{
				// The port for each mode comes from Config, and the listener binds on all local
				// addresses.
				int port = ssl ? Config.LdapPortSsl : Config.LdapPortNoSsl;
				listener = new TcpListener(IPAddress.Any, port);
				listener.Start();
				Logger.System().Info("START listening on Port '{0}', SSL is {1}", port, (ssl ? "on" : "off"));

				while (true)
				{
					try
					{
						// Any accept failure, including the one caused by Stop, ends the accept
						// loop instead of retrying.
						TcpClient client = listener.AcceptTcpClient();
						if (ssl)
						{
							Thread th = new Thread(HandleRequestSSL) { Name = SmallBusiness.GetNameForThread() };
							th.Start(client);
						}
						else
						{
							Thread th = new Thread(HandleRequest) { Name = SmallBusiness.GetNameForThread() };
							th.Start(client);
						}
					}
					catch
					{ 
						// AcceptTcpClient error
						break; 
					}
				}
			}
			catch (Exception ex)
			{
				Logger.System().Error("Error at DataManager startup (LdapService): " + ex);
				EventLogger.Error("event.dm.startup.error", "LdapService " + ex.Message);
			}
		}

		private void HandleRequestSSL(object client)
		{
			TcpClient tcpClient = null;
			SslStream stream = null;
			bool hasData = false;
			try
			{
				tcpClient = (TcpClient)client;
				// Records whether the client had already sent bytes at accept time. This gates the
				// debug logging and the quiet close below.
				hasData = tcpClient.Client.Available != 0;
				if (Config.DebugLdap && hasData)
				{
					Logger.Test().Info("Ldap ssl request: {0}; bytes: {1}", tcpClient.Client.RemoteEndPoint, tcpClient.Client.Available);
				}
				stream = new SslStream(tcpClient.GetStream(), false);

				#region SSL - AuthenticateAsServer

				try
				{
					if (Config.DebugLdap && hasData)
					{
						Logger.Test().Info("Ldap SSL - 01 - before");
					}

					if (Config.DebugLdapSsl)
					{
						// DebugLdapSsl selects a protocol set that also includes Ssl2 and Ssl3. In
						// both cases no client certificate is requested and revocation is checked.
						stream.AuthenticateAsServer(serverCertificate, false, SslProtocols.Tls |
								SslProtocols.Tls11 |
								SslProtocols.Tls12 |
								SslProtocols.Tls13 |
								SslProtocols.Ssl2 |
								SslProtocols.Ssl3, true);
					}
					else
					{
						stream.AuthenticateAsServer(serverCertificate, false, SslProtocols.Tls |
								SslProtocols.Tls11 |
								SslProtocols.Tls12 |
								SslProtocols.Tls13, true);
					}

					if (Config.DebugLdap && hasData)
					{
						Logger.Test().Info("Ldap SSL - 02 - OK");
					}

				}
				catch (System.IO.IOException e)
				{
					if (Config.DebugLdap && hasData)
					{
						Logger.Test().Info("Ldap SSL - 03 - IOExc");
					}
					// In Azure mode, a handshake that the client closes before sending anything is
					// ended quietly. If data had already arrived, the error is rethrown to the
					// outer handlers.
					if (Config.AzureMode & e.Message.Equals("Authentication failed because the remote party has closed the transport stream."))
					{
						if (hasData)
						{
							// A message has been already sent
							throw;
						}
						// Probably a call to port 636: close it and return
						try
						{
							stream.Close();
						}
						catch { }
						try
						{
							tcpClient.Close();
						}
						catch { }
						return;
					}
					throw;
				}

				#endregion SSL - AuthenticateAsServer

				// Timeouts are in milliseconds, so a silent client frees its thread after five
				// seconds instead of holding it indefinitely.
				stream.ReadTimeout = 5000; 
                stream.WriteTimeout = 5000;

				LdapSession ldapSession = new LdapSession((IPEndPoint)tcpClient.Client.RemoteEndPoint);
				do
				{
					byte[] result = ldapSession.HandleRequest(stream, true);
					try
					{
						stream.Write(result, 0, result.Length);
						stream.Flush();
					}
					catch (Exception e)
					{
						// Once the session has reached Close, a failed final write is ignored.
						// Before that point, a failed write aborts the connection.
						if (ldapSession.State != LdapSessionState.Close)
						{
							throw e;
						}
					}
				} while (ldapSession.State != LdapSessionState.Close);

			}
			catch(System.IO.IOException ex)
			{
				// I/O errors, such as a dropped client, are logged only when LDAP debugging is on.
				// All other errors are always logged.
				if (Config.DebugLdap)
				{
					Logger.System().Error(ex);
				}
			}
			catch (Exception ex)
			{
				Logger.System().Error(ex);
			}
			finally
			{
				try
				{
					// Closing is attempted even if setup failed early, and the empty catches
					// absorb any errors, including a stream that was never created.
					stream.Close();
				}
				catch { }
				try
				{
					tcpClient.Close();
				}
				catch { }
			}
		}

		private void HandleRequest(object client)
		{
			TcpClient tcpClient = null;
			NetworkStream stream = null;
			bool hasData = false;
			try
			{
				tcpClient = (TcpClient)client;
				hasData = tcpClient.Client.Available != 0;
				if (Config.DebugLdap && hasData)
				{
					Logger.Test().Info("Ldap request: {0}; bytes: {1}", tcpClient.Client.RemoteEndPoint, tcpClient.Client.Available);
				}
				// Unlike the TLS path, this path does no handshake and sets no read or write
				// timeouts. The session loop is otherwise the same.
				stream = tcpClient.GetStream();
				LdapSession ldapSession = new LdapSession((IPEndPoint)tcpClient.Client.RemoteEndPoint);
				do
				{
					byte[] result = ldapSession.HandleRequest(stream, false);
					try
					{
						stream.Write(result, 0, result.Length);
						stream.Flush();
					}
					catch (Exception e)
					{
						if (ldapSession.State != LdapSessionState.Close)
						{
							throw e;
						}
					}
				} while (ldapSession.State != LdapSessionState.Close);

				if (Config.DebugLdap && hasData)
				{
					Logger.Test().Info("Ldap non-ssl: OK");
				}
			}
			catch (Exception ex)
			{
				Logger.System().Error(ex);
			}
			finally
			{
				try
				{
					stream.Close();
				}
				catch { }
				try
				{
					tcpClient.Close();
				}
				catch { }
			}
		}


    }
}
