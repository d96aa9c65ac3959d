/*
 * Handles the queue page's batch Ajax actions on print jobs and queues, along with helpers for
 * direct-queue IP detection, monitor reachability, drawer and paper settings, and job status
 * markup. Public actions read their input from WebRequestArguments, work through the DataBase
 * factories, and return a JObject: either a reply (often a localized "message"), an empty object,
 * or error JSON from WebTools. Most of them catch every exception, log it, and return its message
 * as that error. The job batch actions share one pattern: they take the posted "elements" ids, and
 * when "allSelected" is "true" they replace them with the ids from GetJobOidsForAllSelected,
 * passing the posted ids to it as exceptions.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using quaravan.Core;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Misc;
using quaravan.Core.PrinterManager;
using quaravan.Core.Util;
using quaravan.Core.Web;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Html;
using quaravan.WebServer.Html.Templates;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Session;
using App = quaravan.Core.App;

namespace quaravan.WebServer.Management.Ajax
{
	internal sealed partial class AjaxQueuePage
	{
		/// <summary>
		/// Releases the chosen jobs to one target device. The jobs are loaded and grouped by owner
		/// name. Each job is given a print object bound to the device, either newly created or
		/// re-pointed, and the posted keep flag is set on it. The jobs are then released one owner
		/// at a time through Printing. The reply sets the released count against the number of
		/// requested ids: with six ids, where one owner holding two jobs is skipped, the reply
		/// reads 4 of 6.
		/// </summary>
		public JObject QueueDoBatchPrintEb(WebRequestArguments args)
		{
			Lang language = App.Config.Language;
			JObject result;
			try
			{
				// "target" holds the device id as text; it is parsed only after the
				// empty-selection check has passed.
				string deviceOid = args.GetStringValue("target");
				bool keep = args.GetBool("keep", false);
				bool allSelected = args.GetStringValue("allSelected") == "true";
				// Filtering first means ids that return no job do not count toward the
				// empty-selection check below.
				List<OID> jobOids = this.FilterJobOidsForBatch(args.GetOidList("elements"));
				// An empty selection is an error only when allSelected is off; the reply then uses
				// the "in process" text.
				if (jobOids.Count <= 0 && !allSelected)
				{
					result = WebTools.CreateErrorJson(Text.GetText("queue.box.batch.in.process", language));
				}
				else
				{
					IDevice device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(deviceOid));
					if (device != null)
					{
						if (allSelected)
						{
							// In allSelected mode the posted ids act as exclusions, and the result
							// replaces jobOids, so every count below refers to the whole selected
							// set.
							jobOids = this.GetJobOidsForAllSelected(args, jobOids);
						}
						long releasedCount = 0L;
						List<IJob> jobs = new List<IJob>();
						// An id whose job is not found is dropped here but still counted in
						// jobOids.Count.
						foreach (OID oid in jobOids)
						{
							IJob job = DataBase.JobFactory.FindByOID(oid);
							if (job != null)
							{
								jobs.Add(job);
							}
						}
						// The default Dictionary comparer is ordinal, so owner names differing
						// only in case form separate groups; a null UserName makes ContainsKey
						// throw, which ends the whole request in the catch block.
						Dictionary<string, List<IJob>> jobsByOwner = new Dictionary<string, List<IJob>>();
						foreach (IJob ownedJob in jobs)
						{
							if (jobsByOwner.ContainsKey(ownedJob.UserName))
							{
								jobsByOwner[ownedJob.UserName].Add(ownedJob);
							}
							else
							{
								jobsByOwner.Add(ownedJob.UserName, new List<IJob>
								{
									ownedJob
								});
							}
						}
						// Walks the owner groups with an explicit enumerator and leaves the loop
						// once MoveNext returns false.
						using (Dictionary<string, List<IJob>>.Enumerator enumerator = jobsByOwner.GetEnumerator())
						{
							while (true)
							{
								if (!enumerator.MoveNext())
								{
									break;
								}
								KeyValuePair<string, List<IJob>> ownerJobs = enumerator.Current;
								// Jobs whose owner name does not resolve are skipped. They stay
								// held, but they are still counted in jobOids.Count for the reply
								// message.
								IUser user = DataBase.UserFactory.FindByName(ownerJobs.Key, true);
								if (user != null)
								{
									foreach (IJob ownedJob in ownerJobs.Value)
									{
										// A job without a print object gets one for this device
										// and user; an existing print object has its device
										// overwritten with the new target.
										if (ownedJob.PrintOrNull == null)
										{
											ownedJob.CreatePrintObject(device, user);
										}
										else
										{
											ownedJob.PrintOrNull.SetDevice(device);
										}
										// Keep is set on every job of a resolved owner before any
										// of them is released.
										ownedJob.PrintOrNull.Keep = keep;
									}
									// The login-init step runs once per owner, before release, for
									// every device type except SOLVIMEXGENERIC.
									if (device.Type != DeviceType.SOLVIMEXGENERIC)
									{
										new LoginInitProcess().ProcessAtNewJob(device, user, user.Name);
									}
									// A separate Printing instance is built per owner, so each
									// group is released under its own user.
									new Printing(device, user).ReleaseJobs(ownerJobs.Value);
									// Printing releases nothing to a device that is neither
									// licensed nor in trial (Demo), so those jobs are not counted.
									if (device.IsLicensedOrTrial())
									{
										// The whole group size is added at once; the result of
										// ReleaseJobs for individual jobs is not consulted.
										releasedCount += ownerJobs.Value.Count;
									}
								}
							}
						}
						JObject reply = new JObject();
						// The message tells how many of the requested jobs were released; the
						// single-job text is chosen by the number of requested ids.
						if (jobOids.Count == 1)
						{
							reply.Add("message", Text.GetText("queue.box.batch.print.eb.one.message", language));
						}
						else
						{
							reply.Add("message", string.Format(Text.GetText("queue.box.batch.print.eb.message", language), releasedCount, jobOids.Count));
						}
						result = reply;
					}
					else
					{
						// Logs the acting user and the raw target text; the reply text "unknown
						// device" is not localized.
						Logger.Management("QueueDoBatchPrintEb", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2344).Error(string.Format("[{0}] unknown device BsonId '{1}'", this.execUser, deviceOid), Array.Empty<object>());
						result = WebTools.CreateErrorJson("unknown device");
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure, including a failure to parse the target id, ends here and returns
				// the exception message as the error.
				Logger.Management("QueueDoBatchPrintEb", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2351).Error(ex);
				result = WebTools.CreateErrorJson(ex.Message);
			}
			return result;
		}

		/// <summary>
		/// Reassigns the selected jobs to the user given by "userOid" in one MultipleChangeUser
		/// call, passing the acting user along. Unlike the print and delete actions, the posted ids
		/// are used as sent, without FilterJobOidsForBatch.
		/// </summary>
		public JObject QueueDoBatchChangeUser(WebRequestArguments args)
		{
			Lang language = App.Config.Language;
			JObject result;
			try
			{
				bool allSelected = args.GetStringValue("allSelected") == "true";
				List<OID> jobOids = args.GetOidList("elements");
				string userOid = args.GetStringValue("userOid");
				if (jobOids.Count <= 0 && !allSelected)
				{
					result = WebTools.CreateErrorJson(Text.GetText("queue.box.batch.in.process", language));
				}
				else
				{
					// The target user must resolve before any job changes; otherwise the action
					// logs the id and returns "unknown user".
					IUser user = DataBase.UserFactory.FindByOID(DataBase.Oid.Parse(userOid));
					if (user != null)
					{
						if (allSelected)
						{
							jobOids = this.GetJobOidsForAllSelected(args, jobOids);
						}
						// changedCount is the count reported by MultipleChangeUser. It is shown against the
						// requested count, e.g. "3 of 5".
						long changedCount = DataBase.JobFactory.MultipleChangeUser(this.execUser, jobOids, user);
						JObject reply = new JObject();
						if (jobOids.Count == 1)
						{
							reply.Add("message", Text.GetText("queue.box.batch.change.user.one.message", language));
						}
						else
						{
							reply.Add("message", string.Format(Text.GetText("queue.box.batch.change.user.message", language), changedCount, jobOids.Count));
						}
						result = reply;
					}
					else
					{
						Logger.Management("QueueDoBatchChangeUser", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2377).Error(string.Format("[{0}] unknown user BsonId '{1}'", this.execUser, userOid), Array.Empty<object>());
						result = WebTools.CreateErrorJson("unknown user");
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Management("QueueDoBatchChangeUser", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2385).Error(ex);
				result = WebTools.CreateErrorJson(ex.Message);
			}
			return result;
		}

		/// <summary>
		/// Deletes the selected jobs through JobRemover with reason DeletedByUser and returns an
		/// empty JObject on success. The logged count is the number of ids, which in allSelected
		/// mode is the filtered set minus the exclusions.
		/// </summary>
		public JObject QueueDoBatchDeleteJobs(WebRequestArguments args)
		{
			Lang language = App.Config.Language;
			JObject result;
			try
			{
				bool allSelected = args.GetStringValue("allSelected") == "true";
				List<OID> jobOids = this.FilterJobOidsForBatch(args.GetOidList("elements"));
				if (jobOids.Count <= 0 && !allSelected)
				{
					result = WebTools.CreateErrorJson(Text.GetText("queue.box.batch.in.process", language));
				}
				else
				{
					if (allSelected)
					{
						jobOids = this.GetJobOidsForAllSelected(args, jobOids);
					}
					Logger.Management("QueueDoBatchDeleteJobs", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2401).Info(string.Format("[{0}] delete {1} jobs", this.execUser, jobOids.Count), Array.Empty<object>());
					// The jobs are loaded for the remover in one call from the final id list.
					List<IJob> jobs = DataBase.JobFactory.GetAllForOIDs(jobOids);
					new JobRemover().DeleteJobsNoSourceLog(jobs, EcoReason.DeletedByUser);
					result = new JObject();
				}
			}
			catch (Exception ex)
			{
				Logger.Management("QueueDoBatchDeleteJobs", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2412).Error(ex);
				result = WebTools.CreateErrorJson(ex.Message);
			}
			return result;
		}

		/// <summary>
		/// Removes jobs from a direct queue. For each job it first writes an Eco accounting record
		/// with reason Recycled, then asks the queue's monitor to cancel the job, then deletes the
		/// job from the database. The queue comes from "queueOid", the same parameter that
		/// GetJobOidsForAllSelected reads.
		/// </summary>
		public JObject QueueDoDeleteDirectJobs(WebRequestArguments args)
		{
			Lang language = App.Config.Language;
			JObject result;
			try
			{
				bool allSelected = args.GetStringValue("allSelected") == "true";
				List<OID> jobOids = this.FilterJobOidsForBatch(args.GetOidList("elements"));
				string queueOid = args.GetStringValue("queueOid");
				// The queue is resolved before the selection check, so its lookup runs even when
				// the request is rejected as empty.
				IQueue queue = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(queueOid));
				if (jobOids.Count <= 0 && !allSelected)
				{
					result = WebTools.CreateErrorJson(Text.GetText("queue.box.batch.in.process", language));
				}
				else
				{
					if (allSelected)
					{
						jobOids = this.GetJobOidsForAllSelected(args, jobOids);
					}
					Logger.Management("QueueDoDeleteDirectJobs", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2430).Info(string.Format("[{0}] delete {1} jobs", this.execUser, jobOids.Count), Array.Empty<object>());
					List<IJob> jobs = DataBase.JobFactory.GetAllForOIDs(jobOids);
					IMonitor monitor = DataBase.MonitorFactory.FindByOID(queue.MonitorID);
					// One connector, built from the monitor's IP and port, is reused for every job
					// in the loop.
					PrinterManagerConnector printerManagerConnector = new PrinterManagerConnector(monitor.IpAddress, monitor.Port);
					foreach (IJob job in jobs)
					{
						IUser user;
						// When the job has a print object, its PrintUserOid is charged; otherwise
						// the job's UserOid is charged.
						if (job.PrintOrNull != null)
						{
							user = DataBase.UserFactory.FindByOID(job.PrintOrNull.PrintUserOid);
						}
						else
						{
							user = DataBase.UserFactory.FindByOID(job.UserOid);
						}
						if (user != null)
						{
							RecordData recordData = new RecordData();
							// The record data is built for the original user before any template
							// swap, so the swap only changes which user the record is filed under.
							recordData = new Accounting(user).CreateRecordDataForEco(job, queue, EcoReason.Recycled);
							// A multi-user copy is charged to its template only when all three
							// conditions hold. If the template id does not resolve, the record
							// stays with the copy.
							if (user.IsMultiUserCopy && user.MultiUserTemplate != null && App.Config.ChromeMultiUsersAccountAsTemplate)
							{
								IUser templateUser = DataBase.UserFactory.FindByOID(user.MultiUserTemplate);
								if (templateUser != null)
								{
									Logger.System("QueueDoDeleteDirectJobs", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2451).Info("MultiUser accounting will be changed from user " + user.Name + " to template " + templateUser.Name, Array.Empty<object>());
									user = templateUser;
								}
							}
							DataBase.RecordFactory.Create(user, recordData, RecordType.Eco);
						}
						// Cancel and delete run even when no user resolved, so such jobs are
						// removed without an Eco record. An exception stops the loop: jobs already
						// handled stay deleted, and later jobs are left untouched.
						printerManagerConnector.CancelDirectJob(job, queue);
						DataBase.JobFactory.Delete(job);
					}
					result = new JObject();
				}
			}
			catch (Exception ex)
			{
				Logger.Management("QueueDoDeleteDirectJobs", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2469).Error(ex);
				result = WebTools.CreateErrorJson(ex.Message);
			}
			return result;
		}

		/// <summary>
		/// Applies posted settings to many queues at once and reports how many changed against how
		/// many were targeted, for example "2 of 3".
		/// </summary>
		public JObject QueueDoBatchChangeQueue(WebRequestArguments args)
		{
			Lang language = App.Config.Language;
			JObject result;
			try
			{
				string attr = args.GetStringValue("attr");
				// The target queues come from the list parameters of the request, not from a
				// posted element list. The reply compares changedCount with that count.
				List<OID> oidsForBatchOperation = DataBase.QueueFactory.GetOidsForBatchOperation(new PaginatedListParameters(args));
				// The full argument map is passed, not just the setting keys; which keys are
				// applied is decided inside MultipleChangeQueueSettings.
				long changedCount = DataBase.QueueFactory.MultipleChangeQueueSettings(oidsForBatchOperation, args.ToMap());
				result = new JObject
				{
					{
						"message",
						string.Format(Text.GetText("queue.box.batch.settings.message", language), changedCount, oidsForBatchOperation.Count)
					}
				};
			}
			catch (Exception ex)
			{
				Logger.Management("QueueDoBatchChangeQueue", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2483).Error(ex);
				result = WebTools.CreateErrorJson(ex.Message);
			}
			return result;
		}

		/// <summary>
		/// Builds the allSelected job list from three inputs: the queue in "queueOid", the optional
		/// user filter ids in "filter", and the posted ids passed as exceptOids.
		/// </summary>
		private List<OID> GetJobOidsForAllSelected(WebRequestArguments args, List<OID> exceptOids)
		{
			OID queueOid = DataBase.Oid.Parse(args.GetStringValue("queueOid"));
			List<OID> oidList = args.GetOidList("filter");
			return DataBase.JobFactory.GetSelectedWithUserFilter(queueOid, oidList, exceptOids);
		}

		/// <summary>
		/// Maps each job that GetAllForOIDs returns to its Oid, so the result holds only ids for
		/// which a job came back, in that call's order.
		/// </summary>
		private List<OID> FilterJobOidsForBatch(List<OID> oids)
		{
			return (from job in DataBase.JobFactory.GetAllForOIDs(oids)
			select job.Oid).ToList<OID>();
		}

		/// <summary>
		/// Lists the direct queues (Direct, IppDirect, EbxDirect) whose fallback is the queue in
		/// "queueOid", as oid/name pairs under "fallbackQueuesArray". The array is empty when none
		/// match. There is no try/catch here, so exceptions reach the caller.
		/// </summary>
		public JObject QueueGetDirectQueuesWithFallbackActive(WebRequestArguments args)
		{
			JObject result = new JObject();
			OID queueOid = DataBase.Oid.Parse(args.GetStringValue("queueOid"));
			// The inner filter drops queues with a null fallback id before Equals is applied to
			// the requested id.
			List<IQueue> queues = (from q in (from q in DataBase.QueueFactory.GetAllForTypes(new QueueType[]
			{
				QueueType.Direct,
				QueueType.IppDirect,
				QueueType.EbxDirect
			})
			where !q.DirectOrNull.FallbackQueueID.IsNull
			select q)
			where q.DirectOrNull.FallbackQueueID.Equals(queueOid)
			select q).ToList<IQueue>();
			JArray fallbackQueues = new JArray();
			foreach (IQueue queue in queues)
			{
				fallbackQueues.Add(new JObject
				{
					{
						"oid",
						queue.Oid.ToString()
					},
					{
						"name",
						queue.Name
					}
				});
			}
			result.Add("fallbackQueuesArray", fallbackQueues);
			return result;
		}

		/// <summary>
		/// Returns the IP for a direct queue. With AutoDetectIp set, it asks the queue's monitor
		/// and writes a non-empty answer into the queue's IpAddress. A failure is logged and leaves
		/// the result empty. Without auto-detect, the stored address is returned unchanged. The
		/// queue object is modified but not saved here.
		/// </summary>
		private static string GetIpFor(IQueue queue, bool disableRawPrintingAndSnmpAccountingIfNeeded)
		{
			string result = string.Empty;
			if (queue.DirectOrNull.AutoDetectIp)
			{
				try
				{
					IMonitor monitor = DataBase.MonitorFactory.FindByOID(queue.MonitorID);
					// The request lists one queue, so element 0 is this queue's answer.
					result = new PrinterManagerConnector(monitor.IpAddress, monitor.Port).GetIpsForQueues(new List<IQueue>
					{
						queue
					})[0];
					if (!string.IsNullOrEmpty(result))
					{
						queue.DirectOrNull.IpAddress = result;
					}
				}
				catch (Exception ex)
				{
					Logger.System("GetIpFor", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2923).Error(ex);
				}
				// The test reads the stored IpAddress, not the result. An older stored address
				// therefore keeps raw printing and SNMP accounting on, even when detection
				// returned empty.
				if (disableRawPrintingAndSnmpAccountingIfNeeded && string.IsNullOrEmpty(queue.DirectOrNull.IpAddress))
				{
					queue.DirectOrNull.RawPrint = false;
					queue.DirectOrNull.IsSnmpAccounted = false;
				}
			}
			else
			{
				result = queue.DirectOrNull.IpAddress;
			}
			return result;
		}

		/// <summary>
		/// Resolves the given host name or address and returns true if any resolved address is
		/// loopback or one of this machine's own addresses; "localhost", for example, yields true
		/// through loopback. Any DNS failure returns false.
		/// </summary>
		private bool IsLocalIpAddress(string ip)
		{
			bool result;
			try
			{
				// The local address list is resolved once per call, before the target is resolved.
				IPAddress[] localIPs = Dns.GetHostAddresses(Dns.GetHostName());
				result = (from hostIP in Dns.GetHostAddresses(ip)
				where IPAddress.IsLoopback(hostIP) || localIPs.Contains(hostIP)
				select hostIP).Count<IPAddress>() > 0;
			}
			catch
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Refreshes the monitor's IPP ports first, then sends a GET to /isalive over plain http on
		/// IppPort. It returns true only when the body is exactly "ok", which is case-sensitive and
		/// allows no trailing newline. Any other body or any exception is logged and gives false.
		/// </summary>
		private bool IsAlive(IMonitor monitor)
		{
			string answer = string.Empty;
			this.UpdateMonitorIppAndIppsPort(monitor);
			string url = "http://" + monitor.IpAddress + ":" + monitor.IppPort.ToString() + "/isalive";
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)System.Net.WebRequest.Create(url);
				// Accepting gzip and deflate lets a compressed reply be decoded before the text
				// comparison.
				httpWebRequest.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
				using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
				{
					using (Stream responseStream = httpWebResponse.GetResponseStream())
					{
						using (StreamReader streamReader = new StreamReader(responseStream))
						{
							answer = streamReader.ReadToEnd();
						}
					}
				}
				if (answer == "ok")
				{
					return true;
				}
				Logger.General("IsAlive", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2961).Error(null, "Error at isalive for IppsServer. Answers: " + answer, Array.Empty<object>());
			}
			catch (Exception ex)
			{
				Logger.General("IsAlive", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2964).Error(null, "Error at isalive for IppsServer. Exception: " + ((ex != null) ? ex.ToString() : null), Array.Empty<object>());
			}
			return false;
		}

		/// <summary>
		/// Runs only in a pro installation. It reads IppHttpPort and IppHttpsPort from the
		/// monitor's printer manager and copies each into the monitor when it parses to a non-zero
		/// int. For example, "631" sets 631, while "abc" fails TryParse, leaves 0, and keeps the
		/// old port. Errors are logged and the ports stay unchanged.
		/// </summary>
		private void UpdateMonitorIppAndIppsPort(IMonitor monitor)
		{
			bool proVersion = App.Installation.ProVersion;
			if (proVersion)
			{
				try
				{
					PrinterManagerConnector printerManagerConnector = new PrinterManagerConnector(monitor.IpAddress, monitor.Port);
					// If GetParameter returns null, ToString throws, and the catch below leaves
					// both ports as they were.
					string ippPortText = printerManagerConnector.GetParameter("IppHttpPort").ToString();
					string ippsPortText = printerManagerConnector.GetParameter("IppHttpsPort").ToString();
					int ippPort = 0;
					int.TryParse(ippPortText, out ippPort);
					int ippsPort = 0;
					int.TryParse(ippsPortText, out ippsPort);
					if (ippPort != 0)
					{
						monitor.IppPort = ippPort;
					}
					if (ippsPort != 0)
					{
						monitor.IppsPort = ippsPort;
					}
				}
				catch (Exception ex)
				{
					Logger.System("UpdateMonitorIppAndIppsPort", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2987).Error(ex);
				}
			}
		}

		/// <summary>
		/// Validates and sets five drawer and paper settings on one queue. The four list-based
		/// values are checked in order, and the first invalid one returns the error; setters
		/// already applied for earlier values stay on the queue object. Nothing here saves the
		/// queue. On success the reply is an empty JObject.
		/// </summary>
		public JObject QueueDoChangeDrawerPaperConfig(WebRequestArguments args)
		{
			OID oid = args.GetOID("oid");
			IQueue queue = DataBase.QueueFactory.FindByOID(oid);
			bool unknownQueue = queue == null;
			JObject result;
			if (unknownQueue)
			{
				Logger.Management("QueueDoChangeDrawerPaperConfig", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2997).Error(string.Format("[{0}] unknown queue BsonId '{1}'", this.execUser, oid), Array.Empty<object>());
				result = WebTools.CreateErrorJson("unknown queue");
			}
			else
			{
				string drawer = args.GetStringValue("drawer");
				string paperSize = args.GetString("paperSize");
				string paperType = args.GetString("paperType");
				string scalingType = args.GetString("scalingType");
				string convertImageSize = args.GetString("convertImageSize");
				// An empty value passes the check and is written through, for example
				// SetDrawer("").
				if (App.Config.DrawerPaperConfigAllDrawers.Contains(drawer) || string.IsNullOrEmpty(drawer))
				{
					queue.SetDrawer = drawer;
				}
				else
				{
					result = WebTools.CreateErrorJson(string.Format(Text.GetText("queue.box.drawer_paper_config.error_insert"), drawer, App.Config.DrawerPaperConfigAllDrawers));
					return result;
				}
				if (App.Config.DrawerPaperConfigAllPaperSizes.Contains(paperSize) || string.IsNullOrEmpty(paperSize))
				{
					queue.SetPaperSize = paperSize;
				}
				else
				{
					result = WebTools.CreateErrorJson(string.Format(Text.GetText("queue.box.drawer_paper_config.error_insert"), paperSize, App.Config.DrawerPaperConfigAllPaperSizes));
					return result;
				}
				if (App.Config.DrawerPaperConfigAllPaperTypes.Contains(paperType) || string.IsNullOrEmpty(paperType))
				{
					queue.SetPaperType = paperType;
				}
				else
				{
					result = WebTools.CreateErrorJson(string.Format(Text.GetText("queue.box.drawer_paper_config.error_insert"), paperType, App.Config.DrawerPaperConfigAllPaperTypes));
					return result;
				}
				if (App.Config.DrawerPaperConfigAllScalingTypes.Contains(scalingType) || string.IsNullOrEmpty(scalingType))
				{
					queue.SetScalingType = scalingType;
				}
				else
				{
					result = WebTools.CreateErrorJson(string.Format(Text.GetText("queue.box.drawer_paper_config.error_insert"), scalingType, App.Config.DrawerPaperConfigAllScalingTypes));
					return result;
				}
				// An empty convertImageSize leaves ConvertImageSize unchanged, unlike the four
				// settings above, where an empty value is written.
				if (!string.IsNullOrEmpty(convertImageSize))
				{
					try
					{
						queue.ConvertImageSize = EnumUtil.Parse<AsposePaperFormat>(convertImageSize);
					}
					catch (Exception ex)
					{
						Logger.General("QueueDoChangeDrawerPaperConfig", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 3035).Error(queue.Name, "Error while parsing convertImageSize: " + ((ex != null) ? ex.ToString() : null), Array.Empty<object>());
						// The error lists every AsposePaperFormat name joined by ", " as the
						// allowed values.
						result = WebTools.CreateErrorJson(string.Format(Text.GetText("queue.box.drawer_paper_config.error_insert"), convertImageSize, string.Join(", ", (from v in Enum.GetValues(typeof(AsposePaperFormat)).Cast<AsposePaperFormat>()
						select v.ToString()).ToArray<string>())));
						return result;
					}
				}
				result = new JObject();
			}
			return result;
		}

		/// <summary>
		/// Turns a print object's status into a pair of strings. For the job table, status is a CSS
		/// class name and statusHint is a span preceded by a space. Otherwise both strings are HTML
		/// spans holding localized text. A null print object, or a status not listed below, leaves
		/// both strings empty.
		/// </summary>
		private void GetStatusAndStatusHintForJob(IPrint printOrNull, bool isForJobTable, out string status, out string statusHint)
		{
			status = string.Empty;
			statusHint = string.Empty;
			if (printOrNull != null)
			{
				switch (printOrNull.Status)
				{
				case PrintJobStatus.Printed:
				{
					if (isForJobTable)
					{
						status = "status_printed";
						statusHint = " <span class='statusbar_hint_status_printed'>" + Text.GetText("queue.jobs.table.hint.printed") + "</span>";
					}
					else
					{
						status = "<span class='hint_status_printed'>" + Text.GetText("queue.box.job.props.status.printed") + "</span>";
						statusHint = "<span class='hint_status_printed'>" + Text.GetText("queue.jobs.table.hint.printed") + "</span>";
					}
					break;
				}
				case PrintJobStatus.Error:
				{
					// LastError is appended after ": " through the hint's format string: "paper
					// jam" becomes ": paper jam", and an empty LastError adds nothing.
					string lastError = string.IsNullOrEmpty(printOrNull.LastError) ? "" : (": " + printOrNull.LastError);
					if (isForJobTable)
					{
						status = "status_error";
						statusHint = " <span class='statusbar_hint_status_error'>" + string.Format(Text.GetText("queue.jobs.table.hint.error"), lastError) + "</span>";
					}
					else
					{
						status = "<span class='hint_status_error'>" + Text.GetText("queue.box.job.props.status.error") + "</span>";
						lastError = (string.IsNullOrEmpty(printOrNull.LastError) ? "" : (": " + printOrNull.LastError));
						statusHint = "<span class='hint_status_error'>" + string.Format(Text.GetText("queue.jobs.table.hint.error"), lastError) + "</span>";
					}
					break;
				}
				case PrintJobStatus.Transfer:
				{
					if (isForJobTable)
					{
						status = "status_process";
						statusHint = " <span class='statusbar_hint_status_process'>" + Text.GetText("queue.jobs.table.hint.transfer") + "</span>";
					}
					else
					{
						status = "<span class='hint_status_process'>" + Text.GetText("queue.box.job.props.status.transfer") + "</span>";
						statusHint = " <span class='hint_status_process'>" + Text.GetText("queue.jobs.table.hint.transfer") + "</span>";
					}
					break;
				}
				case PrintJobStatus.PrinterManager:
				{
					if (isForJobTable)
					{
						status = "status_process";
						statusHint = " <span class='statusbar_hint_status_process'>" + Text.GetText("queue.jobs.table.hint.printer_manager") + "</span>";
					}
					else
					{
						// For PrinterManager, the properties status reuses the transfer text,
						// while the hint uses the printer_manager text.
						status = "<span class='hint_status_process'>" + Text.GetText("queue.box.job.props.status.transfer") + "</span>";
						statusHint = " <span class='hint_status_process'>" + Text.GetText("queue.jobs.table.hint.printer_manager") + "</span>";
					}
					break;
				}
				case PrintJobStatus.Ready:
				{
					if (isForJobTable)
					{
						status = "status_process";
						statusHint = " <span class='statusbar_hint_status_process'>" + Text.GetText("queue.jobs.table.hint.ready") + "</span>";
					}
					else
					{
						status = "<span class='hint_status_process'>" + Text.GetText("queue.box.job.props.status.ready") + "</span>";
						statusHint = " <span class='hint_status_process'>" + Text.GetText("queue.jobs.table.hint.ready") + "</span>";
					}
					break;
				}
				case PrintJobStatus.Queued:
				{
					if (isForJobTable)
					{
						status = "status_process";
						statusHint = " <span class='statusbar_hint_status_process'>" + Text.GetText("queue.jobs.table.hint.queued") + "</span>";
					}
					else
					{
						status = "<span class='hint_status_process'>" + Text.GetText("queue.box.job.props.status.queued") + "</span>";
						statusHint = "<span class='hint_status_process'>" + Text.GetText("queue.jobs.table.hint.queued") + "</span>";
					}
					break;
				}
				}
			}
		}

		private partial class QueueChanger
		{
			/// <summary>
			/// Stores the queue to change and the acting user name for the class's other members;
			/// the constructor performs no null checks.
			/// </summary>
			public QueueChanger(IQueue queue, string execUser)
			{
				this.queue = queue;
				this.execUser = execUser;
			}

			private IQueue queue;

			private string execUser;
		}
	}
}
