/*
 * Copies records from the local database into an external SQL database in blocks, optionally
 * running under a Windows account. Execute impersonates when the "windows" argument says so, opens
 * a connection chosen by CreateSqlConnection, and reads the records between the stored "lastSync"
 * time and the run's start time, 5000 at a time. Full blocks are bulk-inserted on background
 * threads while the next block is fetched, and the last partial block is inserted inline. Execute
 * records its start time and outcome in two public fields, and UpdateAfterExecute must be called
 * after it so that "lastSync" moves forward only after a run that succeeded. TestConnection and
 * DropAndCreateTable use the same impersonation and connection setup and return an error message,
 * where an empty string means success.
 */
using quaravan.Core.Misc;
using quaravan.Core.Schedules.RecordsSync;
using quaravan.Core.Util;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;

namespace quaravan.Core.Schedules
{
    /// <summary>
    /// The scheduler creates a new instance for every run, so the two public fields describe a
    /// single run only.
    /// </summary>
    internal sealed class RecordsSyncTask : IScheduleTask
    {
        /// <summary>
        /// Cleared at the start of each Execute and set only after every block has been inserted;
        /// UpdateAfterExecute reads it to decide whether to move "lastSync".
        /// </summary>
        public bool executedWithoutError = false;
        /// <summary>
        /// Upper bound of the record window and the value later stored as "lastSync", so the next
        /// run's window starts exactly where this one ended.
        /// </summary>
        public DateTime executeStartTime;
        public string TaskName { get; set; }

