/*
 * Builds the JSON that a management page uses to edit one print queue, looked up together with its
 * monitor from the request arguments. The method first writes the queue's identity, then its
 * incoming IPP/IPPS URLs and a paper and drawer options block, whose content depends on cloud and
 * non-cloud mode. It then adds type-specific settings: printer, price and SNMP data for direct
 * queues, or selectable users and devices for virtual queues. Last comes the list of fallback
 * queues. Any exception escaping the body is logged and returned as error JSON, and a background
 * thread refreshes the monitor's IPP ports without delaying the reply.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.DB.PriceTable;
using quaravan.Core.DB.SnmpTable;
using quaravan.Core.Misc.Currency;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using App = quaravan.Core.App;

namespace quaravan.WebServer.Management.Ajax
{
	sealed partial class AjaxQueuePage
	{
		public JObject QueueGetQueue(WebRequestArguments args)
		{
			// Read once up front so the price formatting further down uses one consistent language
			// and currency style for the whole response.
			var language = App.Config.Language;
			var currencyFormatUsage = App.Config.CurrencyFormatUsage;

			try
			{
				// The monitor is not null-checked; if it is missing, the dereferences below throw
				// and the outer catch turns that into error JSON.
				var oidMonitor = args.GetOID("monitor");
				var monitor = DataBase.MonitorFactory.FindByOID(oidMonitor);

				var oidQueue = args.GetOID("queueOid");
				var queueForEdit = DataBase.QueueFactory.FindByOID(oidQueue);
				// An unknown queue OID skips everything and falls through to the else branch,
				// which returns an empty object rather than error JSON.
				if (queueForEdit != null)
				{
					var result = new JObject();
					result.Add("oid", queueForEdit.Oid.ToString());
					result.Add("type", queueForEdit.Type.ToString());

					var ip = monitor.IpAddress;

					// When the monitor's stored address counts as local, URLs built from it would
					// not work for clients, so the monitor's hostname is resolved through DNS and
					// its first IPv4 address is used instead.
					if (IsLocalIpAddress(monitor.IpAddress))
					{
						try
						{
							ip = System.Net.Dns.GetHostEntry(monitor.HostName).AddressList.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork).ToString();
						}
						catch (Exception e)
						{
							// Either a DNS failure or a lookup with no IPv4 entry ends the request
							// here. In the second case FirstOrDefault yields null and ToString
							// throws inside this try.
							return WebTools.CreateErrorJson("Can not resolve IP-Address from monitor's hostname" + e);
						}
					}

					if (App.Config.CloudMode)
					{
						// In this mode both the IPP and the IPPS entry use the same configured
						// base URL plus the queue name, so the two values are identical.
						if (App.Config.AzureMode)
						{
							result.Add("income_ipp_queue_external", ApplicationInfo.Azure.IppUrl + "/" + queueForEdit.Name);
							result.Add("income_ipps_queue_external", ApplicationInfo.Azure.IppUrl + "/" + queueForEdit.Name);
						}
						else
						{
							result.Add("income_ipp_queue_external", "http://" + (string.IsNullOrEmpty(monitor.ExternalHostName) ? ip : monitor.ExternalHostName) + ":" + monitor.IppPort + "/" + queueForEdit.Name);
							result.Add("income_ipps_queue_external", "https://" + (string.IsNullOrEmpty(monitor.ExternalHostName) ? ip : monitor.ExternalHostName) + ":" + monitor.IppsPort + "/" + queueForEdit.Name);
						}

						// Each "all_*" list is parsed from a comma-separated config string. A
						// failed parse is logged and replaced by a one-entry list holding the
						// error text, so one bad setting never aborts the rest of the response.
						var drawer_paper_config = new JObject();
						drawer_paper_config.Add("drawer", queueForEdit.SetDrawer);
						try
						{
							// Spaces are stripped before splitting, and empty entries are dropped.
							// For example, " A4, A3 ,,Letter" becomes "A4,A3,,Letter" and then
							// ["A4","A3","Letter"]. A null config value throws on Replace and
							// lands in the catch.
							drawer_paper_config.Add("all_drawers", new JArray(new object[] { App.Config.DrawerPaperConfigAllDrawers.Replace(" ", string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries) }));
						}
						catch (Exception e)
						{
							Logger.System(nameof(QueueGetQueue)).Error(e);
							drawer_paper_config.Add("all_drawers", new JArray(new object[] { $"Error: Can't parse Config.{nameof(App.Config.DrawerPaperConfigAllDrawers)}. Exception={e.Message}" }));
						}
						drawer_paper_config.Add("paper_size", queueForEdit.SetPaperSize);
						try
						{
							drawer_paper_config.Add("all_paper_sizes", new JArray(new object[] { App.Config.DrawerPaperConfigAllPaperSizes.Replace(" ", string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries) }));
						}
						catch (Exception e)
						{
							Logger.System(nameof(QueueGetQueue)).Error(e);
							drawer_paper_config.Add("all_paper_sizes", new JArray(new object[] { $"Error: Can't parse Config.{nameof(App.Config.DrawerPaperConfigAllPaperSizes)}. Exception={e.Message}" }));
						}
						drawer_paper_config.Add("paper_type", queueForEdit.SetPaperType);
						try
						{
							drawer_paper_config.Add("all_paper_types", new JArray(new object[] { App.Config.DrawerPaperConfigAllPaperTypes.Replace(" ", string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries) }));
						}
						catch (Exception e)
						{
							Logger.System(nameof(QueueGetQueue)).Error(e);
							drawer_paper_config.Add("all_paper_types", new JArray(new object[] { $"Error: Can't parse Config.{nameof(App.Config.DrawerPaperConfigAllPaperTypes)}. Exception={e.Message}" }));
						}
						drawer_paper_config.Add("scaling_type", queueForEdit.SetScalingType);
						try
						{
							drawer_paper_config.Add("all_scaling_types", new JArray(new object[] { App.Config.DrawerPaperConfigAllScalingTypes.Replace(" ", string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries) }));
						}
						catch (Exception e)
						{
							Logger.System(nameof(QueueGetQueue)).Error(e);
							drawer_paper_config.Add("all_scaling_types", new JArray(new object[] { $"Error: Can't parse Config.{nameof(App.Config.DrawerPaperConfigAllScalingTypes)}. Exception={e.Message}" }));
						}
						drawer_paper_config.Add("convert_image_size", queueForEdit.ConvertImageSize.ToString());
						try
						{
							// The choices for image conversion size are the enum's member names,
							// in enum order, so the client can match them against the queue's
							// current value written as a string just above.
							drawer_paper_config.Add("all_convert_image_sizes", new JArray(new object[] { Enum.GetValues(typeof(AsposePaperFormat)).Cast<AsposePaperFormat>().Select(v => v.ToString()).ToArray() }));
						}
						catch (Exception e)
						{
							Logger.System(nameof(QueueGetQueue)).Error(e);
							drawer_paper_config.Add("all_convert_image_sizes", new JArray(new object[] { $"Error: Can't parse {nameof(AsposePaperFormat)}. Exception={e.Message}" }));
						}

						result.Add("drawer_paper_config", drawer_paper_config);
					}
					else
					{
						// Outside cloud mode only the image-size options are sent; drawer, paper
						// type and scaling lists are omitted.
						var drawer_paper_config = new JObject();

						drawer_paper_config.Add("convert_image_size", queueForEdit.ConvertImageSize.ToString());
						try
						{
							drawer_paper_config.Add("all_convert_image_sizes", new JArray(new object[] { Enum.GetValues(typeof(AsposePaperFormat)).Cast<AsposePaperFormat>().Select(v => v.ToString()).ToArray() }));
						}
						catch (Exception e)
						{
							Logger.System(nameof(QueueGetQueue)).Error(e);
							drawer_paper_config.Add("all_convert_image_sizes", new JArray(new object[] { $"Error: Can't parse {nameof(AsposePaperFormat)}. Exception={e.Message}" }));
						}

						result.Add("drawer_paper_config", drawer_paper_config);


						// Internal URLs are published only when the queue has an IPP queue name.
						// External ones are added as well only when the monitor has an external
						// hostname. Otherwise the client receives no URL keys at all.
						if (!string.IsNullOrEmpty(queueForEdit.IppQueue))
						{
							result.Add("income_ipp_queue_internal", "http://" + ip + ":" + monitor.IppPort + "/" + queueForEdit.Name);
							result.Add("income_ipps_queue_internal", "https://" + ip + ":" + monitor.IppsPort + "/" + queueForEdit.Name);

							if (!string.IsNullOrEmpty(monitor.ExternalHostName))
							{
								result.Add("income_ipp_queue_external", "http://" + monitor.ExternalHostName + ":" + monitor.IppPort + "/" + queueForEdit.Name);
								result.Add("income_ipps_queue_external", "https://" + monitor.ExternalHostName + ":" + monitor.IppsPort + "/" + queueForEdit.Name);
							}
						}
					}

					// Fire-and-forget: the response does not wait for this update, and any
					// exception from it is swallowed so it cannot reach the request thread.
					new Thread(() => { try { UpdateMonitorIppAndIppsPort(monitor); } catch (Exception) { } }) { Name = SmallBusiness.GetNameForThread(nameof(QueueGetQueue)) }.Start();

					if (queueForEdit.Type == QueueType.Direct || queueForEdit.Type == QueueType.IppDirect)
					{
						if (queueForEdit.DirectOrNull != null)
						{
							var direct = new JObject();
							direct.Add("notify", queueForEdit.DirectOrNull.NotifyUserAboutFailedJobs);

							// The fallback queue key is written only when an ID is set, so clients
							// must treat a missing "vqueue" as "none".
							if (!queueForEdit.DirectOrNull.FallbackQueueID.IsNull)
							{
								direct.Add("vqueue", queueForEdit.DirectOrNull.FallbackQueueID.ToString());
							}

							// Price tables, and within them the SNMP table and device mode flags,
							// are sent only for this product. The SNMP part further depends on the
							// communication-protocol setting.
							if (App.Application.CSProduct == CSProduct.TALLEZO)
							{
								var price_tables = new JArray(DataBase.PriceTableFactory.GetAllPriceTables()
									.Select(price_table => new JObject
									{
										{ "oid", price_table.Oid.ToString() },
										{ "name", price_table.Name }
									}));
								direct.Add("price_tables", price_tables);
								direct.Add("price_table_id", queueForEdit.DirectOrNull.PriceTableID.ToString());

								if (App.Config.UseDalvoViaCommunicationProtocol)
								{
									var snmp_tables = new JArray(DataBase.SnmpTableFactory.GetAllSnmpTables()
										.Select(snmp_table => new JObject
										{
											{ "oid", snmp_table.Oid.ToString() },
											{ "name", snmp_table.Name }
										}));
									direct.Add("snmp_tables", snmp_tables);
									direct.Add("snmp_table_id", queueForEdit.DirectOrNull.SnmpTableID.ToString());
									direct.Add("deleteCommand", queueForEdit.DirectOrNull.DeleteCommand.ToString());
									direct.Add("write_community", queueForEdit.DirectOrNull.WriteCommunity.ToString());
									direct.Add("duplex", queueForEdit.DirectOrNull.DuplexEnabled);
									direct.Add("copy", queueForEdit.DirectOrNull.CopyModeEnabled);
									direct.Add("print", queueForEdit.DirectOrNull.PrintModeEnabled);
									direct.Add("scan", queueForEdit.DirectOrNull.ScanModeEnabled);
									direct.Add("usb2print", queueForEdit.DirectOrNull.Usb2PrintEnabled);
								}
							}

							direct.Add("ippPrint", queueForEdit.DirectOrNull.IppPrint);
							direct.Add("ippPrinterUrl", queueForEdit.DirectOrNull.IppPrinterUrl);
							direct.Add("ipAutodetect", queueForEdit.DirectOrNull.AutoDetectIp);

							// With auto-detection on and no stored address, the IP is looked up
							// now and written into the queue's direct settings before being
							// reported, so later reads of this object see the detected value.
							if (queueForEdit.DirectOrNull.AutoDetectIp && string.IsNullOrEmpty(queueForEdit.DirectOrNull.IpAddress))
							{
								queueForEdit.DirectOrNull.IpAddress = GetIpFor(queueForEdit, true);
							}

							direct.Add("ipAddress", queueForEdit.DirectOrNull.IpAddress);
							direct.Add("snmpAccounted", queueForEdit.DirectOrNull.IsSnmpAccounted);
							direct.Add("snmpEnabled", queueForEdit.DirectOrNull.IsSnmpEnabled);
							direct.Add("rawPrint", queueForEdit.DirectOrNull.RawPrint);
							direct.Add("bwPrinter", queueForEdit.DirectOrNull.BwPrinter);
							direct.Add("direct_model", queueForEdit.DirectOrNull.Model);
							direct.Add("direct_serial", queueForEdit.DirectOrNull.Serial);
							direct.Add("direct_description", queueForEdit.DirectOrNull.Description);
							direct.Add("direct_name_for_report", queueForEdit.DirectOrNull.NameForReport);
							direct.Add("direct_location", queueForEdit.DirectOrNull.Location);
							result.Add("direct", direct);

							// Guarantees an A4 entry exists, seeded with four zero prices, before
							// the price list is built. This entry is the one shown as
							// non-deletable below.
							if (!queueForEdit.DirectOrNull.Prices.ContainsKey(PaperFormat.A4))
							{
								Logger.Management(nameof(QueueGetQueue)).Info($"[{execUser}] queue '{queueForEdit.Name}': create default prices");
								queueForEdit.DirectOrNull.AddFormat(PaperFormat.A4, 0, 0, 0, 0);
							}

							var prices = new JArray();
							// The prices array is filled only for a pro installation or the named
							// product. Otherwise an empty array is still added, so "prices" is
							// always present for direct queues.
							if (App.Installation.ProVersion || ApplicationInfo.Product.Name == "MOPS")
							{
								var unknown = Core.Misc.Text.GetText(TextID.Unknown, language);

								foreach (var p in queueForEdit.DirectOrNull.Prices)
								{
									var pv = p.Value;

									var price = new JObject();
									// Each price is run through the currency builder with the
									// configured usage, so the client receives formatted values
									// rather than raw numbers.
									var currencyBuilder = new CurrencyBuilder();
									price.Add("black_simplex", currencyBuilder.Create(pv.BlackSimplex, currencyFormatUsage));
									price.Add("black_duplex", currencyBuilder.Create(pv.BlackDuplex, currencyFormatUsage));
									price.Add("color_simplex", currencyBuilder.Create(pv.ColorSimplex, currencyFormatUsage));
									price.Add("color_duplex", currencyBuilder.Create(pv.ColorDuplex, currencyFormatUsage));

									// The A4 entry is labelled with the localized "unknown" text
									// and marked non-deletable, while every other format shows its
									// enum name and can be removed.
									if (p.Key == PaperFormat.A4)
									{
										price.Add("deleteable", false);
										price.Add("format", unknown);
									}
									else
									{
										price.Add("deleteable", true);
										price.Add("format", p.Key.ToString());
									}
									prices.Add(price);
								}
							}
							result.Add("prices", prices);
						}
					}
					else if (queueForEdit.Type == QueueType.Virtual || queueForEdit.Type == QueueType.IppVirtual)
					{
						var all_users = new List<JObject>();
						IUser user = null;
						// Only activated users are offered; OIDs whose lookup returns null are
						// skipped.
						foreach (var oid in DataBase.UserFactory.GetAllActivatedOids())
						{
							user = DataBase.UserFactory.FindByOID(oid);
							if (user != null)
							{
								all_users.Add(new JObject
								{
									{ "oid", user.Oid.ToString() },
									{ "name", user.Name },
									{ "fullname", user.Fullname }
								});
							}
						}
						result.Add("users", new JArray(all_users));
						result.Add("jobs_delete_time", queueForEdit.DeleteJobsAfterHours);

						// Devices are sorted by identifier and kept only if they have a serial
						// number and are licensed or in trial. The display name appends the
						// description in parentheses when present, e.g. "DEV01 (Front desk)".
						var all_devices = DataBase.DeviceFactory.GetAll().OrderBy(d => d.UniqueIdentifier).ToList();
						var devices = new List<JObject>();
						foreach (var device in all_devices)
						{
							if (!string.IsNullOrEmpty(device.SerialNumber) && device.IsLicensedOrTrial())
							{
								devices.Add(new JObject
								{
									{ "oid", device.Oid.ToString() },
									{ "name", device.UniqueIdentifier + (string.IsNullOrEmpty(device.Description) ? "" : " (" + device.Description + ")") }
								});
							}
						}
						result.Add("devices", new JArray(devices));

						result.Add("allow_move_to_direct", App.Config.AllowRedirectToDirectOrEbx);
						result.Add("direct_print_on_device", App.Config.DirectPrintOnDevice);
					}

					// Fallback queues are added for every queue type, scoped to the requested
					// monitor and given the queue being edited.
					var vqueues = DataBase.QueueFactory.GetAllFallbackQueues(oidMonitor, queueForEdit);
					result.Add("vqueues", vqueues);

					return result;
				}
				else
				{
					Logger.Management(nameof(QueueGetQueue)).Error($"[{execUser}] unknown queue BsonId '{oidQueue}'");
					return new JObject();
				}
			}
			catch (Exception e)
			{
				Logger.Management(nameof(QueueGetQueue)).Error(e);
				return WebTools.CreateErrorJson(e.Message);
			}
		}
	}
}
