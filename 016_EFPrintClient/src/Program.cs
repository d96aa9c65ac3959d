/*
 * Starts a system-tray client that collects its settings from three sources in rising priority:
 * the executable's version-resource LegalTrademarks field, an ini file in the working directory,
 * then the command line. It localises the menu and status strings, builds the NotifyIcon and its
 * context menu, and runs a formless message loop. A worker thread finds a server, either the
 * configured address or print servers found through WMI, accepting the first one whose text
 * request succeeds. The same thread then polls for status through Status. The static fields here
 * are the shared state that Status and Text read and write: server address and port, cloud flag,
 * user and info window.
 */
using EF.PrintClient.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

namespace EF.PrintClient
{
	sealed class Program
	{
		// Verbindungszeitoutvariablen
		public static int connectionTimeout = 5000;
		/// <summary>
		/// HttpClient timeout in milliseconds for the HTTPS path in Status and Text; 100000 ms is
		/// 100 seconds.
		/// </summary>
		public static int httpTimeout = 100000;

		/// <summary>
		/// Filled by Text.PassTextsToVariables: column 0 holds lookup keys, column 1 the server's
		/// string for each key; null until the first successful text request.
		/// </summary>
		public static string[,] text;

		/// <summary>
		/// Identity sent in every status request and used by GenerateAuthString; the menu handlers
		/// below clear its credential and save-counter fields.
		/// </summary>
		public static User user = new User();

		//Is popup closable
		public static bool allowClosing;

		//IP from args or Popup.ini
		public static string argsServerIP;
		/// <summary>
		/// Reset to 0 on every successful connection in Status and Text, incremented on each
		/// status-request timeout.
		/// </summary>
		public static int missedConnections = 0;

		//Port from args or Popup.ini
		public static int argsServerPort = 11090;

		//Language Variables loaded from server
		public static string language;
		/// <summary>
		/// These defaults are overwritten in Main by language, and again by
		/// Text.PassTextsToVariables once a server answers.
		/// </summary>
		public static string statusDescription = "Status:";
		public static string connection = "Connection to server established.";
		public static string noConnection = "No connection to server.";
		public static string contextInfo = "Info";
		public static string contextExit = "Exit";
		/// <summary>
		/// {0} is a composite-format placeholder for the count.
		/// </summary>
		public static string contextSavejobs = "Don't show Pop-Up for the next {0} jobs.";
		public static string contextSavetime = "Don't show Pop-Up for the next {0} minutes.";
		public static string contextSaveuserdata = "Don't ask for user credentials.";
		public static string balloonTitle = "bririTo Pop-Up";
		public static string balloonStart = "Pop-Up started";
		public static string popuptext = "bririTo Pop-Up";

		//debug flag
		public static bool debug;

		//Cloud flag
		public static bool cloud;
		/// <summary>
		/// A server name containing this text, or the cloud flag, makes Status and Text use an
		/// HTTPS POST instead of TLS over a raw TCP connection, and makes GetValidServer keep the
		/// host name rather than replacing it with an IP.
		/// </summary>
		public const string CLOUD_DOMAIN = "printcloud.example";

		public static NotifyIcon notiIco; //Instanz vom NotifyIcon
		public static MenuItem jobTimeSave; //MenuEntry
		public static MenuItem userDataSave; //MenuEntry
		public static ContextMenu context; //Kontextmenu des NotifyIcon
		/// <summary>
		/// Reused as a build-time holder for the Info and Exit entries; each gets its handler
		/// before the field is reassigned.
		/// </summary>
		private static MenuItem item;
		public static Info infoFenster; //InfoFenster

		//Wert ob die IP vom DNS aufgelöst wurde.
		public static bool isAddressValid = false;

		/// <summary>
		/// Set only by GetValidServer after a text request succeeds; it ends the retry loop in
		/// GetValidServerAndStartThread.
		/// </summary>
		private static bool validServer;

		/// <summary>
		/// Sets TLS 1.2 process-wide on ServicePointManager; called only on the cloud path once the
		/// host name has resolved.
		/// </summary>
		public static void SetHttpSecurityProtocol()
		{
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
		}

