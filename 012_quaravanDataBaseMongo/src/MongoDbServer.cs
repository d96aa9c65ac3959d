/*
 * Runs a local mongod child process and restarts it whenever it exits. GetInstance hands out one
 * lazily created instance. Start launches a background loop that calls StartProcess, which blocks
 * until mongod exits, then waits before the next launch. StartProcess builds the command line from
 * Config, may write a cache config file, and marks MongoDbClient as accessible. Stop sets the flag
 * that ends the loop, sends a shutdown through MongoDbClient, kills leftover processes by name
 * prefix, and clears the instance. Check polls through MongoDbClient until the database answers.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Net.Sockets;
using System.Linq;
using System.Threading;

using quaravan.Core.App;
using quaravan.DataBase.Mongo.Log;
using quaravan.ToolBox.Cloud;

#endregion

namespace quaravan.DataBase.Mongo
{
	internal sealed class MongoDbServer
    {
        #region Fields

        /// <summary>
        /// Stop and ClearInstance set this to null, so the next GetInstance returns a fresh object.
        /// </summary>
        private static MongoDbServer server;
		private string exe = Application.MongodExe;
		private string path = Application.MongoDbDirectory;
		private bool isRunning;
		/// <summary>
		/// Volatile because Stop writes it on one thread while the restart loop reads it on
		/// another.
		/// </summary>
		private volatile bool stopRequested;

		#endregion

		#region Properties

		private static Int32 RestartDelay
		{
			get { return 5000; }
		}

		private static Int32 ReportRestartDelay
		{
			get { return 30000; }
		}

		#endregion

        #region Constructor

        private MongoDbServer()
        {
        }

        #endregion


        #region Start/Stop

        public static MongoDbServer GetInstance()
        {
            if (server == null)
            {
				server = new MongoDbServer();
            }
            return server;
        }

        public static void ClearInstance()
        {
            server = null;
        }

		/// <summary>
		/// Restarts mongod until Stop is called: StartProcess blocks until the process exits,
		/// then waits RestartDelay (5 s) before the next start.
		/// </summary>
		public void Start()
		{
			// Reset here so that Start after Stop loops again.
			stopRequested = false;
			new Thread(() => 
			{
				while (!stopRequested)
				{
					try
					{
						StartProcess();

						Thread.Sleep(RestartDelay);
					}
					catch (Exception ex)
					{
						// A thrown exception skips the RestartDelay sleep, so the next attempt
						// follows at once.
						Logger.System(nameof(Start)).Error(ex);
					}
				}
			}) { Name = SmallBusiness.GetNameForThread(nameof(Start)) }.Start();
		}

        private void StartProcess()
        {
			Process process;
			int port = Config.MongoDbPort;

			try
			{
				Directory.CreateDirectory(path);

				try
				{
					// Removes a lock file left by an unclean exit; a failure to delete it is only
					// logged.
					File.Delete(System.IO.Path.Combine(path, "mongod.lock"));
				}
				catch
				{
					Logger.System(nameof(StartProcess)).Error("Could not delete mongod.lock");
				}
				var logging = string.Empty;
				if (Config.MongoDbLogging)
				{
					// With slowms=0 and profile=1, every operation is profiled and logged to the
					// file. The flag also makes LogMongoDBStart stop after one line.
					logging = "--profile=1 --slowms=0 --logpath=\"" + Application.MongoDbLog + "\" ";
				}

				string EngineConfigInFile = string.Empty;
				if (Config.MongoDbCache > 0)
				{
					var dbCacheFileContent = string.Empty;
                    dbCacheFileContent += "storage:" + Environment.NewLine;
                    dbCacheFileContent += "  wiredTiger:" + Environment.NewLine;
                    dbCacheFileContent += "    engineConfig:" + Environment.NewLine;

                    dbCacheFileContent += "      cacheSizeGB: " + Config.MongoDbCache + Environment.NewLine;

                    File.WriteAllText(System.IO.Path.Combine(path, "dbCache.cfg"), dbCacheFileContent);

                    EngineConfigInFile = "--config \"" + System.IO.Path.Combine(path, "dbCache.cfg") + "\"";
                }

				// Both blocks write the same dbCache.cfg, so if both settings are positive this
				// one overwrites it. For example, Cache=2 and CacheMegaBytes=512 leave
				// "configString : cache_size=512M" in the file.
				if (Config.MongoDbCacheMegaBytes > 0)
				{
					var dbCacheFileContent = string.Empty;
					dbCacheFileContent += "storage:" + Environment.NewLine;
					dbCacheFileContent += "  wiredTiger:" + Environment.NewLine;
					dbCacheFileContent += "    engineConfig:" + Environment.NewLine;

					dbCacheFileContent += "      configString : cache_size=" + Config.MongoDbCacheMegaBytes + "M" + Environment.NewLine;

					File.WriteAllText(System.IO.Path.Combine(path, "dbCache.cfg"), dbCacheFileContent);

					EngineConfigInFile = "--config \"" + System.IO.Path.Combine(path, "dbCache.cfg") + "\"";
				}

				process = new Process();
				// Under Mono a backslash in the path is part of a file name: the child would look for its assemblies beside the wrong folder.
				process.StartInfo.FileName = Path.DirectorySeparatorChar == '/' ? exe.Replace('\\', '/') : exe;

				var args = "--dbpath \"" + path + "\" --port " + port + " " + logging + EngineConfigInFile;
				if (!Config.CloudMode)
					args += " --bind_ip 127.0.0.1 --smallfiles";

				if (!string.IsNullOrEmpty(Config.MongoDbCustomStartParameters))
				{
					// Custom parameters replace the whole line, including dbpath, port, logging
					// and config.
					args = Config.MongoDbCustomStartParameters;
				}
				

				process.StartInfo.Arguments = args;
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.CreateNoWindow = false;
				process.StartInfo.RedirectStandardOutput = true;

				process.Start();

				isRunning = true;

				// Set once the process launches, before mongod accepts connections.
				MongoDbClient.IsAccessible = true;

				Logger.System(nameof(StartProcess)).Info("MongoDB command line: " + process.StartInfo.FileName + " " + process.StartInfo.Arguments);

				new Thread(() =>
				{
					LogMongoDBStart(process);
				})
				{
					Name = SmallBusiness.GetNameForThread(nameof(StartProcess))
				}.Start();

				Logger.System(nameof(StartProcess)).Info("START MongoDB server on Port '{0}'", port);


				// Holds the restart thread here until mongod exits.
				process.WaitForExit();

				isRunning = false;

				if (Config.CloudMode)
					ReportRestart(process.ExitCode);

			}
			catch (Exception ex)
			{
				MongoDbClient.IsAccessible = false;

				// Only an exact SocketException with error 10048 matches, because a subclass fails
				// the type comparison.
				if (typeof(SocketException) == ex.GetType() && ((SocketException)ex).ErrorCode == 10048)
				{
					Logger.System(nameof(StartProcess)).Error("Port {0} is already in use", port);
				}
				else
				{
					Logger.System(nameof(StartProcess)).Error(ex);
				}
			}
        }

        /// <summary>
        /// Runs on its own thread so the 30 s delay does not hold up the restart loop. The sender
        /// id falls back to Config.IpAddress when the startup Uid is null.
        /// </summary>
        private void ReportRestart(Int32 exitCode)
        {
			new Thread(() => 
			{
				try
				{
					Logger.System(nameof(ReportRestart)).Error($"MongoDB executable was stopped with code {exitCode}");

					Thread.Sleep(ReportRestartDelay);

					CloudManager.SendErrorMessage(CloudManager.StartupInfo.Uid ?? Config.IpAddress, $"MongoDB executable was stopped with code {exitCode}", "DataManager");
				}
				catch (Exception ex)
				{
					Logger.System(nameof(ReportRestart)).Error(ex);
				}
			})
			{
				Name = SmallBusiness.GetNameForThread(nameof(ReportRestart))
			}.Start();
		}

		/// <summary>
		/// Logs at most 24 lines of startup output, then closes the redirected stream. With
		/// MongoDbLogging on, it returns after the first line and leaves the stream open.
		/// </summary>
		private void LogMongoDBStart(Process process)
		{
			try
			{
				long i = 0;
				while (!process.StandardOutput.EndOfStream && i < 24)
				{
					Logger.System(nameof(LogMongoDBStart)).Info(process.StandardOutput.ReadLine());

					if (Config.MongoDbLogging)
						return;

					i++;
				}

				process.StandardOutput.Close();
			}
			catch (Exception ex)
			{
				Logger.System(nameof(LogMongoDBStart)).Error(ex);
			}
		}
	
		/// <summary>
		/// The flag is set first so that the loop does not relaunch mongod once the shutdown makes
		/// StartProcess return.
		/// </summary>
		public void Stop()
        {
			stopRequested = true;
			MongoDbClient.ShutDownServer();

			Thread.Sleep(1000);

			List<Process> mongodProcesses;

			{
				// The process name prefix to kill depends on ApplicationInfo.Product.Name.
				if (ApplicationInfo.Product.Name == "MOPS" + string.Empty)
				{
					mongodProcesses = Process.GetProcesses().Where(p => p.ProcessName.ToLower().StartsWith("mopsdb")).ToList();
				}
				else if (ApplicationInfo.Product.Name == "talleZo" + string.Empty)
				{
					mongodProcesses = Process.GetProcesses().Where(p => p.ProcessName.ToLower().StartsWith("docqdb")).ToList();
				}
				else
				{
					mongodProcesses = Process.GetProcesses().Where(p => p.ProcessName.ToLower().StartsWith("briritodb")).ToList();
				}
				try
				{
					// The first Kill that throws ends the ForEach, so later processes in the list
					// stay alive.
					mongodProcesses.ForEach(p => p.Kill());
				}
				catch
				{
					// not important
				}
				try
				{
					File.Delete(Path.Combine(path, "mongod.lock"));
				}
				catch
				{
					// not important
				}
				if (server != null)
				{
					server = null;
				}
			}
        }

        #endregion

        /// <summary>
        /// Same polling as CheckDbIsAccessible, but it also clears isRunning after 60 failed tries.
        /// </summary>
        public Boolean Check()
        {
            var keepTrying = true;

			var attempts = 0;

			while (keepTrying)
			{
				try
				{
					//force-evaluate IEnumerable
					var checkClient = new MongoDbClient();
					var checkDatabase = checkClient.GetDatabase();

					foreach(var item in checkDatabase.GetCollectionNames())
					{
						Logger.System(nameof(Check)).Info("DB collection found: " + item);
					}

					return true;
					
				}
				catch (Exception ex)
				{
					Logger.System(nameof(Check)).Error(ex);
				}
				Thread.Sleep(1000);
				attempts++;

				if (attempts >= 60)
				{
					Logger.System(nameof(Check)).Error("Could not connect to Mongo DB");
					isRunning = false;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns false whenever no instance exists, for example after Stop.
		/// </summary>
		public static bool IsRunning()
		{
			return (server != null && server.isRunning);
		}
	}
}
