/*
 * Boots the data manager process: it sets up TLS and configuration, reads command-line switches,
 * makes sure MongoDB is reachable, and then either runs the application in the console or hands
 * over to the Windows service host. The order matters. The config factory is registered before
 * Config is used. The database must pass its check before registry settings are copied into it. In
 * cloud mode, startup info is fetched from the cloud manager first, so the later command-line
 * overrides replace what it returned. Switches are matched case-insensitively, and any argument
 * that matches no branch is ignored without a message.
 */
using EF.DataManager.Service;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.Core.PrinterManager;
using quaravan.DataBase.Mongo;
using quaravan.DataBase.Mongo.DB;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;
using System;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Threading;

namespace EF.DataManager
{
    class Program
    {
        /// <summary>
        /// Without -noservice and outside cloud mode, Main ends in ServiceBase.Run rather than
        /// starting DataManagerApplication in this process directly.
        /// </summary>
        static void Main(string[] args)
        {
            Thread.CurrentThread.Name = SmallBusiness.GetNameForThread("Main");
            // This flag decides the final branch. It is set by -noservice and forced to true in
            // cloud mode.
            bool noService = false;
            //------------------- certificate ---------------------
            ServicePointManager.ServerCertificateValidationCallback = (RemoteCertificateValidationCallback)Delegate.Combine(ServicePointManager.ServerCertificateValidationCallback, (RemoteCertificateValidationCallback)delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
            {
                // The handler is combined with any callback already installed. For a multicast
                // delegate with a return value, only the last handler's result is used, so this
                // one decides. A certificate is accepted only when validation reported no policy
                // errors.
                return sslPolicyErrors == SslPolicyErrors.None;
            });
            // TLS 1.1 and 1.2 are OR-ed into the protocols already enabled rather than replacing
            // them. Turning off Expect100Continue makes request bodies go out without waiting for
            // a 100-Continue reply.
            ServicePointManager.SecurityProtocol = ServicePointManager.SecurityProtocol | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.Expect100Continue = false;
            DataBase.RegisterConfigFactory(new ConfigFactory());

            // Config.CloudMode is read here before any switch is parsed, and none of the switches
            // below change it.
            Log.CloudMode = Config.CloudMode;

            // Copy start configuration from registry to file if it is necessary.
            if (RegistryToDbTransfer.ConfigRegistryShouldBeCopiedToDb())
            {
                // The start configuration goes to a file here, before the database is running. The
                // copy into the database happens only after MongoDB has passed its check further
                // down.
                RegistryToDbTransfer.CopyStartRegistryConfigsToFile();
            }

            // Parameters for MongoDB if it is started in this App.
            // (When setting up in command line.)
            if (!Config.CloudMode)
            {
                // Credentials are collected across the whole loop and applied after it, so -dbuser
                // and -dbpass can come in either order. If either one is missing or empty, no
                // credentials are set.
                string user = string.Empty;
                string password = string.Empty; ;

                Console.ForegroundColor = ConsoleColor.Green;
                foreach (var arg in args)
                {
                    if (arg.ToLower() == "-noservice")
                    {
                        noService = true;
                        Console.WriteLine(arg);
                    }
                    else if (arg.ToLower() == "-developmentmode")
                    {
                        Config.DevelopmentMode = true;
                        Console.WriteLine(arg);
                    }
                    else if (arg.ToLower().StartsWith("-mongodb="))
                    {
                        // The split is on every '=' with empty entries removed. A value that
                        // contains '=' therefore yields more than two parts, and the switch is
                        // ignored; so is one with nothing after the '='. The same rule holds for
                        // every switch in this loop except -dbpass.
                        var splits = arg.Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        if (splits.Length == 2)
                        {
                            var server = string.Empty;
                            string portStr = string.Empty;
                            // "-mongodb=dbhost:28000" gives server dbhost and port 28000.
                            // "-mongodb=dbhost" leaves portStr empty, TryParse fails, and the port
                            // falls back to 27017. "-mongodb=a:b:c" has three parts, so the whole
                            // "a:b:c" becomes the server with port 27017.
                            var split_values = splits[1].Split(":".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                            if (split_values.Length == 2)
                            {
                                server = split_values[0];
                                portStr = split_values[1];
                            }
                            else
                            {
                                server = splits[1];
                            }

                            int port;
                            if (!int.TryParse(portStr, out port))
                            {
                                port = 27017;
                            }
                            
                            MongoDbClient.SetServerAddress(server, port);
                            Console.WriteLine(arg);
                        }
                    }
                    else if (arg.ToLower().StartsWith("-dbport="))
                    {
                        var splits = arg.Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        if (splits.Length == 2)
                        {
                            // int.Parse throws on a non-numeric value, and nothing in Main catches
                            // it at this point, so startup ends with that exception.
                            Config.MongoDbPort = int.Parse(splits[1]);
                            Console.WriteLine(arg);
                        }
                    }
                    else if (arg.ToLower().StartsWith("-dbuser="))
                    {
                        var splits = arg.Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        if (splits.Length == 2)
                        {
                            user = splits[1];
                            Console.WriteLine(arg);
                        }
                    }
                    else if (arg.ToLower().StartsWith("-dbpass="))
                    {
                        // The split is limited to two parts, so a password containing '=' keeps
                        // its tail: "-dbpass=ab=c" gives "ab=c". Empty entries are kept, so
                        // "-dbpass=" yields an empty password, and SetCredentials is then skipped.
                        // Only the switch name is echoed, with the value masked.
                        var splits = arg.Split("=".ToCharArray(), 2);
                        if (splits.Length == 2)
                        {
                            password = splits[1];
                            Console.WriteLine(splits[0] + "=*****");
                        }
                    }
                    else if (arg.ToLower() == "-dblogging")
                    {
                        Config.MongoDbLogging = true;
                        Console.WriteLine(arg);
                    }
                    else if (arg.ToLower().StartsWith("-dbcache="))
                    {
                        var splits = arg.Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        if (splits.Length == 2)
                        {
                            // Same parsing as -dbport: a non-numeric size throws from int.Parse.
                            Config.MongoDbCache = int.Parse(splits[1]);
                            Console.WriteLine(arg);
                        }
                    }
                    else if (arg.ToLower().StartsWith("-dbcustomstartparam="))
                    {
                        var splits = arg.Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        if (splits.Length == 2)
                        {
                            Config.MongoDbCustomStartParameters = splits[1];
                            Console.WriteLine(arg);
                        }
                    }
                }
                // Restores the normal console colour after the echoed switches.
                Console.ForegroundColor = ConsoleColor.Gray;

                if (!String.IsNullOrEmpty(user) && !String.IsNullOrEmpty(password))
                {
                    MongoDbClient.SetCredentials(user, password);
                }
            }

			// Start and check MongoDB.
			if (Config.StartMongoDB)
			{
				// Starting the server is optional, but the check below runs either way. With
				// StartMongoDB off, a server already running elsewhere can still be used.
				MongoDbServer.GetInstance().Start();
			}
			else
			{
				Logger.System().Info("MongoDB not started. (StartMongoDB=0)");
			}

			// If the check fails, the process exits with a non-zero code before any application or
			// service starts.
			if (!MongoDbServer.GetInstance().Check())
			{
				// MongoDB is not accessible.
				Environment.Exit(11088);
			}
			// Set here to true after successful check.
			// (To accept according events.)
			MongoDbClient.IsAccessible = true;

            // Copy registry data to database only once.
            if (RegistryToDbTransfer.ConfigRegistryShouldBeCopiedToDb())
            {
                // The same condition is tested a second time. The file copy above could run
                // without a database, but this copy needs the verified connection.
                // MarkRegistryAsCopied runs only after CopyRegistryConfigsToDb returns, so an
                // exception from the copy leaves the mark unset.
                RegistryToDbTransfer.CopyRegistryConfigsToDb();

                RegistryToDbTransfer.MarkRegistryAsCopied();
            }

            // Cloud parameters.
            if (Config.CloudMode)
            {
                // The values of -onetimepassword and -dbpass are masked, keeping only the text
                // before the first '='. Every other argument is logged exactly as given.
                Logger.System().Info("Application was started in CLOUD MODE. Command line parameters: " + String.Join(", ", args.Select(a => a.ToLower().StartsWith("-onetimepassword=") || a.ToLower().StartsWith("-dbpass=") ? a.Split('=')[0] + "=*****" : a)));

                // Cloud mode always takes the console branch at the end, whatever the switches
                // say.
                noService = true;

                // If no -uid= switch is given, uid stays empty and is passed to UpdateStartupInfo
                // that way.
                string uid = string.Empty;
                Console.ForegroundColor = ConsoleColor.Green;
                foreach (var arg in args)
                {
                    if (arg.ToLower().StartsWith("-uid="))
                    {
                        var splits = arg.Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        if (splits.Length == 2)
                        {
                            uid = splits[1];
                            Console.WriteLine(arg);
                        }
                    }
                    else if (arg.ToLower().StartsWith("-onetimepassword="))
                    {
                        // Unlike -dbpass, this splits on every '=' and drops empty entries. A
                        // one-time password containing '=' is therefore skipped, and
                        // Config.OneTimePassword keeps its earlier value.
                        var splits = arg.Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        if (splits.Length == 2)
                        {
                            Config.OneTimePassword = splits[1];
                            Console.WriteLine(splits[0] + "=*****");
                        }
                    }
                    else if (arg.ToLower().StartsWith("-localcloudmode"))
                    {
                        // This is a prefix match, so any argument starting with -localcloudmode
                        // also points the cloud manager at the loopback address on port 11180.
                        Config.LocalCloudMode = true;
                        CloudManager.CloudManagerUrl = "http://127.0.0.1:11180";
                        Console.WriteLine(arg);
                    }
                    else if (arg.ToLower().StartsWith("-developmentmode"))
                    {
                        // Prefix match here, while the non-cloud loop needs an exact
                        // "-developmentmode".
                        Config.DevelopmentMode = true;
                        Console.WriteLine(arg);
                    }
                    else if (arg.ToLower() == "-issmallbusinesshost")
                    {
						// This flag later chooses between time-zone handling and placeholder-uid
						// setup, the extra host callbacks, and which Start method runs.
						CloudManager.StartupInfo.IsSmallBusinessHost = true;
                    }
                }

                // Time zone.
                if (!CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    // The zone changes only when the OS zone differs from Config.CloudTimeZone. On
                    // a host reporting "UTC", the configured zone is applied through
                    // CloudTimeZones. Any other OS zone overwrites the configured value, so on
                    // such hosts the OS zone wins.
                    string osTimeZone = TimeZoneInfo.Local.Id;
                    if (osTimeZone != Config.CloudTimeZone)
                    {
						if (osTimeZone == "UTC")
						{
							// Set an own representation of Windows timezone.
							CloudTimeZones.SetCloudTimeZone(Config.CloudTimeZone);

							Logger.System().Info("Cloud time zone is: " + Config.CloudTimeZone + ". Display name: " + CloudTimeZones.GetTimeZoneName(Config.CloudTimeZone));
						}
						else
				        {
							// Use the native time zone of the operating system.
							Config.CloudTimeZone = osTimeZone;
				        }
					}
                }
                else
				{
					// Initialize with the system uid until the real uid is known.
					SmallBusiness.StaticUid = "bririTo.system";
					// The placeholder uid lets configuration be initialised before the cloud
					// manager supplies the real one. The callback registered next replaces it.
					ConfigFactory.InitSmallBusiness("bririTo.system");

					// Store this method.
					// After otp has been received uid is here and init is done with it.
					CloudManager.RegisterMethodForSettingOtpFromConfig((startupInfoData) =>
				    {
						// Runs when the cloud manager hands over startup data: it switches the
						// static uid and configuration to the delivered uid, then returns the
						// command-line one-time password in Otp. Exceptions are swallowed, so
						// steps that already ran stay in effect and Otp may stay unset.
						try
						{
							SmallBusiness.StaticUid = startupInfoData.Uid;
							ConfigFactory.InitSmallBusiness(startupInfoData.Uid);

							startupInfoData.Otp = Config.OneTimePassword;
						}
						catch { }
					});
				}

				// The log lines around the first UpdateStartupInfo call carry a host-mode suffix
				// only when the host flag is set.
				Logger.System().Info("UpdateStartupInfo --> firstStart " + (CloudManager.StartupInfo.IsSmallBusinessHost ? "SmallBusinessHost" : ""));
                Console.ForegroundColor = ConsoleColor.Gray;

                // Set language.
                CloudManager.StartupInfo.Lang = Languages.English;

				// Retrieve startup info from cloud manager.
				CloudManager.UpdateStartupInfo(true, uid, Config.OneTimePassword);
				Logger.System().Info("UpdateStartupInfo --> firstStart done " + (CloudManager.StartupInfo.IsSmallBusinessHost ? "SmallBusinessHost" : ""));

				// Set specific settings from StartupInfo.
				if (CloudManager.StartupInfo.IsSmallBusinessHost)
				{
					// Init directory structure for logging.
					Log.Instance.InitLogDirsForSmallBusiness();
				}

				// Set MongoDB cache size from startup info.
				if (CloudManager.StartupInfo.MongoDbCacheMegaBytes > 0)
                {
                    // Applied only for a positive size from the startup info; zero or a negative
                    // value leaves the cache setting untouched.
                    MongoDbClient.SetWiredTigerEngineRuntimeConfigCacheSizeMB(CloudManager.StartupInfo.MongoDbCacheMegaBytes);
                }

				// Prepare functionality for SmallBusiness.
				if (CloudManager.StartupInfo.IsSmallBusinessHost)
				{
					// These two handlers are registered only on a host. Each catches all
					// exceptions, so a failure never leaves the callback.
					CloudManager.RegisterMethodForInittingSmallBusiness((startupInfoData) =>
					{
						try
						{
							// Starts a new DataManagerApplication for the uid carried in the
							// delivered startup data.
							new DataManagerApplication().StartSmallBusiness(startupInfoData.Uid);
						}
						catch { }
					});

					CloudManager.SubscribeToUpdateStartupInfo(() =>
					{
						try
						{
							// Update startup info in the printer manager of the local host.
							IMonitor monitor = DataBase.MonitorFactory.FindByIP(DataBase.MonitorFactory.LocalHostIp);
							// If no monitor matches the local host address, nothing is sent to a
							// printer manager.
							if (monitor != null)
							{
								new PrinterManagerConnector(monitor.IpAddress, monitor.Port).SetStartupInfo(CloudManager.StartupInfo);
							}
						}
						catch { }
					});
				}

				// With the following not standardized parameters you can overwrite values from cloud (e.g. for debugging).
				Console.ForegroundColor = ConsoleColor.Green;
                // These overrides run after UpdateStartupInfo, so their values replace the ones it
                // fetched.
                foreach (var arg in args)
                {
                    if (arg.ToLower().StartsWith("-azurebaseurl="))
                    {
                        var splits = arg.Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        if (splits.Length == 2)
                        {
							CloudManager.StartupInfo.BaseUrl = splits[1];
                            Console.WriteLine(arg);
                        }
                    }
                    else if (arg.ToLower() == "-azureusenossl")
                    {
						// Exact match, unlike the prefix-matched overrides on either side.
						CloudManager.StartupInfo.UseSsl = false;
						Console.WriteLine(arg);
                    }
                    else if (arg.ToLower().StartsWith("-azure_ldap_ssl_port="))
                    {
						var splits = arg.Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
						if (splits.Length == 2)
						{
							// int.Parse throws if the port is not numeric.
							CloudManager.StartupInfo.PortLdapSsl = int.Parse(splits[1]);
							Console.WriteLine(arg);
						}
					}
				}
				Console.ForegroundColor = ConsoleColor.Gray;
            }

            // Language checks run only when development mode is on and the process stays in the
            // console, which cloud mode always does.
            if (Config.DevelopmentMode & noService)
            {
                Text.CheckLanguages(null);
            }

            // Add up StartCount.
            Config.ServerStarts++;

            // Store time of this starting.
            Config.ServerStartTime = DateTime.Now;

            // The "Cloud Mode" note holds because cloud mode forces noService to true.
            if (noService) // or Cloud Mode
            {
                // A pointer size of 8 bytes means a 64-bit process. The value only feeds the
                // "(x64)" or "(x86)" tag in the banners.
                bool x64 = IntPtr.Size == 8;
                string debugMode = string.Empty;
                string networkMode = string.Empty;
                // networkMode appears only in the cloud-mode variant of the second product's
                // banner.
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    networkMode = " SmallBusiness ";
                }
                // Always "RELEASE"; no other value is assigned anywhere.
                debugMode = "RELEASE";

                try
                {
                    if (CloudManager.StartupInfo.IsSmallBusinessHost)
                    {
                        // Host mode starts without a uid. The real uid arrives later through the
                        // callbacks registered in the cloud block.
                        new DataManagerApplication().StartSmallBusiness();
                    }
                    else
                    {
                        new DataManagerApplication().Start();
                    }

                    // The banner only announces the start. It is chosen by product, and one
                    // product has separate cloud and local variants.
                    if (Application.CSProduct == CSProduct.MOPS)
                    {
                        Console.WriteLine();
                        Console.ForegroundColor = ConsoleColor.Blue;
                        Console.WriteLine("           __   __      ______    _______    ______");
                        Console.ForegroundColor = ConsoleColor.Blue;
                        Console.WriteLine("         /   |/    |  /  __   \\  /  __   / /  ____/");
                        Console.ForegroundColor = ConsoleColor.Blue;
                        Console.WriteLine("        /  /\\__/|  | /  /__/  / /  _____/  ____  ");
                        Console.ForegroundColor = ConsoleColor.Blue;
                        Console.WriteLine("       /__/     |__| \\_______/ /__/      /______/   v" + Application.PackageVersion + Application.PackageVersionSuffix + (x64 ? " (x64)" : " (x86)") + " " + debugMode + " started.");
                        Console.WriteLine();
                        Console.WriteLine();
                        Console.ForegroundColor = ConsoleColor.Gray;
                    }
                    else if (Application.CSProduct == CSProduct.BRIRITO && Config.CloudMode)
                    {
                        Console.WriteLine();
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.WriteLine("                   ________  __   __   ____ _      __    _______   ____  __  _____");
                        Console.ForegroundColor = ConsoleColor.DarkRed;
                        Console.WriteLine("          ___ ____/ __/ __ \\/ /  / /  / __ \\ | /| / /   / ___/ /  / __ \\/ / / / _ \\");
                        Console.ForegroundColor = ConsoleColor.DarkMagenta;
                        Console.WriteLine("         / -_)___/ _// /_/ / /__/ /__/ /_/ / |/ |/ /   / /__/ /__/ /_/ / /_/ / // /");
                        Console.ForegroundColor = ConsoleColor.Magenta;
                        Console.WriteLine("         \\__/   /_/  \\____/____/____/\\____/|__/|__/    \\___/____/\\____/\\____/____/    v" + Application.PackageVersion + Application.PackageVersionSuffix + (x64 ? " (x64)" : " (x86)") + " " + debugMode + networkMode + " started.");
                        Console.WriteLine();
                        Console.ForegroundColor = ConsoleColor.Gray;
                    }
                    else if (Application.CSProduct == CSProduct.BRIRITO)
                    {
                        Console.WriteLine();
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.WriteLine("                   ________  __   __   ____ _      __");
                        Console.ForegroundColor = ConsoleColor.DarkRed;
                        Console.WriteLine("          ___ ____/ __/ __ \\/ /  / /  / __ \\ | /| / /");
                        Console.ForegroundColor = ConsoleColor.DarkMagenta;
                        Console.WriteLine("         / -_)___/ _// /_/ / /__/ /__/ /_/ / |/ |/ /");
                        Console.ForegroundColor = ConsoleColor.Magenta;
                        Console.WriteLine("         \\__/   /_/  \\____/____/____/\\____/|__/|__/   v" + Application.PackageVersion + Application.PackageVersionSuffix + (x64 ? " (x64)" : " (x86)") + " " + debugMode + " started.");
                        Console.WriteLine();
                        Console.ForegroundColor = ConsoleColor.Gray;
                    }
                    else
                    {
                        Console.WriteLine();
                        Console.ForegroundColor = ConsoleColor.DarkGreen;
                        Console.WriteLine("              __            ____      _____                          ");
                        Console.ForegroundColor = ConsoleColor.Green;
                        Console.WriteLine("         ____/ /___  _____ / __ \\    / ___/___  ______   _____  _____");
                        Console.ForegroundColor = ConsoleColor.Blue;
                        Console.WriteLine("        / __  / __ \\/ ___// / / /    \\__ \\/ _ \\/ ___/ | / / _ \\/ ___/");
                        Console.ForegroundColor = ConsoleColor.DarkBlue;
                        Console.WriteLine("       / /_/ / /_/ / /___/ /_/ /    ___/ /  __/ /   | |/ /  __/ /    ");
                        Console.ForegroundColor = ConsoleColor.DarkYellow;
                        Console.WriteLine("       \\__,_/\\____/\\___(_)___\\_\\   /____/\\___/_/    |___/\\___/_/     v" + Application.PackageVersion + Application.PackageVersionSuffix + (x64 ? " (x64)" : " (x86)") + " " + debugMode + " started.");
                        Console.ForegroundColor = ConsoleColor.Gray;
                        Console.WriteLine();
                        Console.ForegroundColor = ConsoleColor.Gray;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from starting the application or printing the banner is shown
                    // here. The process then waits for a key so the console stays open to read it.
                    Console.WriteLine("main: " + ex);
                    Console.ReadKey();
                }
            }
            else
            {
                // Runs only outside cloud mode without -noservice, and blocks while the service
                // control manager drives DataManagerService.
                ServiceBase.Run(new ServiceBase[] { new DataManagerService() });
            }
        }
    }
}
