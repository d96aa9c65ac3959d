/*
 * Maps synced users into BSON user documents and builds the MongoDB queries, sort orders and
 * projections used to list, search and filter the user collection. FromSyncUser flattens a
 * SyncUser into nested subdocuments and stores lower-cased "_sort" copies of its text fields,
 * which CreateSearchQuery matches and CreateSortByBuilder orders on. GetAllCardIds and GetAllPins
 * scan the same collection and gather each distinct non-empty card id or PIN into a set. The
 * list-strategy members pass paging and counting to GetUsersForQuery and GetTotalCount.
 * CreateFilterQuery turns a map of filter keys into a single AND query.
 */
namespace quaravan.DataBase.Mongo.DB
{
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using Core;
using Core.DB;
using Core.Sync;
using ToolBox.Misc;
using Misc;
using Misc.SelectionBox;
using Misc.ComplexList;
using Misc.PaginatedList;
using Core.Misc;

public sealed partial class UserFactory : IUserFactory, PaginatedListStrategy, IComplexListStrategy, SelectionBoxStrategy
{
	/// <summary>
	/// Optional strings are written as "" rather than left out, so every document has the same
	/// keys. Name and DepartmentName are lower-cased without a null check, so the caller must
	/// supply both. creator_type is always IMPORT here.
	/// </summary>
	private BsonDocument FromSyncUser(SyncUser user)
	{
		// Each *_sort field holds a lower-cased copy for case-free matching and ordering. For
		// example, name "JDoe" is stored with name_sort "jdoe", and the search on name_sort then
		// finds it with the pattern "doe".
		var userBson = new BsonDocument()
			.Add("name", user.Name)
			.Add("name_sort", user.Name.ToLower())
			.Add("name_short", GenerateNameShort(user.Name))
			.Add("upn", (String.IsNullOrEmpty(user.UserPrincipalName)) ? "" : user.UserPrincipalName)
			.Add("upn_sort", (String.IsNullOrEmpty(user.UserPrincipalName)) ? "" : user.UserPrincipalName.ToLower())
			.Add("distinguishedName", (String.IsNullOrEmpty(user.DistinguishedName)) ? "" : user.DistinguishedName)
			.Add("azure_ad_object_id", (String.IsNullOrEmpty(user.AzureAdObjectId)) ? "" : user.AzureAdObjectId)
			.Add("not_allowed", !user.IsActivated)
			.Add("fullname", (String.IsNullOrEmpty(user.Fullname)) ? "" : user.Fullname)
			.Add("fullname_sort", (String.IsNullOrEmpty(user.Fullname)) ? "" : user.Fullname.ToLower())
			.Add("email", (String.IsNullOrEmpty(user.PrimaryEmail)) ? "" : user.PrimaryEmail)
			.Add("email_sort", (String.IsNullOrEmpty(user.PrimaryEmail)) ? "" : user.PrimaryEmail.ToLower())
			.Add("home_directory", (String.IsNullOrEmpty(user.HomeDir)) ? "" : user.HomeDir)
			.Add("department_id", (BOID)user.DepartmentOid)
			.Add("department_name", user.DepartmentName)
			.Add("department_name_sort", user.DepartmentName.ToLower())
			.Add("creator_type", UserCreatorType.IMPORT.ToString());

		// domain_name goes through the conditional Add overload, so the key is left out when the
		// domain name is null instead of being stored as null.
		var login = new BsonDocument()
			.Add("type", user.Login.Type.ToString())
			.Add("domain_id", (BOID)user.Login.DomainId)
			.Add("domain_name", user.Login.DomainName, user.Login.DomainName != null)
			.Add("password", (String.IsNullOrEmpty(user.Login.Password)) ? "" : user.Login.Password)
			.Add("guid", (String.IsNullOrEmpty(user.Login.Guid)) ? "" : user.Login.Guid);
		userBson.Add("login", login);

		// ewb_no_select is taken from the EWB settings but stored at the top level, not inside the
		// "ewb" subdocument built below.
		userBson
			.Add("acc_type", user.AccountingType.ToString())
			.Add("popup_type", user.PopupType.ToString())
			.Add("force_duplex", user.ForceDuplex)
			.Add("default_duplex", user.DefaultDuplex)
			.Add("default_simplex", user.DefaultSimplex)
			.Add("force_mono", user.ForceMono)
			.Add("default_mono", user.DefaultMono)
			.Add("force_erasable_blue", user.ForceErasableBlue)
			.Add("do_not_print_if_low_paper", user.DoNotPrintIfLowPaper)
			.Add("ewb_no_select", user.Ewb.DirectlyToJoblist);

		var ewbBson = new BsonDocument()
			.Add("quick_print", user.Ewb.QuickPrint)
			.Add("quick_print_notify", user.Ewb.QuickPrintNotify)
			.Add("keep_job_after_printing_default", user.Ewb.KeepJobsAfterPrintingDefault)
			.Add("keep_job_after_printing_user_editable", user.Ewb.KeepJobsAfterPrintingUserEditable)
			.Add("show_print_and_keep_button", user.Ewb.ShowPrintAndKeepButton)
			.Add("joblist_sort", user.Ewb.JoblistSort.ToString())
			// worklow settings
			.Add("workflow_delete_on_logout", user.Ewb.WorkflowDeleteOnLogout)
			.Add("workflow_cancel_running", user.Ewb.WorkflowCancelRunning)
			.Add("workflow_delete_on_error", user.Ewb.WorkflowDeleteOnError)
			.Add("workflow_error_timeout", user.Ewb.WorkflowErrorTimeout)
			;
		userBson.Add("ewb", ewbBson);

		var projectBson = new BsonDocument()
			.Add("use", user.ProjectSettings.Use)
			.Add("required", user.ProjectSettings.Required)
			.Add("skip_if_none", user.ProjectSettings.SkipIfNone)
			.Add("manual", user.ProjectSettings.Manual)
			.Add("manual_subproject", user.ProjectSettings.ManualSubproject)
			.Add("add_manual", user.ProjectSettings.AddManual);
		userBson.Add("project", projectBson);

		// The balance and quota subdocuments are written only for their own accounting type. For
		// other users these fields are missing, which the null checks in CreateFilterQuery treat
		// like null.
		if (user.AccountingType == UserAccType.Balance)
		{
			var balance = new BsonDocument()
				.Add("value", user.Balance.Value)
				.Add("limit", user.Balance.Limit)
				.Add("warning", user.Balance.Warning)
				.Add("warn_limit", user.Balance.WarnLimit)
				.Add("use_ebx_prices", user.Balance.UseEbxPrices);

			var ebxLimitPrices = new BsonDocument()
				.Add("black_small", user.Balance.Prices.BlackSmall)
				.Add("black_large", user.Balance.Prices.BlackLarge)
				.Add("full_color_small", user.Balance.Prices.FullColorSmall)
				.Add("full_color_large", user.Balance.Prices.FullColorLarge)
				.Add("twin_color_small", user.Balance.Prices.TwinColorSmall)
				.Add("twin_color_large", user.Balance.Prices.TwinColorLarge)
				.Add("erasable_blue_large", user.Balance.Prices.ErasableBlueLarge)
				.Add("erasable_blue_small", user.Balance.Prices.ErasableBlueSmall)
				.Add("scan_color", user.Balance.Prices.ScanColor)
				.Add("scan_black", user.Balance.Prices.ScanBlack);
			balance.Add("ebx_limit_prices", ebxLimitPrices);


			userBson.Add("balance", balance);
		}

		if (user.AccountingType == UserAccType.Quota)
		{
			var quota = new BsonDocument()
				.Add("total", user.Quota.Total)
				.Add("color", user.Quota.Color)
				.Add("print", user.Quota.Print)
				.Add("copy", user.Quota.Copy)
				.Add("scan", user.Quota.Scan)
				.Add("fax", user.Quota.Fax);
			userBson.Add("quota", quota);
		}

		// The timestamp is taken from the local clock when the document is built, not when it is
		// inserted.
		userBson.Add("created", DateTime.Now);

		return userBson;
	}