		/// <summary>
		/// WinForms and the NotifyIcon need a single-threaded apartment on the UI thread.
		/// </summary>
		[STAThread]
		private static void Main(string[] args)
		{
			// Registered first, so that assemblies not found on disk can be loaded by
			// OnResolveAssembly from this executable's embedded resources.
			AppDomain.CurrentDomain.AssemblyResolve += OnResolveAssembly;
			try
			{
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);

				notiIco = new NotifyIcon();
				context = new ContextMenu();
				infoFenster = new Info();

				allowClosing = false;
				language = System.Globalization.CultureInfo.CurrentCulture.Name;
				// Keeps the part before the hyphen, e.g. "de-DE" becomes "de".
				language = language.Substring(0, language.IndexOf("-"));
				// The LegalTrademarks field is parsed with the same syntax as command-line
				// arguments. It is the lowest-priority source because the ini and argument loops
				// run after it.
				var versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
				//Kommandozeile einlesen falls vorhanden.
				if (!string.IsNullOrEmpty(versionInfo.LegalTrademarks))
				{
					// Tokens are split on spaces, so a value cannot contain one; e.g. "-ip=srv01
					// -port=9100 cloud" sets host, port and the cloud flag.
					foreach (var s in versionInfo.LegalTrademarks.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
					{
						if (s == "allow_closing" || s == "-allow_closing")
						{
							allowClosing = true;
						}
						if (s.StartsWith("-ip="))
						{
							argsServerIP = s.Substring("-ip=".Length);
						}
						if (s.StartsWith("-lang="))
						{
							language = s.Substring("-lang=".Length);
						}
						// A failed TryParse keeps the earlier port, e.g. "-port=abc" leaves 11090.
						if (s.StartsWith("-port=") && int.TryParse(s.Substring("-port=".Length), out int port))
						{
							argsServerPort = port;
						}
						if (s == "-debug" || s == "debug") { debug = true; }
						if (s == "-cloud" || s == "cloud") { cloud = true; }
					}
				}

				//Einstellungen direkt von Popup.ini lesen falls vorhanden. Dies geschieht damit man bei
				//Verwendung einer Softwarelösung den Aufruf nicht verändern muss sondern nur den Inhalt der
				//Datei.
				if (File.Exists("bririTo Popup.ini"))
				{
					// Relative path, so it is resolved against the current working directory. Keys
					// have no dash, and the else-if chain lets each line set one option at most;
					// any line beginning with "debug" or "cloud" switches that flag on whatever
					// follows.
					foreach(var s in File.ReadAllLines("bririTo Popup.ini"))
					{
						if (s.StartsWith("allow_closing"))
						{
							allowClosing = true;
						}
						else if (s.StartsWith("ip="))
						{
							argsServerIP = s.Substring("ip=".Length);
						}
						else if (s.StartsWith("lang="))
						{
							language = s.Substring("lang=".Length);
						}
						else if (s.StartsWith("port=") && int.TryParse(s.Substring("port=".Length), out int port))
						{
							argsServerPort = port;
						}
						else if (s.StartsWith("debug"))
						{
							debug = true;
						}
						else if (s.StartsWith("cloud"))
						{
							cloud = true;
						}
					}
				}

				// Arguments take precedence over ini file
				foreach (var s in args)
				{
					// Boolean options can only be switched on: a later source cannot clear
					// allowClosing, debug or cloud set earlier. Only ip, lang and port are
					// overridden.
					if (s == "allow_closing" || s == "-allow_closing")
					{
						allowClosing = true;
					}
					if (s.StartsWith("-ip="))
					{
						argsServerIP = s.Substring("-ip=".Length);
					}
					if (s.StartsWith("-lang="))
					{
						language = s.Substring("-lang=".Length);
					}
					if (s.StartsWith("-port=") && int.TryParse(s.Substring("-port=".Length), out int port))
					{
						argsServerPort = port;
					}
					if (s == "-debug" || s == "debug") { debug = true; }
					if (s == "-cloud" || s == "cloud") { cloud = true; }
				}

				//Wenn Sprache Deutsch dann alle Menueeinträge etc. auf Deutsch wechseln
				if (language == "de")
				{
					//Balloontipp
					statusDescription = "Status:";
					connection = "Verbindung zum Server hergestellt.";
					noConnection = "Keine Verbindung zum Server.";
					contextInfo = "Info";
					contextExit = "Beenden";
					contextSavejobs = "Pop Up für die nächsten {0} Jobs nicht anzeigen.";
					contextSavetime = "Pop Up für die nächsten {0} Minuten nicht anzeigen.";
					contextSaveuserdata = "Benutzerdaten nicht mehr abfragen.";
					balloonTitle = "bririTo Pop Up";
					balloonStart = "Pop Up gestartet";
					popuptext = "bririTo Pop Up";
				}
				else
				{
					// Same values as the field initializers; any language other than "de" shows
					// English until server texts arrive.
					statusDescription = "Status:";
					connection = "Connection to server established.";
					noConnection = "No connection to server.";
					contextInfo = "Info";
					contextExit = "Exit";
					contextSavejobs = "Don't show Pop-Up for the next {0} jobs.";
					contextSavetime = "Don't show Pop-Up for the next {0} minutes.";
					contextSaveuserdata = "Don't ask for user credentials.";
					balloonTitle = "bririTo Pop-Up";
					balloonStart = "Pop-Up started";
					popuptext = "bririTo Pop-Up";
				}

				infoFenster.addDebug("language=" + language);

				//Username und Computername für spätere Verwendung abfragen.
				try
				{
					// The empty catch leaves WindowsIdentity unchanged if the identity cannot be
					// read, and startup continues.
					WindowsIdentity identity = WindowsIdentity.GetCurrent();
					user.WindowsIdentity = identity.Name;
				}
				catch { }
				user.MachineName = Environment.MachineName;

				infoFenster.MinimizeBox = false;
				infoFenster.MaximizeBox = false;

				//Test für Infofenster
				infoFenster.addLog("");
				infoFenster.addLog("Username : " + user.WindowsIdentity);
				infoFenster.addLog("Client   : " + user.MachineName);
				infoFenster.addLog("");

				//Zeige Infofenster das immer unsichtbar im Hintergrund ist. Falls man den Titlebar mal sieht beim Minimieren
				//hat man so seine Buttons wieder ;)
				infoFenster.ShowInfoFenster();
				infoFenster.HideInfoFenster();

				// Running index, so menu order follows insertion; Exit takes the next index only
				// when closing is allowed.
				int i = 0;

				//Menueeinträge hinzufügen die vorher auf Deutsch oder Englisch geändert wurden.

				item = new MenuItem();
				item.Index = i++;
				item.Text = contextInfo;
				item.Click += new EventHandler(InfoClick);
				context.MenuItems.Add(item);

				jobTimeSave = new MenuItem();
				jobTimeSave.Index = i++;
				jobTimeSave.Text = contextSavetime;
				// Hidden from the start; clicking it resets both save counters and hides it again.
				jobTimeSave.Visible = false;
				jobTimeSave.Click += new EventHandler(JobTimeSaveExit);
				context.MenuItems.Add(jobTimeSave);

				userDataSave = new MenuItem();
				userDataSave.Index = i++;
				userDataSave.Text = contextSaveuserdata;
				userDataSave.Visible = false;
				userDataSave.Click += new EventHandler(UserDataSaveExit);
				context.MenuItems.Add(userDataSave);

				// Without allow_closing there is no Exit entry, so the tray icon cannot be closed
				// from its menu.
				if (allowClosing)
				{
					item = new MenuItem();
					item.Index = i++;
					item.Text = contextExit;
					item.Click += new EventHandler(ExitClick);
					context.MenuItems.Add(item);
				}

				//Eigenschaften des NotifyIcons

				notiIco.Icon = Product.TaskbarIcon;
				notiIco.Text = popuptext;
				notiIco.Visible = true;
				notiIco.ContextMenu = context;
				
				notiIco.BalloonTipTitle = balloonTitle;
				notiIco.DoubleClick += new EventHandler(NotifyIconDoubleClick);

				// On first start validServer is still false. Discovery runs on its own thread so
				// Application.Run can start the message loop at once and the tray icon stays
				// responsive.
				if (!validServer)
				{
					new Thread(new ThreadStart(GetValidServerAndStartThread)).Start();
				}
				// Runs without a main form, so the loop ends only through Application.Exit. Worker
				// threads reach this thread through infoFenster.Invoke.
				Application.Run();
			}
			catch (Exception ex)
			{
				// Shows the whole exception, stack trace included, for any startup failure.
				MessageBox.Show("Error while running Popup:" + Environment.NewLine + Environment.NewLine + ex);
			}
		}

