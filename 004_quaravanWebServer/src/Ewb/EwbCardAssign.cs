/*
 * Serves the card-assignment screen for a terminal and handles what it posts back, linking the
 * terminal's current session card to a user who proves identity by PIN or by username and
 * password. GetPage builds the HTML, and GetHeader adds the style sheets, the scripts and an
 * inline encoder whose 16-character alphabet comes from GenerateString, seeded by the device's
 * UniqueIdentifier. AssignCard receives the encoded fields p1 to p3. Outside cloud mode it decodes
 * them with Decrypt, which rebuilds the same alphabet from the same identifier, so page and
 * decoder must be keyed by one value. In cloud mode it reads them as plain hex pairs with
 * HexToString.
 */
using quaravan.Core.Auth;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Web.Request;
using Newtonsoft.Json.Linq;
using System;
using System.Text;
#nullable enable


namespace quaravan.WebServer.Ewb
{
    /// <summary>
    /// Holds no fields. Every call builds its output only from the request, the device records and
    /// the application config.
    /// </summary>
    internal sealed class EwbCardAssign
    {
        public string GetPage(WebRequest request)
        {
            // The language is resolved first so that the error strings and every label on the page
            // use the same language.
            var language = EwbTools.GetLanguage(request);

            var err = new EwbTools().CheckDeviceAndUser(request, out var device, out var user);

            // A non-empty string from the device and user check is returned to the client as it
            // is, in place of the page, and nothing further is built.
            if (err.Length > 0)
            {
                return err;
            }

            // obtain a session here, so that its Card field is set correctly
            EbxSessionFactory.GetOrCreateSession(device, user);

            // EBN terminals get a numeric PIN field they can type into. Other terminals get a
            // read-only password field and a help text.
            var isEbn = EwbTools.isEBN(request, device);

            var html = GetHeader(device.UniqueIdentifier, request);

            html += "<body>" + new EwbHead().GetPage(request, true, true, false, true, false);

            // Exactly one of the two forms is visible at first. CardAssignPinFirst decides whether
            // the PIN table or the username/password table is shown. Each switch button carries
            // the opposite style, so it appears only while the other form is hidden.
            var pinDisplay = "style='display:none'";
            var unameDisplay = "style='display:none'";

            if (device.CardAssignPinFirst)
            {
                pinDisplay = "style='display:block'";
            }
            else
            {
                unameDisplay = "style='display:block'";
            }

            html += "<div id='div_main'>";

            html += "<table id='tbl_card_assign' " + unameDisplay + ">";
            html += "   <tr><td>";
            html += "       <label for='input_username'><div id='div_username_label'>" + Text.GetTextEwb("ewb.card_assign.username", language) + "</div></label>";
            html += "   </td><td>";
            html += "       <input id='input_username' type='text'></input>";
            html += "   </td></tr>";
            html += "   <tr><td>";
            html += "       <label for='input_password'><div id='div_password_label'>" + Text.GetTextEwb("ewb.card_assign.password", language) + "</div></label>";
            html += "   </td><td>";
            html += "       <input id='input_password' type='password'></input>";
            html += "   </td></tr>";
            html += "</table>";

            html += "<table id='tbl_card_assign_pin' " + pinDisplay + "> ";
            html += "   <tr><td>";
            html += "       <div id='div_pin_icon'></div>";
            html += "   </td><td>";
            html += "       <div id='div_pin_label'>" + Text.GetTextEwb("ewb.card_assign.pin_code", language) + "</div>";
            html += "   </td><td>";
            if (isEbn)
            {
                html += "       <input id='input_pin' type='number'></input>";
            }
            else
            {
                html += "       <input id='input_pin' type='password' readonly='readonly'></input>";
            }
            html += "   </td></tr>";
            html += "</table>";

            if (!isEbn)
            {
                html += "<div id='div_card_assign_pin_help' " + pinDisplay + ">" + Text.GetTextEwb("ewb.card_assign.pin_help", language) + "</div>";
            }

            // This button has no label in the markup and is visible while the username/password
            // form is shown.
            html += "<button id='btn_card_assign_pin' class='button' " + unameDisplay + "></button>";

            html += "<button id='btn_card_assign_username_password' class='button' " + pinDisplay + ">" + Text.GetTextEwb("ewb.card_assign.username_password", language) + "</button>";

            html += "<div id='div_line'>&nbsp;</div>";

            html += "<button id='btn_card_assign_ok' class='button'>" + Text.GetTextEwb("ewb.ok", language) + "</button>";

            html += "</div>";
            
            // EB3 terminals call the onload functions directly. Other non-cloud terminals wrap
            // each call in a try/catch. On failure the catch shows div_wait when it exists and
            // reloads the page after 1000 ms. In cloud mode, unless the terminal is EB3, no onload
            // script is added.
            if (EwbTools.isEB3(request, device))
            {
                html += "<script type='text/javascript' language='JavaScript'>onloadHead();onloadCardAssign();</script>";
            }
            else if (!quaravan.Core.App.Config.CloudMode)
            {
                html += "<script type='text/javascript' language='JavaScript'>";
                html += "window.onload = function () {";
                html += "  try { onloadHead(); } catch (e) {";
                html += "    if (document.getElementById('div_wait')) { document.getElementById('div_wait').style.display = 'block'; }";
                html += "    window.setTimeout( function() { window.location.reload(true);}, 1000);";
                html += "  };";
                html += "  try { onloadCardAssign(); } catch (e) {";
                html += "    if (document.getElementById('div_wait')) { document.getElementById('div_wait').style.display = 'block'; }";
                html += "    window.setTimeout( function() { window.location.reload(true);}, 1000);";
                html += "  };";
                html += "}";
                html += "</script>";
            }    
            html += "</body></html>";
            return html;
        }