	/// <summary>
	/// Projects only "cards" from users that have that field and collects each entry's "card"
	/// value. The HashSet keeps a card shared by two users once. Each entry must be a document,
	/// because AsBsonDocument throws on any other BSON type.
	/// </summary>
	private HashSet<string> GetAllCardIds()
	{
		var cardIds = new HashSet<string>();
		var mongoDbClient = new MongoDbClient();
		var collection = mongoDbClient.GetDatabase().GetCollection(CollectionName);

		var query = Query.And(
			Query.Exists("cards")
		);

		var cursor = collection.FindAs<BsonDocument>(query);
		// The projection limits the data read to the cards array plus _id.
		cursor.SetFields(Fields.Include("cards"));

		foreach (var user in cursor)
		{
			if (user.Contains("cards"))
			{
				foreach (var card in user["cards"].AsBsonArray)
				{
					var cardDoc = card.AsBsonDocument;
					if (cardDoc.Contains("card"))
					{
						string cardId = cardDoc["card"].ToString();
						if (!string.IsNullOrEmpty(cardId))
						{
							cardIds.Add(cardId);
						}
					}
				}
			}
		}

		return cardIds;
	}


	/// <summary>
	/// Works like GetAllCardIds for the top-level "pin" field. Values are converted with ToString,
	/// and empty results are skipped.
	/// </summary>
	private HashSet<string> GetAllPins()
    {
        var pins = new HashSet<string>();
        var mongoDbClient = new MongoDbClient();
        var collection = mongoDbClient.GetDatabase().GetCollection(CollectionName);

        var query = Query.And(
            Query.Exists("pin")
        );

        var cursor = collection.FindAs<BsonDocument>(query);
        cursor.SetFields(Fields.Include("pin"));

        foreach (var user in cursor)
        {
            if (user.Contains("pin"))
            {
                string pin = user["pin"].ToString();
                if (!string.IsNullOrEmpty(pin))
                {
                    pins.Add(pin);
                }
            }
        }

        return pins;
    }


