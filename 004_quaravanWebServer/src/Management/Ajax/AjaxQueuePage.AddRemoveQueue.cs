/*
 * Handles management AJAX requests that add and remove print queues and change direct-queue
 * prices, and each answers with a JObject, either a result or an error built by
 * WebTools.CreateErrorJson. The add paths look up the monitor named by the request's OID and
 * create queues through DataBase.QueueFactory. For the license-counted types, creation is limited
 * by the free licensed or trial slots. The monitor's printer manager is then told about the change
 * through PrinterManagerConnector. Removal runs in the reverse order: usage checks, job deletion,
 * printer-manager notification, then database deletion. Log lines carry execUser in brackets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using quaravan.Core.DB;
using quaravan.Core.DB.Terminal;
using quaravan.Core.Misc.Currency;
using quaravan.Core.PrinterManager;
using quaravan.Core.Util;
using quaravan.Core.Web;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Html.Templates;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
namespace quaravan.WebServer.Management.Ajax
{
	internal sealed partial class AjaxQueuePage
	{
		/// <summary>
		/// Reads "monitor", "type", "names" (pipe-separated) and optional "ippUrl", then creates
		/// one queue per name on that monitor and returns the OID of the first queue created. For
		/// Direct and IppDirect, surplus names are dropped without any message. Example: licensed
		/// Queues = 10 with 8 existing Direct/IppDirect queues and names "a|b|c" leaves 2 free
		/// slots, so only "a" and "b" are created.
		/// </summary>
		public JObject QueueDoAddQueue(WebRequestArguments args)
		{
			ToolBox.Misc.Lang language = quaravan.Core.App.Config.Language;
			try
			{
				string monitorOid = args.GetStringValue("monitor");
				if (!string.IsNullOrEmpty(monitorOid))
				{
					var monitor = DataBase.MonitorFactory.FindByOID(DataBase.Oid.Parse(monitorOid));

					if (monitor != null)
					{
						var queue_type = EnumUtil.Parse<QueueType>(args.GetStringValue("type"));
						// Empty entries are removed, so "a||b|" yields ["a","b"] and a value made
						// only of pipes yields an empty array, which is rejected just below.
						string[] array = args.GetStringValue("names").Split("|".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
						if (array.Length < 1)
						{
							Logger.Management().Error($"[{execUser}] queue array was empty: {array}", Array.Empty<object>());
							return WebTools.CreateErrorJson("No valid queue names found");
						}
						// Only Direct and IppDirect queues are license-counted here; other types
						// skip the limit and the name-for-report checks.
						if (queue_type == QueueType.Direct || queue_type == QueueType.IppDirect)
						{
							// Demo installations cannot add direct queues unless the product is
							// quaravan_online.
							if (quaravan.Core.App.Installation.LicenseMode == quaravan.Core.App.Installation.Mode.Demo && quaravan.Core.App.Application.CSProduct != CSProduct.quaravan_online)
							{
								Logger.Management().Error($"[{execUser}] tried to add queues in DEMO mode", Array.Empty<object>());
								return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("queue.box.add.type.no.more.license", language) + " (DEMO)");
							}
							// UpdateLicenses is called on the factory before the existing Direct
							// and IppDirect queues are counted.
							DataBase.QueueFactory.UpdateLicenses();
							int num = DataBase.QueueFactory.GetAllForTypes(QueueType.Direct, QueueType.IppDirect).Count<IQueue>();
							// Capacity comes from Installation.Queues when licensed and from
							// MaxQueuesInTrial otherwise. If more queues exist than allowed, the
							// negative result is clamped to zero below.
							int num2 = ((quaravan.Core.App.Installation.LicenseMode == quaravan.Core.App.Installation.Mode.Licensed) ? quaravan.Core.App.Installation.Queues : quaravan.Core.App.Installation.MaxQueuesInTrial) - num;
							if (num2 < 0)
							{
								num2 = 0;
							}
							// With zero free slots the array shrinks to length 0, which later
							// selects the "no more license" answer instead of creating anything.
							Array.Resize<string>(ref array, Math.Min(num2, array.Length));
							// Check queues
							foreach (string name in array)
							{
								// When report names follow queue names, every name must be unused
								// as a name-for-report by any device or queue. The first clash
								// aborts the whole request before any queue is created.
								if (quaravan.Core.App.Config.ReportUseNameForReportQueue)
								{
									IDevice deviceForReport = DataBase.DeviceFactory.FindByNameForReport(name, true);
									if (deviceForReport != null)
									{
										return WebTools.CreateErrorJson(string.Format(quaravan.Core.Misc.Text.GetText("ebx.panel.name_for_report_already_in_use"), deviceForReport.UniqueIdentifier + " (" + deviceForReport.Type.ToString() + ")"));
									}
									IQueue queueForReport = DataBase.QueueFactory.FindByNameForReport(name);
									if (queueForReport != null)
									{
										return WebTools.CreateErrorJson(string.Format(quaravan.Core.Misc.Text.GetText("ebx.panel.name_for_report_already_in_use"), queueForReport.Name + " (" + quaravan.Core.Misc.Text.GetText("queue.direct.printer") + ")"));
									}
								}
							}
						}
						// This count is taken after truncation. Because at least one name passed
						// the earlier check, zero here means licenses trimmed the list to nothing.
						int num3 = array.Length;
						List<IQueue> list = new List<IQueue>();
						foreach (string name in array)
						{
							IQueue nqueue = DataBase.QueueFactory.Create(monitor, name, queue_type);
							list.Add(nqueue);
							if (queue_type == QueueType.Direct || queue_type == QueueType.IppDirect)
							{
								// The same "ippUrl" value is applied to every queue in the batch.
								string ippUrl = args.GetString("ippUrl");
								if (!string.IsNullOrEmpty(ippUrl))
								{
									nqueue.DirectOrNull.IppPrinterUrl = ippUrl;
								}
								// Guarantees each new direct queue has a price row for
								// PaperFormat.Unknown, with all four prices set to zero.
								if (!nqueue.DirectOrNull.Prices.ContainsKey(PaperFormat.Unknown))
								{
									Logger.Management().Info($"[{execUser}] queue '{nqueue.Name}': create default prices", Array.Empty<object>());
									nqueue.DirectOrNull.AddFormat(PaperFormat.Unknown, 0, 0, 0, 0);
								}
								// The report name is set to the queue name, which matches the
								// uniqueness check done above.
								if (quaravan.Core.App.Config.ReportUseNameForReportQueue)
								{
									nqueue.DirectOrNull.NameForReport = name;
								}
							}
						}

						if (num3 > 0 && list.Count > 0)
						{
							try
							{
								// A failure to reach the printer manager is only logged; the
								// queues stay created and the request still reports success.
								new PrinterManagerConnector(monitor.IpAddress, monitor.Port).ChangeMonitoring(list);
							}
							catch (Exception ex)
							{
								Logger.General().Error(null, ex);
							}
							Logger.Management().Info($"[{execUser}] monitor '{monitor.HostName}': add queues > '{string.Join(", ", array)}'", Array.Empty<object>());
							// Only the first new queue's OID is returned, even when several were
							// created.
							return new JObject { { "queue", new JValue(list.First<IQueue>().Oid.ToString()) } };
						}
						else if (num3 <= 0 && (queue_type == QueueType.Direct || queue_type == QueueType.IppDirect))
						{
							Logger.Management().Info($"[{execUser}] not enough licenses", Array.Empty<object>());
							return new JObject(WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("queue.box.add.type.no.more.license", language)));
						}
						Logger.Management().Error($"[{execUser}] queue array was empty: {array}", Array.Empty<object>());
						return WebTools.CreateErrorJson("No valid queue names found");
					}
				}
				// Reached when "monitor" is empty or matches no stored monitor.
				Logger.Management().Error($"[{execUser}] unknown monitor BsonId '{monitorOid}'", Array.Empty<object>());
				return WebTools.CreateErrorJson("unknown monitor");
			}
			catch (Exception ex2)
			{
				Logger.Management().Error(ex2);
				return WebTools.CreateErrorJson(ex2.Message);
			}
		}
		
		public JObject QueueGetIppHelperUrl(WebRequestArguments args)
		{
			string helperUrl = string.Empty;;
			try
			{
				string monitorOid = args.GetStringValue("monitor");
				if (!string.IsNullOrEmpty(monitorOid))
				{
					IMonitor monitor;
					if ((monitor = DataBase.MonitorFactory.FindByOID(DataBase.Oid.Parse(monitorOid))) != null)
					{
						string hostName = monitor.IpAddress;
						
						// For a local monitor address, the host becomes the first IPv4 address
						// resolved from the monitor's host name. If resolution throws, or no IPv4
						// entry exists so that ToString on null throws, the original IP is kept.
						if (IsLocalIpAddress(monitor.IpAddress))
							try
							{
								hostName = Dns.GetHostEntry(monitor.HostName).AddressList.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork).ToString();
							}
							catch (Exception)
							{
							}
						// The HTTPS port is read from the printer manager itself via
						// GetParameter("IppHttpsPort").
						string ippsPort = new PrinterManagerConnector(monitor.IpAddress, monitor.Port).GetParameter("IppHttpsPort").ToString();
						helperUrl = quaravan.Core.Misc.Text.GetText("printers.box.add.helper_url") + hostName + ":" + ippsPort + "/";
					}
				}
			} 
			catch (Exception)
			{
				
			}
			return new JObject{{"helperUrl", new JValue(helperUrl)}};
		}
		
		/// <summary>
		/// Creates one IPP-facing queue of type IppDirect, EbxDirect or IppVirtual. This needs a
		/// pro installation (or a product named "MOPS") and a reachable monitor. Exceptions are not
		/// caught here and reach the caller.
		/// </summary>
		public JObject QueueDoAddIppQueue(WebRequestArguments args)
		{
			if (!quaravan.Core.App.Installation.ProVersion && ApplicationInfo.Product.Name != "MOPS")
			{
				return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("index.error.only.pro.version"));
			}
			string monitorOid = args.GetStringValue("monitor");
			if (!string.IsNullOrEmpty(monitorOid))
			{
				IMonitor monitor;
				if ((monitor = DataBase.MonitorFactory.FindByOID(DataBase.Oid.Parse(monitorOid))) != null)
				{
					if (!IsAlive(monitor))
					{
						return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("queue.error.no.ipp.server.connection"));
					}
					QueueType queueType = EnumUtil.Parse<QueueType>(args.GetStringValue("type"));
					string name = args.GetStringValue("name");
					string nameForReport = args.GetStringValue("nameForReport");
					// The name becomes the last path segment of the IPP queue URL, so only
					// letters, digits and the listed punctuation are allowed: "floor-2" passes,
					// "Floor 2" fails on the space. An empty name passes All, which is why
					// whitespace is checked separately.
					bool nameCharsAllowed = name.All((char c) => "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-._#[]@!$'()*+,;=".Contains(c));
					if (string.IsNullOrWhiteSpace(name) || !nameCharsAllowed)
					{
						return WebTools.CreateErrorJson(string.Format(quaravan.Core.Misc.Text.GetText("queue.box.add.name_forbidden"), new object[0]));
					}
					// For non-virtual types with report naming on, a name-for-report must be given
					// and must not already belong to any device or queue.
					if (queueType != QueueType.IppVirtual && queueType != QueueType.Virtual && quaravan.Core.App.Config.ReportUseNameForReportQueue)
					{
						if (string.IsNullOrWhiteSpace(nameForReport))
						{
							return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("ebx.panel.name_for_report_not_empty"));
						}
						IDevice deviceForReport = DataBase.DeviceFactory.FindByNameForReport(nameForReport, true);
						if (deviceForReport != null)
						{
							return WebTools.CreateErrorJson(string.Format(quaravan.Core.Misc.Text.GetText("ebx.panel.name_for_report_already_in_use.change"), deviceForReport.UniqueIdentifier + " (" + deviceForReport.Type.ToString() + ")"));
						}
						IQueue queueForReport = DataBase.QueueFactory.FindByNameForReport(nameForReport);
						if (queueForReport != null)
						{
							return WebTools.CreateErrorJson(string.Format(quaravan.Core.Misc.Text.GetText("ebx.panel.name_for_report_already_in_use.change"), queueForReport.Name + " (" + quaravan.Core.Misc.Text.GetText("queue.direct.printer") + ")"));
						}
					}
					// Queue names must be unique per monitor; a match reports the existing queue's
					// name and type.
					IQueue queue = DataBase.QueueFactory.FindByName(monitor.Oid, name, true);
					if (queue != null)
					{
						return WebTools.CreateErrorJson(string.Format(quaravan.Core.Misc.Text.GetText("queue.box.add.already_exists"), name, queue.Name + " - " + queue.Type.ToString()));
					}
					string hostAddress = monitor.IpAddress;
					IQueue newQueue = null;
					// When the monitor address is local, the URL host is the first resolved IPv4
					// address instead. A resolution failure aborts the request with the exception
					// text.
					if (IsLocalIpAddress(monitor.IpAddress))
					{
						try
						{
							hostAddress = Dns.GetHostEntry(monitor.HostName).AddressList.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork).ToString();
						}
						catch (Exception ex)
						{
							return WebTools.CreateErrorJson("Can not resolve IP-Address from monitor's hostname" + ((ex != null) ? ex.ToString() : null));
						}
					}
					// IppDirect and EbxDirect consume a license. Unlike the batch add, Demo mode
					// is refused here without the quaravan_online exception.
					if (queueType == QueueType.IppDirect || queueType == QueueType.EbxDirect)
					{
						if (quaravan.Core.App.Installation.LicenseMode == quaravan.Core.App.Installation.Mode.Demo)
						{
							Logger.Management().Error($"[{execUser}] tried to add queues in DEMO mode", Array.Empty<object>());
							return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("queue.box.add.type.no.more.license") + " (DEMO)");
						}
						DataBase.QueueFactory.UpdateLicenses();
						
						// Example: with 10 licensed queues and 10 counted ones the difference is 0
						// and the request is refused; with 9 counted it proceeds.
						int num = DataBase.QueueFactory.GetAllForTypes(QueueType.Direct, QueueType.IppDirect).Count<IQueue>();
						
						// Only Direct and IppDirect queues are counted, yet a free slot is also
						// required for EbxDirect queues.
						if (((quaravan.Core.App.Installation.LicenseMode == quaravan.Core.App.Installation.Mode.Licensed) ? quaravan.Core.App.Installation.Queues : quaravan.Core.App.Installation.MaxQueuesInTrial) - num <= 0)
						{
							return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("queue.box.add.type.no.more.license"));
						}
						IDevice device;
						// The queue is created before the type-specific setup; the EbxDirect
						// branch deletes it again if its device cannot be found.
						newQueue = DataBase.QueueFactory.Create(monitor, name, queueType);
						if (queueType == QueueType.IppDirect)
						{
							string ip = args.GetStringValue("ip");
							string description = args.GetStringValue("desc");
							string printerIppUrl = args.GetStringValue("printerIpp");
							newQueue.DirectOrNull.Description = description;
							newQueue.DirectOrNull.NameForReport = nameForReport;
							newQueue.DirectOrNull.IpAddress = ip;
							// Given a printer IPP URL, IPP printing is switched on with that URL
							// and raw printing off. Otherwise raw printing is used with IP
							// auto-detection off, leaving the supplied "ip" as the address.
							if (!string.IsNullOrEmpty(printerIppUrl))
							{
								newQueue.DirectOrNull.RawPrint = false;
								newQueue.DirectOrNull.IppPrint = true;
								newQueue.DirectOrNull.IppPrinterUrl = printerIppUrl;
							}
							else
							{
								newQueue.DirectOrNull.RawPrint = true;
								newQueue.DirectOrNull.AutoDetectIp = false;
							}
							// This is called before monitor.IppsPort is read for the URL.
							UpdateMonitorIppAndIppsPort(monitor);
							newQueue.IppQueue = "https://" + hostAddress + ":" + monitor.IppsPort + "/" + name;
							new PrinterManagerConnector(monitor.IpAddress, monitor.Port).UpdateIppQueues();
						}
						else
						{
							// EbxDirect links the queue to the device named by "oid", copies its
							// fallback queue and failed-job notification settings, and returns the
							// incoming IPP URL rather than the queue OID.
							string deviceOid = args.GetStringValue("oid");
							if (!string.IsNullOrEmpty(deviceOid) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(deviceOid))) != null)
							{
								UpdateMonitorIppAndIppsPort(monitor);
								newQueue.IppQueue = "https://" + hostAddress + ":" + monitor.IppsPort + "/" + name;
								newQueue.TargetDeviceID = device.Oid;
								newQueue.DirectOrNull.FallbackQueueID = device.FallbackQueueID;
								newQueue.DirectOrNull.NotifyUserAboutFailedJobs = device.NotifyUserAboutFailedJobs;
								new PrinterManagerConnector(monitor.IpAddress, monitor.Port).UpdateIppQueues();
								return new JObject{{"income_ipp_queue", new JValue(newQueue.IppQueue)}};
							}
							// Removes the queue just created so a missing or unknown device leaves
							// no half-configured queue behind.
							DataBase.QueueFactory.Delete(new List<OID> { newQueue.Oid });
							return WebTools.CreateErrorJson("unknown device");
						}
					}
					else if (queueType == QueueType.IppVirtual)
					{
						// IppVirtual queues need no license check.
						newQueue = DataBase.QueueFactory.Create(monitor, name, queueType);
						UpdateMonitorIppAndIppsPort(monitor);
						newQueue.IppQueue = "https://" + hostAddress + ":" + monitor.IppsPort + "/" + name;
						new PrinterManagerConnector(monitor.IpAddress, monitor.Port).UpdateIppQueues();
					}
					else
					{
						// Every other type, including Virtual and plain Direct, is refused here,
						// after the name checks have already run.
						return WebTools.CreateErrorJson("unknown queue type");
					}
					return new JObject { { "queue", new JValue(newQueue.Oid.ToString()) } };
				}
			}
			Logger.Management().Error($"[{execUser}] unknown monitor BsonId '{monitorOid}'", Array.Empty<object>());
			return WebTools.CreateErrorJson("unknown monitor");
		}

		/// <summary>
		/// Removes the queues selected by the paginated batch parameters and returns the OID of the
		/// monitor of the last queue processed. The first unknown OID, missing monitor or in-use
		/// queue ends the whole request with an error.
		/// </summary>
		public JObject QueueDoRemoveQueue(WebRequestArguments args)
		{
			ToolBox.Misc.Lang language = quaravan.Core.App.Config.Language;
			try
			{
				var queueOids = DataBase.QueueFactory.GetOidsForBatchQuery(new PaginatedListParameters(args));

				IQueue queue = null;
				IMonitor monitor = null;
				List<OID> oidsToDelete = new List<OID>();

				foreach (var oid in queueOids) {
					if (!DataBase.Oid.IsNull(oid))
					{
						if ((queue = DataBase.QueueFactory.FindByOID(oid)) != null)
						{
							bool usedByNetcard = false;
							bool usedByMobileRelease = false;
							bool usedByTerminal = false;
							INetcard netcard = null;
							IMobileRelease mobileRelease = null;
							IDalvoVia dalvoVia = null;
							// Only direct-type queues are checked for use as a target by a mobile
							// release, a netcard or a terminal.
							if (queue.Type == QueueType.Direct || queue.Type == QueueType.IppDirect || queue.Type == QueueType.EbxDirect)
							{
								mobileRelease = DataBase.MobileReleaseFactory.FindOneByTargetqueue(queue.Oid);
								usedByMobileRelease = (mobileRelease != null);
								netcard = DataBase.NetcardFactory.FindOneByTargetqueue(queue.Oid);
								usedByNetcard = (netcard != null);
								dalvoVia = DataBase.DalvoViaFactory.FindOneByTargetqueue(queue.Oid);
								usedByTerminal = (dalvoVia != null);
							}
							if (!usedByNetcard && !usedByMobileRelease && !usedByTerminal)
							{
								if ((monitor = DataBase.MonitorFactory.FindByOID(queue.MonitorID)) != null)
								{
									Logger.Management().Info($"[{execUser}] remove queue '{queue.Name}'", Array.Empty<object>());
									// All jobs of the queue are deleted with reason
									// DeletedByPolicy before the queue itself.
									List<IJob> allForQueue = DataBase.JobFactory.GetAllForQueue(queue);
									if (allForQueue.Count > 0)
									{
										Logger.Management().Info($"[{execUser}] delete {allForQueue.Count} jobs", Array.Empty<object>());
										new JobRemover().DeleteJobsNoSourceLog(allForQueue, EcoReason.DeletedByPolicy);
									}
									// IPP queues are deleted one by one, and the printer manager's
									// IPP list is refreshed after each deletion.
									if (queue.Type == QueueType.IppDirect || queue.Type == QueueType.IppVirtual)
									{
										DataBase.QueueFactory.Delete(new List<OID> { queue.Oid });
										new PrinterManagerConnector(monitor.IpAddress, monitor.Port).UpdateIppQueues();
										continue;
									}
									// Other queues stop being monitored now but are deleted
									// together once the loop ends.
									new PrinterManagerConnector(monitor.IpAddress, monitor.Port).StopMonitoring(queue);
									oidsToDelete.Add(oid);
									continue;
								}
								else
								{
									Logger.Management().Error($"[{execUser}] unknown monitor BsonId '{queue.MonitorID}'", Array.Empty<object>());
									return WebTools.CreateErrorJson("unknown monitor");
								}
							}
							Logger.Management().Error($"[{execUser}] queue '{queue.Name}' is in use", Array.Empty<object>());
							// When several usages exist, the message reports the mobile release
							// first, then the netcard, then the terminal.
							if (usedByMobileRelease)
							{
								return WebTools.CreateErrorJson(string.Format(quaravan.Core.Misc.Text.GetText("queue.box.queue.remove.in.use.mobile", language), queue.Name, mobileRelease.Name));
							}
							if (usedByNetcard)
							{
								return WebTools.CreateErrorJson(string.Format(quaravan.Core.Misc.Text.GetText("queue.box.queue.remove.in.use.netcard", language), queue.Name, netcard.IpAddress));
							}
							return WebTools.CreateErrorJson(string.Format(quaravan.Core.Misc.Text.GetText("queue.box.queue.remove.in.use.terminal", language), dalvoVia.TerminalIp));
						}
					}
					Logger.Management().Error($"[{execUser}] unknown queue BsonId '{oid}'", Array.Empty<object>());
					return WebTools.CreateErrorJson("unknown queue");
				}

				// An empty selection leaves monitor null, so the next line throws and the catch
				// answers with the exception message.
				DataBase.QueueFactory.Delete(oidsToDelete);
				return new JObject { { "monitor", new JValue(monitor.Oid.ToString()) } };
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Sets one of the four prices (black or color, simplex or duplex) for one paper format of
		/// a Direct or IppDirect queue, and returns the stored price formatted as currency. Pro
		/// installations only.
		/// </summary>
		public JObject QueueDoChangeDirectPrice(WebRequestArguments args)
		{
			ToolBox.Misc.Lang language = quaravan.Core.App.Config.Language;
			bool currencyFormatUsage = quaravan.Core.App.Config.CurrencyFormatUsage;
			try
			{
				if (!quaravan.Core.App.Installation.ProVersion)
				{
					return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("index.error.only.pro.version", language));
				}
				string queueOid = args.GetStringValue("oid");
				// PaperFormat.Unknown is passed as the default for the "format" argument.
				PaperFormat paperFormat = EnumUtil.Parse(args.GetStringValue("format"), PaperFormat.Unknown);
				string priceType = args.GetStringValue("type");
				string value = args.GetStringValue("value");
				IQueue queue = null;
				if (!string.IsNullOrEmpty(queueOid))
				{
					if ((queue = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(queueOid))) != null)
					{
						if (queue.Type == QueueType.Direct || queue.Type == QueueType.IppDirect)
						{
							if (queue.DirectOrNull.Prices.ContainsKey(paperFormat))
							{
								IDirectQueuePrice directQueuePrice = queue.DirectOrNull.Prices[paperFormat];
								// The value is parsed before the price type is checked, so a bad
								// value raises an error even for an unknown type; the catch turns
								// it into an error message.
								int price = CurrencyParser.ParseFromRequest(value, currencyFormatUsage);
								switch (priceType)
								{
									case "black_simplex":
										directQueuePrice.BlackSimplex = price;
										break;
									case "black_duplex":
										directQueuePrice.BlackDuplex = price;
										break;
									case "color_simplex":
										directQueuePrice.ColorSimplex = price;
										break;
									case "color_duplex":
										directQueuePrice.ColorDuplex = price;
										break;
									default:
										// An unknown price type changes nothing and returns an
										// empty object without logging, just as a format with no
										// price row does below.
										return new JObject();
								}
								Logger.Management().Info($"[{execUser}] queue '{queue.Name}': {paperFormat}.{priceType} > '{price}'", Array.Empty<object>());
								// The integer just stored is formatted again by CurrencyBuilder,
								// so the client shows the stored form rather than the raw input.
								return new JObject{{"value", new JValue(new CurrencyBuilder().Create(price, currencyFormatUsage, false))}};
							}
							return new JObject();
						}
						Logger.Management().Error($"[{execUser}] queue '{queue.Name}' is not Direct ({queue.Oid})", Array.Empty<object>());
						return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("queue.error.not.direct", language));
					}
				}
				Logger.Management().Error($"[{execUser}] unknown queue BsonId '{queueOid}'", Array.Empty<object>());
				return WebTools.CreateErrorJson("unknown queue");
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}
	}
}
