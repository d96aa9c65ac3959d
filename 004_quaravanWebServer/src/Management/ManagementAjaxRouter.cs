/*
 * Maps the AJAX query names of the management web server onto handler methods and returns their
 * JSON answers. The entry point without a session handles only Chrome-prefixed queries. It checks
 * the endpoint settings, finds or auto-creates a user from an email argument, times the call and
 * writes START and DONE log lines. The session-bound entry point casts the session and can run
 * diagnostic timing tests. It then picks a page class by the first matching name prefix and a
 * handler by the exact query name. Both entry points run the same product-specific permission
 * check first, and unknown queries fall through to a default result.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using quaravan.Core;
using quaravan.Core.DB;
using quaravan.ToolBox.Cloud;
using quaravan.WebServer.Html;
using quaravan.WebServer.Html.Permissions;
using quaravan.WebServer.Log;
using quaravan.WebServer.Management.Ajax;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Session;
using App = quaravan.Core.App;

namespace quaravan.WebServer.Management
{

	/// <summary>
	/// AJAX router for Management webserver.
	/// </summary>
	sealed class ManagementAjaxRouter : AjaxRouterBase
	{
		#region methods

		/// <inheritdoc />
		internal override JObject GetResponseForQuery(string query, WebRequest request)
		{
			// The arguments are copied into a local so that the permission check below, which
			// takes them by ref, can replace the collection. Every later step reads the possibly
			// replaced value.
			var webArgs = request.Parameters;
			// This is the default answer for every path that produces no handler result.
			// Non-Chrome queries, unknown Chrome query names and a denied permission check all
			// return this object with ok set to false.
			var result = new JObject { {"ok", false} };

			// MOPSAjaxPermission gates the query only when the product name equals the checked
			// literal. A denial returns the default ok=false object before any timing or logging
			// starts. Because webArgs is passed by ref, the check can swap the argument collection
			// that user lookup and the handlers use afterwards.
			if (ApplicationInfo.Product.Name == "MOPS" && !MOPSAjaxPermission.GetInstance().IsQueryPermitted(query, ref webArgs)) return result;

			// The remote address labels every log line written by this method. It is also the
			// value looked up in the ChromeLogging list.
			var remAddr = request.RemoteAddress;
			// The START and DONE timing lines are on by default. doLog2 separately controls
			// whether the full response body is logged at the end.
			var doLog = true;
			
			// A query named ChromeNoLog turns the timing lines off unless the address check below
			// turns them back on. No switch case matches this name, so once the user resolves it
			// returns the default ok=false object.
			if (query == "ChromeNoLog") doLog = false;

			// This flag stays false unless the remote address is listed, so response bodies are
			// never logged for unlisted callers.
			var doLog2 = false;
			// A listed address overrides the ChromeNoLog opt-out and also gets the serialized
			// response logged. For example, a ChromeNoLog call from a listed address logs START,
			// DONE and the response, while the same call from an unlisted address logs nothing on
			// the success path.
			if (App.Config.ChromeLogging.Contains(remAddr))
			{
				doLog = true;
				doLog2 = true;
			}

			// Timing starts before the Chrome checks. The reported milliseconds therefore include
			// the settings check, the user lookup and any auto-creation, not only the handler
			// call.
			var sw = new Stopwatch();
			sw.Start();
			// The start tick count goes into both the START and the DONE line. The two entries of
			// one request can then be paired even when requests from the same address overlap in
			// the log.
			var dtStarted = DateTime.Now.Ticks;

			// Only Chrome-prefixed names are handled by this overload. Any other name skips the
			// block and returns the default ok=false object, although the DONE line is still
			// written when doLog is set.
			if (query.StartsWith("Chrome"))
			{
				try
				{
					// With the endpoint switched off, every Chrome query fails here. The early
					// return skips the DONE line, so only the warning is recorded.
					if (!App.Config.ChromeEnabled)
					{
						Logger.General().Warning(query, "Chrome EndPoint is disabled by settings");
						result = WebTools.CreateErrorJson("Chrome is disabled");
						return result;
					}

					// Every Chrome query needs the email argument, including ChromeTest, whose
					// handler does not receive the user. A missing or empty value fails before any
					// database lookup.
					var email = webArgs.GetString("email");
					if (string.IsNullOrEmpty(email))
					{
						Logger.General().Error(query, "Chrome request has no email in arguments");
						result = WebTools.CreateErrorJson("No email is presented");
						return result;
					}

					// The value is first treated as a mail address. If that finds nothing, it is
					// matched against name, alias or UPN with the flag argument set to true, so a
					// value stored only as a login name or UPN still resolves to the same user.
					var user = DataBase.UserFactory.FindByMailAddress(email) ??
						DataBase.UserFactory.FindByNameOrAliasOrUpn(email, true);
					
					// Auto-creation is attempted only when no existing user matched, so an
					// existing user is never recreated or replaced here.
					if (user == null)
					{
						// With both creation switches off, an unknown email ends the request with
						// an error JSON and a warning. No creation method is called.
						if (!App.Config.ChromeUserAutoCreationEnabled && !App.Config.ChromeUserAutoCreationExternEnabled)
						{
							Logger.General().Warning(email, "User not found. User autocreation is disabled by settings");
							result = WebTools.CreateErrorJson("User was found");
							return result;
						}

						// Two independent creation paths are tried in order. The token-guarded
						// path calls CreateUser with false; the path below calls CreateUser with
						// true and only runs if this one left the user null.
						if (App.Config.ChromeUserAutoCreationEnabled)
						{
							var token = webArgs.GetString("token");
							// A missing or empty token never passes, because of the IsNullOrEmpty
							// test. A token that does not equal ChromeToken only logs a warning
							// and leaves the user null, so the second path may still create the
							// user.
							if (!string.IsNullOrEmpty(token) && token == App.Config.ChromeToken)
								user = AjaxChromePage.CreateUser(email, false);
							else
								Logger.General().Warning(email, "User not found. Token in incorrect: {0}", token);
						}

						// This path is the fallback when the token path is switched off, refused
						// the token, or returned null. Example: with both switches on and a wrong
						// token, one warning is logged and then CreateUser(email, true) is called.
						if (user == null && App.Config.ChromeUserAutoCreationExternEnabled)
							user = AjaxChromePage.CreateUser(email, true);
					}

					// This is reached when at least one creation switch was on but every attempted
					// path still left the user null. The request ends with an error JSON and no
					// START line.
					if (user == null)
					{
						Logger.General().Warning(email, "User not found. User autocreation wasn't successful");
						result = WebTools.CreateErrorJson("User was found. Autocreation wasn't successful");
						return result;
					}

					// The START line is written only after the user is resolved. Requests that
					// fail earlier leave warnings or errors in the log but never a START/DONE
					// pair.
					if (doLog) Logger.General().Info(remAddr, "query=" + query + " START @" + dtStarted);

					// A new page object is built for each request. The resolved user is handed
					// only to ChromeGetUserInfo; the other handlers get arguments or nothing.
					var page = new AjaxChromePage();
					// A name that passes every check but has no case here leaves result at the
					// default ok=false object. It is still timed and logged like a handled query.
					switch (query)
					{
						case "ChromeTest":
							result = page.ChromeTest();
							break;
						case "ChromeGetUserInfo":
							// This is the only Chrome handler that receives both the arguments and
							// the user found or created above.
							result = page.ChromeGetUserInfo(webArgs, user);
							break;
						case "ChromeGetConfigs":
							result = page.ChromeGetConfigs();
							break;
						case "ChromeGetQueues":
							// The queue list is built from the request arguments alone. The user
							// is resolved first but not passed in.
							result = page.ChromeGetQueues(webArgs);
							break;
					}
				}
				catch (Exception ex)
				{
					// Exceptions from the settings check, the lookup, creation or a handler are
					// logged against the remote address. The bare throw then rethrows them with
					// their original stack trace, so the DONE and response lines are not written.
					Logger.General().Error(remAddr, ex);
					throw;
				}
			}

			// This is reached for non-Chrome queries and for Chrome calls that got past user
			// resolution. The early error returns above bypass it.
			if (doLog)
			{
				// The stopwatch is stopped only here. The elapsed time therefore covers everything
				// since the top of the method, including the handler call.
				sw.Stop();
				Logger.General().Info(remAddr, "query=" + query + " DONE in " +
					sw.ElapsedMilliseconds + " ms @" + dtStarted);
			}

			// The whole response is written as compact single-line JSON, and only for addresses
			// listed in ChromeLogging.
			if (doLog2) Logger.General().Info(remAddr, "response.Message=" + result.ToString(Formatting.None));

			return result;
		}

		/// <inheritdoc />
		internal override JObject GetResponseForQuery(string query, WebSessionBase sessionBase, WebRequestArguments webArgs, WebRequest request)
		{
			// The result starts as null rather than ok=false. A denied permission check, an
			// unknown prefix, or a known prefix with an unknown name all return null to the
			// caller.
			JObject result = null;
			// This is a hard cast, so a session of any other type throws InvalidCastException
			// before any routing. Every page class below receives this typed session.
			var session = (ManagementSession)sessionBase;
			// This is the same product-specific gate as in the sessionless overload, but a denial
			// returns null here. webArgs is passed by ref and may be replaced before routing.
			if (ApplicationInfo.Product.Name == "MOPS" && !MOPSAjaxPermission.GetInstance().IsQueryPermitted(query, ref webArgs)) return result;

			// These diagnostic timing tests are selected by the number argument. Only 01, 02 and
			// 03 return early. Any other value falls through to the prefix chain, where no prefix
			// matches a DevelopmentTest name, so null is returned.
			if (query.StartsWith("DevelopmentTest"))
			{
				// The number is compared as exact text, so values such as 1 or 001 do not select a
				// test.
				var number = webArgs.GetStringValue("number");
				if (number == "01")
				{
					var sw = new Stopwatch();
					sw.Start();
					// Times one UpdateStartupInfo call that passes back the currently stored Uid,
					// Otp and Token with true as the first argument.
					CloudManager.UpdateStartupInfo(true, CloudManager.StartupInfo.Uid, CloudManager.StartupInfo.Otp, CloudManager.StartupInfo.Token);
					sw.Stop();
					// The response carries the test number and the milliseconds of that single
					// call.
					return new JObject { { "Test Number", number }, { "time", sw.ElapsedMilliseconds } };
				}

				// Test 02 runs six timed rounds of 1000 user lookups each. The stopwatch is
				// restarted between rounds, so each t value covers only its own round.
				if (number == "02")
				{
					var sw = new Stopwatch();
					sw.Start();
					for (var i = 0; i < 1000; i++)
					{
						// Next(5000) yields 0 to 4999, so n1 ranges from 1 to 5000. The "0000"
						// format pads it to four digits: 7 becomes "0007" and 5000 stays "5000".
						var n1 = new Random().Next(5000) + 1;
						var u1 = n1.ToString("0000");

						// The name lookup runs with a mixed-case prefix and flag true. The next
						// round uses a different casing and flag false, so the two timings can be
						// compared.
						DataBase.UserFactory.FindByNameOrAliasOrUpn("tEsT_" + u1, true);
					}
					// The elapsed time is read before Restart zeroes the stopwatch, so t11 holds
					// round one only.
					var t11 = sw.ElapsedMilliseconds;

					// Restart resets and starts the stopwatch in one call. Each following round is
					// therefore measured from zero.
					sw.Restart();
					for (var i = 0; i < 1000; i++)
					{
						var n1 = new Random().Next(5000) + 1;
						var u1 = n1.ToString("0000");

						DataBase.UserFactory.FindByNameOrAliasOrUpn("Test_" + u1, false);
					}
					var t12 = sw.ElapsedMilliseconds;

					sw.Restart();
					for (var i = 0; i < 1000; i++)
					{
						var n1 = new Random().Next(5000) + 1;
						var u1 = n1.ToString("0000");

						// These two rounds repeat one fixed name 1000 times, once with each flag
						// value. This gives a timing for a constant key to set against the random
						// names above.
						DataBase.UserFactory.FindByNameOrAliasOrUpn("dummy", true);
					}
					var t13 = sw.ElapsedMilliseconds;

					sw.Restart();
					for (var i = 0; i < 1000; i++)
					{
						var n1 = new Random().Next(5000) + 1;
						var u1 = n1.ToString("0000");

						DataBase.UserFactory.FindByNameOrAliasOrUpn("dummy", false);
					}
					var t14 = sw.ElapsedMilliseconds;

					sw.Restart();
					for (var i = 0; i < 1000; i++)
					{
						var n1 = new Random().Next(5000) + 1;
						var u1 = n1.ToString("0000");

						// The last two rounds time FindByName on an email-shaped value built from
						// the padded number, once with each flag value.
						DataBase.UserFactory.FindByName(u1 + ".test@mailhost.example", true);
					}
					var t15 = sw.ElapsedMilliseconds;

					sw.Restart();
					for (var i = 0; i < 1000; i++)
					{
						var n1 = new Random().Next(5000) + 1;
						var u1 = n1.ToString("0000");

						DataBase.UserFactory.FindByName(u1 + ".test@mailhost.example", false);
					}
					var t16 = sw.ElapsedMilliseconds;
					// The stopwatch is stopped after the sixth round. It is local, so nothing
					// outside this branch reads it.
					sw.Stop();

					// The keys are literal descriptions of each round, and the values are the
					// elapsed milliseconds t11 to t16 in round order.
					return new JObject
					{
						{ "DataBase.UserFactory.FindByNameOrAliasOrUpn(tEsT_0000, true);", t11 },
						{ "DataBase.UserFactory.FindByNameOrAliasOrUpn(Test_0000, false)", t12 },
						{ "DataBase.UserFactory.FindByNameOrAliasOrUpn(dummy, true)", t13 },
						{ "DataBase.UserFactory.FindByNameOrAliasOrUpn(dummy, false)", t14 },
						{ "DataBase.UserFactory.FindByName(0000.test@mailhost.example, true)", t15 },
						{ "DataBase.UserFactory.FindByName(0000.test@mailhost.example, false)", t16 }
					};
				}

				if (number == "03")
				{
					var sw = new Stopwatch();
					sw.Start();
					// The statistics refresh runs only in cloud mode, in this order: monthly
					// device stats, then job size sums, then RefreshCurrentUsageTask with a null
					// first argument and true.
					if (App.Config.CloudMode)
					{
						DataBase.UserDeviceStatFactory.UpdateMonthlyUserDeviceStat();
						DataBase.StatFactory.UpdateJobSizeSums();
						new Core.Schedules.RefreshCurrentUsageTask().Execute(null, true);
						// The total time goes to the test logger, not into the response, which
						// only echoes the test number.
						Logger.Test().Info("SW: {0}", sw.ElapsedMilliseconds);
						return new JObject { { "Test Number", number } };
					}
					// Outside cloud mode nothing is executed. The response carries the CloudMode
					// flag, which is always false on this path, under a descriptive key.
					return new JObject { { "Available only for CloudMode! CLOUD MODE:", App.Config.CloudMode } };
				}
			}

			// Routing takes the first prefix in this chain that matches, so the order matters. For
			// example, SettingsHpEnableServiceMode starts with Setting and is handled by the
			// Setting branch. Each branch builds a fresh page object and then dispatches on the
			// exact query name; a name with no case leaves result null.
			if (query.StartsWith("General"))
			{
				// AjaxGeneral is the only page in this chain constructed without the session. Its
				// selection-list handlers receive only the request arguments.
				var page = new AjaxGeneral();
				switch (query)
				{
					case "GeneralGetDevicesForSelection":
						result = page.GeneralGetDevicesForSelection(webArgs);
						break;
					case "GeneralGetFormatsForSelection":
						result = page.GeneralGetFormatsForSelection(webArgs);
						break;
					// Clients must send the case label text exactly. The handler method it calls
					// is spelled differently from the label.
					case "GeneralGetEntraIdGroupsForSelection":
						result = page.GeneralGetEntraIdGroupdForSelection(webArgs);
						break;
					case "GeneralGetVirtualQueuesForSelection":
						result = page.GeneralGetVirtualQueuesForSelection(webArgs);
						break;
					case "GeneralGetWindowsQueuesForSelection":
						result = page.GeneralGetWindowsQueuesForSelection(webArgs);
						break;
					// The three virtual queue selection queries, plain, for upload and for Chrome,
					// are separate handlers. Each one builds its own list from the same argument
					// collection.
					case "GeneralGetVirtualQueuesForUploadSelection":
						result = page.GeneralGetVirtualQueuesForUploadSelection(webArgs);
						break;
					case "GeneralGetVirtualQueuesForChromeSelection":
						result = page.GeneralGetVirtualQueuesForChromeSelection(webArgs);
						break;
					case "GeneralGetEbxAndVirtualQueuesForSelection":
						result = page.GeneralGetEbxAndVirtualQueuesForSelection(webArgs);
						break;
					case "GeneralGetUsersForSelection":
						result = page.GeneralGetUsersForSelection(webArgs);
						break;
					case "GeneralGetDepartmentsForSelection":
						result = page.GeneralGetDepartmentsForSelection(webArgs);
						break;
					case "GeneralGetProjectsForSelection":
						result = page.GeneralGetProjectsForSelection(webArgs);
						break;
					case "GeneralGetSecurityGroupsForSelection":
						result = page.GeneralGetSecurityGroupsForSelection(webArgs);
						break;
					case "GeneralGetQueuesForSelection":
						result = page.GeneralGetQueuesForSelection(webArgs);
						break;
					case "GeneralGetIppQueuesForSelection":
						result = page.GeneralGetIppQueuesForSelection(webArgs);
						break;
					case "GeneralGetTemporaryInstantPrintDevicesForSelection":
						result = page.GeneralGetTemporaryInstantPrintDevicesForSelection(webArgs);
						break;
					case "GeneralGetTemporaryInstantPrintQueuesForSelection":
						result = page.GeneralGetTemporaryInstantPrintQueuesForSelection(webArgs);
						break;
					case "GeneralToggleHelpBox":
						result = page.GeneralToggleHelpBox(webArgs);
						break;
				}
			}
			else if (query.StartsWith("User"))
			{
				// These are user administration queries bound to the typed session. The CSV import
				// is driven by separate requests for upload, import, status and cancel, and status
				// and cancel take no request arguments.
				var page = new AjaxUserPage(session);
				switch (query)
				{
					case "UserAddUser":
						result = page.UserAddUser(webArgs);
						break;
					case "UserGetAll":
						result = page.UserGetAll(webArgs);
						break;
					case "UserGetEntraIdGroups":
						result = page.UserGetEntraIdGroups(webArgs);
						break;
					case "UserBatchDeleteUsers":
						result = page.UserBatchDeleteUsers(webArgs);
						break;
					case "UserGetUser":
						result = page.UserGetUser(webArgs);
						break;
					// The label UserGetAllProjects dispatches to a handler named
					// UserGetAllUserProjects.
					case "UserGetAllProjects":
						result = page.UserGetAllUserProjects(webArgs);
						break;
					case "UserBatchSetPrices":
						result = page.UserBatchSetPrices(webArgs);
						break;
					case "UserBatchSetQuotas":
						result = page.UserBatchSetQuotas(webArgs);
						break;
					case "UserBatchChangeProject":
						result = page.UserBatchChangeProject(webArgs);
						break;
					case "UserAdminRoleSelectAll":
						result = page.UserAdminRoleSelectAll(webArgs);
						break;
					// The batch operations here and in the Department branch take their selection
					// and new values from webArgs. One request can therefore change many records.
					case "UserDoBatchChangeRoleSetting":
						result = page.UserDoBatchChangeRoleSetting(webArgs);
						break;
					case "UserGetReservedBudgetDevices":
						result = page.UserGetReservedBudgetDevices(webArgs);
						break;
					case "UserCsvImportStatus":
						result = page.UserCsvImportStatus();
						break;
					case "UserCsvImportCancel":
						result = page.UserCsvImportCancel();
						break;
					case "UserCsvImportUpload":
						result = page.UserCsvImportUpload(webArgs);
						break;
					case "UserBatchChangeAttribute":
						result = page.UserBatchChangeAttribute(webArgs);
						break;
					case "UserBatchChangePrintEwbSettings":
						result = page.UserBatchChangePrintEwbSettings(webArgs);
						break;
					case "UserChangeSetting":
						result = page.UserChangeSetting(webArgs);
						break;
					case "UserResetReservedBudget":
						result = page.UserResetReservedBudget(webArgs);
						break;
					case "UserCsvImport":
						result = page.UserCsvImport(webArgs);
						break;
					case "UserDataExport":
						result = page.UserDataExport(webArgs);
						break;
					// This and the other universal-set getters in later branches take no
					// arguments.
					case "UserGetUniversalSets":
						result = page.UserGetUniversalSets();
						break;
				}
			}
			else if (query.StartsWith("Department"))
			{
				// These are department queries, including quota, price table and role changes for
				// single or batched departments. DepartmentGetSearchFields and
				// DepartmentGetAllUsers are the only ones here that read no request arguments.
				var page = new AjaxDepartmentPage(session);
				switch (query)
				{
					case "DepartmentGetAll":
						result = page.DepartmentGetAll(webArgs);
						break;
					case "DepartmentGetSearchFields":
						result = page.DepartmentGetSearchFields();
						break;
					case "DepartmentDoBatchClearUsers":
						result = page.DepartmentDoBatchClearUsers(webArgs);
						break;
					case "DepartmentChangePrintSetting":
						result = page.DepartmentChangePrintSetting(webArgs);
						break;
					case "DepartmentDoEnableQuotas":
						result = page.DepartmentDoEnableQuotas(webArgs);
						break;
					case "DepartmentAddUsers":
						result = page.DepartmentAddUsers(webArgs);
						break;
					case "DepartmentDoEditQuotaData":
						result = page.DepartmentDoEditQuotaData(webArgs);
						break;
					case "DepartmentGetDepartment":
						result = page.DepartmentGetDepartment(webArgs);
						break;
					case "DepartmentAddDepartment":
						result = page.DepartmentAddDepartment(webArgs);
						break;
					case "DepartmentDoBatchDelete":
						result = page.DepartmentDoBatchDelete(webArgs);
						break;
					case "DepartmentDoSwitchQuota":
						result = page.DepartmentDoSwitchQuota(webArgs);
						break;
					case "DepartmentGetAllUsers":
						result = page.DepartmentGetAllUsers();
						break;
					case "DepartmentRemoveUsers":
						result = page.DepartmentRemoveUsers(webArgs);
						break;
					case "DepartmentBatchChangePrintSettings":
						result = page.DepartmentBatchChangePrintSettings(webArgs);
						break;
					case "DepartmentDoBatchChangeRoleSetting":
						result = page.DepartmentDoBatchChangeRoleSetting(webArgs);
						break;
					case "DepartmentDoBatchDontUseQuotas":
						result = page.DepartmentDoBatchDontUseQuotas(webArgs);
						break;
					case "DepartmentDoChangePriceTableID":
						result = page.DepartmentDoChangePriceTableID(webArgs);
						break;
					case "DepartmentDoBatchChangeQuotas":
						result = page.DepartmentDoBatchChangeQuotas(webArgs);
						break;
					case "DepartmentDoChangeDescription":
						result = page.DepartmentDoChangeDescription(webArgs);
						break;
					case "DepartmentDoChangeRoleSetting":
						result = page.DepartmentDoChangeRoleSetting(webArgs);
						break;
				}
			}
			else if (query.StartsWith("Permission"))
			{
				// These are permission editing queries for users, groups, Entra ID groups,
				// departments and device types. The Direct, Ebx, Esf and Hp list getters take no
				// arguments, while the add and remove handlers read their targets from webArgs.
				var page = new AjaxPermissionPage(session);
				switch (query)
				{
					case "PermissionGetRightList":
						result = page.PermissionGetRightList(webArgs);
						break;
					case "PermissionGetLeftList":
						result = page.PermissionGetLeftList(webArgs);
						break;
					case "PermissionRemoveDirect":
						result = page.PermissionRemoveDirect(webArgs);
						break;
					case "PermissionGetPermissions":
						result = page.PermissionGetPermissions(webArgs);
						break;
					case "PermissionSetPermissions":
						result = page.PermissionSetPermissions(webArgs);
						break;
					case "PermissionGetDirectList":
						result = page.PermissionGetDirectList();
						break;
					case "PermissionAddDepartment":
						result = page.PermissionAddDepartment(webArgs);
						break;
					case "PermissionGetDefaultPermissions":
						result = page.PermissionGetDefaultPermissions(webArgs);
						break;
					case "PermissionGetEbxList":
						result = page.PermissionGetEbxList();
						break;
					case "PermissionGetEsfList":
						result = page.PermissionGetEsfList();
						break;
					case "PermissionGetHpList":
						result = page.PermissionGetHpList();
						break;
					case "PermissionAddDirect":
						result = page.PermissionAddDirect(webArgs);
						break;
					case "PermissionAddHp":
						result = page.PermissionAddHp(webArgs);
						break;
					case "PermissionRemoveEbx":
						result = page.PermissionRemoveEbx(webArgs);
						break;
					case "PermissionRemoveEsf":
						result = page.PermissionRemoveEsf(webArgs);
						break;
					case "PermissionAddEbx":
						result = page.PermissionAddEbx(webArgs);
						break;
					case "PermissionAddEsf":
						result = page.PermissionAddEsf(webArgs);
						break;
					case "PermissionAddUser":
						result = page.PermissionAddUser(webArgs);
						break;
					case "PermissionAddGroup":
						result = page.PermissionAddGroup(webArgs);
						break;
					// Entra ID groups have their own add handler, separate from
					// PermissionAddGroup.
					case "PermissionAddGroupEntraId":
						result = page.PermissionAddGroupEntraId(webArgs);
						break;
					case "PermissionRemoveHp":
						result = page.PermissionRemoveHp(webArgs);
						break;
					case "PermissionRemovePermissions":
						result = page.PermissionRemovePermissions(webArgs);
						break;
				}
			}
			else if (query.StartsWith("Project"))
			{
				// These are project and subproject queries. The import follows the same request
				// pattern as the user CSV import, with upload, import, status and cancel, and
				// status and cancel read no arguments.
				var page = new AjaxProjectPage(session);
				switch (query)
				{
					case "ProjectGetProjectList":
						result = page.ProjectGetProjectList(webArgs);
						break;
					case "ProjectGetProject":
						result = page.ProjectGetProject(webArgs);
						break;
					case "ProjectAddProject":
						result = page.ProjectAddProject(webArgs);
						break;
					case "ProjectRemoveProjects":
						result = page.ProjectRemoveProjects(webArgs);
						break;
					case "ProjectAddSubproject":
						result = page.ProjectAddSubproject(webArgs);
						break;
					case "ProjectRemoveSubprojects":
						result = page.ProjectRemoveSubprojects(webArgs);
						break;
					case "ProjectAddUsers":
						result = page.ProjectAddUsers(webArgs);
						break;
					case "ProjectRemoveUsers":
						result = page.ProjectRemoveUsers(webArgs);
						break;
					case "ProjectDoEdit":
						result = page.ProjectDoEdit(webArgs);
						break;
					case "ProjectImport":
						result = page.ProjectImport(webArgs);
						break;
					case "ProjectImportCancel":
						result = page.ProjectImportCancel();
						break;
					case "ProjectImportStatus":
						result = page.ProjectImportStatus();
						break;
					case "ProjectImportUpload":
						result = page.ProjectImportUpload(webArgs);
						break;
				}
			}
			else if (query.StartsWith("Domain"))
			{
				// These are domain queries for AD, LDAP and Azure AD domains. Each kind has its
				// own add, edit and test handler, while DomainGetAllDomains and
				// DomainGetImportStatus read no arguments.
				var page = new AjaxDomainPage(session);
				switch (query)
				{
					case "DomainGetAllDomains":
						result = page.DomainGetAllDomains();
						break;
					case "DomainGetDomainData":
						result = page.DomainGetDomainData(webArgs);
						break;
					case "DomainDoAddAdDomain":
						result = page.DomainDoAddAdDomain(webArgs);
						break;
					case "DomainGetHostnameAndUsername":
						result = page.DomainGetHostnameAndUsername(webArgs);
						break;
					case "DomainDoDeleteDomain":
						result = page.DomainDoDeleteDomain(webArgs);
						break;
					case "DomainDoEditAdDomain":
						result = page.DomainDoEditAdDomain(webArgs);
						break;
					case "DomainDoStartImport":
						result = page.DomainDoStartImport(webArgs);
						break;
					case "DomainDoAddLdapDomain":
						result = page.DomainDoAddLdapDomain(webArgs);
						break;
					case "DomainDoEditLdapDomain":
						result = page.DomainDoEditLdapDomain(webArgs);
						break;
					case "DomainDoChangeSetting":
						result = page.DomainDoChangeSetting(webArgs);
						break;
					case "DomainTestLdapDomain":
						result = page.DomainTestLdapDomain(webArgs);
						break;
					case "DomainGetImportStatus":
						result = page.DomainGetImportStatus();
						break;
					// The Azure AD handlers are reached through query names with the Domain
					// prefix. The Setting branch has separate Azure AD token resets.
					case "DomainGetAzureAdGroups":
						result = page.DomainGetAzureAdGroups(webArgs);
						break;
					case "DomainDoChangeAzureAdClientSecret":
						result = page.DomainDoChangeAzureAdClientSecret(webArgs);
						break;
					case "DomainDoAddAzureAdDomain":
						result = page.DomainDoAddAzureAdDomain(webArgs);
						break;
					case "DomainDoEditAzureAdDomain":
						result = page.DomainDoEditAzureAdDomain(webArgs);
						break;
					case "DomainTestAzureAdDomain":
						result = page.DomainTestAzureAdDomain(webArgs);
						break;
					case "DomainDoChangeLdapPassword":
						result = page.DomainDoChangeLdapPassword(webArgs);
						break;
					case "DomainAzureAdResetToken":
						result = page.DomainAzureAdResetToken(webArgs);
						break;
					case "DomainAzureAdCheckToken":
						result = page.DomainAzureAdCheckToken(webArgs);
						break;
				}
			}
			else if (query.StartsWith("Queue"))
			{
				// These are queue, monitor, job, SNMP and direct price queries. A new
				// AjaxQueuePage is built for every one of them, even the case that answers from
				// configuration alone.
				var page = new AjaxQueuePage(session);
				switch (query)
				{
					case "QueueGetMonitors":
						result = page.QueueGetMonitors();
						break;
					case "QueueGetQueuesForMonitor":
						result = page.QueueGetQueuesForMonitor(webArgs);
						break;
					case "QueueDoGetSerial":
						result = page.QueueDoGetSerial(webArgs);
						break;
					case "QueueTestIppUrl":
						result = page.QueueTestIppUrl(webArgs);
						break;
					case "QueueGetAvailableFormats":
						result = page.QueueGetAvailableFormats(webArgs);
						break;
					case "QueueDoAddQueue":
						result = page.QueueDoAddQueue(webArgs);
						break;
					case "QueueGetIppHelperUrl":
						result = page.QueueGetIppHelperUrl(webArgs);
						break;
					case "QueueTestSnmpTable":
						result = page.QueueTestSnmpTable(webArgs);
						break;
					case "QueueDoChangeQueue":
						result = page.QueueDoChangeQueue(webArgs);
						break;
					case "QueueGetQueue":
						result = page.QueueGetQueue(webArgs);
						break;
					case "QueueGetPorts":
						result = page.QueueGetPorts(webArgs);
						break;
					case "QueueGetMonitor":
						result = page.QueueGetMonitor(webArgs);
						break;
					case "QueueDoGetModel":
						result = page.QueueDoGetModel(webArgs);
						break;
					case "QueueDoChangeMonitorPort":
						result = page.QueueDoChangeMonitorPort(webArgs);
						break;
					case "QueueDoChangeIppSettings":
						result = page.QueueDoChangeIppSettings(webArgs);
						break;
					case "QueueGetJobsForQueue":
						result = page.QueueGetJobsForQueue(webArgs);
						break;
					case "QueueDoClonePrices":
						result = page.QueueDoClonePrices(webArgs);
						break;
					case "QueueDoChangeEbxDevice":
						result = page.QueueDoChangeEbxDevice(webArgs);
						break;
					case "QueueDoBatchChangeUser":
						result = page.QueueDoBatchChangeUser(webArgs);
						break;
					case "QueueDoRemoveMonitor":
						result = page.QueueDoRemoveMonitor(webArgs);
						break;
					case "QueueGetJobProperties":
						result = page.QueueGetJobProperties(webArgs);
						break;
					case "QueueDoRemoveEbxQueue":
						result = page.QueueDoRemoveEbxQueue(webArgs);
						break;
					case "QueueDeleteSuspendedJobs":
						result = page.QueueDeleteSuspendedJobs(webArgs);
						break;
					// The label QueueGetAvailableQueues dispatches to
					// QueueGetAvailableQueuesForMonitor. QueueGetAllAvailableQueues is a separate
					// handler that reads no arguments.
					case "QueueGetAvailableQueues":
						result = page.QueueGetAvailableQueuesForMonitor(webArgs);
						break;
					case "QueueDoNotifyFailedJobs":
						result = page.QueueDoNotifyFailedJobs(webArgs);
						break;
					case "QueueDoBatchMoveToQueue":
						result = page.QueueDoBatchMoveToQueue(webArgs);
						break;
					case "QueueDoDeleteDirectJobs":
						result = page.QueueDoDeleteDirectJobs(webArgs);
						break;
					case "QueueDoBatchChangeQueue":
						result = page.QueueDoBatchChangeQueue(webArgs);
						break;
					case "QueueDoBatchDeleteJobs":
						result = page.QueueDoBatchDeleteJobs(webArgs);
						break;
					case "QueueEnableSnmpForAll":
						result = page.QueueEnableSnmpForAll(webArgs);
						break;
					case "QueueDoChangeCommunity":
						result = page.QueueDoChangeCommunity(webArgs);
						break;
					case "QueueDisableSnmpForAll":
						result = page.QueueDisableSnmpForAll(webArgs);
						break;
					case "QueueShowSnmpValues":
						result = page.QueueShowSnmpValues(webArgs);
						break;
					case "QueueDoBatchPrintEb":
						result = page.QueueDoBatchPrintEb(webArgs);
						break;
					case "QueueGetReportUseNameForReportQueue":
						// This is answered directly from configuration without calling the page.
						// ToString then ToLower sends the setting as lowercase text, so if the
						// setting is a boolean, true reaches the client as the JSON string "true",
						// not a JSON boolean.
						result = new JObject { { "reportUseNameForReportQueue", App.Config.ReportUseNameForReportQueue.ToString().ToLower() } };
						break;
					case "QueueGetAllAvailableQueues":
						result = page.QueueGetAllAvailableQueues();
						break;
					case "QueueDoAddDirectPriceFormats":
						result = page.QueueDoAddDirectPriceFormats(webArgs);
						break;
					case "QueueDoChangeJobsDeleteTime":
						result = page.QueueDoChangeJobsDeleteTime(webArgs);
						break;
					case "QueueChangeVQueue":
						result = page.QueueChangeVQueue(webArgs);
						break;
					case "QueueDoChangeDirectPrice":
						result = page.QueueDoChangeDirectPrice(webArgs);
						break;
					case "QueueDoDeleteDirectPrice":
						result = page.QueueDoDeleteDirectPrice(webArgs);
						break;
					case "QueueShowAllSinglePrint":
						result = page.QueueShowAllSinglePrint(webArgs);
						break;
					case "QueueDeleteAllSinglePrint":
						result = page.QueueDeleteAllSinglePrint(webArgs);
						break;
					case "QueueDoAddEbxQueue":
						result = page.QueueDoAddEbxQueue(webArgs);
						break;
					case "QueueDoAddIppQueue":
						result = page.QueueDoAddIppQueue(webArgs);
						break;
					case "QueueGetJobsCountsForQueues":
						result = page.QueueGetJobsCountsForQueues(webArgs);
						break;
					case "QueueDoRemoveQueue":
						result = page.QueueDoRemoveQueue(webArgs);
						break;
					case "QueueDoChangeDrawerPaperConfig":
						result = page.QueueDoChangeDrawerPaperConfig(webArgs);
						break;
				}
			}
			else if (query.StartsWith("Ebx"))
			{
				// These are Ebx device queries. Most read the target device from webArgs, while
				// the universal sets and virtual queue list getters take none.
				var page = new AjaxEbxPage(session);
				switch (query)
				{
					case "EbxGetUniveralSets":
						result = page.EbxGetUniveralSets();
						break;
					case "EbxGetAll":
						result = page.EbxGetAll(webArgs);
						break;
					case "EbxDoSwitchLicense":
						result = page.EbxDoSwitchLicense(webArgs);
						break;
					case "EbxDoSwitchSetting":
						result = page.EbxDoSwitchSetting(webArgs);
						break;
					case "EbxDoGetResolvedIp":
						result = page.EbxDoGetResolvedIp(webArgs);
						break;
					case "EbxDoEditQuotaData":
						result = page.EbxDoEditQuotaData(webArgs);
						break;
					case "EbxDoChangeSetting":
						result = page.EbxDoChangeSetting(webArgs);
						break;
					case "EbxGetVirtualQueueList":
						result = page.EbxGetVirtualQueueList();
						break;
					case "EbxDoChangeDescription":
						result = page.EbxDoChangeDescription(webArgs);
						break;
					case "EbxDoChangeSenderEmail":
						result = page.EbxDoChangeSenderEmail(webArgs);
						break;
					case "EbxDoChangeCredentials":
						result = page.EbxDoChangeCredentials(webArgs);
						break;
					case "EbxGetSubscriptionList":
						result = page.EbxGetSubscriptionList(webArgs);
						break;
					case "EbxDoChangeCardProfile":
						result = page.EbxDoChangeCardProfile(webArgs);
						break;
					case "EbxDoChangeDisplayMode":
						result = page.EbxDoChangeDisplayMode(webArgs);
						break;
					case "EbxGetDevice":
						result = page.EbxGetDevice(webArgs);
						break;
					case "EbxAddDevice":
						result = page.EbxAddDevice(webArgs);
						break;
					case "EbxBatchChange":
						result = page.EbxBatchChange(webArgs);
						break;
					case "EbxDoChangeSsl":
						result = page.EbxDoChangeSsl(webArgs);
						break;
					case "EbxDoGetSerial":
						result = page.EbxDoGetSerial(webArgs);
						break;
					case "EbxDoAddQueues":
						// The label EbxDoAddQueues dispatches to EbxDoAddVirtualQueues.
						result = page.EbxDoAddVirtualQueues(webArgs);
						break;
					case "EbxUnsubscribe":
						result = page.EbxUnsubscribe(webArgs);
						break;
					case "EbxDoChangePort":
						result = page.EbxDoChangePort(webArgs);
						break;
					case "EbxDoChangeIpps":
						result = page.EbxDoChangeIpps(webArgs);
						break;
					case "EbxChangeVQueue":
						result = page.EbxChangeVQueue(webArgs);
						break;
					case "EbxSubscribeOwn":
						result = page.EbxSubscribeOwn(webArgs);
						break;
					case "EbxUnlockDevice":
						result = page.EbxUnlockDevice(webArgs);
						break;
					case "EbxDoEditPrices":
						result = page.EbxDoEditPrices(webArgs);
						break;
					case "EbxDoChangeSslEwb":
						result = page.EbxDoChangeSslEwb(webArgs);
						break;
					case "EbxDoChangeIppUrl":
						result = page.EbxDoChangeIppUrl(webArgs);
						break;
					case "EbxDoChangeSerial":
						result = page.EbxDoChangeSerial(webArgs);
						break;
					case "EbxDoRemoveQueues":
						result = page.EbxDoRemoveQueues(webArgs);
						break;
					case "EbxUnsubscribeAll":
						result = page.EbxUnsubscribeAll(webArgs);
						break;
					case "EbxDoEnableQuotas":
						result = page.EbxDoEnableQuotas(webArgs);
						break;
					case "EbxDoImportRoles":
						result = page.EbxDoImportRoles(webArgs);
						break;
					case "EbxDoSwitchQuota":
						result = page.EbxDoSwitchQuota(webArgs);
						break;
					case "EbxGetReportUseNameForReportDevice":
						// This is the same direct configuration answer as in the Queue branch. It
						// uses the device setting key and lowercase text, and the Hp branch below
						// repeats it.
						result = new JObject { { "reportUseNameForReportDevice", App.Config.ReportUseNameForReportDevice.ToString().ToLower() } };
						break;
					case "EbxCopyDevice":
						result = page.EbxCopyDevice(webArgs);
						break;
					case "EbxDoChangeSslEwbSpecified":
						result = page.EbxDoChangeSslEwbSpecified(webArgs);
						break;
					case "EbxDoNotifyFailedJobs":
						result = page.EbxDoNotifyFailedJobs(webArgs);
						break;
					case "EbxDoChangeClientLocalHostname":
						result = page.EbxDoChangeClientLocalHostname(webArgs);
						break;
					case "EbxDoChangeClientLocalIpAddress":
						result = page.EbxDoChangeClientLocalIpAddress(webArgs);
						break;
					case "EbxDoChangeNameForReport":
						result = page.EbxDoChangeNameForReport(webArgs);
						break;
					case "EbxDoChangeLocation":
						result = page.EbxDoChangeLocation(webArgs);
						break;
					case "EbxDoSwitchInstantPrintAllow":
						result = page.EbxDoSwitchInstantPrintAllow(webArgs);
						break;
					case "EbxDoSearch":
						result = page.EbxDoSearch(webArgs);
						break;
				}
			}
			else if (query.StartsWith("Esf"))
			{
				// These are Esf device queries, mostly mirroring the Ebx set. They add handlers
				// for guest settings, anonymous use, print media sizes and app installation.
				var page = new AjaxEsfPage(session);
				switch (query)
				{
					case "EsfGetUniveralSets":
						result = page.EsfGetUniveralSets();
						break;
					case "EsfGetAll":
						result = page.EsfGetAll(webArgs);
						break;
					case "EsfDoSwitchLicense":
						result = page.EsfDoSwitchLicense(webArgs);
						break;
					case "EsfDoSwitchSetting":
						result = page.EsfDoSwitchSetting(webArgs);
						break;
					case "EsfDoGetResolvedIp":
						result = page.EsfDoGetResolvedIp(webArgs);
						break;
					case "EsfDoEditQuotaData":
						result = page.EsfDoEditQuotaData(webArgs);
						break;
					case "EsfDoChangeSetting":
						result = page.EsfDoChangeSetting(webArgs);
						break;
					case "EsfGetQueueList":
						result = page.EsfGetQueueList();
						break;
					case "EsfUnlockDevice":
						result = page.EsfUnlockDevice(webArgs);
						break;
					case "EsfDoChangeIpps":
						result = page.EsfDoChangeIpps(webArgs);
						break;
					case "EsfChangeVQueue":
						result = page.EsfChangeVQueue(webArgs);
						break;
					case "EsfDoEditPrices":
						result = page.EsfDoEditPrices(webArgs);
						break;
					case "EsfGetDevice":
						result = page.EsfGetDevice(webArgs);
						break;
					case "EsfAddDevice":
						result = page.EsfAddDevice(webArgs);
						break;
					case "EsfInstallApp":
						result = page.EsfInstallApp(webArgs);
						break;
					case "EsfCopyDevice":
						result = page.EsfCopyDevice(webArgs);
						break;
					case "EsfGetPrintMediaSizes":
						result = page.EsfGetPrintMediaSizes(webArgs);
						break;
					case "EsfDoNotifyFailedJobs":
						result = page.EsfDoNotifyFailedJobs(webArgs);
						break;
					case "EsfBatchChange":
						result = page.EsfBatchChange(webArgs);
						break;
					case "EsfDoAddQueues":
						result = page.EsfDoAddQueues(webArgs);
						break;
					case "EsfDoChangeSenderEmail":
						result = page.EsfDoChangeSenderEmail(webArgs);
						break;
					case "EsfDoChangeDescription":
						result = page.EsfDoChangeDescription(webArgs);
						break;
					case "EsfDoChangeCardProfile":
						result = page.EsfDoChangeCardProfile(webArgs);
						break;
					case "EsfDoChangeSerial":
						result = page.EsfDoChangeSerial(webArgs);
						break;
					case "EsfDoChangeIppUrl":
						result = page.EsfDoChangeIppUrl(webArgs);
						break;
					case "EsfDoSwitchAnonym":
						result = page.EsfDoSwitchAnonym(webArgs);
						break;
					case "EsfDoRemoveQueues":
						result = page.EsfDoRemoveQueues(webArgs);
						break;
					case "EsfDoEnableQuotas":
						result = page.EsfDoEnableQuotas(webArgs);
						break;
					case "EsfDoImportRoles":
						break;
					case "EsfDoSwitchQuota":
						result = page.EsfDoSwitchQuota(webArgs);
						break;
					case "EsfGetReportUseNameForReportDevice":
						// The device setting is returned as lowercase text under the key
						// reportUseNameForReportDevice, the same key the Ebx branch uses.
						result = new JObject { { "reportUseNameForReportDevice", App.Config.ReportUseNameForReportDevice.ToString().ToLower() } };
						break;
					case "EsfGetRecordUseDescriptionForDevice":
						result = new JObject { { "record_use_description_for_device", App.Config.ReportUseNameForReportDevice.ToString().ToLower() } };
						break;
					case "EsfDoChangeClientLocalIpAddress":
						result = page.EsfDoChangeClientLocalIpAddress(webArgs);
						break;
					case "EsfDoChangeClientLocalHostname":
						result = page.EsfDoChangeClientLocalHostname(webArgs);
						break;
					case "EsfDoChangeNameForReport":
						result = page.EsfDoChangeNameForReport(webArgs);
						break;
					case "EsfDoChangeGuestButtonText":
						result = page.EsfDoChangeGuestButtonText(webArgs);
						break;
					case "EsfDoChangeGuestUser":
						result = page.EsfDoChangeGuestUser(webArgs);
						break;
					case "EsfDoChangeLocation":
						result = page.EsfDoChangeLocation(webArgs);
						break;
					// Cloning guest settings is a single request; which devices it copies between
					// comes from webArgs.
					case "EsfDoCloneGuestSettings":
						result = page.EsfDoCloneGuestSettings(webArgs);
						break;
					case "EsfDoSearch":
						result = page.EsfDoSearch(webArgs);
						break;
				}
			}
			else if (query.StartsWith("Hp"))
			{
				// These are Hp device queries, covering configuration, login and card settings,
				// copy and scan defaults, sessions and remote logout.
				var page = new AjaxHpPage(session);
				switch (query)
				{
					case "HpGetUniversalSets":
						result = page.HpGetUniversalSets();
						break;
					case "HpDoChangeLocation":
						result = page.HpDoChangeLocation(webArgs);
						break;
					case "HpGetConfiguration":
						result = page.HpGetConfiguration(webArgs);
						break;
					case "HpDoChangeSmartOne":
						result = page.HpDoChangeSmartOne(webArgs);
						break;
					case "HpGetQueueList":
						result = page.HpGetQueueList();
						break;
					case "HpGetAll":
						result = page.HpGetAll(webArgs);
						break;
					// HpTest1 to HpTest25 and the two remote panel queries all call HpTest with
					// the query name, which is how that handler tells them apart. A name such as
					// HpTest26 has no case and returns null.
					case "HpTest1":
					case "HpTest2":
					case "HpTest3":
					case "HpTest4":
					case "HpTest5":
					case "HpTest6":
					case "HpTest7":
					case "HpTest8":
					case "HpTest9":
					case "HpTest10":
					case "HpTest11":
					case "HpTest12":
					case "HpTest13":
					case "HpTest14":
					case "HpTest15":
					case "HpTest16":
					case "HpTest17":
					case "HpTest18":
					case "HpTest19":
					case "HpTest20":
					case "HpTest21":
					case "HpTest22":
					case "HpTest23":
					case "HpTest24":
					case "HpTest25":
					case "HpRemotePanelScrollY":
					case "HpRemotePanelClick":
						result = page.HpTest(query, webArgs);
						break;
					case "HpDoChangePort":
						result = page.HpDoChangePort(webArgs);
						break;
					case "HpDoChangeIpps":
						result = page.HpDoChangeIpps(webArgs);
						break;
					case "HpUnlockDevice":
						result = page.HpUnlockDevice(webArgs);
						break;
					case "HpDoLogoutUser":
						result = page.HpDoLogoutUser(webArgs);
						break;
					case "HpGetDevice":
						result = page.HpGetDevice(webArgs);
						break;
					case "HpAddDevice":
						result = page.HpAddDevice(webArgs);
						break;
					case "HpBatchChange":
						result = page.HpBatchChange(webArgs);
						break;
					case "HpDoGetSerial":
						result = page.HpDoGetSerial(webArgs);
						break;
					case "HpDoAddQueues":
						result = page.HpDoAddQueues(webArgs);
						break;
					case "HpDoSwitchLicense":
						result = page.HpDoSwitchLicense(webArgs);
						break;
					case "HpDoSwitchSetting":
						result = page.HpDoSwitchSetting(webArgs);
						break;
					case "HpDoChangeSetting":
						result = page.HpDoChangeSetting(webArgs);
						break;
					case "HpDoChangePrintOverHttps":
						result = page.HpDoChangePrintOverHttps(webArgs);
						break;
					case "HpConfigureAutomatically":
						result = page.HpConfigureAutomatically(webArgs);
						break;
					case "HpDoChangeIppUrl":
						result = page.HpDoChangeIppUrl(webArgs);
						break;
					case "HpDoChangeSerial":
						result = page.HpDoChangeSerial(webArgs);
						break;
					case "HpDoRemoveQueues":
						result = page.HpDoRemoveQueues(webArgs);
						break;
					case "HpDoChangeDescription":
						result = page.HpDoChangeDescription(webArgs);
						break;
					case "HpDoChangeCredentials":
						result = page.HpDoChangeCredentials(webArgs);
						break;
					case "HpRemoveConfiguration":
						result = page.HpRemoveConfiguration(webArgs);
						break;
					case "HpDoChangePriceTable":
						result = page.HpDoChangePriceTable(webArgs);
						break;
					case "HpDoChangeCardProfile":
						result = page.HpDoChangeCardProfile(webArgs);
						break;
					// Clients send the label exactly as written here. It dispatches to
					// HpDoChangeNameForReport.
					case "HpDoChangNameForReport":
						result = page.HpDoChangeNameForReport(webArgs);
						break;
					// The label HpDoSwitchSettingLogin dispatches to HpDoSwitchLoginSetting.
					case "HpDoSwitchSettingLogin":
						result = page.HpDoSwitchLoginSetting(webArgs);
						break;
					case "HpDoGetLocation":
						result = page.HpDoGetLocation(webArgs);
						break;
					case "HpDoShowSession":
						result = page.HpDoShowSession(webArgs);
						break;
					case "HpDoRenewCardReaderRegistration":
						result = page.HpDoRenewCardReaderRegistration(webArgs);
						break;
					case "HpResetDeviceCopyDefaultOptions":
						result = page.HpResetDeviceCopyDefaultOptions(webArgs);
						break;
					case "HpGetReportUseNameForReportDevice":
						// This answers from configuration like the Ebx and Esf branches. The value
						// is lowercase text, not a JSON boolean.
						result = new JObject { { "reportUseNameForReportDevice", App.Config.ReportUseNameForReportDevice.ToString().ToLower() } };
						break;
					case "HpCopyDevice":
						result = page.HpCopyDevice(webArgs);
						break;
					case "HpResetDeviceScanDefaultBasicOptions":
						result = page.HpResetDeviceScanDefaultBasicOptions(webArgs);
						break;
					case "HpSaveDeviceScanDefaultBasicOptions":
						result = page.HpSaveDeviceScanDefaultBasicOptions(webArgs);
						break;
					case "HpSaveDeviceCopyDefaultOptions":
						result = page.HpSaveDeviceCopyDefaultOptions(webArgs);
						break;
					case "HpDoChangeLoginType":
						result = page.HpDoChangeLoginType(webArgs);
						break;
					case "HpDoChangeLoginMethodPriority":
						result = page.HpDoChangeLoginMethodPriority(webArgs);
						break;
					case "HpDoChangeCardAssignmentMethodPriority":
						result = page.HpDoChangeCardAssignmentMethodPriority(webArgs);
						break;
				}
			}
			else if (query.StartsWith("Netcard"))
			{
				// These are Netcard queries. NetcardGetAll is the only one that reads no request
				// arguments.
				var page = new AjaxNetcardPage(session);
				switch (query)
				{
					case "NetcardGetNetcard":
						result = page.NetcardGetNetcard(webArgs);
						break;
					case "NetcardCreateNetcard":
						result = page.NetcardCreateNetcard(webArgs);
						break;
					case "NetcardRemoveNetcard":
						result = page.NetcardRemoveNetcard(webArgs);
						break;
					case "NetcardGetAll":
						result = page.NetcardGetAll();
						break;
					case "NetcardChangeSetting":
						result = page.NetcardChangeSetting(webArgs);
						break;
				}
			}
			else if (query.StartsWith("MobilePrint"))
			{
				// Mobile print query names put an underscore and a second sub-prefix after
				// MobilePrint. The page exposes MobileRelease and MailPrint members, and each case
				// calls the handler on the member named in the query.
				var page = new AjaxMobilePrintPage(session);
				switch (query)
				{
					case "MobilePrint_MobileReleaseCreateMobileRelease":
						result = page.MobileRelease.CreateMobileRelease(webArgs);
						break;
					case "MobilePrint_MobileReleaseGetAllVirtualQueues":
						result = page.MobileRelease.GetAllVirtualQueues();
						break;
					case "MobilePrint_MobileReleaseRemoveMobileRelease":
						result = page.MobileRelease.RemoveMobileRelease(webArgs);
						break;
					case "MobilePrint_MobileReleaseChangeSetting":
						result = page.MobileRelease.ChangeSetting(webArgs);
						break;
					case "MobilePrint_MobileReleaseGetMobileRelease":
						result = page.MobileRelease.GetMobileRelease(webArgs);
						break;
					case "MobilePrint_MobileReleasePrintGenerate":
						result = page.MobileRelease.PrintGenerate(webArgs);
						break;
					case "MobilePrint_MobileReleaseGetAll":
						result = page.MobileRelease.GetAll();
						break;
					// The MailPrint handlers use short method names such as GetAll and GetOne.
					// Only the query name carries the full context.
					case "MobilePrint_MailPrintGetAll":
						result = page.MailPrint.GetAll();
						break;
					case "MobilePrint_MailPrintGetOne":
						result = page.MailPrint.GetOne(webArgs);
						break;
					case "MobilePrint_MailPrintCreateOne":
						result = page.MailPrint.CreateOne(webArgs);
						break;
					case "MobilePrint_MailPrintRemoveOne":
						result = page.MailPrint.RemoveOne(webArgs);
						break;
					case "MobilePrint_MailPrintDoChange":
						result = page.MailPrint.DoChange(webArgs);
						break;
					case "MobilePrint_MailPrintTestConnection":
						result = page.MailPrint.TestConnection(webArgs);
						break;
				}
			}
			else if (query.StartsWith("Activity"))
			{
				// These are activity log queries. Filter options take no arguments, while listing,
				// filtering and export read webArgs.
				var page = new AjaxActivityPage(session);
				switch (query)
				{
					case "ActivityGetAll":
						result = page.ActivityGetAll(webArgs);
						break;
					case "ActivityGetFilterOptions":
						result = page.ActivityGetFilterOptions();
						break;
					case "ActivityExport":
						result = page.ActivityExport(webArgs);
						break;
					case "ActivitySetFilter":
						result = page.ActivitySetFilter(webArgs);
						break;
				}
			}
			else if (query.StartsWith("Report"))
			{
				// These are report queries. Report-prefixed selection queries such as
				// ReportGetUsersForSelection land on this page rather than on AjaxGeneral, because
				// the prefix decides the page.
				var page = new AjaxReportPage(session);
				switch (query)
				{
					case "ReportAddReport":
						result = page.ReportAddReport(webArgs);
						break;
					case "ReportSaveChart":
						result = page.ReportSaveChart(webArgs);
						break;
					case "ReportChangeReport":
						result = page.ReportChangeReport(webArgs);
						break;
					case "ReportCopyReport":
						result = page.ReportCopyReport(webArgs);
						break;
					case "ReportRemoveReport":
						result = page.ReportRemoveReport(webArgs);
						break;
					case "ReportGetReport":
						result = page.ReportGetReport(webArgs);
						break;
					case "ReportGetAll":
						result = page.ReportGetAll();
						break;
					case "ReportGenerate":
						result = page.ReportGenerate(webArgs);
						break;
					case "ReportChangeReportFilter":
						result = page.ReportChangeReportFilter(webArgs);
						break;
					case "ReportGetUsersForSelection":
						result = page.ReportGetUsersForSelection(webArgs);
						break;
					case "ReportGetDepartmentsForSelection":
						result = page.ReportGetDepartmentsForSelection(webArgs);
						break;
					case "ReportGetProjectsForSelection":
						result = page.ReportGetProjectsForSelection(webArgs);
						break;
					case "ReportGetDevicesForSelection":
						result = page.ReportGetDevicesForSelection(webArgs);
						break;
					case "ReportGetAdditionalConfig":
						result = page.ReportGetAdditionalConfig(webArgs);
						break;
					case "ReportGetOptions":
						result = page.ReportGetOptions();
						break;
				}
			}
			else if (query.StartsWith("Setting"))
			{
				// This branch also receives every Settings-prefixed query, because Settings starts
				// with Setting. That is why names such as SettingsHpEnableServiceMode appear as
				// cases here.
				var page = new AjaxSettingPage(session);
				switch (query)
				{
					case "SettingGetAll":
						result = page.SettingGetAll(webArgs);
						break;
					case "SettingsGetHpDevicesForServiceMode":
						result = page.SettingsGetHpDevicesForServiceMode(webArgs);
						break;
					case "SettingsHpEnableServiceMode":
						result = page.SettingsHpEnableServiceMode(webArgs);
						break;
					case "SettingIsAllowedBackupSizeExceeded":
						result = page.SettingIsAllowedBackupSizeExceeded();
						break;
					case "SettingDoChangeLdapPassword":
						result = page.SettingDoChangeLdapPassword(webArgs);
						break;
					case "SettingPrinterDriverRefresh":
						result = page.SettingPrinterDriverRefresh();
						break;
					case "SettingDownloadIppInstaller":
						result = page.SettingDownloadIppInstaller(webArgs);
						break;
					case "SettingsHpDisableServiceMode":
						result = page.SettingsHpDisableServiceMode(webArgs);
						break;
					case "SettingGetDownloadFiles":
					// The download, restore and delete queries for backup files all return the
					// same SettingGetBackupsFiles result.
					case "SettingGetRestoreFiles":
					case "SettingGetDeleteFiles":
						result = page.SettingGetBackupsFiles();
						break;
					case "SettingDoPinUpdateAdNowStart":
						result = page.SettingDoPinUpdateAdNowStart(webArgs);
						break;
					case "SettingPrinterDriverDownload":
						result = page.SettingPrinterDriverDownload(webArgs);
						break;
					case "SettingsHpRemoteLogoutUser":
						result = page.SettingsHpRemoteLogoutUser(webArgs);
						break;
					case "SettingDoDbRecordsDownload":
						result = page.SettingDoDbRecordsDownload(webArgs);
						break;
					case "SettingDoChangeRecordPass1":
						result = page.SettingDoChangeRecordPass1(webArgs);
						break;
					case "SettingDoChangeRecordPass2":
						result = page.SettingDoChangeRecordPass2(webArgs);
						break;
					case "SettingDownloadAllLogfiles":
						result = page.SettingDownloadAllLogfiles(webArgs);
						break;
					case "SettingPrinterDriverRemove":
						result = page.SettingPrinterDriverRemove(webArgs);
						break;
					case "SettingGetExpertSettings":
						result = page.SettingGetExpertSettings(webArgs);
						break;
					case "SettingDoDbRecordsBackup":
						result = page.SettingDoDbRecordsBackup(webArgs);
						break;
					case "SettingDoDbRecordsDelete":
						result = page.SettingDoDbRecordsDelete(webArgs);
						break;
					case "SettingGetBackupFileName":
						result = page.SettingGetBackupFileName();
						break;
					case "SettingDoDbRecordsUpload":
						result = page.SettingDoDbRecordsUpload(webArgs);
						break;
					case "SettingDoChangeSmtpCreds":
						result = page.SettingDoChangeSmtpCreds(webArgs);
						break;
					case "SettingDoSwitchLicenseIc":
						result = page.SettingDoSwitchLicenseIc(webArgs);
						break;
					case "SettingDownloadPmLogfile":
						result = page.SettingDownloadPmLogfile(webArgs);
						break;
					case "SettingDoCardUpdateAdNow":
						result = page.SettingDoCardUpdateAdNow(webArgs);
						break;
					case "SettingUndoChangeRecords":
						result = page.SettingUndoChangeRecords(webArgs);
						break;
					case "SettingClientServerStats":
						result = page.SettingClientServerStats(webArgs);
						break;
					case "SettingDoDbBackup":
						result = page.SettingDoDbBackup(webArgs);
						break;
					case "SettingDoDbDelete":
						result = page.SettingDoDbDelete(webArgs);
						break;
					case "SettingDoDbUpload":
						result = page.SettingDoDbUpload(webArgs);
						break;
					case "SettingGetLogfile":
						result = page.SettingGetLogfile(webArgs);
						break;
					case "SettingDoDbDownload":
						result = page.SettingDoDbDownload(webArgs);
						break;
					case "SettingGetLanguages":
						result = page.SettingGetLanguages();
						break;
					case "SettingDoSaveRegKey":
						result = page.SettingDoSaveRegKey(webArgs);
						break;
					case "SettingGetTokenFile":
						result = page.SettingGetTokenFile(webArgs);
						break;
					case "SettingDoDbRecordsRestore":
						result = page.SettingDoDbRecordsRestore(webArgs);
						break;
					case "SettingLanguageFileCreate":
						result = page.SettingLanguageFileCreate(webArgs);
						break;
					case "SettingLanguageFileDelete":
						result = page.SettingLanguageFileDelete(webArgs);
						break;
					case "SettingLanguageFileUpload":
						result = page.SettingLanguageFileUpload(webArgs);
						break;
					case "SettingRemoveMailTemplate":
						result = page.SettingRemoveMailTemplate(webArgs);
						break;
					case "SettingGetMailTemplate":
						result = page.SettingGetMailTemplate(webArgs);
						break;
					case "SettingSetMailTemplate":
						result = page.SettingSetMailTemplate(webArgs);
						break;
					case "SettingSaveLicenseFile":
						result = page.SettingSaveLicenseFile(webArgs);
						break;
					case "SettingDoSwitchLicenseEbx":
						result = page.SettingDoSwitchLicenseEbx(webArgs);
						break;
					case "SettingDoSwitchLicenseEsf":
						result = page.SettingDoSwitchLicenseEsf(webArgs);
						break;
					case "SettingDoSwitchLicenseMfp":
						result = page.SettingDoSwitchLicenseMfp(webArgs);
						break;
					case "SettingDoChange":
						// SettingDoChange is the only Setting handler that is also handed the
						// session as an argument, although the page was already built with it.
						result = page.SettingDoChange(webArgs, session);
						break;
					case "SettingTrialPro":
						result = page.SettingTrialPro();
						break;
					case "SettingDoChangeExecUserPassword":
						result = page.SettingDoChangeExecUserPassword(webArgs);
						break;
					case "SettingDoCardUpdateAdNowStart":
						result = page.SettingDoCardUpdateAdNowStart(webArgs);
						break;
					case "SettingGetBackupRecordsFileName":
						result = page.SettingGetBackupRecordsFileName();
						break;
					case "SettingTestRadiusAuthentication":
						result = page.SettingTestRadiusAuthentication(webArgs);
						break;
					case "SettingDoEnableOfflineLicensing":
						result = page.SettingDoEnableOfflineLicensing(webArgs);
						break;
					case "SettingRemoveRecords":
						result = page.SettingRemoveRecords(webArgs);
						break;
					case "SettingDownloadLogfile":
						result = page.SettingDownloadLogfile(webArgs);
						break;
					case "SettingDownloadIppServerLogfile":
						result = page.SettingDownloadIppServerLogfile(webArgs);
						break;
					case "SettingGetClientConfiguration":
						result = page.SettingGetClientConfiguration(webArgs);
						break;
					case "SettingDoChangeRecords":
						result = page.SettingDoChangeRecords(webArgs);
						break;
					case "SettingAddNewClientConfiguration":
						result = page.SettingAddNewClientConfiguration(webArgs);
						break;
					case "SettingDeleteClientConfiguration":
						result = page.SettingDeleteClientConfiguration(webArgs);
						break;
					case "SettingChangeQueuesConfiguration":
						result = page.SettingChangeQueuesConfiguration(webArgs);
						break;
					case "SettingDownloadClient":
						result = page.SettingDownloadClient(webArgs);
						break;
					case "SettingDoPinUpdateAdNow":
						result = page.SettingDoPinUpdateAdNow(webArgs);
						break;
					case "SettingPrinterDriverAdd":
						result = page.SettingPrinterDriverAdd(webArgs);
						break;
					case "SettingGetDownloadRecordsFiles":
					// The three records-backup file queries likewise share one
					// SettingGetRecordsBackupsFiles result.
					case "SettingGetDeleteRecordsFiles":
					case "SettingGetRestoreRecordsFiles":
						result = page.SettingGetRecordsBackupsFiles();
						break;
					case "SettingDoShowCloudSubscriptionDetails":
						result = page.SettingDoShowCloudSubscriptionDetails();
						break;
					case "SettingDoAddTemporaryInstantPrintDuration":
						result = page.SettingDoAddTemporaryInstantPrintDuration(webArgs);
						break;
					case "SettingDoRemoveTemporaryInstantPrintDuration":
						result = page.SettingDoRemoveTemporaryInstantPrintDuration(webArgs);
						break;
					case "SettingDoDbRestore":
						result = page.SettingDoDbRestore(webArgs);
						break;
					// Azure AD token reset has a Start and a Now variant, each with its own
					// handler and both reading webArgs.
					case "SettingDoAzureAdResetAllTokensStart":
						result = page.SettingDoAzureAdResetAllTokensStart(webArgs);
						break;
					case "SettingTestEmail":
						result = page.SettingTestEmail(webArgs);
						break;
					case "SettingIppInstallerImportFileDownload":
						// The three IppInstaller queries keep the Setting prefix in their labels,
						// but the page methods they call have no Setting prefix.
						result = page.IppInstallerImportFileDownload(webArgs);
						break;
					case "SettingIppInstallerImportFileUpload":
						result = page.IppInstallerImportFileUpload(webArgs);
						break;
					case "SettingIppInstallerImportFileDelete":
						result = page.IppInstallerImportFileDelete(webArgs);
						break;
					case "SettingIsFileSizeExceededAllowed":
						result = page.SettingIsFileSizeExceededAllowed(webArgs);
						break;
					case "SettingIsAllowedRecordBackupSizeExceeded":
						result = page.SettingIsAllowedRecordBackupSizeExceeded();
						break;
					case "SettingIsRecordFileSizeExceededAllowed":
						result = page.SettingIsRecordFileSizeExceededAllowed(webArgs);
						break;
					case "SettingDoAzureAdResetAllTokensNow":
						result = page.SettingDoAzureAdResetAllTokensNow(webArgs);
						break;
				}
			}
			else if (query.StartsWith("Dashboard"))
			{
				// These are dashboard queries. The chart, health, error, upload summary and event
				// log removal handlers read no request arguments.
				var page = new AjaxDashboardPage(session);
				switch (query)
				{
					case "DashboardUserGetPagesPerUser":
						result = page.DashboardUserGetPagesPerUser(webArgs);
						break;
					case "DashboardDeviceGetPagesCount":
						result = page.DashboardDeviceGetPagesCount(webArgs);
						break;
					case "DashboardEventLogGetAllForTimeFrame":
						result = page.DashboardEventLogGetAllForTimeFrame(webArgs);
						break;
					case "DashboardEventLogChangeCleanerTime":
						result = page.DashboardEventLogChangeCleanerTime(webArgs);
						break;
					case "DashboardEventLogRemove":
						result = page.DashboardEventLogRemove();
						break;
					case "DashboardDeviceHealthGetAll":
						result = page.DashboardDeviceHealthGetAll();
						break;
					case "DashboardGetShowError":
						result = page.DashboardGetShowError();
						break;
					case "DashboardGetUploadSummary":
						result = page.DashboardGetUploadSummary();
						break;
					case "DashboardGetStatsForCharts":
						result = page.DashboardGetStatsForCharts();
						break;
					case "DashboardUserGetUploadJobSizePerUser":
						result = page.DashboardUserGetUploadJobSizePerUser(webArgs);
						break;
				}
			}
			else if (query.StartsWith("Rules"))
			{
				// These are rule queries. RulesGetScript and RulesGenerateScript read no
				// arguments, while rule edits, priority changes and script activation read
				// webArgs.
				var page = new AjaxRulesPage(session);
				switch (query)
				{
					case "RulesGetRule":
						result = page.RulesGetRule(webArgs);
						break;
					case "RulesGetScript":
						result = page.RulesGetScript();
						break;
					case "RulesGetAll":
						result = page.RulesGetAll(webArgs);
						break;
					case "RulesSaveScript":
						result = page.RulesSaveScript(webArgs);
						break;
					case "RulesToggleWizard":
						result = page.RulesToggleWizard(webArgs);
						break;
					case "RulesAddRule":
						result = page.RulesAddRule(webArgs);
						break;
					case "RulesGenerateScript":
						result = page.RulesGenerateScript();
						break;
					case "RulesActivateScript":
						result = page.RulesActivateScript(webArgs);
						break;
					case "RulesDeleteRules":
						result = page.RulesDeleteRules(webArgs);
						break;
					case "RulesChangePriority":
						result = page.RulesChangePriority(webArgs);
						break;
					case "RulesDoChange":
						result = page.RulesDoChange(webArgs);
						break;
				}
			}
			else if (query.StartsWith("Schedules"))
			{
				// These are scheduled task queries. Only SchedulesGetAllTasks reads no arguments,
				// and SchedulesExecuteTask runs a task from this request.
				var page = new AjaxSchedulesPage(session);
				switch (query)
				{
					case "SchedulesGetAllTasks":
						result = page.SchedulesGetAllTasks();
						break;
					case "SchedulesGetTaskData":
						result = page.SchedulesGetTaskData(webArgs);
						break;
					case "SchedulesAddScheduleTask":
						result = page.SchedulesAddScheduleTask(webArgs);
						break;
					case "SchedulesRemoveTask":
						result = page.SchedulesRemoveTask(webArgs);
						break;
					case "SchedulesChangeSetting":
						result = page.SchedulesChangeSetting(webArgs);
						break;
					case "SchedulesExecuteTask":
						result = page.SchedulesExecuteTask(webArgs);
						break;
				}
			}
			else if (query.StartsWith("Card"))
			{
				// These are card profile queries. CardGetAll is the only one without arguments.
				var page = new AjaxCardPage(session);
				switch (query)
				{
					case "CardGetAll":
						result = page.CardGetAll();
						break;
					case "CardGetCard":
						result = page.CardGetCard(webArgs);
						break;
					case "CardRemoveProfile":
						result = page.CardRemoveProfile(webArgs);
						break;
					case "CardChangeSetting":
						result = page.CardChangeSetting(webArgs);
						break;
					case "CardGetDevices":
						result = page.CardGetDevices(webArgs);
						break;
					case "CardCreateProfile":
						result = page.CardCreateProfile(webArgs);
						break;
					case "CardMakeTest":
						result = page.CardMakeTest(webArgs);
						break;
				}
			}
			else if (query.StartsWith("DalvoVia"))
			{
				// These are DalvoVia terminal queries, including batch changes and a reboot
				// request sent for the terminal named in webArgs.
				var page = new AjaxDalvoViaPage(session);
				switch (query)
				{
					case "DalvoViaGetAll":
						result = page.DalvoViaGetAll(webArgs);
						break;
					case "DalvoViaGetDalvoVia":
						result = page.DalvoViaGetDalvoVia(webArgs);
						break;
					case "DalvoViaCreateDalvoVia":
						result = page.DalvoViaCreateDalvoVia(webArgs);
						break;
					case "DalvoViaRemoveDalvoVia":
						result = page.DalvoViaRemoveDalvoVia(webArgs);
						break;
					case "DalvoViaChangeSetting":
						result = page.DalvoViaChangeSetting(webArgs);
						break;
					case "DalvoViaRebootTerminal":
						result = page.DalvoViaRebootTerminal(webArgs);
						break;
					case "DalvoViaDoBatchChangeDalvoVia":
						result = page.DalvoViaDoBatchChangeDalvoVia(webArgs);
						break;
					case "DalvoViaGetUniversalSets":
						result = page.DalvoViaGetUniversalSets();
						break;
				}
			}
			else if (query.StartsWith("LoadUp"))
			{
				// These are LoadUp queries, including collector handling and cloning of receipt
				// settings.
				var page = new AjaxLoadUpPage(session);
				switch (query)
				{
					case "LoadUpGetAll":
						result = page.LoadUpGetAll();
						break;
					case "LoadUpGetLoadUp":
						result = page.LoadUpGetLoadUp(webArgs);
						break;
					case "LoadUpCreateLoadUp":
						result = page.LoadUpCreateLoadUp(webArgs);
						break;
					case "LoadUpRemoveLoadUp":
						result = page.LoadUpRemoveLoadUp(webArgs);
						break;
					case "LoadUpAddCollector":
						result = page.LoadUpAddCollector(webArgs);
						break;
					case "LoadUpGetCollector":
						result = page.LoadUpGetCollector(webArgs);
						break;
					case "LoadUpChangeSetting":
						result = page.LoadUpChangeSetting(webArgs);
						break;
					case "LoadUpCloneReceiptSettings":
						result = page.LoadUpCloneReceiptSettings(webArgs);
						break;
				}
			}
			else if (query.StartsWith("SmartOne"))
			{
				// These are SmartOne terminal queries. Hp devices change their SmartOne link
				// through HpDoChangeSmartOne in the Hp branch, not here.
				var page = new AjaxSmartOnePage(session);
				switch (query)
				{
					case "SmartOneGetAll":
						result = page.SmartOneGetAll(webArgs);
						break;
					case "SmartOneGetSmartOne":
						result = page.SmartOneGetSmartOne(webArgs);
						break;
					case "SmartOneCreateSmartOne":
						result = page.SmartOneCreateSmartOne(webArgs);
						break;
					case "SmartOneRemoveSmartOne":
						result = page.SmartOneRemoveSmartOne(webArgs);
						break;
					case "SmartOneChangeSetting":
						result = page.SmartOneChangeSetting(webArgs);
						break;
					case "SmartOneDoEjectCard":
						result = page.SmartOneDoEjectCard(webArgs);
						break;
					case "SmartOneDoChangeSsl":
						result = page.SmartOneDoChangeSsl(webArgs);
						break;
					case "SmartOneGetCardAndCurrentAction":
						result = page.SmartOneGetCardAndCurrentAction(webArgs);
						break;
					case "SmartOneDoChangePort":
						result = page.SmartOneDoChangePort(webArgs);
						break;
					case "SmartOneDoBatchChangeSmartOne":
						result = page.SmartOneDoBatchChangeSmartOne(webArgs);
						break;
					case "SmartOneLogoutTerminal":
						result = page.SmartOneLogoutTerminal(webArgs);
						break;
					case "SmartOneGetUniversalSets":
						result = page.SmartOneGetUniversalSets();
						break;
					case "SmartOneDoChangeCredentials":
						result = page.SmartOneDoChangeCredentials(webArgs);
						break;
				}
			}
			else if (query.StartsWith("SnmpTable"))
			{
				// These are SNMP table queries. The label SnmpTableExport dispatches to a page
				// method named Export, and collection import and export are separate cases.
				var page = new AjaxSnmpTablePage(session);
				switch (query)
				{
					case "SnmpTableGetAll":
						result = page.SnmpTableGetAll();
						break;
					case "SnmpTableGetSnmpTable":
						result = page.SnmpTableGetSnmpTable(webArgs);
						break;
					case "SnmpTableAddSnmpTable":
						result = page.SnmpTableAddSnmpTable(webArgs);
						break;
					case "SnmpTableRemoveSnmpTable":
						result = page.SnmpTableRemoveSnmpTable(webArgs);
						break;
					case "SnmpTableChangeSetting":
						result = page.SnmpTableChangeSetting(webArgs);
						break;
					case "SnmpTableExport":
						result = page.Export(webArgs);
						break;
					case "SnmpTableGetAllTableNames":
						result = page.SnmpTableGetAllTableNames();
						break;
					case "SnmpTableImportXMLSnmpTable":
						result = page.SnmpTableImportXMLSnmpTable(webArgs);
						break;
					case "SnmpTableImportSnmpCollection":
						result = page.SnmpTableImportSnmpCollection(webArgs);
						break;
					case "SnmpTableExportSnmpCollection":
						result = page.SnmpTableExportSnmpCollection(webArgs);
						break;
				}
			}
			else if (query.StartsWith("PriceTable"))
			{
				// These are price table queries. PriceTablesGetAll also starts with PriceTable and
				// so lands in this branch.
				var page = new AjaxPriceTablesPage(session);
				switch (query)
				{
					case "PriceTableGetPriceTable":
						result = page.PriceTableGetPriceTable(webArgs);
						break;
					case "PriceTableAddPriceTable":
						result = page.PriceTableAddPriceTable(webArgs);
						break;
					case "PriceTableRemovePriceTable":
						result = page.PriceTableRemovePriceTable(webArgs);
						break;
					case "PriceTablesGetAll":
						result = page.PriceTablesGetAll();
						break;
					case "PriceTableChangeSetting":
						result = page.PriceTableChangeSetting(webArgs);
						break;
				}
			}
			else if (query.StartsWith("Special"))
			{
				if (query == "SpecialToggleDevelopmentMode")
				{
					// This flips DevelopmentMode on the shared App.Config, so two calls restore
					// the starting value. The response reports the value after the flip, and any
					// other Special name returns null.
					App.Config.DevelopmentMode = !App.Config.DevelopmentMode;
					result = new JObject { { "developmentMode", App.Config.DevelopmentMode } };
				}
			}

			// A null result can mean a denied permission check, an unmatched prefix or query name,
			// or a DevelopmentTest number other than the three handled ones.
			return result;
		}

		#endregion
	}

}