    /// <summary>
    /// ORs one regex clause per requested field. The pattern is used as a regex as passed in.
    /// Duplicate field names are dropped by Distinct, and an empty list falls back to all six
    /// default fields. Unknown names add no clause.
    /// </summary>
    public IMongoQuery CreateSearchQuery(string escapedSearchPattern, IEnumerable<string> searchFields)
	{
		var queryOrCombiner = new QueryOrCombiner();

		var fields = searchFields.Distinct().ToList();
		if (fields.Count == 0)
		{
			fields = new List<string> { "pin", "fullname", "login", "cardid", "alias", "upn" };
		}

		foreach (var field in fields)
		{
			switch (field)
			{
				case "pin":
					queryOrCombiner.Add(Query.Matches("pin", escapedSearchPattern));
					break;
				case "fullname":
					// fullname and login search the lower-cased copies without the "i" flag, so
					// only a lower-case pattern hits them: "doe" finds "JDoe", but "Doe" does not.
					queryOrCombiner.Add(Query.Matches("fullname_sort", escapedSearchPattern));
					break;
				case "login":
					queryOrCombiner.Add(Query.Matches("name_sort", escapedSearchPattern));
					break;
				case "cardid":
					// Card ids are tried both as given and upper-cased, so "ab12" also matches a
					// stored "AB12".
					queryOrCombiner.Add(Query.Matches("cards.card", escapedSearchPattern));
					queryOrCombiner.Add(Query.Matches("cards.card", escapedSearchPattern.ToUpper()));
					break;
				case "alias":
					// Aliases and UPN use the "i" option and match regardless of case.
					queryOrCombiner.Add(Query.Matches("aliases", new BsonRegularExpression(escapedSearchPattern, "i")));
					break;
				case "upn":
					queryOrCombiner.Add(Query.Matches("upn", new BsonRegularExpression(escapedSearchPattern, "i")));
					break;
			}
		}

		return queryOrCombiner.CombinedQuery;
	}

	public SortByBuilder CreateSortByBuilder()
	{
		var sortby = new SortByBuilder();
		// The original name breaks ties between names that differ only in case.
		sortby.Ascending("name_sort", "name");
		return sortby;
	}