        /// <summary>
        /// Reads the string as consecutive two-digit hex pairs and turns each pair into one
        /// character, so "4142" gives "AB" and an empty input gives an empty string. An odd length
        /// makes Substring throw on the last pair, and a non-hex pair makes Convert.ToByte throw.
        /// </summary>
        private string HexToString(string hexString)
        {
            string str = string.Empty;
            for (int i = 0; i < hexString.Length; i += 2)
            {
                string s = hexString.Substring(i, 2);
                str += ((char)Convert.ToByte(s, 16)).ToString();
            }
            return str;
        }


        public JObject AssignCard(WebRequest request)
        {
            var language = EwbTools.GetLanguage(request);

            // The client address identifies the device when not in cloud mode and keys the pending
            // after-login entries. On a demo server with DemoDeviceIp set, every request is
            // treated as coming from that address. In development mode one fixed address is
            // remapped to another.
            string ip = request.RemoteAddress;
            if (Core.App.Config.DemoServer && !String.IsNullOrEmpty(Core.App.Config.DemoDeviceIp))
                ip = Core.App.Config.DemoDeviceIp;
            if (Core.App.Config.DevelopmentModeIP && ip == "192.168.1.35")
                ip = "192.168.1.103";

            // p1, p2 and p3 arrive encoded and are decoded below before they are used.
            string username = request.GetParam("p1");
            string password = request.GetParam("p2");
            string pin = request.GetParam("p3");

            IDevice device;            

            // In cloud mode the device comes from the request itself. Otherwise it is looked up by
            // the remote address worked out above.
            if (quaravan.Core.App.Config.CloudMode)
            {
                device = quaravan.WebServer.Ewb2.Ewb2Tools.GetDevice(request);      
            }
            else
            {
                device = quaravan.Core.DB.DataBase.DeviceFactory.FindByIpOrResolvedIp(ip);
            }
            
            // The session is fetched with the unknown-card user. Its Card is the card number that
            // gets attached to the authenticated user.
            var session = EbxSessionFactory.GetOrCreateSession(device, quaravan.Core.DB.DataBase.UserFactory.GetUnknownCard());
            if (quaravan.Core.App.Config.CloudMode)
            {
                // A non-empty PIN takes priority. When it is present, username and password stay
                // encoded and are not used.
                if (!String.IsNullOrEmpty(pin))
                    pin = HexToString(pin);
                else
                {
                    username = HexToString(username);
                    password = HexToString(password);
                }
            }
            else
            {
                if (!String.IsNullOrEmpty(pin))
                    pin = Decrypt(pin, device.UniqueIdentifier);
                else
                {
                    username = Decrypt(username, device.UniqueIdentifier);
                    password = Decrypt(password, device.UniqueIdentifier);
                }
            }

            var authentication = new Authentication();

            IUser? user = null;

            var result = new JObject();

            try
            {
                // PIN authentication is tried only when a PIN was sent, and never together with
                // name and password.
                if (!String.IsNullOrEmpty(pin))
                    user = authentication.AuthenticateByPin(pin);
                else
                    user = authentication.AuthenticateByNameAndPass(username, password, false);

                // When no user is returned and no AuthException is thrown, the result stays an
                // empty JObject, with neither "message" nor "error".
                if (user != null)
                {
                    // With CardAssignOverwritesOldCardIds set, the user's earlier cards are
                    // dropped first, so the session card becomes the only one. Otherwise it is
                    // added next to them.
                    if (quaravan.Core.App.Config.CardAssignOverwritesOldCardIds)
                    {
                        user.RemoveAllCard();
                    }

                    user.AddCardNumber(session.Card);
                    new quaravan.Core.Auth.Authentication().UpdateCardIdThread(device.UniqueIdentifier, user, session.Card, false);
                    result.Add("message", Text.GetTextEwb("ewb.card_assign.done", language));
                    EventLogger.Info("event.card_assigned.ebx", new string[] { user.Name, ip, session.Card });
                }
            }
            catch (AuthException ex)
            {
                // Only AuthException is turned into an "error" entry. The prefix text and the
                // exception's translated message are joined with no separator.
                result.Add("error", Text.GetTextEwb("ewb.card_assign.error", language) + ex.GetTranslatedMessage(language));
            }

            return result;
        }