		#region Function
		/// <summary>
		/// Maps a requested assembly to a manifest resource name: "Name.dll", or "culture\Name.dll"
		/// for satellite assemblies, e.g. a "de" resource assembly of Foo becomes "de\Foo.dll".
		/// Returning null lets the runtime report the load failure as usual.
		/// </summary>
		private static Assembly OnResolveAssembly(object sender, ResolveEventArgs args)
		{
			Assembly thisAssembly = Assembly.GetExecutingAssembly();
			AssemblyName assemblyName = new AssemblyName(args.Name);
			var path = assemblyName.Name + ".dll";
			if (!assemblyName.CultureInfo.Equals(System.Globalization.CultureInfo.InvariantCulture))
			{
				path = string.Format("{0}\\{1}", assemblyName.CultureInfo, path);
			}

			using (Stream stream = thisAssembly.GetManifestResourceStream(path))
			{
				if (stream == null)
					return null;

				// The whole resource is read into memory and loaded from bytes, so the loaded
				// assembly has no file location.
				byte[] assemblyRawBytes = new byte[stream.Length];
				stream.Read(assemblyRawBytes, 0, assemblyRawBytes.Length);
				return Assembly.Load(assemblyRawBytes);
			}
		}

		/// <summary>
		/// Worker-thread entry point. It retries discovery until a server answers a text request,
		/// then polls through StartAction on the same thread, so this thread lives for the rest of
		/// the program. It waits 1 s at first and 10 s between failed rounds, on top of the sleeps
		/// inside GetValidServer.
		/// </summary>
		private static void GetValidServerAndStartThread()
		{
			//Am anfang 1 Sekunde warten um eine GUI anzuzeigen.
			if (!validServer)
			{
				Thread.Sleep(1000);
			}
			while (!validServer)
			{
				try
				{
					//Server finden
					GetValidServer();
				}
				catch (Exception ex)
				{
					infoFenster.addLog("PG03 Exception: " + ex);
					Console.WriteLine(ex);
				}
				//Falls der Server nicht mit der falschen IP oder gar nicht gefunden wurde, dann 10 Sekunden warten.
				if (!validServer) { Thread.Sleep(10000); }
			}
			StartAction();
		}

