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
		public JObject QueueDoBatchPrintEb(WebRequestArguments args)
		{
			Lang language = App.Config.Language;
			JObject result;
			try
			{
				string stringValue = args.GetStringValue("target");
				bool @bool = args.GetBool("keep", false);
				bool flag = args.GetStringValue("allSelected") == "true";
				// FilterJobOidsForBatch keeps only ids whose job still exists. If every posted job
				// has vanished and allSelected is off, the request ends with the "in process"
				// error.
				List<OID> list = this.FilterJobOidsForBatch(args.GetOidList("elements"));
				// With allSelected an empty element list is valid, because the elements then only
				// name jobs to leave out.
				if (list.Count <= 0 && !flag)
				{
					result = WebTools.CreateErrorJson(Text.GetText("queue.box.batch.in.process", language));
				}
				else
				{
					IDevice device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(stringValue));
					if (device != null)
					{
						if (flag)
						{
							// In "all selected" mode the posted ids are exclusions, not targets.
							// The list becomes every job of queueOid that matches the posted user
							// filter, minus those ids.
							list = this.GetJobOidsForAllSelected(args, list);
						}
						long num = 0L;
						List<IJob> list2 = new List<IJob>();
						foreach (OID oid in list)
						{
							IJob job = DataBase.JobFactory.FindByOID(oid);
							if (job != null)
							{
								list2.Add(job);
							}
						}
						// Jobs are grouped by owner name, so each owner is looked up once and
						// released through one Printing instance per owner.
						Dictionary<string, List<IJob>> dictionary = new Dictionary<string, List<IJob>>();
						foreach (IJob job2 in list2)
						{
							if (dictionary.ContainsKey(job2.UserName))
							{
								dictionary[job2.UserName].Add(job2);
							}
							else
							{
								dictionary.Add(job2.UserName, new List<IJob>
								{
									job2
								});
							}
						}
						using (Dictionary<string, List<IJob>>.Enumerator enumerator2 = dictionary.GetEnumerator())
						{
							while (true)
							{
								bool flag2 = !enumerator2.MoveNext();
								if (flag2)
								{
									break;
								}
								KeyValuePair<string, List<IJob>> keyValuePair = enumerator2.Current;
								// Jobs whose owner name does not resolve are skipped. They stay
								// held, but they are still counted in list.Count for the reply
								// message.
								IUser user = DataBase.UserFactory.FindByName(keyValuePair.Key, true);
								bool flag3 = user != null;
								if (flag3)
								{
									foreach (IJob job3 in keyValuePair.Value)
									{
										// A job without a print object gets one for the target
										// device and owner. An existing one is moved to the target
										// device.
										bool flag4 = job3.PrintOrNull == null;
										if (flag4)
										{
											job3.CreatePrintObject(device, user);
										}
										else
										{
											job3.PrintOrNull.SetDevice(device);
										}
										// This runs after both branches, so CreatePrintObject must
										// leave PrintOrNull set, or this line throws and aborts
										// the whole batch.
										job3.PrintOrNull.Keep = @bool;
									}
									// For every device type except LocalPrinter, the login init
									// for the owner runs before that owner's jobs are released.
									bool flag5 = device.Type != DeviceType.SOLVIMEXGENERIC;
									if (flag5)
									{
										new LoginInitProcess().ProcessAtNewJob(device, user, user.Name);
									}
									new Printing(device, user).ReleaseJobs(keyValuePair.Value);
									// Printing releases nothing to a device that is neither
									// licensed nor in trial (Demo), so those jobs are not counted.
									if (device.IsLicensedOrTrial())
									{
										num += keyValuePair.Value.Count;
									}
								}
							}
						}
						JObject jobject = new JObject();
						// The message tells how many of the requested jobs were released; the
						// single-job text is chosen by the number of requested ids.
						bool flag6 = list.Count == 1;
						if (flag6)
						{
							jobject.Add("message", Text.GetText("queue.box.batch.print.eb.one.message", language));
						}
						else
						{
							jobject.Add("message", string.Format(Text.GetText("queue.box.batch.print.eb.message", language), num, list.Count));
						}
						result = jobject;
					}
					else
					{
						Logger.Management("QueueDoBatchPrintEb", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2344).Error(string.Format("[{0}] unknown device BsonId '{1}'", this.execUser, stringValue), Array.Empty<object>());
						result = WebTools.CreateErrorJson("unknown device");
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Management("QueueDoBatchPrintEb", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2351).Error(ex);
				result = WebTools.CreateErrorJson(ex.Message);
			}
			return result;
		}

		public JObject QueueDoBatchChangeUser(WebRequestArguments args)
		{
			Lang language = App.Config.Language;
			JObject result;
			try
			{
				bool flag = args.GetStringValue("allSelected") == "true";
				// Unlike the other batch actions, these ids are not checked for existence first.
				// MultipleChangeUser receives them as posted.
				List<OID> list = args.GetOidList("elements");
				string stringValue = args.GetStringValue("userOid");
				bool flag2 = list.Count <= 0 && !flag;
				if (flag2)
				{
					result = WebTools.CreateErrorJson(Text.GetText("queue.box.batch.in.process", language));
				}
				else
				{
					// The target user is resolved before the allSelected expansion, so an unknown
					// user fails without querying jobs.
					IUser user = DataBase.UserFactory.FindByOID(DataBase.Oid.Parse(stringValue));
					bool flag3 = user != null;
					if (flag3)
					{
						bool flag4 = flag;
						if (flag4)
						{
							list = this.GetJobOidsForAllSelected(args, list);
						}
						// num is the count reported by MultipleChangeUser. It is shown against the
						// requested count, e.g. "3 of 5".
						long num = (long)DataBase.JobFactory.MultipleChangeUser(this.execUser, list, user);
						JObject jobject = new JObject();
						bool flag5 = list.Count == 1;
						if (flag5)
						{
							jobject.Add("message", Text.GetText("queue.box.batch.change.user.one.message", language));
						}
						else
						{
							jobject.Add("message", string.Format(Text.GetText("queue.box.batch.change.user.message", language), num, list.Count));
						}
						result = jobject;
					}
					else
					{
						Logger.Management("QueueDoBatchChangeUser", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2377).Error(string.Format("[{0}] unknown user BsonId '{1}'", this.execUser, stringValue), Array.Empty<object>());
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

		public JObject QueueDoBatchDeleteJobs(WebRequestArguments args)
		{
			Lang language = App.Config.Language;
			JObject result;
			try
			{
				bool flag = args.GetStringValue("allSelected") == "true";
				List<OID> list = this.FilterJobOidsForBatch(args.GetOidList("elements"));
				bool flag2 = list.Count <= 0 && !flag;
				if (flag2)
				{
					result = WebTools.CreateErrorJson(Text.GetText("queue.box.batch.in.process", language));
				}
				else
				{
					bool flag3 = flag;
					if (flag3)
					{
						list = this.GetJobOidsForAllSelected(args, list);
					}
					// The log counts requested ids. GetAllForOIDs below may return fewer jobs if
					// some were removed in between.
					Logger.Management("QueueDoBatchDeleteJobs", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2401).Info(string.Format("[{0}] delete {1} jobs", this.execUser, list.Count), Array.Empty<object>());
					List<IJob> allForOIDs = DataBase.JobFactory.GetAllForOIDs(list);
					new JobRemover().DeleteJobsNoSourceLog(allForOIDs, EcoReason.DeletedByUser);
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

		public JObject QueueDoDeleteDirectJobs(WebRequestArguments args)
		{
			Lang language = App.Config.Language;
			JObject result;
			try
			{
				bool flag = args.GetStringValue("allSelected") == "true";
				List<OID> list = this.FilterJobOidsForBatch(args.GetOidList("elements"));
				string stringValue = args.GetStringValue("queueOid");
				// The queue is resolved before the empty check, so a malformed queueOid throws and
				// is reported as an error even for an empty request.
				IQueue queue = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(stringValue));
				bool flag2 = list.Count <= 0 && !flag;
				if (flag2)
				{
					result = WebTools.CreateErrorJson(Text.GetText("queue.box.batch.in.process", language));
				}
				else
				{
					bool flag3 = flag;
					if (flag3)
					{
						list = this.GetJobOidsForAllSelected(args, list);
					}
					Logger.Management("QueueDoDeleteDirectJobs", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2430).Info(string.Format("[{0}] delete {1} jobs", this.execUser, list.Count), Array.Empty<object>());
					List<IJob> allForOIDs = DataBase.JobFactory.GetAllForOIDs(list);
					// One connector to the queue's monitor serves every job in the batch.
					IMonitor monitor = DataBase.MonitorFactory.FindByOID(queue.MonitorID);
					PrinterManagerConnector printerManagerConnector = new PrinterManagerConnector(monitor.IpAddress, monitor.Port);
					// Per job the order is accounting record, then cancel on the printer manager,
					// then database delete. An exception stops the loop, leaving earlier jobs
					// deleted and later ones untouched.
					foreach (IJob job in allForOIDs)
					{
						// Accounting goes to the print user when a print object exists, otherwise
						// to the job owner.
						IUser user;
						bool flag4 = job.PrintOrNull != null;
						if (flag4)
						{
							user = DataBase.UserFactory.FindByOID(job.PrintOrNull.PrintUserOid);
						}
						else
						{
							user = DataBase.UserFactory.FindByOID(job.UserOid);
						}
						bool flag5 = user != null;
						if (flag5)
						{
							RecordData recordData = new RecordData();
							// Removed direct-queue jobs are accounted with reason Completed, not
							// Deleted.
							recordData = new Accounting(user).CreateRecordDataForEco(job, queue, EcoReason.Recycled);
							// Multi-user copies are booked on their template only when the config
							// flag is on and the template still exists. The record data was
							// already built from the copy, so only the owning user changes.
							bool flag6 = user.IsMultiUserCopy && user.MultiUserTemplate != null && App.Config.ChromeMultiUsersAccountAsTemplate;
							if (flag6)
							{
								IUser user2 = DataBase.UserFactory.FindByOID(user.MultiUserTemplate);
								bool flag7 = user2 != null;
								if (flag7)
								{
									Logger.System("QueueDoDeleteDirectJobs", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2451).Info("MultiUser accounting will be changed from user " + user.Name + " to template " + user2.Name, Array.Empty<object>());
									user = user2;
								}
							}
							DataBase.RecordFactory.Create(user, recordData, RecordType.Eco);
						}
						// Cancel and delete happen even when no user was found, so such jobs leave
						// no accounting record.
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

		public JObject QueueDoBatchChangeQueue(WebRequestArguments args)
		{
			Lang language = App.Config.Language;
			JObject result;
			try
			{
				string stringValue = args.GetStringValue("attr");
				// The target queues come from the list parameters of the request, not from a
				// posted element list. The reply compares num changed with that count.
				List<OID> oidsForBatchOperation = DataBase.QueueFactory.GetOidsForBatchOperation(new PaginatedListParameters(args));
				long num = (long)DataBase.QueueFactory.MultipleChangeQueueSettings(oidsForBatchOperation, args.ToMap());
				result = new JObject
				{
					{
						"message",
						string.Format(Text.GetText("queue.box.batch.settings.message", language), num, oidsForBatchOperation.Count)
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
		/// Returns every job of the posted queue that matches the "filter" ids, excluding
		/// exceptOids.
		/// </summary>
		private List<OID> GetJobOidsForAllSelected(WebRequestArguments args, List<OID> exceptOids)
		{
			OID queueOid = DataBase.Oid.Parse(args.GetStringValue("queueOid"));
			List<OID> oidList = args.GetOidList("filter");
			return DataBase.JobFactory.GetSelectedWithUserFilter(queueOid, oidList, exceptOids);
		}

		private List<OID> FilterJobOidsForBatch(List<OID> oids)
		{
			return (from job in DataBase.JobFactory.GetAllForOIDs(oids)
			select job.Oid).ToList<OID>();
		}

		public JObject QueueGetDirectQueuesWithFallbackActive(WebRequestArguments args)
		{
			JObject jobject = new JObject();
			OID queueOid = DataBase.Oid.Parse(args.GetStringValue("queueOid"));
			// Only direct-type queues are checked. The inner filter drops queues without a
			// fallback before Equals compares against queueOid. DirectOrNull is dereferenced for
			// all three types.
			List<IQueue> list = (from q in (from q in DataBase.QueueFactory.GetAllForTypes(new QueueType[]
			{
				QueueType.Direct,
				QueueType.IppDirect,
				QueueType.EbxDirect
			})
			where !q.DirectOrNull.FallbackQueueID.IsNull
			select q)
			where q.DirectOrNull.FallbackQueueID.Equals(queueOid)
			select q).ToList<IQueue>();
			JArray jarray = new JArray();
			foreach (IQueue queue in list)
			{
				jarray.Add(new JObject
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
			jobject.Add("fallbackQueuesArray", jarray);
			return jobject;
		}

		/// <summary>
		/// With auto-detect, the returned value is the detected address, not the stored one. It is
		/// empty when detection fails or throws, even if an address is stored. A non-empty
		/// detection overwrites the stored IpAddress. Without auto-detect, the stored address is
		/// returned as is.
		/// </summary>
		private static string GetIpFor(IQueue queue, bool disableRawPrintingAndSnmpAccountingIfNeeded)
		{
			string result = string.Empty;
			bool autoDetectIp = queue.DirectOrNull.AutoDetectIp;
			if (autoDetectIp)
			{
				try
				{
					IMonitor monitor = DataBase.MonitorFactory.FindByOID(queue.MonitorID);
					result = new PrinterManagerConnector(monitor.IpAddress, monitor.Port).GetIpsForQueues(new List<IQueue>
					{
						queue
					})[0];
					bool flag = !string.IsNullOrEmpty(result);
					if (flag)
					{
						queue.DirectOrNull.IpAddress = result;
					}
				}
				catch (Exception ex)
				{
					Logger.System("GetIpFor", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2923).Error(ex);
				}
				// This checks the stored address after any update. Raw printing and SNMP
				// accounting are turned off only when neither detection nor an earlier setting
				// supplied an address.
				bool flag2 = disableRawPrintingAndSnmpAccountingIfNeeded && string.IsNullOrEmpty(queue.DirectOrNull.IpAddress);
				if (flag2)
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
		/// The argument may be a host name or a literal address. It counts as local if any resolved
		/// address is loopback or one of this host's addresses. Any resolution failure yields
		/// false.
		/// </summary>
		private bool IsLocalIpAddress(string ip)
		{
			bool result;
			try
			{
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
		/// Ports are refreshed first so the URL uses the current IppPort. Only a body of exactly
		/// "ok" counts as alive. Any other answer or exception is logged and yields false.
		/// </summary>
		private bool IsAlive(IMonitor monitor)
		{
			string input = string.Empty;
			this.UpdateMonitorIppAndIppsPort(monitor);
			string text = "http://" + monitor.IpAddress + ":" + monitor.IppPort.ToString() + "/isalive";
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)System.Net.WebRequest.Create(text);
				httpWebRequest.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
				using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
				{
					using (Stream responseStream = httpWebResponse.GetResponseStream())
					{
						using (StreamReader streamReader = new StreamReader(responseStream))
						{
							input = streamReader.ReadToEnd();
						}
					}
				}
				bool flag = input == "ok";
				if (flag)
				{
					return true;
				}
				Logger.General("IsAlive", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2961).Error(null, "Error at isalive for IppsServer. Answers: " + input, Array.Empty<object>());
			}
			catch (Exception ex)
			{
				Logger.General("IsAlive", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2964).Error(null, "Error at isalive for IppsServer. Exception: " + ((ex != null) ? ex.ToString() : null), Array.Empty<object>());
			}
			return false;
		}

		/// <summary>
		/// Only pro installations query the printer manager. A zero or unparsable value keeps the
		/// existing port, since TryParse leaves 0 on failure.
		/// </summary>
		private void UpdateMonitorIppAndIppsPort(IMonitor monitor)
		{
			bool proVersion = App.Installation.ProVersion;
			if (proVersion)
			{
				try
				{
					PrinterManagerConnector printerManagerConnector = new PrinterManagerConnector(monitor.IpAddress, monitor.Port);
					string s = printerManagerConnector.GetParameter("IppHttpPort").ToString();
					string s2 = printerManagerConnector.GetParameter("IppHttpsPort").ToString();
					int num = 0;
					int.TryParse(s, out num);
					int num2 = 0;
					int.TryParse(s2, out num2);
					bool flag = num != 0;
					if (flag)
					{
						monitor.IppPort = num;
					}
					bool flag2 = num2 != 0;
					if (flag2)
					{
						monitor.IppsPort = num2;
					}
				}
				catch (Exception ex)
				{
					Logger.System("UpdateMonitorIppAndIppsPort", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2987).Error(ex);
				}
			}
		}

		/// <summary>
		/// Each value must be in its configured list, or be empty to clear it. Checks run in order,
		/// so when a later value fails, the earlier setters have already changed the in-memory
		/// queue.
		/// </summary>
		public JObject QueueDoChangeDrawerPaperConfig(WebRequestArguments args)
		{
			OID oid = args.GetOID("oid");
			IQueue queue = DataBase.QueueFactory.FindByOID(oid);
			bool flag = queue == null;
			JObject result;
			if (flag)
			{
				Logger.Management("QueueDoChangeDrawerPaperConfig", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 2997).Error(string.Format("[{0}] unknown queue BsonId '{1}'", this.execUser, oid), Array.Empty<object>());
				result = WebTools.CreateErrorJson("unknown queue");
			}
			else
			{
				string stringValue = args.GetStringValue("drawer");
				string @string = args.GetString("paperSize");
				string string2 = args.GetString("paperType");
				string string3 = args.GetString("scalingType");
				string string4 = args.GetString("convertImageSize");
				bool flag2 = App.Config.DrawerPaperConfigAllDrawers.Contains(stringValue) || string.IsNullOrEmpty(stringValue);
				if (flag2)
				{
					queue.SetDrawer = stringValue;
				}
				else
				{
					result = WebTools.CreateErrorJson(string.Format(Text.GetText("queue.box.drawer_paper_config.error_insert"), stringValue, App.Config.DrawerPaperConfigAllDrawers));
					return result;
				}
				bool flag3 = App.Config.DrawerPaperConfigAllPaperSizes.Contains(@string) || string.IsNullOrEmpty(@string);
				if (flag3)
				{
					queue.SetPaperSize = @string;
				}
				else
				{
					result = WebTools.CreateErrorJson(string.Format(Text.GetText("queue.box.drawer_paper_config.error_insert"), @string, App.Config.DrawerPaperConfigAllPaperSizes));
					return result;
				}
				bool flag4 = App.Config.DrawerPaperConfigAllPaperTypes.Contains(string2) || string.IsNullOrEmpty(string2);
				if (flag4)
				{
					queue.SetPaperType = string2;
				}
				else
				{
					result = WebTools.CreateErrorJson(string.Format(Text.GetText("queue.box.drawer_paper_config.error_insert"), string2, App.Config.DrawerPaperConfigAllPaperTypes));
					return result;
				}
				bool flag5 = App.Config.DrawerPaperConfigAllScalingTypes.Contains(string3) || string.IsNullOrEmpty(string3);
				if (flag5)
				{
					queue.SetScalingType = string3;
				}
				else
				{
					result = WebTools.CreateErrorJson(string.Format(Text.GetText("queue.box.drawer_paper_config.error_insert"), string3, App.Config.DrawerPaperConfigAllScalingTypes));
					return result;
				}
				// An empty convertImageSize leaves the current value untouched, unlike the other
				// fields, where empty clears.
				bool flag6 = !string.IsNullOrEmpty(string4);
				if (flag6)
				{
					try
					{
						queue.ConvertImageSize = EnumUtil.Parse<AsposePaperFormat>(string4);
					}
					catch (Exception ex)
					{
						Logger.General("QueueDoChangeDrawerPaperConfig", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxQueuePage.cs", 3035).Error(queue.Name, "Error while parsing convertImageSize: " + ((ex != null) ? ex.ToString() : null), Array.Empty<object>());
						// The error lists every AsposePaperFormat name as the accepted values.
						result = WebTools.CreateErrorJson(string.Format(Text.GetText("queue.box.drawer_paper_config.error_insert"), string4, string.Join(", ", (from v in Enum.GetValues(typeof(AsposePaperFormat)).Cast<AsposePaperFormat>()
						select v.ToString()).ToArray<string>())));
						return result;
					}
				}
				result = new JObject();
			}
			return result;
		}

		/// <summary>
		/// A null print object, or a status not listed here, yields two empty strings. In job table
		/// mode, status is a CSS class name and the hint span has a leading space. Otherwise both
		/// are complete HTML spans.
		/// </summary>
		private void GetStatusAndStatusHintForJob(IPrint printOrNull, bool isForJobTable, out string status, out string statusHint)
		{
			status = string.Empty;
			statusHint = string.Empty;
			bool flag = printOrNull == null;
			if (!flag)
			{
				PrintJobStatus status2 = printOrNull.Status;
				switch (status2)
				{
				case PrintJobStatus.Printed:
				{
					bool flag2 = isForJobTable;
					if (flag2)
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
					// Fills {0} of the error hint with ": " plus the last error, or with nothing
					// when there is none.
					string arg = string.IsNullOrEmpty(printOrNull.LastError) ? "" : (": " + printOrNull.LastError);
					bool flag3 = isForJobTable;
					if (flag3)
					{
						status = "status_error";
						statusHint = " <span class='statusbar_hint_status_error'>" + string.Format(Text.GetText("queue.jobs.table.hint.error"), arg) + "</span>";
					}
					else
					{
						status = "<span class='hint_status_error'>" + Text.GetText("queue.box.job.props.status.error") + "</span>";
						arg = (string.IsNullOrEmpty(printOrNull.LastError) ? "" : (": " + printOrNull.LastError));
						statusHint = "<span class='hint_status_error'>" + string.Format(Text.GetText("queue.jobs.table.hint.error"), arg) + "</span>";
					}
					break;
				}
				case PrintJobStatus.Transfer:
				{
					bool flag4 = isForJobTable;
					if (flag4)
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
					bool flag5 = isForJobTable;
					if (flag5)
					{
						status = "status_process";
						statusHint = " <span class='statusbar_hint_status_process'>" + Text.GetText("queue.jobs.table.hint.printer_manager") + "</span>";
					}
					else
					{
						// In the detail view, PrinterManager shows the same status text as
						// Transfer. Only the hint differs.
						status = "<span class='hint_status_process'>" + Text.GetText("queue.box.job.props.status.transfer") + "</span>";
						statusHint = " <span class='hint_status_process'>" + Text.GetText("queue.jobs.table.hint.printer_manager") + "</span>";
					}
					break;
				}
				case PrintJobStatus.Ready:
				{
					bool flag6 = isForJobTable;
					if (flag6)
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
					bool flag7 = isForJobTable;
					if (flag7)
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