        /// <summary>
        /// Decodes the browser-side encoding. The first two characters are a decimal starting
        /// offset, and TryParse leaves it at 0 if they are not digits. Each later character found
        /// in the 16-character alphabet is moved back by the current offset, wrapping around, and
        /// the offset grows by one per found character. Every 4 resulting hex digits form one
        /// UTF-16 character. Input of two characters or fewer returns an empty string.
        /// </summary>
        public string Decrypt(string coded, string ip)
        {
            if (!string.IsNullOrEmpty(coded) && coded.Length > 2)
			{
                var newString = new StringBuilder();
                var hexValue = string.Empty;
                var string16 = GenerateString(ip);
                var offset = 0;

                int.TryParse(coded.Substring(0,2), out offset);
                coded = coded.Substring(2);

				// Example with the alphabet "0123456789ABCDEF" and coded "022386": offset 2 maps
				// '2'→'0'; offset 3 maps '3'→'0'; offset 4 maps '8'→'4'; offset 5 maps '6'→'1'.
				// "0041" becomes 'A'.
				foreach (var c in coded)
				{
					var index = string16.IndexOf(c);
					if (index > -1)
					{
						index -= offset++;
						while (index < 0)
						{
							index += string16.Length;
						}
                        hexValue += string16[index].ToString();
					}
					else
					{
                        // A character outside the alphabet is copied without shifting and does not
                        // advance the offset. If it is not a hex digit, Convert.ToInt32 throws
                        // once four characters are collected.
                        hexValue += c.ToString();
					}
					// Leftover digits that never reach a group of four are dropped when the loop
					// ends.
					if (hexValue.Length == 4)
					{
						var converted = Convert.ToInt32(hexValue, 16);
                        hexValue = string.Empty;
                        newString.Append((char)converted);
					}
				}

                return newString.ToString();
            }
            return string.Empty;
        }

