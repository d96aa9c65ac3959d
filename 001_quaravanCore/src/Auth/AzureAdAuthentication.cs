/*
 * Connects the application's domains and users to Microsoft Entra ID. It signs users in with the
 * MSAL username/password flow, reads users, groups and memberships from Microsoft Graph, and
 * writes card numbers and pins back with PATCH requests. Every Graph read goes through
 * GetDataFromGraphApi and every write through SetDataToGraphApi. Both reuse the client-credentials
 * token cached on the domain object and fetch a new one when it expires within a minute, then
 * follow @odata.nextLink pages into one merged value array. The Graph attributes selected and
 * mapped into AzureAdUser are driven by the attribute names configured in domain.Fields. Groups
 * travel as 'objectId@domainOid@displayName' strings between ToConnectedString and
 * ConvertStringToGroup(s).
 */
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using quaravan;
using quaravan.Core;
using quaravan.Core.App;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Text;
using System.Threading;

namespace quaravan.Core.Auth
{
	/// <summary>
	/// Holds only static members; the one piece of shared state is the token and expiry stored on
	/// the domain's AzureAd settings by the Graph helpers and ResetToken.
	/// </summary>
	public class AzureAdAuthentication
	{
		#region Public

		/// <summary>
		/// Flat result of JObjectToAzureAdUser. ObjectId, AccountEnabled, UserPrincipalName and
		/// isGuest always come from fixed Graph properties; the remaining fields depend on the
		/// domain's attribute mapping.
		/// </summary>
		public class AzureAdUser
		{
			public IDomain Domain { get; set; } // maybe null because not always needed
			public string ObjectId { get; set; }
			public bool AccountEnabled { get; set; }
			public string FullName { get; set; }
			public string UserPrincipalName { get; set; }
			/// <summary>
			/// True when Graph's userType equals 'guest' in any letter case.
			/// </summary>
			public bool isGuest { get; set; }

			/// <summary>
			/// Each of these stays null when the domain maps no attribute to it or Graph omitted
			/// the attribute; an empty array in the response gives an empty string instead.
			/// </summary>
			public string Email { get; set; }
			public string HomeDirectory { get; set; }
			public string Department { get; set; }
			public string CardNumber { get; set; }
			public string Pin { get; set; }
			public string Company { get; set; }
			public string Alias { get; set; }
		}

		/// <summary>
		/// Group reference scoped to one domain; ToConnectedString and ConvertStringToGroup turn it
		/// into a single string and back.
		/// </summary>
		public class AzureAdGroup
		{
			public IDomain Domain { get; set; }
			public string ObjectId { get; set; }
			public string DisplayName { get; set; }

			/// <summary>
			/// Joins the three parts with '@', e.g. ObjectId 'g1', domain Oid 5 and name 'Staff'
			/// give 'g1@5@Staff'. Domain must be set or this throws. The parsers read the parts
			/// back by position, so the order here must match split[0], split[1] and split[2]
			/// there.
			/// </summary>
			public string ToConnectedString()
			{
				return ObjectId + "@" + Domain.Oid.ToString() + "@" + DisplayName;
			}
		}

		public static void Test()
		{
			DataBase.DomainFactory.FindByName("testUM");
		}

		/// <summary>
		/// Parses each entry in the ToConnectedString layout. Any exception while parsing an entry,
		/// such as an index past the split parts, is logged and that entry is skipped, so the
		/// result can be shorter than the input.
		/// </summary>
		public static List<AzureAdGroup> ConvertStringToGroups(List<string> stringGroups)
		{
			var result = new List<AzureAdGroup>();

			foreach (var stringGroup in stringGroups)
			{
				try
				{
					var split = stringGroup.Split('@');
					var objectId = split[0];
					// split[1] is the domain Oid as written by Domain.Oid.ToString(); the group's
					// Domain is whatever FindByOID returns for it.
					var domain = DataBase.DomainFactory.FindByOID(DataBase.Oid.Parse(split[1]));
					var displayName = split[2];

					var azureAdGroup = new AzureAdGroup
					{
						ObjectId = objectId,
						Domain = domain,
						DisplayName = displayName,
					};
					result.Add(azureAdGroup);
				}
				catch (Exception e)
				{
					Logger.System().Error("Error while spliting " + stringGroup + ": " + e);
				}
			}

			return result;
		}
		/// <summary>
		/// Single-string variant with the same parsing, but a failure is logged and rethrown to the
		/// caller instead of being skipped.
		/// </summary>
		public static AzureAdGroup ConvertStringToGroup(string stringGroup)
		{
			try
			{
				var split = stringGroup.Split('@');
				var objectId = split[0];
				var domain = DataBase.DomainFactory.FindByOID(DataBase.Oid.Parse(split[1]));
				var displayName = split[2];

				var azureAdGroup = new AzureAdGroup
				{
					ObjectId = objectId,
					Domain = domain,
					DisplayName = displayName,
				};
				return azureAdGroup;
			}
			catch (Exception e)
			{
				Logger.System().Error("Error while spliting " + stringGroup + ": " + e);
				throw e;
			}
		}


		/// <summary>
		/// Checks a tenant/client/secret triple with two Graph calls that use no domain, so no
		/// token is cached. Any token or permission problem surfaces as an exception, and success
		/// returns e.g. 'Org (App)'.
		/// </summary>
		public static string TryServerIsValid(string tenantId, string clientId, string clientSecret)
		{
			var companyName = GetCompanyName(tenantId, clientId, clientSecret);
			var appName = GetAppName(tenantId, clientId, clientSecret);

			return companyName + " (" + appName + ")";
		}

		/// <summary>
		/// Rewrites the domain name on the login of every user of this domain, so Validate can
		/// still find the domain by user.Login.DomainName after a rename. OIDs that no longer
		/// resolve to a user are skipped.
		/// </summary>
		public static void ChangeAzureAdName(IDomain domain, string newName)
		{
			IUser user = null;
			foreach (var oid in DataBase.UserFactory.GetAllOidsForDomain(domain.Oid))
			{
				user = DataBase.UserFactory.FindByOID(oid);
				if (user != null)
				{
					user.Login.DomainName = newName;
				}
			}
		}

		/// <summary>
		/// A null domain makes GetDataFromGraphApi request a token from the given credentials
		/// without caching it. A null response means no token or a failed request and becomes an
		/// exception; otherwise the first organization's displayName is returned.
		/// </summary>
		public static string GetCompanyName(string tenantId, string clientId, string clientSecret)
		{
			var jObject = GetDataFromGraphApi(null, tenantId, clientId, clientSecret, GRAPH_API_ORGANIZATION);
			if (jObject == null)
				throw new Exception("Company name could not be received. Possible reason: not enough permissions");

			return ((JArray)jObject["value"]).First()["displayName"].ToString();
		}

		/// <summary>
		/// Searches applications for appId equal to the client id and returns the first match's
		/// displayName.
		/// </summary>
		public static string GetAppName(string tenantId, string clientId, string clientSecret)
		{
			var jObject = GetDataFromGraphApi(null, tenantId, clientId, clientSecret, GRAPH_API_APPLICATION, clientId);
			return ((JArray)jObject["value"]).First()["displayName"].ToString();
		}

		/// <summary>
		/// Lists every group in the tenant, with all pages merged by GetDataFromGraphApi. A null
		/// response from that call makes the indexer throw, so failures reach the caller as
		/// exceptions.
		/// </summary>
		public static List<AzureAdGroup> GetAllGroups(IDomain domain)
		{
			var groups = new List<AzureAdGroup>();

			var jObject = GetDataFromGraphApi(domain, GRAPH_API_GROUPS);
			foreach (JObject groupJson in (JArray)jObject["value"])
			{
				var group = new AzureAdGroup();
				group.Domain = domain;
				group.ObjectId = groupJson["id"].ToString();

				// Groups without a displayName get an empty string, so DisplayName is never null
				// here.
				if (groupJson["displayName"] == null)
				{
					group.DisplayName = string.Empty;
				}
				else
				{
					group.DisplayName = groupJson["displayName"].ToString();
				}

				groups.Add(group);
			}

			return groups;
		}

