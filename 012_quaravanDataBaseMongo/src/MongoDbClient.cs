/*
 * Keeps MongoDB connection settings in static state with two copies: shared fields, and
 * [ThreadStatic] fields that each thread sees separately. The OneThreaded flag chooses which copy
 * every property reads and writes. GetDatabase builds a MongoDatabase from the current address,
 * credentials and database name on first use and caches it. So SetServerAddress and SetCredentials
 * must run before the first GetDatabase on the same storage. The admin helpers open their own
 * client to the admin database, without credentials, to change server parameters or shut the
 * server down. CheckDbIsAccessible polls until a collection listing succeeds.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Threading;

using MongoDB.Driver;

using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.ToolBox;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Logger;

#endregion

namespace quaravan.DataBase.Mongo
{
	public sealed class MongoDbClient
	{
		#region Fields

		/// <summary>
		/// Flipping this flag copies no values: the other storage keeps whatever it held, which on
		/// a fresh thread is the default.
		/// </summary>
		public static bool OneThreaded { get; set; } = false;

		private static bool isAccessible = false;
		/// <summary>
		/// A [ThreadStatic] initializer runs only on the thread that triggers static
		/// initialization. On any other thread these fields start as false or null until something
		/// sets them.
		/// </summary>
		[ThreadStatic] private static bool isAccessibleOneThreaded = false;

		private static MongoServerAddress serverAddress = new MongoServerAddress("127.0.0.1", Config.MongoDbPort);
		[ThreadStatic] private static MongoServerAddress serverAddressOneThreaded = new MongoServerAddress("127.0.0.1", Config.MongoDbPort);

		private static IEnumerable<MongoCredential> credentials = null;
		[ThreadStatic] private static IEnumerable<MongoCredential> credentialsOneThreaded = null;

		private static MongoDatabase db = null;
		[ThreadStatic] private static MongoDatabase dbOneThreaded = null;

		private static string DatabaseName = ApplicationInfo.Product.Name.ToLower();
		[ThreadStatic] private static string DatabaseNameOneThreaded = null;

		#endregion

		#region Properties

		public static bool IsAccessible
		{
			get { return OneThreaded ? isAccessibleOneThreaded : isAccessible; }
			set { if (OneThreaded) isAccessibleOneThreaded = value; else isAccessible = value; }
		}

		private static MongoServerAddress ServerAddress
		{
			get { return OneThreaded ? serverAddressOneThreaded : serverAddress; }
			set { if (OneThreaded) serverAddressOneThreaded = value; else serverAddress = value; }
		}

		private static IEnumerable<MongoCredential> Credentials
		{
			get { return OneThreaded ? credentialsOneThreaded : credentials; }
			set { if (OneThreaded) credentialsOneThreaded = value; else credentials = value; }
		}

		private static MongoDatabase Db
		{
			get { return OneThreaded ? dbOneThreaded : db; }
			set { if (OneThreaded) dbOneThreaded = value; else db = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// The database name changes only in OneThreaded mode. For example, a DatabaseName of "app"
		/// and a uid of "x1" give "app_x1", and a null or empty uid gives "app". Db is not reset
		/// here, so the new address or name has no effect once a database is cached.
		/// </summary>
		public static void SetServerAddress(string host, int port, string smallBusinessUid=null)
		{
			ServerAddress = new MongoServerAddress(host, port);
			if (OneThreaded)
			{
				if (!string.IsNullOrEmpty(smallBusinessUid))
					DatabaseNameOneThreaded = $"{DatabaseName}_{smallBusinessUid}";
				else
					DatabaseNameOneThreaded = DatabaseName;
			}
		}

		/// <summary>
		/// The credential authenticates against the shared DatabaseName with MONGODB-CR, even when
		/// the per-thread name differs.
		/// </summary>
		public static void SetCredentials(string dbuser, string dbpass)
		{
			Credentials = new[] { MongoCredential.CreateMongoCRCredential(DatabaseName, dbuser, dbpass) };
		}

		/// <summary>
		/// On a small-business host the call is handed off entirely, so no lock wait or caching
		/// takes place.
		/// </summary>
		public MongoDatabase GetDatabase(string smallBusinessUid=null) 
		{
			if (CloudManager.StartupInfo.IsSmallBusinessHost)
				return ToolBox.Cloud.SmallBusiness.GetDatabase(smallBusinessUid);

			// Polls every 500 ms while GetLock returns true, and has no timeout.
			while (Core.DB.DataBase.GetLock())
				Thread.Sleep(500);

			// Built once per storage copy and then reused, so later address or credential changes
			// are ignored.
			if (Db is null)
			{
				var settings = new MongoClientSettings();
				if (Credentials != null)
					settings.Credentials = Credentials;

				settings.Server = ServerAddress;
				
				var client = new MongoClient(settings);
				var server = client.GetServer();

				Db = server.GetDatabase(OneThreaded ? DatabaseNameOneThreaded : DatabaseName);
			}

			return Db;
		}

		/// <summary>
		/// Errors are logged and swallowed, so callers cannot tell whether the parameter was
		/// applied.
		/// </summary>
		public static void SetInternalQueryExecMaxBlockingSortBytes(long bytes)
		{	
			try
			{
				Logger.System(nameof(SetInternalQueryExecMaxBlockingSortBytes)).Info("Set InternalQueryExecMaxBlockingSortBytes to " + bytes);

				var settings = new MongoClientSettings();
				settings.Server = ServerAddress;

				var client = new MongoClient(settings);
				var server = client.GetServer();
				var db = server.GetDatabase("admin");

				var command = new CommandDocument
				{
					{"setParameter", 1 },
					{"internalQueryExecMaxBlockingSortBytes", bytes }
				};

				var result = db.RunCommand(command);

				Logger.System(nameof(SetInternalQueryExecMaxBlockingSortBytes)).Info("Set InternalQueryExecMaxBlockingSortBytes response " + result.Response);

				server.Disconnect();
            }
			catch(Exception ex)
            {
				Logger.System(nameof(SetInternalQueryExecMaxBlockingSortBytes)).Error("Error at Set InternalQueryExecMaxBlockingSortBytes Exception: " + ex);
			}
		}

		public static void SetWiredTigerEngineRuntimeConfigCacheSizeMB(int megaBytes)
		{
			try
			{
				Logger.System(nameof(SetWiredTigerEngineRuntimeConfigCacheSizeMB)).Info("Set wiredTigerEngineRuntimeConfig cache_size=" + megaBytes + "M");

				var settings = new MongoClientSettings();
				settings.Server = ServerAddress;

				var client = new MongoClient(settings);
				var server = client.GetServer();
				var db = server.GetDatabase("admin");

				var command = new CommandDocument
				{
					{"setParameter", 1 },
					{"wiredTigerEngineRuntimeConfig", "cache_size=" + megaBytes + "M" }
				};

				var result = db.RunCommand(command);

				Logger.System(nameof(SetWiredTigerEngineRuntimeConfigCacheSizeMB)).Info("Set wiredTigerEngineRuntimeConfig response " + result.Response);

				server.Disconnect();
			}
			catch (Exception ex)
			{
				Logger.System(nameof(SetWiredTigerEngineRuntimeConfigCacheSizeMB)).Error("Error at Set wiredTigerEngineRuntimeConfig Exception: " + ex);
			}
		}

		/// <summary>
		/// The server drops the connection when it stops, so an IOException is treated as success.
		/// If RunCommand returns normally, nothing is logged.
		/// </summary>
		public static void ShutDownServer()
		{
			try
			{
				Logger.System(nameof(ShutDownServer)).Info("ShutDownServer start");

				var settings = new MongoClientSettings();
				settings.Server = ServerAddress;

				var client = new MongoClient(settings);
				var server = client.GetServer();
				var db = server.GetDatabase("admin");

				var command = new CommandDocument
				{
					{"shutdown", 1 }
				};

				db.RunCommand(command);
			}
			catch(System.IO.IOException)
			{
				Logger.System(nameof(ShutDownServer)).Info("ShutDownServer done");
			}
			catch (Exception ex)
			{
				Logger.System(nameof(ShutDownServer)).Error("Error at ShutDownServer Exception: " + ex);
			}
		}

		/// <summary>
		/// Enumerating GetCollectionNames forces a real round trip. It makes at most 60 tries one
		/// second apart, roughly a minute, and the loop ends only through a return.
		/// </summary>
		public static bool CheckDbIsAccessible(SystemLogWriter logger)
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

					foreach (var item in checkDatabase.GetCollectionNames())
					{
						logger.Info("DB collection found: " + item);
					}

					return true;
				}
				catch (Exception ex)
				{
					logger.Error(ex);
				}
				Thread.Sleep(1000);
				attempts++;

				if (attempts >= 60)
				{
					logger.Error("Could not connect to Mongo DB");

					return false;
				}
			}
			return true;
		}

		#endregion
	}
}
