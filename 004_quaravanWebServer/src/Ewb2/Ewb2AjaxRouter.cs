/*
 * Routes EWB2 device AJAX queries to their handlers and then attaches any queued setting and
 * action commands for that device to the reply. GetResponseForQuery resolves the device from the
 * request, dispatches on the query name inside one try block, and turns unknown names or thrown
 * exceptions into error JSON. AddSpecialResponse then reads the shared Config queues
 * (get-settings, set-settings and actions), keyed by device serial number. It appends matching
 * entries as commands under a "specialResponse" array and removes the ones it sent. Each queue is
 * guarded by an interned-string lock per tenant uid, and each device can run only one drain of a
 * given kind at a time.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.WebServer.Log;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Ewb;
using quaravan.WebServer.Html;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Session;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;
using Config = quaravan.Core.App.Config;


namespace quaravan.WebServer.Ewb2
{
    /// <summary>
    /// Only the two-argument GetResponseForQuery does work; the session overload is a stub.
    /// </summary>
    internal sealed class Ewb2AjaxRouter : AjaxRouterBase
	{
		/// <summary>
		/// These request parameter names opt a device in. The foreground one drains queued get and
		/// set settings, and the background one drains queued actions. Any non-empty value counts
		/// as opted in.
		/// </summary>
		private const string SPECIAL_RESPONSE_SUPPORT = "supportSpecialResponse";
		private const string BG_SPECIAL_RESPONSE_SUPPORT = "supportBgSpecialResponse";

		private const string SPECIAL_RESPONSE_SET_SETTING = "changeSetting";
		private const string SPECIAL_RESPONSE_GET_SETTING = "getSetting";
		private const string SPECIAL_RESPONSE_NAME = "name";
		private const string SPECIAL_RESPONSE_SETTING_NAME = "settingName";
		private const string SPECIAL_RESPONSE_SETTING_VALUE = "settingValue";

		/// <summary>
		/// This is a placeholder that holds escaped commas while a List setting is split. It must
		/// not occur in real setting values, or those values would gain commas after the split.
		/// </summary>
		private const string COMMA_ESCAPING_TMP = "--4815162342--";

		/// <summary>
		/// Queries in this list skip the START log line, which keeps status polling out of the
		/// general log.
		/// </summary>
		private static readonly string[] nonLoggedQueries = { "EwbUpdateHeadAndStatus", "EwbGetBalance", "EwbRefreshEwbSinglePrintStatus", "EwbSaveDebugLogs" };

		/// <summary>
		/// EWB2 requests never carry a session; AjaxRouterBase sends them to the two-argument form.
		/// </summary>
		internal override JObject GetResponseForQuery(string query, WebSessionBase session, WebRequestArguments args, WebRequest request)
		{
			return null;
		}

		/// <summary>
		/// A null device stops the request before any dispatch, so it gets no special response. In
		/// every other case the reply, whether it succeeded or failed, goes through
		/// AddSpecialResponse before it is returned.
		/// </summary>
		internal override JObject GetResponseForQuery(string query, WebRequest request)
		{
			var device = Ewb2Tools.GetDevice(request);
	        if (device == null)
	        {
		        Logger.General().Error("EWB2", "Bad request - no ldap password was included, device was not created");
		        return WebTools.CreateErrorJson("Unknown device");
	        }
	        JObject resultJObject;
	        // Only the START log line depends on this flag. Errors from the catch block are logged
	        // for every query.
	        bool WriteIntoLogs = true;
	        if (nonLoggedQueries.Contains(query))
	        {
		        WriteIntoLogs = false;
	        }

	        var ticksStart = DateTime.Now.Ticks;

            // Names without the "Ewb" prefix skip the switch and the exception handler entirely,
            // but they still receive special-response commands.
            if (query.StartsWith("Ewb"))
			{
				try
				{
	                if (WriteIntoLogs)
	                {
		                Logger.General().Info(device.UniqueIdentifier, "query=" + query + " START @" + ticksStart);
	                }
                    switch (query)
                    {
                        case "EwbSavePrintLogs":
							// JObject.Parse throws on a missing or malformed "json" parameter, and
							// the catch block below turns that into an error reply. JObject.Add
							// also throws if the handler's result already contains "ok".
							resultJObject = Ewb2Account.Accounting(device, JObject.Parse(request.GetParam("json")));
							resultJObject.Add("ok", true);
							break;

						// Start transactions for OpenPlatform
						case "EwbSaveOpenPlatformLogs":
							resultJObject = Ewb2Account.AccountOpenPlatformLogs(device, request.GetParam("json"));
		                    // When extra workflow logging is enabled, the raw payload is copied to
		                    // the test log only if the handler reported ok=false. The cast needs
		                    // "ok" to be present in the result.
		                    if (Config.Ewb2WorkflowExtraLogging && !(bool)resultJObject["ok"])
		                    {
			                    Logger.Test().Info(request.GetParam("json"));
		                    }
		                    Logger.General().Info(device.UniqueIdentifier, "Device App version: {0} (isOutdated: {1})", device.AppVersion, !DeviceFactory.CheckEbCloudAppVersion(device));
		                    break;

	                    case "EwbSaveDebugLogs":
		                    resultJObject = Ewb2Tools.DebugLog(request, device);
		                    break;

						case "EwbEventLogin":
                            resultJObject = Ewb2EventHandling.Login(request.GetParam("json"), device);
							resultJObject.Add("ok", true);
                            Logger.General().Info(device.UniqueIdentifier, "Device App version: {0} (isOutdated: {1})", device.AppVersion, !DeviceFactory.CheckEbCloudAppVersion(device));
                            break;
						case "EwbGetCurrentProjectCodes":
							resultJObject = Ewb2Tools.GetProjectCodes(request.GetParam("json"), device);
							break;
						case "EwbEventLogout":
                            resultJObject = Ewb2EventHandling.Logout(request.GetParam("json"), device);
							resultJObject.Add("ok", true);
							break;

						case "EwbUpdateStatus":
							resultJObject = Ewb2Status.UpdateDeviceStatus(JObject.Parse(request.GetParam("json")), device);
							resultJObject.Add("ok", true);
							break;

						case "EwbChangeJobStatus":
							resultJObject = Ewb2Tools.ChangeJobStatus(request.GetParam("json"), device);
							break;

						case "EwbGetSettings":
							resultJObject = Ewb2Tools.GetSettings(device);
							break;

						case "EwbVerifyLdapPassword":
							if (Ewb2Tools.VerifyLdapPass(request.GetParam("json")))
							{
								resultJObject = new JObject { { "ok", true } };
							}
							else
							{
								resultJObject = WebTools.CreateErrorJson("Wrong Ldap Password");
							}
							break;
						// When the check fails, the reply also carries "actualVersion" with the
						// same version string that EwbGetActualAppUrl uses. The client can then
						// compare the two.
						case "EwbVerifyAppVersion":
							if (Ewb2Tools.VerifyAppVersion(request.GetParam("json"), device))
							{
								resultJObject = new JObject { { "ok", true } };
							}
							else
							{
								resultJObject = WebTools.CreateErrorJson("Outdated App Version");
								resultJObject["actualVersion"] = "2.5.0";
							}
							break;
	                    case "EwbGetActualAppUrl":
							resultJObject = new JObject
							{
								{
									"ok", true
								},
								{
									"url", (Config.AzureMode ? ApplicationInfo.Azure.ManagementUrl : $"http{(Config.UseSSL ? "s" : "")}://{(string.IsNullOrEmpty(Config.IpAddressExternal) ? Config.IpAddress : Config.IpAddressExternal)}:{Config.HttpPort}") + string.Format("/bririTo cloud {0}.zip", "2.5.0")
								}
							};
							break;
						case "EwbUpdateLogDataPrivacySetting":
							Ewb2Tools.UpdateLogDataPrivacySetting(request.GetParam("json"), device);
							resultJObject = new JObject { { "ok", true } };
							break;
						case "EwbUpdateStaple":
							// This only sets the flag on the device object; the request payload is
							// not read.
							device.SupportStaple = true;
							resultJObject = new JObject { { "ok", true } };
							break;
						case "EwbSendStaticInfo":
							Ewb2Tools.SaveStaticInfo(request.GetParam("json"), device);
							resultJObject = new JObject { { "ok", true } };
							break;
						case "EwbSendDebugLogFile":
							Ewb2Tools.SaveDebugLogFile(request, device);
							resultJObject = new JObject { { "ok", true } };
							break;

						// Start workflow select
						case "EwbGetJobList":
							// From here on, the handlers receive the whole request and read their
							// own parameters and device context.
							resultJObject = new EwbPrintSelect().FillJobTable(request);
							break;

						case "EwbGetAllJobsForSelect":
							resultJObject = new EwbPrintSelect().GetAllJobsForSelect(request);
							break;

						case "EwbGetBalance":
							resultJObject = new EwbHead().GetBalance(request);
							break;

						case "EwbPrintJobs":
							resultJObject = new EwbPrinting().PrintJobs(request);
							break;

						case "EwbDeleteJobs":
							resultJObject = new EwbPrinting().DeleteJobs(request);
							break;

						case "EwbPrintAllJobs":
							resultJObject = new EwbPrinting().PrintAllJobs(request);
							break;

						case "EwbJobDetails":
							resultJObject = new EwbPrintSelect().GetJobDetails(request);
							break;

						case "EwbJobDetailsMulti":
							resultJObject = new EwbPrintSelect().GetJobDetailsMulit(request);
							break;

						case "EwbPrintPreview":
							resultJObject = new EwbPrintSelect().PrintPreview(request);
							break;
						// End workflow select

						// Start workflow projects
						case "EwbGetProjectButtons":
							resultJObject = new EwbProjectSelect().FillProjectButtons(request);
							break;
						// End workflow projects

						// Start workflow select and projects
						case "EwbUpdateHeadAndStatus":
							resultJObject = new EwbTools().GetHeadAndStatus(request);
							break;
						// End workflow select and projects

						// Start workflow first login and head
						case "EwbInfo":
							resultJObject = new EwbHead().GetInfo(request);
							break;
						// End workflow first login and head

						// Start workflow login
						case "EwbProjectManual":
							resultJObject = new EwbProjectSelect().SubmitProjectManual(request);
							break;

						case "EwbAssignCard":
							resultJObject = new EwbCardAssign().AssignCard(request);
							break;

						case "EwbNoSelect":
							resultJObject = new EwbSelect().SetNoSelect(request);
							break;

						case "EwbQuickPrint":
							resultJObject = new EwbSelect().SetQuickPrint(request);
							break;

						case "EwbProjectNone":
							resultJObject = new EwbProjectSelect().ProjectNone(request);
							break;

						case "EwbAssignCardAfterLoginBack":
							resultJObject = new EwbCardAssign().AssignCardAfterLoginBack(request);
							break;

						case "EwbRefreshEwbSinglePrintStatus":
							resultJObject = new EwbPrintSelect().RefreshEwbSinglePrintStatus(request);
							break;
						// End workflow login

						// Start workflow update
						case "EwbInitCheck":
							resultJObject = new JObject { { "ok", true } };
							break;
						// End workflow update

						default:
                            resultJObject = WebTools.CreateErrorJson("Unknown request");
                            break;
                    }
                }
				catch (Exception ex)
				{
					// Both the query name and the exception message are HTML-encoded, because the
					// error text contains markup and is shown as HTML by the caller.
					Logger.General().Error(device.UniqueIdentifier, ex);
					resultJObject = WebTools.CreateErrorJson("Error at " + HttpUtility.HtmlEncode(query) + ".<br>Exception= " + HttpUtility.HtmlEncode(ex.Message));
				}
			}
			else
			{
				resultJObject = WebTools.CreateErrorJson("Unknown request");
			}

            AddSpecialResponse(request, resultJObject, device);

            return resultJObject;
		}

		/// <summary>
		/// Commands accumulate in jsonResponse["specialResponse"]. Each queue is filtered by
		/// device.SerialNumber under a lock named by the tenant uid plus the queue name. Different
		/// tenants therefore use separate locks, and the same tenant shares one lock across
		/// devices.
		/// </summary>
		private void AddSpecialResponse(WebRequest request, JObject jsonResponse, IDevice device)
		{
			// On a small-business host with a StaticUid other than the excluded literal, the lock
			// key uses the matching tenant's uid instead of the startup uid. If no tenant matches,
			// the method returns before either drain, so nothing is sent or removed.
			var uid = CloudManager.StartupInfo.Uid;
			if (CloudManager.StartupInfo.IsSmallBusinessHost && !string.IsNullOrEmpty(SmallBusiness.StaticUid) && SmallBusiness.StaticUid != "bririTo.system")
			{
				uid = CloudManager.StartupInfo.SmallBusinessDatas.FirstOrDefault(sb => sb.Uid == SmallBusiness.StaticUid)?.Uid;

				if (string.IsNullOrEmpty(uid))
				{
					Logger.System().Error($"uid is unknown: {SmallBusiness.StaticUid}");
					return;
				}
			}

			// TryEnter does not wait. If another request for the same serial is already draining
			// settings, this reply carries no setting commands, and the queued entries stay for a
			// later request.
			if (!string.IsNullOrEmpty(request.GetParam(SPECIAL_RESPONSE_SUPPORT))
				&& Monitor.TryEnter(string.Intern(device.SerialNumber + $"-{SPECIAL_RESPONSE_SUPPORT}")))
			{
				try
				{
					lock (string.Intern(uid + $"-{nameof(Config.Ewb2SpecialGetSettings)}"))
					{
						// Where is lazy, so the queue is read while the uid lock is held. Every
						// get-setting for this serial becomes its own command, and then all of
						// them are removed by replacing the list.
						var specialGetSettings = Config.Ewb2SpecialGetSettings.Where(s => s.SerialNumber == device.SerialNumber);
						if (specialGetSettings.Any())
						{
							foreach (var setting in specialGetSettings)
							{
								AddSpecialResponseCommand(jsonResponse, new JObject
								{
									{ SPECIAL_RESPONSE_NAME, SPECIAL_RESPONSE_GET_SETTING },
									{ SPECIAL_RESPONSE_SETTING_NAME, setting.SettingName }
								});
								Logger.General().Info(device.UniqueIdentifier, "Get '{0}' setting for EbCloud device", setting.SettingName);
							}
							Config.Ewb2SpecialGetSettings = Config.Ewb2SpecialGetSettings.Where(s => s.SerialNumber != device.SerialNumber).ToList();
						}
					}

					lock (string.Intern(uid + $"-{nameof(Config.Ewb2SpecialSetSettings)}"))
					{
						var specialSetSettings = Config.Ewb2SpecialSetSettings.Where(s => s.SerialNumber == device.SerialNumber);
						if (specialSetSettings.Any())
						{
							foreach (var setting in specialSetSettings)
							{
								var commandJObject = new JObject
								{
									{ SPECIAL_RESPONSE_NAME, SPECIAL_RESPONSE_SET_SETTING },
									{ SPECIAL_RESPONSE_SETTING_NAME, setting.SettingName }
								};
								// The setting type decides how the string value is sent as JSON. A
								// value that fails to parse is logged and skipped with continue,
								// so no command goes out for it. It is still removed from the
								// queue at the end like the rest.
								switch (setting.SettingType)
								{
									case Ewb2SettingType.Text:
										commandJObject.Add(SPECIAL_RESPONSE_SETTING_VALUE, setting.SettingValue);
										break;
									case Ewb2SettingType.Int:
									case Ewb2SettingType.Action:
										// Int and Action share int parsing. For example "5" is
										// sent as the number 5, and "5.0" fails the parse and is
										// skipped.
										if (!int.TryParse(setting.SettingValue, out int outInt))
										{
											Logger.General().Error(device.UniqueIdentifier, "Bad setting cast to INT for '{0}': {1}", setting.SettingName, setting.SettingValue);
											continue;
										}
										commandJObject.Add(SPECIAL_RESPONSE_SETTING_VALUE, outInt);
										break;
									case Ewb2SettingType.Boolean:
										if (!bool.TryParse(setting.SettingValue, out bool outBool))
										{
											Logger.General().Error(device.UniqueIdentifier, "Bad setting cast to BOOL for '{0}': {1}", setting.SettingName, setting.SettingValue);
											continue;
										}
										commandJObject.Add(SPECIAL_RESPONSE_SETTING_VALUE, outBool);
										break;
									case Ewb2SettingType.Float:
										if (!float.TryParse(setting.SettingValue, out float outFloat))
										{
											Logger.General().Error(device.UniqueIdentifier, "Bad setting cast to FLOAT for '{0}': {1}", setting.SettingName, setting.SettingValue);
											continue;
										}
										commandJObject.Add(SPECIAL_RESPONSE_SETTING_VALUE, outFloat);
										break;
									case Ewb2SettingType.List:
										var arrayStrings = new List<string>();
										if (string.IsNullOrEmpty(setting.SettingValue))
										{
											var commandJObjectEmpty = (JObject)commandJObject.DeepClone();
											commandJObjectEmpty.Add(SPECIAL_RESPONSE_SETTING_VALUE, new JArray { "_" });
											AddSpecialResponseCommand(jsonResponse, commandJObjectEmpty);
										}

										// Doubled commas are escaped before the split. Example:
										// "a,,b,c" becomes a placeholder-joined "a…b,c", splits
										// into two parts, and yields ["a,b","c"]. For "a,,,b" the
										// first pair is replaced, which leaves a trailing comma
										// and gives ["a,","b"]. A value with no comma becomes a
										// one-element array.
										if (setting.SettingValue?.Contains(",") == true)
										{
											// The escaped form is written back to the queued
											// setting object itself, not to a copy.
											setting.SettingValue = setting.SettingValue.Replace(",,", COMMA_ESCAPING_TMP);
											arrayStrings = setting.SettingValue.Split(new[] { ",", }, StringSplitOptions.None)
												.Select(x => x.Replace(COMMA_ESCAPING_TMP, ",")).ToList();
										}
										else
										{
											arrayStrings.Add(setting.SettingValue);
										}
										commandJObject.Add(SPECIAL_RESPONSE_SETTING_VALUE, JArray.FromObject(arrayStrings));
										break;
									default:
										Logger.General().Error(device.UniqueIdentifier, "Unsupported setting type for '{0}': {1}", setting.SettingName, setting.SettingType);
										continue;
								}

								AddSpecialResponseCommand(jsonResponse, commandJObject);
								Logger.General().Info(device.UniqueIdentifier, "Set '{0}' setting for EbCloud device: ", setting.SettingName, setting.SettingValue);
							}
							// All set-settings for this serial are removed, including those that
							// were skipped because of a bad cast or an unsupported type.
							Config.Ewb2SpecialSetSettings = Config.Ewb2SpecialSetSettings.Where(s => s.SerialNumber != device.SerialNumber).ToList();
						}
					}
				}
				catch (Exception ex)
				{
					Logger.General().Error(device.UniqueIdentifier, ex);
				}
				finally
				{
					Monitor.Exit(string.Intern(device.SerialNumber + $"-{SPECIAL_RESPONSE_SUPPORT}"));
				}
			}

			// This works like the settings block but drains the actions queue, behind its own
			// per-serial TryEnter. A device can therefore run a foreground drain and a background
			// drain at the same time.
			if (!string.IsNullOrEmpty(request.GetParam(BG_SPECIAL_RESPONSE_SUPPORT))
				&& Monitor.TryEnter(string.Intern(device.SerialNumber + $"-{BG_SPECIAL_RESPONSE_SUPPORT}")))
			{
				try
				{
					lock (string.Intern(uid + $"-{nameof(Config.Ewb2SpecialActions)}"))
					{
						var specialActions = Config.Ewb2SpecialActions;
						var actions = specialActions.Where(s => s.SerialNumber == device.SerialNumber);
						// This flag records whether a patch-LDAP-SSL-port action was held back for
						// an old app version, so that the cleanup below keeps it queued.
						var reAddPatchLdapSslPort = false;
						if (actions.Any())
						{
							foreach (var action in actions)
							{
								// The patch-LDAP-SSL-port action is sent only to apps newer than
								// 2.4.0. It carries the LDAP SSL port from the startup info in
								// Azure mode and from the config otherwise. Example: AppVersion
								// "2.4.0" stays queued, and "2.4.1" is sent. Every other action
								// goes out with just its name.
								if (action.ActionName == "invokePatchLdapSslPort")
								{
									// A missing or malformed AppVersion is treated like an old
									// version, so this action stays queued.
									if (!Version.TryParse(device.AppVersion, out var appVersion) || appVersion <= new Version(2, 4, 0))
									{
										reAddPatchLdapSslPort = true;
									}
									else
									{
										var ldapSslPort = Config.AzureMode ? CloudManager.StartupInfo.PortLdapSsl : Config.LdapPortSsl;
										AddSpecialResponseCommand(jsonResponse, new JObject
										{
											{ SPECIAL_RESPONSE_NAME, action.ActionName },
											{ "ldapSslPort", ldapSslPort }
										});
										Logger.General().Info(device.UniqueIdentifier, "Action '{0}' for EbCloud device (port: '{1}')", action.ActionName, ldapSslPort);
									}
								}
								else
								{
									AddSpecialResponseCommand(jsonResponse, new JObject
									{
										{ SPECIAL_RESPONSE_NAME, action.ActionName }
									});
									Logger.General().Info(device.UniqueIdentifier, "Action '{0}' for EbCloud device", action.ActionName);
								}
							}

							// The filter keeps other devices' actions and, when the flag is set,
							// the patch-LDAP-SSL-port entries. Everything else queued for this
							// serial is dropped.
							specialActions = specialActions.Where(s => s.SerialNumber != device.SerialNumber || (reAddPatchLdapSslPort && s.ActionName == "invokePatchLdapSslPort")).ToList();
							Config.Ewb2SpecialActions = specialActions;
						}
					}
				}
				catch (Exception ex)
				{
					Logger.General().Error(device.UniqueIdentifier, ex);
				}
				finally
				{
					Monitor.Exit(string.Intern(device.SerialNumber + $"-{BG_SPECIAL_RESPONSE_SUPPORT}"));
				}
			}
		}

		/// <summary>
		/// The "specialResponse" key is created, or replaced if it holds something other than an
		/// array, on first use. Later calls append to the same array, so one reply can carry
		/// commands from both drains.
		/// </summary>
		private void AddSpecialResponseCommand(JObject json, JToken commandJObject)
		{
			if (!json.ContainsKey("specialResponse") || !(json["specialResponse"] is JArray))
			{
				json["specialResponse"] = new JArray();
			}

			((JArray)json["specialResponse"]).Add(commandJObject);
		}
	}
}