	public FieldsBuilder CreateFieldsBuilder()
	{
		// Only the two fields exposed through NameFieldProxy and SubFieldProxy are loaded, plus
		// _id.
		return new FieldsBuilder().Include("name", "fullname");
	}

	public IList<ComplexListItem> GetEntries(IMongoQuery query, FieldsBuilder fields, SortByBuilder sort, int skip, int limit)
	{
		return GetUsersForQuery(query, fields, sort, skip, limit);
	}

	public string NameFieldProxy
	{
		get { return "fullname"; }
	}

	public string SubFieldProxy
	{
		get { return "name"; }
	}

	/// <summary>
	/// Counts with the same query as GetEntries, so the page total and the page contents apply
	/// identical filters.
	/// </summary>
	public long GetMaxCount(IMongoQuery query)
	{
		return GetTotalCount(query);
	}

	/// <summary>
	/// Each key with a non-empty value adds one clause to the AND. With no clauses, Query.Null is
	/// returned. For example, {filterLoginType: "Internal", filterDisabled: "false"} yields
	/// login.type == "Internal" AND (not_allowed null or false).
	/// </summary>
	public IMongoQuery CreateFilterQuery(Map<string, string> filter)
	{
		bool currencyFormatUsage = Core.App.Config.CurrencyFormatUsage;

		var queryAndCombiner = new QueryAndCombiner();
		var filterLoginType = filter.GetStringValue("filterLoginType");
		if (!string.IsNullOrEmpty(filterLoginType))
		{
			var parsedLoginType = EnumUtil.Parse(filterLoginType, LoginType.Internal);
			queryAndCombiner.Add(Query.EQ("login.type", parsedLoginType.ToString()));
		}


		var filterDomain = filter.GetStringValue("filterDomain");
		if (!string.IsNullOrEmpty(filterDomain))
		{
			// new ObjectId(string) throws a FormatException for anything other than a 24-digit hex
			// id. The same applies to filterDepartment below.
			queryAndCombiner.Add(Query.EQ("login.domain_id", new ObjectId(filterDomain)));
		}

		var filterDomainOfLoginName = filter.GetStringValue("filterDomainOfLoginName");
		if (!string.IsNullOrEmpty(filterDomainOfLoginName))
		{
			// Makes a case-sensitive suffix match on the login name. Regex.Escape makes the value
			// literal, so "corp.local" becomes "corp\.local$" and its dot cannot match any
			// character.
			queryAndCombiner.Add(Query.Matches("name", new BsonRegularExpression(Regex.Escape(filterDomainOfLoginName) + "$")));
		}

		var filterDisabled = filter.GetStringValue("filterDisabled");
		if (!string.IsNullOrEmpty(filterDisabled))
		{
			// "false" selects enabled users, whose not_allowed is false, null or missing. Any
			// other non-empty value selects disabled users. FromSyncUser stores not_allowed as the
			// inverse of IsActivated.
			if (filterDisabled == "false")
			{
				queryAndCombiner.Add(Query.Or(
					Query.EQ("not_allowed", BsonNull.Value),
					Query.EQ("not_allowed", false)
				));
			}
			else
			{
				queryAndCombiner.Add(Query.EQ("not_allowed", true));
			}
		}

		var filterDepartment = filter.GetStringValue("filterDepartment");
		if (!string.IsNullOrEmpty(filterDepartment))
		{
			if (filterDepartment == "---")  // empty department
			{
				queryAndCombiner.Add(Query.Or(
					Query.EQ("department_id", BsonNull.Value),
					Query.EQ("department_id", new ObjectId())
				));
			}
			else
			{
				queryAndCombiner.Add(Query.EQ("department_id", new ObjectId(filterDepartment)));
			}
		}

		var filterAliases = filter.GetStringValue("filterAliases");
		if (!string.IsNullOrEmpty(filterAliases))
		{
			// "aliases.0" exists only for a non-empty array, whether the field is missing or not;
			// the "false" branch matches null or an empty array.
			if (filterAliases == "true")
				queryAndCombiner.Add(Query.Exists("aliases.0"));
			else
				queryAndCombiner.Add(Query.Or(Query.EQ("aliases", BsonNull.Value), Query.Size("aliases", 0)));
		}

		var filterCards = filter.GetStringValue("filterCards");
		if (!string.IsNullOrEmpty(filterCards))
		{
			// Cards use the same "index 0 exists" test and the same null-or-empty alternative as
			// aliases.
			if (filterCards == "true")
				queryAndCombiner.Add(Query.Exists("cards.0"));
			else
				queryAndCombiner.Add(Query.Or(Query.EQ("cards", BsonNull.Value), Query.Size("cards", 0)));
		}

		var filterPin = filter.GetStringValue("filterPin");
		if (!string.IsNullOrEmpty(filterPin))
		{
			// "false" matches users whose PIN is missing, null or empty. Any other value requires
			// a PIN that is both non-null and non-empty.
			if (filterPin == "false")
				queryAndCombiner.Add(Query.Or(Query.EQ("pin", BsonNull.Value), Query.EQ("pin", string.Empty)));
			else
				queryAndCombiner.Add(Query.And(Query.NE("pin", BsonNull.Value), Query.NE("pin", string.Empty)));
		}

		var filterAccType = filter.GetStringValue("filterAccType");
		if (!string.IsNullOrEmpty(filterAccType))
		{
			// The parsed enum name is compared as a string, as FromSyncUser writes acc_type. The
			// balance and quota sub-filters below are read only when the parsed type is Balance or
			// Quota; otherwise their keys are ignored.
			var parsedFilterAccType = EnumUtil.Parse(filterAccType, UserAccType.None);
			queryAndCombiner.Add(Query.EQ("acc_type", parsedFilterAccType.ToString()));

			if (parsedFilterAccType == UserAccType.Balance)
			{
				var filterBalanceOp = filter.GetStringValue("filterBalanceOp");
				var filterBalance = filter.GetStringValue("filterBalance");

				if (!string.IsNullOrEmpty(filterBalanceOp) && !string.IsNullOrEmpty(filterBalance))
				{
					// The amount is parsed using the currency-format setting read at the start of
					// the method.
					var amount = Core.Misc.Currency.CurrencyParser.ParseFromRequest(filterBalance, currencyFormatUsage);
					switch (filterBalanceOp)
					{
						case "eq":
							// An "eq 0" test also matches a null or missing balance, so users
							// without a stored value count as zero. filterBalance "0" yields
							// balance.value null OR 0. Other amounts test equality only.
							if (amount == 0)
								queryAndCombiner.Add(Query.Or(Query.EQ("balance.value", BsonNull.Value), Query.EQ("balance.value", amount)));
							else
								queryAndCombiner.Add(Query.EQ("balance.value", amount));
							break;
						case "gt":
							queryAndCombiner.Add(Query.GT("balance.value", amount));
							break;
						case "ge":
							queryAndCombiner.Add(Query.GTE("balance.value", amount));
							break;
						case "lt":
							queryAndCombiner.Add(Query.LT("balance.value", amount));
							break;
						case "le":
							queryAndCombiner.Add(Query.LTE("balance.value", amount));
							break;
					}
				}

				var filterLimitOp = filter.GetStringValue("filterLimitOp");
				var filterLimit = filter.GetStringValue("filterLimit");

				if (!string.IsNullOrEmpty(filterLimitOp) && !string.IsNullOrEmpty(filterLimit))
				{
					var amount = Core.Misc.Currency.CurrencyParser.ParseFromRequest(filterLimit, currencyFormatUsage);
					switch (filterLimitOp)
					{
						case "eq":
							// The limit follows the same rule: equal to zero also matches a null
							// or missing limit.
							if (amount == 0)
								queryAndCombiner.Add(Query.Or(Query.EQ("balance.limit", BsonNull.Value), Query.EQ("balance.limit", amount)));
							else
								queryAndCombiner.Add(Query.EQ("balance.limit", amount));
							break;
						case "gt":
							queryAndCombiner.Add(Query.GT("balance.limit", amount));
							break;
						case "ge":
							queryAndCombiner.Add(Query.GTE("balance.limit", amount));
							break;
						case "lt":
							queryAndCombiner.Add(Query.LT("balance.limit", amount));
							break;
						case "le":
							queryAndCombiner.Add(Query.LTE("balance.limit", amount));
							break;
					}
				}

				var filterWarning = filter.GetStringValue("filterWarning");
				if (!string.IsNullOrEmpty(filterWarning))
				{
					// "false" matches warning false, null or missing. Any other value requires
					// true. The prices flag below follows the same rule.
					if (filterWarning == "false")
						queryAndCombiner.Add(Query.Or(Query.EQ("balance.warning", BsonNull.Value), Query.EQ("balance.warning", false)));
					else
						queryAndCombiner.Add(Query.EQ("balance.warning", true));
				}

				var filterPrices = filter.GetStringValue("filterPrices");
				if (!string.IsNullOrEmpty(filterPrices))
				{
					if (filterPrices == "false")
						queryAndCombiner.Add(Query.Or(Query.EQ("balance.use_ebx_prices", BsonNull.Value), Query.EQ("balance.use_ebx_prices", false)));
					else
						queryAndCombiner.Add(Query.EQ("balance.use_ebx_prices", true));
				}
			}
			else if (parsedFilterAccType == UserAccType.Quota)
			{
				// Each quota counter has its own group of keys. For "color" they are
				// filterUseQuota_color, filterOpQuota_color and filterQuota_color.
				string[] quotaFields = { "total", "color", "print", "copy", "scan", "fax" };

				foreach (var field in quotaFields)
				{
					var filterUseQuota = filter.GetStringValue($"filterUseQuota_{field}");
					if (!string.IsNullOrEmpty(filterUseQuota))
					{
						if (filterUseQuota == "true")
						{
							// "true" requires the counter to be set and may add one comparison
							// against it.
							queryAndCombiner.Add(Query.NE($"quota.{field}", BsonNull.Value));

							var filterQuotaOp = filter.GetStringValue($"filterOpQuota_{field}");
							var filterQuota = filter.GetStringValue($"filterQuota_{field}");

							if (!string.IsNullOrEmpty(filterQuotaOp) && !string.IsNullOrEmpty(filterQuota))
							{
								int quotaValue = 0;
								// If TryParse fails, quotaValue keeps 0. So filterQuota "abc" with
								// "gt" compares the counter against 0.
								int.TryParse(filterQuota, out quotaValue);
								switch (filterQuotaOp)
								{
									case "eq":
										queryAndCombiner.Add(Query.EQ($"quota.{field}", quotaValue));
										break;
									case "gt":
										queryAndCombiner.Add(Query.GT($"quota.{field}", quotaValue));
										break;
									case "ge":
										queryAndCombiner.Add(Query.GTE($"quota.{field}", quotaValue));
										break;
									case "lt":
										queryAndCombiner.Add(Query.LT($"quota.{field}", quotaValue));
										break;
									case "le":
										queryAndCombiner.Add(Query.LTE($"quota.{field}", quotaValue));
										break;
								}
							}
						}
						else
						{
							// Any value other than "true" selects users whose counter is null or
							// missing. This includes quota users that have no such counter.
							queryAndCombiner.Add(Query.EQ($"quota.{field}", BsonNull.Value));
						}
					}
				}
			}
		}

		if (queryAndCombiner.Count > 0)
		{
			// The combined clauses are wrapped in a single $and.
			return Query.And(queryAndCombiner.CombinedQuery);
		}

		return Query.Null;
	}

	/// <summary>
	/// Both scans use this collection name.
	/// </summary>
	private static readonly string CollectionName = "user";
	private static readonly int NAME_SHORT_LENGTH = 11;

	private sealed partial class User : DBBson, Core.DB.IUser, Core.DB.IPrintSettings
	{
		private BalanceBson balance;
		private QuotaBson quota;
		private LoginBson login;
		private List<OID> multiUserCopies;
		private EwbBson ewbSettings;
		private ProjectBson projectSettings;
		private TeamprintBson teamprint;
	}
}
}