		/// <summary>
		/// Polls every 3 seconds and returns only when StatusAbfragen reports true, after a popup
		/// was queued on the UI thread. An exception keeps the loop going but skips the 3-second
		/// sleep.
		/// </summary>
		public static void StartAction()
		{
			while (true)
			{
				try
				{
					if (Status.StatusAbfragen()) { break; }
					Thread.Sleep(3000);
				}
				catch (Exception ex)
				{
					infoFenster.addLog("PG04 Exception: " + ex);
					Console.WriteLine(ex);
				}
			}
		}

		/// <summary>
		/// Waits 3 seconds, then resumes polling on the calling thread, which stays blocked until
		/// the next popup.
		/// </summary>
		public static void StartActionDelay()
		{
			Thread.Sleep(3000);
			StartAction();
		}

		/// <summary>
		/// One discovery round. With a configured address it tries only that one; otherwise it asks
		/// WMI for printers with a ServerName, resolves each to its first DNS address and tries
		/// them in order. Failed rounds sleep 10 s or 60 s before returning, which spaces out the
		/// caller's retries.
		/// </summary>
		private static void GetValidServer()
		{
			//letzten Wert per default auf false setzen.
			validServer = false;
			//Wenn vorher -ip=xxx.xxx.xxx.xxx als args oder ip= im Ini vorhanden ist dann wird
			//diese IP zur Verbindung benutzt.
			if (!string.IsNullOrEmpty(argsServerIP))
			{
				try
				{
					//Eine IP wurde angegeben, dann eine Verbindung herstellen zur IP.
					//Falls es keine IP, sondern ein DNS-Name ist dann muss der DNS-Name in eine IP aufgelöst werden.
					//Für diesen auflösungsprozess sind true/false variablen notwendig.
					if (IPAddress.TryParse(argsServerIP, out IPAddress addr))
					{
						//Es ist eine IP in der Eingabe. Also keine weitere Verarbeitung nötig.
						infoFenster.addLog("Args IP is ip OK. " + addr);
						// Stores the parsed address in IPAddress.ToString form.
						argsServerIP = addr.ToString();
						isAddressValid = true;
					}
					else
					{
						//Es handelt sich um einen DNS-Namen. Diesen in eine IP auflösen.
						infoFenster.addLog("Args IP not an IP. " + argsServerIP);
						// GetHostEntry throws for an unknown name; that is caught below as PG01
						// and leaves validServer false.
						var hostEntry = Dns.GetHostEntry(argsServerIP);

						// Status and Text build the HTTPS URL from argsServerIP, so cloud hosts
						// keep their name. Other names are replaced by their first resolved
						// address.
						if (argsServerIP.Contains(CLOUD_DOMAIN) || cloud)
						{
							if (hostEntry.AddressList.Length != 0)
							{
								SetHttpSecurityProtocol();

								isAddressValid = true;
							}
						}
						else
						{
							if (hostEntry.AddressList.Length != 0)
							{
								var ip = hostEntry.AddressList[0];
								infoFenster.addLog("Args IP not an IP. Resolved IP - " + ip);
								// From now on argsServerIP holds an IP literal, so later rounds
								// skip DNS.
								argsServerIP = ip.ToString();
								isAddressValid = true;
							}
						}
					}

					infoFenster.addLog("Trying to connect to server " + argsServerIP + ":" + argsServerPort + " ...");

					// The text request is both the connectivity test and the load of localised
					// strings.
					if (Text.TextAbfragen())
					{
						infoFenster.addLog(connection);
						infoFenster.Connection = true;
						validServer = true;
						Thread.Sleep(1000);
						infoFenster.HideInfoFenster();
					}
					else
					{
						infoFenster.Connection = false;
						// On the TCP path a failed round costs up to 5 s connect timeout, 10 s
						// here and 10 s in the caller, about 25 s between attempts.
						Thread.Sleep(10000);
					}
				}
				catch (Exception ex)
				{
					infoFenster.addLog("PG01 Exception: " + ex);
					Console.WriteLine(ex);
				}
			}
			else
			{
				//Wenn keine IP angegeben wurde muss per WMI ein Drucker mit Netzwerkabfrage gesucht werden. Aus diesem Durcker wird
				//die IP des Servers extrahiert. Funktioniert nur unter WIN2008 (VISTA) und höher.
				infoFenster.addLog("Searching for print servers ...");
				infoFenster.addLog("");

				List<IPAddress> servers = new List<IPAddress>();

				// Win32_Printer's ServerName is null for locally controlled printers, so only
				// printers shared from another machine give a candidate.
				ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Printer");
				infoFenster.addDebug("ManagementObjectSearcher Object created");

				if (searcher == null) { infoFenster.addLog("Error: ManagementObjectSearcher == null"); }

				//Alle gefundenen Drucker anzeigen
				try
				{
					foreach (ManagementObject queryObj in searcher.Get())
					{
						try
						{
							if (queryObj["ServerName"] != null)
							{
								string host = queryObj["ServerName"].ToString();
								infoFenster.addDebug("host=" + host);
								//Servername vom WMI ergänzen um die Checks. WMI liefert \\\\Server wobei nur \\Server laufen.
								var hostAddress = Dns.GetHostEntry(host.Substring(2)).AddressList[0];
								string ipString = hostAddress.ToString();
								infoFenster.addDebug("ipString=" + ipString);
								var ip = IPAddress.Parse(ipString);
								// Several printers on the same server give a single candidate.
								if (!servers.Contains(ip))
								{
									servers.Add(IPAddress.Parse(ipString));
									infoFenster.addLog("Found print server: " + ipString + " (" + host + ")");
								}
								isAddressValid = true;
							}
						}
						catch (Exception ex)
						{
							infoFenster.addLog("PG02 Exception: " + ex.Message);
							Console.WriteLine(ex);
						}
					}
				}
				catch (Exception ex)
				{
					infoFenster.addLog("Can't find print servers. Error:" + ex.Message);
					infoFenster.addDebug(ex.ToString());
				}

				infoFenster.addLog("");

				//Für alle gefundenen Server versuchen eine Verbindung herzustellen. Erster lauffähiger Server gewinnt!
				foreach (var server in servers)
				{
					// argsServerIP is overwritten because Text reads it. After a failed round it
					// still holds the last candidate, so the next round takes the
					// configured-address branch instead of scanning WMI again.
					argsServerIP = server.ToString();
					infoFenster.addLog("Trying to connect to server " + argsServerIP + ":" + argsServerPort + " ...");
					if (Text.TextAbfragen())
					{
						infoFenster.addLog(connection);
						infoFenster.Connection = true;
						validServer = true;

						Thread.Sleep(3000);

						infoFenster.HideInfoFenster();
						return;
					}
					else
					{
						infoFenster.addLog(noConnection);
						infoFenster.addLog("");
					}
				}

				// Both branches clear Connection; only the log differs.
				if (servers.Count == 0)
				{
					infoFenster.addLog("No print servers found.");
					infoFenster.Connection = false;
				}
				else
				{
					infoFenster.Connection = false;
				}
				infoFenster.addLog("");
				infoFenster.addLog("Will try again in 5 minutes ...");
				// Pauses 60 s before returning; the caller adds another 10 s.
				Thread.Sleep(60000);
				infoFenster.addLog("");
			}
		}
		#endregion

