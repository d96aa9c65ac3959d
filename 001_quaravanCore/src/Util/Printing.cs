/*
 * Lists a user's held print jobs, including team members' jobs, for a device or a mobile release,
 * and releases chosen jobs by grouping them per print server or client PC and sending each group
 * in one call. GetJobs merges the user's own jobs with team jobs from listed users, departments,
 * security groups and Entra ID groups, then removes duplicate jobs, sorts the list and applies
 * paging. ReleaseJobs checks licensing and the device session, builds one ReleaseJobInfo per job
 * with resolved color, duplex and copy settings, and may hold jobs back for single printing. It
 * then sends each group, updates each job's print status and builds a client error message.
 * QuickPrint checks print rights, applies default and forced settings to each listed job and
 * releases them through the embedded path.
 */
using quaravan.Core.Misc;
using quaravan.Core.Log;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.DB.Client;
using quaravan.PmBridge.GetFromPM.Data;
using quaravan.ToolBox.Misc;
using quaravan.ToolBox.Logger;
using System;
using System.Collections.Generic;
using quaravan.Core.App;
using quaravan.Core.Util.Checker;
using quaravan.Core.App.SecurityGroups;
using quaravan.Core.Auth;
using System.Linq;
using quaravan.Core.Hp;
using quaravan.Core.Client;
using quaravan.Core.PrinterManager;
using quaravan.Core.Solvimex;
using System.Threading;
using Newtonsoft.Json.Linq;
using System.Diagnostics;

namespace quaravan.Core.Util
{
    /// <summary>
    /// Each instance is bound to one user and to either a device or a mobile release. GetJobsMobile
    /// reads mobileRelease, while the other entry points read device, so an instance only serves
    /// the calls that match the constructor it was built with.
    /// </summary>
    public sealed class Printing
    {
        private IDevice device;
        private IUser user;
        private IMobileRelease mobileRelease;
        /// <summary>
        /// Read from Config.Language once, when the instance is created.
        /// </summary>
        private Lang lang = Config.Language;

        #region public methods

        /// <summary>
        /// Device-bound instance: GetJobs takes the device's queue ids and identifier from it, and
        /// ReleaseJobs and QuickPrint act on this device and its session.
        /// </summary>
        public Printing(IDevice device, IUser user)
        {
            this.device = device;
            this.user = user;
        }

        /// <summary>
        /// Mobile-release instance: GetJobsMobile takes the queue ids from mobileRelease's virtual
        /// queues and uses an empty device id in log lines.
        /// </summary>
        public Printing(IMobileRelease mobileRelease, IUser user)
        {
            this.mobileRelease = mobileRelease;
            this.user = user;
        }

        /// <summary>
        /// Full job list with no paging (skip and limit 0), sorted by the user's own joblist sort
        /// setting and including team jobs when team print is active.
        /// </summary>
        public List<IJob> GetJobs(bool hideColor)
        {
            return this.GetJobs(0, 0, hideColor, this.user.Ewb.JoblistSort, false);
        }

        /// <summary>
        /// Same query as GetJobs, but the queue ids come from mobileRelease and color jobs are
        /// never hidden, because hideColor is passed as false.
        /// </summary>
        public List<IJob> GetJobsMobile()
        {
            return this.GetJobs(0, 0, false, this.user.Ewb.JoblistSort, true);
        }

        /// <summary>
        /// Runs the complete retrieval, team lookups included, and only counts the result, so it
        /// costs as much as GetJobs itself.
        /// </summary>
        public int GetJobCount(bool hideColor)
        {
            return this.GetJobs(0, 0, hideColor, this.user.Ewb.JoblistSort, false).Count;
        }

