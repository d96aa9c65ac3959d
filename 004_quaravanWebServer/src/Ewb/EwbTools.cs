/*
 * Serves the pages and data shown in a print device's embedded web browser. It works out which
 * device and user a request comes from, which screen size and browser generation the device has,
 * and builds HTML and JSON for the page. CheckDeviceAndUser is the entry check: it finds the
 * device through Ewb2Tools, picks stylesheets using the screen and generation tests, and finds the
 * user with GetUserFromRequest. The detection methods write their results back onto the device
 * (EwbResolution, EwbMode), so calling them changes device state. Status comes from stored device
 * data for EWB2 requests and from a live Snmp query otherwise.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Misc;
using quaravan.Core.Util.Checker;
using quaravan.Core.Util.Snmp;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Ewb2;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Session;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace quaravan.WebServer.Ewb
{
	internal sealed class EwbTools
	{
		/// <summary>
		/// Labels written to device.EwbMode by isEB3, isEBN and isEB4. Each method clears the mode
		/// only when it holds its own label, so one method never wipes a label that another method
		/// set.
		/// </summary>
		static readonly string EB3 = "e-BRIDGE 3";
		static readonly string EBN = "e-BRIDGE N";
		static readonly string EB4 = "e-BRIDGE N 3.Gen";

		/// <summary>
		/// Read once when the instance is created. Only the status methods use it; the static
		/// GetLanguage works from a local copy of Config.Language.
		/// </summary>
		private Lang lang = Config.Language;

		/// <summary>
		/// 1. Try: Check the User Language setting on the MFP, if set.
		/// 2. Use Config Language
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public static Lang GetLanguage(WebRequest request)
		{
			// This is the fallback returned when the MFP language option is off, the header is
			// missing, nothing matches, or parsing throws.
			Lang lang = Config.Language;
			try
			{
				if (Config.AutoConfigUseMfpLanguage)
				{
					string acceptLanguage = request.Headers.AcceptLanguage;
					if (!string.IsNullOrEmpty(acceptLanguage))
					{
						// Keeps only the text before the first ';'. For example,
						// "de-DE,de;q=0.9,en" becomes "de-DE,de", so langs is ["de-DE","de"] and
						// only those two tags are ever tried.
						acceptLanguage = acceptLanguage.Split(';')[0];
						string[] langs = acceptLanguage.Split(',');

						Lang[] availableLanguages = Text.GetAvailableLanguagesWithoutCheck();

						foreach (Lang availableLang in availableLanguages)
						{
							// Matching is by prefix, so a region tag like "de-DE" matches an
							// available language whose value is its leading part. The first
							// available language that matches wins, so the order of the available
							// list decides ties.
							if (langs[0].StartsWith(availableLang))
							{
								return availableLang;
							}
						}

						// The second tag is tried only after the first has matched nothing.
						if (langs.Length > 1)
						{
							foreach (Lang availableLang in availableLanguages)
							{
								if (langs[1].StartsWith(availableLang))
								{
									return availableLang;
								}
							}
						}
					}
				}
			}
			catch
			{
				// Nothing to do.
			}

			return lang;
		}

		public string CheckDeviceAndUser(WebRequest request, out IDevice device, out IUser user)
		{
			// CheckForEwb2 sets device to null when no device is known for the request. That case
			// is handled further down, after the page head has been written.
			Ewb2Tools.CheckForEwb2(request, out bool isEwb2, out string deviceNetworkName, out device);

			// Stays empty for non-EWB2 requests, so the stylesheet links become server-relative
			// paths.
			string cloudAddress = string.Empty;
			if (isEwb2)
			{
				// EWB2 external
				cloudAddress = Ewb2Tools.GetCloudAddress();
			}

			// Returns either a complete HTML error page or an empty string. The empty string is
			// the only success signal, and device and user are filled in only in that case.
			string str;
			user = null;

			// Page header
			str = "";
			str += "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";
			str += "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">";
			str += "<html xmlns=\"http://www.w3.org/1999/xhtml\">";
			str += "  <head>";
			str += "    <meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" />";
			str += "    <title>" + ApplicationInfo.Product.Name + " " + Application.PackageVersion?.ToString() + "</title>";
			str += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/global.css\" />";

			// The screen and generation tests run before the device null check. They guard against
			// a null device themselves, and when the device exists they also store the detected
			// resolution and mode on it.
			if (Has800x600Screen(request, device))
			{
				str += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/global800x600.css\" />";
			}

			if (isEBN(request, device))
			{
				str += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/globalN.css\" />";
			}

			if (Has1024x600Screen(request, device))
			{
				str += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/global1024x600.css\" />";
			}

			str += "  </head>";
			str += "<body>";
			str += "<div id='div_global_title'></div>";
			str += "<div id='div_global_info'></div>";

			str += "<div id='div_global_error'>";
			if (device == null)
			{
				Logger.General().Error(deviceNetworkName, "Can't find device " + deviceNetworkName + " in database.");
				str += "<br>Error.<br><br>Can't find device " + deviceNetworkName + " in database.";
				str += "</div></body></html>";
				return str;
			}

			// While the device holds a locked session, the no-user placeholder is used instead of
			// the request's identity.
			if (DataBase.EbxSessionFactory.GetDeviceLockedSession(device) != null)
			{
				// If device is locked (scan process), return user "no user"
				user = UserFactory.GetNoUser();
			}
			else
			{
				user = new EwbTools().GetUserFromRequest(request);
			}

			// The development and demo fallbacks apply only when no user was found yet, so the
			// first mode that finds a user wins.
			if (Config.DevelopmentModeIP && user == null)
			{
				user = UserFactory.FindByName("ip", true);
			}

			if (Config.DevelopmentModeAC && user == null)
			{
				user = UserFactory.FindByName("ac", true);
			}

			if (Config.DevelopmentModeDH && user == null)
			{
				user = UserFactory.FindByName("dh", true);
			}

			if (Config.DemoServer && user == null)
			{
				user = UserFactory.FindByName(Config.DemoUser, true);
			}

			string userAgent = request.Headers.UserAgent;
			string header_encodedUserName = request.Headers.XEwbEncodedUserName;

			// Only the IP, AC and demo modes suppress this error. Any other configuration with no
			// user gets the translated no-user page.
			if (user == null && !Config.DevelopmentModeIP && !Config.DevelopmentModeAC && !Config.DemoServer)
			{
				Logger.General().Error(deviceNetworkName, "Can't find user in database. userAgent=" + userAgent + " X-EWB-UserName=" + header_encodedUserName);
				str += Text.GetText("ewb.no_user.null");
				if (Config.EwbShowUserAgentAtError)
				{
					str += "<div id='div_global_user_agent'>" + "X-EWB-UserName:<br>" + header_encodedUserName + "<br>" + "UserAgent:<br>" + userAgent + "</div>";
				}
				str += "</div></body></html>";
				return str;
			}

			return "";
		}

		/// <summary>
		/// Inserts a soft hyphen after every character so the browser may break long words
		/// anywhere. For example, "ab" becomes "a&amp;shy;b&amp;shy;". Null and empty strings are
		/// returned unchanged.
		/// </summary>
		public static string AddShy(string str)
		{
			if (str == null || str.Length == 0)
			{
				return str;
			}

			string result = "";
			for (int i = 0; i < str.Length; i++)
			{
				result += str.Substring(i, 1) + "&shy;";
			}
			return result;
		}

		/// <summary>
		/// Same as the overload above, but strings shorter than minLength are returned unchanged.
		/// For example, with minLength 5, "abcd" is left alone and "abcde" is split.
		/// </summary>
		public static string AddShy(string str, int minLength)
		{
			if (str == null || str.Length == 0 || str.Length < minLength)
			{
				return str;
			}

			string result = "";
			for (int i = 0; i < str.Length; i++)
			{
				result += str.Substring(i, 1) + "&shy;";
			}
			return result;
		}

		/// <summary>
		/// For EBN devices the string is returned unchanged. For all others it is turned into bytes
		/// with the configured default encoding and those bytes are read back as UTF-8, which
		/// reinterprets the characters rather than copying them.
		/// </summary>
		public static string ConvertSolvimexUTF8(string s, bool isEBN)
		{
			if (isEBN)
			{
				return s;
			}
			else
			{
				byte[] bytes = Config.EnvironmentDefaultEncoding.GetBytes(s);
				return Encoding.UTF8.GetString(bytes);
			}
		}

		/// <summary>
		/// Tries the sources in a fixed order and returns the first user found: the development
		/// shortcut, the X-EWB encoded user-name header (name, alias or UPN), the department-code
		/// header (card number), and finally user="..." or dept="..." fields inside the User-Agent.
		/// </summary>
		public IUser GetUserFromRequest(WebRequest request)
		{
			if (Config.DevelopmentModeIP && request.RemoteAddress == "192.168.1.35")
			{
				IUser user = UserFactory.FindByNameOrAliasOrUpn("ip", true);
				if (user != null)
				{
					return user;
				}
			}

			if (!string.IsNullOrEmpty(request.Headers.XEwbEncodedUserName))
			{
				IUser user = UserFactory.FindByNameOrAliasOrUpn(request.Headers.XEwbEncodedUserName, true);
				if (user != null)
				{
					return user;
				}
			}

			if (!string.IsNullOrEmpty(request.Headers.XEwbDeptCode))
			{
				IUser user = UserFactory.FindByCardNumber(request.Headers.XEwbDeptCode);
				if (user != null)
				{
					return user;
				}
			}

			// isEBN is called with a null device, so this check changes no device state.
			string userAgent = ConvertSolvimexUTF8(request.Headers.UserAgent, isEBN(request, null));

			string s1 = "user=\"";
			string s2 = "dept=\"";
			string cardNumber = "";
			string dept = "";

			// Takes the text between user=" and the next quote. For example, a User-Agent
			// containing user="abc" gives cardNumber "abc". Empty quotes fail the pos2 > pos test
			// and leave the field empty.
			int pos = userAgent.IndexOf(s1);
			if (pos > -1)
			{
				pos += s1.Length;
				int pos2 = userAgent.IndexOf("\"", pos);
				if (pos2 > pos)
				{
					cardNumber = userAgent.Substring(pos, pos2 - pos);
				}
			}

			pos = userAgent.IndexOf(s2);
			if (pos > -1)
			{
				pos += s2.Length;
				int pos2 = userAgent.IndexOf("\"", pos);
				if (pos2 > pos)
				{
					dept = userAgent.Substring(pos, pos2 - pos);
				}
			}

			// A user field takes priority over a dept field. The user value is looked up by name,
			// alias or UPN, and the dept value by card number. If neither field is present, the
			// result is null.
			if (cardNumber.Length > 0)
			{
				return UserFactory.FindByNameOrAliasOrUpn(cardNumber, true);
			}
			else if (dept.Length > 0)
			{
				return UserFactory.FindByCardNumber(dept);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Builds the on-screen keyboard from four translated rows. Each row is a space-separated
		/// list of key tokens. A token is either a named special key such as [ESC] or up to three
		/// labels, which go in order into the anchors keyb1, keyb2 and keyb3.
		/// </summary>
		public static string GenerateKeyboard()
		{
			Lang lang = Config.Language;
			int tmpLoopCount = 0;

			string[] arr = new string[]
			{
				Text.GetText("ewb.keyboard.1", lang),
				Text.GetText("ewb.keyboard.2", lang),
				Text.GetText("ewb.keyboard.3", lang),
				Text.GetText("ewb.keyboard.4", lang)
			};
			// If the text lookup returns the key itself, no translation exists, and that row is
			// left empty instead of showing the key name.
			arr[0] = arr[0] == "ewb.keyboard.1" ? "" : arr[0];
			arr[1] = arr[1] == "ewb.keyboard.2" ? "" : arr[1];
			arr[2] = arr[2] == "ewb.keyboard.3" ? "" : arr[2];
			arr[3] = arr[3] == "ewb.keyboard.4" ? "" : arr[3];

			string result = "";
			for (int x = 0; x < arr.Length; x++)
			{
				// Adds a keyboard_key2 div before every second row (rows 2 and 4), since
				// tmpLoopCount counts the rows already written.
				if (tmpLoopCount % 2 != 0)
				{
					result += "<div class='keyboard_key2'></div>";
				}
				tmpLoopCount++;

				string[] xArr = arr[x].Split(' ');
				foreach (string s in xArr)
				{
					string xs = s;
					if (xs.Equals("[ESC]"))
					{
						result += "<button id='key_esc' class='keyboard_key'>";
						result += "<a name='keyb1'>Esc</a><a name='keyb2'>Esc</a><a name='keyb3'>Esc</a>";
						result += "</button>\r\n";
					}
					else if (xs.Equals("[SHIFT]"))
					{
						result += "<button class='keyboard_key' id='key_shift'>";
						result += "</button>\r\n";
					}
					else if (xs.Equals("[ALT]"))
					{
						result += "<button class='keyboard_key' id='key_alt'>Alt</button>\r\n";
					}
					else if (xs.Equals("[BACKSPACE]"))
					{
						result += "<button id='key_del' class='keyboard_key'>";
						result += "<a name='keyb1' style='font-family:monospace;'>&larr;</a><a name='keyb2' style='font-family:monospace;'>&larr;</a><a name='keyb3' style='font-family:monospace;'>&larr;</a>";
						result += "</button>\r\n";
					}
					else
					{
						int zz = 0;
						string[] zzArr = { "", "", "" };
						for (int i = 0; i < xs.Length; i++)
						{
							string tmpString = xs[i].ToString();
							// A bracketed token inside a key stands for one label. [SPACE] becomes
							// "SPC", and a number becomes the character with that code; for
							// example, [65] becomes "A". The index then skips past the closing
							// bracket.
							if (tmpString.Equals("["))
							{
								if (xs.IndexOf("]", i) > 0)
								{
									string tt = xs.Substring(i, xs.IndexOf("]") - i) + "]";
									i = (i + tt.Length) - 1;

									if (tt.Equals("[SPACE]"))
									{
										zzArr[zz] = "SPC";
									}
									else
									{
										tt = tt.Replace("[", "");
										tt = tt.Replace("]", "");
										try
										{
											int ttNumber = 0;
											int.TryParse(tt, out ttNumber);
											zzArr[zz] = ((char)ttNumber).ToString();
										}
										catch (Exception)
										{
											zzArr[zz] = tt;
										}
									}

									// Replaces the closing bracket just used with '@' so it is not
									// found again when the next bracketed token in the same key is
									// read.
									xs = ReplaceFirst(xs, "]", "@");
								}
								else
								{
									zzArr[zz] = tmpString;
								}
							}
							else
							{
								zzArr[zz] = tmpString;
							}
							zz++;
						}

						result += "<button class='keyboard_key'><a name='keyb1'>" + zzArr[0] + "</a><a name='keyb2'>" + zzArr[1] + "</a><a name='keyb3'>" + zzArr[2] + "</a></button>\r\n";
					}

				}

				// This clearing div ends each row so that the next row's floated keys start on a
				// new line.
				result += "<div style='height: 0px; clear:left;'>\u00A0</div>";
			}
			return result;
		}

		/// <summary>
		/// The X-EWB display-size header is checked first. Otherwise the three characters after
		/// "800x" in the User-Agent must read "600". A match also stores "800x600" on the device.
		/// Any exception, such as a missing User-Agent, gives false.
		/// </summary>
		public static bool Has800x600Screen(WebRequest request, IDevice device)
		{
			try
			{
				if (!string.IsNullOrEmpty(request.Headers.XEwbDisplaySize) && request.Headers.XEwbDisplaySize.Contains("800x600"))
				{
					if (device != null && device.EwbResolution != "800x600")
					{
						device.EwbResolution = "800x600";
					}

					return true;
				}

				string userAgent = request.Headers.UserAgent;
				int pos = userAgent.IndexOf("800x");
				if (userAgent.Substring(pos + "800x".Length, 3).Equals("600"))
				{
					if (device != null && device.EwbResolution != "800x600")
					{
						device.EwbResolution = "800x600";
					}

					return true;
				}
			}
			catch
			{
			}

			return false;
		}

		public static bool Has1024x600Screen(WebRequest request, IDevice device)
		{
			try
			{
				// In IP development mode, requests from one fixed client address always count as
				// 1024x600.
				if (Config.DevelopmentModeIP && request.RemoteAddress == "192.168.1.35")
				{
					return true;
				}

				if (!string.IsNullOrEmpty(request.Headers.XEwbDisplaySize) && request.Headers.XEwbDisplaySize.Contains("1024x600"))
				{
					if (device != null && device.EwbResolution != "1024x600")
					{
						device.EwbResolution = "1024x600";
					}

					return true;
				}

				string userAgent = request.Headers.UserAgent;
				int pos = userAgent.IndexOf("1024x");
				if (userAgent.Substring(pos + "1024x".Length, 3).Equals("600"))
				{
					if (device != null && device.EwbResolution != "1024x600")
					{
						device.EwbResolution = "1024x600";
					}

					return true;
				}
			}
			catch
			{
			}

			return false;
		}

		/// <summary>
		/// Demo servers never count as EB3. Otherwise a forced address, or a User-Agent without
		/// "webkit", marks the device EB3.
		/// </summary>
		public static bool isEB3(WebRequest request, IDevice device)
		{
			try
			{
				if (Config.DemoServer)
				{
					return false;
				}

				if (Config.ForceEb3IpAddresses.Contains(request.RemoteAddress.ToString()))
				{
					if (device != null && device.EwbMode != EB3)
					{
						device.EwbMode = EB3;
					}

					return true;
				}

				if (!request.Headers.UserAgent.ToLower().Contains("webkit"))
				{
					if (device != null && device.EwbMode != EB3)
					{
						device.EwbMode = EB3;
					}

					return true;
				}
			}
			catch
			{
			}

			// Clears the mode only if it is EB3. For example, a device stored as EBN that fails
			// this test keeps its EBN label.
			if (device != null && device.EwbMode == EB3)
			{
				device.EwbMode = string.Empty;
			}
			return false;
		}

		/// <summary>
		/// Demo servers, forced addresses, or "32bpp" in the display-size header or the User-Agent
		/// count as EBN. A device already labelled EB4 keeps that label even when it passes here.
		/// </summary>
		public static bool isEBN(WebRequest request, IDevice device)
		{
			try
			{
				if (Config.DemoServer || Config.ForceEbnIpAddresses.Contains(request.RemoteAddress.ToString()))
				{
					if (device != null && device.EwbMode != EBN && device.EwbMode != EB4)
					{
						device.EwbMode = EBN;
					}

					return true;
				}

				if (!string.IsNullOrEmpty(request.Headers.XEwbDisplaySize) && request.Headers.XEwbDisplaySize.Contains("32bpp"))
				{
					if (device != null && device.EwbMode != EBN && device.EwbMode != EB4)
					{
						device.EwbMode = EBN;
					}

					return true;
				}

				if (request.Headers.UserAgent.ToLower().Contains("32bpp"))
				{
					if (device != null && device.EwbMode != EBN && device.EwbMode != EB4)
					{
						device.EwbMode = EBN;
					}

					return true;
				}
			}
			catch
			{
			}

			if (device != null && device.EwbMode == EBN)
			{
				device.EwbMode = string.Empty;
			}
			return false;
		}

		/// <summary>
		/// A forced address, or a User-Agent containing "qtwebengine" or "ewb/4.", marks the device
		/// EB4.
		/// </summary>
		public static bool isEB4(WebRequest request, IDevice device)
		{
			try
			{
				if (Config.ForceEb4IpAddresses.Contains(request.RemoteAddress.ToString()))
				{
					if (device != null && device.EwbMode != EB4)
					{
						device.EwbMode = EB4;
					}

					return true;
				}

				string userAgent = request.Headers.UserAgent;
				if (userAgent.ToLower().Contains("qtwebengine") || userAgent.ToLower().Contains("ewb/4."))
				{
					if (device != null && device.EwbMode != EB4)
					{
						device.EwbMode = EB4;
					}

					return true;
				}
			}
			catch
			{
			}

			if (device != null && device.EwbMode == EB4)
			{
				device.EwbMode = string.Empty;
			}
			return false;
		}

		/// <summary>
		/// Replaces only the first match. For example, ("a]b]", "]", "@") gives "a@b]". If there is
		/// no match, text is returned unchanged.
		/// </summary>
		public static string ReplaceFirst(string text, string search, string replace)
		{
			int pos = text.IndexOf(search);
			if (pos < 0)
			{
				return text;
			}
			return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
		}

		/// <summary>
		/// Returns true if any drawer is at or below 25. It fills a log line, a translated
		/// per-drawer message, and an info sentence listing the low drawers. Drawers are numbered
		/// by their position in device.Drawers, not by drawer.Number.
		/// </summary>
		public bool IsOneDrawerLowOrEmpty(IDevice device, out string messageForLog, out string messageForEwb, out string messageForEwbInfo)
		{
			messageForLog = string.Empty;
			messageForEwb = string.Empty;
			messageForEwbInfo = Text.GetTextEwb("ewb.print.low_or_no_paper.info");

			string drawers = string.Empty;

			int countDrawer = 1;
			bool oneDrawerLowOrEmpty = false;
			int? drawersExtraSizeLevel = null;
			int nrOfDrawersExtraSize = 0;
			string paperFormatDrawersExtraSize = string.Empty;

			foreach (IDrawer drawer in device.Drawers)
			{
				// Drawers 5 and 8 are judged together by their summed level, reported under drawer
				// 5's position and paper format. For example, levels 10 and 10 sum to 20 and are
				// reported, while 20 and 10 sum to 30 and are not.
				if (drawer.Number == 5 || drawer.Number == 8)
				{
					// Drawer 5 and 8 ara paper drawers with same paper format. Also count.
					drawersExtraSizeLevel = (drawersExtraSizeLevel ?? 0) + drawer.Level;

					if (drawer.Number == 5)
					{
						// Need for the drawer text.
						nrOfDrawersExtraSize = countDrawer;
						paperFormatDrawersExtraSize = drawer.PaperFormat.ToString();
					}
				}
				else
				{
					if (drawer.Level <= 25)
					{
						messageForLog = messageForLog + "Drawer_" + countDrawer + "_" + drawer.PaperFormat + "->" + drawer.Level + " ";
						messageForEwb = messageForEwb + string.Format(Text.GetTextEwb("ewb.print.low_or_no_paper.drawer"), countDrawer + " " + drawer.PaperFormat);

						drawers += countDrawer + " " + drawer.PaperFormat + ", ";

						oneDrawerLowOrEmpty = true;
					}
				}

				countDrawer++;
			}

			if (drawersExtraSizeLevel != null && drawersExtraSizeLevel <= 25)
			{
				messageForLog = messageForLog + "Drawer_" + nrOfDrawersExtraSize + "_" + paperFormatDrawersExtraSize + "->" + drawersExtraSizeLevel + " ";
				messageForEwb = messageForEwb + string.Format(Text.GetTextEwb("ewb.print.low_or_no_paper.drawer"), nrOfDrawersExtraSize + " " + paperFormatDrawersExtraSize);

				drawers += nrOfDrawersExtraSize + " " + paperFormatDrawersExtraSize + ", ";

				oneDrawerLowOrEmpty = true;
			}

			// Turns the list into a sentence. For example, "1 A4, 3 A3, " is trimmed to "1 A4, 3
			// A3", and the last ", " is replaced with the translated "and", giving "1 A4 and 3
			// A3".
			if (drawers.EndsWith(", "))
			{
				drawers = drawers.Remove(drawers.Length - 2);
			}
			drawers = Snmp.ReplaceLastOccurrence(drawers, ", ", " " + Text.GetTextEwb("ewb.print.low_or_no_paper.info.and") + " ");
			// The info text is a format template. When no drawer is low, it is filled with an
			// empty list.
			messageForEwbInfo = string.Format(messageForEwbInfo, drawers);

			return oneDrawerLowOrEmpty;
		}

		/// <summary>
		/// The EWB2 version of GetHeadAndStatus. It reads the health status and drawers already
		/// stored on the device instead of querying it over SNMP. The statusBar parameter decides
		/// whether the drawer table and suspended-job flag are added.
		/// </summary>
		public JObject Ewb2GetHeadAndStatus(WebRequest request, IDevice device)
		{
			Stopwatch stopwatch = new();
			stopwatch.Start();

			bool statusBar = false;
			_ = bool.TryParse(request.GetParam("statusBar"), out statusBar);

			JObject jsonHeadAndStatus = new();

			if (device != null)
			{
				string deviceState = string.Empty;

				string userBsonId = request.GetParam("userBsonId");
				IUser user = UserFactory.FindByOID(Oid.Parse(userBsonId));

				// If the user must not print on low paper, the only state shown is the low-paper
				// info sentence, and it is shown only when a drawer is low. Otherwise the state is
				// empty.
				if (PrintSettingsChecker.CheckDoNotPrintIfLowPaper(user))
				{
					if (IsOneDrawerLowOrEmpty(device, out _, out _, out string messageForEwbInfo))
					{
						// From EWB2 display without translation (is translated on EWB2).
						deviceState = messageForEwbInfo;
					}
				}
				else
				{
					DeviceStatus deviceStatus = device.DeviceHealthStatus;
					deviceState = Text.GetTextEwb("ewb.snmp.device_state", lang) + " ";

					// An ODCA error takes priority over the SNMP health status.
					if (!string.IsNullOrEmpty(device.OdcaError))
					{
						deviceState += Text.GetTextEwb("ewb.odca.error", lang);
					}
					else if (deviceStatus == DeviceStatus.Error)
					{
						deviceState += Text.GetTextEwb("ewb.snmp.error", lang);
					}
					else if (deviceStatus == DeviceStatus.Warning)
					{
						deviceState += Text.GetTextEwb("ewb.snmp.warning", lang);
					}
					else if (deviceStatus == DeviceStatus.LowPaper)
					{
						deviceState += Text.GetTextEwb("ewb.snmp.low_paper", lang);
					}
					else if (deviceStatus == DeviceStatus.NoPaper)
					{
						deviceState += Text.GetTextEwb("ewb.snmp.no_paper", lang);
					}
					else
					{
						// Any other status, such as an all-good device, clears the whole text,
						// including the "device state" prefix.
						deviceState = "";
					}
				}

				jsonHeadAndStatus.Add("deviceState", deviceState);

				#region statusBar
				if (statusBar)
				{
					string statusLine = string.Empty;

					statusLine += "<table><tr>";

					foreach (IDrawer drawer in device.Drawers)
					{
						statusLine += "<td><div class='div_space_10px'>&nbsp;</div></td>";

						int y = 0;
						// Picks the sprite row for the level icon, 14 px per 25 % band. For
						// example, level 60 falls in 50 to 74, so y = -28, and level 10 gives -56.
						if (drawer.Level >= 100)
						{
							y = 0;
						}
						else if (drawer.Level < 100 && drawer.Level >= 75)
						{
							y = -14;
						}
						else if (drawer.Level < 75 && drawer.Level >= 50)
						{
							y = -28;
						}
						else if (drawer.Level < 50 && drawer.Level >= 25)
						{
							y = -42;
						}
						else if (drawer.Level < 25)
						{
							y = -56;
						}

						statusLine += "<td><div class='div_paper_level' style='background-position: 0px " + y + "px;'></div></td>";

						string paperFormat = drawer.PaperFormat == PaperFormat.Unknown ? "??" : drawer.PaperFormat.ToString();

						// The yellow highlight starts at 25 or below. This matches the low-paper
						// threshold, so level 25 has the 25 to 49 icon but a yellow label.
						if (drawer.Level > 25)
						{
							statusLine += "<td>" + paperFormat + "</td>";
						}
						else
						{
							statusLine += "<td><a class='yellow'>" + paperFormat + "</a></td>";
						}
					}

					statusLine += "</tr></table>";

					jsonHeadAndStatus.Add("statusLine", statusLine);
					jsonHeadAndStatus.Add("suspendedJobs", device.HasSuspendedJobs);
				}
				#endregion
			}

			// Logs a warning when building the response took more than 50 ms. The response is
			// returned either way.
			if (stopwatch.ElapsedMilliseconds > 50)
			{
				// Over 50ms.
				Logger.General().Warning(device?.UniqueIdentifier, "Ewb2GetHeadAndStatus took longer than 500ms (" + stopwatch.ElapsedMilliseconds + ")");
			}

			return jsonHeadAndStatus;
		}

		/// <summary>
		/// Hands EWB2 requests to Ewb2GetHeadAndStatus. Other requests go through the same steps
		/// using a new Snmp query object. Unknown paper formats are shown as Snmp reports them and
		/// are not replaced with "??".
		/// </summary>
		public JObject GetHeadAndStatus(WebRequest request)
		{
			Ewb2Tools.CheckForEwb2(request, out bool isEwb2, out string deviceNetworkName, out IDevice device);
			if (isEwb2)
			{
				return Ewb2GetHeadAndStatus(request, device);
			}

			bool statusBar = false;
			_ = bool.TryParse(request.GetParam("statusBar"), out statusBar);

			JObject jsonHeadAndStatus = new();

			if (device != null)
			{
				Snmp snmp = new Snmp(device);
				string deviceState = string.Empty;

				string userBsonId = request.GetParam("userBsonId");
				IUser user = UserFactory.FindByOID(Oid.Parse(userBsonId));

				if (PrintSettingsChecker.CheckDoNotPrintIfLowPaper(user))
				{
					if (snmp.IsOneDrawerLowOrEmpty(out _, out _, out string messageForEwbInfo))
					{
						deviceState = messageForEwbInfo;
					}
				}
				else
				{
					DeviceStatus deviceStatus = snmp.GetDeviceStatus();
					deviceState = Text.GetTextEwb("ewb.snmp.device_state", lang) + " ";

					if (!string.IsNullOrEmpty(device.OdcaError))
					{
						deviceState += Text.GetTextEwb("ewb.odca.error", lang);
					}
					else if (deviceStatus == DeviceStatus.Error)
					{
						deviceState += Text.GetTextEwb("ewb.snmp.error", lang);
					}
					else if (deviceStatus == DeviceStatus.Warning)
					{
						deviceState += Text.GetTextEwb("ewb.snmp.warning", lang);
					}
					else if (deviceStatus == DeviceStatus.LowPaper)
					{
						deviceState += Text.GetTextEwb("ewb.snmp.low_paper", lang);
					}
					else if (deviceStatus == DeviceStatus.NoPaper)
					{
						deviceState += Text.GetTextEwb("ewb.snmp.no_paper", lang);
					}
					else
					{
						deviceState = "";
					}
				}

				jsonHeadAndStatus.Add("deviceState", deviceState);

				#region statusBar
				if (statusBar)
				{
					string statusLine = string.Empty;

					statusLine += "<table><tr>";

					List<DrawerStatus> arr = snmp.GetAndSetDrawerStatus();

					foreach (DrawerStatus ds in arr)
					{
						statusLine += "<td><div class='div_space_10px'>&nbsp;</div></td>";

						int y = 0;
						if (ds.Level >= 100)
						{
							y = 0;
						}
						else if (ds.Level < 100 && ds.Level >= 75)
						{
							y = -14;
						}
						else if (ds.Level < 75 && ds.Level >= 50)
						{
							y = -28;
						}
						else if (ds.Level < 50 && ds.Level >= 25)
						{
							y = -42;
						}
						else if (ds.Level < 25)
						{
							y = -56;
						}

						statusLine += "<td><div class='div_paper_level' style='background-position: 0px " + y + "px;'></div></td>";

						if (ds.Level > 25)
						{
							statusLine += "<td>" + ds.PaperFormat + "</td>";
						}
						else
						{
							statusLine += "<td><a class='yellow'>" + ds.PaperFormat + "</a></td>";
						}
					}

					statusLine += "</tr></table>";

					jsonHeadAndStatus.Add("statusLine", statusLine);
					jsonHeadAndStatus.Add("suspendedJobs", snmp.HasSuspendedJobs());
				}
				#endregion
			}

			return jsonHeadAndStatus;
		}

		internal static string GetIp(WebRequest request)
		{
			return SetIpFromDevelopmentMode(request.RemoteAddress);
		}

		internal static string GetIp(string ip)
		{
			return SetIpFromDevelopmentMode(ip);
		}

		internal static string GetIp(WebSessionBase session)
		{
			return SetIpFromDevelopmentMode(session.RemoteAddress);
		}

		/// <summary>
		/// Each step sees the address as the earlier steps left it, so the order matters. A demo
		/// server first replaces any address with DemoDeviceIp. Then the development modes redirect
		/// listed or specific client addresses to one fixed device address.
		/// </summary>
		private static string SetIpFromDevelopmentMode(string ip)
		{
			if (Config.DemoServer && !string.IsNullOrEmpty(Config.DemoDeviceIp))
			{
				ip = Config.DemoDeviceIp;
			}

			if (Config.DevelopmentModeSpecial.Length > 0 && Config.DevelopmentModeSpecial.Contains(ip))
			{
				ip = "192.168.1.103";
			}

			if (Config.DevelopmentModeAC && ip == "192.168.1.41")
			{
				ip = "192.168.1.103";
			}

			if (Config.DevelopmentModeIP && ip == "192.168.1.35")
			{
				ip = "192.168.1.103";
			}

			if (Config.DevelopmentModeDH && ip == "192.168.1.40")
			{
				ip = "192.168.1.103";
			}

			return ip;
		}
	}
}