        private string GetHeader(string ipOrSerial, WebRequest request)
        {
            // dev0 is used for all device-type checks in the header, independent of the device
            // found in GetPage. cloudAddress stays empty unless the request is Ewb2, so the style
            // sheet links are then relative.
            quaravan.WebServer.Ewb2.Ewb2Tools.CheckForEwb2(request, out bool isEwb2, out string message, out quaravan.Core.DB.IDevice dev0);
            var cloudAddress = string.Empty;
            if (isEwb2)
            {
                cloudAddress = quaravan.WebServer.Ewb2.Ewb2Tools.GetCloudAddress();
            }
            var header = "";

            // The XML prolog, DOCTYPE and html element are written only for non-Ewb2 requests.
            // GetPage always closes with </html>.
            if (!isEwb2)
            {
                header += "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";
                header += "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">";
                header += "<html xmlns=\"http://www.w3.org/1999/xhtml\">";
            }
            header += "  <head>";
            header += "    <meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" />";
            header += "    <title>" + ApplicationInfo.Product.Name + " " + Core.App.Application.PackageVersion + "</title>";
            // Style sheets are linked from general to specific: first the global sheet, then the
            // variants for screen size and terminal type, then the card-assign sheet and its
            // variants. Since later sheets win on equal specificity, reordering these links
            // changes which rules apply.
            header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/global.css\" />";
            if (EwbTools.Has800x600Screen(request, dev0))
            {
                header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/global800x600.css\" />";
            }

            if (EwbTools.isEB3(request, dev0))
            {
                header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/global3.css\" />";
            }

            if (EwbTools.isEBN(request, dev0))
            {
                // For EBN terminals the BRIGHT display mode picks the B variant, and every other
                // mode picks the N variant. The same rule is repeated below for the card-assign
                // sheets.
                if (dev0.EbnDisplayMode == EbnDisplayMode.BRIGHT)
                {
                    header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/globalB.css\" />";
                }
                else
                {
                    header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/globalN.css\" />";
                }
            }

            if (EwbTools.Has1024x600Screen(request, dev0))
            {
                header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/global1024x600.css\" />";
            }

            if (EwbTools.isEB4(request, dev0))
            {
                header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/global4.css\" />";
            }
            header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/card_assign.css\" />";
            if (EwbTools.Has800x600Screen(request, dev0))
            {
                header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/card_assign800x600.css\" />";
            }
            if (EwbTools.isEB3(request, dev0))
            {
                header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/card_assign3.css\" />";
            }
            if (EwbTools.isEBN(request, dev0))
            {
                if (dev0.EbnDisplayMode == EbnDisplayMode.BRIGHT)
                {
                    header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/card_assignB.css\" />";
                }
                else
                {
                    header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/card_assignN.css\" />";
                }
            }
            if (EwbTools.Has1024x600Screen(request, dev0))
            {
                header += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/card_assign1024x600.css\" />";
            }

            // Exactly one core script is loaded, with Ewb2 checked before EB3, and head.js always
            // comes after it.
            if (isEwb2)
            {
                header += "    <script type=\"text/javascript\" src=\"/ewb/js/core_ewb2.js\"></script>";
            }
            else if (EwbTools.isEB3(request, dev0))
            {
                header += "    <script type=\"text/javascript\" src=\"/ewb/js/core_3.js\"></script>";
            }
            else
            {
                header += "    <script type=\"text/javascript\" src=\"/ewb/js/core.js\"></script>";
            }

            header += "    <script type=\"text/javascript\" src=\"/ewb/js/head.js\"></script>";
            if (EwbTools.isEB3(request, dev0))
            {
                header += "    <script type=\"text/javascript\" src=\"/ewb/js/card_assign_3.js\"></script>";
            }
            else
            {
                header += "    <script type=\"text/javascript\" src=\"/ewb/js/card_assign.js\"></script>";
            }

            header += "    <script type=\"text/javascript\">";
            // The inline encoder is written into the head here, keyed by the identifier GetPage
            // passed in, so it is defined before the page scripts run at load.
            header += GetCrypt(ipOrSerial);
            header += "    </script>";
            header += "  </head>";
            return header;
        }

        /// <summary>
        /// Builds a key-dependent ordering of the 16 characters 0-9 and A-F. The seed is the sum of
        /// the key's character codes, for example "AB" gives 65 + 66 = 131. The same key therefore
        /// yields the same string every time, which Decrypt relies on. Draws are in the range 48 to
        /// 70. Codes 58 to 64 and characters already taken are skipped until all 16 are present.
        /// </summary>
        private string GenerateString(string ip)
        {
            var seed = 0;
			foreach (var c in ip)
			{
                seed += c;
			}

			var r = new Random(seed);

			var result = "";
			while (result.Length < 16)
			{
				var c = 48 + r.Next(23); //valid ASCII char between 0-F
				if ((c >= 48 && c <= 57) || ((c >= 65) && (c <= 70)))
				{
                    var character = (char)c;
                    if (result.IndexOf(character) == -1) { result += character.ToString(); }
				}
			}
			return result;
        }

