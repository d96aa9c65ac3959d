/*
 * Decodes credential payloads sent by HP panels and authenticates them through Authentication in
 * one of three ways: username and password, PIN alone, or a PIN whose user must own the given
 * card. Each payload is Base64-decoded, stripped of its first and last character, decoded again
 * and split by a two-digit length prefix. A successful login also sets Config.ShowDashboardError
 * when error event logs exist. The Authorized field records the outcome of the last call.
 */
using System.Linq;
using quaravan.Core.App;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.WebServer.Misc;
using quaravan.WebServer.Web.Misc;

namespace quaravan.WebServer.HpPanel {
	internal sealed class HpPanelLogin {
		private bool Authorized;

		public IUser AuthenticateUserByUsernamePassword(string auth) {
			if (!string.IsNullOrEmpty(auth)) {
				var authDecoded = WebTools.DecodeBase64(auth);
				var authString = WebTools.DecodeBase64(authDecoded.Substring(1, authDecoded.Length - 2));

				var usernamelen = 0;
				int.TryParse(authString.Substring(0, 2), out usernamelen);

				// A non-numeric prefix also parses to 0, so it is reported as an empty username.
				if (usernamelen <= 0) {
					throw AuthException.UsernameEmpty;
				}

				// For "05alicesecret" the username is "alice" and the password "secret"; a string
				// no longer than the length gives null.
				if (authString.Length > usernamelen) {
					var username = authString.Substring(2, usernamelen);
					var password = authString.Substring(usernamelen + 2);
					var user = new Authentication().AuthenticateByNameAndPass(username, password, false);
					Authorized = user != null;

					if (Authorized) {
						if (DataBase.EventLogFactory.HasErrorEventLog()) {
							Config.ShowDashboardError = true;
						}
						return user;
					}
				}
			}
			Authorized = false;
			return null;
		}

		public IUser AuthenticateUserByPin(string auth) {
			if (!string.IsNullOrEmpty(auth)) {
				var authDecoded = WebTools.DecodeBase64(auth);
				var authString = WebTools.DecodeBase64(authDecoded.Substring(1, authDecoded.Length - 2));

				var pinlen = 0;
				int.TryParse(authString.Substring(0, 2), out pinlen);

				if (pinlen <= 0) {
					throw AuthException.PinEmpty;
				}

				if (authString.Length > pinlen) {
					// Only the PIN is used; the text after it is ignored.
					var pin = authString.Substring(2, pinlen);
					var nill = authString.Substring(pinlen + 2);
					var user = new Authentication().AuthenticateByPin(pin);
					Authorized = user != null;

					if (Authorized) {
						if (DataBase.EventLogFactory.HasErrorEventLog()) {
							Config.ShowDashboardError = true;
						}
						return user;
					}
				}
			}
			Authorized = false;
			return null;
		}

		public IUser AuthenticateUserByCardAndPin(string cardId, string auth) {
			if (!string.IsNullOrEmpty(auth)) {
				var authDecoded = WebTools.DecodeBase64(auth);
				var authString = WebTools.DecodeBase64(authDecoded.Substring(1, authDecoded.Length - 2));

				var pinlen = 0;
				int.TryParse(authString.Substring(0, 2), out pinlen);

				if (pinlen <= 0) {
					throw AuthException.PinEmpty;
				}

				if (authString.Length > pinlen) {
					var pin = authString.Substring(2, pinlen);
					var nill = authString.Substring(pinlen + 2);

					var user = new Authentication().AuthenticateByPin(pin);
					// The card must be one of the PIN user's card numbers; otherwise null is
					// returned without updating Authorized.
					if (user == null || !user.CardNumbers.Select(cardNumber => cardNumber.Card).Contains(cardId)) {
						return null;
					}

					Authorized = user != null;

					if (Authorized) {
						if (DataBase.EventLogFactory.HasErrorEventLog()) {
							Config.ShowDashboardError = true;
						}
						return user;
					}
				}
			}
			Authorized = false;
			return null;
		}
	}
}
