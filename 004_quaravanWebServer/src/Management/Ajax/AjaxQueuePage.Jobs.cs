/*
 * Answers management AJAX requests about print jobs. It pages through a queue's jobs, shows the
 * properties of one job, and lists or resets a user's single-print jobs across devices. Each
 * public method reads its arguments from WebRequestArguments, looks up records through the
 * DataBase factories and builds a JObject for the client. Any exception is logged and returned as
 * error JSON carrying the exception message. Status text for jobs that have a print record comes
 * from GetStatusAndStatusHintForJob. The two single-print methods both start from a job oid and
 * take the user from the job's print record when one exists, otherwise from the job's owner.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows.Forms;
using quaravan.Core;
using quaravan.Core.Client;
using quaravan.Core.DB;
using quaravan.Core.DB.Client;
using quaravan.Core.Misc;
using quaravan.Core.Util;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using App = quaravan.Core.App;

namespace quaravan.WebServer.Management.Ajax
{
	using DataBase = quaravan.Core.DB.DataBase;

	internal sealed partial class AjaxQueuePage
	{
		/// <summary>
		/// Returns one page of jobs for the queue named by "oid". Virtual and EbxDirect queues
		/// get one row layout, and Direct, IppVirtual and IppDirect queues get another. Any other queue
		/// type gets error JSON. A missing or unknown queue gets an empty object.
		/// </summary>
		public JObject QueueGetJobsForQueue(WebRequestArguments args)
		{
			// The language is read once, before the try, so every text in the response uses the
			// same language.
			Lang language = App.Config.Language;
			try
			{
				string queueOid = args.GetStringValue("oid");
				int skip = 0;
				// TryParse leaves skip at 0 when parsing fails, and negative values are clamped,
				// so both "abc" and "-5" become 0.
				int.TryParse(args.GetStringValue("skip"), out skip);
				if (skip < 0)
				{
					skip = 0;
				}
				int limit = 0;
				// A missing, zero or negative limit falls back to 10, so "0" gives 10 and "25"
				// stays 25. There is no upper bound here.
				int.TryParse(args.GetStringValue("limit"), out limit);
				if (limit <= 0)
				{
					limit = 10;
				}
				string sort = args.GetStringValue("sort");
				string sortBy = args.GetStringValue("sortBy");
				// The same filter list goes to both the page query and the total count, so
				// maxEntries describes the filtered set.
				List<OID> oidList = args.GetOidList("filter");
				if (!string.IsNullOrEmpty(queueOid))
				{
					IQueue queue;
					// If Oid.Parse throws on a malformed oid, the catch below turns that into
					// error JSON.
					if ((queue = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(queueOid))) != null)
					{
						if (queue.Type == QueueType.Virtual || queue.Type == QueueType.EbxDirect)
						{
							JArray jobs = new JArray();
							// The ShowPrintedJobsInVQueue setting decides whether jobs that were
							// already printed appear. The count query below receives the same
							// flag.
							foreach (IJob job in DataBase.JobFactory.GetJobsForManagement(queue, skip, limit, sort, sortBy, oidList, App.Config.ShowPrintedJobsInVQueue))
							{
								JObject jobJson = new JObject();
								// Passing true asks for the job-table form of the status.
								// statusHint is then appended to every hint below, so each tooltip
								// also carries the status.
								GetStatusAndStatusHintForJob(job.PrintOrNull, true, out var status, out var statusHint);
								jobJson.Add("status", status);
								jobJson.Add("oid", job.Oid.ToString());
								jobJson.Add("name", job.DocumentName);
								// The document name and the status hint are joined before
								// formatting, so they fill a single placeholder in the localized
								// template.
								jobJson.Add("name_hint", string.Format(Text.GetText("queue.jobs.table.hint.name", language), job.DocumentName + statusHint));
								jobJson.Add("user_name", job.UserName);
								jobJson.Add("user_hint", string.Format(Text.GetText("queue.jobs.table.hint.user", language), job.UserName + statusHint));
								// A single copy shows just the page count, for example "12". Three
								// copies of 12 pages show "3 x 12".
								if (job.Copies == 1)
								{
									jobJson.Add("pages_x_copies", $"{job.Pages}");
								}
								else
								{
									jobJson.Add("pages_x_copies", $"{job.Copies} x {job.Pages}");
								}
								// Only the template differs between color and mono. Both receive
								// pages as argument 0 and copies as argument 1.
								if (job.Color)
								{
									jobJson.Add("pages_hint", string.Format(Text.GetText("queue.jobs.table.hint.pages.color", language), job.Pages, job.Copies) + statusHint);
								}
								else
								{
									jobJson.Add("pages_hint", string.Format(Text.GetText("queue.jobs.table.hint.pages.mono", language), job.Pages, job.Copies) + statusHint);
								}
								// Submitted is nullable. Empty strings keep both keys present, so
								// every row has the same shape.
								if (job.Submitted.HasValue)
								{
									DateTime submitted = job.Submitted.Value;
									jobJson.Add("submitted", submitted.ToDateTimeString());
									jobJson.Add("submitted_hint", string.Format(Text.GetText("queue.jobs.table.hint.submitted", language), submitted.ToDateString(), submitted.ToTimeString()) + statusHint);
								}
								else
								{
									jobJson.Add("submitted", "");
									jobJson.Add("submitted_hint", "");
								}
								jobs.Add(jobJson);
							}
							// skip and limit are echoed after clamping, and maxEntries comes from
							// a separate count. For example, skip 20, limit 10 and maxEntries 45
							// lets the client show page 3 of 5.
							return new JObject
							{
								{ "skipEntries", skip },
								{ "entriesPerPage", limit },
								{
									"maxEntries",
									DataBase.JobFactory.GetTotalCountForManagement(queue, oidList, App.Config.ShowPrintedJobsInVQueue)
								},
								{ "jobs", jobs }
							};
						}
						if (queue.Type == QueueType.Direct || queue.Type == QueueType.IppVirtual || queue.Type == QueueType.IppDirect)
						{
							// Rows in this layout carry a numeric "pages" field instead of
							// pages_x_copies, add no status hint to the tooltips, and add popup
							// fields.
							JArray pullJobs = new JArray();
							// This branch asks only for pull-print jobs, one page of the parsed
							// limit, as entriesPerPage reports below.
							foreach (IJob pullJob in DataBase.JobFactory.GetJobsForManagement(queue, skip, limit, sort, sortBy, oidList, includePrinted: false))
							{
								JObject jobJson = new JObject();
								jobJson.Add("oid", pullJob.Oid.ToString());
								jobJson.Add("name", pullJob.DocumentName);
								jobJson.Add("name_hint", string.Format(Text.GetText("queue.jobs.table.hint.name", language), pullJob.DocumentName));
								jobJson.Add("user_name", pullJob.UserName);
								jobJson.Add("user_hint", string.Format(Text.GetText("queue.jobs.table.hint.user", language), pullJob.UserName));
								jobJson.Add("pages", pullJob.Pages);
								if (pullJob.Color)
								{
									jobJson.Add("pages_hint", string.Format(Text.GetText("queue.jobs.table.hint.pages.color", language), pullJob.Pages, pullJob.Copies));
								}
								else
								{
									jobJson.Add("pages_hint", string.Format(Text.GetText("queue.jobs.table.hint.pages.mono", language), pullJob.Pages, pullJob.Copies));
								}
								if (pullJob.Submitted.HasValue)
								{
									DateTime submitted = pullJob.Submitted.Value;
									jobJson.Add("submitted", submitted.ToDateTimeString());
									jobJson.Add("submitted_hint", string.Format(Text.GetText("queue.jobs.table.hint.submitted", language), submitted.ToDateString(), submitted.ToTimeString()));
								}
								else
								{
									jobJson.Add("submitted", "");
									jobJson.Add("submitted_hint", "");
								}
								// status starts empty. It takes the print status when a print
								// record exists, and a matching SNMP accounting status below
								// overrides it. Any other accounting value keeps the print status,
								// or the empty string.
								string status = string.Empty;
								if (pullJob.PrintOrNull != null)
								{
									// The hint is discarded because status_hint is set to the
									// status text itself.
									GetStatusAndStatusHintForJob(pullJob.PrintOrNull, isForJobTable: false, out status, out  _);
								}
								if (pullJob.SnmpAccountingStatus == SnmpAccountingStatus.None)
								{
									status = Text.GetText("queue.box.job.props.status.none", language);
								}
								else if (pullJob.SnmpAccountingStatus == SnmpAccountingStatus.Receiving)
								{
									status = Text.GetText("queue.box.job.props.status.receiving", language);
								}
								else if (pullJob.SnmpAccountingStatus == SnmpAccountingStatus.Received)
								{
									status = Text.GetText("queue.box.job.props.status.received", language);
								}
								else if (pullJob.SnmpAccountingStatus == SnmpAccountingStatus.Started)
								{
									status = Text.GetText("queue.box.job.props.status.started", language);
								}
								jobJson.Add("status", status);
								jobJson.Add("status_hint", status);
								// The popup value is the raw enum name and is not localized,
								// unlike the popup text in QueueGetJobProperties.
								jobJson.Add("popup", pullJob.PopupType.ToString());
								jobJson.Add("popup_hint", pullJob.PopupType.ToString());
								pullJobs.Add(jobJson);
							}
							return new JObject
							{
								{ "skipEntries", skip },
								{ "entriesPerPage", limit },
								{
									"maxEntries",
									DataBase.JobFactory.GetTotalCountForManagement(queue, oidList, App.Config.ShowPrintedJobsInVQueue)
								},
								{ "jobs", pullJobs }
							};
						}
						// Reached only for queue types that neither branch above handles.
						Logger.Management().Error(string.Format("[{0}] queue '{1}' is not Virtual ({2})", execUser, queue.Name, queue.Oid), new object[0]);
						return WebTools.CreateErrorJson(Text.GetText("queue.error.not.ebx", language));
					}
				}
				// Reached when the oid is empty or no queue matches. The caller gets an empty
				// object, not error JSON.
				Logger.Management().Error($"[{execUser}] unknown queue BsonId '{queueOid}'", new object[0]);
				return new JObject();
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Builds the property sheet for the job named by "oid". It combines the job's own fields
		/// with data from its client, its print record, its user and its device, and wraps the
		/// result under "job".
		/// </summary>
		public JObject QueueGetJobProperties(WebRequestArguments args)
		{
			Lang language = App.Config.Language;
			_ = App.Config.CurrencyFormatUsage;
			try
			{
				string jobOid = args.GetStringValue("oid");
				if (!string.IsNullOrEmpty(jobOid))
				{
					IJob job;
					if ((job = DataBase.JobFactory.FindByOID(DataBase.Oid.Parse(jobOid))) != null)
					{
						JObject props = new JObject();
						props.Add("oid", job.Oid.ToString());
						props.Add("job_id", job.JobId);
						props.Add("doc_name", job.DocumentName);
						props.Add("format", job.Format.ToString());
						// The yes and no texts are fetched once and reused for both the color and
						// the duplex values.
						string yesText = Text.GetText("queue.box.job.props.yes", language);
						string noText = Text.GetText("queue.box.job.props.no", language);
						props.Add("pages", job.Pages);
						props.Add("pagesBw", job.PagesBw);
						props.Add("pagesColor", job.PagesColor);
						props.Add("copies", job.Copies);
						// A color job with a render mode shows the yes text followed by the mode
						// in parentheses. A job without a render mode shows only yes or no.
						string colorText = ((!job.Color) ? noText : yesText);
						if (!string.IsNullOrEmpty(job.RenderMode))
						{
							colorText = colorText + " (" + job.RenderMode + ")";
						}
						props.Add("color", colorText);
						string duplexText = (job.Duplex ? yesText : noText);
						// A pamphlet duplex mode gets localized text. Any other mode except None
						// is appended as its enum name.
						if (job.DuplexMode != EbxDuplexMode.None)
						{
							if (job.DuplexMode == EbxDuplexMode.Pamphlet)
							{
								duplexText = duplexText + " (" + Text.GetText("queue.box.job.props.duplex_pamphlet", language) + ")";
							}
							else
							{
								duplexText = duplexText + " (" + job.DuplexMode.ToString() + ")";
							}
						}
						props.Add("duplex", duplexText);
						// N0 adds group separators for the current culture, so 1234567 becomes
						// "1,234,567 bytes" under en-US.
						props.Add("size", job.Size.ToString("N0") + " bytes");
						// Every IPP job is flagged as encrypted. The "ipp" flag is added only when
						// the job was not created by the client service.
						if (job.IsIpp)
						{
							if (job.Creator == CreatorType.CLIENT_SERVICE)
							{
								props.Add("encrypted", true);
							}
							else
							{
								props.Add("ipp", true);
								props.Add("encrypted", true);
							}
						}
						// Client-service jobs always report client_id. Hostname and liveness are
						// added only when a client record is found for that id.
						if (job.Creator == CreatorType.CLIENT_SERVICE)
						{
							props.Add("client_id", job.ClientId);
							IClient client;
							if ((client = DataBase.ClientFactory.FindByClientId(job.ClientId)) != null)
							{
								props.Add("client_hostname", client.HostName);
								if (ClientServer.IsClientAliveWithOutWait(client))
								{
									props.Add("client_is_alive", Text.GetText("queue.box.job.props.client_is_alive.yes", language));
								}
								else
								{
									props.Add("client_is_alive", Text.GetText("queue.box.job.props.client_is_alive.no", language));
								}
							}
						}
						// The popup text is added only on pro installations or when the product
						// name matches one of the two listed names. A PopupType value not listed
						// below adds no key.
						if (App.Installation.ProVersion || ApplicationInfo.Product.Name == "MOPS" || ApplicationInfo.Product.Name == "talleZo")
						{
							if (job.PopupType == PopupType.None)
							{
								props.Add("popup", Text.GetText("queue.box.job.props.popup.none", language));
							}
							else if (job.PopupType == PopupType.Confirmation)
							{
								props.Add("popup", Text.GetText("queue.box.job.props.popup.confirmation", language));
							}
							else if (job.PopupType == PopupType.Username)
							{
								props.Add("popup", Text.GetText("queue.box.job.props.popup.username", language));
							}
							else if (job.PopupType == PopupType.UsernamePassword)
							{
								props.Add("popup", Text.GetText("queue.box.job.props.popup.username_password", language));
							}
							else if (job.PopupType == PopupType.Project)
							{
								props.Add("popup", Text.GetText("queue.box.job.props.popup.project", language));
							}
							else if (job.PopupType == PopupType.UsernamePasswordProject)
							{
								props.Add("popup", Text.GetText("queue.box.job.props.popup.username_password_project", language));
							}
							else if (job.PopupType == PopupType.Done)
							{
								props.Add("popup", Text.GetText("queue.box.job.props.popup.done", language));
							}
						}
						// A creator type not listed here adds no "creator" key.
						if (job.Creator == CreatorType.UNKNOWN)
						{
							props.Add("creator", Text.GetText("queue.box.job.props.creator.unknown", language));
						}
						else if (job.Creator == CreatorType.WIN_SPOOLER)
						{
							props.Add("creator", Text.GetText("queue.box.job.props.creator.win_spooler", language));
						}
						else if (job.Creator == CreatorType.WEB_UPLOAD)
						{
							props.Add("creator", Text.GetText("queue.box.job.props.creator.web_upload", language));
						}
						else if (job.Creator == CreatorType.EMAIL)
						{
							props.Add("creator", Text.GetText("queue.box.job.props.creator.email", language));
						}
						else if (job.Creator == CreatorType.MOBILE_UPLOAD)
						{
							props.Add("creator", Text.GetText("queue.box.job.props.creator.mobile", language));
						}
						else if (job.Creator == CreatorType.CLIENT_SERVICE)
						{
							props.Add("creator", Text.GetText("queue.box.job.props.creator.client_service", language));
						}
						if (!string.IsNullOrEmpty(job.AppName))
						{
							props.Add("app_name", job.AppName);
						}
						// Everything about printing, including status, device, time, single-print
						// position and print user, is added only when the job has a print record.
						if (job.PrintOrNull != null)
						{
							GetStatusAndStatusHintForJob(job.PrintOrNull, isForJobTable: false, out var status, out var statusHint);
							props.Add("status", status);
							props.Add("status_hint", statusHint);
							// print_error is added only when true, so a missing key means no
							// error.
							if (job.PrintOrNull.Status == PrintJobStatus.Error)
							{
								props.Add("print_error", true);
							}
							string deviceName = string.Empty;
							// Any lookup failure is swallowed, including a null device whose
							// UniqueIdentifier access would throw. deviceName then stays empty and
							// the template without a device is used.
							try
							{
								deviceName = DataBase.DeviceFactory.FindByOID(job.PrintOrNull.DeviceID).UniqueIdentifier;
							}
							catch (Exception)
							{
							}
							string printed = string.Empty;
							if (string.IsNullOrEmpty(deviceName))
							{
								printed = string.Format(Text.GetText("queue.box.job.props.printed", language), job.PrintOrNull.StartTime.ToDateString(), job.PrintOrNull.StartTime.ToTimeString());
							}
							else
							{
								printed = string.Format(Text.GetText("queue.box.job.props.printed_device", language), deviceName, job.PrintOrNull.StartTime.ToDateString(), job.PrintOrNull.StartTime.ToTimeString());
							}
							props.Add("printed", printed);
							string queuePosition = string.Empty;
							string lastOk = string.Empty;
							// Position and last-OK time are filled only for single-print jobs and
							// stay empty otherwise. A LastOk of DateTime.MinValue is shown as "-".
							if (job.PrintOrNull.EwbSinglePrint)
							{
								queuePosition = job.PrintOrNull.QueuePosition.ToString() ?? "";
								if (job.PrintOrNull.LastOk != DateTime.MinValue)
								{
									lastOk = DateTimeTools.ToDateTimeString(job.PrintOrNull.LastOk);
								}
								else
								{
									lastOk = "-";
								}
							}
							props.Add("queuePosition", queuePosition);
							props.Add("lastOk", lastOk);
							props.Add("printUser", job.PrintOrNull.PrintUserName);
						}
						IUser user;
						// A user with a full name is shown as "Full Name (login)". When no user
						// record is found, the name stored on the job is used.
						if ((user = DataBase.UserFactory.FindByOID(job.UserOid)) != null)
						{
							if (string.IsNullOrEmpty(user.Fullname))
							{
								props.Add("user", user.Name);
							}
							else
							{
								props.Add("user", user.Fullname + " (" + user.Name + ")");
							}
						}
						else
						{
							props.Add("user", job.UserName);
						}
						// For the one excluded product name, no "project" key is sent. Otherwise
						// the value is empty unless this is a pro installation with a project, and
						// a subproject gives "Project/Sub".
						if (ApplicationInfo.Product.Name != "MOPS")
						{
							if (!App.Installation.ProVersion || string.IsNullOrEmpty(job.ProjectName))
							{
								props.Add("project", "");
							}
							else if (string.IsNullOrEmpty(job.SubprojectName))
							{
								props.Add("project", job.ProjectName);
							}
							else
							{
								props.Add("project", job.ProjectName + "/" + job.SubprojectName);
							}
						}
						props.Add("pjl", job.PJL.ToString());
						string pjlType = string.Empty;
						// These texts are fetched without the language argument used elsewhere in
						// this method. The Hp header is named only on the CentralServer product
						// and counts as unknown on any other.
						switch (job.PjlHeaderType)
						{
						case PjlHeaderType.SolvimexEbx:
							pjlType = Text.GetText("queue.box.job.props.pjl_header_ebx");
							break;
						case PjlHeaderType.SolvimexEbxV4:
							pjlType = Text.GetText("queue.box.job.props.pjl_header_ebx_v4");
							break;
						case PjlHeaderType.SolvimexEbxMac:
							pjlType = Text.GetText("queue.box.job.props.pjl_header_ebx_mac");
							break;
						case PjlHeaderType.SolvimexGeneric:
							pjlType = Text.GetText("queue.box.job.props.pjl_header_solvimex_generic");
							break;
						case PjlHeaderType.LexmarkUniversal:
							pjlType = Text.GetText("queue.box.job.props.pjl_header_lexmark_universal");
							break;
						case PjlHeaderType.Hp:
							if (App.Application.CSProduct == CSProduct.CentralServer)
							{
								pjlType = Text.GetText("queue.box.job.props.pjl_header_hp");
							}
							else
							{
								pjlType = Text.GetText("queue.box.job.props.pjl_header_unknown");
							}
							break;
						default:
							pjlType = Text.GetText("queue.box.job.props.pjl_header_unknown");
							break;
						}
						props.Add("pjlType", pjlType);
						// Both variants include job.Client. The submission date and time are added
						// only when Submitted has a value.
						if (job.Submitted.HasValue)
						{
							DateTime submitted = job.Submitted.Value;
							string submittedText = string.Format(Text.GetText("queue.box.job.props.submitted.time", language), job.Client, submitted.ToDateString(), submitted.ToTimeString());
							props.Add("submitted", submittedText);
						}
						else
						{
							props.Add("submitted", string.Format(Text.GetText("queue.box.job.props.submitted", language), job.Client));
						}
						return new JObject
						{
							{ "job", props }
						};
					}
				}
				// An empty or unknown oid yields a null job and a message, not error JSON.
				return new JObject
				{
					{ "job", null },
					{
						"msg",
						Text.GetText("queue.box.job.doesnt.exists", language)
					}
				};
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Builds an HTML message that lists every single-print job of the job's user, grouped by
		/// device, with its queue position and status. It also returns the dialog title and the
		/// button text.
		/// </summary>
		public JObject QueueShowAllSinglePrint(WebRequestArguments args)
		{
			try
			{
				string message = string.Empty;
				string jobOid = args.GetStringValue("oid");
				IJob job;
				if (!string.IsNullOrEmpty(jobOid) && (job = DataBase.JobFactory.FindByOID(DataBase.Oid.Parse(jobOid))) != null)
				{
					// After printing, the print user is the relevant user, which may differ from
					// the job owner.
					IUser user = ((job.PrintOrNull == null) ? DataBase.UserFactory.FindByOID(job.UserOid) : DataBase.UserFactory.FindByOID(job.PrintOrNull.PrintUserOid));
					// Keys are device oid strings and are parsed back into oids below.
					Dictionary<string, List<IJob>> allEwbSinglePrintJobsForUser = DataBase.JobFactory.GetAllEwbSinglePrintJobsForUser(user);
					foreach (string deviceOid in allEwbSinglePrintJobsForUser.Keys)
					{
						IDevice device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(deviceOid));
						// Device identifiers, descriptions, document names and job ids are
						// HTML-encoded because they are concatenated into HTML markup.
						message += HttpUtility.HtmlEncode(device.UniqueIdentifier) + (string.IsNullOrEmpty(device.Description) ? "" : (" (" + HttpUtility.HtmlEncode(device.Description) + ")"));
						message += "<hr>";
						foreach (IJob printJob in allEwbSinglePrintJobsForUser[deviceOid])
						{
							GetStatusAndStatusHintForJob(printJob.PrintOrNull, isForJobTable: false, out var status, out var _);
							// Each job adds one line made of the position label, the position, a
							// colon, the document name, the job id in brackets and the status,
							// followed by a line break.
							message = message + Text.GetText("queue.box.job.props.queue_position2") + " " + printJob.PrintOrNull.QueuePosition + ":";
							message = message + " " + HttpUtility.HtmlEncode(printJob.DocumentName);
							message = message + " [" + HttpUtility.HtmlEncode(printJob.JobId) + "] ";
							message += $"{status}<br>";
						}
					}
					return new JObject
					{
						{ "message", message },
						{
							"title",
							Text.GetText("queue.box.job.props.queue_position")
						},
						{
							"okText",
							Text.GetText("queue.box.job.props.single_print_reset")
						}
					};
				}
				// Returned when the oid is empty or no job matches. This text is fetched without a
				// language argument.
				return WebTools.CreateErrorJson(Text.GetText("queue.box.job.doesnt.exists"));
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// For each device that holds single-print jobs of the resolved user, deletes the first job
		/// in that device's list, resets that user's single-print state on the device and reports
		/// both in one success message.
		/// </summary>
		public JObject QueueDeleteAllSinglePrint(WebRequestArguments args)
		{
			try
			{
				string jobOid = args.GetStringValue("oid");
				if (!string.IsNullOrEmpty(jobOid))
				{
					IJob job;
					if ((job = DataBase.JobFactory.FindByOID(DataBase.Oid.Parse(jobOid))) != null)
					{
						string message = string.Empty;
						// The user is resolved the same way as in QueueShowAllSinglePrint, so both
						// methods act on the same job set.
						IUser user = ((job.PrintOrNull == null) ? DataBase.UserFactory.FindByOID(job.UserOid) : DataBase.UserFactory.FindByOID(job.PrintOrNull.PrintUserOid));
						Dictionary<string, List<IJob>> allEwbSinglePrintJobsForUser = DataBase.JobFactory.GetAllEwbSinglePrintJobsForUser(user);
						foreach (string deviceOid in allEwbSinglePrintJobsForUser.Keys)
						{
							IDevice device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(deviceOid));
							List<IJob> deviceJobs = allEwbSinglePrintJobsForUser[deviceOid];
							// Only element 0 of each device's list is deleted, so which job goes
							// depends on the order GetAllEwbSinglePrintJobsForUser returns.
							new JobRemover().DeleteJobs(device, new List<IJob> { deviceJobs[0] }, EcoReason.DeletedByPolicy);
							// The reset runs after the deletion for each device and passes
							// "management" as its string argument.
							DataBase.JobFactory.ResetEwbSinglePrint(device, user, "management");
							// Each device adds one encoded line naming the device and the deleted
							// job as "[id] name", separated by a blank line.
							message += $"{string.Format(Text.GetText("queue.box.job.props.single_print_reset_message"), HttpUtility.HtmlEncode(device.UniqueIdentifier), HttpUtility.HtmlEncode("[" + deviceJobs[0].JobId + "] " + deviceJobs[0].DocumentName))}<br><br>";
						}
						// A user without single-print jobs yields a success response with an empty
						// message.
						return WebTools.CreateSuccessJson(message);
					}
				}
				// Returned when the oid is empty or no job matches.
				return WebTools.CreateErrorJson(Text.GetText("queue.box.job.doesnt.exists"));
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}
	}
}
