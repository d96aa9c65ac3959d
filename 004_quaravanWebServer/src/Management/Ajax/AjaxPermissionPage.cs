/*
 * Answers the management permission page's AJAX calls by turning request arguments into reads and
 * writes on stored permissions and returning JObject responses. Permissions come in four types:
 * Direct, tied to queues, and Ebx, Esf and Hp, tied to devices. The "left" side lists the queues
 * or devices that already have permissions, and the "right" side lists the users, departments, AD
 * groups and Entra ID groups granted on the selected left entry, along with its default
 * permission. Every public method catches any exception, logs it and returns
 * WebTools.CreateErrorJson with the message. Methods that add, change or remove permissions pass
 * the session's execUser as the actor, and most then call
 * AzureAdAuthentication.CheckAndSetEntraIdGroupsActive(true).
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.App.SecurityGroups;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using System;
using System.Collections.Generic;
using System.Linq;

namespace quaravan.WebServer.Management.Ajax
{
	/// <summary>
	/// Handles one management session. Its only state is execUser, which is fixed at construction,
	/// so each method depends only on its own arguments and the database.
	/// </summary>
	sealed class AjaxPermissionPage
	{
		/// <summary>
		/// Actor label in the form "user - address". It is passed to every PermissionFactory
		/// create, update and delete call and appears in the error logs for unknown ids.
		/// </summary>
		private string execUser = string.Empty;

		public AjaxPermissionPage(ManagementSession session)
		{
			// Built once from the session, so every write made through this instance is attributed
			// to the same user and remote address.
			execUser = $"{session.ExecUser} - {session.RemoteAddress}";
		}

		/// <summary>
		/// Builds the left list for a tab. GetUsed*Distinct supplies the ids of the queues or
		/// devices referenced by at least one permission, and GetAllForOIDs loads those entities.
		/// The Direct tab fills "queues" with oid, monitor host name and name, while the Ebx, Esf
		/// and Hp tabs fill "devices" with oid, "ip" and "desc". A tab type outside these four gets
		/// an empty object.
		/// </summary>
		public JObject PermissionGetLeftList(WebRequestArguments args)
		{
			var language = Core.App.Config.Language;

			try
			{
				// PermissionType.Direct is passed as the fallback tab type. An unknown type falls
				// through every branch and returns an empty object.
				var type = EnumUtil.Parse<PermissionType>(args.GetStringValue("tabType"), PermissionType.Direct);
				var result = new JObject();

				if (type == PermissionType.Direct)
				{
					// The used ids come from the permission table, so a queue appears here only
					// after something has been granted on it.
					var usedOids = DataBase.PermissionFactory.GetUsedQueuesDistinct();
					// All monitors are loaded once so each queue's monitor is found in memory
					// instead of by one query per queue.
					var monitors = DataBase.MonitorFactory.GetAll();
					var queus = new JArray();

					foreach (var queue in DataBase.QueueFactory.GetAllForOIDs(usedOids))
					{
						var monitor = string.Empty;

						// When the queue has no monitor id, or the id matches no loaded monitor,
						// "monitor" stays an empty string and is not omitted.
						if (!queue.MonitorID.IsNull)
						{
							var monitorObject = monitors.Find(m => m.Oid.Equals(queue.MonitorID));

							if (monitorObject != null)
							{
								monitor = monitorObject.HostName;
							}
						}

						queus.Add(new JObject()
						{
							{ "oid", $"{queue.Oid}" },
							{ "monitor", monitor },
							{ "name", queue.Name }
						});
					}

					result.Add("queues", queus);
				}
				else if (type == PermissionType.Ebx)
				{
					// For this device tab and the two below, "ip" carries UniqueIdentifier and not
					// IpAddress. PermissionGetHpList, by contrast, fills "ip" from IpAddress.
					var usedOids = DataBase.PermissionFactory.GetUsedDevicesDistinct();

					result.Add("devices", new JArray(DataBase.DeviceFactory.GetAllForOIDs(usedOids)
						.Select(device => new JObject()
						{
							{ "oid", $"{device.Oid}" },
							{ "ip", device.UniqueIdentifier },
							{ "desc", device.Description }
						})));
				}
				else if (type == PermissionType.Esf)
				{
					// Same shape as the Ebx branch, but the used ids come from the Esf permission
					// set.
					var usedOids = DataBase.PermissionFactory.GetUsedEsfDevicesDistinct();

					result.Add("devices", new JArray(DataBase.DeviceFactory.GetAllForOIDs(usedOids)
						.Select(device => new JObject()
						{
							{ "oid", $"{device.Oid}" },
							{ "ip", device.UniqueIdentifier },
							{ "desc", device.Description }
						})));
				}
				else if (type == PermissionType.Hp)
				{
					// Same shape as the Ebx branch, but the used ids come from the Hp permission
					// set.
					var usedOids = DataBase.PermissionFactory.GetUsedHpDevicesDistinct();

					result.Add("devices", new JArray(DataBase.DeviceFactory.GetAllForOIDs(usedOids)
						.Select(device => new JObject()
						{
							{ "oid", $"{device.Oid}" },
							{ "ip", device.UniqueIdentifier },
							{ "desc", device.Description }
						})));
				}

				return result;
			}
			catch (Exception ex)
			{
				// Errors from the database or from enum parsing end up here. The caller receives
				// an error object instead of "queues" or "devices".
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Builds the right list for one left entry. It loads every permission for leftOid under
		/// the tab's type and sorts them by content type into department, group, Entra ID group and
		/// user arrays, plus the oid of the default permission. In each row, "oid" is the
		/// permission's own oid, so a row can be passed back to PermissionGetPermissions,
		/// PermissionSetPermissions or PermissionRemovePermissions. "id" is the department or user
		/// oid.
		/// </summary>
		public JObject PermissionGetRightList(WebRequestArguments args)
		{
			var language = Core.App.Config.Language;

			try
			{
				var leftOID = args.GetStringValue("leftOid");
				var type = EnumUtil.Parse<PermissionType>(args.GetStringValue("tabType"), PermissionType.Direct);
				var perms = new List<IPermission>();

				// A tab type outside the four leaves perms empty. The response then has four empty
				// arrays and an empty default_oid.
				if (type == PermissionType.Direct)
				{
					perms = DataBase.PermissionFactory.GetAllForQueue(DataBase.Oid.Parse(leftOID));
				}
				else if (type == PermissionType.Ebx)
				{
					perms = DataBase.PermissionFactory.GetAllForEbx(DataBase.Oid.Parse(leftOID));
				}
				else if (type == PermissionType.Esf)
				{
					perms = DataBase.PermissionFactory.GetAllForEsf(DataBase.Oid.Parse(leftOID));
				}
				else if (type == PermissionType.Hp)
				{
					perms = DataBase.PermissionFactory.GetAllForHp(DataBase.Oid.Parse(leftOID));
				}

				// If several Default permissions come back, the last one in the loop wins.
				OID defaultOid = null;
				var groups = new JArray();
				var groupsEntraId = new JArray();
				var deps = new JArray();
				var users = new JArray();
				var depOids = new List<OID>();
				// These maps go from department or user id to permission oid. Names are fetched
				// later in one batch query, and each row's "oid" is then looked up here by entity
				// id.
				var depPermOids = new Map<OID, OID>();
				var userOids = new List<OID>();
				var userPermOids = new Map<OID, OID>();
				// SortedList keyed by lowercased name makes the group rows come out in
				// case-insensitive alphabetical order. SortedList.Add throws on a duplicate key,
				// so two groups whose names differ only by case turn the whole response into an
				// error object.
				SortedList<string, JObject> groupsSortedList = new SortedList<string, JObject>();
				SortedList<string, JObject> groupsEntraIdSortedList = new SortedList<string, JObject>();

				foreach (var perm in perms)
				{
					if (perm.ContentType == PermContentType.Default)
					{
						defaultOid = perm.Oid;
					}
					else if (perm.ContentType == PermContentType.Group && perm.GroupDomainGuid != null)
					{
						// The AD group is resolved by domain guid for its current name, long name
						// and guid. If the lookup returns null, the permission is left out of the
						// response.
						var secGroup = new ActiveDirectoryGroups().GetFor(perm.GroupDomainGuid);

						if (secGroup != null)
						{
							groupsSortedList.Add(perm.Group.ToLower(), new JObject()
							{
								{ "oid", $"{perm.Oid}" },
								{ "name", secGroup.Name },
								{ "long_name", secGroup.LongName },
								{ "guid", $"{secGroup.DomainGuid}" }
							});
						}
					}
					else if (perm.ContentType == PermContentType.Group_Entra_Id)
					{
						// The sort key is the lowercased display name. A duplicate display name
						// throws in the same way as the AD groups above.
						groupsEntraIdSortedList.Add(perm.GroupEntraIdDiplayName.ToLower(), new JObject()
						{
							{ "oid", $"{perm.Oid}" },
							{ "name", perm.GroupEntraIdDiplayName },
							{ "long_name", perm.GroupEntraIdDomainHrn },
							{ "object_id_with_domain", $"{perm.GroupEntraIdObjectId}@{perm.GroupEntraIdDomain}" }
						});
					}
					else if (perm.ContentType == PermContentType.Department && !perm.DepartmentID.IsNull)
					{
						depOids.Add(perm.DepartmentID);
						depPermOids.Add(perm.DepartmentID, perm.Oid);
					}
					else if (perm.ContentType == PermContentType.User && !perm.UserID.IsNull)
					{
						userOids.Add(perm.UserID);
						userPermOids.Add(perm.UserID, perm.Oid);
					}
				}

				// The sorted lists' values are copied in key order into the JArrays that go into
				// the response.
				foreach (var list in groupsSortedList.Values)
				{
					groups.Add(list);
				}

				foreach (var list in groupsEntraIdSortedList.Values)
				{
					groupsEntraId.Add(list);
				}

				// Only departments that GetAllForOIDs returns produce rows, so an id that no
				// longer exists drops out silently. The row order follows the factory's result.
				foreach (var dep in DataBase.DepartmentFactory.GetAllForOIDs(depOids))
				{
					deps.Add(new JObject()
					{
						{ "oid", $"{depPermOids[dep.Oid]}" },
						{ "id", $"{dep.Oid}" },
						{ "name", dep.Name }
					});
				}

				// Users are handled like departments. Both "name" and "fullname" are sent, and the
				// caller chooses which one to show.
				foreach (var user in DataBase.UserFactory.GetAllForOIDs(userOids))
				{
					users.Add(new JObject()
					{
						{ "oid", $"{userPermOids[user.Oid]}" },
						{ "id", $"{user.Oid}" },
						{ "name", user.Name },
						{ "fullname", user.Fullname }
					});
				}

				return new JObject()
				{
					{ "deps", deps },
					{ "groups", groups },
					{ "groups_entra_id", groupsEntraId },
					{ "users", users },
					{ "default_oid", defaultOid == null || defaultOid.IsNull ? string.Empty : $"{defaultOid}" }
				};
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Returns the default (everyone) permission for a left entry, creating it when none exists
		/// yet, so this read also writes. With an empty leftOid it uses the type-wide "all"
		/// default. Otherwise it uses the default for that queue or device. The response holds
		/// "oid", "perms" and two captions: caption1 names the entry, and caption2 is always the
		/// all-users caption.
		/// </summary>
		public JObject PermissionGetDefaultPermissions(WebRequestArguments args)
		{
			var language = Core.App.Config.Language;

			try
			{
				var leftOID = args.GetStringValue("leftOid");
				var type = EnumUtil.Parse<PermissionType>(args.GetStringValue("tabType"), PermissionType.Direct);
				var result = new JObject();

				var viewName = string.Empty;
				var rightHeader = string.Empty;

				if (type == PermissionType.Direct)
				{
					rightHeader = Text.GetText("permission.caption.all.users", language);

					IPermission perm;

					// An empty leftOid selects the default that covers every queue, not the
					// default of one queue.
					if (string.IsNullOrEmpty(leftOID))
					{
						viewName = Text.GetText("permission.caption.all.queues", language);

						// Find first and create only on a miss, so repeated calls reuse one stored
						// default instead of adding another each time.
						perm = DataBase.PermissionFactory.FindDefaultAllDirect();

						if (perm == null)
							perm = DataBase.PermissionFactory.CreateDefaultAllDirect(execUser);
					}
					else
					{
						// The queue is used without a null check. If leftOid matches no queue,
						// reading queue.Name throws and the catch returns an error object.
						var queue = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(leftOID));
						viewName = string.Format(Text.GetText("permission.caption.for.queue", language), queue.Name);

						perm = DataBase.PermissionFactory.FindDefaultDirect(queue);

						if (perm == null)
							perm = DataBase.PermissionFactory.CreateDefaultDirect(execUser, queue);
					}

					// Direct permissions expose only the print and color flags. The three device
					// types below serialize their whole permission object with AsJson.
					result.Add("oid", $"{perm.Oid}");
					result.Add("perms", new JObject()
					{
						{ "print", perm.DirectPermsOrNull.Print },
						{ "color", perm.DirectPermsOrNull.Color }
					});
				}
				else if (type == PermissionType.Ebx)
				{
					rightHeader = Text.GetText("permission.caption.all.users", language);

					IPermission perm;

					if (string.IsNullOrEmpty(leftOID))
					{
						viewName = Text.GetText("permission.caption.all.devices", language);

						perm = DataBase.PermissionFactory.FindDefaultAllEbx();

						if (perm == null)
							perm = DataBase.PermissionFactory.CreateDefaultAllEbx(execUser);
					}
					else
					{
						var device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(leftOID));
						// Ebx and Esf captions show the device's UniqueIdentifier, while the Hp
						// caption below shows its IpAddress.
						viewName = string.Format(Text.GetText("permission.caption.for.device", language), device.UniqueIdentifier);

						perm = DataBase.PermissionFactory.FindDefaultEbx(device);

						if (perm == null)
							perm = DataBase.PermissionFactory.CreateDefaultEbx(execUser, device);
					}

					result.Add("oid", $"{perm.Oid}");
					result.Add("perms", perm.EbxPermsOrNull.AsJson());
				}
				else if (type == PermissionType.Esf)
				{
					rightHeader = Text.GetText("permission.caption.all.users", language);

					IPermission perm;

					if (string.IsNullOrEmpty(leftOID))
					{
						viewName = Text.GetText("permission.caption.all.esf.devices", language);

						perm = DataBase.PermissionFactory.FindDefaultAllEsf();

						if (perm == null)
							perm = DataBase.PermissionFactory.CreateDefaultAllEsf(execUser);
					}
					else
					{
						var device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(leftOID));
						viewName = string.Format(Text.GetText("permission.caption.for.esf.device", language), device.UniqueIdentifier);

						perm = DataBase.PermissionFactory.FindDefaultEsf(device);

						if (perm == null)
							perm = DataBase.PermissionFactory.CreateDefaultEsf(execUser, device);
					}

					result.Add("oid", $"{perm.Oid}");
					result.Add("perms", perm.EsfPermsOrNull.AsJson());
				}
				else if (type == PermissionType.Hp)
				{
					rightHeader = Text.GetText("permission.caption.all.users", language);

					IPermission perm;

					if (string.IsNullOrEmpty(leftOID))
					{
						viewName = Text.GetText("permission.caption.all.hp.devices", language);

						perm = DataBase.PermissionFactory.FindDefaultAllHp();

						if (perm == null)
							perm = DataBase.PermissionFactory.CreateDefaultAllHp(execUser);
					}
					else
					{
						var device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(leftOID));
						viewName = string.Format(Text.GetText("permission.caption.for.hp.device", language), device.IpAddress);

						perm = DataBase.PermissionFactory.FindDefaultHp(device);

						if (perm == null)
							perm = DataBase.PermissionFactory.CreateDefaultHp(execUser, device);
					}

					result.Add("oid", $"{perm.Oid}");
					result.Add("perms", perm.HpPermsOrNull.AsJson());
				}

				// The captions are added after the branches, so a tab type outside the four still
				// returns caption1 and caption2, both empty, with no "oid" or "perms".
				result.Add("caption1", viewName);
				result.Add("caption2", rightHeader);

				return result;
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Loads one permission by its oid and describes it. "perms" holds its flags, caption1
		/// names its queue or device, or the "all" caption when it is tied to none, and caption2
		/// names who it is granted to. An empty oid and an oid that finds nothing both lead to the
		/// same "unknown permission id" error.
		/// </summary>
		public JObject PermissionGetPermissions(WebRequestArguments args)
		{
			var language = Core.App.Config.Language;

			try
			{
				var oid = args.GetStringValue("oid");

				if (!string.IsNullOrEmpty(oid))
				{
					var perm = DataBase.PermissionFactory.FindByOID(DataBase.Oid.Parse(oid));

					if (perm != null)
					{
						var result = new JObject();
						result.Add("oid", $"{perm.Oid}");

						// perms of left list

						var viewName = string.Empty;

						// The branch is chosen by the stored permission's own type, not by a tab
						// argument from the request.
						if (perm.Type == PermissionType.Direct)
						{
							result.Add("perms", new JObject()
							{
								{ "print", perm.DirectPermsOrNull.Print },
								{ "color", perm.DirectPermsOrNull.Color }
							});

							// A null QueueID means the permission applies to all queues. A QueueID
							// whose queue no longer exists leaves caption1 empty.
							if (perm.DirectPermsOrNull == null || perm.DirectPermsOrNull.QueueID.IsNull)
							{
								viewName = Text.GetText("permission.caption.all.queues", language);
							}
							else
							{
								var queue = DataBase.QueueFactory.FindByOID(perm.DirectPermsOrNull.QueueID);

								if (queue != null)
								{
									viewName = string.Format(Text.GetText("permission.caption.for.queue", language), queue.Name);
								}
							}
						}
						else if (perm.Type == PermissionType.Ebx)
						{
							result.Add("perms", perm.EbxPermsOrNull.AsJson());

							// The device branches follow the same rule. A null DeviceID gives the
							// matching "all" caption, and a missing device leaves caption1 empty.
							if (perm.EbxPermsOrNull == null || perm.EbxPermsOrNull.DeviceID.IsNull)
							{
								viewName = Text.GetText("permission.caption.all.devices", language);
							}
							else
							{
								var device = DataBase.DeviceFactory.FindByOID(perm.EbxPermsOrNull.DeviceID);

								if (device != null)
								{
									viewName = string.Format(Text.GetText("permission.caption.for.device", language), device.UniqueIdentifier);
								}
							}
						}
						else if (perm.Type == PermissionType.Esf)
						{
							result.Add("perms", perm.EsfPermsOrNull.AsJson());

							if (perm.EsfPermsOrNull == null || perm.EsfPermsOrNull.DeviceID.IsNull)
							{
								viewName = Text.GetText("permission.caption.all.esf.devices", language);
							}
							else
							{
								var device = DataBase.DeviceFactory.FindByOID(perm.EsfPermsOrNull.DeviceID);

								if (device != null)
								{
									viewName = string.Format(Text.GetText("permission.caption.for.esf.device", language), device.UniqueIdentifier);
								}
							}
						}
						else if (perm.Type == PermissionType.Hp)
						{
							result.Add("perms", perm.HpPermsOrNull.AsJson());

							if (perm.HpPermsOrNull == null || perm.HpPermsOrNull.DeviceID.IsNull)
							{
								viewName = Text.GetText("permission.caption.all.hp.devices", language);
							}
							else
							{
								var device = DataBase.DeviceFactory.FindByOID(perm.HpPermsOrNull.DeviceID);

								if (device != null)
								{
									viewName = string.Format(Text.GetText("permission.caption.for.hp.device", language), device.IpAddress);
								}
							}
						}
						else
						{
							// An unrecognized type still returns "perms" as an empty object, so
							// the response keeps the same keys.
							result.Add("perms", new JObject());
						}

						// perms of right list

						var contentType = string.Empty;

						// Group_Entra_Id has no case here, so caption2 is an empty string for
						// Entra ID group permissions.
						switch (perm.ContentType)
						{
							case PermContentType.User:

								var user = DataBase.UserFactory.FindByOID(perm.UserID);

								if (user != null)
								{
									// Uses the full name when there is one and falls back to the
									// login name when Fullname is null or empty.
									contentType = string.Format(Text.GetText("permission.caption.for.user", language),
										string.IsNullOrEmpty(user.Fullname) ? user.Name : user.Fullname);
								}

								break;

							case PermContentType.Department:

								var department = DataBase.DepartmentFactory.FindByOID(perm.DepartmentID);

								if (department != null)
								{
									contentType = string.Format(Text.GetText("permission.caption.for.depart", language), department.Name);
								}

								break;

							case PermContentType.Group:
								// Group captions use the group name stored on the permission,
								// without a directory lookup.
								contentType = string.Format(Text.GetText("permission.caption.for.group", language), perm.Group);

								break;

							case PermContentType.Default:
								contentType = Text.GetText("permission.caption.all.users", language);

								break;
						}

						result.Add("caption1", viewName);
						result.Add("caption2", contentType);

						return result;
					}
				}

				// Reached when the oid is empty or matches no permission. Both cases are logged
				// with the actor and return the same error text.
				Logger.Management().Error($"[{execUser}] unknown permission BsonId '{oid}'");
				return WebTools.CreateErrorJson("unknown permission id");
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Queues of type Direct or IppDirect that have no permission yet, offered for adding. When
		/// there are none, the response carries a localized message under "none" instead of
		/// "queues", and the page tells the two apart by key.
		/// </summary>
		public JObject PermissionGetDirectList()
		{
			var language = Core.App.Config.Language;

			try
			{
				var usedOids = DataBase.PermissionFactory.GetUsedQueuesDistinct();
				var monitors = DataBase.MonitorFactory.GetAll();
				var list = new JArray();

				// Only Direct and IppDirect queues can be offered. A queue whose oid is already in
				// the used set is skipped, so only queues without any permission are listed.
				foreach (var queue in DataBase.QueueFactory.GetAllForTypes(new QueueType[] { QueueType.Direct, QueueType.IppDirect }))
				{
					if (usedOids.Contains(queue.Oid))
						continue;

					var monitor = string.Empty;

					if (!queue.MonitorID.IsNull)
					{
						var monitorObject = monitors.Find(m => m.Oid.Equals(queue.MonitorID));

						if (monitorObject != null)
						{
							monitor = monitorObject.HostName;
						}
					}

					list.Add(new JObject()
					{
						{ "oid", $"{queue.Oid}" },
						{ "monitor", monitor },
						{ "name", queue.Name }
					});
				}

				// When the list is non-empty the response has "queues". Otherwise it has only
				// "none", which holds the localized message.
				if (list.Count > 0)
				{
					return new JObject() { { "queues", list } };
				}

				return new JObject() { { "none", Text.GetText("permission.box.add.direct.error.no.queues", language) } };
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Lists Ebx-type devices that have no permission yet, for adding. EbCloud devices are
		/// included only when the configuration is in cloud mode. Like the queue list, the response
		/// has "devices" when something remains and otherwise "none" with a localized message.
		/// </summary>
		public JObject PermissionGetEbxList()
		{
			var language = Core.App.Config.Language;

			try
			{
				var usedOids = DataBase.PermissionFactory.GetUsedDevicesDistinct();
				// Ebx and Eb3 are offered in every mode.
				var types = new List<DeviceType>
				{
					DeviceType.Ebx,
					DeviceType.Eb3
				};

				if (Core.App.Config.CloudMode)
				{
					types.Add(DeviceType.EbCloud);
				}

				var list = new JArray();

				foreach (var device in DataBase.DeviceFactory.GetAllForTypes(types))
				{
					if (usedOids.Contains(device.Oid))
						continue;

					list.Add(new JObject()
					{
						{ "oid", $"{device.Oid}" },
						{ "ip", device.UniqueIdentifier },
						{ "desc", device.Description }
					});
				}

				if (list.Count > 0)
				{
					return new JObject() { { "devices", list } };
				}
				else
				{
					return new JObject() { { "none", Text.GetText("permission.box.add.ebx.error.no.devices", language) } };
				}
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Same pattern as the Ebx list for Esf devices. It uses the single-type GetAllForType and
		/// excludes devices already in the Esf permission set.
		/// </summary>
		public JObject PermissionGetEsfList()
		{
			var language = Core.App.Config.Language;

			try
			{
				var usedOids = DataBase.PermissionFactory.GetUsedEsfDevicesDistinct();
				var list = new JArray();

				foreach (var device in DataBase.DeviceFactory.GetAllForType(DeviceType.Esf))
				{
					if (usedOids.Contains(device.Oid))
						continue;

					list.Add(new JObject()
					{
						{ "oid", $"{device.Oid}" },
						{ "ip", device.UniqueIdentifier },
						{ "desc", device.Description }
					});
				}

				if (list.Count > 0)
				{
					return new JObject() { { "devices", list } };
				}
				else
				{
					return new JObject() { { "none", Text.GetText("permission.box.add.esf.error.no.devices", language) } };
				}
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Same pattern for Hp devices. Here "ip" holds IpAddress, while the Ebx and Esf lists put
		/// UniqueIdentifier under that key.
		/// </summary>
		public JObject PermissionGetHpList()
		{
			var language = Core.App.Config.Language;

			try
			{
				var usedOids = DataBase.PermissionFactory.GetUsedHpDevicesDistinct();
				var list = new JArray();

				foreach (var device in DataBase.DeviceFactory.GetAllForTypes(new List<DeviceType> { DeviceType.Hp }))
				{
					if (usedOids.Contains(device.Oid))
						continue;

					list.Add(new JObject()
					{
						{ "oid", $"{device.Oid}" },
						{ "ip", device.IpAddress },
						{ "desc", device.Description }
					});
				}

				if (list.Count > 0)
				{
					return new JObject() { { "devices", list } };
				}
				else
				{
					return new JObject() { { "none", Text.GetText("permission.box.add.hp.error.no.devices", language) } };
				}
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Sets one named flag on several permissions at once. "oids" lists permission oids, "type"
		/// is the permission type and "name" selects the flag. MultipleUpdate reports how many
		/// permissions it updated, and the response's "reset" is true when that count differs from
		/// the number of oids sent.
		/// </summary>
		public JObject PermissionSetPermissions(WebRequestArguments args)
		{
			var language = Core.App.Config.Language;

			try
			{
				var name = args.GetStringValue("name");
				var oids = args.GetOidList("oids");
				// "type" is parsed without the Direct fallback that the tab-based methods use.
				var type = EnumUtil.Parse<PermissionType>(args.GetStringValue("type"));
				bool? value = null;

				var valueStr = args.GetStringValue("value");
				// Only the exact strings "on" and "off" map to true and false. Anything else,
				// including a missing value, leaves value null, and that null is passed on to
				// MultipleUpdate.
				value = valueStr == "on" ? true : valueStr == "off" ? false : value;

				var updated = DataBase.PermissionFactory.MultipleUpdate(execUser, oids, type, name, value);
				AzureAdAuthentication.CheckAndSetEntraIdGroupsActive(true);

				// For example, 3 oids sent with 2 updated gives reset true, and 3 with 3 gives
				// false.
				return new JObject() { { "reset", oids.Count != updated } };
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Adds a default permission for each queue in "oids", which makes those queues appear in
		/// the left list. "show" is the QueueID of the first permission created, or an empty string
		/// when no queue was loaded.
		/// </summary>
		public JObject PermissionAddDirect(WebRequestArguments args)
		{
			var language = Core.App.Config.Language;

			try
			{
				string toShow = string.Empty;

				foreach (var queue in DataBase.QueueFactory.GetAllForOIDs(args.GetOidList("oids")))
				{
					var perm = DataBase.PermissionFactory.CreateDefaultDirect(execUser, queue);

					if (string.IsNullOrEmpty(toShow))
					{
						// Only the first created permission sets toShow. Later ones leave it
						// unchanged because it is no longer empty.
						toShow = $"{perm.DirectPermsOrNull.QueueID}";
					}
				}

				return new JObject() { { "show", toShow } };
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Device counterpart of PermissionAddDirect for Ebx. It creates one default per device and
		/// returns the first permission's DeviceID as "show".
		/// </summary>
		public JObject PermissionAddEbx(WebRequestArguments args)
		{
			var language = Core.App.Config.Language;

			try
			{
				string toShow = string.Empty;

				foreach (var device in DataBase.DeviceFactory.GetAllForOIDs(args.GetOidList("oids")))
				{
					var perm = DataBase.PermissionFactory.CreateDefaultEbx(execUser, device);

					if (string.IsNullOrEmpty(toShow))
					{
						toShow = $"{perm.EbxPermsOrNull.DeviceID}";
					}
				}

				return new JObject() { { "show", toShow } };
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Same as PermissionAddEbx, but creates Esf defaults.
		/// </summary>
		public JObject PermissionAddEsf(WebRequestArguments args)
		{
			var language = Core.App.Config.Language;

			try
			{
				string toShow = string.Empty;

				foreach (var device in DataBase.DeviceFactory.GetAllForOIDs(args.GetOidList("oids")))
				{
					var perm = DataBase.PermissionFactory.CreateDefaultEsf(execUser, device);

					if (string.IsNullOrEmpty(toShow))
					{
						toShow = $"{perm.EsfPermsOrNull.DeviceID}";
					}
				}

				return new JObject() { { "show", toShow } };
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Same as PermissionAddEbx, but creates Hp defaults.
		/// </summary>
		public JObject PermissionAddHp(WebRequestArguments args)
		{
			var language = Core.App.Config.Language;

			try
			{
				string toShow = string.Empty;

				foreach (var device in DataBase.DeviceFactory.GetAllForOIDs(args.GetOidList("oids")))
				{
					var perm = DataBase.PermissionFactory.CreateDefaultHp(execUser, device);

					if (string.IsNullOrEmpty(toShow))
					{
						toShow = $"{perm.HpPermsOrNull.DeviceID}";
					}
				}

				return new JObject() { { "show", toShow } };
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Grants the users in "oids" a permission under the tab's type. When leftOid is empty the
		/// target stays null and the type-wide "All" variant is created. Otherwise the permission
		/// is tied to the queue or device looked up from leftOid. "show" is the UserID of the first
		/// permission created.
		/// </summary>
		public JObject PermissionAddUser(WebRequestArguments args)
		{
			var language = Core.App.Config.Language;

			try
			{
				string toShow = string.Empty;
				var leftOID = args.GetStringValue("leftOid");
				var type = EnumUtil.Parse<PermissionType>(args.GetStringValue("tabType"), PermissionType.Direct);
				var oids = args.GetOidList("oids");
				IQueue queue = null;
				IDevice device = null;
				IDevice esfDevice = null;
				IDevice hpDevice = null;

				// Only the target variable for the active type is filled. The others stay null and
				// are never read, because the lambda checks the same type.
				if (!string.IsNullOrEmpty(leftOID))
				{
					if (type == PermissionType.Direct)
					{
						queue = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(leftOID));
					}
					else if (type == PermissionType.Ebx)
					{
						device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(leftOID));
					}
					else if (type == PermissionType.Esf)
					{
						esfDevice = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(leftOID));
					}
					else if (type == PermissionType.Hp)
					{
						hpDevice = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(leftOID));
					}
				}

				// One permission is created per user that GetAllForOIDs returns. A user id that
				// loads nothing produces no permission and does not cause an error.
				DataBase.UserFactory.GetAllForOIDs(oids)
					.ForEach(user =>
					{
						IPermission perm = null;

						if (type == PermissionType.Direct)
						{
							perm = queue == null
								? DataBase.PermissionFactory.CreateAllDirect(execUser, user)
								: DataBase.PermissionFactory.CreateDirect(execUser, queue, user);
						}
						else if (type == PermissionType.Ebx)
						{
							perm = device == null
								? DataBase.PermissionFactory.CreateAllEbx(execUser, user)
								: DataBase.PermissionFactory.CreateEbx(execUser, device, user);
						}
						else if (type == PermissionType.Esf)
						{
							perm = esfDevice == null
								? DataBase.PermissionFactory.CreateAllEsf(execUser, user)
								: DataBase.PermissionFactory.CreateEsf(execUser, esfDevice, user);
						}
						else if (type == PermissionType.Hp)
						{
							perm = hpDevice == null
								? DataBase.PermissionFactory.CreateAllHp(execUser, user)
								: DataBase.PermissionFactory.CreateHp(execUser, hpDevice, user);
						}

						// A tab type outside the four leaves perm null, so toShow stays empty and
						// the response is {"show": ""}.
						if (perm != null && string.IsNullOrEmpty(toShow))
						{
							toShow = $"{perm.UserID}";
						}
					});

				return new JObject() { { "show", toShow } };
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Same flow as PermissionAddUser, for departments. The "All" or targeted variant is
		/// created per department, and "show" is the DepartmentID of the first permission created.
		/// </summary>
		public JObject PermissionAddDepartment(WebRequestArguments args)
		{
			var language = Core.App.Config.Language;

			try
			{
				string toShow = string.Empty;
				var leftOID = args.GetStringValue("leftOid");
				var type = EnumUtil.Parse<PermissionType>(args.GetStringValue("tabType"), PermissionType.Direct);
				var oids = args.GetOidList("oids");
				IQueue queue = null;
				IDevice device = null;
				IDevice esfDevice = null;
				IDevice hpDevice = null;

				if (!string.IsNullOrEmpty(leftOID))
				{
					if (type == PermissionType.Direct)
					{
						queue = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(leftOID));
					}
					else if (type == PermissionType.Ebx)
					{
						device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(leftOID));
					}
					else if (type == PermissionType.Esf)
					{
						esfDevice = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(leftOID));
					}
					else if (type == PermissionType.Hp)
					{
						hpDevice = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(leftOID));
					}
				}

				DataBase.DepartmentFactory.GetAllForOIDs(oids)
					.ForEach(department =>
					{
						IPermission perm = null;

						if (type == PermissionType.Direct)
						{
							perm = queue == null
								? DataBase.PermissionFactory.CreateAllDirect(execUser, department)
								: DataBase.PermissionFactory.CreateDirect(execUser, queue, department);
						}
						else if (type == PermissionType.Ebx)
						{
							perm = device == null
								? DataBase.PermissionFactory.CreateAllEbx(execUser, department)
								: DataBase.PermissionFactory.CreateEbx(execUser, device, department);
						}
						else if (type == PermissionType.Esf)
						{
							perm = esfDevice == null
								? DataBase.PermissionFactory.CreateAllEsf(execUser, department)
								: DataBase.PermissionFactory.CreateEsf(execUser, esfDevice, department);
						}
						else if (type == PermissionType.Hp)
						{
							perm = hpDevice == null
								? DataBase.PermissionFactory.CreateAllHp(execUser, department)
								: DataBase.PermissionFactory.CreateHp(execUser, hpDevice, department);
						}

						if (perm != null && string.IsNullOrEmpty(toShow))
						{
							toShow = $"{perm.DepartmentID}";
						}
					});

				return new JObject() { { "show", toShow } };
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Grants AD security groups. "oids" holds domain guid strings, not database oids, and each
		/// one is resolved through ActiveDirectoryGroups before the permission is created. The
		/// target is chosen from leftOid as in PermissionAddUser.
		/// </summary>
		public JObject PermissionAddGroup(WebRequestArguments args)
		{
			var language = Core.App.Config.Language;

			try
			{
				string toShow = string.Empty;
				var leftOID = args.GetStringValue("leftOid");
				var type = EnumUtil.Parse<PermissionType>(args.GetStringValue("tabType"), PermissionType.Direct);
				// DomainGuid.Parse turns the string list into the guids used for the group lookups
				// below.
				var oids = DomainGuid.Parse(args.GetStringList("oids"));
				IQueue queue = null;
				IDevice device = null;
				IDevice esfDevice = null;
				IDevice hpDevice = null;

				if (!string.IsNullOrEmpty(leftOID))
				{
					if (type == PermissionType.Direct)
					{
						queue = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(leftOID));
					}
					else if (type == PermissionType.Ebx)
					{
						device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(leftOID));
					}
					else if (type == PermissionType.Esf)
					{
						esfDevice = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(leftOID));
					}
					else if (type == PermissionType.Hp)
					{
						hpDevice = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(leftOID));
					}
				}

				var groups = new ActiveDirectoryGroups();

				foreach (var domainGuid in oids)
				{
					var securityGroup = groups.GetFor(domainGuid);

					if (securityGroup == null)
					{
						// A guid missing from the group lookup stops the loop with an exception,
						// which the catch turns into an error object. Permissions created for
						// earlier guids in this call were already passed to the factory.
						throw new Exception("Can't add SecurityGroup to Database because GUID of group can't be found in cache.");
					}

					IPermission perm = null;

					if (type == PermissionType.Direct)
					{
						perm = queue == null
							? DataBase.PermissionFactory.CreateAllDirect(execUser, securityGroup)
							: DataBase.PermissionFactory.CreateDirect(execUser, queue, securityGroup);
					}
					else if (type == PermissionType.Ebx)
					{
						perm = device == null
							? DataBase.PermissionFactory.CreateAllEbx(execUser, securityGroup)
							: DataBase.PermissionFactory.CreateEbx(execUser, device, securityGroup);
					}
					else if (type == PermissionType.Esf)
					{
						perm = esfDevice == null
							? DataBase.PermissionFactory.CreateAllEsf(execUser, securityGroup)
							: DataBase.PermissionFactory.CreateEsf(execUser, esfDevice, securityGroup);
					}
					else if (type == PermissionType.Hp)
					{
						perm = hpDevice == null
							? DataBase.PermissionFactory.CreateAllHp(execUser, securityGroup)
							: DataBase.PermissionFactory.CreateHp(execUser, hpDevice, securityGroup);
					}

					if (perm != null)
					{
						// Unlike the user and department methods, toShow is overwritten on every
						// success, so "show" is the group name of the last permission created.
						toShow = perm.Group;
					}
				}

				return new JObject() { { "show", toShow } };
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Grants Entra ID groups. Each "oids" entry has the form "objectId@domainOid", the same
		/// shape PermissionGetRightList sends as object_id_with_domain. The domain is loaded by oid
		/// and the group by object id within that domain. Entries whose domain or group cannot be
		/// found are logged and skipped, not reported as errors.
		/// </summary>
		public JObject PermissionAddGroupEntraId(WebRequestArguments args)
		{
			var language = Core.App.Config.Language;

			try
			{
				string toShow = string.Empty;
				var leftOID = args.GetStringValue("leftOid");
				var type = EnumUtil.Parse<PermissionType>(args.GetStringValue("tabType"), PermissionType.Direct);
				var objectIds = args.GetStringList("oids");
				IQueue queue = null;
				IDevice device = null;
				IDevice esfDevice = null;
				IDevice hpDevice = null;

				if (!string.IsNullOrEmpty(leftOID))
				{
					if (type == PermissionType.Direct)
					{
						queue = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(leftOID));
					}
					else if (type == PermissionType.Ebx)
					{
						device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(leftOID));
					}
					else if (type == PermissionType.Esf)
					{
						esfDevice = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(leftOID));
					}
					else if (type == PermissionType.Hp)
					{
						hpDevice = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(leftOID));
					}
				}

				var groups = new ActiveDirectoryGroups();

				foreach (var objectId in objectIds)
				{
					// For "g1@d1", onlyObjectId is "g1" and domainOid is "d1". An entry without
					// '@' makes the [1] index throw, and the whole call returns an error object.
					string onlyObjectId = objectId.Split('@')[0];
					string domainOid = objectId.Split('@')[1];
					IDomain domain = DataBase.DomainFactory.FindByOID(DataBase.Oid.Parse(domainOid));
					if (domain == null)
					{
						Logger.System().Error($"Can't find domain for domainId {domainOid}");
						continue;
					}

					// The group is looked up by object id within the resolved domain. A null
					// result is logged and skipped.
					AzureAdAuthentication.AzureAdGroup azureAdGroup = AzureAdAuthentication.GetGroupByObjectId(domain, onlyObjectId);
					if (azureAdGroup == null)
					{
						Logger.System().Error($"Can't find azureAdGroup for objectId {onlyObjectId}");
						continue;
					}

					IPermission perm = null;

					if (type == PermissionType.Direct)
					{
						perm = queue == null
							? DataBase.PermissionFactory.CreateAllDirect(execUser, azureAdGroup)
							: DataBase.PermissionFactory.CreateDirect(execUser, queue, azureAdGroup);
					}
					else if (type == PermissionType.Ebx)
					{
						perm = device == null
							? DataBase.PermissionFactory.CreateAllEbx(execUser, azureAdGroup)
							: DataBase.PermissionFactory.CreateEbx(execUser, device, azureAdGroup);
					}
					else if (type == PermissionType.Esf)
					{
						perm = esfDevice == null
							? DataBase.PermissionFactory.CreateAllEsf(execUser, azureAdGroup)
							: DataBase.PermissionFactory.CreateEsf(execUser, esfDevice, azureAdGroup);
					}
					else if (type == PermissionType.Hp)
					{
						perm = hpDevice == null
							? DataBase.PermissionFactory.CreateAllHp(execUser, azureAdGroup)
							: DataBase.PermissionFactory.CreateHp(execUser, hpDevice, azureAdGroup);
					}

					if (perm != null)
					{
						// As with AD groups, "show" ends up as the group name of the last
						// permission created.
						toShow = perm.Group;
					}
				}

				// Called once after the loop and not per group. It runs even when every entry was
				// skipped.
				AzureAdAuthentication.CheckAndSetEntraIdGroupsActive(true);

				return new JObject() { { "show", toShow } };
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Removes every permission on one queue, which drops the queue from the left list. "oid"
		/// here is a queue oid, not a permission oid. Success returns an empty object, and an empty
		/// or unknown oid returns "unknown queue id".
		/// </summary>
		public JObject PermissionRemoveDirect(WebRequestArguments args)
		{
			var language = Core.App.Config.Language;

			try
			{
				var oid = args.GetStringValue("oid");

				if (!string.IsNullOrEmpty(oid))
				{
					var queue = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(oid));

					if (queue != null)
					{
						DataBase.PermissionFactory.DeleteAllForDirect(execUser, queue);
						AzureAdAuthentication.CheckAndSetEntraIdGroupsActive(true);

						return new JObject();
					}
				}

				Logger.Management().Error($"[{execUser}] unknown queue BsonId '{oid}'");
				return WebTools.CreateErrorJson("unknown queue id");
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Removes every Ebx permission on one device. Success returns an empty object, and an
		/// empty or unknown device oid returns "unknown device id".
		/// </summary>
		public JObject PermissionRemoveEbx(WebRequestArguments args)
		{
			var language = Core.App.Config.Language;

			try
			{
				var oid = args.GetStringValue("oid");

				if (!string.IsNullOrEmpty(oid))
				{
					var device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid));

					if (device != null)
					{
						DataBase.PermissionFactory.DeleteAllForEbx(execUser, device);
						AzureAdAuthentication.CheckAndSetEntraIdGroupsActive(true);

						return new JObject();
					}
				}

				Logger.Management().Error($"[{execUser}] unknown device BsonId '{oid}'");
				return WebTools.CreateErrorJson("unknown device id");
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Same as PermissionRemoveEbx, but for the device's Esf permissions.
		/// </summary>
		public JObject PermissionRemoveEsf(WebRequestArguments args)
		{
			var language = Core.App.Config.Language;

			try
			{
				var oid = args.GetStringValue("oid");

				if (!string.IsNullOrEmpty(oid))
				{
					var device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid));

					if (device != null)
					{
						DataBase.PermissionFactory.DeleteAllForEsf(execUser, device);
						AzureAdAuthentication.CheckAndSetEntraIdGroupsActive(true);

						return new JObject();
					}
				}

				Logger.Management().Error($"[{execUser}] unknown device BsonId '{oid}'");
				return WebTools.CreateErrorJson("unknown device id");
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Same as PermissionRemoveEbx, but for the device's Hp permissions.
		/// </summary>
		public JObject PermissionRemoveHp(WebRequestArguments args)
		{
			var language = Core.App.Config.Language;

			try
			{
				var oid = args.GetStringValue("oid");

				if (!string.IsNullOrEmpty(oid))
				{
					var device = DataBase.DeviceFactory.FindByOID(DataBase.Oid.Parse(oid));

					if (device != null)
					{
						DataBase.PermissionFactory.DeleteAllForHp(execUser, device);
						AzureAdAuthentication.CheckAndSetEntraIdGroupsActive(true);

						return new JObject();
					}
				}

				Logger.Management().Error($"[{execUser}] unknown device BsonId '{oid}'");
				return WebTools.CreateErrorJson("unknown device id");
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}

		/// <summary>
		/// Deletes individual permissions by permission oid, as sent in the right list's "oid"
		/// fields. It returns an empty object without reporting how many were deleted.
		/// </summary>
		public JObject PermissionRemovePermissions(WebRequestArguments args)
		{
			var language = Core.App.Config.Language;

			try
			{
				DataBase.PermissionFactory.Delete(execUser, args.GetOidList("oids"));
				AzureAdAuthentication.CheckAndSetEntraIdGroupsActive(true);

				return new JObject();
			}
			catch (Exception ex)
			{
				Logger.Management().Error(ex);
				return WebTools.CreateErrorJson(ex.Message);
			}
		}
	}
}
