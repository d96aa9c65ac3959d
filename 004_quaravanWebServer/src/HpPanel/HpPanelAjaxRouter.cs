/*
 * Answers AJAX queries from HP device panels and identifies the calling device by the client IP
 * address, not by a web session. GetResponseForQuery first requires a known device with HP
 * settings. It then handles the queries that come before a panel login: login, logout elsewhere,
 * card self-assignment and name prediction. Only after those does it demand the device's active HP
 * session and that session's user. Session-bound queries starting with "Hp" go to panel helpers
 * for projects, printing, copying and scanning. Login handling shares a per-device failed-attempt
 * counter and lock state with GetDeviceLockedResponse.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using quaravan.Core.App;
using quaravan.Core.Auth;
using quaravan.WebServer.Log;
using quaravan.Core.Misc;
using quaravan.Core.DB;
using quaravan.Core.DB.TerminalSession;
using quaravan.Core;
using quaravan.Core.Hp;
using quaravan.ToolBox.Misc;
using Newtonsoft.Json.Linq;
using quaravan.WebServer.Ewb;
using quaravan.WebServer.Html;
using quaravan.WebServer.Misc;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Session;

namespace quaravan.WebServer.HpPanel {
	internal sealed class HpPanelAjaxRouter : AjaxRouterBase {
		/// <summary>
		/// Panel requests never carry a session; AjaxRouterBase sends them to the two-argument form.
		/// </summary>
		internal override JObject GetResponseForQuery(string query, WebSessionBase session, WebRequestArguments args, Web.Request.WebRequest request) {
			return null;
		}

	    internal override JObject GetResponseForQuery(string query, Web.Request.WebRequest request) {
	 
			// The device is found by the request's IP or an address it resolves to, and that IP
			// also fills the error texts and the query log.
			var ip = HpPanelTools.GetIp(request);
			var device = DataBase.DeviceFactory.FindByIpOrResolvedIp(ip);
			
			if(device == null) {
    			return WebTools.CreateErrorJson(String.Format(Text.GetTextEwb("hp.general.error.device"), ip));
    		}
			
			if(device.HpOrNull == null) {
				return WebTools.CreateErrorJson(String.Format(Text.GetTextEwb("hp.general.error.hp_device"), ip));
			}
			
			// These pre-login queries are checked before the session lookup below, because no HP
			// session exists yet when they arrive. Each one is accepted only for the login types
			// listed with it.
			if(device.HpOrNull.LoginType == EHpPanelLoginType.Embedded && query == "HpDoLogin") {
				return LoginProcess(request, device);
			}

			if(query == "HpDoLogoutOtherDevices" && 
				(device.HpOrNull.LoginType == EHpPanelLoginType.Embedded || 
				 device.HpOrNull.LoginType == EHpPanelLoginType.Smartone)) {
				return HpDoLogoutFromAllDevices(request, device);
			}

			// Self-assignment also requires the device's CardAssign flag, plus either card login
			// or the Smartone login type.
			if(query == "HpDoCardSelfAssign" && 
			   device.CardAssign && 
			   (device.HpOrNull.LoginMethodCard || 
			    device.HpOrNull.LoginType == EHpPanelLoginType.Smartone)) {
				return CardSelfAssignProcess(request, device);
			}
			
			// When prediction is disabled, an empty object is returned instead of an error.
			if (device.HpOrNull != null && query == "HpGetLoginNamePrediction") {
				return device.HpOrNull.LoginNamePredictionEnabled ? NamePredictionHandler(request) 
				    : new JObject();
			}

		    // Every query below needs a logged-in panel. Without an OK HP session for this device,
		    // or when its user can't be found, the result is null.
		    var ourSession = DataBase.EbxSessionFactory.FindHpOkSession(device);

		    if (ourSession == null) {
                return null;
            }

            var user = DataBase.UserFactory.FindByOID(ourSession.UserId);

            if (user == null) {
                return null;
            }
			
			if(query.StartsWith("Hp")) {
				Logger.General().Info(ip, "query=" + query);
				// Every Hp query except the screen-text poll refreshes the session's LastActive
				// time, so that poll alone never counts as activity.
				if(query != "HpGetProcessScreenText") {
					ourSession.HpSession.LastActive = DateTime.Now;
				}
				switch(query) {
					case "HpRemoteLogin":
						new HpConnector(device).RemoteLogin();
						return WebTools.CreateSuccessJson("remote_login");
					case "HpProjectSelectionDoSearch":
						return new HpPanelProjectSelection().DoSearchProject(request, user, ourSession);
					case "HpProjectSelectionDoSelectProject":
						return new HpPanelProjectSelection().DoSelectProject(request, user, ourSession);
					case "HpAddProjectToFavorites":
                        return new HpPanelProjectSelection().AddProjectToFavorites(request, user, ourSession);
					case "HpRemoveProjectFromFavorites":
						return new HpPanelProjectSelection().RemoveProjectFromFavorites(request, user, ourSession);
					case "HpResetProjectSelection":
						return new HpPanelProjectSelection().ResetProjectSelection(request, user, ourSession);
					case "HpPrintAll":
						// Starting print, copy and scan jobs is refused once a logout has begun on
						// the device, while cancel and delete queries are still served.
						if(device.HpOrNull.LogoutStarted) {
							return WebTools.CreateErrorJson(Text.GetText("hp.panel.logout_started"));
						}
						return new HpPanelPrinting().PrintAllJobs(request);
					case "HpPrintJobs":
						if(device.HpOrNull.LogoutStarted) {
							return WebTools.CreateErrorJson(Text.GetText("hp.panel.logout_started"));
						}
						return new HpPanelPrinting().PrintJobs(request);
					case "HpDeleteJobs":
						return new HpPanelPrinting().DeleteJobs(request);
					case "HpGetPrintJobs":
						// The job list is extended with the user's last selected project and
						// subproject.
						var printJobs = new HpPanelPrinting().GetPrintJobs(request, ourSession);
						printJobs.Add("current_project", user.ProjectSettings.LastProject);
						printJobs.Add("current_subproject", user.ProjectSettings.LastSubproject);						
						return printJobs;
					case "HpGetPrintJobPreview":
						return new HpPanelPrinting().GetPrintJobPreview(request, device, user);
					case "HpStartCopy":
						if(device.HpOrNull.LogoutStarted) {
							return WebTools.CreateErrorJson(Text.GetText("hp.panel.logout_started"));
						}
						return new HpPanelCopy().StartCopyJob(request);				
					case "HpCancelCopy":
						return new HpPanelCopy().CancelCopyJob(request);
					case "HpScanGetProperties":						
						// remember is true only when a stored SMB scan password exists and the
						// user chose to remember it.
						return new JObject {
							{ "remember", !string.IsNullOrEmpty(user.Login.SmbScanPassword) && 
																	user.Login.SmbScanPasswordRemember },
							{ "scan_device_options",new HpConnector(device).ScanGetDeviceOptions(ourSession, device) },
							{ "current_project", user.ProjectSettings.LastProject },
							{ "current_subproject", user.ProjectSettings.LastSubproject },
						};
					case "HpAuthScanToSmb":
						return AuthChecker(request, user);
					case "HpStartScan":
						if(device.HpOrNull.LogoutStarted) {
							return WebTools.CreateErrorJson(Text.GetText("hp.panel.logout_started"));
						}
						return new HpPanelScan().StartScanJob(request);
					case "HpCancelScan":
						return new HpPanelScan().CancelScanJob(request);
					case "HpGetProcessScreenText":
						return new HpPanelTools().GetProcessScreenText(request);
					case "HpCopyGetBasicOptions":
						return new HpConnector(device).CopyGetDeviceOptions(ourSession, device);
					case "HpCancelRunningJobs":
						HpJobStopper.StopHpJobs(device);
						return WebTools.CreateSuccessJson("ok");
				}
			}
			
			// Queries that don't start with "Hp", and unknown Hp queries, yield null.
			return null;
		}

	    /// <summary>
	    /// Returns, as a JSON array under "prediction", the names of the users the factory finds
	    /// for the "input" parameter, passing 5 as its second argument.
	    /// </summary>
	    private JObject NamePredictionHandler(WebRequest request) {
            var response = new JObject();
            var results = DataBase.UserFactory.GetAllForNameStartsWith(request.GetParam("input"), 5)
                .Select(user => user.Name).ToList();
            response.Add("prediction", new JArray(results));
            return response;
        }

		/// <summary>
		/// Runs an embedded-panel login. A locked device is refused up front. A successful login
		/// resets the failed-attempt counter and starts the embedded session, passing along whether
		/// mode was "remote_login". Credential failures feed the lock counter.
		/// </summary>
		private JObject LoginProcess(WebRequest request, IDevice device) {
			IUser user = null;
			var remoteLogin = request.GetParam("mode") == "remote_login";
			
			JObject response;
			if ((response = GetDeviceLockedResponse(device)) != null)
				return response;
			
			try {
				user = ProcessLogin(request, device);
				if (user != null) {
					device.FailedAttemptsCount = 0;
					HpLoginLogout.LoginEmbedded(device, user, remoteLogin, HpLoginCaller.AjaxLogin);					
					return WebTools.CreateSuccessJson(Text.GetText("hp.panel.credentials.login.success"));
				}
			} catch (AuthException aexc) {
				// Only these credential errors count towards the lock; any other AuthException is
				// just reported.
				if (aexc == AuthException.CredentialsWrong
					|| aexc == AuthException.WrongPassword
					|| aexc == AuthException.DomainUserNotValid
					|| aexc == AuthException.PinNotFound) {
					// Whenever the device reports no remaining lock time, the counter restarts
					// from zero before this failure is counted.
					if (device.LockedRemainingTime <= TimeSpan.Zero)
						device.FailedAttemptsCount = 0;

					device.FailedAttemptsCount++;
					device.LastLoginAttemptAt = DateTime.Now;

					// Checking again after the increment lets the failure that triggers the lock
					// return the lock response at once.
					if ((response = GetDeviceLockedResponse(device)) != null) {
						return response;
					}
				}
				// error_type carries the exception's raw message next to the translated text.
				response = WebTools.CreateErrorJson(aexc.GetTranslatedMessage(EwbTools.GetLanguage(request)));
				response.Add("error_type", aexc.Message);
				return response;
			}
			// Reached when ProcessLogin returns null without throwing, for example for a login
			// method with no case.
			return WebTools.CreateErrorJson("Unknown error");
		}

		/// <summary>
		/// Builds the error JSON shown while the device is locked, or returns null when it isn't.
		/// The message gets minutes and seconds of the remaining time: 125 s gives
		/// (int)(125/60.0)%60 = 2 and 125%60 = 5. device_locked_message is formatted with the
		/// literal strings "{0}" and "{1}", so its placeholders survive for later filling.
		/// </summary>
		public static JObject GetDeviceLockedResponse(IDevice device) {
			if (device.IsLocked) {
				var locked = WebTools.CreateErrorJson(String.Format(Text.GetText("hp.panel.device_locked.message"),
					(int) (device.LockedRemainingTime.TotalSeconds / 60.0) % 60,
					(int) (device.LockedRemainingTime.TotalSeconds % 60)));
				locked.Add("device_locked", true);
				locked.Add("device_locked_seconds", (int) device.LockedRemainingTime.TotalSeconds);
				locked.Add("device_locked_title", Text.GetText("hp.panel.device_locked.headline"));
				locked.Add("device_locked_message", String.Format(Text.GetText("hp.panel.device_locked.message"), "{0}", "{1}"));
				return locked;
			}

			return null;
		}

		private IUser ProcessLogin(WebRequest args, IDevice device) {
			// If parsing fails, loginMethod keeps the enum's zero value, and a value with no case
			// gives null. For PIN login, pin_required "true" switches to checking the card_id and
			// the PIN together.
			Enum.TryParse(args.GetParam("login_method"), out EHpPanelLoginMethod loginMethod);

			switch (loginMethod) {
				case EHpPanelLoginMethod.UsernamePassword:
					return new HpPanelLogin().AuthenticateUserByUsernamePassword(args.GetParam("auth"));
				case EHpPanelLoginMethod.Pin:
					return args.GetParam("pin_required") == "true" 
						? new HpPanelLogin().AuthenticateUserByCardAndPin(args.GetParam("card_id"), args.GetParam("auth"))
						: new HpPanelLogin().AuthenticateUserByPin(args.GetParam("auth"));
				case EHpPanelLoginMethod.Card:
					return new Authentication().AuthenticateByCard(args.GetParam("card_id"));
			}
			return null;
		}

		/// <summary>
		/// Logs the user given by user_id out of all devices, but only when this device has no HP
		/// session or its session belongs to that same user. The response is always an empty
		/// object, whether or not a logout happened.
		/// </summary>
		private JObject HpDoLogoutFromAllDevices(WebRequest request, IDevice device) {
			var resp = new JObject();

			var userOid = request.Parameters.GetOID("user_id");
			var user = DataBase.UserFactory.FindByOID(userOid);
			var ourSession = DataBase.EbxSessionFactory.FindHpOkSession(device);
			if (user != null && (ourSession == null || Equals(ourSession.UserId, userOid))) {
				HpTools.LogoutFromAllDevices(user, device);
			}
			return resp;
		}

		/// <summary>
		/// Authenticates the user with the submitted login method, attaches card_id to that user
		/// and then logs them in on this panel.
		/// </summary>
		private JObject CardSelfAssignProcess(WebRequest request, IDevice device) {
			IUser user = null;
			try {
				user = ProcessLogin(request, device);

				if (user != null) {
					var cardId = request.GetParam("card_id");
					if (String.IsNullOrEmpty(cardId)) 
						return WebTools.CreateErrorJson(Text.GetText("hp.panel.card_self_assignment.error.invalid"));

					// With CardAssignOverwritesOldCardIds set, all existing cards are removed
					// first, so the user ends up with only this card.
					if (Config.CardAssignOverwritesOldCardIds)
						user.RemoveAllCard();

					// When AddCardNumber returns false, the result is the "invalid_or_exists"
					// error.
					if (user.AddCardNumber(cardId)) {
						EventLogger.Info("event.card_assigned", new [] {user.Name, device.IpAddress, cardId});

						new Authentication().UpdateCardIdThread(device.IpAddress, user, cardId, false);

						// Which login call is made depends on the panel's login type; any other
						// type gets the card but no login here.
						switch (device.HpOrNull.LoginType) {
							case EHpPanelLoginType.Embedded:
								HpLoginLogout.LoginEmbedded(device, user, true, HpLoginCaller.CardSelfAssignment);
								break;
							case EHpPanelLoginType.Smartone:
								HpLoginLogout.Login(device, user, (ITerminalSession) null, HpLoginCaller.CardSelfAssignment);
								break;
						}

						return WebTools.CreateSuccessJson(Text.GetText("hp.panel.card_self_assignment.success"));
					} else {
						var err = WebTools.CreateErrorJson(Text.GetText("hp.panel.card_self_assignment.error.invalid_or_exists"));
						err.Add("error_type", "invalid_or_exists");
						return err;
					}
				}
			} catch (AuthException aexc) {
				var err = WebTools.CreateErrorJson(aexc.GetTranslatedMessage(EwbTools.GetLanguage(request)));
				err.Add("error_type", aexc.Message);
				return err;
			}
			// Reached when authentication yields no user without throwing.
			return WebTools.CreateErrorJson("Unknown error");
		}

		private IUser ProcessCardSelfAssignment(WebRequest args) {
			switch (args.GetParam("login_method")) {
				case "method_username_password":
					return new HpPanelLogin().AuthenticateUserByUsernamePassword(args.GetParam("auth"));
				case "method_pin":
					return new HpPanelLogin().AuthenticateUserByPin(args.GetParam("auth"));
			}

			return null;
		}

		/// <summary>
		/// Verifies or clears the session user's SMB scan password. Only the password part of the
		/// decoded payload is used, and it is always checked against the session user's name, never
		/// the decoded username. "authorized" is true only when that check returns a user. After an
		/// AuthException, the translated error JSON still gets authorized false added.
		/// </summary>
		private JObject AuthChecker(WebRequest request, IUser sessionUser) {
            var retVal = new JObject();

            // clear_password short-circuits: the stored password is wiped and no "authorized"
            // value is returned.
            if (request.Parameters.GetBool("clear_password", false)) {
				sessionUser.Login.ClearSmbScanPassword();
                retVal.Add("password_cleared", true);
                return retVal;
            }

            var authorized = false;
			string storedSmbPassword = null;
			var base64Auth = request.GetParam("password");			
			// Boolean.Parse throws for anything other than "true" or "false" (case-insensitive),
			// including a missing parameter.
			var remember = Boolean.Parse(request.GetParam("remember"));

			var auth = DecodeBase64Auth(base64Auth);
			if (auth != null) {
				IUser smbUser = null;

				// remember with an empty password checks the stored password again instead of a
				// submitted one.
				if (remember && String.IsNullOrEmpty(auth.Value.Password)) {
					storedSmbPassword = sessionUser.Login.SmbScanPassword;
					smbUser =
						new Authentication().AuthenticateByNameAndPass(sessionUser.Name, storedSmbPassword, false);
				} else if (remember && !String.IsNullOrEmpty(auth.Value.Password)) {
					// remember with a new password: on success it is stored and remembered,
					// otherwise the remember flag is cleared.
					try {
						smbUser = new Authentication().AuthenticateByNameAndPass(sessionUser.Name, auth.Value.Password, false);
					} catch (AuthException e) {
						retVal = WebTools.CreateErrorJson(e.GetTranslatedMessage(sessionUser.Language));
					}

					if (smbUser != null) {
						sessionUser.Login.SmbScanPassword = auth.Value.Password;
						sessionUser.Login.SmbScanPasswordRemember = true;
					} else {
						sessionUser.Login.SmbScanPasswordRemember = false;
					}
				} else if (!remember && !String.IsNullOrEmpty(auth.Value.Password)) {
					// Without remember, a valid new password is still stored but marked as not
					// remembered.
					try {
						smbUser = new Authentication().AuthenticateByNameAndPass(sessionUser.Name, auth.Value.Password, false);
					} catch (AuthException aexc) {
						retVal = WebTools.CreateErrorJson(aexc.GetTranslatedMessage(sessionUser.Language));
					}

					if (smbUser != null) {
						sessionUser.Login.SmbScanPassword = auth.Value.Password;
						sessionUser.Login.SmbScanPasswordRemember = false;
					}
				} else if (!remember) {
                    // Neither remember nor a password: only the remember flag is cleared, and
                    // authorized stays false.
                    sessionUser.Login.SmbScanPasswordRemember = false;
                }

				authorized = smbUser != null;
			}

			retVal.Add("authorized", authorized);
			return retVal;
		}

		/// <summary>
		/// Base64-decodes, drops the first and last character, decodes again, then reads a
		/// two-digit decimal length. For the inner string "05alicesecret" the length is 5, the
		/// username "alice" and the password "secret". A non-positive or unparsable length, or a
		/// string no longer than that length, yields null.
		/// </summary>
		private UserAuth? DecodeBase64Auth(string auth) {
			var authDecoded = WebTools.DecodeBase64(auth);
			var authString = WebTools.DecodeBase64(authDecoded.Substring(1, authDecoded.Length - 2));

			var usernamelen = 0;
			Int32.TryParse(authString.Substring(0, 2), out usernamelen);

			if (usernamelen > 0 && authString.Length > usernamelen) {
				var username = authString.Substring(2, usernamelen);
				var password = authString.Substring(usernamelen + 2);
				return new UserAuth { Username = username, Password = password };
			}
			return null;
		}

		/// <summary>
		/// Decoded username and password returned by DecodeBase64Auth.
		/// </summary>
		private struct UserAuth {
			public string Username;
			public string Password;
		}
	}
}