        /// <summary>
        /// Returns script text defining a toHex function for the browser, with GenerateString's
        /// output for the given key placed in its string table. The result must match what Decrypt
        /// rebuilds for the same key.
        /// </summary>
        private string GetCrypt(string ip)
        {
            return @"var _0x716d=['','length','charCodeAt','0','" + GenerateString(ip) + @"','getMinutes','charAt','indexOf'];function toHex(_0xf4cbx2){if(_0xf4cbx2&&_0xf4cbx2!==_0x716d[0]){var _0xf4cbx3=_0x716d[0];for(var _0xf4cbx4=0;_0xf4cbx4<_0xf4cbx2[_0x716d[1]];_0xf4cbx4++){var _0xf4cbx5=parseInt(_0xf4cbx2[_0x716d[2]](_0xf4cbx4)).toString(16);while(_0xf4cbx5[_0x716d[1]]<4){_0xf4cbx5=_0x716d[3]+_0xf4cbx5;} ;_0xf4cbx3+=_0xf4cbx5;} ;var _0xf4cbx6=_0x716d[4];var _0xf4cbx7= new Date()[_0x716d[5]]();var _0xf4cbx8=_0xf4cbx7>9?(_0x716d[0]+_0xf4cbx7):(_0x716d[3]+_0xf4cbx7);for(var _0xf4cbx9=0;_0xf4cbx9<_0xf4cbx3[_0x716d[1]];_0xf4cbx9++){var _0xf4cbxa=_0xf4cbx3[_0x716d[6]](_0xf4cbx9);var _0xf4cbxb=_0xf4cbx6[_0x716d[7]](_0xf4cbxa);if(_0xf4cbxb>-1){_0xf4cbxb+=_0xf4cbx7;_0xf4cbx7++;while(_0xf4cbxb>=_0xf4cbx6[_0x716d[1]]){_0xf4cbxb-=_0xf4cbx6[_0x716d[1]];} ;_0xf4cbxa=_0xf4cbx6[_0x716d[6]](_0xf4cbxb);} ;_0xf4cbx8+=_0xf4cbxa;} ;return _0xf4cbx8;} else {return _0x716d[0];} ;} ;";

        }

        /// <summary>
        /// Clears a pending card-assign-after-login entry for the calling terminal, keyed by the
        /// same remote address logic as AssignCard.
        /// </summary>
        public JObject AssignCardAfterLoginBack(WebRequest request)
        {
            var language = EwbTools.GetLanguage(request);

            string ip = request.RemoteAddress;
            if (Core.App.Config.DemoServer && !String.IsNullOrEmpty(Core.App.Config.DemoDeviceIp))
                ip = Core.App.Config.DemoDeviceIp;
            if (Core.App.Config.DevelopmentModeIP && ip == "192.168.1.35")
                ip = "192.168.1.103";

            var result = new JObject();

            try
            {
                CardAssignAfterLogin? d;

                // A small-business host keeps these entries in a per-StaticUid dictionary, and the
                // indexer expects an entry for that uid. Other hosts use one shared dictionary.
                if(quaravan.ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    CardAssignAfterLogin.CardAssignAfterLoginDictSmallBusiness[quaravan.ToolBox.Cloud.SmallBusiness.StaticUid].TryRemove(ip, out d);
                }
                else
                {
                    CardAssignAfterLogin.CardAssignAfterLoginDict.TryRemove(ip, out d);
                }
                
                
                // "ok" is true even when TryRemove found no entry for the address, so repeated
                // calls give the same answer.
                result.Add("ok", true);
            }
            catch (AuthException ex)
            {
                result.Add("error", Text.GetTextEwb("ewb.card_assign_after_login.error", language) + ex.GetTranslatedMessage(language));
            }

            return result;
        }

    }
}