		#region MenuEvents
		// Handle Exit button and quit application

		private static void ExitClick(object sender, EventArgs e)
		{
			//Icon aus dem System-Tray löschen
			notiIco.Dispose();
			//Programmbeenden
			Application.Exit();
			// Application.Exit ends only the message loop. The discovery and polling thread is a
			// foreground thread and would keep the process alive, so Environment.Exit ends it.
			Environment.Exit(0);
		}

		private static void InfoClick(object sender, EventArgs e)
		{
			infoFenster.ShowInfoFenster();
		}

		/// <summary>
		/// Forgets stored credentials: unchecks the entry, blanks Username and Password, and hides
		/// the entry again.
		/// </summary>
		private static void UserDataSaveExit(object sender, EventArgs e)
		{
			//Benutzerauabfrage nicht mehr durchführen.
			userDataSave.Checked = false;

			//Login Daten löschen.
			user.Username = "";
			user.Password = "";

			userDataSave.Visible = false;
		}

		// Handle save jobs/time button
		private static void JobTimeSaveExit(object sender, EventArgs e)
		{
			// Zeroes both SaveJobs and SaveTime, whichever one was active.
			jobTimeSave.Checked = false;
			user.SaveJobs = 0;
			user.SaveTime = 0;
			jobTimeSave.Visible = false;
		}

		// Activate menu on double click
		private static void NotifyIconDoubleClick(object sender, EventArgs e)
		{
			infoFenster.ShowInfoFenster();
		}
		#endregion

		#region Helper functions
		public static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			//Immer das Serverzertifikat akzeptieren.
			return true;
		}

		public static string GenerateAuthString()
		{
			// Joins identity and machine name with the character of code point 2, e.g. identity,
			// then U+0002, then "PC01".
			return user.WindowsIdentity + Char.ConvertFromUtf32(2) + user.MachineName;
		}
		#endregion

		public static class Product
		{
			public const string CompileName = "bririTo";

			/// <summary>
			/// Loaded from resources when Product is first used, which happens in Main when the
			/// tray icon is set.
			/// </summary>
			public static Icon TaskbarIcon = Resources.e_FOLLOW_taskbar;
			public static Image ProductLogo = Resources.bririTo_logo;
		}
	}
}
