/*
 * Serves the Ajax requests of a management page that lists, inspects, creates, configures,
 * activates and removes SmartOne terminals. Each public method reads its request fields from
 * WebRequestArguments, looks up records through the DataBase factories and returns a JObject for
 * the page. Most methods catch exceptions, log them and answer with WebTools.CreateErrorJson. Live
 * connection and thread state comes from SmartOneService.GetSmartOneStatus, keyed by the terminal
 * IP. Login, logout, ending a session and starting the polling thread go through
 * SmartOneService.GetInstance(). The only per-instance state in use is execUser, which is built
 * once and tags log entries with the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using quaravan.Core;
using quaravan.Core.DB;
using quaravan.Core.DB.Terminal;
using quaravan.Core.DB.TerminalSession;
using quaravan.Core.Hp;
using quaravan.WebServer.Log;
using quaravan.Core.Misc;
using quaravan.Terminal.Communication;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Html.Templates;
using quaravan.WebServer.Web;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using Newtonsoft.Json.Linq;
using App = quaravan.Core.App;
using quaravan.Core.App;

namespace quaravan.WebServer.Management.Ajax
{
	/// <summary>
	/// Implements the Ajax requests for the 'SmartOne.htm' page.
	/// </summary>
	internal class AjaxSmartOnePage
	{
		/// <summary>
		/// Set by the constructor to "user - remote address" of the management session and prefixed
		/// to log entries, so each change can be traced to who made it and from where.
		/// </summary>
		private string execUser = string.Empty;
		private Lang language = Config.Language;
		private bool useCurrencyFormat = Config.CurrencyFormatUsage;

		public AjaxSmartOnePage(ManagementSession session)
		{
			this.execUser = session.ExecUser + " - " + session.RemoteAddress;
		}

		/// <summary>
		/// Builds a readable status from two separate status lookups for the terminal IP: the
		/// connection phrase, then a space, then the polling-thread phrase. For example, connected
		/// with a running thread yields the two translated texts joined by a space.
		/// </summary>
		private string GetConnectedText(ISmartOne smartOne)
		{
			string text = string.Empty;
			if (SmartOneService.GetSmartOneStatus(smartOne.IpAddress).IsConnected)
			{
				text = Text.GetText("smart_one.status.connected");
			}
			else
			{
				text = Text.GetText("smart_one.status.not_connected");
			}

			if (SmartOneService.GetSmartOneStatus(smartOne.IpAddress).IsRunning)
			{
				text += " " + Text.GetText("smart_one.status.thread_running");
			}
			else
			{
				text += " " + Text.GetText("smart_one.status.thread_not_running");
			}

			return text;
		}

		/// <summary>
		/// Returns the live view of one SmartOne: the active card with its user, the connection
		/// text, the last error, and optionally the current action log. A missing oid returns an
		/// empty object, and so does an unknown oid, because nothing is added to json when the
		/// lookup fails.
		/// </summary>
		public JObject SmartOneGetCardAndCurrentAction(WebRequestArguments args)
		{
			try
			{
				JObject json = new JObject();
				if (String.IsNullOrEmpty(args.GetStringValue("oid")))
				{
					return new JObject();
				}

				OID oid = args.GetOID("oid");
				ISmartOne smartOne = DataBase.SmartOneFactory.FindByOID(oid);
				if (smartOne != null)
				{
					ITerminalSession session = DataBase.TerminalSessionFactory.FindSessionBySmartOne(smartOne);
					// The card is reported only when the session has both a card and a refreshed
					// token. Otherwise the "active_card" key is left out entirely rather than sent
					// empty.
					if (session != null && !String.IsNullOrEmpty(session.Card) && !String.IsNullOrEmpty(session.SessionTokenRefreshed))
					{
						String activeCardID = session.Card;
						// The raw card number is normalized before the user lookup. The assigned
						// card profile does this when one is set and found; otherwise the default
						// preparation is used. Both receive the terminal IP.
						ICardProfile ? profile = DataBase.CardProfileFactory.FindByOID(smartOne.CardProfileID);
						if (smartOne.CardProfileID != null && profile != null)
						{
							activeCardID = profile.PrepareCardID(smartOne.IpAddress, activeCardID);
						}
						else
						{
							activeCardID = DataBase.CardProfileFactory.PrepareDefaultCardID(smartOne.IpAddress, activeCardID);
						}

						IUser user = DataBase.UserFactory.FindByCardNumber(activeCardID);
						if (user != null)
						{
							// A matched user's name is appended in parentheses. For example, card
							// 1234 for user "abc" with full name "A B" becomes "1234 (abc - A B)",
							// and without a full name it becomes "1234 (abc)".
							activeCardID = activeCardID + " (" + user.Name;
							if (!String.IsNullOrEmpty(user.Fullname))
							{
								activeCardID = activeCardID + " - " + user.Fullname + ")";
							}
							else
							{
								activeCardID += ")";
							}
						}
						json.Add("active_card", activeCardID);
					}

					json.Add("connected", GetConnectedText(smartOne));
					if (!String.IsNullOrEmpty(smartOne.Error))
					{
						// The error time is appended after " @", so the page shows both the
						// message and when it occurred.
						json.Add("error", smartOne.Error + " @" + smartOne.ErrorTime.ToString());
					}
					else
					{
						json.Add("error", String.Empty);
					}

					// The action log is sent only when the configuration flag enables it.
					// "current_action_disabled" is always sent so the page knows whether to show
					// that area.
					if (Config.SmartOneShowLogManagement)
					{
						SmartOneService.SmartOneStatus state = SmartOneService.GetSmartOneStatus(smartOne.IpAddress);
						if (state != null)
						{
							// CurrentAction holds newline-separated lines, which are reversed and
							// joined with <br> for HTML. For example, "a\nb" becomes "b<br>a".
							String[] lines = state.CurrentAction.Split(new char[] { '\n' });
							if (lines.Length > 0)
							{
								lines = lines.Reverse().ToArray();
							}
							json.Add("current_action", String.Join("<br>", lines));
						}
					}
					json.Add("current_action_disabled", !Config.SmartOneShowLogManagement);
				}
				return json;
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Ends the card session by logging out the SmartOne's target device through HpLoginLogout.
		/// This happens only when the SmartOne exists, has a terminal session, and references a
		/// device that can still be found. Every outcome without an exception returns an empty
		/// object.
		/// </summary>
		public JObject SmartOneDoEjectCard(WebRequestArguments args)
		{
			try
			{
				JObject json = new JObject();
				if (String.IsNullOrEmpty(args.GetStringValue("oid")))
				{
					return new JObject();
				}

				OID oid = args.GetOID("oid");
				ISmartOne smartOne = DataBase.SmartOneFactory.FindByOID(oid);
				if (smartOne != null && DataBase.TerminalSessionFactory.FindSessionBySmartOne(smartOne) != null)
				{
					IDevice? target = null;
					if (!smartOne.TargetDevice.IsNull)
					{
						target = DataBase.DeviceFactory.FindByOID(smartOne.TargetDevice);
						if (target != null)
						{
							HpLoginLogout.Logout(target, HpLogoutCaller.Management, "SmartOneDoEjectCard");
							// The entry is logged under the terminal IP and names the calling
							// management user.
							Logger.General().Info(smartOne.IpAddress, "[" + this.execUser + "] EjectCard --> EndSession");
						}
					}
				}
				return json;
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Returns the edit view of one SmartOne: connection settings, card profile id, target
		/// device IP, raw active card, last error, all card profiles for the selector, and a list
		/// of warnings. An empty oid gives an empty object; an unknown oid is logged and answered
		/// with an error.
		/// </summary>
		public JObject SmartOneGetSmartOne(WebRequestArguments args)
		{
			try
			{
				if (String.IsNullOrEmpty(args.GetStringValue("oid")))
				{
					return new JObject();
				}

				OID oid = args.GetOID("oid");
				ISmartOne smartOne = DataBase.SmartOneFactory.FindByOID(oid);
				if (smartOne != null)
				{
					JObject json = new JObject();
					JArray warnings = new JArray();

					json.Add("oid", smartOne.Oid.ToString());
					json.Add("ip", smartOne.IpAddress);
					json.Add("port", smartOne.Port);
					json.Add("port_ssl", smartOne.PortSsl);
					json.Add("enableSsl", smartOne.EnableSsl);
					json.Add("description", smartOne.Description);
					json.Add("cardprofileid", smartOne.CardProfileID.ToString());
					IDevice? target = null;
					// Reading this view also writes. When the referenced device cannot be found,
					// and also when no target is set, SetTargetDevice(null) is called on the
					// SmartOne and "targetdevice" is sent empty.
					if (!smartOne.TargetDevice.IsNull)
					{
						target = DataBase.DeviceFactory.FindByOID(smartOne.TargetDevice);
						if (target != null)
						{
							json.Add("targetdevice", target.IpAddress);
						}
						else
						{
							smartOne.SetTargetDevice(null);
							json.Add("targetdevice", String.Empty);
						}
					}
					else
					{
						smartOne.SetTargetDevice(null);
						json.Add("targetdevice", String.Empty);
					}

					ITerminalSession? session = DataBase.TerminalSessionFactory.FindSessionBySmartOne(smartOne);
					// Unlike the live view, the card is sent as stored, with no profile
					// preparation or user name, and the key is always present: empty when there is
					// no refreshed session.
					if (session != null && !String.IsNullOrEmpty(session.Card) && !String.IsNullOrEmpty(session.SessionTokenRefreshed))
					{
						json.Add("active_card", session.Card);
					}
					else
					{
						json.Add("active_card", String.Empty);
					}

					if (!String.IsNullOrEmpty(smartOne.Error))
					{
						json.Add("error", smartOne.Error + " @" + smartOne.ErrorTime.ToString());
					}
					else
					{
						json.Add("error", String.Empty);
					}

					IEnumerable<JObject> cardprofiles = DataBase.CardProfileFactory.GetAll().Select(cardprofile => new JObject
					{
						{ "oid", cardprofile.Oid.ToString() },
						{ "name", cardprofile.Name }
					});
					json.Add("activated", smartOne.IsActivated);
					json.Add("connected", GetConnectedText(smartOne));
					json.Add("cardprofiles", new JArray(cardprofiles));
					// Warnings are non-error entries with translated text. Offline and unassigned
					// can both appear, and the unassigned check runs after the target clearing
					// above.
					if (!SmartOneService.GetSmartOneStatus(smartOne.IpAddress).IsConnected)
					{
						warnings.Add(CreateDeviceWarning("smart_one.status.offline", false));
					}

					if (smartOne.TargetDevice.IsNull)
					{
						warnings.Add(CreateDeviceWarning("smart_one.status.unassigned", false));
					}

					json.Add("warnings", warnings);
					return json;
				}
				else
				{
					Logger.Management().Error($"[{this.execUser}] unknown SmartOne BsonId '{oid}'");
					return WebTools.CreateErrorJson("unknown SmartOne");
				}
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Paging, sorting and filtering come from the request arguments, and the factory builds
		/// the whole response.
		/// </summary>
		public JObject SmartOneGetAll(WebRequestArguments args)
		{
			Lang language = Config.Language;
			try
			{
				return DataBase.SmartOneFactory.GetAllSmartOnes(new PaginatedListParameters(args));
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Supplies only the card profile list, as oid and name pairs, for forms that need it
		/// without a particular SmartOne.
		/// </summary>
		public JObject SmartOneGetUniversalSets()
		{
			try
			{
				JObject json = new JObject();

				IEnumerable<JObject> cardprofiles = DataBase.CardProfileFactory.GetAll().Select(cardprofile => new JObject
				{
					{ "oid", cardprofile.Oid.ToString() },
					{ "name", cardprofile.Name }
				});
				json.Add("cardprofiles", new JArray(cardprofiles));
				return json;
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Creates a SmartOne unless one with the same IP already exists. Ports that fail to parse
		/// stay 0, SSL is enabled only for the exact string "true", and the admin name and password
		/// arrive Base64 encoded. No try block surrounds this method.
		/// </summary>
		public JObject SmartOneCreateSmartOne(WebRequestArguments args)
		{
			String ip = args.GetString("ip");
			String description = args.GetString("description");
			if (String.IsNullOrEmpty(description))
			{
				// An empty description defaults to "smart.ONE@" followed by App.Config.IpAddress.
				description = "smart.ONE@" + App.Config.IpAddress;
			}

			int port = 0;
			Int32.TryParse(args.GetStringValue("port"), out port);

			int portSsl = 0;
			Int32.TryParse(args.GetStringValue("portSsl"), out portSsl);

			bool enableSsl = args.GetStringValue("enableSsl") == "true";

			String adminUsername = WebTools.DecodeBase64(args.GetStringValue("admin"));
			String adminPassword = WebTools.DecodeBase64(args.GetStringValue("pass"));

			if (DataBase.SmartOneFactory.FindByIp(ip) == null)
			{
				// create
				ISmartOne smartOne = DataBase.SmartOneFactory.Create(ip, description, port, portSsl, enableSsl, adminUsername, adminPassword);
				String error;
				// Login is attempted and the polling thread started before the login error is
				// checked. So the new record stays and its thread runs even when login fails, and
				// the caller then gets the error text instead of the new oid.
				SmartOneService.GetInstance().LoginTerminal(smartOne, out error);
				SmartOneService.GetInstance().StartSmartOneThread(smartOne);
				if (!String.IsNullOrEmpty(error))
				{
					return WebTools.CreateErrorJson(error);
				}
				return new JObject()
				{
					{ "oid" , smartOne.Oid.ToString() }
				};
			}
			else
			{
				Logger.Management().Error($"[{this.execUser}] SmartOne with ip address '{ip}' already exists");
				// The translated message template receives the duplicated IP as its argument.
				return WebTools.CreateErrorJson(String.Format(Text.GetText("smart_one.box.create.smart_one.exists"), ip));
			}
		}

		/// <summary>
		/// Deletes the selected SmartOnes. Activated ones first have any session ended and are then
		/// logged out. A failure while ending a session is logged per terminal and does not stop
		/// the logout or the deletion. The reply reports the count returned by Delete.
		/// </summary>
		public JObject SmartOneRemoveSmartOne(WebRequestArguments args)
		{
			Lang language = Config.Language;
			try
			{
				// The selected oids are resolved from the same paginated list parameters the page
				// uses for its table.
				List<OID> oids = DataBase.SmartOneFactory.GetOidsForBatchQuery(new PaginatedListParameters(args));
				foreach (OID oid in oids)
				{
					ISmartOne smartOne = DataBase.SmartOneFactory.FindByOID(oid);
					if (smartOne != null && smartOne.IsActivated)
					{
						try
						{
							ITerminalSession session = DataBase.TerminalSessionFactory.FindSessionBySmartOne(smartOne);
							if (session != null)
							{
								Logger.General().Info(smartOne.IpAddress, "[" + this.execUser + "] EjectCard --> EndSession");
								SmartOneService.GetInstance().EndSession(session, "Management.DoEjectCard", false);
							}
						}
						catch (Exception ex)
						{
							Logger.Management().Error("Error while EjectCard for smartOne " + smartOne.IpAddress + " " + ex);
						}

						SmartOneService.GetInstance().LogoutTerminal(smartOne);
					}
				}
				// All resolved oids are passed to Delete, including ones that were not activated
				// or not found above.
				long removed = DataBase.SmartOneFactory.Delete(oids);
				return new JObject()
				{
					{ "message", String.Format(Text.GetText("smart_one.box.remove.message", language), removed) }
				};
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Logs out every selected terminal, regardless of its activation state, and returns a
		/// fixed message.
		/// </summary>
		public JObject SmartOneLogoutTerminal(WebRequestArguments args)
		{
			Lang language = Config.Language;
			try
			{
				List<OID> oids = DataBase.SmartOneFactory.GetOidsForBatchQuery(new PaginatedListParameters(args));
				foreach (OID oid in oids)
				{
					ISmartOne smartOne = DataBase.SmartOneFactory.FindByOID(oid);
					SmartOneService.GetInstance().LogoutTerminal(smartOne);
				}

				return new JObject()
				{
					{ "message", "Succsess" }
				};
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Replaces the REST API credentials. Both the name and the password arrive Base64 encoded
		/// and must be non-empty after decoding; the name is checked first. A missing or unknown
		/// oid falls through to the "unknown device" error.
		/// </summary>
		public JObject SmartOneDoChangeCredentials(WebRequestArguments args)
		{
			Lang language = Config.Language;
			try
			{
				String oidStr = args.GetStringValue("oid");
				ISmartOne? smartOne = null;
				if (!String.IsNullOrEmpty(oidStr))
				{
					smartOne = DataBase.SmartOneFactory.FindByOID(DataBase.Oid.Parse(oidStr));
					if (smartOne != null)
					{
						String name = WebTools.DecodeBase64(args.GetStringValue("name"));
						String pass = WebTools.DecodeBase64(args.GetStringValue("pass"));
						if (!String.IsNullOrEmpty(name))
						{
							if (!String.IsNullOrEmpty(pass))
							{
								smartOne.RestApiUser = name;
								smartOne.RestApiPassword = pass;
								return new JObject()
								{
									{ "message", Text.GetText("ebx.box.change.creds.message", language) }
								};
							}
							else
							{
								Logger.Management().Error($"[{this.execUser}] empty admin password)");
								return WebTools.CreateErrorJson(Text.GetText("ebx.box.change.creds.empty.pass", language));
							}
						}
						else
						{
							Logger.Management().Error($"[{this.execUser}] empty admin name)");
							return WebTools.CreateErrorJson(Text.GetText("ebx.box.change.creds.empty.admin", language));
						}
					}
				}
				Logger.Management().Error($"[{this.execUser}] unknown device BsonId '{oidStr}'");
				return WebTools.CreateErrorJson("unknown device");
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Stores the port in either PortSsl or Port, depending on whether "ssl" is exactly "true".
		/// An unparsable port is stored as 0, and the reply echoes the stored value.
		/// </summary>
		public JObject SmartOneDoChangePort(WebRequestArguments args)
		{
			Lang language = Config.Language;
			try
			{
				String oidStr = args.GetStringValue("oid");
				int port = 0;
				Int32.TryParse(args.GetStringValue("port"), out port);
				var isSsl = args.GetStringValue("ssl") == "true";
				ISmartOne? smartOne = null;
				if (!String.IsNullOrEmpty(oidStr))
				{
					smartOne = DataBase.SmartOneFactory.FindByOID(DataBase.Oid.Parse(oidStr));
					if (smartOne != null)
					{
						if (isSsl)
						{
							smartOne.PortSsl = port;
							Logger.Management().Info($"[{this.execUser}] SmartOne {smartOne.IpAddress}: PortSsl > '{port}'");
							return new JObject()
							{
								{ "port", smartOne.PortSsl }
							};
						}
						smartOne.Port = port;
						Logger.Management().Info($"[{this.execUser}] SmartOne {smartOne.IpAddress}: Port > '{port}'");
						return new JObject()
						{
							{ "port", smartOne.Port }
						};
					}
				}
				Logger.Management().Error($"[{this.execUser}] unknown device BsonId '{oidStr}'");
				return WebTools.CreateErrorJson("unknown device");
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Sets the SSL flag. Any value of "on" other than "true" switches SSL off, and the reply
		/// echoes the stored flag.
		/// </summary>
		public JObject SmartOneDoChangeSsl(WebRequestArguments args)
		{
			Lang language = Config.Language;
			try
			{
				String oidStr = args.GetStringValue("oid");
				var isOn = args.GetStringValue("on") == "true";
				ISmartOne? smartOne = null;
				if (!String.IsNullOrEmpty(oidStr))
				{
					smartOne = DataBase.SmartOneFactory.FindByOID(DataBase.Oid.Parse(oidStr));
					if (smartOne != null)
					{
						smartOne.EnableSsl = isOn;
						Logger.Management().Info($"[{this.execUser}] SmartOne {smartOne.IpAddress}: Ssl > switched {(isOn ? "on" : "off")}");
						return new JObject()
						{
							{ "on", smartOne.EnableSsl }
						};
					}
				}
				Logger.Management().Error($"[{this.execUser}] unknown device BsonId '{oidStr}'");
				return WebTools.CreateErrorJson("unknown device");
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Changes one named setting and returns its new value. The change is logged before the
		/// name is checked, so unknown names also appear in the info log before the error. No try
		/// block surrounds this method.
		/// </summary>
		public JObject SmartOneChangeSetting(WebRequestArguments args)
		{
			OID oid = args.GetOID("oid");
			String name = args.GetString("name");
			String value = args.GetString("value");

			ISmartOne smartOne = DataBase.SmartOneFactory.FindByOID(oid);
			if (smartOne == null)
			{
				Logger.Management().Error($"[{this.execUser}] unknown SmartOne BsonId '{oid}'");
				return WebTools.CreateErrorJson("unknown SmartOne");
			}
			Logger.Management().Info($"[{this.execUser}] SmartOne '{smartOne.IpAddress}': {name} > '{value}'");

			switch (name)
			{
				case "description":
					smartOne.Description = value;
					return new JObject()
					{
						{ "value", smartOne.Description }
					};
				case "cardprofileid":
					if (String.IsNullOrEmpty(value))
					{
						// An empty value clears the card profile assignment, so the terminal then
						// uses the default card preparation in the live view.
						smartOne.CardProfileID = null;
					}
					else
					{
						smartOne.CardProfileID = DataBase.Oid.Parse(value);
					}
					return new JObject()
					{
						{ "value", smartOne.CardProfileID.ToString() }
					};
				case "activated":
					String error = String.Empty;
					// Activation is refused when a polling thread for this IP is already running,
					// which prevents a second thread being started. Otherwise the flag is set,
					// login is attempted and the thread is started.
					if (value == "true")
					{
						if (!SmartOneService.GetSmartOneStatus(smartOne.IpAddress).IsRunning)
						{
							smartOne.IsActivated = true;
							SmartOneService.GetInstance().LoginTerminal(smartOne, out error);
							SmartOneService.GetInstance().StartSmartOneThread(smartOne);
						}
						else
						{
							return WebTools.CreateErrorJson(Text.GetText("smart_one.activate.error"));
						}
					}
					else
					{
						// On deactivation, whatever LogoutTerminal returns is passed back as the
						// error text; on activation the login error is. Both are sent next to the
						// new value rather than as an error reply.
						smartOne.IsActivated = false;
						error = SmartOneService.GetInstance().LogoutTerminal(smartOne);
					}
					return new JObject
					{
						{ "value", smartOne.IsActivated },
						{ "error", error }
					};
				default:
					Logger.Management().Error("unknown attribute '" + name + "'");
					return WebTools.CreateErrorJson("unknown attribute");
			}
		}

		/// <summary>
		/// Applies one batch setting to all selected SmartOnes. The factory receives execUser, the
		/// oids and the full argument map, and returns how many records changed. A count above zero
		/// yields a success reply, zero yields "nothing changed", and an empty selection yields
		/// "nothing selected".
		/// </summary>
		public JObject SmartOneDoBatchChangeSmartOne(WebRequestArguments args)
		{
			Lang language = Config.Language;
			try
			{
				String type = args.GetStringValue("type");
				String value = args.GetStringValue("value");
				List<OID> oids = DataBase.SmartOneFactory.GetOidsForBatchQuery(new PaginatedListParameters(args));
				if (oids.Count > 0)
				{
					// Produces the count text for the log. For example, "allSelected" set to
					// "true" with 12 oids gives "all-12", and otherwise it gives "12".
					String numDevs = (args.GetStringValue("allSelected") == "true") ? ((oids.Count > 0) ? "all-" + oids.Count.ToString() : "all") : oids.Count.ToString();
					Logger.Management().Info($"[{this.execUser}] Batch change '{type}' for {numDevs} selected devices");

					long changed = DataBase.SmartOneFactory.MultipleChangeSettings(this.execUser, oids, args.ToMap());
					if (changed > 0)
					{
						return WebTools.CreateSuccessJson(String.Format(Text.GetText("smart_one.box.batch.settings.message", language), changed));
					}
					else
					{
						return WebTools.CreateErrorJson("nothing changed");
					}
				}

				return WebTools.CreateErrorJson("nothing selected");
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Passes a null argument, so the translated text is used without formatting.
		/// </summary>
		private static JObject CreateDeviceWarning(string i18nKey, bool isError)
		{
			return CreateDeviceWarning(i18nKey, null, isError);
		}

		/// <summary>
		/// Builds a page warning entry: the translated text, formatted with arg1 only when arg1 is
		/// not null, and the isError flag that lets the page tell errors from warnings.
		/// </summary>
		private static JObject CreateDeviceWarning(string i18nKey, string? arg1, bool isError)
		{
			var text = Text.GetText(i18nKey);
			if (arg1 != null)
			{
				text = String.Format(text, arg1);
			}
			return new JObject
			{
				{"error", isError},
				{"msg", text}
			};
		}
	}
}
