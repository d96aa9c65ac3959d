/*
 * Holds process-wide MongoDB connection settings and hands out a cached database handle named
 * after the lowercased product name. When the startup info marks a small business host, it hands
 * the request to SmallBusiness instead. Address and credentials are static and are read only when
 * the handle is built, so set them before the first GetDatabase call. The admin helpers open their
 * own short-lived client against the same address, and CheckDbIsAccessible polls GetDatabase until
 * a collection listing succeeds.
 */
using quaravan.ToolBox.Cloud;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace quaravan.PrinterManager.DB
{
    internal class MongoDbClient
    {
        public static bool IsAccessible { get; set; } = false;
        public static MongoServerAddress ServerAddress { get; private set; } = new MongoServerAddress("127.0.0.1", 11088);
        public static IEnumerable<MongoCredential> Credentials { get; private set; } = null;
        internal static void SetServerAddress(string host, int port)
        {
            ServerAddress = new MongoServerAddress(host, port);
        }
        internal static void SetCredentials(string dbuser, string dbpass)
        {
            // The credential is bound to DatabaseName as it is at the time of this call;
            // GetDatabase later recomputes the name but does not rebuild this list.
            Credentials = new List<MongoCredential>() { MongoCredential.CreateMongoCRCredential(DatabaseName, dbuser, dbpass) };
        }
        private static string DatabaseName = ApplicationInfo.Product.Name.ToLower();
        private static string OldDatabaseName = "";
        private static MongoDatabase db = null;
        internal static MongoDatabase GetDatabase(string smallBusinessUid = null)
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
                return SmallBusiness.GetDatabase(smallBusinessUid);

            // Blocks while DataBase.GetLock() returns true, checking every 500 ms, with no time
            // limit.
            while (DataBase.GetLock())
                Thread.Sleep(500);

            DatabaseName = ApplicationInfo.Product.Name.ToLower();

            // The first call only records the name; a later change of product name drops the
            // cached handle so the next step opens the newly named database.
            if (OldDatabaseName == "")
                OldDatabaseName = DatabaseName;
            else
                if (OldDatabaseName != DatabaseName)
                {
                    db = null;
                    OldDatabaseName = DatabaseName;
                }

            // The handle is rebuilt only when null, so a changed ServerAddress or Credentials
            // takes effect only after the database name changes.
            if (db == null)
            {

                MongoClientSettings mongoclientsettings = new MongoClientSettings();
                if (Credentials != null)
                    mongoclientsettings.Credentials = Credentials;
                mongoclientsettings.Server = ServerAddress;
                db = new MongoClient(mongoclientsettings).GetServer().GetDatabase(DatabaseName);
            }
            return db;
        }

        public static void SetInternalQueryExecMaxBlockingSortBytes(long bytes)
        {
            try
            {
                Log.Logger.System().Info("Set InternalQueryExecMaxBlockingSortBytes to " + bytes.ToString());
                MongoClientSettings mongoclientsettings = new MongoClientSettings();
                mongoclientsettings.Server = ServerAddress;
                // This client gets only the address, not Credentials.
                var dbserver = new MongoClient(mongoclientsettings).GetServer();
                var admin = dbserver.GetDatabase("admin");
                var command = new CommandDocument { { "setParameter", 1 }, { "internalQueryExecMaxBlockingSortBytes", bytes } };
                CommandResult result = admin.RunCommand(command);
                Log.Logger.System().Info("Set InternalQueryExecMaxBlockingSortBytes response " + result.Response.ToString());
                dbserver.Disconnect();
            }
            catch (Exception ex)
            {
                Log.Logger.System().Error("Error at Set InternalQueryExecMaxBlockingSortBytes Exception: " + ex);
            }
        }

        public static void ShutDownServer()
        {
            try
            {
                Log.Logger.System().Info("ShutDownServer start");
                MongoClientSettings mongoclientsettings = new MongoClientSettings();
                mongoclientsettings.Server = ServerAddress;
                var dbserver = new MongoClient(mongoclientsettings).GetServer();
                var admin = dbserver.GetDatabase("admin");
                var command = new CommandDocument { { "shutdown", 1 } };
                admin.RunCommand(command);
            }
            catch (IOException)
            {
                // An IOException is logged as completion, as the server ends the connection while
                // it shuts down; other errors are logged, not thrown.
                Log.Logger.System().Info("ShutDownServer done");
            }
            catch (Exception ex)
            {
                Log.Logger.System().Error("Error at ShutDownServer Exception: " + ex);
            }
        }

        /// <summary>
        /// Tries up to 60 times, one second apart: a listing that succeeds returns true at once,
        /// and after the 60th failure, roughly 60 seconds in, it logs and returns false.
        /// </summary>
        public static bool CheckDbIsAccessible()
        {
            bool Keeplooping = true;
            int counter = 0;
            while (Keeplooping)
            {
                try
                {
                    var db = GetDatabase();
                    var collectionnames = db.GetCollectionNames();
                    foreach (var collectionname in collectionnames)
                        Log.Logger.System().Info("DB collection found: " + collectionname);
                    return true;
                }
                catch (Exception ex)
                {
                    Log.Logger.System().Error(ex);
                }
                Thread.Sleep(1000);
                counter++;
                if (counter >= 60)
                {
                    Log.Logger.System().Error("Could not connect to Mongo DB");
                    return false;
                }
            }
            return true;
        }

    }
}
