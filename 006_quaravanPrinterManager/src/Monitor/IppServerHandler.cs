/*
 * Polls for new IPP print jobs and keeps the list of IPP queues, using either the local machine
 * registry or, when Config.CloudMode is set, the ConfigIppFactory store. Each operation checks
 * IsCloudMode and then takes one of the two storage paths. Run starts a background thread that, on
 * every pass, reads each stored job, parses it with IppJob.ParseFromDb and passes it to
 * JobHandler.ProcessNewIppJob. The reader does not delete jobs; RemoveJob deletes them from
 * whichever store is active. UpdateIppQueues replaces the whole queue list, and GetQueueType reads
 * a single queue's type back.
 */
using Microsoft.Win32;
using MongoDB.Driver.Builders;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using quaravan.PmBridge.GetFromPM.Data;
using static quaravan.PrinterManager.DB.DataBase;
using quaravan.PrinterManager.Log;
using quaravan.PrinterManager.Misc;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
namespace quaravan.PrinterManager.Monitor
{
    internal class IppServerHandler
    {
        /// <summary>
        /// In a 64-bit process the Wow6432Node segment is put into the key paths, so they point at
        /// the 32-bit registry view path.
        /// </summary>
        private static readonly string Wow6432Node = IntPtr.Size == 8 ? @"\Wow6432Node" : "";

        private static readonly string keyIppServer = @"SOFTWARE" + Wow6432Node + @"\" + ApplicationInfo.Product.Name + @"\PrinterManager\IPPServer";
        private static readonly string keyQueues = keyIppServer + @"\Queues";
        /// <summary>
        /// Registry.GetValue and SetValue need the full path including the hive name, while
        /// OpenSubKey on LocalMachine takes the relative path; the Long fields are the full forms
        /// of the same keys.
        /// </summary>
        private static readonly string keyQueuesLong = Microsoft.Win32.Registry.LocalMachine.ToString() + @"\" + keyQueues;
        private static readonly string keyJobs = keyIppServer + @"\Jobs";
        private static readonly string keyJobsLong = Microsoft.Win32.Registry.LocalMachine.ToString() + @"\" + keyJobs;
        private static bool initialized = false;

        private static readonly string queuesDbArray = @"queues";
        private static readonly string jobsDbArray = @"jobs";
        private static readonly bool IsCloudMode = Config.CloudMode;

        public IppServerHandler()
        {
            // The keys are created only in registry mode, so later OpenSubKey calls in
            // UpdateIppQueues and Run find them.
            if (!IsCloudMode && !initialized)
            {
                Microsoft.Win32.Registry.LocalMachine.CreateSubKey(keyIppServer);
                Microsoft.Win32.Registry.LocalMachine.CreateSubKey(keyQueues);
                Microsoft.Win32.Registry.LocalMachine.CreateSubKey(keyJobs);
            }
        }
        public static QueueType GetQueueType(string name)
        {
            QueueType queueType;
            if (!IsCloudMode)
            {
                // The queue name is the registry value name; a missing value yields "", and
                // OneWayWithOxPdOrDefault is passed to EnumUtil.Parse as the fallback.
                queueType = EnumUtil.Parse<QueueType>((string)Microsoft.Win32.Registry.GetValue(keyQueuesLong, name, ""), QueueType.OneWayWithOxPdOrDefault);
            }
            else
            {
                // In cloud mode the queue name is used directly as the ConfigIppFactory key.
                queueType = EnumUtil.Parse<QueueType>(ConfigIppFactory.GetValue<string>(name, ""), QueueType.OneWayWithOxPdOrDefault);
            }

            return queueType;
        }

        public void UpdateIppQueues(UpdateIppQueuesRequest request)
        {
            // The queue list is replaced as a whole: removing every existing value first drops
            // queues that are not in the request.
            if (!IsCloudMode)
            {
                // delete old queues first
                foreach (string name in Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyQueues).GetValueNames())
                {
                    // The existence check reads through the full-path key before the delete opens
                    // the key for writing.
                    if (!string.IsNullOrEmpty(name) && DoesValueExist(name))
                    {
                        RemoveQueueFromRegistry(name);
                    }
                }

                // then write latest
                foreach (UpdateIppQueuesRequest.Queue def in request.Queues)
                {
                    // If a name appears twice in the request, the later SetValue overwrites the
                    // earlier one, so only the last type is kept.
                    Microsoft.Win32.Registry.SetValue(keyQueuesLong, def.Name, def.Type);
                }
            }
            else
            {
                // In cloud mode the whole "queues" array is replaced with one name/type dictionary
                // per queue, with the type stored as its string form.
                var queueDefs = request.Queues.Select(q => new Dictionary<string, string> { { @"name", q.Name }, { @"type", q.Type.ToString() } });
                ConfigIppFactory.SetValue(queuesDbArray, queueDefs);
            }
        }