        /// <summary>
        /// Execute never throws to its caller: every failure is logged and returns, and only
        /// executedWithoutError shows the outcome. The finally block leaves impersonation on every
        /// path, including the early returns inside the using block.
        /// </summary>
        public void Execute(Map<String, Object> args, bool taskManuallyExecuted)
        {
            Impersonation impersonation = null;
            // Reset first so that any failure path leaves it false, even if this instance ran
            // before.
            this.executedWithoutError = false;
            try
            {
                executeStartTime = DateTime.UtcNow;

                // Impersonation happens only when username, decrypted password and domain are all
                // non-empty; otherwise the task runs under the current identity.
                if (args.GetStringValue("windows").ToLowerInvariant() == "true")
                {
                    // windows auth - tun as user
                    String username = args.GetStringValue("username");
                    // The password is kept encrypted in the task arguments and is decrypted only
                    // here.
                    String password = new Crypter().Decrypt(args.GetStringValue("password"));
                    String domain = args.GetStringValue("domain");
                    if ((!String.IsNullOrEmpty(username)) && (!String.IsNullOrEmpty(password)) && (!String.IsNullOrEmpty(domain)))
                    {
                        impersonation = new Impersonation(domain, username, password);
                        // Entered before the connection is created, so the connection is created
                        // and opened under this account.
                        impersonation.Enter();
                        Log.Logger.System().Info("Running SQL task as user " + domain + "\\" + username);
                    }
                }

                // The using block disposes the connection on every exit, including the early
                // returns below.
                using (RecordsSyncSqlConnection conn = CreateSqlConnection(args))
                {
                    // open connection
                    try
                    {
                        // Ten seconds, compared with the two seconds that TestConnection uses.
                        conn.Timeout = 10;
                        conn.Open();
                        EventLogger.Info("schedules.task.records_sync.connection.success", this.TaskName);
                    }
                    catch (Exception ex)
                    {
                        Log.Logger.System().Error("Connection for export could not be established. - " + ex);
                        EventLogger.Error("schedules.task.records_sync.test.connection.error", this.TaskName, ex.Message);
                        // Returns without setting the success flag, so "lastSync" stays the same
                        // and the next run retries the same window.
                        return;
                    }

                    // The stored value is read as text and marked UTC without conversion, matching
                    // the UtcNow value written by UpdateAfterExecute. A missing or unparsable
                    // value throws here, outside the inner try, and is reported by the generic
                    // catch below.
                    DateTime lastSync = DateTime.SpecifyKind(DateTime.Parse(args.GetStringValue("lastSync")), DateTimeKind.Utc);
                    int numRecords = 0;
                    // Threads that run the background inserts; all of them are joined before the
                    // result is judged.
                    List<System.Threading.Thread> inserts = new List<System.Threading.Thread>();
                    // Set by any background insert that fails, and checked only after all threads
                    // are joined.
                    bool insertFailed = false;
                    try
                    {
                        bool recordsLeft = false;
                        int blockSize = 5000;
                        // Block i starts at offset i*5000. Example with 12000 records: blocks 0
                        // and 1 (5000 each) go to threads, block 2 returns 2000 and is inserted
                        // inline, and block 3 returns 0, which ends the loop.
                        for (int i = 0; !recordsLeft; i++)
                        {
                            // get block of records
                            List<DB.IRecord> records = new List<DB.IRecord>();
                            records = DB.DataBase.RecordFactory.GetRecordsBetween(lastSync, executeStartTime,
                                                                                  i * blockSize, blockSize);

                            int count = records.Count;
                            // Small-business hosts lock on an object for the current tenant,
                            // looked up by StaticUid; other hosts use one shared lock. Apart from
                            // that, the two branches are the same.
                            if (ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost)
                            {
                                // A full block means more records may follow, so the next fetch
                                // starts without waiting for this insert.
                                if (count == blockSize)
                                {
                                    // there are (probably) more records -> execute bulk insert in separate thread,
                                    // fetch other records immediately
                                    lock (TSqlConnection.copyLockSmallBusiness[ToolBox.Cloud.SmallBusiness.StaticUid]) // wait for previous call to complete
                                    {
                                        // records is declared inside the loop body, so each
                                        // thread's lambda captures its own block and not a later
                                        // one.
                                        inserts.Add(new System.Threading.Thread(() =>
                                        {
                                            try
                                            {
                                                // Exceptions on this thread cannot reach the catch
                                                // blocks in Execute, so they are logged and flagged.
                                                conn.InsertBulk(records);

                                            }
                                            catch (Exception ex)
                                            {
                                                Log.Logger.System().Error(ex);
                                                insertFailed = true;
                                            }
                                        })
                                        {
                                            Name = ToolBox.Cloud.SmallBusiness.GetNameForThread("Execute")
                                        });
                                        // The count is added before the insert finishes; the total
                                        // is reported only when no insert failed.
                                        inserts[inserts.Count - 1].Start();
                                        numRecords += count;

                                        continue;
                                    }
                                }
                                else if (count != 0)
                                {
                                    // last block -> no need to create new thread
                                    lock (TSqlConnection.copyLockSmallBusiness[ToolBox.Cloud.SmallBusiness.StaticUid])
                                    {
                                        // The final partial block is inserted on the calling
                                        // thread, and its exceptions go to the catch below.
                                        conn.InsertBulk(records);

                                    }
                                    numRecords += count;
                                }
                                else
                                {
                                    // An empty fetch ends the loop; a run with no new records
                                    // still counts as a success and advances "lastSync".
                                    recordsLeft = true;
                                }
                            }
                            else
                            {
                                if (count == blockSize)
                                {
                                    // there are (probably) more records -> execute bulk insert in separate thread,
                                    // fetch other records immediately
                                    lock (TSqlConnection.copyLock) // wait for previous call to complete
                                    {
                                        inserts.Add(new System.Threading.Thread(() =>
                                        {
                                            try
                                            {
                                                conn.InsertBulk(records);

                                            }
                                            catch (Exception ex)
                                            {
                                                Log.Logger.System().Error(ex);
                                                insertFailed = true;
                                            }
                                        })
                                        {
                                            Name = ToolBox.Cloud.SmallBusiness.GetNameForThread("Execute")
                                        });
                                        inserts[inserts.Count - 1].Start();
                                        numRecords += count;

                                        continue;
                                    }
                                }
                                else if (count != 0)
                                {
                                    // last block -> no need to create new thread
                                    lock (TSqlConnection.copyLock)
                                    {
                                        conn.InsertBulk(records);

                                    }
                                    numRecords += count;
                                }
                                else
                                {
                                    recordsLeft = true;
                                }
                            }
                        }
                        // All threads are joined before insertFailed is checked, so every
                        // background result is known.
                        foreach (System.Threading.Thread insert in inserts)
                            insert.Join();
                        // A failed background insert returns without setting the flag; blocks that
                        // did succeed stay in the target, and the whole window is fetched again
                        // next run.
                        if (insertFailed)
                            return;
                    }
                    catch (Exception ex)
                    {
                        // Fetch errors and inline insert errors end here, and the run is not
                        // marked successful.
                        Log.Logger.System().Error("Error while exporting data. - " + ex);
                        return;
                    }
                    // The record count is logged only when every block was inserted.
                    EventLogger.Info("schedules.task.records_sync.records", this.TaskName, numRecords.ToString());

                }
                // Reached only when the using block finished without an early return.
                this.executedWithoutError = true;
                EventLogger.Info("schedules.task.records_sync.done", this.TaskName);
                return;
            }
            catch (RecordsSyncSqlConnection.InvalidArgumentException ex)
            {
                // Manual runs log the exception text, and scheduled runs log a generic
                // invalid-arguments event.
                if (taskManuallyExecuted)
                    EventLogger.Error("schedules.task.records_sync.error", this.TaskName, ex.Message);
                else
                    EventLogger.Error("event.schedules.records_sync.connection.invalidArgs", this.TaskName);

                Log.Logger.System().Error(ex);
                this.executedWithoutError = false;
                return;
            }
            catch (Exception ex)
            {
                // Also reached by the ArgumentException from CreateSqlConnection and by a bad
                // "lastSync" value.
                EventLogger.Error("schedules.task.records_sync.error", this.TaskName, ex.Message);
                Log.Logger.System().Error(ex);
                this.executedWithoutError = false;
                return;
            }
            finally
            {
                // execution finished
                try
                {
                    // Errors from Leave are swallowed so they cannot replace the method's own
                    // outcome.
                    if (impersonation != null)
                        impersonation.Leave();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Only "TSQL" is supported, matched without regard to case (for example "tsql" becomes
        /// "TSQL"); any other value is logged and causes an ArgumentException.
        /// </summary>
        private static RecordsSyncSqlConnection CreateSqlConnection(Map<String, Object> args)
        {
            String dbType = args.GetStringValue("dbType").ToUpperInvariant();
            RecordsSyncSqlConnection conn;
            if (dbType == "TSQL")
            {
                conn = new TSqlConnection(args);
            }
            else
            {
                Log.Logger.System().Warning("Abort records synchronisation, unsupported database type '{0}'", dbType);
                throw new ArgumentException(String.Format("Unknown database type '{0}'", dbType));
            }
            return conn;
        }

        /// <summary>
        /// Returns an empty string when the connection opens and the permission check passes, a
        /// localized message listing the needed rights when it does not, or the exception text on
        /// failure. It never throws, and it uses a two-second timeout.
        /// </summary>
        public static String TestConnection(Map<String, Object> args)
        {
            Impersonation impersonation = null;
            try
            {
                if (args.GetStringValue("windows").ToLowerInvariant() == "true")
                {
                    // windows auth - tun as user
                    String username = args.GetStringValue("username");
                    String password = new Crypter().Decrypt(args.GetStringValue("password"));
                    String domain = args.GetStringValue("domain");
                    if ((!String.IsNullOrEmpty(username)) && (!String.IsNullOrEmpty(password)) && (!String.IsNullOrEmpty(domain)))
                    {
                        impersonation = new Impersonation(domain, username, password);
                        impersonation.Enter();
                        Log.Logger.System().Info("Running SQL task as user " + domain + "\\" + username);
                    }
                }

                // Created after impersonation, so the connection opens under the impersonated
                // account.
                RecordsSyncSqlConnection conn = CreateSqlConnection(args);
                using (conn)
                {
                    conn.Timeout = 2; // seconds
                    conn.Open();
                    Log.Logger.System().Info("Connection established to SQL Server '{0}' on database '{1}'",
                        conn.ServerVersion, conn.Database);
                    if (!conn.HasEnoughPermissions())
                    {
                        Log.Logger.System().Info("User has not enough database permissions");
                        // Returning from inside the using block still disposes the connection and
                        // runs the finally block.
                        return Misc.Text.GetText("schedules.task.records_sync.test.connection.error.permissions") + " (SELECT, INSERT, CREATE TABLE)";
                    }
                }
                return String.Empty;
            }
            catch (Exception ex)
            {
                Log.Logger.System().Warning("Connection could not be established to SQL Server. {0}", ex.Message);
                return ex.Message;
            }
            finally
            {
                // execution finished
                try
                {
                    if (impersonation != null)
                        impersonation.Leave();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Opens a connection and rebuilds the target table, returning an empty string on success
        /// or the exception text; both catch blocks behave the same way.
        /// </summary>
        public static String DropAndCreateTable(Map<String, Object> args)
        {
            Impersonation impersonation = null;
            try
            {
                if (args.GetStringValue("windows").ToLowerInvariant() == "true")
                {
                    // windows auth - tun as user
                    String username = args.GetStringValue("username");
                    String password = new Crypter().Decrypt(args.GetStringValue("password"));
                    String domain = args.GetStringValue("domain");
                    if ((!String.IsNullOrEmpty(username)) && (!String.IsNullOrEmpty(password)) && (!String.IsNullOrEmpty(domain)))
                    {
                        impersonation = new Impersonation(domain, username, password);
                        impersonation.Enter();
                        Log.Logger.System().Info("Running SQL task as user " + domain + "\\" + username);
                    }
                }

                RecordsSyncSqlConnection conn = CreateSqlConnection(args);
                using (conn)
                {
                    conn.Timeout = 10;
                    conn.Open();
                    // Drop runs before create so that the create starts with no table; rows synced
                    // earlier are removed, and "lastSync" in the task arguments is not reset here.
                    conn.DropTable();
                    conn.CreateTable();
                    return String.Empty;
                }
            }
            catch (RecordsSyncSqlConnection.InvalidArgumentException ex)
            {
                Log.Logger.System().Error(ex);
                return ex.Message;
            }
            catch (Exception ex)
            {
                Log.Logger.System().Error(ex);
                return ex.Message;
            }
            finally
            {
                // execution finished
                try
                {
                    if (impersonation != null)
                        impersonation.Leave();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// After a successful run, stores its start time as "lastSync". For example, a run that
        /// started at 10:00 UTC makes the next run read records from 10:00 up to its own start. The
        /// map is assigned back through the Args setter, not just changed in place.
        /// </summary>
        public void UpdateAfterExecute(DB.ITask task)
        {
            if (this.executedWithoutError)
            {
                Map<String, Object> args = task.Args;
                args.Put("lastSync", this.executeStartTime);
                task.Args = args;
            }
        }

    }
}
