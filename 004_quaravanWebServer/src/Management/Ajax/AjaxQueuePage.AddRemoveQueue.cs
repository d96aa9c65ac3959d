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
		public JObject QueueDoAddQueue(WebRequestArguments args)
		{
			ToolBox.Misc.Lang language = quaravan.Core.App.Config.Language;
			try
			{
				string stringValue = args.GetStringValue("monitor");
				if (!string.IsNullOrEmpty(stringValue))
				{
					var monitor = DataBase.MonitorFactory.FindByOID(DataBase.Oid.Parse(stringValue));

					if (monitor != null)
					{
						var queue_type = EnumUtil.Parse<QueueType>(args.GetStringValue("type"));
						// Names are separated by '|', and empty entries are removed, so "a||b"
						// gives two names.
						string[] array = args.GetStringValue("names").Split("|".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
						if (array.Length < 1)
						{
							Logger.Management().Error($"[{execUser}] queue array was empty: {array}", Array.Empty<object>());
							return WebTools.CreateErrorJson("No valid queue names found");
						}
						if (queue_type == QueueType.Direct || queue_type == QueueType.IppDirect)
						{
							// Demo installations may not add direct or mobile queues, except for
							// the online product.
							if (quaravan.Core.App.Installation.LicenseMode == quaravan.Core.App.Installation.Mode.Demo && quaravan.Core.App.Application.CSProduct != CSProduct.quaravan_online)
							{
								Logger.Management().Error($"[{execUser}] tried to add queues in DEMO mode", Array.Empty<object>());
								return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("queue.box.add.type.no.more.license", language) + " (DEMO)");
							}
							DataBase.QueueFactory.UpdateLicenses();
							int num = DataBase.QueueFactory.GetAllForTypes(QueueType.Direct, QueueType.IppDirect).Count<IQueue>();
							// Free slots are the licensed count (or the trial maximum when not
							// licensed) minus the direct and mobile queues that already exist. The
							// result is clamped to zero below, because it goes negative when more
							// queues exist than the limit allows.
							int num2 = ((quaravan.Core.App.Installation.LicenseMode == quaravan.Core.App.Installation.Mode.Licensed) ? quaravan.Core.App.Installation.Queues : quaravan.Core.App.Installation.MaxQueuesInTrial) - num;
							if (num2 < 0)
							{
								num2 = 0;
							}
							// Truncates to the free licence slots, and any further names are
							// dropped without an error. For example, 10 licensed, 8 existing and 5
							// names given gives 2 slots, so only the first 2 names are created.
							// With no free slots the array becomes empty.
							Array.Resize<string>(ref array, Math.Min(num2, array.Length));
							// Check queues
							foreach (string text in array)
							{
								// Every name is checked before any queue is created, so one clash
								// with a device's or queue's report name leaves nothing created.
								if (quaravan.Core.App.Config.ReportUseNameForReportQueue)
								{
									IDevice deviceForReport = DataBase.DeviceFactory.FindByNameForReport(text, true);
									if (deviceForReport != null)
									{
										return WebTools.CreateErrorJson(string.Format(quaravan.Core.Misc.Text.GetText("ebx.panel.name_for_report_already_in_use"), deviceForReport.UniqueIdentifier + " (" + deviceForReport.Type.ToString() + ")"));
									}
									IQueue queueForReport = DataBase.QueueFactory.FindByNameForReport(text);
									if (queueForReport != null)
									{
										return WebTools.CreateErrorJson(string.Format(quaravan.Core.Misc.Text.GetText("ebx.panel.name_for_report_already_in_use"), queueForReport.Name + " (" + quaravan.Core.Misc.Text.GetText("queue.direct.printer") + ")"));
									}
								}
							}
						}
						// Taken after truncation. It is zero only when the licence limit removed
						// every name, because an empty list already returned above.
						int num3 = array.Length;
						List<IQueue> list = new List<IQueue>();
						foreach (string text2 in array)
						{
							IQueue nqueue = DataBase.QueueFactory.Create(monitor, text2, queue_type);
							list.Add(nqueue);
							if (queue_type == QueueType.Direct || queue_type == QueueType.IppDirect)
							{
								string @string = args.GetString("ippUrl");
								if (!string.IsNullOrEmpty(@string))
								{
									nqueue.DirectOrNull.IppPrinterUrl = @string;
								}
								// Every direct or mobile queue gets a zero-priced NONE entry. The
								// price handler only edits formats that already exist and uses
								// NONE as its fallback format.
								if (!nqueue.DirectOrNull.Prices.ContainsKey(PaperFormat.Unknown))
								{
									Logger.Management().Info($"[{execUser}] queue '{nqueue.Name}': create default prices", Array.Empty<object>());
									nqueue.DirectOrNull.AddFormat(PaperFormat.Unknown, 0, 0, 0, 0);
								}
								if (quaravan.Core.App.Config.ReportUseNameForReportQueue)
								{
									nqueue.DirectOrNull.NameForReport = text2;
								}
							}
						}

						// A failure to change monitoring is only logged. The queues are already
						// created, and the response still reports success.
						if (num3 > 0 && list.Count > 0)
						{
							try
							{
								new PrinterManagerConnector(monitor.IpAddress, monitor.Port).ChangeMonitoring(list);
							}
							catch (Exception ex)
							{
								Logger.General().Error(null, ex);
							}
							Logger.Management().Info($"[{execUser}] monitor '{monitor.HostName}': add queues > '{string.Join(", ", array)}'", Array.Empty<object>());
							// Only the first created queue's oid is returned.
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
				// Reached when the monitor argument is empty or no monitor has that oid.
				Logger.Management().Error($"[{execUser}] unknown monitor BsonId '{stringValue}'", Array.Empty<object>());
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
			string text = string.Empty;;
			// Any failure yields an empty helperUrl rather than an error response.
			try
			{
				string stringValue = args.GetStringValue("monitor");
				if (!string.IsNullOrEmpty(stringValue))
				{
					IMonitor monitor;
					if ((monitor = DataBase.MonitorFactory.FindByOID(DataBase.Oid.Parse(stringValue))) != null)
					{
						string hostName = monitor.IpAddress;
						
						if (IsLocalIpAddress(monitor.IpAddress))
							try
							{
								// If the host name has no IPv4 address, FirstOrDefault gives null
								// and ToString throws. The exception is swallowed, so the stored
								// address is kept.
								hostName = Dns.GetHostEntry(monitor.HostName).AddressList.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork).ToString();
							}
							catch (Exception)
							{
							}
						string ippsPort = new PrinterManagerConnector(monitor.IpAddress, monitor.Port).GetParameter("IppHttpsPort").ToString();
						text = quaravan.Core.Misc.Text.GetText("printers.box.add.helper_url") + hostName + ":" + ippsPort + "/";
					}
				}
			} 
			catch (Exception)
			{
				
			}
			return new JObject{{"helperUrl", new JValue(text)}};
		}
		
		public JObject QueueDoAddIppQueue(WebRequestArguments args)
		{
			// Requires the pro version unless the product name is "MOPS".
			if (!quaravan.Core.App.Installation.ProVersion && ApplicationInfo.Product.Name != "MOPS")
			{
				return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("index.error.only.pro.version"));
			}
			string stringValue = args.GetStringValue("monitor");
			if (!string.IsNullOrEmpty(stringValue))
			{
				IMonitor monitor;
				if ((monitor = DataBase.MonitorFactory.FindByOID(DataBase.Oid.Parse(stringValue))) != null)
				{
					if (!IsAlive(monitor))
					{
						return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("queue.error.no.ipp.server.connection"));
					}
					QueueType queueType = EnumUtil.Parse<QueueType>(args.GetStringValue("type"));
					string stringValue2 = args.GetStringValue("name");
					string stringValue3 = args.GetStringValue("nameForReport");
					// The name becomes the last path segment of the IPP URL, so only these
					// characters are allowed. An empty name passes this test vacuously and is
					// rejected by the whitespace check below.
					bool flag3 = stringValue2.All((char c) => "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-._#[]@!$'()*+,;=".Contains(c));
					if (string.IsNullOrWhiteSpace(stringValue2) || !flag3)
					{
						return WebTools.CreateErrorJson(string.Format(quaravan.Core.Misc.Text.GetText("queue.box.add.name_forbidden"), new object[0]));
					}
					// Inserter and follow queues skip the report-name rules.
					if (queueType != QueueType.IppVirtual && queueType != QueueType.Virtual && quaravan.Core.App.Config.ReportUseNameForReportQueue)
					{
						if (string.IsNullOrWhiteSpace(stringValue3))
						{
							return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("ebx.panel.name_for_report_not_empty"));
						}
						IDevice deviceForReport = DataBase.DeviceFactory.FindByNameForReport(stringValue3, true);
						if (deviceForReport != null)
						{
							return WebTools.CreateErrorJson(string.Format(quaravan.Core.Misc.Text.GetText("ebx.panel.name_for_report_already_in_use.change"), deviceForReport.UniqueIdentifier + " (" + deviceForReport.Type.ToString() + ")"));
						}
						IQueue queueForReport = DataBase.QueueFactory.FindByNameForReport(stringValue3);
						if (queueForReport != null)
						{
							return WebTools.CreateErrorJson(string.Format(quaravan.Core.Misc.Text.GetText("ebx.panel.name_for_report_already_in_use.change"), queueForReport.Name + " (" + quaravan.Core.Misc.Text.GetText("queue.direct.printer") + ")"));
						}
					}
					// A queue with the same name on this monitor blocks creation.
					IQueue queue = DataBase.QueueFactory.FindByName(monitor.Oid, stringValue2, true);
					if (queue != null)
					{
						return WebTools.CreateErrorJson(string.Format(quaravan.Core.Misc.Text.GetText("queue.box.add.already_exists"), stringValue2, queue.Name + " - " + queue.Type.ToString()));
					}
					string IPAddress = monitor.IpAddress;
					IQueue queue2 = null;
					if (IsLocalIpAddress(monitor.IpAddress))
					{
						try
						{
							// Unlike the helper URL, a failed resolution here aborts the request
							// with an error.
							IPAddress = Dns.GetHostEntry(monitor.HostName).AddressList.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork).ToString();
						}
						catch (Exception ex)
						{
							return WebTools.CreateErrorJson("Can not resolve IP-Address from monitor's hostname" + ((ex != null) ? ex.ToString() : null));
						}
					}
					if (queueType == QueueType.IppDirect || queueType == QueueType.EbxDirect)
					{
						if (quaravan.Core.App.Installation.LicenseMode == quaravan.Core.App.Installation.Mode.Demo)
						{
							Logger.Management().Error($"[{execUser}] tried to add queues in DEMO mode", Array.Empty<object>());
							return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("queue.box.add.type.no.more.license") + " (DEMO)");
						}
						DataBase.QueueFactory.UpdateLicenses();
						
						int num = DataBase.QueueFactory.GetAllForTypes(QueueType.Direct, QueueType.IppDirect).Count<IQueue>();
						
						// Only Direct and IppDirect queues are counted, yet a free slot is also
						// required for EbxDirect queues.
						if (((quaravan.Core.App.Installation.LicenseMode == quaravan.Core.App.Installation.Mode.Licensed) ? quaravan.Core.App.Installation.Queues : quaravan.Core.App.Installation.MaxQueuesInTrial) - num <= 0)
						{
							return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("queue.box.add.type.no.more.license"));
						}
						IDevice device;
						queue2 = DataBase.QueueFactory.Create(monitor, stringValue2, queueType);
						if (queueType == QueueType.IppDirect)
						{
							string string2 = args.GetStringValue("ip");
							string string3 = args.GetStringValue("desc");
							string string4 = args.GetStringValue("printerIpp");
							queue2.DirectOrNull.Description = string3;
							queue2.DirectOrNull.NameForReport = stringValue3;
							queue2.DirectOrNull.IpAddress = string2;
							// With a target IPP URL the job is forwarded over IPP. Otherwise the
							// queue prints raw with IP auto-detection off.
							if (!string.IsNullOrEmpty(string4))
							{
								queue2.DirectOrNull.RawPrint = false;
								queue2.DirectOrNull.IppPrint = true;
								queue2.DirectOrNull.IppPrinterUrl = string4;
							}
							else
							{
								queue2.DirectOrNull.RawPrint = true;
								queue2.DirectOrNull.AutoDetectIp = false;
							}
							// The ports are refreshed first because the URL below is built from
							// monitor.IppsPort.
							UpdateMonitorIppAndIppsPort(monitor);
							queue2.IppQueue = "https://" + IPAddress + ":" + monitor.IppsPort + "/" + stringValue2;
							new PrinterManagerConnector(monitor.IpAddress, monitor.Port).UpdateIppQueues();
						}
						else
						{
							string stringValue4 = args.GetStringValue("oid");
							if (!string.IsNullOrEmpty(stringValue4) && (device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(stringValue4))) != null)
							{
								UpdateMonitorIppAndIppsPort(monitor);
								queue2.IppQueue = "https://" + IPAddress + ":" + monitor.IppsPort + "/" + stringValue2;
								queue2.TargetDeviceID = device.Oid;
								queue2.DirectOrNull.FallbackQueueID = device.FallbackQueueID;
								queue2.DirectOrNull.NotifyUserAboutFailedJobs = device.NotifyUserAboutFailedJobs;
								new PrinterManagerConnector(monitor.IpAddress, monitor.Port).UpdateIppQueues();
								// Network card queues answer with the incoming IPP URL instead of
								// the queue oid.
								return new JObject{{"income_ipp_queue", new JValue(queue2.IppQueue)}};
							}
							DataBase.QueueFactory.Delete(new List<OID> { queue2.Oid });
							return WebTools.CreateErrorJson("unknown device");
						}
					}
					else if (queueType == QueueType.IppVirtual)
					{
						queue2 = DataBase.QueueFactory.Create(monitor, stringValue2, queueType);
						UpdateMonitorIppAndIppsPort(monitor);
						queue2.IppQueue = "https://" + IPAddress + ":" + monitor.IppsPort + "/" + stringValue2;
						new PrinterManagerConnector(monitor.IpAddress, monitor.Port).UpdateIppQueues();
					}
					return new JObject { { "queue", new JValue(queue2.Oid.ToString()) } };
				}
			}
			Logger.Management().Error($"[{execUser}] unknown monitor BsonId '{stringValue}'", Array.Empty<object>());
			return WebTools.CreateErrorJson("unknown monitor");
		}

		public JObject QueueDoRemoveQueue(WebRequestArguments args)
		{
			ToolBox.Misc.Lang language = quaravan.Core.App.Config.Language;
			try
			{
				var oid_list = DataBase.QueueFactory.GetOidsForBatchQuery(new PaginatedListParameters(args));

				IQueue queueFactory = null;
				IMonitor monitor = null;
				List<OID> oid_array = new List<OID>();

				foreach (var oid in oid_list) {
					if (!DataBase.Oid.IsNull(oid))
					{
						if ((queueFactory = DataBase.QueueFactory.FindByOID(oid)) != null)
						{
							bool flag = false;
							bool flag2 = false;
							bool flag3 = false;
							INetcard netcard = null;
							IMobileRelease mobileRelease = null;
							IDalvoVia dalvoVia = null;
							// Only these types are checked for use by a mobile release, a network
							// card or a terminal.
							if (queueFactory.Type == QueueType.Direct || queueFactory.Type == QueueType.IppDirect || queueFactory.Type == QueueType.EbxDirect)
							{
								mobileRelease = DataBase.MobileReleaseFactory.FindOneByTargetqueue(queueFactory.Oid);
								flag2 = (mobileRelease != null);
								netcard = DataBase.NetcardFactory.FindOneByTargetqueue(queueFactory.Oid);
								flag = (netcard != null);
								dalvoVia = DataBase.DalvoViaFactory.FindOneByTargetqueue(queueFactory.Oid);
								flag3 = (dalvoVia != null);
							}
							// The loop returns at the first queue that is in use or whose monitor
							// is unknown. Mobile and inserter queues handled before that point are
							// already deleted. Other earlier queues have had monitoring stopped
							// but stay in the database, because the batch delete after the loop is
							// not reached.
							if (!flag && !flag2 && !flag3)
							{
								if ((monitor = DataBase.MonitorFactory.FindByOID(queueFactory.MonitorID)) != null)
								{
									Logger.Management().Info($"[{execUser}] remove queue '{queueFactory.Name}'", Array.Empty<object>());
									List<IJob> allForQueue = DataBase.JobFactory.GetAllForQueue(queueFactory);
									if (allForQueue.Count > 0)
									{
										Logger.Management().Info($"[{execUser}] delete {allForQueue.Count} jobs", Array.Empty<object>());
										// Jobs of the queue are deleted before the queue itself.
										new JobRemover().DeleteJobsNoSourceLog(allForQueue, EcoReason.DeletedByPolicy);
									}
									// Mobile and inserter queues are deleted at once and the
									// monitor's IPP queue list is refreshed. All other types have
									// monitoring stopped and are collected for a single delete
									// after the loop.
									if (queueFactory.Type == QueueType.IppDirect || queueFactory.Type == QueueType.IppVirtual)
									{
										DataBase.QueueFactory.Delete(new List<OID> { queueFactory.Oid });
										new PrinterManagerConnector(monitor.IpAddress, monitor.Port).UpdateIppQueues();
										continue;
									}
									new PrinterManagerConnector(monitor.IpAddress, monitor.Port).StopMonitoring(queueFactory);
									oid_array.Add(oid);
									continue;
								}
								else
								{
									Logger.Management().Error($"[{execUser}] unknown monitor BsonId '{queueFactory.MonitorID}'", Array.Empty<object>());
									return WebTools.CreateErrorJson("unknown monitor");
								}
							}
							Logger.Management().Error($"[{execUser}] queue '{queueFactory.Name}' is in use", Array.Empty<object>());
							// When a queue is in use by several things, the message names the
							// mobile release first, then the network card, then the terminal.
							if (flag2)
							{
								return WebTools.CreateErrorJson(string.Format(quaravan.Core.Misc.Text.GetText("queue.box.queue.remove.in.use.mobile", language), queueFactory.Name, mobileRelease.Name));
							}
							if (flag)
							{
								return WebTools.CreateErrorJson(string.Format(quaravan.Core.Misc.Text.GetText("queue.box.queue.remove.in.use.netcard", language), queueFactory.Name, netcard.IpAddress));
							}
							return WebTools.CreateErrorJson(string.Format(quaravan.Core.Misc.Text.GetText("queue.box.queue.remove.in.use.terminal", language), dalvoVia.TerminalIp));
						}
					}
					Logger.Management().Error($"[{execUser}] unknown queue BsonId '{oid}'", Array.Empty<object>());
					return WebTools.CreateErrorJson("unknown queue");
				}

				DataBase.QueueFactory.Delete(oid_array);
				// Returns the monitor of the last processed queue. With an empty selection the
				// monitor stays null, and the exception handler answers with an error.
				return new JObject { { "monitor", new JValue(monitor.Oid.ToString()) } };
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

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
				string stringValue = args.GetStringValue("oid");
				// A missing or unknown format falls back to NONE.
				PaperFormat paperFormat = EnumUtil.Parse(args.GetStringValue("format"), PaperFormat.Unknown);
				string text = args.GetStringValue("type");
				string stringValue2 = args.GetStringValue("value");
				IQueue queue = null;
				if (!string.IsNullOrEmpty(stringValue))
				{
					if ((queue = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(stringValue))) != null)
					{
						if (queue.Type == QueueType.Direct || queue.Type == QueueType.IppDirect)
						{
							// Only formats that already have a price entry can be changed.
							// Otherwise an empty object is returned without an error.
							if (queue.DirectOrNull.Prices.ContainsKey(paperFormat))
							{
								IDirectQueuePrice directQueuePrice = queue.DirectOrNull.Prices[paperFormat];
								// Parsed before the type is checked, so an unparsable value
								// reaches the exception handler even when the type is unknown.
								int num = CurrencyParser.ParseFromRequest(stringValue2, currencyFormatUsage);
								switch (text)
								{
									case "black_simplex":
										directQueuePrice.BlackSimplex = num;
										break;
									case "black_duplex":
										directQueuePrice.BlackDuplex = num;
										break;
									case "color_simplex":
										directQueuePrice.ColorSimplex = num;
										break;
									case "color_duplex":
										directQueuePrice.ColorDuplex = num;
										break;
									default:
										// An unknown price type changes nothing and returns an
										// empty object.
										return new JObject();
								}
								Logger.Management().Info($"[{execUser}] queue '{queue.Name}': {paperFormat}.{text} > '{num}'", Array.Empty<object>());
								// The stored integer is formatted back through CurrencyBuilder, so
								// the client shows the value as the server holds it.
								return new JObject{{"value", new JValue(new CurrencyBuilder().Create(num, currencyFormatUsage, false))}};
							}
							return new JObject();
						}
						Logger.Management().Error($"[{execUser}] queue '{queue.Name}' is not Direct ({queue.Oid})", Array.Empty<object>());
						return WebTools.CreateErrorJson(quaravan.Core.Misc.Text.GetText("queue.error.not.direct", language));
					}
				}
				Logger.Management().Error($"[{execUser}] unknown queue BsonId '{stringValue}'", Array.Empty<object>());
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
