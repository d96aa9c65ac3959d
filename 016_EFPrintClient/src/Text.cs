/*
 * Fetches localised UI strings for Program.language and stores them in Program.text and in
 * Program's status and menu strings. The transport is split as in Status: an HTTPS POST when the
 * host contains CLOUD_DOMAIN or cloud is set, TLS over a raw TCP connection otherwise. Each sends
 * a text_request and reads one length-prefixed JSON string. A true result is GetValidServer's only
 * test that a server is usable, so any failure here counts that candidate as unreachable.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Windows.Forms;

namespace EF.PrintClient
{
	sealed class Text
	{
		public static bool TextAbfragen()
        {
            if (Program.argsServerIP.Contains(Program.CLOUD_DOMAIN) || Program.cloud)
            {
				return AsynHttpTextAbfragen();
			}

			return TcpClientTextAbfragen();
		}

		private static bool AsynHttpTextAbfragen()
        {
			Stream stream = null;
			try
			{
				using (var httpClient = new HttpClient())
				{
					// In milliseconds; on expiry the cancellation is caught below and false is
					// returned without a log entry.
					httpClient.Timeout = TimeSpan.FromMilliseconds(Program.httpTimeout);
					var jObject = new JObject
					{
					  { "op", "text_request" },
					  { "lang", Program.language },
					};

					stream = httpClient.PostAsync($"https://{Program.argsServerIP}:{Program.argsServerPort}", new StringContent(jObject.ToString(Formatting.None))).GetAwaiter().GetResult().Content.ReadAsStreamAsync().GetAwaiter().GetResult();

					Console.WriteLine("connection achieved");
					Program.missedConnections = 0;
					Program.infoFenster.Connection = true;
					var br = new BinaryReader(stream);
					// Parsing runs before any assignment, so malformed JSON is caught as TX01 and
					// leaves Program's current strings untouched.
					PassTextsToVariables(JObject.Parse(br.ReadString()));
					stream.Close();
					return true;
				}
			}
			catch (Exception tex) when (tex is TimeoutException || tex is OperationCanceledException)
			{
			}
			catch (Exception ex)
			{
				Program.infoFenster.addLog("TX01 Exception: " + ex);
				Program.infoFenster.ShowInfoFenster();
			}
			if (stream != null)
			{
				stream.Close();
			}

			return false;
		}

		private static bool TcpClientTextAbfragen()
        {
			SslStream sslStream = null;
			try
			{
				using (var tcpClient = new TcpClient())
				{
					var asyncResult = tcpClient.BeginConnect(Program.argsServerIP, Program.argsServerPort, null, null);
					var asyncResultHandle = asyncResult.AsyncWaitHandle;
					// Waits up to connectionTimeout (5000 ms); Connected decides, and a thrown
					// TimeoutException returns false silently.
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
					Console.WriteLine("connection achieved");
					Program.missedConnections = 0;
					Program.infoFenster.Connection = true;
					var bw = new BinaryWriter(sslStream);
					var br = new BinaryReader(sslStream);
					var jObject = new JObject();
					jObject.Add("op", "text_request");
					jObject.Add("lang", Program.language);
					// Length-prefixed by BinaryWriter; the reply is read back with the matching
					// ReadString.
					bw.Write(jObject.ToString());

					PassTextsToVariables(JObject.Parse(br.ReadString()));
					sslStream.Close();
					return true;
				}
			}
			catch (TimeoutException)
			{
			}
			catch (Exception ex)
			{
				Program.infoFenster.addLog("TX01 Exception: " + ex);
				Program.infoFenster.ShowInfoFenster();
			}
			if (sslStream != null)
			{
				sslStream.Close();
			}
			return false;
		}

		/// <summary>
		/// Builds a fresh 100×2 table on each call. Rows 0 to 48 get a key in column 0 and the
		/// server's string in column 1; rows 49 to 99 stay null. A key missing from the JSON gives
		/// null through the JObject indexer and cast, not an exception.
		/// </summary>
		private static void PassTextsToVariables(JObject textObject)
		{
			Program.text = new string[100, 2];
			Program.text[0, 0] = "popup.gui.popup.controls.btn_submit";
			Program.text[1, 0] = "popup.gui.popup.controls.btn_cancel";
			Program.text[2, 0] = "popup.gui.popup.controls.btn_sendUserData";
			Program.text[3, 0] = "popup.gui.popup.controls.chk_blackWhite";
			Program.text[4, 0] = "popup.gui.popup.controls.chk_saveJobs";
			Program.text[5, 0] = "popup.gui.popup.controls.chk_saveTime";
			Program.text[6, 0] = "popup.gui.popup.controls.chk_saveUserData";
			Program.text[7, 0] = "popup.gui.popup.controls.lbl_copies";
			Program.text[8, 0] = "popup.gui.popup.controls.lbl_costs";
			Program.text[9, 0] = "popup.gui.popup.controls.lbl_docName";
			Program.text[10, 0] = "popup.gui.popup.controls.lbl_duplexMode";
			Program.text[11, 0] = "popup.gui.popup.controls.lbl_pages";
			Program.text[12, 0] = "popup.gui.popup.controls.lbl_password";
			Program.text[13, 0] = "popup.gui.popup.controls.lbl_projectDescription";
			Program.text[14, 0] = "popup.gui.popup.controls.lbl_projectName";
			Program.text[15, 0] = "popup.gui.popup.controls.lbl_saveJobs";
			Program.text[16, 0] = "popup.gui.popup.controls.lbl_saveTime";
			Program.text[17, 0] = "popup.gui.popup.controls.lbl_subProjectDescription";
			Program.text[18, 0] = "popup.gui.popup.controls.lbl_subProjectName";
			Program.text[19, 0] = "popup.gui.popup.controls.lbl_user";
			Program.text[20, 0] = "popup.gui.popup.controls.rd_duplexBook";
			Program.text[21, 0] = "popup.gui.popup.controls.rd_duplexCalendar";
			Program.text[22, 0] = "popup.gui.popup.controls.rd_simplex";
			Program.text[23, 0] = "popup.gui.popup.search";
			Program.text[24, 0] = "popup.gui.popup.lst.favorite";
			Program.text[25, 0] = "popup.gui.popup.lst.name";
			Program.text[26, 0] = "popup.gui.popup.lst.description";
			Program.text[27, 0] = "popup.gui.info.lbl_status";
			Program.text[28, 0] = "popup.status.noconnection";
			Program.text[29, 0] = "popup.status.connection";
			Program.text[30, 0] = "popup.notify.context.info";
			Program.text[31, 0] = "popup.notify.context.exit";
			Program.text[32, 0] = "popup.notify.context.savejobs";
			Program.text[33, 0] = "popup.notify.context.savetime";
			Program.text[34, 0] = "popup.notify.context.saveuserdata";
			Program.text[35, 0] = "popup.notify.balloon.title";
			Program.text[36, 0] = "popup.notify.balloon.start";
			Program.text[37, 0] = "popup.text";
			Program.text[38, 0] = "popup.gui.popup.error_username";
			Program.text[39, 0] = "popup.gui.popup.error_choose_project";
			Program.text[40, 0] = "popup.gui.popup.cancel_print";
			Program.text[41, 0] = "popup.gui.popup.cancel_print_button";
			Program.text[42, 0] = "popup.gui.popup.error_send";
			Program.text[43, 0] = "popup.gui.popup.error_send_caption";
			Program.text[44, 0] = "popup.gui.popup.error_user_data";
			Program.text[45, 0] = "popup.gui.popup.search";
			Program.text[46, 0] = "popup.gui.popup.controls.chk_teamprint";
			Program.text[47, 0] = "popup.gui.popup.controls.btn_cancel_job";
			Program.text[48, 0] = "popup.gui.popup.controls.btn_ok";

			// The bound must equal the number of keys above, 49; a key added at row 49 is looked
			// up only if it becomes 50.
			for (int i = 0; i < 49; i++)
			{
				Program.text[i, 1] = (string)textObject[Program.text[i, 0]];
			}

			// Copies by fixed row index, e.g. row 28 (popup.status.noconnection) goes to
			// noConnection, so reordering the keys changes which string each field gets. These
			// values replace the German or English defaults set in Main.
			Program.statusDescription = Program.text[27, 1];
			Program.noConnection = Program.text[28, 1];
			Program.connection = Program.text[29, 1];
			Program.contextInfo = Program.text[30, 1];
			Program.contextExit = Program.text[31, 1];
			Program.contextSavejobs = Program.text[32, 1];
			Program.contextSavetime = Program.text[33, 1];
			Program.contextSaveuserdata = Program.text[34, 1];
			Program.balloonTitle = Program.text[35, 1];
			Program.balloonStart = Program.text[36, 1];
			Program.popuptext = Program.text[37, 1];
		}
	}
}
