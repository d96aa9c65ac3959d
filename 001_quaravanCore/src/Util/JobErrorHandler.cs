/*
 * Turns a failed print job into an outcome for the user: a localized reason text, event-log
 * entries, a move to a configured fallback queue or a deletion, and an optional notification. Each
 * public handler first builds the reason text through PrepareMessage, then branches on the queue's
 * direct settings or on its type. When a fallback queue is set, the job is checked again with
 * JobChecker against that queue. It is then re-queued, released to a device, sent to a
 * PrinterManager or deleted, depending on the check result. The only shared state is the language
 * read from App.Config when the instance is created; every text lookup uses it.
 */
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.DB.MailTemplate;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.Core.PrinterManager;
using quaravan.Core.Util;
using quaravan.Core.Util.Checker;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.Net;

namespace quaravan.Core.Util
{
	/// <summary>
	/// Besides the language it holds no state, so one instance can serve many calls; queues,
	/// devices, monitors and configuration flags are read from the database and App.Config on each
	/// call.
	/// </summary>
	internal sealed class JobErrorHandler
	{
		/// <summary>
		/// Set by the field initializer when the handler is constructed; a language change in
		/// App.Config after that does not reach this instance.
		/// </summary>
		private Lang lang = App.Config.Language;

		/// <summary>
		/// Reports a failed quick print: it logs the reason with the device identifier and the user
		/// name, then notifies the user when the print-settings check allows it for this user and
		/// device. It neither moves nor deletes anything and returns nothing.
		/// </summary>
		public void HandleErrorQuickPrint(IDevice device, IUser user, JobErrorReason reason)
		{
			string message = PrepareMessage(reason, device.UniqueIdentifier);
			EventLogger.Info("event.quickprint.reason", new List<string> { device.UniqueIdentifier, user.Name, message });

			if (Checker.PrintSettingsChecker.CheckQuickPrintNotify(user, device))
			{
				// The notification text is the localized quick-print event title, then ". ", then
				// the reason; the device identifier is passed along so the template can name the
				// device.
				Notification.SendOrCreateNotification(user, Text.GetText("event.quickprint", lang) + ". " + message,
					MailTemplateHelper.EMailTemplateContext.template_error_quickprint,
					null, null, device.UniqueIdentifier, null);
			}
		}