        private void RemoveQueueFromRegistry(string name)
        {
            // The enumeration key in UpdateIppQueues is opened read-only, so deleting needs this
            // separate writable handle.
            using (RegistryKey ippSubKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyQueues, true))
            {
                if (ippSubKey != null)
                {
                    // An exception from DeleteValue, such as the one thrown when the value is
                    // already gone, is caught without a log, so the removal loop carries on.
                    try
                    {
                        // delete value
                        ippSubKey.DeleteValue(name);
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }

        private bool DoesValueExist(string valueName)
        {
            // The default argument null is what Registry.GetValue returns when the value name is
            // absent, so null means the value does not exist.
            if (Microsoft.Win32.Registry.GetValue(keyQueuesLong, valueName, null) != null)
            {
                return true;
            }

            return false;
        }

        public static void RemoveJob(IppJob ippJob)
        {
            if (!IsCloudMode)
            {
                RemoveJobFromRegistry(ippJob);
            }
            else
            {
                RemoveJobFromDb(ippJob);
            }
        }

        private static void RemoveJobFromRegistry(IppJob ippJob)
        {
            // The job's IppJobId is the value name under the Jobs key, the same name that Run read
            // and passed to IppJob.ParseFromDb.
            using (RegistryKey ippSubKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyJobs, true))
            {
                if (ippSubKey != null)
                {
                    try
                    {
                        // delete value
                        ippSubKey.DeleteValue(ippJob.IppJobId);
                        Logger.General(nameof(RemoveJobFromRegistry)).Info(ippJob.IppJobId, "Removed from Registry.");
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }

        private static void RemoveJobFromDb(IppJob ippJob)
        {
            // PullValue removes entries of the "jobs" array whose name equals the job id; its bool
            // result only selects which log line is written.
            if (ConfigIppFactory.PullValue(jobsDbArray, Query.EQ(@"name", ippJob.IppJobId)))
            {
                Logger.General(nameof(RemoveJobFromDb)).Info(ippJob.IppJobId, "Removed from DB.");
            }
            else
            {
                Logger.General(nameof(RemoveJobFromDb)).Info(ippJob.IppJobId, "Job was not found.");
            }
        }

        public void Run()
        {
            // The polling loop runs on its own thread so the caller of Run is not blocked; an
            // exception that reaches the outer catch is logged and ends the loop for good.
            Thread thread = new System.Threading.Thread(() =>
            {
                try
                {
                    Logger.General(nameof(Run)).Info(null, @"IPP Server Handler started for " + ApplicationInfo.Product.Name);

                    while (true)
                    {
                        if (!IsCloudMode)
                        {
                            try
                            {
                                // Jobs are not deleted here, so a job is read again on each pass
                                // until RemoveJob removes its value.
                                foreach (string name in Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyJobs).GetValueNames())
                                {
                                    if (!string.IsNullOrEmpty(name))
                                    {
                                        string properties = string.Empty;
                                        // Job values are read as string arrays (REG_MULTI_SZ). A
                                        // missing or non-array value makes the cast throw, which
                                        // the inner catch handles.
                                        string[] path = (string[])Microsoft.Win32.Registry.GetValue(keyJobsLong, name, string.Empty);

                                        // The parts are joined with no separator, so for example
                                        // {"a=1;", "b=2"} becomes "a=1;b=2".
                                        properties = string.Join("", path);

                                        JobHandler.ProcessNewIppJob(IppJob.ParseFromDb(name, properties));
                                    }
                                }
                            }
                            catch (Exception jobsException)
                            {
                                Logger.General(nameof(Run)).Error(null, @"Error while reading IppJobs from " + keyJobsLong);
                                Logger.General(nameof(Run)).Error(null, jobsException);
                                // After an error the thread waits ten times the normal interval
                                // and then also takes the normal sleep below; with an interval of
                                // 1000 ms that is 11000 ms in total.
                                System.Threading.Thread.Sleep(Config.IppServerHandlerSleep * 10);
                            }
                        }
                        else
                        {
                            if (CloudManager.StartupInfo.IsSmallBusinessHost)
                            {
                                foreach (var data in CloudManager.StartupInfo.SmallBusinessDatas)
                                {
                                    // SmallBusiness.StaticUid is shared static state, and it is
                                    // set before each search so that every host's data is read in
                                    // turn.
                                    SmallBusiness.StaticUid = data.Uid;
                                    SearchForNewDbJobs();
                                }
                            }
                            else
                            {
                                SearchForNewDbJobs();
                            }
                        }

                        System.Threading.Thread.Sleep(Config.IppServerHandlerSleep);
                    }

                }
                catch (Exception e)
                {
                    Logger.General(nameof(Run)).Error(null, e);
                }
            })
            {
                Name = SmallBusiness.GetNameForThread(nameof(Run))
            };

            thread.Start();
        }

        private static void SearchForNewDbJobs()
        {
            try
            {
                // The default empty list means a missing "jobs" entry gives a pass with no jobs
                // instead of an error.
                var jobs = ConfigIppFactory.GetValue<List<object>>(jobsDbArray, new List<object>());

                foreach (var job in jobs)
                {
                    if (!string.IsNullOrEmpty(job.ToString()))
                    {
                        // Each entry is serialized and parsed again as a JObject so its "name" and
                        // "properties" fields can be read whatever object type the store returned.
                        JObject jsonJob = JObject.Parse(JsonConvert.SerializeObject(job));
                        // If the "name" or "properties" field is missing, the indexer returns null
                        // and ToString throws. The catch below then ends this pass, so the
                        // remaining jobs wait for the next pass.
                        string name = jsonJob[@"name"].ToString();
                        string properties = jsonJob[@"properties"].ToString();
                        JobHandler.ProcessNewIppJob(IppJob.ParseFromDb(name, properties));
                    }
                }
            }
            catch (Exception jobsException)
            {
                Logger.General(nameof(SearchForNewDbJobs)).Error(null, "Error while reading IppJobs");
                Logger.General(nameof(SearchForNewDbJobs)).Error(null, jobsException);
                // This long wait happens on the polling thread, so it delays the next pass,
                // including the other small-business uids in the same loop.
                System.Threading.Thread.Sleep(Config.IppServerHandlerSleep * 10);
            }
        }
    }
}
