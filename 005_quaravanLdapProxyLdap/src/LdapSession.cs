/*
 * Runs one client connection of a small LDAPv3 server that devices use to log users in and to read
 * their rights. HandleRequest reads each message envelope, then hands it to DoBind (name and
 * password login) or DoSearch (login by card, PIN or name, plus rights lookups), and it tracks a
 * per-connection state that decides which operations are still allowed. Both paths apply the same
 * lockout rules for failed attempts and open or update the device's session, and search answers
 * are built from CheckUser and HasPermissionAndQuota. The login replay buffer and the SSL
 * timestamps are static and shared by all connections; on a small-business host they are kept per
 * tenant uid, so InitSmallBusiness must have added that uid before any request for it. The
 * security-group cache is per connection.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Net;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using quaravan.Core.App;
using quaravan.Core.App.SecurityGroups;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.LdapProxy.Ldap.Asn1;
using quaravan.LdapProxy.Log;
using System.Collections.Concurrent;
using static quaravan.Core.Auth.AzureAdAuthentication;
using quaravan.Core.Misc;
using quaravan.Core.Util.Checker;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using quaravan.Core.Util;

namespace quaravan.LdapProxy.Ldap {
	/// <summary>
	/// One instance serves one connection, and its methods run in request order. The per-instance
	/// fields hold the bind base DN, the current device key and a group cache that later searches
	/// reuse.
	/// </summary>
	internal sealed class LdapSession {
		/// <summary>
		/// One remembered bind result. A bind with the same username, password and device within
		/// one second gets this stored response back instead of authenticating again.
		/// </summary>
		internal class LoginBuffer {
			internal string username;
			internal string password;
			internal string deviceIpOrSerial;
			internal LdapBindResponse response;
			internal DateTime time;

		}

		/// <summary>
		/// Security groups fetched by HasPermissionAndQuota for the user named in groupsUserName.
		/// They are reused across permission checks and searches on this connection until a
		/// different user name appears.
		/// </summary>
		private List<SecurityGroup> userSecurityGroups = null;
		/// <summary>
		/// Passed by ref into the permission check, which may fill it. It is reset to null whenever
		/// the cached user changes, so one user's groups are never used for another.
		/// </summary>
		private List<AzureAdGroup> azureAdGroups = null;
		private string groupsUserName = null;
		/// <summary>
		/// Time of the last SSL search per device identifier. DoSearch compares it with the current
		/// time to tell a user login from a job login. It is shared by all connections.
		/// </summary>
		private static ConcurrentDictionary<string, DateTime> lastSSL = new ConcurrentDictionary<string, DateTime>();
		/// <summary>
		/// Recent bind results used for replay. It is read and written only inside lock(listLock),
		/// and entries older than one second are pruned during the next bind lookup.
		/// </summary>
		private static List<LoginBuffer> loginBufferList = new List<LoginBuffer>();
		private static object listLock = new object();
		/// <summary>
		/// Per-tenant versions of lastSSL, loginBufferList and listLock, keyed by the
		/// small-business uid. Lookups use the indexer, so a uid that InitSmallBusiness never added
		/// makes the request fail with a KeyNotFoundException.
		/// </summary>
		private static ConcurrentDictionary<string,ConcurrentDictionary<string, DateTime>> lastSSLSmallBusiness = new ConcurrentDictionary<string, ConcurrentDictionary<string, DateTime>>();
		private static ConcurrentDictionary<string,List<LoginBuffer>> loginBufferListSmallBusiness = new ConcurrentDictionary<string, List<LoginBuffer>>();
		private static ConcurrentDictionary<string,object> listLockSmallBusiness = new ConcurrentDictionary<string,object>();

		// START The state of the protocol
		

		public LdapSessionState State { get; private set; }

		/// <summary>
		/// Creates the per-tenant SSL map, login buffer and lock, either for one uid or for every
		/// small-business entry in the startup info. TryAdd leaves existing entries alone, so
		/// calling it again for a known uid keeps that tenant's buffers and timestamps.
		/// </summary>
		public static void InitSmallBusiness(string uid = null)
		{
			// A single uid is added when one tenant appears at runtime. A null uid seeds every
			// tenant listed at startup.
			if (uid != null)
			{
				lastSSLSmallBusiness.TryAdd(uid, new ConcurrentDictionary<string, DateTime>());
				loginBufferListSmallBusiness.TryAdd(uid, new List<LoginBuffer>());
				listLockSmallBusiness.TryAdd(uid, new object());
			}
			else
			{
				foreach (StartupInfoData data in CloudManager.StartupInfo.SmallBusinessDatas)
				{
					lastSSLSmallBusiness.TryAdd(data.Uid, new ConcurrentDictionary<string, DateTime>());
					loginBufferListSmallBusiness.TryAdd(data.Uid, new List<LoginBuffer>());
					listLockSmallBusiness.TryAdd(data.Uid, new object());
				}
			}
		}

		
		// END
		// START Contextual information

		string baseDN = string.Empty;
		/// <summary>
		/// Starts as the remote IP address. In cloud mode DoBind and DoSearch replace it with the
		/// serial number taken from the request, and it then serves as the key for logs, the replay
		/// buffer and card assignment.
		/// </summary>
		string deviceIpOrSerial = string.Empty;

		// END

		public LdapSession(IPEndPoint deviceIP) {
			State         = LdapSessionState.None;
			// Only the address is kept, not the port, so several connections from one device share
			// the same key.
			deviceIpOrSerial = deviceIP.Address.ToString();
		}

		/// <summary>HandleRequest takes a given LdapMessage and returns the response</summary>
		/// <param name="stream">The given LdapMessage</param>
		/// <returns> The response as a byte[] </returns>
		public byte[] HandleRequest(Stream stream, bool ssl) {
			try
			{
				// Once a connection is closed, every further message gets the disconnect notice at
				// the end without the stream being read.
				if (State != LdapSessionState.Close)
				{
					var parser = new LdapParser();
					// A length of zero or less falls through to the disconnect notice. The parser
					// reduces remaining as it consumes the message ID, the operation tag and the
					// operation body.
					int remaining = parser.ReadLDAPMessageLength(stream);

					//Disconnects right away if data length is 0
					if (remaining > 0)
					{
						int messageId = parser.ReadMessageID(stream, ref remaining);

						// A message ID of zero or less is treated as invalid and also ends in a
						// disconnect.
						if (messageId > 0)
						{
							// Operation numbers follow LDAP protocolOp application tags: 0 is
							// bind, 2 is unbind, 3 is search. Any other operation closes the
							// connection.
							int op = parser.ReadProtocolOp(stream, ref remaining, out _);

							switch (op)
							{
								case 0: //bind

									var bindResponse = DoBind(stream, messageId, ref remaining);

									// A failed bind closes the connection, so a client cannot
									// retry on the same connection and must reconnect. A bind that
									// passes, including a lockout bind reported as success, moves
									// the state to Bind.
									State = (bindResponse.ErrorCode == LdapResultCode.Success)
										? LdapSessionState.Bind
										: LdapSessionState.Close;
									return bindResponse.GetBytes();

								case 2: //unbind
									State = LdapSessionState.Close;
									return new LdapNoticeDisconnect("").GetBytes();

								case 3: //search

									// A search is refused only before any bind. After a bind, and
									// between searches, the state is Bind or Search and the search
									// goes ahead.
									if (State == LdapSessionState.None)
									{
										State = LdapSessionState.Close;
										return new LdapExtendedResponse(messageId,
												LdapResultCode.OperationsError, "Bind required")
											.GetBytes();
									}

									var searchResponse = DoSearch(stream, messageId, ref remaining, ssl);
									State = LdapSessionState.Search;
									return searchResponse.GetBytes();

								default:
									State = LdapSessionState.Close;
									return new LdapExtendedResponse(messageId,
											LdapResultCode.OperationsError, "Not supported")
										.GetBytes();
							}

						}
					}
				}
			} 
			catch (InvalidDataException e)
			{
				// This message is compared as exact text and is expected when a stream does not
				// begin with a valid LDAP message. It is not logged, while any other malformed
				// data is. IOExceptions such as a dropped connection are swallowed without
				// logging.
				if (e.Message != "Wrong message start")
				{
					Logger.General().Error(null, e);
				}
			}
			catch (IOException) { }
			catch (Exception e) 
			{
				Logger.General().Error(null, e);
			}

			// Every path that did not return above ends here: a closed state, an empty or invalid
			// message, or an exception. Each closes the session and sends the disconnect notice.
			State = LdapSessionState.Close;

			return new LdapNoticeDisconnect("Invalid data").GetBytes();
		}

		/// <summary>DoBind binds a user given by LDAPMessage </summary>
		/// <param name="stream">Bind request send from the client containing username and password</param>
		/// <param name="messageID">The ID of the LdapMessage</param>
		/// <param name="count">Length of the stream</param>
		/// <returns>Returns a LdapBindResponse </returns>
		private LdapBindResponse DoBind(Stream stream, int messageID, ref int count) {

			// username and password stay empty until the credentials are read. If the outer catch
			// fires before that point, the buffered entry at the end has empty credentials.
			var res = new LdapBindResponse(messageID);
			var username = string.Empty;
			var password = string.Empty;
			
			try {

				// Parsing reduces count by the bytes consumed. A parse failure is caught by the
				// outer catch and answered as AuthMethodNotSupported with the exception message.
				var ldapMsg = new LdapBindRequest(stream, ref count);

				if (ldapMsg.LdapVersion != 3)
				{
					res.ErrorCode = LdapResultCode.ProtocolError;
					res.ErrorMessage = "only LDAPv3 supported";
					// This early return and the health check, unknown-device and admin returns
					// below all skip the replay buffer at the end, so only binds that reach a
					// normal user authentication are buffered.
					Logger.General().Error(deviceIpOrSerial, $"BIND: LDAPv{ldapMsg.LdapVersion} not supported");
					return res;
				}

				// some ldap browser check if the server is accessible
				if (ldapMsg.Dn.Dc == "LdapHealthStatus")
				{
					res.ErrorCode = LdapResultCode.Other;
					res.ErrorMessage = "Is accessible";
					return res;
				}

				IDevice device;
				// In cloud mode the device is identified by the serial number sent in the request
				// and is created on first contact. Otherwise it is matched by the connection's IP
				// address, or by the hostname that address resolves to.
				if (Config.CloudMode)
				{
					if (CloudManager.StartupInfo.IsSmallBusinessHost)
					{
						// This must run before any device or buffer lookup, because it sets
						// SmallBusiness.StaticUid, and the per-tenant dictionaries and locks below
						// are indexed by that uid.
						SmallBusiness.SetUidFromLdapDn(ldapMsg.Dn.ToString());
					}

					device = DeviceFactory.FindBySerialNumber(ldapMsg.Serial, DeviceType.Ebx);
					deviceIpOrSerial = ldapMsg.Serial;
					if (device == null)
					{
						device = DeviceFactory.Create(ldapMsg.Serial, DeviceType.Ebx);
						device.CreateEbx();
						device.License = true;
						// License was set to true on the line above, so every device created here
						// receives all virtual queues.
						if (device.License)
						{
							device.AddQueues(QueueFactory.GetAllVirtualQueues());
						}
					}
				}
				else
				{
					// An unknown IP starts a background hostname lookup, and this bind fails as an
					// unknown device. A later attempt can match once the resolved name is stored.
					device = DeviceFactory.FindByIpOrResolvedIp(deviceIpOrSerial);
					if (device == null)
					{
						DeviceFactory.ResolveIpToHostnameInBackground(deviceIpOrSerial);
					}
				}

				if (device == null)
				{
					res.ErrorCode = LdapResultCode.OperationsError;
					res.ErrorMessage = "Unknown device";
					EventLogger.Error("event.ldap.unknown_device", deviceIpOrSerial);
					return res;
				}
				
				// The comparison ignores case and is a prefix match against the configured admin
				// name. An admin bind never authenticates a user, never touches lockout counters
				// and is never buffered, and on success it fixes baseDN to the configured base DN.
				if (ldapMsg.Dn.ToString().ToLower().StartsWith(Config.LdapAdminName.ToLower()))
				{
					if (Config.LdapAdminPass == ldapMsg.Password)
					{ 
						res.ErrorCode = LdapResultCode.Success;
						res.ErrorMessage = "";
						res.MatchedDN = baseDN = Config.LdapBaseDN;
						Logger.General().Info(deviceIpOrSerial, $"ADMIN BIND succeed");
					}
					else
					{
						res.ErrorCode = LdapResultCode.InvalidCredentials;
						res.ErrorMessage = "Wrong admin credentials";
						Logger.General().Error(deviceIpOrSerial, $"Wrong Admin password");
						EventLogger.Error("event.ldap.wrong_admin_pass", deviceIpOrSerial);
					}
					return res;
				}
					
				// Only the Uid part of the DN is used as the login name. The rest of the DN
				// supplies BaseDN on success.
				username = ldapMsg.Dn.Uid;
				password = ldapMsg.Password;

				// cyclic login
				if (CloudManager.StartupInfo.IsSmallBusinessHost)
				{
					// The one-second replay check for small-business tenants. Iterating over a
					// ToList copy lets expired entries be removed from the real list inside the
					// loop. A match returns the buffered response object unchanged.
					lock (listLockSmallBusiness[SmallBusiness.StaticUid])
					{
						foreach (var item in loginBufferListSmallBusiness[SmallBusiness.StaticUid].ToList())
						{
							if (DateTime.Now > item.time.AddSeconds(1))
							{
								loginBufferListSmallBusiness[SmallBusiness.StaticUid].Remove(item);
							}
							else if (item.username == username &&
							         item.password == ldapMsg.Password &&
							         item.deviceIpOrSerial == deviceIpOrSerial)
							{
								return item.response;
							}
						}
					}
				}
				else
				{
					// The same replay check as the tenant branch, done on the process-wide buffer.
					// Example: a bind at 10:00:00.2 is buffered, and an identical bind from the
					// same device at 10:00:00.9 gets that result without a second authentication;
					// at 10:00:01.3 the entry has expired.
					lock (listLock)
					{
						foreach (var item in loginBufferList.ToList())
						{
							if (DateTime.Now > item.time.AddSeconds(1))
							{
								loginBufferList.Remove(item);
							}
							else if (item.username == username &&
							         item.password == ldapMsg.Password &&
							         item.deviceIpOrSerial == deviceIpOrSerial)
							{
								return item.response;
							}
						}
					}
				}
					
				// Lockout check before authenticating. Once FailedAttemptsCount has reached
				// WrongAuthMaxTries, a bind within WrongAuthMaxTime minutes of the last attempt
				// returns Success but only opens a device-locked session. A WrongAuthMaxTries of
				// zero turns the lockout off.
				if (Config.WrongAuthMaxTries > 0 && device.FailedAttemptsCount >= Config.WrongAuthMaxTries)
				{

					// Example with WrongAuthMaxTries 3 and WrongAuthMaxTime 5: if the last failure
					// was at 10:00, a bind at 10:03 stays locked, while a bind at 10:06 falls
					// through, resets the counter and authenticates normally.
					if (device.LastLoginAttemptAt != DateTime.MinValue)
					{
						if (DateTime.Now < device.LastLoginAttemptAt.AddMinutes(Config.WrongAuthMaxTime))
						{
							Logger.General().Info(deviceIpOrSerial, $"Device will stay locked due wrong auth attemps.");
							EbxSessionFactory.CreateDeviceLockedSession(device);
							device.LastLogin = DateTime.Now;
							res.ErrorCode = LdapResultCode.Success;
							res.ErrorMessage = "";
							res.MatchedDN = baseDN = ldapMsg.Dn.BaseDN;
							return res;
						}
					}

					// Reached when the lock window has passed, or when there is no recorded
					// attempt time. Clearing the counter gives the device a new set of tries.
					device.FailedAttemptsCount = 0;

				}

				// The password is written as a fixed placeholder so it never reaches the log.
				Logger.General().Info(deviceIpOrSerial, $"BIND: {ldapMsg.Dn.ToString()} <pass>");
				
				
				try
				{

					StatFactory.AddActiveSerialNumberToCurrentMonth(device);
					var sw = new Stopwatch();
					sw.Start();
					// A failed login reaches the AuthException catch below, while a null user
					// without an exception is answered as wrong credentials without counting
					// toward lockout.
					IUser user = new Core.Auth.Authentication().AuthenticateByNameAndPass(username, ldapMsg.Password, false);
					if (user != null)
					{
						EventLogger.Info("event.user.login.ldap", username, deviceIpOrSerial);

						sw.Stop();
						if (sw.ElapsedMilliseconds <= 4500) Logger.General().Info(deviceIpOrSerial, $"Login check for user '{user.Name}' was done in {sw.ElapsedMilliseconds}ms");
						// Logins slower than 4.5 s are logged as errors and raise a domain timeout
						// event. The seconds are rounded to one decimal, so 5230 ms is reported as
						// 5.2.
						if (sw.ElapsedMilliseconds > 4500)
						{
							Logger.General().Error(deviceIpOrSerial, $"Login check for user '{user.Name}' was done in {sw.ElapsedMilliseconds}ms");
							EventLogger.Warning("event.user.login.domain.timeout", user.Name, Convert.ToDouble(Math.Round((decimal)sw.ElapsedMilliseconds / 1000, 1), CultureInfo.CurrentCulture).ToString(), deviceIpOrSerial);
						}

						
						
						res.ErrorCode = LdapResultCode.Success;
						res.ErrorMessage = "";
						res.MatchedDN = baseDN = ldapMsg.Dn.BaseDN;
						// The user's device session is opened with their last project and
						// subproject. A successful login then clears the failure counter and
						// removes any device-locked session, so a lockout ends here.
						EbxSessionFactory.GetOrCreateSession(device, user).Login(user.ProjectSettings.LastProject, user.ProjectSettings.LastSubproject);
						new LoginInitProcess().ProcessAtLogin(device, user, username);
						device.LastLogin = DateTime.Now;
						device.LastLoginAttemptAt = DateTime.Now;
						device.FailedAttemptsCount = 0;
						EbxSessionFactory.RemoveDeviceLockedSessions(device);
					}
					else
					{
						res.ErrorCode = LdapResultCode.InvalidCredentials;
						res.ErrorMessage = "Wrong credentials";
						EventLogger.Warning("event.user.login.ldap.error", username, deviceIpOrSerial, res.ErrorMessage);
					}
				}
				catch (AuthException e)
				{
					// A failure is counted for the first recorded attempt, or when more than one
					// second has passed since the last one. A bind repeated within the same second
					// is counted only once.
					if (device.LastLoginAttemptAt == DateTime.MinValue)
					{
						device.LastLoginAttemptAt = DateTime.Now;
						device.FailedAttemptsCount++;
					}
					else if (DateTime.Now > device.LastLoginAttemptAt.AddSeconds(1))
					{
						device.LastLoginAttemptAt = DateTime.Now;
						device.FailedAttemptsCount++;
					}
					Logger.General().Info(deviceIpOrSerial, $"Wrong Auth. FailedAttemptsCount={device.FailedAttemptsCount}");
					var handled = false;
					// Internal errors never lock the device. When the limit is reached inside the
					// time window, the bind is answered as Success together with a device-locked
					// session, the same way as the pre-check above.
					if (e != AuthException.InternalError && Config.WrongAuthMaxTries > 0 && device.FailedAttemptsCount >= Config.WrongAuthMaxTries && device.LastLoginAttemptAt != DateTime.MinValue)
					{


						if (DateTime.Now < device.LastLoginAttemptAt.AddMinutes(Config.WrongAuthMaxTime))
						{
							Logger.General().Info(deviceIpOrSerial, $"Wrong Auth. Device will be locked.");
							EventLogger.Warning("event.auth.userpass.device_locked", deviceIpOrSerial, username, Config.WrongAuthMaxTime + "");
							EbxSessionFactory.CreateDeviceLockedSession(device);
							device.LastLogin = DateTime.Now;
							res.ErrorCode = LdapResultCode.Success;
							res.ErrorMessage = "";
							res.MatchedDN = baseDN = ldapMsg.Dn.BaseDN;
							handled = true;
						}

					}
					// Without a lockout, any locked session is removed and the exception is mapped
					// to an LDAP result code and message. Only the failure counter above carries
					// the lockout state forward.
					if (!handled)

					{

						EbxSessionFactory.RemoveDeviceLockedSessions(device);

						// These branches compare against shared AuthException instances with ==,
						// so each case matches only when the authentication code throws that exact
						// static object.
						if (e == AuthException.UserNotFound)
						{
							Logger.General().Error(deviceIpOrSerial, $"User for name '{username}' is not found in the domains");
							res.ErrorCode = LdapResultCode.NoSuchObject;
							res.ErrorMessage = "User not found";
						} 
						else if (e == AuthException.WrongPassword)
						{
							Logger.General().Error(deviceIpOrSerial, $"Wrong password for internal user '{username}' given");
							res.ErrorCode = LdapResultCode.InvalidCredentials;
							res.ErrorMessage = "Wrong credentials";
						}
						else if (e == AuthException.CredentialsWrong)
						{
							Logger.General().Error(deviceIpOrSerial, $"Wrong credentials for internal user '{username}' given");
							res.ErrorCode = LdapResultCode.InvalidCredentials;
							res.ErrorMessage = "Wrong credentials";
						}
						else if (e == AuthException.UserNotAllowed)
						{
							Logger.General().Error(deviceIpOrSerial, $"User '{username}' is not allowed to login");
							res.ErrorCode = LdapResultCode.Unavailable;
							res.ErrorMessage = "User is not allowed";
						}
						else if (e == AuthException.DomainUserNotValid)
						{
							Logger.General().Error(deviceIpOrSerial, $"Wrong credentials or user '{username}' is disabled");
							res.ErrorCode = LdapResultCode.InvalidCredentials;
							res.ErrorMessage = "Wrong credentials";
						}
						else if (e == AuthException.DomainUserNotEnabled)
						{
							Logger.General().Error(deviceIpOrSerial, $"User '{username}' is not enabled in the domain");
							res.ErrorCode = LdapResultCode.Unavailable;
							res.ErrorMessage = "User is not enabled";
						}
						else if (e == AuthException.DomainUserIsAccountLockedOut)
						{
							Logger.General().Error(deviceIpOrSerial, $"Account for user '{username}' is locked out");
							res.ErrorCode = LdapResultCode.Unavailable;
							res.ErrorMessage = "Account is locked out";
						}
						else if (e == AuthException.DomainUserIsExpired)
						{
							Logger.General().Error(deviceIpOrSerial, $"Account for user '{username}' is expired");
							res.ErrorCode = LdapResultCode.Unavailable;
							res.ErrorMessage = "Account is expired";
						}
						else if (e == AuthException.InternalError)
						{
							Logger.General().Error(deviceIpOrSerial, $"internal error");
							res.ErrorCode = LdapResultCode.Other;
							res.ErrorMessage = "internal error";
						}
						else
						{
							Logger.General().Error(deviceIpOrSerial, $"unknown error");
							res.ErrorCode = LdapResultCode.Other;
							res.ErrorMessage = "internal error";
						}

						EventLogger.Warning("event.user.login.ldap.error", username, deviceIpOrSerial, res.ErrorMessage);

					}

				}
				catch (Exception e)
				{
					// Other exceptions during authentication become result code Other, with the
					// message sent to the client. The failure counter is left unchanged.
					Logger.General().Error(deviceIpOrSerial, e);
					res.ErrorCode = LdapResultCode.Other;
					res.ErrorMessage = "internal error: " + e.Message;
				}

				
			} catch (Exception e) {
				// Reached by failures outside the inner try, such as a request that does not parse
				// or a device lookup that throws. The exception message is returned to the client.
				res.ErrorCode = LdapResultCode.AuthMethodNotSupported;
				res.ErrorMessage = e.Message;
				Logger.General().Error(deviceIpOrSerial, "' BIND: '" + e + "'");
			}
			
			
			// Every bind that reaches this point is stored, whether it passed or failed, so an
			// identical retry within one second receives the same answer.
			if (CloudManager.StartupInfo.IsSmallBusinessHost)
			{
				lock (listLockSmallBusiness[SmallBusiness.StaticUid])
				{
					LoginBuffer buffer = new LoginBuffer();
					buffer.response = res;
					buffer.deviceIpOrSerial = deviceIpOrSerial;
					buffer.username = username;
					buffer.password = password;
					buffer.time = DateTime.Now;
					loginBufferListSmallBusiness[SmallBusiness.StaticUid].Add(buffer);
				}
			}
			else
			{
				lock (listLock)
				{
					LoginBuffer buffer = new LoginBuffer();
					buffer.response = res;
					buffer.deviceIpOrSerial = deviceIpOrSerial;
					buffer.username = username;
					buffer.password = password;
					buffer.time = DateTime.Now;
					loginBufferList.Add(buffer);
				}
			}

			return res;

		}


		/// <summary>DoSearch returns a LdapResponse after performing the search defined in the given LdapMessage </summary>
		/// <param name="stream">LdapMessage containing search criteria</param>
		/// <param name="messageID">The ID of the LdapMessage</param>
		/// <param name="count">Length of the stream</param>
		/// <returns>LdapResponse containing the results of the search</returns>
		private LdapSearchResponse DoSearch(Stream stream, int messageID, ref int count, bool ssl) {

			// Any early return or caught exception below yields this response with no entries,
			// which the client receives as an empty result, meaning no user or no rights.
			LdapSearchResponse res = new LdapSearchResponse(messageID);
			bool keysAvailable = false;

			try { 


				// The device resolution below works the same way as in DoBind. In cloud mode
				// SetUidFromLdapDn is given the search base object rather than a bind DN.
				LdapSearchRequest ldapMsg = new LdapSearchRequest(stream, ref count);

				IDevice device;
				if (Config.CloudMode)
				{
					if (CloudManager.StartupInfo.IsSmallBusinessHost)
					{
						SmallBusiness.SetUidFromLdapDn(ldapMsg.BaseObject);
					}
					device = DeviceFactory.FindBySerialNumber(ldapMsg.Serial, DeviceType.Ebx);
					deviceIpOrSerial = ldapMsg.Serial;
					if (device == null)
					{
						device = DeviceFactory.Create(ldapMsg.Serial, DeviceType.Ebx);
						device.CreateEbx();
						device.License = true;
						if (device.License)
						{
							device.AddQueues(QueueFactory.GetAllVirtualQueues());
						}
						
					}
				}
				else
				{
					device = DeviceFactory.FindByIpOrResolvedIp(deviceIpOrSerial);
					if (device == null)
					{
						DeviceFactory.ResolveIpToHostnameInBackground(deviceIpOrSerial);
					}
				}

				if (device == null)
				{
					EventLogger.Error("event.ldap.unknown_device", deviceIpOrSerial);
					// An unknown device gets an empty search result rather than an error code.
					return res;
				}
				// An SSL search stamps the device's time. Together with the check below, this is
				// how an SSL search is told apart from one made for a job.
				if (ssl)
				{
					if (CloudManager.StartupInfo.IsSmallBusinessHost)
					{
						lastSSLSmallBusiness[SmallBusiness.StaticUid][device.UniqueIdentifier] = DateTime.Now;
					}
					else
					{
						lastSSL[device.UniqueIdentifier] = DateTime.Now;
					}
				}
				// userOrJobLogin is true when the last SSL stamp is younger than
				// LdapDetectUserOrJobTime milliseconds. The stamp is then reset to MinValue, so
				// each stamp is used only once. Because an SSL search is stamped just above, it is
				// normally flagged itself, and a later non-SSL search finds MinValue and counts as
				// a job login. A threshold of zero or less disables detection.
				var userOrJobLogin = false;
				if (CloudManager.StartupInfo.IsSmallBusinessHost)
				{
					if (lastSSLSmallBusiness[SmallBusiness.StaticUid].ContainsKey(device.UniqueIdentifier))
					{
						var timespan = DateTime.Now - lastSSLSmallBusiness[SmallBusiness.StaticUid][device.UniqueIdentifier];
						if (Config.LdapDetectUserOrJobTime > 0 &&
						    timespan <
						    TimeSpan.FromMilliseconds(Config.LdapDetectUserOrJobTime))
						{
							userOrJobLogin = true;
							Logger.General().Info(deviceIpOrSerial, $"Detected User Login ({timespan.TotalMilliseconds}ms)");
							lastSSLSmallBusiness[SmallBusiness.StaticUid][device.UniqueIdentifier] = DateTime.MinValue;
						}
					}
				}
				else
				{
					if (lastSSL.ContainsKey(device.UniqueIdentifier))
					{
						var timespan = DateTime.Now - lastSSL[device.UniqueIdentifier];
						if (Config.LdapDetectUserOrJobTime > 0 &&
						    timespan <
						    TimeSpan.FromMilliseconds(Config.LdapDetectUserOrJobTime))
						{
							userOrJobLogin = true;
							Logger.General().Info(deviceIpOrSerial, $"Detected User Login ({timespan.TotalMilliseconds}ms)");
							lastSSL[device.UniqueIdentifier] = DateTime.MinValue;
						}
					}
				}

				// An empty base object falls back to the DN recorded at bind. That value becomes
				// the name of the returned entry.
				string baseObj = (string.IsNullOrEmpty(ldapMsg.BaseObject)) ? baseDN : ldapMsg.BaseObject;

				// The filter text and attribute list are only used for the log line, so errors
				// while formatting them are ignored.
				var filterText = "no filter";
				if (ldapMsg.Filter != null)
				{
					try
					{
						filterText = ldapMsg.Filter.ToString();
					} 
					catch (Exception) { }
				}
				
				var attributesText = "no attributes";
				if (ldapMsg.Attributes != null)
				{
					try
					{
						attributesText = string.Join(",", ldapMsg.Attributes.ToArray());
					}
					catch (Exception) { }
				}

				Logger.General().Info(device.UniqueIdentifier, $"SEARCH: {filterText} {{{attributesText}}}");

				IUser user = null;

				// The filter text, in lower case, picks the login kind: card, PIN, permission
				// check, or plain name lookup. The checks run in this order, so a filter
				// containing both a card and a PIN term is treated as a card login.
				if (ldapMsg.Filter.ToString().ToLower().Contains("ebmusercard="))
				{
					StatFactory.AddActiveSerialNumberToCurrentMonth(device);
					// The raw card number is normalised through the device's card profile. A
					// profile ID that is missing, or that matches no profile, uses the default
					// preparation instead.
					String cardNumber = GetCardNumber(ldapMsg.Filter);
					if (device.CardProfileID != null)
					{
						var cardProfile = CardProfileFactory.FindByOID(device.CardProfileID);
						if (cardProfile != null)
							cardNumber = cardProfile.PrepareCardID(device.UniqueIdentifier, cardNumber);
						else
							cardNumber = CardProfileFactory.PrepareDefaultCardID(device.UniqueIdentifier, cardNumber);
					}
					else
					{
						cardNumber = CardProfileFactory.PrepareDefaultCardID(device.UniqueIdentifier, cardNumber);
						
					}
					IUser normalLoginUser = null;
					var existingCardNotFound = false;
					var sw = new Stopwatch();
					try
					{
						sw.Start();

						// CardAssignAfterLogin
						ConcurrentDictionary<string, CardAssignAfterLogin> cardAssignAfterLoginDict;
						if (CloudManager.StartupInfo.IsSmallBusinessHost)
						{
							cardAssignAfterLoginDict = CardAssignAfterLogin
								.CardAssignAfterLoginDictSmallBusiness[SmallBusiness.StaticUid];
						}
						else
						{
							cardAssignAfterLoginDict = CardAssignAfterLogin.CardAssignAfterLoginDict;
						}
						// A pending card assignment for this device, keyed by deviceIpOrSerial, is
						// honoured only within 15 seconds of its creation. The card is taken from
						// any previous owner, added to the pending user and synchronised. The
						// entry is removed either way, so it is used at most once.
						if (cardAssignAfterLoginDict.ContainsKey(deviceIpOrSerial))
						{
							var cardAssignAfterLogin = cardAssignAfterLoginDict[deviceIpOrSerial];
							if (cardAssignAfterLogin.Dt.AddSeconds(15) >= DateTime.Now)
							{
								IUser cardWasUsedBy = UserFactory.FindByCardNumber(cardNumber);
								if (cardWasUsedBy != null)
								{
									cardWasUsedBy.RemoveCardNumber(cardNumber);
									Logger.General().Info(deviceIpOrSerial,
										$"CardAssignAfterLogin removed card '{cardNumber}' from old user {cardWasUsedBy.Name}");
								}

								var cardAssignAfterLoginUser =
									UserFactory.FindByOID(cardAssignAfterLogin.User.Oid);
								Logger.General().Info(deviceIpOrSerial,
									$"CardAssignAfterLogin for user {cardAssignAfterLoginUser.Name} with card '{cardNumber}'");
								// When this option is set, the new card replaces all of the user's
								// existing cards. Otherwise it is added alongside them.
								if (Config.CardAssignOverwritesOldCardIds)
								{
									cardAssignAfterLoginUser.RemoveAllCard();
								}

								cardAssignAfterLoginUser.AddCardNumber(cardNumber);
								EventLogger.Info("event.card_assigned.ebx", cardAssignAfterLoginUser.Name,
									device.UniqueIdentifier, cardNumber);
								new Core.Auth.Authentication().UpdateCardIdThread(device.UniqueIdentifier, cardAssignAfterLoginUser,
									cardNumber, false);
							}
							else
							{
								Logger.General().Info(deviceIpOrSerial,
									$"CardAssignAfterLogin for user {cardAssignAfterLogin.User.Name} with card '{cardNumber}' not possible. 15 sec timeout reached.");
							}

							cardAssignAfterLoginDict.TryRemove(deviceIpOrSerial, out _);
						}

						// Authentication runs after any assignment above, so a card that was just
						// assigned already logs in its new owner.
						normalLoginUser = new Core.Auth.Authentication().AuthenticateByCard(cardNumber);

					}
					catch(AuthException e)
					{
						// Only CardNotFound sets existingCardNotFound, which allows the
						// unknown-card session below. Other failures only log and leave user null.
						if (e == AuthException.CardNotFound)
						{
							Logger.General().Error(deviceIpOrSerial, $"User for card '{cardNumber}' is not found in the domains");
							existingCardNotFound = true;
						}
						else
						{
							Logger.General().Error(deviceIpOrSerial, $"Failed to authenticate user for card '{cardNumber}' > {e.Message}");
							EventLogger.Warning("event.user.login.ldap.error", cardNumber, deviceIpOrSerial, e.Message);
						}
					}
					catch (Exception e)
					{
						Logger.General().Error(deviceIpOrSerial, $"Failed to authenticate user for card '{cardNumber}' > {e}");
						EventLogger.Warning("event.user.login.ldap.error", cardNumber, deviceIpOrSerial, e.Message);
					}

					if (normalLoginUser != null)
					{
						user = normalLoginUser;
						EventLogger.Info("event.user.login.ldap.card", user.Name, deviceIpOrSerial);
						sw.Stop();
						if (sw.ElapsedMilliseconds <= 4500) Logger.General().Info(deviceIpOrSerial, $"Login check for user '{user.Name}' was done in {sw.ElapsedMilliseconds}ms");
						if (sw.ElapsedMilliseconds > 4500)
						{
							Logger.General().Error(deviceIpOrSerial, $"Login check for user '{user.Name}' was done in {sw.ElapsedMilliseconds}ms");
							EventLogger.Warning("event.user.login.domain.timeout", user.Name, Convert.ToDouble(Math.Round((decimal)sw.ElapsedMilliseconds / 1000, 1), CultureInfo.CurrentCulture).ToString(), deviceIpOrSerial);
						}

						// A successful card login ends an expired lockout window by clearing the
						// counter and removing locked sessions. A card login inside an active
						// window leaves the lockout in place.
						if (device.LastLoginAttemptAt != DateTime.MinValue)
						{
							if (DateTime.Now >= device.LastLoginAttemptAt.AddMinutes(Config.WrongAuthMaxTime))
							{
								device.LastLoginAttemptAt = DateTime.Now;
								device.FailedAttemptsCount = 0;
								EbxSessionFactory.RemoveDeviceLockedSessions(device);
							}
						}

						EbxSessionFactory.GetOrCreateSession(device, user).Login(user.ProjectSettings.LastProject, user.ProjectSettings.LastSubproject);
						new LoginInitProcess().ProcessAtLogin(device, user, user.Name);

					}
					else if (device != null && device.CardAssign && existingCardNotFound)
					{
						
						// When the device allows card assignment, an unknown card opens a session
						// for a placeholder user that carries the card number. CheckUser later
						// sees that placeholder and sets the CardAssign status with no rights.
						var unknownUser = UserFactory.GetUnknownCard();
						var session = EbxSessionFactory.GetOrCreateSession(device, unknownUser);
						session.Card = cardNumber;
						if(session.Card != string.Empty)
							user = unknownUser;
						
					}

				}
				else if (ldapMsg.Filter.ToString().ToLower().Contains("ebmuserpin="))
				{
					StatFactory.AddActiveSerialNumberToCurrentMonth(device);
					var sw = new Stopwatch();
					sw.Start();
					// GetForPin applies the PIN lockout itself and returns the no-user placeholder
					// while the device is locked. Such a user is reported without a login event or
					// device session.
					IUser pinUser = GetForPin(ldapMsg.Filter);

					if (pinUser != null)
					{
						user = pinUser;
						if (user.Name != UserFactory.GetNoUser().Name)
						{
							EventLogger.Info("event.user.login.ldap.pin", user.Name, deviceIpOrSerial);
						}

						sw.Stop();
						if (sw.ElapsedMilliseconds <= 4500) Logger.General().Info(deviceIpOrSerial, $"Login check for user '{user.Name}' was done in {sw.ElapsedMilliseconds}ms");
						if (sw.ElapsedMilliseconds > 4500)
						{
							Logger.General().Error(deviceIpOrSerial, $"Login check for user '{user.Name}' was done in {sw.ElapsedMilliseconds}ms");
							EventLogger.Warning("event.user.login.domain.timeout", user.Name, Convert.ToDouble(Math.Round((decimal)sw.ElapsedMilliseconds / 1000, 1), CultureInfo.CurrentCulture).ToString(), deviceIpOrSerial);
						}

						if (user.Name != UserFactory.GetNoUser().Name)
						{
							EbxSessionFactory.GetOrCreateSession(device, user).Login(user.ProjectSettings.LastProject, user.ProjectSettings.LastSubproject);
							new LoginInitProcess().ProcessAtLogin(device, user, user.Name);

						}
						device.LastLogin = DateTime.Now;
					}

				}
				else if (ldapMsg.Filter.ToString().ToLower().Contains("permission="))
				{

					// A permission query is answered with an entry only when the named user
					// exists, the permission name parses, CheckUser passes and the permission and
					// quota check passes. Every other outcome returns an empty result, which
					// denies the permission.
					IUser namedUser = GetForUserName(ldapMsg.Filter);

					if (namedUser != null)
					{
						user = namedUser;
						EbxPermission perm;
						try
						{
							// The name comes from permission=NAME or perm_NAME=ok in the filter. A
							// name that does not parse as an EbxPermission returns an empty
							// result.
							perm = GetPermissionName(ldapMsg.Filter).Parse<EbxPermission>();
						}
						catch
						{
							Logger.General().Error(device.UniqueIdentifier, $" unknown permission");
							return res;
						}

						
						IEbxSession ebxSession = EbxSessionFactory.GetOrCreateSession(device, user);

						//CheckUser updates Session-Status. CheckUser return false, if user should not get any rights.
						if (!CheckUser(device, user, ebxSession, userOrJobLogin))
						{
							return res;
						}
						if (!HasPermissionAndQuota(user, device, perm, ebxSession))
						{
							return res;
						}
					}
				}
				else
				{
				   // Any other filter is treated as a plain lookup by cn, uid or, in cloud mode,
				   // displayname.
				   user = GetForUserName(ldapMsg.Filter);
				}
				// While the device is locked, a user login search with no user found still gets an
				// entry for the no-user placeholder, so the device receives a reply that carries
				// no rights.
				if (user == null && (EbxSessionFactory.GetDeviceLockedSession(device) != null) && userOrJobLogin)
				{
					user = UserFactory.GetNoUser();
				}
				if (user != null)
				{

					// return a search response with the following message
					List<string> tracer = new List<string>();
					LdapSearchResultEntry resultEntry = new LdapSearchResultEntry (messageID);
					resultEntry.ObjectName = baseObj;

					// In the locked state the locked session is used and keysAvailable stays
					// false. Every right is then reported as denied except AllowLogin.
					var isLockedState = (EbxSessionFactory.GetDeviceLockedSession(device) != null) && userOrJobLogin;
					IEbxSession ebxSession;
					if (isLockedState)
					{
						ebxSession = EbxSessionFactory.GetDeviceLockedSession(device);
						keysAvailable = false;
						Logger.General().Info(deviceIpOrSerial, $"No rights because device is locked");
					}
					else
					{
						// CheckUser updates Session-Status
						ebxSession = EbxSessionFactory.GetOrCreateSession(device, user);
						// CheckUser both updates the session status and decides whether any rights
						// are granted. Its result gates every perm_ and user_rights attribute
						// below.
						keysAvailable = CheckUser(device, user, ebxSession, userOrJobLogin);
					}
			
					tracer.Add( "  - uid=" + user.Name );
					// One attribute is returned for each requested attribute the code knows.
					// Unknown plain names reach the default case and are skipped.
					foreach(string attr in ldapMsg.Attributes) {

						string val = string.Empty;

						// A perm_ attribute is answered with "ok" when the right is granted and
						// with an empty value otherwise. A name that does not parse is also left
						// empty.
						if (attr.ToLower().StartsWith("perm_"))
						{
							try
							{
								var perm = attr.Substring("perm_".Length).Parse<EbxPermission>();
								if (perm == EbxPermission.AllowLogin)
								{
									// always set this to ok because the server always knows if the user has the AllowLogin permission
									// the user cannot get logged in under other circumstances
									val = "ok";
								}
								else if (keysAvailable &&
								         HasPermissionAndQuota(user, device, perm, ebxSession)) 
								{
									val = "ok";
								}
							}
							catch {}
						}
						else if (attr.ToLower().StartsWith("user_rights"))
						{
							if (keysAvailable)
							{
								var copyOK = HasPermissionAndQuota(user, device, EbxPermission.CopyJob, ebxSession);
								var printOK = HasPermissionAndQuota(user, device, EbxPermission.PrintJob, ebxSession);
								var scanOK = HasPermissionAndQuota(user, device, EbxPermission.RemoteScan, ebxSession);
								var externalAccessOK = HasPermissionAndQuota(user, device, EbxPermission.ExternalAccess, ebxSession);
								var privateJobsAccessOK = HasPermissionAndQuota(user, device, EbxPermission.PrivateJobsAccess, ebxSession);
								// Five flags in a fixed order: copy, print, remote scan, external
								// access, private jobs. For example, a user with copy, print and
								// external access gets 11010. Each check also stores its status in
								// the session.
								val = (copyOK ? "1" : "0") + (printOK ? "1" : "0") + (scanOK ? "1" : "0") +
								      (externalAccessOK ? "1" : "0") + (privateJobsAccessOK ? "1" : "0");
							}
							else
							{
								val = "00000";
							}

						}
						else
						{
							switch (attr.ToLower())
							{	
								case "displayname": 
								case "uid":
									val = user.Name;
									break;
								case "userprincipalname":
									val = user.UserPrincipalName ?? string.Empty;
									break;
								case "homedirectory":
									var homedir = user.HomeDirectory ?? string.Empty;
									if (homedir == string.Empty && EbxSessionFactory.GetDeviceLockedSession(device) != null)
									{
										homedir = "\\\\empty_homedir";
									}
						
									if (!string.IsNullOrEmpty(Config.CustomHomeDir))
									{
										homedir = Config.CustomHomeDir.Replace("::username", user.Name);
									}

									val = homedir;
									break;
								case "mail":
									// The device's sender address takes priority. Otherwise the
									// user's first address is used, or an empty value if the user
									// has none.
									if (!string.IsNullOrEmpty(device.SenderEmail))
									{
										val = device.SenderEmail;
									}
									else
									{
										var email = string.Empty;
										if (user.EmailAddresses != null && user.EmailAddresses.Count > 0)
										{
											email = user.EmailAddresses[0];
										}

										val = email ?? string.Empty;
									}

									break;
								case "useraccountcontrol":
									val = "512"; // AD disabled user is 514, see https://support.microsoft.com/en-us/help/305144/how-to-use-useraccountcontrol-to-manipulate-user-account-properties
									break;
								case "ebmuserpin":
									val = user.Pin ?? string.Empty;
									break;
								// continue skips the trace line and the AddAttribute call, so
								// unrequested or unknown names never appear in the entry.
								default:
									continue;
							}
						}
						// The comparison with uid is case sensitive, and the PIN value is masked
						// in the trace.
						if( attr != "uid" ) 
							tracer.Add(  $"     {attr} >>> '{(attr.ToLower() == "ebmuserpin" ? "****" : val)}'" );

						resultEntry.AddAttribute(new LdapPartialAttribute(attr) { val });

					}

					Logger.General().Info(device.UniqueIdentifier, tracer);

					// add to response
					res.Add( resultEntry );
				}
			} catch (Exception e) {
				// Any exception during the search, including a missing filter, is written only to
				// the console. The response built so far is returned.
				Console.WriteLine(e);
			}

			return res;
		}


		/// <summary>
		/// Within an AND filter only the first equality term is tried, and its result is returned
		/// even when it is null. A null return means no PIN term, or a failed or broken
		/// authentication.
		/// </summary>
		private IUser GetForPin(LdapFilter filter)
		{
			if (filter is LdapAndFilter)
			{
				foreach (LdapFilter f in ((LdapAndFilter)filter).Filters)
				{
					if (f is LdapEqualityMatchFilter)
					{
						return GetForPin(f);
					}
				}
			}
			else if (filter is LdapEqualityMatchFilter)
			{
				LdapEqualityMatchFilter eqf = (LdapEqualityMatchFilter)filter;

				if ((eqf.AttributeDesc.ToLower() == "ebmuserpin"))
				{

					String pin = eqf.AttributeValue;
					const string maskedPin = "****";

					// The device is found again from deviceIpOrSerial, by serial number in cloud
					// mode and by IP otherwise. A missing device skips all lockout bookkeeping,
					// but the PIN is still checked.
					IDevice device = DeviceFactory.FindByIpOrResolvedIp(deviceIpOrSerial);
					if (Config.CloudMode)
					{
						device = DeviceFactory.FindBySerialNumber(deviceIpOrSerial, DeviceType.Ebx);
					}
					// The same lockout rule as for binds, except that a locked device gets the
					// no-user placeholder plus a locked session instead of a bind result.
					if (device != null &&
						Config.WrongAuthMaxTries > 0 && device.FailedAttemptsCount >= Config.WrongAuthMaxTries)
					{
						if (device.LastLoginAttemptAt != DateTime.MinValue)
						{
							if (DateTime.Now < device.LastLoginAttemptAt.AddMinutes(Config.WrongAuthMaxTime))
							{
								Logger.General().Info(deviceIpOrSerial, $"Device will stay locked due wrong pin attemps,");
								IUser user = UserFactory.GetNoUser();
								EbxSessionFactory.CreateDeviceLockedSession(device);
								device.LastLogin = DateTime.Now;
								return user;
							}
						}

						device.FailedAttemptsCount = 0;
					}
					try
					{
						// A successful PIN login resets the failure counter and ends any device
						// lock.
						IUser user = new Core.Auth.Authentication().AuthenticateByPin(pin);
						if (user != null)
						{
							if (device != null)
							{
								device.LastLoginAttemptAt = DateTime.Now;
								device.FailedAttemptsCount = 0;
								EbxSessionFactory.RemoveDeviceLockedSessions(device);
							}

							return user;
						}
					}
					catch (AuthException e)
					{

						// Unlike binds, every PIN failure is counted, with no one-second grouping.
						// Reaching the limit inside the window returns the no-user placeholder and
						// locks the device. Below the limit, locked sessions are removed.
						if (device != null)
						{
							device.LastLoginAttemptAt = DateTime.Now;
							device.FailedAttemptsCount++;
							Logger.General().Info(deviceIpOrSerial, $"Wrong PIN. FailedAttemptsCount={device.FailedAttemptsCount}");
							if (Config.WrongAuthMaxTries > 0 && device.FailedAttemptsCount >= Config.WrongAuthMaxTries && device.LastLoginAttemptAt != DateTime.MinValue)
							{

								if (DateTime.Now < device.LastLoginAttemptAt.AddMinutes(Config.WrongAuthMaxTime))
								{
									Logger.General().Info(deviceIpOrSerial, $"Wrong PIN. Device will be locked.");
									EventLogger.Warning("event.auth.pin.device_locked", deviceIpOrSerial, maskedPin, Config.WrongAuthMaxTime + ""); 
									IUser user = UserFactory.GetNoUser();
									EbxSessionFactory.CreateDeviceLockedSession(device);
									device.LastLogin = DateTime.Now;
									return user;
								}

							}

							EbxSessionFactory.RemoveDeviceLockedSessions(device);
						}

						
						if (e == AuthException.PinNotFound)
						{
							// The PIN is logged and reported only in its masked form.
							Logger.General().Error(deviceIpOrSerial, $"User for pin '{maskedPin}' is not found in the domains");
						}
						else
						{
							Logger.General().Error(deviceIpOrSerial, $"Failed to authenticate user for pin '{maskedPin}' > {e.Message}");
						}

						EventLogger.Warning("event.user.login.ldap.error", maskedPin, deviceIpOrSerial, e.Message);
					}
					catch (Exception e)
					{
						Logger.General().Error(deviceIpOrSerial, $"Failed to authenticate user for pin '{maskedPin}' > {e.Message}");
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the ebmusercard value from the filter. Within an AND filter only the first
		/// equality term is examined, and an empty string means no card term was found.
		/// </summary>
		private string GetCardNumber(LdapFilter filter)
		{
			if (filter is LdapAndFilter)
			{
				foreach (LdapFilter f in ((LdapAndFilter)filter).Filters)
				{
					if (f is LdapEqualityMatchFilter)
					{
						return GetCardNumber(f);
					}
				}
			}
			else if (filter is LdapEqualityMatchFilter)
			{
				LdapEqualityMatchFilter eqf = (LdapEqualityMatchFilter)filter;

				if ((eqf.AttributeDesc.ToLower() == "ebmusercard"))
				{
					return eqf.AttributeValue;
				}
			}

			return string.Empty;
		}
		
		


		/// <summary>Finds the user named by a cn, uid or (in cloud mode) displayname equality filter</summary>
		/// <param name="filter">The search filter</param>
		/// <returns>The found user or null</returns>
		private IUser GetForUserName(LdapFilter filter)
		{
			// Unlike the PIN and card helpers, every equality term of an AND filter is tried until
			// one names an existing user.
			if (filter is LdapAndFilter)
			{

				// return settings for user
				LdapAndFilter andFilter = (LdapAndFilter)filter;

				foreach (LdapFilter f in andFilter.Filters)
				{
					if (f is LdapEqualityMatchFilter)
					{
						IUser foundUser = GetForUserName(f);
						if (foundUser != null) return foundUser;
					}
				}
			}
			else if (filter is LdapEqualityMatchFilter)
			{
				LdapEqualityMatchFilter eqf = (LdapEqualityMatchFilter)filter;

				// The attribute names are compared in lower case. The value is matched against a
				// user's name, an alias or a UPN.
				if (eqf.AttributeDesc.ToLower() == "cn" || eqf.AttributeDesc.ToLower() == "uid" || (Config.CloudMode && eqf.AttributeDesc.ToLower() == ("displayname")))
				{
					//Search for user
					var user = UserFactory.FindByNameOrAliasOrUpn(eqf.AttributeValue, true);
					
					if (user != null)
						return user;

				}
			}
			
			return null;
		}

		/// <summary>
		/// Extracts the permission name from permission=NAME, or from perm_NAME=ok where the value
		/// is compared in lower case. An empty string means no permission term was found.
		/// </summary>
		private string GetPermissionName(LdapFilter filter)
		{
			if (filter is LdapAndFilter)
			{

				LdapAndFilter andFilter = (LdapAndFilter)filter;

				foreach (LdapFilter f in andFilter.Filters)
				{
					if (f is LdapEqualityMatchFilter)
					{
						string permission = GetPermissionName(f);
						if (!string.IsNullOrEmpty(permission))
						{
							return permission;
						}
					}
				}


			}
			else if (filter is LdapEqualityMatchFilter)
			{

				LdapEqualityMatchFilter eqf = (LdapEqualityMatchFilter)filter;

				if (eqf.AttributeDesc.ToLower() == "permission")
				{

					return eqf.AttributeValue;
				}
				else if (eqf.AttributeDesc.ToLower().StartsWith("perm_") && eqf.AttributeValue.ToLower() == "ok")
				{
					return eqf.AttributeDesc.Substring("perm_".Length);
				}
			}

			return string.Empty;

		}


		/// <summary>
		/// Sets the session status and returns whether rights may be granted. The checks run in
		/// this order: license, unknown-card placeholder, balance accounts (active jobs, then
		/// balance), then required project. Only the NoBalance case sets a blocking status yet
		/// returns true.
		/// </summary>
		private bool CheckUser(IDevice device, IUser user, IEbxSession ebxSession, bool isUserLogin)
		{
			EbxSessionStatus oldStatus = ebxSession.Status;

			if (device.IsLicensedOrTrial())
			{

				if (device != null && user.Name == UserFactory.GetUnknownCard().Name)
				{
					ebxSession.Status = EbxSessionStatus.CardAssign;
					if (ebxSession.Status != oldStatus)
						Logger.General().Info(device.UniqueIdentifier, "set EbxSessionStatus to " + ((EbxSessionStatus)ebxSession.Status).ToString() + " for " + user.Name);
					return false;

				}

				// For balance accounts, a user login is blocked by active jobs anywhere, while a
				// job login is blocked only by active jobs on other devices.
				if (user.AccountingType == UserAccType.Balance)
				{
					if (isUserLogin)
					{
						Logger.General().Info(device.UniqueIdentifier, "Detected User login. Checking for Active Jobs.");
						if (Core.DB.DataBase.EbxWorkflowFactory.HasUserActiveJobs(user))
						{
							ebxSession.Status = EbxSessionStatus.ActiveJobs;
							if (ebxSession.Status != oldStatus)
								Logger.General().Info(device.UniqueIdentifier, "set EbxSessionStatus to " + ((EbxSessionStatus)ebxSession.Status).ToString() + " for " + user.Name);
							Logger.General().Info(device.UniqueIdentifier, $" user '{user.Name}' has active workflows");
							return false;
						}
					}
					else
					{
						Logger.General().Info(device.UniqueIdentifier, "Detected Printjob login. Checking for Active Jobs on other devices.");
						if (Core.DB.DataBase.EbxWorkflowFactory.HasUserActiveJobsOnOtherDevices(device, user))
						{
							ebxSession.Status = EbxSessionStatus.ActiveJobs;
							if (ebxSession.Status != oldStatus)
								Logger.General().Info(device.UniqueIdentifier, "set EbxSessionStatus to " + ((EbxSessionStatus)ebxSession.Status).ToString() + " for " + user.Name);
							Logger.General().Info(device.UniqueIdentifier, $" user '{user.Name}' has active workflows");
							return false;
						}
					}

					BalanceChecker balanceChecker = new BalanceChecker();
					if (!balanceChecker.HasUserEnoughBalanceToLogin(user, device))
					{
						ebxSession.Status = EbxSessionStatus.NoBalance;
						if (ebxSession.Status != oldStatus)
							Logger.General().Info(device.UniqueIdentifier, "set EbxSessionStatus to " + ((EbxSessionStatus)ebxSession.Status).ToString() + " for " + user.Name);
						Logger.General().Info(device.UniqueIdentifier, $" user '{user.Name}' has not enough balance");

						// Returning true here lets the permission checks run and record their
						// rights, while the session status stays NoBalance.
						return true;
					}
				}

				// A user who must pick a project but has no last project gets the NeedProject
				// status and no rights.
				if (device != null && user.ProjectSettings.Use && user.ProjectSettings.Required && user.ProjectSettings.LastProject == string.Empty)
				{
					ebxSession.Status = EbxSessionStatus.NeedProject;
					if (ebxSession.Status != oldStatus)
						Logger.General().Info(device.UniqueIdentifier, "set EbxSessionStatus to " + ((EbxSessionStatus)ebxSession.Status).ToString() + " for " + user.Name);
					Logger.General().Info(device.UniqueIdentifier, $" user '{user.Name}' needs project");
					return false;
				}


			}
			else
			{
				ebxSession.Status = EbxSessionStatus.NoLicense;
				Logger.General().Error(device.UniqueIdentifier, $" device is not licensed");
				if (ebxSession.Status != oldStatus)
					Logger.General().Info(device.UniqueIdentifier, "set EbxSessionStatus to " + ((EbxSessionStatus)ebxSession.Status).ToString() + " for " + user.Name);
				EventLogger.Error("event.ldap.no_license", device.UniqueIdentifier);
				return false;
			}

			// Only a user login can set the status back to OK. A job login leaves the earlier
			// status unchanged when all checks pass.
			if (isUserLogin)
			{
				ebxSession.Status = EbxSessionStatus.OK;
				if (ebxSession.Status != oldStatus)
					Logger.General().Info(device.UniqueIdentifier, "set EbxSessionStatus to " + ((EbxSessionStatus)ebxSession.Status).ToString() + " for " + user.Name);
			}

			return true;

		}


		/// <summary>
		/// Checks license, permission and quota for one permission, then records the outcome in the
		/// session with SetRight and returns true only for OK. The security groups are fetched once
		/// per user name and cached on this connection.
		/// </summary>
		private bool HasPermissionAndQuota(IUser user, IDevice device, EbxPermission permission, IEbxSession ebxSession)
		{
			var sw = new Stopwatch();
			if (userSecurityGroups == null || groupsUserName != user.Name)
			{
				groupsUserName = user.Name;
				azureAdGroups = null;
				sw.Start();
				ActiveDirectoryGroups ad = new ActiveDirectoryGroups();
				userSecurityGroups = ad.GetSecurityGroupsForUser(user, true);
				sw.Stop();
				if (sw.ElapsedMilliseconds > 4500)
				{
					EventLogger.Warning("event.user.login.ad_groups.timeout", user.Name, Convert.ToDouble(Math.Round((decimal)sw.ElapsedMilliseconds / 1000, 1), CultureInfo.CurrentCulture).ToString(), device.UniqueIdentifier);
				}
			}
			
			EbxRightStatus ebxStatus = EbxRightStatus.OK;

			// The permission check is timed on its own. Between 1 and 4 seconds, exclusive at both
			// ends, raises a warning, and 4 seconds or more raises a timeout event; exactly 1000
			// ms raises neither.
			sw.Restart();
			var hasLicenseAndPermission = Core.DB.DataBase.PermissionFactory.CheckUserEbxPermission(user, userSecurityGroups, device, permission, ref azureAdGroups);
			var time = sw.ElapsedMilliseconds;
			if (time > 1000 && time < 4000)
			{
				// send warning if between 1 and 4 sec
				EventLogger.Warning("event.user.login.entra_id_groups.warning", user.Name,
					Convert.ToDouble(Math.Round((decimal)time / 1000, 1),
						CultureInfo.CurrentCulture).ToString(), device.UniqueIdentifier);
			}
			else if (time >= 4000)
			{
				// send timeout warning if 4 sec or more
				EventLogger.Warning("event.user.login.entra_id_groups.timeout", user.Name,
					Convert.ToDouble(Math.Round((decimal)time / 1000, 1),
						CultureInfo.CurrentCulture).ToString(), device.UniqueIdentifier);
			}
				
			
			// A missing license returns false without calling SetRight, so the session keeps
			// whatever right it held before.
			if (hasLicenseAndPermission == PermissionCheckerResult.NoLicense)
			{
				Logger.General().Error(device.UniqueIdentifier, " this device is not licensed");
				return false;
			}
			else if (hasLicenseAndPermission == PermissionCheckerResult.NoUserPerm)
			{
				Logger.General().Info(device.UniqueIdentifier, $" user '{user.Name}' has no '{permission.ToString()}' permisson on this device");
				ebxStatus = EbxRightStatus.NoPermUser;
			}
			else if (hasLicenseAndPermission == PermissionCheckerResult.NoDepartmentPerm)
			{
				Logger.General().Info(device.UniqueIdentifier, $" department '{user.DepartmentName}' has no '{permission.ToString()}' permisson on this device");
				ebxStatus = EbxRightStatus.NoPermDepartment;
			}
			else if (hasLicenseAndPermission == PermissionCheckerResult.NoGroupPerm)
			{
				Logger.General().Info(device.UniqueIdentifier, $" security group of user '{user.Name}' has no '{permission.ToString()}' permisson on this device");
				ebxStatus = EbxRightStatus.NoPermGroup;
			}
			else if (hasLicenseAndPermission == PermissionCheckerResult.NoGroupEntraIdPerm)
			{
				Logger.General().Info(device.UniqueIdentifier, $" Entra ID group of user '{user.Name}' has no '{permission.ToString()}' permisson on this device");
				ebxStatus = EbxRightStatus.NoPermGroupEntraId;
			}
			else if (hasLicenseAndPermission == PermissionCheckerResult.NoDevicePerm)
			{
				Logger.General().Info(device.UniqueIdentifier, $" no '{permission.ToString()}' permisson for this device");
				ebxStatus = EbxRightStatus.NoPermDevice;
			}
			else
			{
				// The total quota is checked first, and a failure there decides the result for
				// every permission. Only when the total is OK is the quota for the permission's
				// own type checked.
				var quotaChecker = new QuotaChecker();
				var totalQuotaResult = quotaChecker.HasUserEnoughQuota(user, device, QuotaTypes.Total);

				if (totalQuotaResult == QuotaChecker.QuotaCheckerResult.OK)
				{
					switch (permission)
					{	 
						case EbxPermission.CopyJob:
							ebxStatus = MatchQuotaCheckerResult(quotaChecker.HasUserEnoughQuota(user, device, QuotaTypes.Copy));
							break;
						case EbxPermission.RemoteScan:
							ebxStatus = MatchQuotaCheckerResult(quotaChecker.HasUserEnoughQuota(user, device, QuotaTypes.Scan));
							break;
						case EbxPermission.PrintJob:
						case EbxPermission.USBDirectPrint:
							ebxStatus = MatchQuotaCheckerResult(quotaChecker.HasUserEnoughQuota(user, device, QuotaTypes.Print));
							break;
						case EbxPermission.ExternalAccess:
						case EbxPermission.ScanToNetwork:
						case EbxPermission.ScanToUser:
						case EbxPermission.ScanToDepartment:
						case EbxPermission.ScanToMyself:
						case EbxPermission.FaxTransmission:
							ebxStatus = MatchQuotaCheckerResult(quotaChecker.HasUserEnoughQuota(user, device, QuotaTypes.External));
							break;
						case EbxPermission.PrivateJobsAccess:
						case EbxPermission.OwnerJobsChange:
							ebxStatus = MatchQuotaCheckerResult(quotaChecker.HasUserEnoughQuota(user, device, QuotaTypes.Jobs));
							break;
						case EbxPermission.AdministratorSettings:
							ebxStatus = EbxRightStatus.OK; //Right AdministratorSettings doesn't have quotas
							break;
						default:
							ebxStatus = EbxRightStatus.OK;
							break;
					}
				}
				else
				{
					ebxStatus = MatchQuotaCheckerResult(totalQuotaResult);
				}
			}

			// Every outcome except NoLicense is stored, so the session reflects the most recent
			// check for this permission.
			ebxSession.SetRight(permission, ebxStatus);

			return (ebxStatus == EbxRightStatus.OK);
		}


		/// <summary>
		///  Method is used to convert the quota checker result
		///  to the Ebx permission result instead.
		/// </summary>
		/// <param name="result">From checking for quota</param>
		/// <returns>Status for ebx permission</returns>
		private EbxRightStatus MatchQuotaCheckerResult(QuotaChecker.QuotaCheckerResult result)
		{
			// Only the three quota shortage results map to a denied status. OK and any other value
			// map to OK.
			switch (result)
			{
				case QuotaChecker.QuotaCheckerResult.NoUserQuota:
					return EbxRightStatus.NoQuotaUser;
				case QuotaChecker.QuotaCheckerResult.NoDepartmentQuota:
					return EbxRightStatus.NoQuotaDepartment;
				case QuotaChecker.QuotaCheckerResult.NoDeviceQuota:
					return EbxRightStatus.NoQuotaDevice;
				default:
					return EbxRightStatus.OK;
			}
		}
	}
}