        /// <summary>
        /// Paging happens after merging. JobFactory is always called with 0, 0, and skip and limit
        /// are applied only once the user's and team jobs are combined, de-duplicated and sorted,
        /// so pages follow the merged order. A value of zero means no skip or no limit.
        /// </summary>
        public List<IJob> GetJobs(int skip, int limit, bool hideColor, EwbJoblistSort sortOrder, bool isMobile)
        {
            List<IJob> jobs = new List<IJob>();
            List<OID> queueIds = new List<OID>();
            string devId = string.Empty;
            // isMobile only chooses where the queue ids come from; devId labels the log lines and
            // stays empty on the mobile path.
            if (isMobile)
            {
                queueIds = mobileRelease.Virtualqueues;
                devId = string.Empty;
            }
            else
            {
                queueIds = device.QueueIds;
                devId = device.UniqueIdentifier;
            }
            // If reading the user's own jobs fails, the error is logged and jobs stays empty, but
            // the team lookup below still runs, so team jobs can be returned alone.
            try
            {
                jobs = JobFactory.GetAllForUserAndQueues(user.Oid, queueIds, 0, 0, hideColor, false, user.PopupMandatory, sortOrder);
            }
            catch (Exception ex)
            {
                Logger.General("GetJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 131).Error(devId, "Error while getting user jobs. Message: " + ex, Array.Empty<object>());
            }
            try
            {
                // Team jobs are gathered in teamJobs and added only after every team source succeeds.
                // An exception in any source drops all team jobs, but the user's own jobs stay.
                if (this.user.Teamprint.IsTeamPrintActive)
                {
                    List<IJob> teamJobs = new List<IJob>();
                    // Explicitly listed team users. The requesting user is skipped, and each OID
                    // is looked up again; an OID with no stored user is logged and skipped instead
                    // of ending the team lookup.
                    foreach (OID db_uid in this.user.Teamprint.Users)
                    {
                        if (!db_uid.Equals(this.user.Oid))
                        {
                            IUser teamUser = UserFactory.FindByOID(db_uid);
                            if (teamUser != null)
                            {
                                teamJobs.AddRange(JobFactory.GetAllForUserAndQueues(teamUser.Oid, queueIds, 0, 0, hideColor, true, teamUser.PopupMandatory, sortOrder));
                            }
                            else
                            {
                                Logger.General("GetJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 144).Info(devId, "User=" + this.user.Name + " > Teamprint User for OID='" + ((db_uid == null) ? null : db_uid.ToString()) + "' not found.", Array.Empty<object>());
                            }
                        }
                    }
                    foreach (OID did_uid in this.user.Teamprint.Departments)
                    {
                        // Department members. Each member listed for the department is reloaded by
                        // OID; jobs are fetched with the reloaded user's OID, while PopupMandatory
                        // is taken from the listed member object.
                        foreach (IUser departmentMember in UserFactory.GetAllForDepartment(did_uid))
                        {
                            if (!departmentMember.Oid.Equals(this.user.Oid))
                            {
                                IUser storedMember = UserFactory.FindByOID(departmentMember.Oid);
                                if (storedMember != null)
                                {
                                    teamJobs.AddRange(JobFactory.GetAllForUserAndQueues(storedMember.Oid, queueIds, 0, 0, hideColor, true, departmentMember.PopupMandatory, sortOrder));
                                }
                                else
                                {
                                    Logger.General("GetJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 156).Info(devId, "User=" + this.user.Name + " > Teamprint User for OID='" + ((did_uid == null) ? null : did_uid.ToString()) + "' not found.", Array.Empty<object>());
                                }
                            }
                        }
                    }
                    // Security groups are resolved one by one through ActiveDirectoryGroups. The
                    // requester is skipped, but a user who sits in several groups is queried once
                    // per group; the jobs that this duplicates are collapsed by the GroupBy near
                    // the end.
                    if (this.user.Teamprint.SecurityGroups.Count > 0)
                    {
                        ActiveDirectoryGroups groups = new ActiveDirectoryGroups();
                        Logger.General("GetJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 164).Info(devId, "User=" + this.user.Name + " Getting group members for " + this.user.Teamprint.SecurityGroups.Count.ToString() + " securityGroups", Array.Empty<object>());
                        Stopwatch stopwatch = new Stopwatch();
                        stopwatch.Start();
                        // groupStopwatch is restarted after GetFor, so the time logged per group
                        // covers only the member lookup. The outer stopwatch covers the whole
                        // security-group section, job queries included.
                        Stopwatch groupStopwatch = new Stopwatch();
                        foreach (DomainGuid guid in this.user.Teamprint.SecurityGroups)
                        {
                            SecurityGroup group = groups.GetFor(guid);
                            groupStopwatch.Restart();
                            Logger.General("GetJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 174).Info(devId, "User=" + this.user.Name + " Getting group members for security group " + group.LongName, Array.Empty<object>());
                            List<IUser> groupMembers = groups.GetGroupMembers(group.Domain, group.Name);
                            Logger.General("GetJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 176).Info(devId, "User=" + this.user.Name + " Found " + groupMembers.Count.ToString() + " users (" + groupStopwatch.ElapsedMilliseconds.ToString() + " ms)", Array.Empty<object>());
                            foreach (IUser groupMember in groupMembers)
                            {
                                if (!groupMember.Oid.Equals(this.user.Oid))
                                {
                                    teamJobs.AddRange(JobFactory.GetAllForUserAndQueues(groupMember.Oid, queueIds, 0, 0, hideColor, true, groupMember.PopupMandatory, sortOrder));
                                }
                            }
                        }
                        stopwatch.Stop();
                        // Total time over 50000 ms raises an error event and over 20000 ms a
                        // warning, both with the same event key and the user name plus elapsed
                        // time. For example 30000 ms gives only the warning and 60000 ms only the
                        // error.
                        if (stopwatch.ElapsedMilliseconds > 50000L)
                        {
                            EventLogger.Error("event.ewb.user.login.timeout", new string[]
                            {
                                this.user.Name,
                                stopwatch.ElapsedMilliseconds.ToString()
                            });
                        }
                        else if (stopwatch.ElapsedMilliseconds > 20000L)
                        {
                            EventLogger.Warning("event.ewb.user.login.timeout", new string[]
                            {
                                this.user.Name,
                                stopwatch.ElapsedMilliseconds.ToString()
                            });
                        }
                    }
                    if (this.user.Teamprint.EntraIdGroups.Count > 0)
                    {
                        Logger.General("GetJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 195).Info(devId, "User=" + this.user.Name + " Getting group members for " + this.user.Teamprint.EntraIdGroups.Count.ToString() + " Entra ID groups", Array.Empty<object>());
                        // The requester's login domain is passed to every Entra ID group member
                        // lookup, so all groups are read through that one domain.
                        IDomain domain = DomainFactory.FindByOID(this.user.Login.DomainId);
                        List<IUser> entraIdUsers = new List<IUser>();
                        Stopwatch entraIdStopwatch = new Stopwatch();
                        entraIdStopwatch.Start();
                        Stopwatch entraIdGroupStopwatch = new Stopwatch();
                        foreach (AzureAdAuthentication.AzureAdGroup azureAdGroup in this.user.Teamprint.EntraIdGroups)
                        {
                            entraIdGroupStopwatch.Restart();
                            Logger.General("GetJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 205).Info(devId, "User=" + this.user.Name + " Getting group members for Entra ID group " + azureAdGroup.DisplayName + " (" + azureAdGroup.ObjectId + ")", Array.Empty<object>());
                            // Member ids are mapped to stored users by object id. Ids without a
                            // stored user are dropped, and a user whose Oid matches one already
                            // collected is not added again, so a member of two groups is queried
                            // only once.
                            List<string> groupMemberIds = AzureAdAuthentication.GetGroupMemberIds(domain, azureAdGroup);
                            Logger.General("GetJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 207).Info(devId, "User=" + this.user.Name + " Found " + groupMemberIds.Count.ToString() + " group members (" + entraIdGroupStopwatch.ElapsedMilliseconds.ToString() + " ms)", Array.Empty<object>());
                            foreach (string text in groupMemberIds)
                            {
                                IUser tmpUser = UserFactory.FindByAzureAdObjectId(text);
                                if (tmpUser != null && !entraIdUsers.Any((IUser u) => u.Oid == tmpUser.Oid))
                                {
                                    entraIdUsers.Add(tmpUser);
                                }
                            }
                        }
                        // Jobs are fetched only after every Entra ID group has been read, for each
                        // collected user other than the requester.
                        foreach (IUser entraIdUser in entraIdUsers)
                        {
                            if (!entraIdUser.Oid.Equals(this.user.Oid))
                            {
                                teamJobs.AddRange(JobFactory.GetAllForUserAndQueues(entraIdUser.Oid, queueIds, 0, 0, hideColor, true, entraIdUser.PopupMandatory, sortOrder));
                            }
                        }
                        entraIdStopwatch.Stop();
                        if (entraIdStopwatch.ElapsedMilliseconds > 50000L)
                        {
                            EventLogger.Error("event.ewb.user.login.timeout", new string[]
                            {
                                this.user.Name,
                                entraIdStopwatch.ElapsedMilliseconds.ToString()
                            });
                        }
                        else if (entraIdStopwatch.ElapsedMilliseconds > 20000L)
                        {
                            EventLogger.Warning("event.ewb.user.login.timeout", new string[]
                            {
                                this.user.Name,
                                entraIdStopwatch.ElapsedMilliseconds.ToString()
                            });
                        }
                    }    
                    // Team jobs go after the user's own jobs, which decides which copy survives
                    // the de-duplication below.
                    jobs.AddRange(teamJobs);
                }
            }
            catch (Exception ex)
            {
                Logger.System("GetJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 236).Error("Error while getting teamprint jobs. Message: " + ex, Array.Empty<object>());
            }
            // Keeps the first job per Oid in list order. Because the user's own jobs come before
            // team jobs, an own job wins over the same job reached through a team source, and
            // repeats across team sources collapse to one.
            jobs = jobs.GroupBy((IJob distinctJob) => distinctJob.Oid).Select((IGrouping<OID, IJob> g) => g.First()).ToList<IJob>();
            // Sorting happens before paging so that skip and limit cut the list in the requested
            // sort order.
            SortHelper.SortJobList(jobs, sortOrder);            

            // skip must not exceed jobs.Count, because RemoveRange throws when the range runs past
            // the end of the list.
            if (skip > 0)
            {
                jobs.RemoveRange(0, skip);
            }
            if (limit > 0)
            {
                // count keeps the limit only when at least that many jobs remain; otherwise it
                // drops to 0 and nothing is cut. Example: 10 jobs with limit 3 removes 7 entries
                // starting at index 3, leaving 3; 2 jobs with limit 3 leaves both.
                int count = limit;
                count = jobs.Count - count < 0 ? 0 : count;
                if (count > 0)
                {
                    jobs.RemoveRange(count, jobs.Count - count);
                }
            }
            return jobs;
        }

        /// <summary>
        /// Non-embedded release: the force-mono policy applies, single-print queueing never holds a
        /// job back, and the cloud result and client error message are discarded.
        /// </summary>
        public void ReleaseJobs(List<IJob> jobs)
        {
            string text;
            ReleaseJobs(jobs, false, out text);
        }

        /// <summary>
        /// Embedded release: ReleaseJobs skips the force-mono policy and may queue jobs for single
        /// printing. The cloud job data is returned together with the client error text.
        /// </summary>
        public CloudPrintJobInfo ReleaseJobsEmbedded(List<IJob> jobs, out string clientErrorMessage)
        {
            return ReleaseJobs(jobs, true, out clientErrorMessage);
        }

        /// <summary>
        /// Cloud-print results kept as parallel lists: index i of every list describes the same
        /// job.
        /// </summary>
        public class CloudPrintJobInfo
        {
            public List<string> Urls { get; set; } = new List<string>();
            public List<int> Copies { get; set; } = new List<int>();
            public List<string> SetDrawers { get; set; } = new List<string>();
            public List<string> SetPaperSizes { get; set; } = new List<string>();
            public List<string> SetPaperTypes { get; set; } = new List<string>();
            public List<string> SetScalingTypes { get; set; } = new List<string>();
            public List<string> DocumentNamesWithJobId { get; set; } = new List<string>();
            /// <summary>
            /// The response's entries are appended, so each print server's jobs are kept.
            /// </summary>
            public void InitializeFromResponse(PrepareJobsForCloudPrintResponse response)
            {
                Urls.AddRange(response.Urls);
                Copies.AddRange(response.Copies);
                SetDrawers.AddRange(response.SetDrawers);
                SetPaperSizes.AddRange(response.SetPaperSizes);
                SetPaperTypes.AddRange(response.SetPaperTypes);
                SetScalingTypes.AddRange(response.SetScalingTypes);
                DocumentNamesWithJobId.AddRange(response.DocumentNamesWithJobId);
            }
            /// <summary>
            /// Builds a JSON object with a "cloudJobs" array holding one object per Urls entry. The
            /// loop runs to Urls.Count and reads index i from each list, so every other list needs
            /// at least as many entries as Urls.
            /// </summary>
            public JObject Serialize()
            {
                JObject json = new JObject();
                JArray jArray = new JArray();
                for (int i = 0; i < Urls.Count; i++)
                {
                    jArray.Add(new JObject
                    {
                        ["url"] = Urls[i],
                        ["copies"] = Copies[i],
                        ["drawer"] = SetDrawers[i],
                        ["paperSize"] = SetPaperSizes[i],
                        ["paperType"] = SetPaperTypes[i],
                        ["scalingType"] = SetScalingTypes[i],
                        ["documentNameWithJobId"] = DocumentNamesWithJobId[i]
                    });
                }
                json.Add("cloudJobs", jArray);
                return json;
            }
        }

        /// <summary>
        /// Returns an empty CloudPrintJobInfo unless cloud mode sends jobs to a print server.
        /// clientErrorMessage starts empty and only gains text from client-service problems counted
        /// below.
        /// </summary>
        private CloudPrintJobInfo ReleaseJobs(List<IJob> jobs, bool isEwbPrint, out string clientErrorMessage)
        {
            CloudPrintJobInfo cloudPrintJobInfo = new Printing.CloudPrintJobInfo();
            clientErrorMessage = string.Empty;
            // An unlicensed device releases nothing, returns the empty result and leaves
            // clientErrorMessage empty.
            if (!device.IsLicensedOrTrial())
            {
                Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 279).Error(device.UniqueIdentifier, "device is not licensed", Array.Empty<object>());
                return cloudPrintJobInfo;
            }
            IEbxSession ebxSession = null;
            // HP devices need an existing OK session, or nothing is released. Solvimex devices use
            // no session. Other devices get or create one; if that fails, the user is created on
            // the device and release continues without a session.
            if (device.Type == DeviceType.Hp)
            {
                ebxSession = EbxSessionFactory.FindHpOkSession(device);
                if (ebxSession == null)
                {
                    Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 287).Error(device.UniqueIdentifier, "No HpOkSession found. Cancel printing", Array.Empty<object>());
                    return cloudPrintJobInfo;
                }
            }
            else if (device.Type != DeviceType.Ebx &&
                (ebxSession = EbxSessionFactory.GetOrCreateSession(device, user)) == null) {
                // Reached only for devices not of type Ebx when GetOrCreateSession returned null.
                // A CreateUser failure is logged, and release still goes on with ebxSession null.
                try
                {
                    Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 294).Info(device.UniqueIdentifier, "no Ebx session found. Try to create user on device.", Array.Empty<object>());
                    OutputManager.GetInstance(device, "Printing.ReleaseJobs").CreateUser(user.Name, Config.LdapName);
                }
                catch (Exception ex)
                {
                    Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 297).Error(device.UniqueIdentifier, "Create user on Ebx device failed: {0}", new object[] { ex.Message });
                }
            }
            // The LDAP name is read once and written into every ReleaseJobInfo of this call.
            string ldapName = Config.LdapName;
            // Jobs are grouped before sending: printServerJobs by print server address and port,
            // clientJobs by client id, so each target gets one call that carries its whole batch.
            Dictionary<string, List<ReleaseJobInfo>> printServerJobs = new Dictionary<string, List<ReleaseJobInfo>>();
            Dictionary<string, List<ReleaseJobInfo>> clientJobs = new Dictionary<string, List<ReleaseJobInfo>>();
            Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 306).Info(device.UniqueIdentifier, "Number of jobs to release=" + jobs.Count.ToString(), Array.Empty<object>());
            // Counters for the client error message. clientHostNames collects each client host
            // name once, each followed by ", ".
            int unknownClientJobs = 0;
            int unreachableJobs = 0;
            string clientHostNames = string.Empty;
            int failedJobs = 0;
            // singlePrintQueueing turns on single-print queueing. HP money mode forces it on and is also passed
            // to HP printing as MoneyMode.
            bool singlePrintQueueing = this.user.Ewb.WorkflowDeleteOnLogout || this.user.Ewb.WorkflowDeleteOnError;
            // isUserPrinting becomes true when a job already marked EwbSinglePrint is met while
            // queueing is on, and stays true for the rest of the loop. Later jobs are then sent at
            // once instead of queued.
            bool isUserPrinting = false;
            bool moneyMode = false;
            if (device.Type == DeviceType.Hp && HpTools.IsMoneyModeEnabled(device, user))
            {
                singlePrintQueueing = true;
                moneyMode = true;
            }
            // On a Solvimex device set not to store log data, one ClientService job disables
            // queueing for the whole batch.
            if (singlePrintQueueing && device.Type == DeviceType.Ebx && device.EbxOrNull.LogDataPrivacySetting == LogDataPrivacy.NotToStore && jobs.Any((IJob j) => j.Creator == CreatorType.CLIENT_SERVICE))
            {
                singlePrintQueueing = false;
                Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 327).Warning(device.UniqueIdentifier, "LogDataPrivacy.NotToStore is set for this device and ClientService job found. EwbSinglePrint is disabled.", Array.Empty<object>());
            }
            // Jobs whose queue, monitor or print object cannot be found are skipped. A missing
            // queue or print object is logged; a missing monitor is skipped silently.
            foreach (IJob ojob in jobs)
            {
                IQueue queue = QueueFactory.FindByOID(ojob.QueueId);
                if (queue != null)
                {
                    IMonitor monitor = MonitorFactory.FindByOID(queue.MonitorID);
                    if (monitor != null)
                    {
                        if (ojob.PrintOrNull == null)
                        {
                            Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 339).Error(null, "Missing print object at job. Can't release job.", Array.Empty<object>());
                        }
                        else
                        {
                            string keepLogInfo = string.Empty;
                            IJob job;
                            // A job already marked for single print is sent as it is: no Keep
                            // duplicate is made and its file name is left unchanged.
                            if (singlePrintQueueing && ojob.PrintOrNull.EwbSinglePrint)
                            {
                                job = ojob;
                                Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 348).Info(device.UniqueIdentifier, "EwbSinglePrint data found for job " + job.JobId + ". Job will be printed now. User=" + user.Name, Array.Empty<object>());
                                isUserPrinting = true;
                            }
                            else
                            {
                                job = ojob;
                                // With Keep, release continues on the duplicate returned by
                                // JobFactory.Duplicate and the original's print object is removed,
                                // so the stored original stays available for a later release.
                                if (ojob.PrintOrNull.Keep)
                                {
                                    job = JobFactory.Duplicate(ojob);
                                    ojob.RemovePrintObject();
                                    keepLogInfo = " Keep! Original JobId=" + ojob.JobId;
                                }
                                // For a job id of 123, a plain job gets 123.SPL and an IPP job
                                // 123.IPP. The id is always the original job's, even when job is a
                                // Keep duplicate.
                                job.PrintOrNull.FileName = (ojob.IsIpp ? (ojob.JobId + ".IPP") : (ojob.JobId + ".SPL"));
                            }
                            // Queueing only happens on embedded release and only while no job in
                            // this batch has been found already printing. The list order therefore
                            // matters: a marked job early in the list stops all later jobs from
                            // being queued.
                            if (singlePrintQueueing && isEwbPrint && !isUserPrinting)
                            {
                                int? lastQueuePosition = JobFactory.GetLastQueuePosition(device, user);
                                job.PrintOrNull.EwbSinglePrint = true;
                                // No queued job exists for this device and user, so the job takes
                                // position 0 and is released right away as the head of the queue.
                                if (lastQueuePosition == null)
                                {
                                    job.PrintOrNull.QueuePosition = 0;
                                    Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 367).Info(device.UniqueIdentifier, "EwbSinglePrint no jobs found for device. Starting printing of " + job.JobId + " user=" + user.Name + keepLogInfo, Array.Empty<object>());
                                }
                                else
                                {
                                    // Example: last position 2 gives 3. The queued job is marked
                                    // Printed, logged together with the current queue head, and
                                    // left out of this release by the continue below.
                                    job.PrintOrNull.QueuePosition = lastQueuePosition.Value + 1;
                                    job.PrintOrNull.Status = PrintJobStatus.Printed;
                                    List<IJob> ewbSinglePrintJobs = JobFactory.GetEwbSinglePrintJobs(device, user);
                                    string firstQueuedJob = string.Empty;
                                    if (ewbSinglePrintJobs != null && ewbSinglePrintJobs.Count > 0)
                                    {
                                        firstQueuedJob = firstQueuedJob + "JobId=" + ewbSinglePrintJobs[0].JobId;
                                        if (ewbSinglePrintJobs[0].PrintOrNull != null)
                                        {
                                            firstQueuedJob = firstQueuedJob + " Status=" + ewbSinglePrintJobs[0].PrintOrNull.Status.ToString();
                                        }
                                    }
                                    Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 380).Info(device.UniqueIdentifier, string.Concat(new string[]
                                    {
                                        "EwbSinglePrint Jobs found for device. First Job in Queue is ",
                                        firstQueuedJob,
                                        ". Job ",
                                        job.JobId,
                                        " will be queued. user=",
                                        user.Name,
                                        user.Name,
                                        keepLogInfo
                                    }), Array.Empty<object>());
                                    continue;
                                }
                            }                            
                            // Only jobs that are actually sent reach this point; each one is set
                            // to Transfer with the current start time before its release info is
                            // built.
                            job.PrintOrNull.Status = PrintJobStatus.Transfer;
                            job.PrintOrNull.StartTime = DateTime.Now;
                            ReleaseJobInfo releaseJobInfo = new ReleaseJobInfo();
                            releaseJobInfo.DeviceType = device.Type;
                            releaseJobInfo.Size = job.Size;
                            releaseJobInfo.DirectRawOrIppPrint = false;
                            releaseJobInfo.NewUserLogin = user.Name;
                            releaseJobInfo.Pjl = job.PJL;
                            releaseJobInfo.PjlHeaderType = job.PjlHeaderType;
                            // The document name is cut to 71 characters and the job id is appended
                            // after an underscore, so the id survives truncation.
                            releaseJobInfo.NewJobName = job.DocumentName.Truncate(71) + "_" + job.JobId;
                            releaseJobInfo.NewLdapName = ldapName;
                            releaseJobInfo.OriginalDuplex = job.DuplexMode;
                            releaseJobInfo.Keep = job.PrintOrNull.Keep;
                            // Color order: script grayscale, then script erasable blue, else the
                            // print object's SetColor. The policy checks below override that, and
                            // force mono wins over force erasable blue except on embedded release,
                            // where force mono is skipped.
                            if (job.ScriptConvertToBW)
                            {
                                releaseJobInfo.SetColor = EbxRenderModes.GRAYSCALE;
                            }
                            else if (job.ScriptConvertToEB)
                            {
                                releaseJobInfo.SetColor = EbxRenderModes.ERASABLEBLUE;
                            }
                            else
                            {
                                releaseJobInfo.SetColor = job.PrintOrNull.SetColor;
                            }
                            if (PrintSettingsChecker.CheckForceErasableBlue(job, device))
                            {
                                releaseJobInfo.SetColor = EbxRenderModes.ERASABLEBLUE;
                                Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 414).Info(device.UniqueIdentifier, job.JobId + " force_erasable_blue acitve. Changed to Erasable Blue by Policy", Array.Empty<object>());
                            }
                            if (PrintSettingsChecker.CheckForceMono(job, device) && !isEwbPrint)
                            {
                                releaseJobInfo.SetColor = EbxRenderModes.GRAYSCALE;
                                Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 420).Info(device.UniqueIdentifier, job.JobId + " force_mono acitve. Changed to BW by Policy", Array.Empty<object>());
                            }
                            // For a job with an unknown PJL header and no color chosen so far, the
                            // job's own color flag picks COLOR or GRAYSCALE.
                            if (job.PjlHeaderType == PjlHeaderType.UNKNOWN && string.IsNullOrEmpty(releaseJobInfo.SetColor))
                            {
                                releaseJobInfo.SetColor = (job.Color ? EbxRenderModes.COLOR : EbxRenderModes.GRAYSCALE);
                            }
                            // Script duplex only changes jobs that are not already DuplexBook or
                            // DuplexCalendar. Those keep SetDuplex unset here, and the print
                            // object's SetDuplex is ignored for them.
                            if (job.ScriptConvertToDuplex)
                            {
                                if (job.DuplexMode != EbxDuplexMode.DuplexBook && job.DuplexMode != EbxDuplexMode.DuplexCalendar)
                                {
                                    releaseJobInfo.SetDuplex = EbxDuplexMode.DuplexBook;
                                }
                            }
                            else
                            {
                                releaseJobInfo.SetDuplex = job.PrintOrNull.SetDuplex;
                            }
                            // With an unknown PJL header and no duplex chosen, the job's original
                            // duplex mode is sent explicitly.
                            if (job.PjlHeaderType == PjlHeaderType.UNKNOWN && releaseJobInfo.SetDuplex == EbxDuplexMode.None && job.DuplexMode != EbxDuplexMode.None)
                            {
                                releaseJobInfo.SetDuplex = job.DuplexMode;
                            }
                            releaseJobInfo.SetStaple = job.PrintOrNull.SetStaple;
                            // Copies is never below 1: a job with 0 copies sends "1".
                            releaseJobInfo.Copies = ((job.Copies < 1) ? 1 : job.Copies).ToString() ?? "";
                            // SetCopies is sent only when the print object asks for a positive
                            // count that differs from the job's; for an unknown PJL header it
                            // otherwise repeats Copies. Example: Copies 2 and SetCopies 3 give "2"
                            // and "3"; Copies 2, SetCopies 0 and an unknown header give "2" and
                            // "2".
                            if (job.PrintOrNull.SetCopies > 0 && job.Copies != job.PrintOrNull.SetCopies)
                            {
                                releaseJobInfo.SetCopies = ((job.PrintOrNull.SetCopies < 1) ? 1 : job.PrintOrNull.SetCopies).ToString() ?? "";
                            }
                            else if (job.PjlHeaderType == PjlHeaderType.UNKNOWN)
                            {
                                releaseJobInfo.SetCopies = releaseJobInfo.Copies;
                            }
                            // The target device comes from the print object's DeviceID and can
                            // differ from this instance's device. Its address, serial, ports and
                            // IPP URL go into the release info, and in cloud mode the connection
                            // type is sent as Cloud whatever the device stores.
                            IDevice jobDevice = DeviceFactory.FindByOID(job.PrintOrNull.DeviceID);
                            releaseJobInfo.DeviceIP = jobDevice.IpAddress;
                            releaseJobInfo.DeviceSerial = jobDevice.SerialNumber;
                            releaseJobInfo.ConnectionType = (Config.CloudMode ? DeviceConnectionType.Cloud : jobDevice.ConnectionType);
                            releaseJobInfo.RawPort = jobDevice.RawPort;
                            releaseJobInfo.IppUrl = jobDevice.IppUrl;
                            releaseJobInfo.JobID = job.JobId;
                            releaseJobInfo.FileName = job.PrintOrNull.FileName;
                            releaseJobInfo.WinspoolerId = job.WinspoolerId;
                            // The queue's drawer, paper size, paper type and scaling settings pass
                            // through unchanged.
                            releaseJobInfo.SetDrawer = queue.SetDrawer;
                            releaseJobInfo.SetPaperSize = queue.SetPaperSize;
                            releaseJobInfo.SetPaperType = queue.SetPaperType;
                            releaseJobInfo.SetScalingType = queue.SetScalingType;
                            // This tests the device's stored connection type, not the cloud-mode
                            // value set above. The session is reloaded by ebxSession.Oid and the
                            // print record created on it; if the reload finds nothing, the job is
                            // still routed for sending, only without that record.
                            if (jobDevice.ConnectionType == DeviceConnectionType.Cloud)
                            {
                                releaseJobInfo.Hp = new ReleaseJobInfo.HpPrintParameters();
                                releaseJobInfo.Hp.HpAdminPass = jobDevice.HpOrNull.AdminPass;
                                releaseJobInfo.Hp.HpOxpPort = (short)Config.HpOxpPort;
                                releaseJobInfo.Hp.HpOxpSsl = Config.HpOxpSsl;
                                releaseJobInfo.Hp.uiContextId = jobDevice.HpOrNull.UIContextIdNoRefresh;
                                releaseJobInfo.Hp.PrintOverHttps = jobDevice.HpOrNull.PrintOverHttps;
                                IEbxSession hpSession = EbxSessionFactory.FindSessionById(ebxSession.Oid);
                                if (hpSession != null)
                                {
                                    HpJobFactory.CreatePrint(hpSession, job);
                                }
                                else
                                {
                                    Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 479).Error(device.UniqueIdentifier, "session == null. Cancel printing", Array.Empty<object>());
                                }
                                releaseJobInfo.Hp.MoneyMode = moneyMode;
                            }
                            // Routing uses the original job's creator and client id.
                            // Client-service jobs go to their client PC; every other job goes to
                            // the print server of its queue's monitor.
                            if (ojob.Creator == CreatorType.CLIENT_SERVICE)
                            {
                                releaseJobInfo.LocalIpAddress = jobDevice.LocalIpAddress;
                                releaseJobInfo.LocalHostName = jobDevice.LocalHostname;
                                // When the device has no IP address, the client falls back to the
                                // device's local address.
                                if (string.IsNullOrEmpty(releaseJobInfo.DeviceIP))
                                {
                                    releaseJobInfo.DeviceIP = jobDevice.LocalIpAddress;
                                }
                                IClient client = ClientFactory.FindByClientId(ojob.ClientId);
                                // For an unknown client the job is not sent. It is counted in unknownClientJobs
                                // and reported in clientErrorMessage.
                                if (client == null)
                                {
                                    EventLogger.Error("client_service.unknown_client.printing", new string[]
                                    {
                                        ojob.ClientId,
                                        ojob.DocumentName + " [" + ojob.JobId + "]"
                                    });
                                    unknownClientJobs++;
                                }
                                else
                                {
                                    string logLine = string.Concat(new string[]
                                    {
                                        "ReleaseJobInfo created for Client (",
                                        client.Id,
                                        "/",
                                        client.HostName,
                                        ") JobId=",
                                        releaseJobInfo.JobID,
                                        " user=",
                                        releaseJobInfo.NewUserLogin,
                                        " fileName=",
                                        releaseJobInfo.FileName,
                                        keepLogInfo
                                    });
                                    // Jobs for a client id seen before are appended to its batch;
                                    // otherwise a new batch is started.
                                    if (clientJobs.ContainsKey(ojob.ClientId)) {
                                        List<ReleaseJobInfo> jobInfo2 = clientJobs[ojob.ClientId];
                                        Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 499).Info(device.UniqueIdentifier, logLine, Array.Empty<object>());
                                        jobInfo2.Add(releaseJobInfo);
                                    } else {
                                        List<ReleaseJobInfo> jobInfo2 = new List<ReleaseJobInfo>();
                                        jobInfo2.Add(releaseJobInfo);
                                        Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 504).Info(device.UniqueIdentifier, logLine, Array.Empty<object>());
                                        clientJobs.Add(ojob.ClientId, jobInfo2);
                                    }
                                }
                            }
                            else
                            {
                                string logLine = string.Concat(new string[]
                                {
                                    "ReleaseJobInfo created for PM (",
                                    monitor.IpAddress,
                                    ":",
                                    monitor.Port.ToString(),
                                    ") JobId=",
                                    releaseJobInfo.JobID,
                                    " user=",
                                    releaseJobInfo.NewUserLogin,
                                    " fileName=",
                                    releaseJobInfo.FileName,
                                    " winSpoolerId=",
                                    releaseJobInfo.WinspoolerId.ToString(),
                                    keepLogInfo
                                });
                                if(printServerJobs.ContainsKey(monitor.IpAddress + "\u0004" + monitor.Port.ToString())) {
                                    List<ReleaseJobInfo> jobInfo = printServerJobs[monitor.IpAddress + "\u0004" + monitor.Port.ToString()];
                                    Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 511).Info(device.UniqueIdentifier, logLine, Array.Empty<object>());
                                    jobInfo.Add(releaseJobInfo);
                                } else {
                                    List<ReleaseJobInfo> jobInfo = new List<ReleaseJobInfo>();
                                    jobInfo.Add(releaseJobInfo);
                                    Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 516).Info(device.UniqueIdentifier, logLine, Array.Empty<object>());
                                    printServerJobs.Add(monitor.IpAddress + "\u0004" + monitor.Port.ToString(), jobInfo);
                                }
                            }
                        }
                    }
                }
                else
                {
                    Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 523).Error(device.UniqueIdentifier, "Can't find queue for job=" + ojob.JobId, Array.Empty<object>());
                }
            }
            // Each print server receives one call with its batch. In cloud mode the jobs are only
            // prepared, not printed, and the answer is appended to cloudPrintJobInfo.
            if (printServerJobs.Count > 0)
            {
                foreach (KeyValuePair<string, List<ReleaseJobInfo>> record in printServerJobs)
                {
                    string devId = device.UniqueIdentifier;
                    string[] ipPort = record.Key.Split(new char[]{ '\u0004' });
                    string host = ipPort[ 0 ];
                    // The port comes back from the key text; int.Parse succeeds because the key
                    // was built from monitor.Port.
                    int port = int.Parse(ipPort[ 1 ]);
                    PrinterManagerConnector pmConnector = new PrinterManagerConnector(host, port);
                    Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 536).Info(devId, "Sending releaseJobs with " + record.Value.Count.ToString() + " printJobs to PrinterManager " + host + ":" + port.ToString(), Array.Empty<object>());
                    if (Config.CloudMode)
                    {
                        // In cloud mode the jobs are only prepared and not printed.
                        // InitializeFromResponse appends to every list, so with several print
                        // servers the result holds every server's answer.
                        PrepareJobsForCloudPrintResponse response = pmConnector.PrepareJobsForCloudPrint(record.Value);
                        cloudPrintJobInfo.InitializeFromResponse(response);
                    }
                    else
                    {
                        pmConnector.ReleaseJobs(record.Value);
                    }
                    // After the call returns, every sent job is marked PrinterManager and gets
                    // LastOk. A failed lookup or update is logged for that job only and does not
                    // stop the others.
                    foreach (ReleaseJobInfo releaseJob in record.Value)
                    {
                        try
                        {
                            IJob sentJob = JobFactory.FindByJobId(releaseJob.JobID);
                            sentJob.PrintOrNull.Status = PrintJobStatus.PrinterManager;
                            sentJob.PrintOrNull.LastOk = DateTime.Now;
                        }
                        catch (Exception ex)
                        {
                            Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 551).Error(devId, "Error while setting print status to " + PrintJobStatus.PrinterManager.ToString() + " for job ID " + releaseJob.JobID + " Execption: " + ex, Array.Empty<object>());
                        }
                    }
                }
            }
            if (clientJobs.Count > 0)
            {
                // Each client PC receives its batch in one call. The results report how many jobs
                // were unreachable or failed to print, and which job ids printed fine.
                foreach (KeyValuePair<string, List<ReleaseJobInfo>> record2 in clientJobs)
                {
                    string devId2 = device.UniqueIdentifier;
                    IClient targetClient = ClientFactory.FindByClientId(record2.Key);
                    List<ReleaseJobInfo> value = record2.Value;
                    List<string> jobIDs = new List<string>();
                    foreach (ReleaseJobInfo releaseJobInfo2 in value)
                    {
                        jobIDs.Add(releaseJobInfo2.JobID);
                    }
                    // The same tick value tags the send and result log lines, so the two can be
                    // matched.
                    long ticks = DateTime.Now.Ticks;
                    Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 570).Info(devId2, string.Concat(new string[]
                    {
                        "Sending releaseJobs for ",
                        value.Count.ToString(),
                        " printjobs (",
                        string.Join(", ", jobIDs),
                        ") to Client PC ",
                        targetClient.HostName,
                        " Id=",
                        targetClient.Id,
                        " @",
                        ticks.ToString()
                    }), Array.Empty<object>());
                    int errorNotReachable;
                    int errorPrinting;
                    List<string> releaseOkJobs;
                    Core.Client.ClientServer.ReleaseJobsFromClient(targetClient, value, out releaseOkJobs, out errorNotReachable, out errorPrinting);
                    Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 572).Info(devId2, string.Concat(new string[]
                    {
                        "ReleaseJob result: errorNotReachable=",
                        errorNotReachable.ToString(),
                        " errorPrinting=",
                        errorPrinting.ToString(),
                        " releaseOkJobs=",
                        releaseOkJobs.Count.ToString(),
                        " (",
                        string.Join(", ", releaseOkJobs),
                        ")  from Client PC ",
                        targetClient.HostName,
                        " Id=",
                        targetClient.Id,
                        " @",
                        ticks.ToString()
                    }), Array.Empty<object>());
                    unreachableJobs += errorNotReachable;
                    // A host name is added once, with the ", " suffix used as the match.
                    if (!clientHostNames.Contains(targetClient.HostName + ", "))
                    {
                        clientHostNames = clientHostNames + targetClient.HostName + ", ";
                    }
                    failedJobs += errorPrinting;
                    // Jobs listed as OK become Printed unless already LocalJobApi or Tested. A
                    // failed Keep job is the duplicate made above, so it is deleted and the
                    // original stays; a failed job without Keep loses its print object.
                    foreach (ReleaseJobInfo releaseJobInfo3 in value)
                    {
                        try
                        {
                            IJob sentJob = JobFactory.FindByJobId(releaseJobInfo3.JobID);
                            if (sentJob != null && sentJob.PrintOrNull != null)
                            {
                                if (releaseOkJobs.Contains(sentJob.JobId))
                                {
                                    if (sentJob.PrintOrNull.Status != PrintJobStatus.LocalJobApi && sentJob.PrintOrNull.Status != PrintJobStatus.Tested)
                                    {
                                        sentJob.PrintOrNull.Status = PrintJobStatus.Printed;
                                        Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 588).Info(devId2, "Job " + sentJob.JobId + " was ok. Status set to " + sentJob.PrintOrNull.Status.ToString(), Array.Empty<object>());
                                    }
                                    else
                                    {
                                        Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 590).Info(devId2, "Job " + sentJob.JobId + " was ok. Status was already set to " + sentJob.PrintOrNull.Status.ToString(), Array.Empty<object>());
                                    }
                                    sentJob.PrintOrNull.LastOk = DateTime.Now;
                                }
                                else if (sentJob.PrintOrNull.Keep)
                                {
                                    JobFactory.Delete(sentJob);
                                    Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 596).Warning(devId2, "Job " + sentJob.JobId + " was not ok. Keep -> deleted job duplicate in DB", Array.Empty<object>());
                                }
                                else
                                {
                                    sentJob.RemovePrintObject();
                                    Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 599).Warning(devId2, "Job " + sentJob.JobId + " was not ok. No keep -> RemovePrintObject", Array.Empty<object>());
                                }
                            }
                        }
                        catch (Exception ex2)
                        {
                            Logger.General("ReleaseJobs", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 604).Error(device.UniqueIdentifier, "Error while setting print status for job ID " + releaseJobInfo3.JobID + " Execption: " + ex2, Array.Empty<object>());
                        }
                    }
                }
            }
            // Message parts are appended in this order: unknown client, unreachable, failed. Each
            // part gives its count and the batch size jobs.Count, and the last two also give the
            // host names.
            if (unknownClientJobs > 0)
            {
                clientErrorMessage += string.Format(Text.GetText("client_service.ewb.unknown_client.printing"), unknownClientJobs, jobs.Count);
            }
            if (unreachableJobs > 0)
            {
                // Removes the trailing separator, e.g. "pc1, pc2, " becomes "pc1, pc2". This
                // happens only here, before the unreachable message.
                if (clientHostNames.EndsWith(", "))
                {
                    clientHostNames = clientHostNames.Substring(0, clientHostNames.Length - 2);
                }
                clientErrorMessage += string.Format(Text.GetText("client_service.ewb.client_not_reachable.printing"), unreachableJobs, jobs.Count, clientHostNames);
            }
            if (failedJobs > 0)
            {
                clientErrorMessage += string.Format(Text.GetText("client_service.ewb.error.printing"), failedJobs, jobs.Count, clientHostNames);
            }
            // Any client error while a single-print job was printing resets the single-print state
            // for this device and user.
            if (!string.IsNullOrEmpty(clientErrorMessage) & isUserPrinting)
            {
                JobFactory.ResetEwbSinglePrint(device, user, "client error");
            }
            return cloudPrintJobInfo;
        }

        /// <summary>
        /// Releases the user's listed jobs in one go after checking the license and the session's
        /// print right. Without the print right, quota statuses give NoQuota, permission statuses
        /// NoPermissions and anything else DeviceError; JobErrorHandler gets that reason and
        /// nothing is released.
        /// </summary>
        public void QuickPrint()
        {
            string uniqueIdentifier = this.device.UniqueIdentifier;
            bool hideColor = false;
            IEbxSession ebxSession = null;
            JobErrorReason errorReason = JobErrorReason.OtherError;
            if (this.device.IsLicensedOrTrial())
            {
                ebxSession = EbxSessionFactory.GetOrCreateSession(this.device, this.user);
                if (ebxSession != null)
                {
                    // Color jobs are hidden from the list only when the device is set to hide them
                    // and the session lacks the color-print right.
                    if (this.device.HideColorPrintIfNoRights && ebxSession.Rights[EbxPermission.ColorPrint] != EbxRightStatus.OK)
                    {
                        hideColor = true;
                    }
                    if (ebxSession.Rights[EbxPermission.PrintJob] != EbxRightStatus.OK)
                    {
                        Logger.General("QuickPrint", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 643).Info(uniqueIdentifier, "Quick print not possible. RightStatus for printing is " + ebxSession.Rights[EbxPermission.PrintJob].ToString(), Array.Empty<object>());
                        if (ebxSession.Rights[EbxPermission.PrintJob] == EbxRightStatus.NoQuotaUser || ebxSession.Rights[EbxPermission.PrintJob] == EbxRightStatus.NoQuotaDepartment || ebxSession.Rights[EbxPermission.PrintJob] == EbxRightStatus.NoQuotaDevice)
                        {
                            EventLogger.Warning("event.printing.notification.reason.no_quota", new string[]
                            {
                        "(" + ebxSession.Rights[EbxPermission.PrintJob].ToString() + ")"
                            });
                            errorReason = JobErrorReason.NoQuota;
                        }
                        else if (ebxSession.Rights[EbxPermission.PrintJob] == EbxRightStatus.NoPermUser || ebxSession.Rights[EbxPermission.PrintJob] == EbxRightStatus.NoPermGroup || ebxSession.Rights[EbxPermission.PrintJob] == EbxRightStatus.NoPermGroupEntraId || ebxSession.Rights[EbxPermission.PrintJob] == EbxRightStatus.NoPermDepartment || ebxSession.Rights[EbxPermission.PrintJob] == EbxRightStatus.NoPermDevice)
                        {
                            EventLogger.Warning("event.printing.notification.reason.no_permissions", new string[]
                            {
                        " (" + ebxSession.Rights[EbxPermission.PrintJob].ToString() + ")"
                            });
                            errorReason = JobErrorReason.NoPermissions;
                        }
                        else
                        {
                            errorReason = JobErrorReason.DeviceError;
                        }
                        new JobErrorHandler().HandleErrorQuickPrint(this.device, this.user, errorReason);
                        return;
                    }
                }
            }
            else
            {
                Logger.General("QuickPrint", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 662).Error(uniqueIdentifier, "device is not licensed", Array.Empty<object>());
                return;
            }
            List<IJob> list = new List<IJob>();
            List<IJob> jobs = this.GetJobs(hideColor);
            // Balance-based accounting types filter the list through BalanceChecker before any
            // print object is created.
            if (this.user.AccountingType == UserAccType.Balance || this.user.AccountingType == UserAccType.QuotaAndBalance)
            {
                jobs = new BalanceChecker().GetJobsForBalance(this.user, this.device, jobs);
            }
            // Settings are applied in a fixed order and the last match wins for both color and
            // duplex, with its reason text. Example: a color job with no color right and force
            // erasable blue ends ERASABLEBLUE, because the erasable-blue checks run after the
            // rights check.
            foreach (IJob job in jobs)
            {
                IPrint print = job.CreatePrintObject(this.device, this.user);
                print.Status = PrintJobStatus.Transfer;
                print.StartTime = DateTime.Now;
                print.LastError = "";
                string colorReason = string.Empty;
                string duplexReason = string.Empty;
                if (PrintSettingsChecker.CheckDefaultMono(job, this.device))
                {
                    print.SetColor = EbxRenderModes.GRAYSCALE;
                    colorReason = "PrintBwByDefault active. Changed to GRAYSCALE.";
                }
                EbxDuplexMode ebxDuplexMode = PrintSettingsChecker.CheckDefaultDuplexMode(job, this.device);
                if (ebxDuplexMode == EbxDuplexMode.DuplexBook)
                {
                    print.SetDuplex = EbxDuplexMode.DuplexBook;
                    duplexReason = "PrintDuplexByDefault active. Changed to DuplexBook.";
                }
                if (ebxDuplexMode == EbxDuplexMode.Simplex)
                {
                    print.SetDuplex = EbxDuplexMode.Simplex;
                    duplexReason = "PrintSimplexByDefault active. Changed to Simplex.";
                }
                // Force duplex and script duplex apply only to simplex jobs; when both match, the
                // script's reason text is the one logged.
                if (job.DuplexMode == EbxDuplexMode.Simplex)
                {
                    if (PrintSettingsChecker.CheckForceDuplex(job, this.device))
                    {
                        print.SetDuplex = EbxDuplexMode.DuplexBook;
                        duplexReason = "force_duplex active. Changed to DuplexBook.";
                    }
                    if (job.ScriptConvertToDuplex)
                    {
                        print.SetDuplex = EbxDuplexMode.DuplexBook;
                        duplexReason = "ScriptConvertToDuplex active. Changed to DuplexBook.";
                    }
                }
                // Force mono and script grayscale are checked only for jobs that are not already
                // grayscale.
                if (job.RenderMode != EbxRenderModes.GRAYSCALE)
                {
                    if (PrintSettingsChecker.CheckForceMono(job, this.device))
                    {
                        print.SetColor = EbxRenderModes.GRAYSCALE;
                        colorReason = "force_mono active. Changed to GRAYSCALE.";
                    }
                    if (job.ScriptConvertToBW)
                    {
                        print.SetColor = EbxRenderModes.GRAYSCALE;
                        colorReason = "ScriptConvertToBW active. Changed to GRAYSCALE.";
                    }
                }
                // A missing color right overrides every earlier color choice, but not the
                // erasable-blue checks after it.
                if (ebxSession.Rights[EbxPermission.ColorPrint] != EbxRightStatus.OK)
                {
                    print.SetColor = EbxRenderModes.GRAYSCALE;
                    colorReason = "No color rights. Changed to GRAYSCALE";
                }
                if (job.RenderMode != EbxRenderModes.ERASABLEBLUE)
                {
                    if (PrintSettingsChecker.CheckForceErasableBlue(job, this.device))
                    {
                        print.SetColor = EbxRenderModes.ERASABLEBLUE;
                        colorReason = "force_erasable_blue active. Changed to Erasable Blue.";
                    }
                    if (job.ScriptConvertToEB)
                    {
                        print.SetColor = EbxRenderModes.ERASABLEBLUE;
                        colorReason = "ScriptConvertToEB active. Changed to Erasable Blue.";
                    }
                }
                // Color and duplex reasons are joined into one log line per job, written only when
                // something changed.
                string reasonLog = string.Empty;
                if (!string.IsNullOrEmpty(colorReason))
                {
                    reasonLog = reasonLog + " " + colorReason;
                }
                if (!string.IsNullOrEmpty(duplexReason))
                {
                    reasonLog = reasonLog + " " + duplexReason;
                }
                if (!string.IsNullOrEmpty(reasonLog))
                {
                    Logger.General("QuickPrint", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\Printing.cs", 744).Info(uniqueIdentifier, job.JobId + " " + reasonLog, Array.Empty<object>());
                }
                // Project names are copied from the session only for jobs with no popup.
                if (ebxSession != null && job.PopupType == PopupType.None)
                {
                    job.ProjectName = ebxSession.Project;
                    job.SubprojectName = ebxSession.Subproject;
                }
                list.Add(job);
            }
            // Waits device.QuickPrintWait before releasing through the embedded path. ReleaseJobs
            // then reads SetColor and SetDuplex from each job's print object, and the client error
            // message goes unused.
            if (list.Count > 0)
            {
                Thread.Sleep(this.device.QuickPrintWait);
                string unusedClientErrorMessage;
                this.ReleaseJobsEmbedded(list, out unusedClientErrorMessage);
            }
        }
        #endregion
    }
}