		/// <summary>
		/// Works on names and IDs rather than a job object. It decides, logs and notifies, but
		/// moves or deletes nothing itself. It returns true when the caller should delete the jobs
		/// and false when they should go to newQueue. If the queue has no direct settings, nothing
		/// is logged or sent, the result stays true and newQueue stays null.
		/// </summary>
		public bool HandleErrorDirectPrintForCardServer(IQueue queue, IUser user, String documentName, String jobIdForLog,
			string clientForPopupNotification, JobErrorReason reason, string checkerMessage, out IQueue newQueue)
		{
			bool deleteJobs = true;
			newQueue = null;

			// The trailing space separates the reason from the moved or deleted sentence added
			// below. A non-empty checker message goes between them inside HTML breaks, e.g.
			// "reason <br/><br/>checker text<br/>moved sentence".
			string message = PrepareMessage(reason, queue.Name) + " ";
			if (!String.IsNullOrEmpty(checkerMessage))
			{
				message = message + "<br/><br/>" + checkerMessage + "<br/>";
			}

			if (queue.DirectOrNull != null)
			{
				MailTemplateHelper.EMailTemplateContext context;

				// A set fallback queue ID means the jobs are moved; otherwise they are deleted.
				// newQueue is assigned only in the move branch, so newQueue?.Name gives the
				// notification null after a delete.
				if (!DataBase.Oid.IsNull(queue.DirectOrNull.FallbackQueueID))
				{
					newQueue = DataBase.QueueFactory.FindByOID(queue.DirectOrNull.FallbackQueueID);
					EventLogger.Info("event.pm.job_action.move",
									new List<string> { user.Name, documentName, jobIdForLog, newQueue.Name, message });
					// The document name is HTML-encoded because the message already carries <br/>
					// markup and is passed on as notification content.
					message += String.Format(Text.GetText("notification.print_job.moved", lang), WebUtility.HtmlEncode(documentName), newQueue.Name);
					context = MailTemplateHelper.EMailTemplateContext.template_error_directprint_job_moved;
					deleteJobs = false;
				}
				else
				{
					EventLogger.Info("event.pm.job_action.delete", new List<string> { user.Name, documentName, jobIdForLog, message });
					message += String.Format(Text.GetText("notification.print_job.deleted", lang), WebUtility.HtmlEncode(documentName));
					context = MailTemplateHelper.EMailTemplateContext.template_error_directprint_job_deleted;
					deleteJobs = true;
				}

				// Notification is opt-in per direct queue; clientForPopupNotification is handed to
				// the notification call together with the message.
				if (queue.DirectOrNull.NotifyUserAboutFailedJobs)
				{
					Notification.SendOrCreateNotification(user, clientForPopupNotification, message, context, null, null, queue.Name, newQueue?.Name);
				}
			}

			return deleteJobs;
		}
		/// <summary>
		/// Handles a direct-print error for one job and, unlike the card-server variant, acts on
		/// it: it moves, releases, forwards or deletes the job. It returns false once a configured
		/// fallback queue has been processed, whatever the checker then did with the job. It
		/// returns true when there is no fallback and the job was deleted, or when an EbxDirect
		/// move stops early. With no direct settings it does nothing and returns true.
		/// </summary>
		public bool HandleErrorDirectPrint(IQueue parentQueue, IUser user, IJob job, JobErrorReason reason, string checkerMessage, out IQueue fallbackQueue)
		{
			bool deleteJobs = true;
			fallbackQueue = null;

			string message = PrepareMessage(reason, parentQueue.Name) + " ";
			if (!String.IsNullOrEmpty(checkerMessage))
			{
				message = message + "<br/><br/>" + checkerMessage + "<br/>";
			}

			if (parentQueue.DirectOrNull != null)
			{
				MailTemplateHelper.EMailTemplateContext context;

				// Job should be moved
				if (!parentQueue.DirectOrNull.FallbackQueueID.IsNull)
				{
					fallbackQueue = DataBase.QueueFactory.FindByOID(parentQueue.DirectOrNull.FallbackQueueID);

					// The action depends on the fallback queue's type. For a type not listed here
					// no case runs, but the move is still logged and reported after the switch.
					switch (fallbackQueue.Type)
					{
						case QueueType.Virtual:
						case QueueType.IppVirtual:
							Logger.General("HandleErrorDirectPrint", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\JobErrorHandling.cs", 85)
								.Info(job.JobId, $"MoveTo virtual queue '{fallbackQueue.Name}'", new object[] { });
							// A virtual fallback only needs the job re-queued; its SNMP accounting
							// status is reset to None at the same time.
							job.ChangeQueue(fallbackQueue);
							job.SnmpAccountingStatus = SnmpAccountingStatus.None;
							break;

						case QueueType.EbxDirect:
							Logger.General("HandleErrorDirectPrint", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\JobErrorHandling.cs", 91)
								.Info(job.JobId, $"MoveTo EbxDirect queue '{fallbackQueue.Name}'", new object[] { });
							// An EbxDirect fallback prints to its target device. Without that
							// device, or without a user from the database, the job cannot be
							// checked or released. The method then returns true at once and skips
							// the event log, the message and the notification.
							IDevice fallbackDevice = DataBase.DeviceFactory.FindByOID(fallbackQueue.TargetDeviceID);
							if (fallbackDevice == null)
							{
								Logger.General("HandleErrorDirectPrint", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\JobErrorHandling.cs", 95)
									.Error(job.JobId, $"Can't move Jobs to queue '{fallbackQueue.Name}' because no Solvimex device was found for this queue",
										new object[] { });
								return deleteJobs;
							}
							else if (user == null)
							{
								Logger.General("HandleErrorDirectPrint", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\JobErrorHandling.cs", 99)
									.Error(job.JobId, $"Can't move Job with ID '{job.Oid}' to queue '{fallbackQueue.Name}' because user from Job ({job.UserName}) was not found in database",
										new object[] { });
								return deleteJobs;
							}
							else
							{
								// The checker validates the job against the fallback device and
								// queue. Its Reason, Delete and MoveToQueue are tested in that
								// order to choose between re-queueing, deleting and redirecting.
								JobCheckerResult jobCheckerResult = new JobChecker().CheckEbxDirektJobAndHandleError(user, fallbackDevice, job, fallbackQueue);
								// If the failed queue is itself a direct queue, the job is only
								// re-queued, deleted or redirected. Otherwise a successful check
								// releases it straight to the fallback device.
								if (((parentQueue.Type == QueueType.Direct ||
									 parentQueue.Type == QueueType.IppDirect)))
								{
									if (jobCheckerResult.Reason == JobErrorReason.Ok)
									{
										job.ChangeQueue(fallbackQueue);
									}
									else if (jobCheckerResult.Delete)
									{
										new JobRemover().DeleteJobsNoSourceLog(new List<IJob>() { job }, EcoReason.Empty);
									}
									else if (jobCheckerResult.MoveToQueue != null)
									{
										job.ChangeQueue(jobCheckerResult.MoveToQueue);
									}
								}
								else if (jobCheckerResult.Reason == JobErrorReason.Ok)
								{
									// Initialize device if necessary
									if (fallbackDevice.Type != DeviceType.None)
									{
										// Runs the login initialisation for the fallback device
										// and the user before release, unless the device type is
										// None.
										new LoginInitProcess().ProcessAtNewJob(fallbackDevice, user, user.Name);
									}

									// If there is already a PrintObject the job will be send to the Printer
									if (job.PrintOrNull == null)
									{
										job.CreatePrintObject(fallbackDevice, user);
									}
									else
									{
										job.PrintOrNull.SetDevice(fallbackDevice);
									}
									// The print object now exists on both paths. Keep is cleared
									// on it before ReleaseJobs hands the single job to Printing
									// for the fallback device.
									job.PrintOrNull.Keep = false;
									new Printing(fallbackDevice, user).ReleaseJobs(new List<IJob>() { job });
								}
							}
							break;
						case QueueType.Direct:
						case QueueType.IppDirect:
							Logger.General("HandleErrorDirectPrint", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\JobErrorHandling.cs", 141)
								.Info(job.JobId, $"MoveTo direct queue '{fallbackQueue.Name}'", new object[] { });
							// The fallback queue's monitor supplies the IP address and port of the
							// PrinterManager that receives the job below.
							IMonitor fallbackMonitor = DataBase.MonitorFactory.FindByOID(fallbackQueue.MonitorID);

							JobCheckerResult jobCheckerResultForDirectQueue = new JobChecker().CheckDirektJobAndHandleError(user, fallbackQueue, job);
							if ((parentQueue.Type == QueueType.Direct ||
								 parentQueue.Type == QueueType.IppDirect))
							{
								if (jobCheckerResultForDirectQueue.Reason == JobErrorReason.Ok)
								{
									job.ChangeQueue(fallbackQueue);
								}
								else if (jobCheckerResultForDirectQueue.Delete)
								{
									new JobRemover().DeleteJobsNoSourceLog(new List<IJob>() { job }, EcoReason.Empty);
								}
								else if (jobCheckerResultForDirectQueue.MoveToQueue != null)
								{
									job.ChangeQueue(jobCheckerResultForDirectQueue.MoveToQueue);
								}
							}
							else if (jobCheckerResultForDirectQueue.Reason == JobErrorReason.Ok)
							{
								// The queue ID is set directly, before the print object is
								// prepared for the PrinterManager.
								job.QueueId = fallbackQueue.Oid;

								// Chooses the job that is sent. With no print object, one is
								// created for the fallback queue on the job itself. With a kept
								// print object, a duplicate is sent and the original's print
								// object is removed. Otherwise the job is sent as it stands.
								IJob usedJobForPmUpdateBackToPmDirect;

								// Check if job was keeped
								if (job.PrintOrNull == null)
								{
									usedJobForPmUpdateBackToPmDirect = job;
									usedJobForPmUpdateBackToPmDirect.CreatePrintObject(fallbackQueue, user);
								}
								else if (job.PrintOrNull.Keep)
								{
									usedJobForPmUpdateBackToPmDirect = DataBase.JobFactory.Duplicate(job);
									job.RemovePrintObject();
								}
								else
								{
									usedJobForPmUpdateBackToPmDirect = job;
								}

								// The spool file name comes from the job ID: job 4711 becomes
								// "4711.IPP" for an IPP job and "4711.SPL" for any other.
								usedJobForPmUpdateBackToPmDirect.PrintOrNull.FileName = usedJobForPmUpdateBackToPmDirect.IsIpp
									? usedJobForPmUpdateBackToPmDirect.JobId + ".IPP"
									: usedJobForPmUpdateBackToPmDirect.JobId + ".SPL";

								PrinterManagerConnector pmConnector = new PrinterManagerConnector(fallbackMonitor.IpAddress, fallbackMonitor.Port);
								Logger.General("HandleErrorDirectPrint", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\JobErrorHandling.cs", 178)
									.Info(job.JobId, "Sending PrintVirtualJobsToDirectQueue to PrinterManager " + fallbackMonitor.IpAddress + ":" + fallbackMonitor.Port, new object[] { });
								// The list sent to the PrinterManager holds the prepared job.
								pmConnector.PrintAndAccountVirtualJobsToDirectQueue(new List<IJob>() { usedJobForPmUpdateBackToPmDirect }, fallbackQueue);
							}
							else if (jobCheckerResultForDirectQueue.Delete)
							{
								// A failed check is handled here just as on the direct-parent path
								// above: delete when Delete is set, otherwise redirect when
								// MoveToQueue is given.
								new JobRemover().DeleteJobsNoSourceLog(new List<IJob>() { job }, EcoReason.Empty);
							}
							else if (jobCheckerResultForDirectQueue.MoveToQueue != null)
							{
								job.ChangeQueue(jobCheckerResultForDirectQueue.MoveToQueue);
							}
							break;
					}

					// Runs after the switch on every path that did not return early, whatever the
					// checker decided. The move is logged, announced in the message, and
					// deleteJobs becomes false.
					EventLogger.Info("event.pm.job_action.move",
									 new List<string> { user.Name, job.DocumentName, job.JobId, fallbackQueue.Name, message });
					message += String.Format(Text.GetText("notification.print_job.moved", lang), WebUtility.HtmlEncode(job.DocumentName), fallbackQueue.Name);

					context = MailTemplateHelper.EMailTemplateContext.template_error_directprint_job_moved;
					deleteJobs = false;
				}
				else
				{ // delete jobs
					// Without a fallback queue the job is deleted, then logged and reported with
					// the deleted text, and true is returned.
					new JobRemover().DeleteJobsNoSourceLog(new List<IJob>() { job }, EcoReason.Empty);
					EventLogger.Info("event.pm.job_action.delete", new List<string> { user.Name, job.DocumentName, job.JobId, message });
					message += String.Format(Text.GetText("notification.print_job.deleted", lang), WebUtility.HtmlEncode(job.DocumentName));
					context = MailTemplateHelper.EMailTemplateContext.template_error_directprint_job_deleted;
					deleteJobs = true;
				}

				if (parentQueue.DirectOrNull.NotifyUserAboutFailedJobs)
				{
					// Popup delivery uses the job's own Client; the fallback name is null after a
					// delete.
					Notification.SendOrCreateNotification(user, job.Client, message, context, null, null, parentQueue.Name, fallbackQueue?.Name);
				}
			}
			return deleteJobs;
		}

		/// <summary>
		/// Handles errors for jobs on EbxDirect and virtual queues; for any other queue type it
		/// only builds the message and returns false. It returns true when the job was deleted, or
		/// when an EbxDirect move stops early. Notification depends on per-queue settings or on the
		/// instant-print configuration, and the mail template is chosen from the reason.
		/// </summary>
		public bool HandleError(IQueue queue, IUser user, IJob job, IDevice device, string checkerMessage, JobErrorReason reason)
		{
			bool deleteJob = false;
			bool notify = false;
			IQueue fallbackQueue = null;

			string message = PrepareMessage(reason, queue.Name) + " ";
			if (!String.IsNullOrEmpty(checkerMessage))
			{
				message = message + "<br/><br/>" + checkerMessage + "<br/>";
			}

			if (queue.Type == QueueType.EbxDirect)
			{
				if (!queue.DirectOrNull.FallbackQueueID.IsNull)
				{
					fallbackQueue = DataBase.QueueFactory.FindByOID(queue.DirectOrNull.FallbackQueueID);
					// The fallback is used only when the same monitor serves it and the failed
					// queue. A fallback on another monitor leads to deletion with its own
					// "different monitors" text.
					if (fallbackQueue.MonitorID.Equals(queue.MonitorID))
					{
						switch (fallbackQueue.Type)
						{
							case QueueType.Virtual:
							case QueueType.IppVirtual:
								Logger.General("HandleError", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\JobErrorHandling.cs", 243)
									.Info(job.JobId, $"MoveTo virtual queue '{fallbackQueue.Name}'", new object[] { });
								job.ChangeQueue(fallbackQueue);

								job.SnmpAccountingStatus = SnmpAccountingStatus.None;
								break;
							case QueueType.EbxDirect:
								Logger.General("HandleError", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\JobErrorHandling.cs", 249)
									.Info(job.JobId, $"MoveTo EbxDirect queue '{fallbackQueue.Name}'", new object[] { });
								IDevice fallbackDevice = DataBase.DeviceFactory.FindByOID(fallbackQueue.TargetDeviceID);
								if (fallbackDevice == null)
								{
									Logger.General("HandleError", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\JobErrorHandling.cs", 253)
										.Error(device.UniqueIdentifier, $"Can't move Jobs to queue '{fallbackQueue.Name}' because no Solvimex device was found for this queue",
											new object[] { });
									// Returns true at once, without the event-log entry, the
									// message or the notification.
									return true;
								}
								else if (user == null)
								{
									Logger.General("HandleError", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\JobErrorHandling.cs", 257)
										.Error(job.JobId, $"Can't move Job with ID '{job.Oid}' to queue '{fallbackQueue.Name}' because user from Job ({job.UserName}) was not found in database",
											new object[] { });
									return true;
								}
								else
								{
									JobCheckerResult jobCheckerResult = new JobChecker().CheckEbxDirektJobAndHandleError(user, fallbackDevice, job, fallbackQueue);
									if (queue.Type == QueueType.Direct ||
										queue.Type == QueueType.IppDirect)
									{
										if (jobCheckerResult.Reason == JobErrorReason.Ok)
										{
											job.ChangeQueue(fallbackQueue);
										}
										else if (jobCheckerResult.Delete)
										{
											new JobRemover().DeleteJobsNoSourceLog(new List<IJob>() { job }, EcoReason.Empty);
										}
										else if (jobCheckerResult.MoveToQueue != null)
										{
											job.ChangeQueue(jobCheckerResult.MoveToQueue);
										}
									}
									else if (jobCheckerResult.Reason == JobErrorReason.Ok)
									{
										// Initialize device if necessary
										if (fallbackDevice.Type != DeviceType.None)
										{
											new LoginInitProcess().ProcessAtNewJob(fallbackDevice, user, user.Name);
										}

										// If there is already a PrintObject the job will be send to the Printer
										if (job.PrintOrNull == null)
										{
											job.CreatePrintObject(fallbackDevice, user);
										}
										else
										{
											job.PrintOrNull.SetDevice(fallbackDevice);
										}
										job.PrintOrNull.Keep = false;
										new Printing(fallbackDevice, user).ReleaseJobs(new List<IJob>() { job });
									}
								}
								break;
							case QueueType.Direct:
							case QueueType.IppDirect:
								Logger.General("HandleError", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\JobErrorHandling.cs", 297)
									.Info(job.JobId, $"MoveTo direct queue '{fallbackQueue.Name}'", new object[] { });
								// The monitor's IP address and port locate the PrinterManager that
								// receives the prepared job in the direct-queue path.
								IMonitor pm = DataBase.MonitorFactory.FindByOID(fallbackQueue.MonitorID);

								JobCheckerResult jobCheckerResultForDirectQueue = new JobChecker().CheckDirektJobAndHandleError(user, fallbackQueue, job);
								if (queue.Type == QueueType.Direct ||
									queue.Type == QueueType.IppDirect)
								{
									if (jobCheckerResultForDirectQueue.Reason == JobErrorReason.Ok)
									{
										job.ChangeQueue(fallbackQueue);
									}
									else if (jobCheckerResultForDirectQueue.Delete)
									{
										new JobRemover().DeleteJobsNoSourceLog(new List<IJob>() { job }, EcoReason.Empty);
									}
									else if (jobCheckerResultForDirectQueue.MoveToQueue != null)
									{
										job.ChangeQueue(jobCheckerResultForDirectQueue.MoveToQueue);
									}
								}
								else if (jobCheckerResultForDirectQueue.Reason == JobErrorReason.Ok)
								{
									job.QueueId = fallbackQueue.Oid;

									IJob usedJobForPmUpdateBackToPmDirect;

									// Check if job was keeped
									if (job.PrintOrNull == null)
									{
										usedJobForPmUpdateBackToPmDirect = job;
										usedJobForPmUpdateBackToPmDirect.CreatePrintObject(fallbackQueue, user);
									}
									else if (job.PrintOrNull.Keep)
									{
										usedJobForPmUpdateBackToPmDirect = DataBase.JobFactory.Duplicate(job);
										job.RemovePrintObject();
									}
									else
									{
										usedJobForPmUpdateBackToPmDirect = job;
									}

									// As in HandleErrorDirectPrint, the file name is the job ID
									// plus ".IPP" or ".SPL", chosen by IsIpp.
									usedJobForPmUpdateBackToPmDirect.PrintOrNull.FileName = usedJobForPmUpdateBackToPmDirect.IsIpp
										? usedJobForPmUpdateBackToPmDirect.JobId + ".IPP"
										: usedJobForPmUpdateBackToPmDirect.JobId + ".SPL";

									PrinterManagerConnector pmConnector = new PrinterManagerConnector(pm.IpAddress, pm.Port);
									Logger.General("HandleError", "C:\\workspace_vs\\Projects\\bririTo\\Core\\Util\\JobErrorHandling.cs", 333)
										.Info(job.JobId, "Sending PrintVirtualJobsToDirectQueue to PrinterManager " + pm.IpAddress + ":" + pm.Port, new object[] { });
									pmConnector.PrintAndAccountVirtualJobsToDirectQueue(new List<IJob>() { usedJobForPmUpdateBackToPmDirect }, fallbackQueue);
								}
								else if (jobCheckerResultForDirectQueue.Delete)
								{
									new JobRemover().DeleteJobsNoSourceLog(new List<IJob>() { job }, EcoReason.Empty);
								}
								else if (jobCheckerResultForDirectQueue.MoveToQueue != null)
								{
									job.ChangeQueue(jobCheckerResultForDirectQueue.MoveToQueue);
								}

								break;
						}
						// Logged and announced for every fallback type that did not return early;
						// deleteJob stays false on this path.
						EventLogger.Info("event.pm.job_action.move",
							new List<string> { user.Name, job.DocumentName, job.JobId, fallbackQueue.Name, message });
						message += String.Format(Text.GetText("notification.print_job.moved", lang), WebUtility.HtmlEncode(job.DocumentName), fallbackQueue.Name);
					}
					else
					{ // delete jobs
						new JobRemover().DeleteJobsNoSourceLog(new List<IJob>() { job }, EcoReason.Empty);
						deleteJob = true;
						EventLogger.Info("event.pm.job_action.delete", new List<string> { user.Name, job.DocumentName, job.JobId, message });
						// This deletion uses a separate text key, so the user learns that the
						// fallback was on another monitor.
						message += String.Format(Text.GetText("notification.print_job.deleted.different.monitors", lang), WebUtility.HtmlEncode(job.DocumentName));
					}
				}
				else
				{ // delete jobs
					new JobRemover().DeleteJobsNoSourceLog(new List<IJob>() { job }, EcoReason.Empty);
					deleteJob = true;
					EventLogger.Info("event.pm.job_action.delete", new List<string> { user.Name, job.DocumentName, job.JobId, message });
					message += String.Format(Text.GetText("notification.print_job.deleted", lang), WebUtility.HtmlEncode(job.DocumentName));
				}

				// Notify when the queue's direct settings ask for it, or when the user has
				// instant-print queue-device relations and instant-print notification is enabled
				// in the configuration.
				if ((queue.DirectOrNull != null && queue.DirectOrNull.NotifyUserAboutFailedJobs) ||
					(DataBase.InstantPrintFactory.GetQueueDeviceRelationsForUser(job.UserOid, true) != null && App.Config.UserportalInstantPrintNotify))
				{
					notify = true;
				}
			}
			else if (queue.Type == QueueType.Virtual ||
					 queue.Type == QueueType.IppVirtual)
			{
				// Maybe job has to be keeped or deleted
				if (job.PrintOrNull != null && job.PrintOrNull.Keep)
				{
					// A kept job is deleted from the database; otherwise only its print object is
					// removed and the job itself remains.
					DataBase.JobFactory.Delete(job);
				}
				else
				{
					job.RemovePrintObject();
				}

				// Logged with the "ready" event, together with the reason message.
				EventLogger.Info("event.pm.job_action.ready", new List<string> { user.Name, job.DocumentName, job.JobId, message });

				// Instant-print jobs follow two independent configuration flags: one turns on
				// notification, the other deletes the failed job and adds the deleted text to the
				// message.
				if (DataBase.InstantPrintFactory.IsInstantPrintJob(job))
				{
					if (App.Config.UserportalInstantPrintNotify)
					{
						notify = true;
					}

					if (App.Config.UserportalInstantPrintDeleteFailedJobs)
					{
						DataBase.JobFactory.Delete(job);
						deleteJob = true;
						EventLogger.Info("event.pm.job_action.delete", new List<string> { user.Name, job.DocumentName, job.JobId, message });
						message += String.Format(Text.GetText("notification.print_job.deleted", lang), WebUtility.HtmlEncode(job.DocumentName));
					}
				}
			}

			if (notify)
			{
				// fallbackQueue is set only on the EbxDirect path, so virtual-queue notifications
				// get null as the fallback name; GetMailTemplateContext picks the template from
				// the reason.
				Notification.SendOrCreateNotification(user, message, GetMailTemplateContext(reason), job, device, queue.Name, fallbackQueue != null? fallbackQueue.Name : null);
			}

			return deleteJob;
		}

		/// <summary>
		/// Maps an error reason to localized text in the instance language. The DeviceError text
		/// takes the device or queue name as its placeholder, e.g. queue "Floor2" goes into the
		/// no-connection sentence. Any reason not listed, including Ok, gets the generic
		/// other-error text.
		/// </summary>
		private String PrepareMessage(JobErrorReason reason, String deviceOrQueueName)
		{
			String message = "";

			if (reason == JobErrorReason.DeviceError)
			{
				message = String.Format(Text.GetText("notification.reason.no_connection", lang), deviceOrQueueName);
			}
			else if (reason == JobErrorReason.NoPermissions)
			{
				message = Text.GetText("notification.reason.no_permissions", lang);
			}
			else if (reason == JobErrorReason.NoQuota)
			{
				message = Text.GetText("notification.reason.no_quota", lang);
			}
			else if (reason == JobErrorReason.NoBalance)
			{
				message = Text.GetText("notification.reason.no_balance", lang);
			}
			else if (reason == JobErrorReason.SnmpError)
			{
				message = Text.GetText("notification.reason.snmp_error", lang);
			}
			else if (reason == JobErrorReason.NoQuotaAndBalance)
			{
				message = Text.GetText("notification.reason.no_quota_balance", lang);
			}
			else if (reason == JobErrorReason.DeviceError)
			{
				message = String.Format(Text.GetText("notification.reason.device_error", lang), deviceOrQueueName);
			}
			else
			{
				message = Text.GetText("notification.reason.error_other", lang);
			}

			return message;
		}

		/// <summary>
		/// Picks the notification template for HandleError: one template for each listed reason,
		/// and the other-error template for any other value, such as Ok.
		/// </summary>
		private MailTemplateHelper.EMailTemplateContext GetMailTemplateContext(JobErrorReason reason)
		{
			switch (reason)
			{
				case JobErrorReason.DeviceError:
					return MailTemplateHelper.EMailTemplateContext.template_error_no_connection;
				case JobErrorReason.NoPermissions:
					return MailTemplateHelper.EMailTemplateContext.template_error_no_permissions;
				case JobErrorReason.NoQuota:
					return MailTemplateHelper.EMailTemplateContext.template_error_no_quota;
				case JobErrorReason.NoBalance:
					return MailTemplateHelper.EMailTemplateContext.template_error_no_balance;
				case JobErrorReason.SnmpError:
					return MailTemplateHelper.EMailTemplateContext.template_error_snmp;
				case JobErrorReason.NoQuotaAndBalance:
					return MailTemplateHelper.EMailTemplateContext.template_error_no_quota_balance;
				default:
					return MailTemplateHelper.EMailTemplateContext.template_error_other;
			}
		}
	}
}