		/// <summary>
		/// GRAPH_API_GROUPS has no placeholder, so string.Format ignores objectId and the request
		/// lists all groups. The loop then returns the one whose id equals objectId exactly, or
		/// null when none does.
		/// </summary>
		public static AzureAdGroup GetGroupByObjectId(IDomain domain, string objectId)
		{
			var jObject = GetDataFromGraphApi(domain, GRAPH_API_GROUPS, objectId);
			foreach (JObject groupJson in (JArray)jObject["value"])
			{
				var group = new AzureAdGroup();
				group.Domain = domain;
				group.ObjectId = groupJson["id"].ToString();

				if (groupJson["displayName"] == null)
				{
					group.DisplayName = string.Empty;
				}
				else
				{
					group.DisplayName = groupJson["displayName"].ToString();
				}

				if (group.ObjectId == objectId)
				{
					return group;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the entries of the user's memberOf list as groups of the user's own domain. The
		/// list is empty without any Graph call when the domain is missing, is not an Entra ID
		/// domain, or uses self-enrollment.
		/// </summary>
		public static List<AzureAdGroup> GetGroupsForUser(IUser user, bool forManagement = false)
		{
			var domain = DataBase.DomainFactory.FindByOID(user.Login.DomainId);
			if (domain == null ||
				domain.Type != DomainType.AzureAd ||
				domain.AzureAd.SelfEnrollment)
			{
				return new List<AzureAdGroup>();
			}

			// Config.EntraIdGroupsActive normally decides, but forManagement forces the lookup, so
			// management screens can list groups even when no permission uses them.
			var enabled = true;
			if (!Config.EntraIdGroupsActive)
				enabled = false;
			if (forManagement)
				enabled = true;

			if (enabled == false)
			{
				return new List<AzureAdGroup>();
			}

			var sw = new Stopwatch();
			sw.Start();
			var groups = new List<AzureAdGroup>();
			// The user is addressed by the object id stored on the local record, not by name.
			var jObject = GetDataFromGraphApi(domain, GRAPH_API_MEMBER_OF, user.AzureAdObjectId);
			foreach (JObject groupJson in (JArray)jObject["value"])
			{
				var group = new AzureAdGroup();
				group.Domain = domain;
				group.ObjectId = groupJson["id"].ToString();

				if (groupJson["displayName"] == null)
				{
					group.DisplayName = string.Empty;
				}
				else
				{
					group.DisplayName = groupJson["displayName"].ToString();
				}

				groups.Add(group);
			}
			// Logs the count and elapsed milliseconds on every call, since this runs during
			// logins.
			Logger.System().Info("Found " + groups.Count + " groups for user " + user.Name + " in " + sw.ElapsedMilliseconds + " ms");
			return groups;
		}

		/// <summary>
		/// Returns display names only, for showing a user's memberships in a test. Unlike
		/// GetGroupsForUser, it ignores the domain type and EntraIdGroupsActive. Entries with a
		/// missing or empty name are dropped.
		/// </summary>
		public static List<string> GetGroupsForUserForTest(IDomain domain, AzureAdUser azureAdUser)
		{
			var groups = new List<string>();

			var jObject = GetDataFromGraphApi(domain, GRAPH_API_MEMBER_OF, azureAdUser.ObjectId);
			foreach (JObject groupJson in (JArray)jObject["value"])
			{
				if (groupJson["displayName"] != null && !string.IsNullOrEmpty(groupJson["displayName"].ToString()))
				{
					groups.Add(groupJson["displayName"].ToString());
				}
			}

			return groups;
		}

		/// <summary>
		/// Recomputes Config.EntraIdGroupsActive. On a new named thread, exceptions are logged and
		/// swallowed; inline, they reach the caller.
		/// </summary>
		public static void CheckAndSetEntraIdGroupsActive(bool runAsThread)
		{
			if (runAsThread)
			{
				new Thread(new ThreadStart(() =>
				{
					try
					{
						CheckAndSetEntraIdGroupsActive2();
					}
					catch (Exception ex)
					{
						Logger.System().Error(ex);
					}
				}))
				{ Name = SmallBusiness.GetNameForThread("CheckAndSetEntraIdGroupsActive") }.Start();
			}
			else
			{
				CheckAndSetEntraIdGroupsActive2();
			}
		}

		/// <summary>
		/// Sets the flag to true as soon as any Entra ID group permission has at least one non-null
		/// setting in its direct, Ebx or Esf permission set. It sets false only after scanning all
		/// permissions without a hit. GetGroupsForUser reads this flag, so false turns off
		/// membership lookups at login.
		/// </summary>
		private static void CheckAndSetEntraIdGroupsActive2()
		{
			foreach (DB.IPermission permission in DataBase.PermissionFactory.GetAll())
			{
				if (permission.ContentType == PermContentType.Group_Entra_Id)
				{
					if (permission.DirectPermsOrNull != null)
					{
						var directPerms = permission.DirectPermsOrNull;
						if (directPerms.Color != null || directPerms.Print != null)
						{
							Config.EntraIdGroupsActive = true;
							return;
						}
					}

					if (permission.EbxPermsOrNull != null)
					{
						var ebxPerms = permission.EbxPermsOrNull;
						if (ebxPerms.ColorPrint != null ||
							ebxPerms.CopyJob != null ||
							ebxPerms.eFilingAccess != null ||
							ebxPerms.FaxReceivedPrint != null ||
							ebxPerms.FaxTransmission != null ||
							ebxPerms.InternetFaxTransmission != null ||
							ebxPerms.PrintJob != null ||
							ebxPerms.PrintManagement != null ||
							ebxPerms.RemoteScan != null ||
							ebxPerms.SendEmail != null ||
							ebxPerms.StoreToLocalStorage != null ||
							ebxPerms.StoreToRemoteServer != null ||
							ebxPerms.StoreToUSBDevice != null)
						{
							Config.EntraIdGroupsActive = true;
							return;
						}
					}

					if (permission.EsfPermsOrNull != null)
					{
						var esfPerms = permission.EsfPermsOrNull;
						if (esfPerms.ColorCopy != null ||
							esfPerms.ColorPrint != null ||
							esfPerms.CopyJob != null ||
							esfPerms.EmailFunction != null ||
							esfPerms.FaxFunction != null ||
							esfPerms.FaxPrint != null ||
							esfPerms.FtpFunction != null ||
							esfPerms.HeldJobFunction != null ||
							esfPerms.PrintJob != null ||
							esfPerms.UsbColorPrint != null ||
							esfPerms.UsbPrint != null ||
							esfPerms.UsbScan != null)
						{
							Config.EntraIdGroupsActive = true;
							return;
						}
					}
				}
			}

			Config.EntraIdGroupsActive = false;
		}

		/// <summary>
		/// transitiveMembers includes members reached through nested groups; the id of every entry
		/// Graph lists is returned, in Graph's order.
		/// </summary>
		public static List<string> GetGroupMemberIds(IDomain domain, AzureAdGroup azureAdGroup)
		{
			var results = new List<string>();

			var jObject = GetDataFromGraphApi(domain, GRAPH_API_GROUP_MEMBERS_RECURSIVE, azureAdGroup.ObjectId);
			foreach (JObject memberJson in (JArray)jObject["value"])
			{
				results.Add(memberJson["id"].ToString());
			}

			return results;
		}

		/// <summary>
		/// Fetches one user by UPN (after AddAdditionToUsername) or by object id. It selects the
		/// four fixed properties plus every attribute the domain maps. attributesPart starts with a
		/// comma so it extends the fixed $select list, e.g. Fullname 'displayName' and Email 'mail'
		/// give ',displayName,mail'.
		/// </summary>
		public static AzureAdUser GetUser(IDomain domain, string username)
		{
			username = AddAdditionToUsername(domain, username);

			var attributesPart = "";
			if (!string.IsNullOrEmpty(domain.Fields.Fullname))
			{
				attributesPart += "," + domain.Fields.Fullname;
			}
			if (!string.IsNullOrEmpty(domain.Fields.Email))
			{
				attributesPart += "," + domain.Fields.Email;
			}
			if (!string.IsNullOrEmpty(domain.Fields.HomeDirectory))
			{
				attributesPart += "," + domain.Fields.HomeDirectory;
			}
			if (!string.IsNullOrEmpty(domain.Fields.Department))
			{
				attributesPart += "," + domain.Fields.Department;
			}
			if (!string.IsNullOrEmpty(domain.Fields.CardNumber))
			{
				attributesPart += "," + domain.Fields.CardNumber;
			}
			if (!string.IsNullOrEmpty(domain.Fields.Pin))
			{
				attributesPart += "," + domain.Fields.Pin;
			}
			if (!string.IsNullOrEmpty(domain.Fields.Alias))
			{
				attributesPart += "," + domain.Fields.Alias;
			}
			// Company is requested only when Config.DomainUseCompany is on, matching the same
			// check in JObjectToAzureAdUser.
			if (Config.DomainUseCompany && !string.IsNullOrEmpty(domain.Fields.Company))
			{
				attributesPart += "," + domain.Fields.Company;
			}

			// A null response becomes UserNotFound; this covers an unknown user, whose non-success
			// status makes GetData return null.
			var jObject = GetDataFromGraphApi(domain, GRAPH_API_USER, username, attributesPart);
			if (jObject == null)
				throw AuthException.UserNotFound;

			return JObjectToAzureAdUser(domain, jObject);
		}

		/// <summary>
		/// Builds an indented JSON dump of one user for display. It contains the mapped attributes,
		/// a long fixed attribute list, and placeholder texts for mapped attributes Graph did not
		/// return.
		/// </summary>
		public static string GetAllUserAttributes(IDomain domain, string username)
		{
			username = AddAdditionToUsername(domain, username);

			var attributesPart = "";
			if (!string.IsNullOrEmpty(domain.Fields.Fullname))
			{
				// The first mapped attribute is written without a leading comma, because
				// GRAPH_API_USER_2 has no fixed $select prefix to extend.
				attributesPart += $"{domain.Fields.Fullname}";
			}
			if (!string.IsNullOrEmpty(domain.Fields.Email))
			{
				attributesPart += "," + domain.Fields.Email;
			}
			if (!string.IsNullOrEmpty(domain.Fields.HomeDirectory))
			{
				attributesPart += "," + domain.Fields.HomeDirectory;
			}
			if (!string.IsNullOrEmpty(domain.Fields.Department))
			{
				attributesPart += "," + domain.Fields.Department;
			}
			if (!string.IsNullOrEmpty(domain.Fields.CardNumber))
			{
				attributesPart += "," + domain.Fields.CardNumber;
			}
			if (!string.IsNullOrEmpty(domain.Fields.Pin))
			{
				attributesPart += "," + domain.Fields.Pin;
			}
			if (!string.IsNullOrEmpty(domain.Fields.Alias))
			{
				attributesPart += "," + domain.Fields.Alias;
			}
			if (Config.DomainUseCompany && !string.IsNullOrEmpty(domain.Fields.Company))
			{
				attributesPart += "," + domain.Fields.Company;
			}

			// Adds the separator before the fixed list when Fullname started it, e.g.
			// 'displayName,mail' becomes 'displayName,mail,' and then
			// 'displayName,mail,accountEnabled,...'.
			if (!attributesPart.StartsWith(","))
			{
				attributesPart += ",";
			}
			// append a lot other attributes
			attributesPart += "accountEnabled," +
					"city," +
					"country," +
					"countryOrRegion," +
					"creationType," +
					"deletionTimestamp," +
					"department," +
					"dirSyncEnabled," +
					"displayName," +
					"employeeId," +
					"facsimileTelephoneNumber," +
					"givenName," +
					"immutableId," +
					"jobTitle," +
					"lastDirSyncTime," +
					"mail," +
					"mailNickname," +
					"mobile," +
					"objectId," +
					"postalCode," +
					"objectType," +
					"refreshTokensValidFromDateTime," +
					"showInAddressList," +
					"signInNames," +
					"sipProxyAddress," +
					"state," +
					"street," +
					"streetAddress," +
					"surname," +
					"telephoneNumber," +
					"usageLocation," +
					"userIdentities," +
					"userPrincipalName," +
					"userType," +
					"businessPhones," +
					"facsimileTelephoneNumber," +
					"homePhone," +
					"ipPhone," +
					"telephoneNumber" +
					// for all users, you will also see in the list the properties below
					",manager," +
					"directReports," +
					"memberOf," +
					"ownedDevices," +
					"permissions," +
					"registeredDevices";

			// GRAPH_API_USER_2 selects exactly attributesPart, without the Id/AccountEnabled
			// prefix that GetUser uses.
			var jObject = GetDataFromGraphApi(domain, GRAPH_API_USER_2, username, attributesPart);
			if (jObject == null)
				throw AuthException.UserNotFound;

			// remove "@odata.context" attribute
			if (jObject.ContainsKey("@odata.context"))
			{
				jObject.Remove("@odata.context");
			}

            // Each mapped attribute missing from the response gets a placeholder text, so an admin
            // can see which configured names do not exist. AddFirst puts each one on top, so the
            // final order from the top is Alias, Fullname, Email, HomeDirectory, Department,
            // CardNumber, Pin, Company.
            if (Config.DomainUseCompany && !string.IsNullOrEmpty(domain.Fields.Company) && !jObject.ContainsKey(domain.Fields.Company))
            {
                jObject.AddFirst(new JProperty(domain.Fields.Company, "Attribute for Company does not exist"));
            }
            if (!string.IsNullOrEmpty(domain.Fields.Pin) && !jObject.ContainsKey(domain.Fields.Pin))
            {
                jObject.AddFirst(new JProperty(domain.Fields.Pin, "Attribute for Pin does not exist"));
            }
            if (!string.IsNullOrEmpty(domain.Fields.CardNumber) && !jObject.ContainsKey(domain.Fields.CardNumber))
            {
                jObject.AddFirst(new JProperty(domain.Fields.CardNumber, "Attribute for CardNumber does not exist"));
            }
            if (!string.IsNullOrEmpty(domain.Fields.Department) && !jObject.ContainsKey(domain.Fields.Department))
            {
                jObject.AddFirst(new JProperty(domain.Fields.Department, "Attribute for Department does not exist"));
            }
            if (!string.IsNullOrEmpty(domain.Fields.HomeDirectory) && !jObject.ContainsKey(domain.Fields.HomeDirectory))
            {
                jObject.AddFirst(new JProperty(domain.Fields.HomeDirectory, "Attribute for HomeDirectory does not exist"));
            }
            if (!string.IsNullOrEmpty(domain.Fields.Email) && !jObject.ContainsKey(domain.Fields.Email))
            {
                jObject.AddFirst(new JProperty(domain.Fields.Email, "Attribute for Email does not exist"));
            }
            if (!string.IsNullOrEmpty(domain.Fields.Fullname) && !jObject.ContainsKey(domain.Fields.Fullname))
            {
                jObject.AddFirst(new JProperty(domain.Fields.Fullname, "Attribute for Fullname does not exist"));
            }
            if (!string.IsNullOrEmpty(domain.Fields.Alias) && !jObject.ContainsKey(domain.Fields.Alias))
            {
                jObject.AddFirst(new JProperty(domain.Fields.Alias, "Attribute for Alias does not exist"));
            }

            return jObject.ToString(Newtonsoft.Json.Formatting.Indented);
		}

		/// <summary>
		/// Finds the one user whose attribute 'where' equals 'search'. It tries an exact $filter
		/// query first and, only if that request returns null, a $search query whose results are
		/// checked here. Throws UserNotFound when neither yields a match.
		/// </summary>
		public static AzureAdUser SearchUser(IDomain domain, string where, string search)
		{
			var attributesPart = "";
			if (!string.IsNullOrEmpty(domain.Fields.Fullname))
			{
				attributesPart += "," + domain.Fields.Fullname;
			}
			if (!string.IsNullOrEmpty(domain.Fields.Email))
			{
				attributesPart += "," + domain.Fields.Email;
			}
			if (!string.IsNullOrEmpty(domain.Fields.HomeDirectory))
			{
				attributesPart += "," + domain.Fields.HomeDirectory;
			}
			if (!string.IsNullOrEmpty(domain.Fields.Department))
			{
				attributesPart += "," + domain.Fields.Department;
			}
			if (!string.IsNullOrEmpty(domain.Fields.CardNumber))
			{
				attributesPart += "," + domain.Fields.CardNumber;
			}
			if (!string.IsNullOrEmpty(domain.Fields.Pin))
			{
				attributesPart += "," + domain.Fields.Pin;
			}
			if (!string.IsNullOrEmpty(domain.Fields.Alias))
			{
                attributesPart += "," + domain.Fields.Alias;
			}
			if (Config.DomainUseCompany && !string.IsNullOrEmpty(domain.Fields.Company))
			{
				attributesPart += "," + domain.Fields.Company;
			}

			JObject userJson = null;
			// GetData does not log a failed filter request as an error unless extra logging is on,
			// because the search fallback follows.
			var graphResponse = GetDataFromGraphApi(domain, GRAPH_API_USER_FILTER, where, search, attributesPart);
			if (graphResponse != null)
			{
				var result = (JArray)graphResponse["value"];
				if (result == null || result.Count == 0)
					throw AuthException.UserNotFound;

				// The filter already matched the value exactly, so the first result is taken; when
				// several users share the value, Graph's order decides.
				userJson = (JObject)result.First;
			}
			else
			{
				// Each $search result is compared here, either as a plain string or, for a
				// multi-valued attribute, by its first element only. E.g. search '1234' matches a
				// candidate whose value is ['1234','99'] but not ['99','1234'].
				graphResponse = GetDataFromGraphApi(domain, GRAPH_API_USER_SEARCH, where, search, attributesPart);
				if (graphResponse != null)
				{
					var result = (JArray)graphResponse["value"];
					if (result == null || result.Count == 0)
						throw AuthException.UserNotFound;

					foreach (var item in result)
					{
						var candidate = (JObject)item;
						if (candidate.ContainsKey(where))
						{
							// For an array value ToString() yields JSON text, which never equals a
							// plain search value, so arrays always go to the branch below.
							if (candidate[where].ToString() == search)
							{
								userJson = candidate;
								break;
							}
							else
							{
								// An empty array makes First() throw; the catch simply moves on to
								// the next candidate.
								try
								{
									if (candidate[where].Type == JTokenType.Array)
									{
										var values = (JArray)candidate[where];
										var value = values.First().ToString();
										if (value == search)
										{
											userJson = candidate;
											break;
										}
									}
								}
								catch (Exception)
								{
									// ignore
								}
							}
						}
					}
				}
			}

			// Reached with null when the search response was null or no candidate matched exactly.
			if (userJson == null)
				throw AuthException.UserNotFound;

			return JObjectToAzureAdUser(domain, userJson);
		}

		/// <summary>
		/// Uses the same $select as GetUser. $top sets the page size from
		/// Config.AzureAdGraphApiMaxResults, and the pages are merged, so every user of the tenant
		/// is mapped and returned.
		/// </summary>
		public static List<AzureAdUser> GetAllUsers(IDomain domain)
		{
			var azureAdUsers = new List<AzureAdUser>();

			var attributesPart = "";
			if (!string.IsNullOrEmpty(domain.Fields.Fullname))
			{
				attributesPart += "," + domain.Fields.Fullname;
			}
			if (!string.IsNullOrEmpty(domain.Fields.Email))
			{
				attributesPart += "," + domain.Fields.Email;
			}
			if (!string.IsNullOrEmpty(domain.Fields.HomeDirectory))
			{
				attributesPart += "," + domain.Fields.HomeDirectory;
			}
			if (!string.IsNullOrEmpty(domain.Fields.Department))
			{
				attributesPart += "," + domain.Fields.Department;
			}
			if (!string.IsNullOrEmpty(domain.Fields.CardNumber))
			{
				attributesPart += "," + domain.Fields.CardNumber;
			}
			if (!string.IsNullOrEmpty(domain.Fields.Pin))
			{
				attributesPart += "," + domain.Fields.Pin;
			}
			if (!string.IsNullOrEmpty(domain.Fields.Alias))
			{
				attributesPart += "," + domain.Fields.Alias;
			}
			if (Config.DomainUseCompany && !string.IsNullOrEmpty(domain.Fields.Company))
			{
				attributesPart += "," + domain.Fields.Company;
			}

			var jObject = GetDataFromGraphApi(domain, GRAPH_API_USERS, attributesPart);
			foreach (JObject userJson in (JArray)jObject["value"])
			{
				var azureAdUser = JObjectToAzureAdUser(domain, userJson);
				azureAdUsers.Add(azureAdUser);
			}

			return azureAdUsers;
		}

		/// <summary>
		/// Authenticates a user that already exists locally with an Entra ID login. AuthExceptions
		/// pass through unchanged; any other exception is logged and reported as UserNotFound.
		/// </summary>
		public static IUser Validate(string username, string password)
		{
			// this code is only for: AUTHENTICATION_AZURE_AD and AFTER_LDAP_FAIL_AZURE_AD

			try
			{
				// Accepts a name, alias or UPN, but only users whose login type is AzureAd.
				var user = DataBase.UserFactory.FindByNameOrAliasOrUpn(username, true);
				if (user == null || user.Login.Type != LoginType.AzureAd)
					throw AuthException.UserNotFound;

				var domain = DataBase.DomainFactory.FindByName(user.Login.DomainName);
				if (domain == null)
				{
					// should not happen
					Logger.System().Error("Can't find domain '" + user.Login.DomainName + "'");
					throw AuthException.InternalError;
				}

				// Self-enrollment domains make no Graph or MSAL call: the pin stored on the local
				// record is compared as the password.
				if (domain.AzureAd.SelfEnrollment)
				{
					// check the pin
					if (user.Pin == password)
					{
						// correct password
						return user;
					}
					else
					{
						throw AuthException.CredentialsWrong;
					}
				}

				// Signs in with the text the caller typed, plus the domain addition, not with
				// user.Name.
				username = AzureAdAuthentication.AddAdditionToUsername(domain, username);
				// Login returns normally on success, or when MFA is ignored, and throws otherwise.
				Login(domain, username, password);
				return user;
			}
			catch (AuthException ex)
			{
				// user not found
				throw ex;
			}
			catch (Exception ex)
			{
				Logger.System().Error("username=" + username + " Exception= " + ex);
			}

			throw AuthException.UserNotFound;
		}

		public static string ValidateUnknownUser(IDomain domain, string username, string password)
		{
			if (string.IsNullOrEmpty(username))
				throw AuthException.UserNotFound;

			username = AzureAdAuthentication.AddAdditionToUsername(domain, username);

			try
			{
				Login(domain, username, password);

				// success login
				return username;
			}
			catch (AuthException ex)
			{
				// user not found
				throw ex;
			}
			catch (Exception ex)
			{
				// Logs against the domain name when it is available, otherwise to the system log.
				if (domain != null && domain.Name != null)
				{
					Logger.General().Error(domain.Name, ex);
				}
				else
				{
					Logger.System().Error(ex);
				}
				throw AuthException.AuthServerUnreachable;
			}
		}

		/// <summary>
		/// Returns null when the domain maps no pin attribute or the pin is empty. Otherwise
		/// SearchUser runs, which throws UserNotFound rather than returning null when nobody
		/// matches.
		/// </summary>
		public static AzureAdUser FindByPin(IDomain domain, string pin)
		{
			if (!string.IsNullOrEmpty(domain.Fields.Pin) && !string.IsNullOrEmpty(pin))
			{
				return SearchUser(domain, domain.Fields.Pin, pin);
			}

			return null;
		}

		/// <summary>
		/// Same rules as FindByPin, using the card-number attribute.
		/// </summary>
		public static AzureAdUser FindByCardNumber(IDomain domain, string cardNumber)
		{
			if (!string.IsNullOrEmpty(domain.Fields.CardNumber) && !string.IsNullOrEmpty(cardNumber))
			{
				return SearchUser(domain, domain.Fields.CardNumber, cardNumber);
			}

			return null;
		}

		/// <summary>
		/// With Config.CheckUserInDomainAtEveryLogin, reloads the user from Graph on every login
		/// and syncs the local record through SynchronizeUserAzureAd, which gets user by ref and
		/// may replace it. Otherwise the user is returned untouched.
		/// </summary>
		public static IUser ValidateByName(IUser user)
		{
			if (Config.CheckUserInDomainAtEveryLogin)
			{
				var sw = new Stopwatch();
				sw.Start();

				var domain = DataBase.DomainFactory.FindByOID(user.Login.DomainId);
				if (domain == null)
				{
					throw AuthException.InternalError;
				}

				// GetUser applies the domain addition to user.Name and throws UserNotFound when
				// Graph does not know the name.
				var aad_user = GetUser(domain, user.Name);
				if (aad_user == null)
				{
					throw AuthException.UserNotFound;
				}

				var domainAuthentication = new DomainAuthentication();
				domainAuthentication.SynchronizeUserAzureAd(domain, aad_user, ref user);

				sw.Stop();
				Logger.General().Info(domain.Name, "Checked user '" + user.Name + "' in " + sw.ElapsedMilliseconds + " ms");

				return user;
			}

			return user;
		}

		/// <summary>
		/// Writes cardId into the user's card-number attribute via PATCH, unless a card number
		/// already exists and Config.CardAssignOverwritesOldCardIds is off. Every error, including
		/// a failed PATCH, is logged and sent to the event log and never thrown.
		/// </summary>
		public static void UpdateCardId(string ipOrSerial, IUser user, IDomain domain, string cardId)
		{
			var userWithDomain = string.Empty;

			try
			{
				var sw = new Stopwatch();
				sw.Start();

				userWithDomain = user.Name + "@" + domain.Name;
				Logger.General().Info(ipOrSerial, "UpdateCardId for user " + userWithDomain + " to cardId='" + cardId + "' started.");

				// first read old cardId
				var oldCardIds = string.Empty;
				try
				{
					// If reading the old value fails, it counts as 'no old value', so the write
					// still goes ahead.
					oldCardIds = GetUser(domain, user.Name).CardNumber;
                }
				catch (Exception)
				{
					// ignore
				}
				if (!string.IsNullOrEmpty(oldCardIds) && !Config.CardAssignOverwritesOldCardIds)
				{
					Logger.General().Info(ipOrSerial, "OldCardId '" + oldCardIds + "' for user " + userWithDomain + " found. Will not be overwritten with " + cardId);
					return;
				}

				var jObject = new JObject();
				// The payload is one property named after the configured attribute, e.g.
				// {"employeeId":"12345"} when CardNumber maps to employeeId.
				jObject.Add(domain.Fields.CardNumber, cardId);

				// The PATCH targets the object id stored on the local user; Patch throws on a
				// non-success status, which lands in the catch below.
				SetDataToGraphApi(domain, GRAPH_API_PATCH_USER, jObject.ToString(Newtonsoft.Json.Formatting.None), user.AzureAdObjectId);

				if (string.IsNullOrEmpty(oldCardIds))
                {
					Logger.General().Info(ipOrSerial, "New CardId for user " + userWithDomain + ": '" + cardId + "' set in " + sw.ElapsedMilliseconds + " ms");
				}
                else
                {
					Logger.General().Info(ipOrSerial, "New CardId for user " + userWithDomain + ": '" + cardId + "' set in " + sw.ElapsedMilliseconds + " ms. Overwritten old CardId: '" + oldCardIds + "'");
				}
				EventLogger.Info("event.card_assign.update_ad.success", new string[] { cardId, userWithDomain });
			}
			catch (Exception ex)
			{
				Logger.General().Error(ipOrSerial, "Error while updateding CardId to '" + cardId + "' for user " + userWithDomain + ". Error:" + ex);
				EventLogger.Error("event.card_assign.update_ad.error", new string[] { cardId, userWithDomain, ex.Message });
			}
		}

		/// <summary>
		/// Returns the pin in effect after the call: the new pin when it was written, the existing
		/// directory pin when overwriting is not allowed, or user.Pin on any failure.
		/// alwaysOverwrite bypasses both the existing-pin check and
		/// Config.PinUpdateOverwritesOldPin. Pin values appear in event logs only as '****'.
		/// </summary>
		public static string UpdatePin(IUser user, IDomain domain, string pin, bool alwaysOverwrite)
		{
			var userWithDomain = string.Empty;

			try
			{
				var sw = new Stopwatch();
				sw.Start();

				userWithDomain = user.Name + "@" + domain.Name;
				Logger.General().Info(userWithDomain, "UpdatePin started.");

				// first read old pin
				var oldPins = string.Empty;
				try
				{
					// If reading the old pin fails, it counts as no pin, so the new pin is
					// written.
					oldPins = GetUser(domain, user.Name).Pin;
				}
				catch (Exception)
				{
					// ignore
				}
				// E.g. alwaysOverwrite false, directory pin '1111' and the config option off:
				// '1111' is returned and the given pin is discarded.
				if (!alwaysOverwrite && !string.IsNullOrEmpty(oldPins) && !Config.PinUpdateOverwritesOldPin)
				{
					Logger.General().Info(userWithDomain, "OldPin found. Will not be overwritten.");
					EventLogger.Info("event.pin.update_ad.overwritten", new string[] { "****", userWithDomain, "****" });
					return oldPins;
				}

				var jObject = new JObject();
				jObject.Add(domain.Fields.Pin, pin);

				SetDataToGraphApi(domain, GRAPH_API_PATCH_USER, jObject.ToString(Newtonsoft.Json.Formatting.None), user.AzureAdObjectId);

				if (string.IsNullOrEmpty(oldPins))
				{
					Logger.General().Info(userWithDomain, "New Pin set in " + sw.ElapsedMilliseconds + " ms");
				}
				else
				{
					Logger.General().Info(userWithDomain, "New Pin set in " + sw.ElapsedMilliseconds + " ms. Overwritten old Pin.");
				}
				EventLogger.Info("event.pin.update_ad.success", new string[] { "****", userWithDomain });
			}
			catch (Exception ex)
			{
				Logger.General().Error(userWithDomain, "Error while updateding Pin for user " + userWithDomain + ". Error:" + ex);
				EventLogger.Error("event.pin.update_ad.error", new string[] { "****", userWithDomain, ex.Message });
				// the directory was not changed: the pin in effect stays the user's current one
				return user.Pin;
			}

			return pin;
		}

		public static string AddAdditionToUsername(IDomain domain, string username)
		{
			if (Guid.TryParse(username, out _))
			{
				return username;
			}

			if (!string.IsNullOrEmpty(domain.AzureAd.Addition))
			{
				// check if username already ends with addition
				if (!username.ToLower().EndsWith(domain.AzureAd.Addition.ToLower()))
				{
					username = username + domain.AzureAd.Addition;
				}
			}

			return username;
		}
		#endregion

		#region Private
		/// <summary>
		/// id, accountEnabled, userPrincipalName and userType must be present in the response, or
		/// the indexer or the bool cast throws. For each mapped attribute, a scalar is taken as
		/// text, an array contributes its first element or an empty string when empty, and an
		/// absent attribute leaves the field null.
		/// </summary>
		private static AzureAdUser JObjectToAzureAdUser(IDomain domain, JObject jObject)
		{
			var result = new AzureAdUser();

			result.ObjectId = jObject["id"].ToString();
			result.AccountEnabled = (bool)jObject["accountEnabled"];
			result.UserPrincipalName = jObject["userPrincipalName"].ToString();
			result.isGuest = jObject["userType"].ToString().ToLower() == "guest";

			if (!string.IsNullOrEmpty(domain.Fields.Fullname) && jObject.ContainsKey(domain.Fields.Fullname))
			{
				if (jObject[domain.Fields.Fullname].Type == JTokenType.Array)
				{
					result.FullName = ((JArray)jObject[domain.Fields.Fullname]).LongCount() == 0 ? string.Empty : ((JArray)jObject[domain.Fields.Fullname]).First().ToString();
				}
				else
				{
					result.FullName = jObject[domain.Fields.Fullname].ToString();
				}
			}

			if (!string.IsNullOrEmpty(domain.Fields.Email) && jObject.ContainsKey(domain.Fields.Email))
			{
				if (jObject[domain.Fields.Email].Type == JTokenType.Array)
				{
					result.Email = ((JArray)jObject[domain.Fields.Email]).LongCount() == 0 ? string.Empty : ((JArray)jObject[domain.Fields.Email]).First().ToString();
				}
				else
				{
					result.Email = jObject[domain.Fields.Email].ToString();
				}
			}

			if (!string.IsNullOrEmpty(domain.Fields.HomeDirectory) && jObject.ContainsKey(domain.Fields.HomeDirectory))
			{
				if (jObject[domain.Fields.HomeDirectory].Type == JTokenType.Array)
				{
					result.HomeDirectory = ((JArray)jObject[domain.Fields.HomeDirectory]).LongCount() == 0 ? string.Empty : ((JArray)jObject[domain.Fields.HomeDirectory]).First().ToString();
				}
				else
				{
					result.HomeDirectory = jObject[domain.Fields.HomeDirectory].ToString();
				}
			}

			if (!string.IsNullOrEmpty(domain.Fields.Department) && jObject.ContainsKey(domain.Fields.Department))
			{
				if (jObject[domain.Fields.Department].Type == JTokenType.Array)
				{
					result.Department = ((JArray)jObject[domain.Fields.Department]).LongCount() == 0 ? string.Empty : ((JArray)jObject[domain.Fields.Department]).First().ToString();
				}
				else
				{
					result.Department = jObject[domain.Fields.Department].ToString();
				}
			}

			if (!string.IsNullOrEmpty(domain.Fields.CardNumber) && jObject.ContainsKey(domain.Fields.CardNumber))
			{
				if (jObject[domain.Fields.CardNumber].Type == JTokenType.Array)
				{
					result.CardNumber = ((JArray)jObject[domain.Fields.CardNumber]).LongCount() == 0 ? string.Empty : ((JArray)jObject[domain.Fields.CardNumber]).First().ToString();
				}
				else
				{
					result.CardNumber = jObject[domain.Fields.CardNumber].ToString();
				}
			}

			if (!string.IsNullOrEmpty(domain.Fields.Pin) && jObject.ContainsKey(domain.Fields.Pin))
			{
				if (jObject[domain.Fields.Pin].Type == JTokenType.Array)
				{
					result.Pin = ((JArray)jObject[domain.Fields.Pin]).LongCount() == 0 ? string.Empty : ((JArray)jObject[domain.Fields.Pin]).First().ToString();
				}
				else
				{
					result.Pin = jObject[domain.Fields.Pin].ToString();
				}
			}

			if (!string.IsNullOrEmpty(domain.Fields.Alias) && jObject.ContainsKey(domain.Fields.Alias))
			{
                if (jObject[domain.Fields.Alias].Type == JTokenType.Array)
				{
                    result.Alias = ((JArray)jObject[domain.Fields.Alias]).LongCount() == 0 ? string.Empty : ((JArray)jObject[domain.Fields.Alias]).First().ToString();
				}
				else
				{
                    result.Alias = jObject[domain.Fields.Alias].ToString();
				}

                // With AliasRemoveSpaces, the alias is passed through
                // RemoveSpecialCharsAndShortenTo20; an empty result keeps the unprocessed alias.
                if (domain.Fields.AliasRemoveSpaces)
				{
					var alias = quaravan.Core.DB.DataBase.UserFactory.RemoveSpecialCharsAndShortenTo20(result.Alias);
					if (!string.IsNullOrEmpty(alias))
					{
						result.Alias = alias;
					}
				}
			}

			// Read only under Config.DomainUseCompany, the same condition that adds Company to the
			// $select list.
			if (Config.DomainUseCompany && !string.IsNullOrEmpty(domain.Fields.Company) && jObject.ContainsKey(domain.Fields.Company))
			{
				if (jObject[domain.Fields.Company].Type == JTokenType.Array)
				{
					result.Company = ((JArray)jObject[domain.Fields.Company]).LongCount() == 0 ? string.Empty : ((JArray)jObject[domain.Fields.Company]).First().ToString();
				}
				else
				{
					result.Company = jObject[domain.Fields.Company].ToString();
				}
			}

			return result;
		}

		/// <summary>
		/// Runs the MSAL username/password flow as a public client with the domain's client id
		/// against the multi-organization authority, requesting User.Read and User.ReadBasic.All.
		/// The token itself is not kept: returning means success. Known failures become
		/// AuthExceptions by message prefix or error code; other MSAL errors are rethrown as they
		/// are.
		/// </summary>
		private static void Login(IDomain domain, string username, string password)
		{
			var options = new PublicClientApplicationOptions
			{
				AadAuthorityAudience = AadAuthorityAudience.AzureAdMultipleOrgs,
				AzureCloudInstance = AzureCloudInstance.AzurePublic,
				ClientCapabilities = null,
				ClientId = domain.AzureAd.ClientId,
				ClientName = null,
				ClientVersion = null,
				EnablePiiLogging = false,
				Instance = null,
				IsDefaultPlatformLoggingEnabled = false,
				KerberosServicePrincipalName = "",
				LegacyCacheCompatibilityEnabled = true,
				LogLevel = LogLevel.Error,
				RedirectUri = null,
				TenantId = null,
				TicketContainer = Microsoft.Identity.Client.Kerberos.KerberosTicketContainer.IdToken,
			};
			var publicClientApplication = PublicClientApplicationBuilder.CreateWithApplicationOptions(options).Build();
			
			var httpClient = new HttpClient();

			// AcquireTokenByUsernamePassword is called with a SecureString, so the password is
			// copied into one character by character and then frozen.
			var securePassword = new SecureString();
			Array.ForEach(password.ToArray(), securePassword.AppendChar);
			securePassword.MakeReadOnly();
			try
			{
				try
                {
					// .Result blocks the calling thread and wraps failures in an
					// AggregateException, which is unwrapped below.
					var tokenResult = publicClientApplication.AcquireTokenByUsernamePassword(new[] { "User.Read", "User.ReadBasic.All" }, username, securePassword).ExecuteAsync().Result;
				}
				catch (AggregateException ex)
				{
					// The first MSAL exception among the inner ones is rethrown alone, so the
					// typed catch clauses of the outer try can match it. With none, the
					// AggregateException itself propagates.
					Exception msalException = null;
					foreach (Exception e in ex.InnerExceptions)
					{
						if (e is MsalUiRequiredException || e is MsalServiceException || e is MsalClientException)
						{
							msalException = msalException ?? e;
						}
						else
						{
							Logger.System().Error("Unknown exception in AggregateException: {0}", e);
						}
					}
					if (msalException != null)
					{
						throw msalException;
					}
					else
					{
						throw;
					}
				}
			}
			catch (MsalUiRequiredException ex)
			{
				// Matched by message prefix: these codes count as MFA required. With
				// Config.AzureAdIgnoreMfa, returning here counts as a successful login; otherwise
				// MfaError is thrown.
				if (ex.Message.StartsWith("AADSTS50072")
					|| ex.Message.StartsWith("AADSTS50074") // Strong authentication is required, but your account does not have a phone number listed
					|| ex.Message.StartsWith("AADSTS50076")
					|| ex.Message.StartsWith("AADSTS50078")
					|| ex.Message.StartsWith("AADSTS50079"))
				{
					// user must use MFA to sign in to the resource; prompt for MFA.
					if (Config.AzureAdIgnoreMfa)
					{
						Logger.General().Info(domain.Name, "Login for user " + username + ". MFA will be ignored. Message=" + ex.Message);
						return;
					}
					else
					{
						Logger.General().Warning(domain.Name, "Login for user " + username + ". MFA_Error. Message=" + ex.Message);
						throw AuthException.MfaError;
					}
				}
				else if (ex.Message.StartsWith("AADSTS50126"))
				{
					Logger.General().Warning(domain.Name, "Login for user " + username + ". WrongPassword. Message=" + ex.Message);
					throw AuthException.WrongPassword;
				}
				else if (ex.Message.StartsWith("AADSTS70002"))
				{
					Logger.General().Warning(domain.Name, "Login for user " + username + ". CredentialsWrong. Message=" + ex.Message);
					throw AuthException.CredentialsWrong;
				}
				else if (ex.Message.StartsWith("AADSTS50055"))
				{
					Logger.General().Warning(domain.Name, "Login for user " + username + ". PasswordExpired. Message=" + ex.Message);
					throw AuthException.PasswordExpired;
				}
				else
				{
					// Any other UI-required error is logged and rethrown raw, so callers map it
					// through their generic exception handling.
					Logger.General().Error(domain.Name, "Login for user " + username + " MsalUiRequiredException= " + ex);
					throw ex;
				}
			}
			catch (MsalServiceException ex) when (ex.ErrorCode == "invalid_request")
			{
				// Configuration-type service errors are logged and rethrown raw:
				// ValidateUnknownUser turns them into AuthServerUnreachable, and Validate turns
				// them into UserNotFound. Service errors with codes not listed here propagate
				// unlogged.
				Logger.General().Error(domain.Name, "Login for user " + username + " MsalUiRequiredException (invalid_request)= " + ex);
				throw ex;
			}
			catch (MsalServiceException ex) when (ex.ErrorCode == "unauthorized_client")
			{
				Logger.General().Error(domain.Name, "Login for user " + username + " MsalUiRequiredException (unauthorized_client)= " + ex);
				throw ex;
			}
			catch (MsalServiceException ex) when (ex.ErrorCode == "invalid_client")
			{
				// if password is wrong and user not in AAD, we will get here
				Logger.General().Warning(domain.Name, "Login for user " + username + " MsalUiRequiredException (invalid_client). CredentialsWrong. Message=" + ex.Message);
				throw AuthException.CredentialsWrong;
			}
			catch (MsalClientException ex) when (ex.ErrorCode == "unknown_user_type")
			{
				Logger.General().Error(domain.Name, "Login for user " + username + " MsalUiRequiredException (unknown_user_type)= " + ex);
				// These client-side MSAL errors all map to UserNotFound.
				throw AuthException.UserNotFound;
			}
			catch (MsalClientException ex) when (ex.ErrorCode == "user_realm_discovery_failed")
			{
				Logger.General().Error(domain.Name, "Login for user " + username + " MsalUiRequiredException (user_realm_discovery_failed)= " + ex);
				throw AuthException.UserNotFound;
			}
			catch (MsalClientException ex) when (ex.ErrorCode == "unknown_user")
			{
				Logger.General().Error(domain.Name, "Login for user " + username + " MsalUiRequiredException (unknown_user)= " + ex);
				throw AuthException.UserNotFound;
			}
			catch (MsalClientException ex) when (ex.ErrorCode == "parsing_wstrust_response_failed")
			{
				Logger.General().Error(domain.Name, "Login for user " + username + " MsalUiRequiredException (parsing_wstrust_response_failed)= " + ex);
				throw AuthException.UserNotFound;
			}
		}

		/// <summary>
		/// Gets the access token from Microsoft Entra ID using the client credentials flow.
		/// </summary>
		/// <param name="tenantId">The tenant id.</param>
		/// <param name="clientId">The client id.</param>
		/// <param name="clientSecret">The client secret.</param>
		/// <returns>an object of type AuthenticationResult.</returns>
		private static AuthenticationResult GetAccessToken(string tenantId, string clientId, string clientSecret)
		{
			// Blocks on the async call, and the first MsalServiceException inside the
			// AggregateException is rethrown alone. Every failure ends as a plain Exception whose
			// text is a localized message, '<br><br>' and the original message, ready for the HTML
			// UI.
			try
			{
				try
				{
					// The authority is the tenant's endpoint, and the '.default' scope requests
					// the application permissions granted to the app for Graph.
					var result = ConfidentialClientApplicationBuilder.Create(clientId)
						.WithClientSecret(clientSecret)
						.WithAuthority(new Uri("https://login.microsoftonline.com/" + tenantId))
						.Build().AcquireTokenForClient(new[] { "https://graph.microsoft.com/.default" })
						.ExecuteAsync().Result;

					return result;
				}
				catch (AggregateException ex)
				{
					MsalServiceException result = null;
					foreach (Exception e in ex.InnerExceptions)
					{
						if (e is MsalServiceException)
						{
							result = result ?? (MsalServiceException)e;
						}
						else
						{
							Logger.System().Error("Unknown exception in AggregateException: {0}", e);
						}
					}
					if (result != null)
					{
						throw result;
					}

					// rethrow, no meaningful inner exception exists
					throw;
				}
			}
			catch (MsalServiceException ex) when (ex.Message.Contains("AADSTS70011"))
			{
				// A message containing AADSTS70011 gets its own log line; the exception thrown to
				// the caller has the same form as in the general case.
				Logger.System().Error("Scope provided is not supported. " + ex);

				throw new Exception(Text.GetText("domain.box.add.domain.azure_ad.token_error") + "<br><br>" + ex.Message);
			}
			catch (Exception ex)
			{
				Logger.System().Error("Error while getting Token: " + ex);

				throw new Exception(Text.GetText("domain.box.add.domain.azure_ad.token_error") + "<br><br>" + ex.Message);
			}
		}

		/// <summary>
		/// Holds one v1.0 Graph path template whose {n} placeholders are filled with string.Format
		/// in GetData, Patch and the 'No token' log line. GetData compares instances by reference.
		/// </summary>
		private class GraphApiUrl
		{
			private string _url;
			private static string GRAPH_API_URL = "https://graph.microsoft.com/v1.0/";

			public GraphApiUrl(string parameters)
			{
				_url = GRAPH_API_URL + parameters;
			}

			public string Url => _url;
		}

		/// <summary>
		/// These fields are built once by the static initializer, so
		/// Config.AzureAdGraphApiMaxResults is read on first use of the class and later config
		/// changes do not alter $top. {0} receives attributesPart with its leading comma.
		/// </summary>
		private static readonly GraphApiUrl GRAPH_API_USERS = new GraphApiUrl("users?$top=" + Config.AzureAdGraphApiMaxResults + "&$select=Id,AccountEnabled,UserPrincipalName,UserType{0}");
		/// <summary>
		/// {0} is a UPN or object id, and {1} the comma-led attributesPart.
		/// </summary>
		private static readonly GraphApiUrl GRAPH_API_USER = new GraphApiUrl("users/{0}?$select=Id,AccountEnabled,UserPrincipalName,UserType{1}");
		private static readonly GraphApiUrl GRAPH_API_USER_2 = new GraphApiUrl("users/{0}?$select={1}");
		/// <summary>
		/// {0} is the attribute name and {1} the value; $search needs the ConsistencyLevel:
		/// eventual header, which GetData always sends.
		/// </summary>
		private static readonly GraphApiUrl GRAPH_API_USER_SEARCH = new GraphApiUrl("users?$top=" + Config.AzureAdGraphApiMaxResults + "&$search=\"{0}:{1}\"&$select=Id,AccountEnabled,UserPrincipalName,UserType{2}");
		/// <summary>
		/// GetData recognizes this instance to suppress error logging, because SearchUser falls
		/// back to GRAPH_API_USER_SEARCH when it fails.
		/// </summary>
		private static readonly GraphApiUrl GRAPH_API_USER_FILTER = new GraphApiUrl("users?filter={0} eq '{1}'&$select=Id,AccountEnabled,UserPrincipalName,UserType{2}");
		/// <summary>
		/// {0} is the user's object id or UPN.
		/// </summary>
		private static readonly GraphApiUrl GRAPH_API_MEMBER_OF = new GraphApiUrl("users/{0}/memberOf");
		private static readonly GraphApiUrl GRAPH_API_ORGANIZATION = new GraphApiUrl("organization");
		private static readonly GraphApiUrl GRAPH_API_APPLICATION = new GraphApiUrl("applications?$search=\"appId:{0}\"");
		private static readonly GraphApiUrl GRAPH_API_GROUPS = new GraphApiUrl("groups");

		private static readonly GraphApiUrl GRAPH_API_GROUP_MEMBERS = new GraphApiUrl("groups/{0}/members");
		private static readonly GraphApiUrl GRAPH_API_GROUP_MEMBERS_RECURSIVE = new GraphApiUrl("groups/{0}/transitiveMembers");

		/// <summary>
		/// Used with PATCH; {0} is the user's object id.
		/// </summary>
		private static readonly GraphApiUrl GRAPH_API_PATCH_USER = new GraphApiUrl("users/{0}");

		/// <summary>
		/// Reads the credentials from the domain, so domain must not be null here.
		/// </summary>
		private static JObject GetDataFromGraphApi(IDomain domain, GraphApiUrl graphApiUrl, params string[] urlParams)
		{
			return GetDataFromGraphApi(domain, domain.AzureAd.TenantId, domain.AzureAd.ClientId, domain.AzureAd.ClientSecret, graphApiUrl, urlParams);
		}

		private static JObject GetDataFromGraphApi(IDomain domain, string tenantId, string clientId, string clientSecret, GraphApiUrl graphApiUrl, params string[] urlParams)
		{
			var token = (string)null;
			var tokenExpiresOn = DateTimeOffset.MinValue;
			if (domain != null)
			{
				domain = DataBase.DomainFactory.FindByOID(domain.Oid);
				if (domain != null && !string.IsNullOrEmpty(domain.AzureAd.Token) && domain.AzureAd.TokenExpiresOn != DateTimeOffset.MinValue)
				{
					token = domain.AzureAd.Token;
					tokenExpiresOn = domain.AzureAd.TokenExpiresOn;
				}
			}
			// E.g. at 12:00:00 UTC, a token expiring at 12:00:40 is refreshed, while one expiring
			// at 12:01:30 is reused.
			if (string.IsNullOrEmpty(token) || tokenExpiresOn.CompareTo(DateTimeOffset.UtcNow.AddMinutes(1)) <= 0) // 1 min, to secure long duration requests
			{
				var sw = new Stopwatch();
				sw.Start();

				Logger.System().Info("Token expired. Getting new token ...");
				// GetAccessToken throws on failure, so the 'Can't receive token' branch below runs
				// only for a result without an access token.
				var tokenResult = GetAccessToken(tenantId, clientId, clientSecret);
				sw.Stop();
				if (tokenResult != null && !string.IsNullOrEmpty(tokenResult.AccessToken))
				{
					Logger.System().Info("Token received token in " + sw.ElapsedMilliseconds + " ms");

					token = tokenResult.AccessToken;
					tokenExpiresOn = tokenResult.ExpiresOn;

					if (domain != null)
					{
						// Cached on the domain object loaded above, so later calls reuse the token
						// until it nears expiry.
						domain.AzureAd.Token = token;
						domain.AzureAd.TokenExpiresOn = tokenExpiresOn;
					}
				}
				else
				{
					Logger.System().Info("Can't receive token. Time: " + sw.ElapsedMilliseconds + " ms");
				}
			}

			if (!string.IsNullOrEmpty(token))
			{
				var jObject = GetData(token, graphApiUrl, urlParams);

				if (jObject == null)
				{
					return null;
				}

				var nextLink = string.Empty;
				if (jObject.ContainsKey("@odata.nextLink"))
				{
					nextLink = jObject["@odata.nextLink"].ToString();
				}
				while (!string.IsNullOrEmpty(nextLink))
				{
					// nextLink is a complete URL, so the string overload is called directly,
					// without template formatting.
					var nextPage = GetData(token, nextLink);
					if (nextPage.ContainsKey("@odata.nextLink"))
					{
						nextLink = nextPage["@odata.nextLink"].ToString();
					}
					else
					{
						nextLink = null;
					}

					var pageValues = (JArray)jObject["value"];
					var nextPageValues = (JArray)nextPage["value"];
					// Merge concatenates arrays by default, so e.g. pages of 100 and 37 users
					// become one value array of 137 on the first page's object.
					pageValues.Merge(nextPageValues);
				}

				return jObject;
			}
			else
			{
				Logger.System().Error("No token for " + string.Format(graphApiUrl.Url, urlParams));
			}

			return null;
		}

		/// <summary>
		/// Formats the template; error logging is switched off only for GRAPH_API_USER_FILTER.
		/// </summary>
		private static JObject GetData(string accessToken, GraphApiUrl graphApiUrl, params string[] urlParams)
		{
			var webApiUrl = string.Format(graphApiUrl.Url, urlParams);
			if (Config.AzureAdExtraLogging)
			{
				Logger.System().Info("AzureAdExtraLogging. webApiUrl=" + webApiUrl);
			}
			return GetData(accessToken, webApiUrl, graphApiUrl != GRAPH_API_USER_FILTER);
		}

		/// <summary>
		/// Sends one GET through a new HttpClient with a JSON Accept header, a bearer token and
		/// ConsistencyLevel: eventual. It returns the parsed object on a success status, or null on
		/// any other status or an empty token. The body of a failed response is logged only when
		/// logError or extra logging is on.
		/// </summary>
		private static JObject GetData(string accessToken, string webApiUrl, bool logError = true)
		{
			var httpClient = new HttpClient();

			if (!string.IsNullOrEmpty(accessToken))
			{
				var defaultRequestHeaders = httpClient.DefaultRequestHeaders;
				if (defaultRequestHeaders.Accept == null || !defaultRequestHeaders.Accept.Any(m => m.MediaType == "application/json"))
				{
					httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
				}
				defaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

				defaultRequestHeaders.Add("ConsistencyLevel", "eventual");

				var sw = new Stopwatch();
				sw.Start();

				var response = httpClient.GetAsync(webApiUrl).Result;
				if (response.IsSuccessStatusCode)
				{
					// https://www.newtonsoft.com/json/help/html/ReadArbitraryData.htm

					var jsonResult = response.Content.ReadAsStringAsync().Result;

					var elapsed = sw.ElapsedMilliseconds;
					if (Config.AzureAdExtraLogging)
					{
						Logger.System().Info("AzureAdExtraLogging. webApiUrl=" + webApiUrl + " --> " + jsonResult + " in " + elapsed + " ms");
					}

					// The 'as' cast yields null when the body is a JSON array, a scalar or empty,
					// not an object.
					var json = JsonConvert.DeserializeObject(jsonResult) as JObject;
					if (Config.AzureAdExtraLogging)
					{
						Logger.System().Info("AzureAdExtraLogging. webApiUrl=" + webApiUrl + " --> " + json + " in " + elapsed + " ms");
					}
					return json;
				}
				else
				{
					if (logError || Config.AzureAdExtraLogging)
					{
						Logger.System().Error("Failed to call the web API (" + webApiUrl + "): " + response.StatusCode);
						var content = response.Content.ReadAsStringAsync().Result;
						Logger.System().Error("Content (" + webApiUrl + "): " + content);
					}
				}
			}

			return null;
		}
		/// <summary>
		/// Reads the credentials from the domain, so domain must not be null here.
		/// </summary>
		private static JObject SetDataToGraphApi(IDomain domain, GraphApiUrl graphApiUrl, string payLoad, params string[] urlParams)
		{
			return SetDataToGraphApi(domain, domain.AzureAd.TenantId, domain.AzureAd.ClientId, domain.AzureAd.ClientSecret, graphApiUrl, payLoad, urlParams);
		}

		private static JObject SetDataToGraphApi(IDomain domain, string tenantId, string clientId, string clientSecret, GraphApiUrl graphApiUrl, string payLoad, params string[] urlParams)
		{
			var token = (string)null;
			var tokenExpiresOn = DateTimeOffset.MinValue;
			if (domain != null)
			{
				domain = DataBase.DomainFactory.FindByOID(domain.Oid);
				if (domain != null && !string.IsNullOrEmpty(domain.AzureAd.Token) && domain.AzureAd.TokenExpiresOn != DateTimeOffset.MinValue)
				{
					token = domain.AzureAd.Token;
					tokenExpiresOn = domain.AzureAd.TokenExpiresOn;
				}
			}
			if (string.IsNullOrEmpty(token) || tokenExpiresOn.CompareTo(DateTimeOffset.UtcNow.AddMinutes(1)) <= 0) // 1 min, to secure long duration requests
			{
				var sw = new Stopwatch();
				sw.Start();

				Logger.System().Info("Token expired. Getting new token ...");
				var tokenResult = GetAccessToken(tenantId, clientId, clientSecret);
				sw.Stop();
				if (tokenResult != null && !string.IsNullOrEmpty(tokenResult.AccessToken))
				{
					Logger.System().Info("Token received token in " + sw.ElapsedMilliseconds + " ms");

					token = tokenResult.AccessToken;
					tokenExpiresOn = tokenResult.ExpiresOn;

					if (domain != null)
					{
						domain.AzureAd.Token = token;
						domain.AzureAd.TokenExpiresOn = tokenExpiresOn;
					}
				}
				else
				{
					Logger.System().Info("Can't receive token. Time: " + sw.ElapsedMilliseconds + " ms");
				}
			}

			if (!string.IsNullOrEmpty(token))
			{
				// Patch throws on a non-success status, so a null here means an empty or
				// non-object success body.
				var jObject = Patch(token, graphApiUrl, payLoad, urlParams);

				if (jObject == null)
				{
					return null;
				}

				var nextLink = string.Empty;
				if (jObject.ContainsKey("@odata.nextLink"))
				{
					nextLink = jObject["@odata.nextLink"].ToString();
				}
				while (!string.IsNullOrEmpty(nextLink))
				{
					var nextPage = GetData(token, nextLink);
					if (nextPage.ContainsKey("@odata.nextLink"))
					{
						nextLink = nextPage["@odata.nextLink"].ToString();
					}
					else
					{
						nextLink = null;
					}

					var pageValues = (JArray)jObject["value"];
					var nextPageValues = (JArray)nextPage["value"];
					pageValues.Merge(nextPageValues);
				}

				return jObject;
			}
			else
			{
				Logger.System().Error("No token for " + string.Format(graphApiUrl.Url, urlParams));
			}

			return null;
		}

		private static JObject Patch(string accessToken, GraphApiUrl graphApiUrl, string payLoad, params string[] urlParams)
		{
			var webApiUrl = string.Format(graphApiUrl.Url, urlParams);
			if (Config.AzureAdExtraLogging)
			{
				Logger.System().Info("AzureAdExtraLogging. webApiUrl=" + webApiUrl);
			}
			return Patch(accessToken, webApiUrl, payLoad);
		}

		/// <summary>
		/// Unlike GetData, a non-success status throws an Exception carrying the status and
		/// response body, which UpdateCardId and UpdatePin catch and log. An empty success body
		/// deserializes to null.
		/// </summary>
		private static JObject Patch(string accessToken, string webApiUrl, string payLoad)
		{
			var httpClient = new HttpClient();

			if (!string.IsNullOrEmpty(accessToken))
			{
				var defaultRequestHeaders = httpClient.DefaultRequestHeaders;
				if (defaultRequestHeaders.Accept == null || !defaultRequestHeaders.Accept.Any(m => m.MediaType == "application/json"))
				{
					httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
				}
				defaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

				defaultRequestHeaders.Add("ConsistencyLevel", "eventual");

				var sw = new Stopwatch();
				sw.Start();

				var content = new StringContent(payLoad);
				content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");
				var response = httpClient.Patch(new Uri(webApiUrl), content);
				if (response.IsSuccessStatusCode)
				{
					// https://www.newtonsoft.com/json/help/html/ReadArbitraryData.htm

					var jsonResult = response.Content.ReadAsStringAsync().Result;

					var elapsed = sw.ElapsedMilliseconds;
					if (Config.AzureAdExtraLogging)
					{
						Logger.System().Info("AzureAdExtraLogging. webApiUrl=" + webApiUrl + " --> " + jsonResult + " in " + elapsed + " ms");
					}

					var json = JsonConvert.DeserializeObject(jsonResult) as JObject;
					if (Config.AzureAdExtraLogging)
					{
						Logger.System().Info("AzureAdExtraLogging. webApiUrl=" + webApiUrl + " --> " + json + " in " + elapsed + " ms");
					}
					return json;
				}
				else
				{
					Logger.System().Error("Failed to call the web API (" + webApiUrl + "): " + response.StatusCode);
					var errorContent = response.Content.ReadAsStringAsync().Result;
					Logger.System().Error("Content (" + webApiUrl + "): " + errorContent);

					throw new Exception(response.StatusCode + " " + errorContent);
				}
			}

			return null;
		}

		/// <summary>
		/// Clears the cached token first, so after a failure the domain holds none and the next
		/// Graph call requests a fresh one. On success the new token is stored and message holds
		/// the localized success text with the elapsed milliseconds; on failure message holds the
		/// error text and false is returned.
		/// </summary>
		public static bool ResetToken(IDomain domain, out string message)
		{
			// clear token
			domain.AzureAd.Token = string.Empty;
			domain.AzureAd.TokenExpiresOn = DateTimeOffset.MinValue;

			try
			{
				var sw = Stopwatch.StartNew();
				Logger.System().Info("Reset Token. Getting new token ...");
				var tokenResult = GetAccessToken(domain.AzureAd.TenantId, domain.AzureAd.ClientId, domain.AzureAd.ClientSecret);
				sw.Stop();
				Logger.System().Info("Token received token in " + sw.ElapsedMilliseconds + " ms");

				domain.AzureAd.Token = tokenResult.AccessToken;
				domain.AzureAd.TokenExpiresOn = tokenResult.ExpiresOn;

				message = string.Format(Text.GetText("domain.panel.fields.reset_token.ok"), sw.ElapsedMilliseconds);
				return true;
			}
			catch (Exception ex)
			{
				Logger.System().Error("Error while reseting Token: " + ex);
				message = string.Format(Text.GetText("domain.panel.fields.reset_token.error"), ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Builds an HTML text describing the cached token: its application roles, its delegated
		/// scopes and its expiry in local time. With no cached token, a fresh one is fetched first
		/// and ResetToken's message is put in front. Errors are appended to the text rather than
		/// thrown.
		/// </summary>
		public static string CheckToken(IDomain domain)
		{
			var result = string.Empty;
			try
			{
				if (string.IsNullOrEmpty(domain.AzureAd.Token))
				{
					// try new, because maybe domain was not open in browser before
					if (!ResetToken(domain, out var message))
					{
						return message;
					}

					result += message + "<br><br>";
				}

				// A JWT has three dot-separated Base64url parts; only the middle payload is
				// decoded, and the signature is not checked.
				string[] parts = domain.AzureAd.Token.Split('.');
				if (parts.Length != 3)
				{
					return "Invalid token format.";
				}

				string payloadBase64 = parts[1];

				// Converts Base64url to standard Base64 and restores the padding: a length mod 4
				// of 2 needs '==' and of 3 needs '=', e.g. 'abcdef' becomes 'abcdef=='. A
				// remainder of 1 is left as it is, and FromBase64String then throws into the
				// catch.
				payloadBase64 = payloadBase64.Replace('-', '+').Replace('_', '/');
				switch (payloadBase64.Length % 4)
				{
					case 2: payloadBase64 += "=="; break;
					case 3: payloadBase64 += "="; break;
				}

				byte[] payloadBytes = Convert.FromBase64String(payloadBase64);
				string payloadJson = Encoding.UTF8.GetString(payloadBytes);

				dynamic tokenPayload = JsonConvert.DeserializeObject(payloadJson);

				// roles lists application permissions and scp delegated ones; a missing claim
				// becomes an empty list, so its section is left out.
				dynamic roles = tokenPayload.roles != null ? tokenPayload.roles.ToObject<List<string>>() : new List<string>();
				dynamic scopes = tokenPayload.scp != null ? tokenPayload.scp.ToObject<List<string>>() : new List<string>();

				if (roles.Count > 0)
				{
					result += string.Format(Text.GetText("domain.panel.fields.check_token.application"), string.Join("<br>", roles));
				}
				if (scopes.Count > 0)
				{
					result += string.Format(Text.GetText("domain.panel.fields.check_token.delegated"), string.Join("<br>", scopes));
				}
				// Shows the expiry stored on the domain, not the exp claim of the payload.
				result += string.Format(Text.GetText("domain.panel.fields.check_token.expires"), domain.AzureAd.TokenExpiresOn.ToLocalTime().ToString());
			}
			catch (Exception ex)
			{
				Logger.System().Error(ex);
				result += ex.Message;
			}

			return result;
		}
		#endregion
	}
}
