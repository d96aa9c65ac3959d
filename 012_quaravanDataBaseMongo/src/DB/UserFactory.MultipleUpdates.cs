/*
 * Provides alias building, user lookups and bulk field updates for user documents in the
 * configured collection. Two helpers turn a user name into an alias by stripping a fixed set of
 * characters. The queries return user ids or list items and leave out the unknown-card and no-user
 * placeholder entries. The bulk setters turn their arguments into a map of field paths to values
 * and pass it to the private MultipleUpdate, which logs the affected names and writes all fields
 * with one multi-document $set on the given _id values. Paginated and selection-box output comes
 * from handler objects that receive this factory as their strategy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Util;
using quaravan.Core.Web;
using static quaravan.DataBase.Mongo.DB.NestedBson.Prices;
using quaravan.DataBase.Mongo.Log;
using quaravan.DataBase.Mongo.Misc;
using quaravan.DataBase.Mongo.Misc.ComplexList;
using quaravan.DataBase.Mongo.Misc.PaginatedList;
using quaravan.DataBase.Mongo.Misc.SelectionBox;
using quaravan.ToolBox.Misc;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using Newtonsoft.Json.Linq;

namespace quaravan.DataBase.Mongo.DB
{
    public sealed partial class UserFactory : IUserFactory, PaginatedListStrategy, IComplexListStrategy, SelectionBoxStrategy
    {
        #region Helpers

        /// <summary>
        /// Derives an alias in four steps: delete every listed character, cut to 20 characters,
        /// drop everything from the first '@' on, then refuse names that contain '%'. It returns
        /// null for null or empty input, for a '%' result, and when nothing changed, so null means
        /// no alias is set. Example: "Mr X [IT]" loses the space and brackets and becomes "MrXIT";
        /// "ab@cd" keeps its characters, stays under 20 and becomes "ab".
        /// </summary>
        public string RemoveSpecialCharsAndShortenTo20(string userName)
        {
            string newAlias = userName;
            int maxLength = 20;
            var blacklist = new List<string>() { " ", "[", "]", ";", "\\", ",", ".", "/", ":", "\"", "|", "<", ">", "?", "*", "+", "=" };
            if (string.IsNullOrEmpty(newAlias))
                return null;

            foreach (string item in blacklist)
                newAlias = newAlias.Replace(item, null);

            // Truncation runs before the '@' handling, so an '@' past the 20th character is
            // already gone and the whole 20-character prefix is kept.
            if (newAlias.Length > maxLength)
                newAlias = newAlias.Substring(0, maxLength);

            if (newAlias.Contains("@"))
                newAlias = newAlias.Substring(0, newAlias.IndexOf('@'));

            if (newAlias.Contains("%"))
            {
                Logger.System().Error("UserName '{0}' contains %. Won't set Alias.", userName);
                return null;
            }

            // An unchanged name needs no alias, so null is returned instead of a copy.
            if (newAlias == userName)
                return null;

            Logger.System().Info("Alias '{0}' found for '{1}'", newAlias, userName);

            return newAlias;
        }

        /// <summary>
        /// Same steps as RemoveSpecialCharsAndShortenTo20, except that every '@' becomes '_'
        /// instead of ending the alias, so the part after it is kept: "ab@cd" becomes "ab_cd".
        /// </summary>
        public string RemoveSpecialCharsAndShortenTo20AndUsernameDomainFormat(string userName)
        {
            string newAlias = userName;
            int maxLength = 20;
            var blacklist = new List<string>() { " ", "[", "]", ";", "\\", ",", ".", "/", ":", "\"", "|", "<", ">", "?", "*", "+", "=" };
            if (string.IsNullOrEmpty(newAlias))
                return null;

            foreach (string item in blacklist)
                newAlias = newAlias.Replace(item, null);

            if (newAlias.Length > maxLength)
                newAlias = newAlias.Substring(0, maxLength);

            // Replacing keeps the length, so the result still has at most 20 characters.
            if (newAlias.Contains("@"))
                newAlias = newAlias.Replace("@", "_");
            

            if (newAlias.Contains("%"))
            {
                Logger.System().Error("UserName '{0}' contains %. Won't set Alias.", userName);
                return null;
            }

            if (newAlias == userName)
                return null;

            Logger.System().Info("Alias '{0}' found for '{1}'", newAlias, userName);

            return newAlias;
        }

        #endregion

        /// <summary>
        /// Resolves the filter from paginated-list arguments into the ids of every matching user,
        /// without paging, for use by the bulk setters below.
        /// </summary>
        public List<OID> GetOidsForBatchOperation(IPaginatedListParameters args)
        {
            PaginatedListHandler paginatedListHandler = new PaginatedListHandler(this);

            IMongoQuery batchQuery = paginatedListHandler.CreateBatchQuery(args);
            List<OID> oidlist = new List<OID>();

            // The two NE terms keep the unknown-card and no-user placeholder entries out of any
            // batch, so a bulk change never touches them.
            MongoCursor<BsonDocument> cursor = new MongoDbClient().GetDatabase().GetCollection(CollectionName)
                .FindAs<BsonDocument>(Query.And(batchQuery, Query.NE("name", Common.UnknownCard), Query.NE("name", Common.NoUser)));
            // Only _id is fetched, since nothing else is read from the documents.
            cursor.Fields = new FieldsBuilder().Include("_id");
            foreach (BsonDocument document in cursor)
            {
                oidlist.Add(new BOID(document["_id"].AsObjectId));
            }

            return oidlist;
        }

        /// <summary>
        /// The handler receives this factory as its strategy and builds the paginated JSON from the
        /// arguments.
        /// </summary>
        public JObject GetUsersForManagement(IPaginatedListParameters args)
        {
            PaginatedListHandler paginatedListHandler = new PaginatedListHandler(this);
            return paginatedListHandler.GetValues(args);
        }

        /// <summary>
        /// Both overloads build a SelectionBoxHandler around this factory and differ only in how
        /// the arguments arrive.
        /// </summary>
        public JObject GetUsersForSelectionBox(ISelectionBoxParameters args)
        {
            var selectionBoxHandler = new SelectionBoxHandler(args, this);
            return selectionBoxHandler.GetJson();
        }

        public JObject GetUsersForSelectionBox(Map<string, string> args)
        {
            var selectionBoxHandler = new SelectionBoxHandler(args, this);
            return selectionBoxHandler.GetJson();
        }

        /// <summary>
        /// Runs a query for list items with the given projection, sort, skip and limit, always
        /// adding the exclusion of the two placeholder users.
        /// </summary>
        private IList<ComplexListItem> GetUsersForQuery(IMongoQuery query, FieldsBuilder fields, SortByBuilder sort,
                                                        int skip, int limit)
        {
            List<ComplexListItem> list = new List<ComplexListItem>();

            MongoCollection collection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            // A null query still gets the placeholder exclusion, so that case lists every real
            // user.
            query = query == null
                        ? Query.And(Query.NE("name", Common.UnknownCard),
                                    Query.NE("name", Common.NoUser))
                        : Query.And(query, Query.NE("name", Common.UnknownCard),
                                    Query.NE("name", Common.NoUser));

            MongoCursor cursor = collection.FindAs<BsonDocument>(query);
            cursor.Fields = fields;
            cursor.SetSortOrder(sort);
            cursor.SetSkip(skip);

            // A limit of zero or less leaves the cursor unlimited.
            if (limit > 0)
                cursor.SetLimit(limit);

            // When the pro installation or the named product is present, documents pass through
            // unchanged. Otherwise the loop below rewrites account types.
            if (Installation.ProVersion || ApplicationInfo.Product.Name == "MOPS")
            {
                foreach (BsonDocument document in cursor)
                {
                    list.Add(new ComplexListItem(document));
                }
            } else {
                foreach (BsonDocument document in cursor)
                {
                    // enforce graceful downgrade to basic if pro version is not installed anymore.
                    if (document.Contains("acc_type") && document["acc_type"] == UserAccType.QuotaAndBalance.ToString())
                    {
                        // Only the in-memory document used for the list item is changed. Nothing
                        // is written back here, so the stored account type stays QuotaAndBalance.
                        document["acc_type"] = UserAccType.Balance.ToString();
                    }
                    list.Add(new ComplexListItem(document));
                }
            }
                return list;
        }

        /// <summary>
        /// Shared writer for all bulk setters. It reads the names of the target users for the log,
        /// sets every field in the map with one multi-document update, and returns the number of
        /// documents the server reports as affected.
        /// </summary>
        private long MultipleUpdate(string execUser, List<OID> oids, Map<string, BsonValue> updates)
        {
            // An empty map is logged and returns 0 without touching the database. This is what a
            // settings call with no recognised arguments ends in.
            if (updates.Count == 0)
            {
                Logger.Management().Info(String.Format("[{0}] Multiple update invoked with no update fields", execUser));
                return 0;
            }

            MongoCollection collection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            // Only the name field is fetched. Users without a name are skipped in the log text,
            // while the logged count is oids.Count, the number of requested ids.
            MongoCursor<BsonDocument> users =
                collection.FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids))).SetFields(Fields.Include("name"));

            List<string> usernames = new List<string>();
            foreach (BsonDocument user in users)
            {
                if (user.Contains("name"))
                {
                    usernames.Add(user["name"].AsString);
                }
            }
            List<string> msgInfos = new List<string>();
            msgInfos.Add(String.Format("[{0}] Multiple update for {1} users: '{2}':", execUser, oids.Count, String.Join("', '", usernames.ToArray())));


            // Each map entry becomes one $set on its dotted path, for example "balance.limit", so
            // nested fields are changed without replacing their parent document.
            UpdateBuilder update = new UpdateBuilder();
            foreach (var pair in updates)
            {
                update.Set(pair.Key, pair.Value);
                msgInfos.Add(String.Format("  '{0}' > '{1}'", pair.Key, pair.Value));
            }

            // Acknowledged write concern makes the server report success and the affected count.
            // Multi applies the update to every matching document instead of only the first.
            WriteConcernResult result = collection.Update(Query.In("_id", new BsonArray(oids)), update, UpdateFlags.Multi, WriteConcern.Acknowledged);
            // On failure the error is logged and thrown as MongoException, so callers never get a
            // count for a failed write.
            if (!result.Ok)
            {
                Logger.Management().Error("Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }

            // With several fields the header and per-field lines are logged as a list. With one
            // field they are joined into a single line.
            if (updates.Count > 1)
            {
                Logger.Management().Info(msgInfos);
            }
            else
            {
                Logger.Management().Info(String.Join("", msgInfos.ToArray()));
            }
            return result.DocumentsAffected;
        }

        /// <summary>
        /// Writes the value to not_allowed for all given users, so true disables them and false
        /// enables them again.
        /// </summary>
        public long MultipleDisable(string execUser, List<OID> oids, bool value)
        {
            Map<string, BsonValue> updates = new Map<string, BsonValue>();
            updates.Add("not_allowed", value);
            return this.MultipleUpdate(execUser, oids, updates);
        }

        public long MultipleSetDepartment(string execUser, List<OID> oids, IDepartment department)
        {
            Map<string, BsonValue> updates = new Map<string, BsonValue>();
            // A null department clears the assignment: the id becomes BOID.Null and both name
            // fields become empty strings.
            updates.Add("department_id", (department == null ? BOID.Null : department.Oid).ToBoid());
            updates.Add("department_name", (department == null ? string.Empty : department.Name));
            // department_name_sort holds a lower-cased copy of the name, kept in step with
            // department_name.
            updates.Add("department_name_sort", (department == null ? string.Empty : department.Name.ToLower()));
            return this.MultipleUpdate(execUser, oids, updates);
        }

        public long MultipleSetPopupType(string execUser, List<OID> oids, PopupType popupType, bool mandatory)
        {
            Map<string, BsonValue> updates = new Map<string, BsonValue>();
            // The popup type is stored as its enum name together with the mandatory flag.
            updates.Add("popup_type", popupType.ToString());
            updates.Add("popup_mandatory", mandatory);
            return this.MultipleUpdate(execUser, oids, updates);
        }

        public long MultipleSetAccType(string execUser, List<OID> oids, UserAccType type)
        {
            Map<string, BsonValue> updates = new Map<string, BsonValue>();
            // The account type is stored as its enum name, the same form GetUsersForQuery compares
            // against.
            updates.Add("acc_type", type.ToString());
            return this.MultipleUpdate(execUser, oids, updates);
        }

        public long MultipleSetLimit(string execUser, List<OID> oids, int value)
        {
            Map<string, BsonValue> updates = new Map<string, BsonValue>();
            // Sets balance.limit for every given user.
            updates.Add("balance.limit", value);
            return this.MultipleUpdate(execUser, oids, updates);
        }

        public long MultipleSetWarnLimit(string execUser, List<OID> oids, int value)
        {
            Map<string, BsonValue> updates = new Map<string, BsonValue>();
            // Turning the warning on also clears has_already_warned, so users who were warned
            // before can be warned again at the new limit.
            updates.Add("balance.warning", true);
            updates.Add("balance.has_already_warned", false);
            updates.Add("balance.warn_limit", value);
            long changes = this.MultipleUpdate(execUser, oids, updates);
            // The warning check runs only after the update is written and gets the same id list.
            BalanceQuotaWarning.BalanceWarning(oids);
            return changes;

        }

        /// <summary>
        /// Switches the balance warning off by clearing the flag, the warned marker and the limit
        /// in one update.
        /// </summary>
        public long MultipleDisableWarning(string execUser, List<OID> oids)
        {
            Map<string, BsonValue> updates = new Map<string, BsonValue>();
            updates.Add("balance.warning", false);
            updates.Add("balance.has_already_warned", false);
            updates.Add("balance.warn_limit", 0);
            return this.MultipleUpdate(execUser, oids, updates);
        }

        public long MultipleUseSpecificPrices(string execUser, List<OID> oids, bool use)
        {
            Map<string, BsonValue> updates = new Map<string, BsonValue>();
            // Switches the use_ebx_prices flag on or off without changing any stored prices.
            updates.Add("balance.use_ebx_prices", use);
            return this.MultipleUpdate(execUser, oids, updates);
        }

        /// <summary>
        /// Parses a price for each base currency key present in the map and stores it under
        /// balance.ebx_limit_prices. Any negative parse result returns -1 before anything is
        /// written, so prices parsed earlier in the loop are discarded too.
        /// </summary>
        public long MultipleSetSpecificPrices(string execUser, List<OID> oids, Map<string, string> prices)
        {
            int price;
            var useCurrencyFormat = Config.CurrencyFormatUsage;

            Map<string, BsonValue> updates = new Map<string, BsonValue>();
            // Keys whose value is null are skipped and keep their stored price. If no key is
            // present, the map stays empty and MultipleUpdate returns 0.
            foreach (var currencyKey in BaseKeys.AllKeys)
            {
                if (prices[currencyKey] != null)
                {
                    price = Core.Misc.Currency.CurrencyParser.ParseFromRequest(prices.GetStringValue(currencyKey), useCurrencyFormat);
                    if (price < 0)
                        return -1;
                    updates.Put("balance.ebx_limit_prices." + currencyKey, price);
                    // Any supplied price also switches use_ebx_prices on. Put is used because this
                    // key is written once per price.
                    updates.Put("balance.use_ebx_prices", true);
                }
            }
            return MultipleUpdate(execUser, oids, updates);
        }

        /// <summary>
        /// Applies only the print settings present in args. Absent or empty values leave the stored
        /// field unchanged, and any text other than "true" stores false.
        /// </summary>
        public long MultipleSetPrintEwbSettings(string execUser, List<OID> oids, Map<string, string> args)
        {
            Map<string, BsonValue> updates = new Map<string, BsonValue>();

            string[] boolSettings = { "force_erasable_blue", "do_not_print_if_low_paper" };

            foreach (var setting in boolSettings)
            {
                var value = args.GetStringValue(setting);
                if (!string.IsNullOrEmpty(value))
                    updates.Add(setting, value == "true");
            }

            // force_duplex, default_duplex and default_simplex exclude each other: setting one to
            // "true" sets the other two to false. The indexer is used because a later block may
            // overwrite a key an earlier block set.
            var force_duplex = args.GetStringValue("force_duplex");
            if (!string.IsNullOrEmpty(force_duplex))
            {
                updates["force_duplex"] = force_duplex == "true";
                if (force_duplex == "true")
                {
                    updates["default_duplex"] = false;
                    updates["default_simplex"] = false;
                }
            }

            var default_duplex = args.GetStringValue("default_duplex");
            if (!string.IsNullOrEmpty(default_duplex))
            {
                updates["default_duplex"] = default_duplex == "true";
                if (default_duplex == "true")
                {
                    updates["force_duplex"] = false;
                    updates["default_simplex"] = false;
                }
            }

            // Because this block runs last, it decides conflicts. Example: force_duplex="true"
            // with default_simplex="true" first gives force=true, duplex=false, simplex=false, and
            // then ends as force=false, duplex=false, simplex=true.
            var default_simplex = args.GetStringValue("default_simplex");
            if (!string.IsNullOrEmpty(default_simplex))
            {
                updates["default_simplex"] = default_simplex == "true";
                if (default_simplex == "true")
                {
                    updates["force_duplex"] = false;
                    updates["default_duplex"] = false;
                }
            }

            var force_mono = args.GetStringValue("force_mono");
            if (!string.IsNullOrEmpty(force_mono))
            {
                updates.Add("force_mono", force_mono == "true");
            }

            var default_mono = args.GetStringValue("default_mono");
            if (!string.IsNullOrEmpty(default_mono))
            {
                updates.Add("default_mono", default_mono == "true");
            }

            // The request key ewb_directly_to_joblist is stored under the field name
            // ewb_no_select.
            var ewb_no_select = args.GetStringValue("ewb_directly_to_joblist");
            if (!string.IsNullOrEmpty(ewb_no_select))
            {
                updates.Add("ewb_no_select", ewb_no_select == "true");
            }

            // Turning quick print on forces ewb.keep_job_after_printing_default to false.
            var ewb_quick_print = args.GetStringValue("ewb_quick_print");
            if (!string.IsNullOrEmpty(ewb_quick_print))
            {
                updates["ewb.quick_print"] = ewb_quick_print == "true";
                if (ewb_quick_print == "true")
                {
                    updates["ewb.keep_job_after_printing_default"] = false;
                }
            }

            var ewb_quick_print_notify = args.GetStringValue("ewb_quick_print_notify");
            if (!string.IsNullOrEmpty(ewb_quick_print_notify))
            {
                updates.Add("ewb.quick_print_notify", ewb_quick_print_notify == "true");
            }

            var ewb_keep_default = args.GetStringValue("ewb_keep_default");
            // The keep default is applied only when ewb_quick_print is sent as "false". If quick
            // print is absent or "true", ewb_keep_default is ignored.
            if (!string.IsNullOrEmpty(ewb_keep_default) && ewb_quick_print == "false")
            {
                updates["ewb.keep_job_after_printing_default"] = ewb_keep_default == "true";
            }

            var ewb_keep_editable = args.GetStringValue("ewb_keep_editable");
            if (!string.IsNullOrEmpty(ewb_keep_editable))
            {
                updates.Add("ewb.keep_job_after_printing_user_editable", ewb_keep_editable == "true");
            }

            var ewb_show_print_and_keep_button = args.GetStringValue("ewb_show_print_and_keep_button");
            if (!string.IsNullOrEmpty(ewb_show_print_and_keep_button))
            {
                updates.Add("ewb.show_print_and_keep_button", ewb_show_print_and_keep_button == "true");
            }

            var ewb_joblist_sort = args.GetStringValue("ewb_joblist_sort");
            if (!string.IsNullOrEmpty(ewb_joblist_sort))
            {
                updates.Add("ewb.joblist_sort", ewb_joblist_sort);
            }

            var workflow_delete_on_logout = args.GetStringValue("workflow_delete_on_logout");
            if (!string.IsNullOrEmpty(workflow_delete_on_logout))
            {
                updates.Add("ewb.workflow_delete_on_logout", workflow_delete_on_logout == "true");
            }

            var workflow_cancel_running = args.GetStringValue("workflow_cancel_running");
            if (!string.IsNullOrEmpty(workflow_cancel_running))
            {
                updates.Add("ewb.workflow_cancel_running", workflow_cancel_running == "true");
            }

            var workflow_delete_on_error = args.GetStringValue("workflow_delete_on_error");
            if (!string.IsNullOrEmpty(workflow_delete_on_error))
            {
                updates.Add("ewb.workflow_delete_on_error", workflow_delete_on_error == "true");
            }

            var workflow_error_timeout_string = args.GetStringValue("workflow_error_timeout");
            if (!string.IsNullOrEmpty(workflow_error_timeout_string))
            {
                // The timeout is parsed with Int32.Parse, so a non-integer value throws and
                // nothing is written.
                updates.Add("ewb.workflow_error_timeout", Int32.Parse(workflow_error_timeout_string));
            }


            return MultipleUpdate(execUser, oids, updates);
        }

        /// <summary>
        /// Writes each project flag present in args under project.*. Absent or empty values keep
        /// their stored value, and any value other than "true" stores false.
        /// </summary>
        public long MultipleSetProjectSettings(string execUser, List<OID> oids, Map<string, string> args)
        {
            Map<string, BsonValue> updates = new Map<string, BsonValue>();

            var project_use = args.GetStringValue("project_use");
            if (!String.IsNullOrEmpty(project_use))
            {
                updates.Put("project.use", project_use == "true");
            }

            var project_required = args.GetStringValue("project_required");
            if (!String.IsNullOrEmpty(project_required))
            {
                updates.Put("project.required", project_required == "true");
            }

            var project_skip_if_none = args.GetStringValue("project_skip_if_none");
            if (!String.IsNullOrEmpty(project_skip_if_none))
            {
                updates.Put("project.skip_if_none", project_skip_if_none == "true");
            }

            var project_manual = args.GetStringValue("project_manual");
            if (!String.IsNullOrEmpty(project_manual))
            {
                updates.Put("project.manual", project_manual == "true");
            }

            var project_manual_subproject = args.GetStringValue("project_manual_subproject");
            if (!String.IsNullOrEmpty(project_manual_subproject))
            {
                updates.Put("project.manual_subproject", project_manual_subproject == "true");
            }

            var project_add_manual = args.GetStringValue("project_add_manual");
            if (!String.IsNullOrEmpty(project_add_manual))
            {
                updates.Put("project.add_manual", project_add_manual == "true");
            }

            return MultipleUpdate(execUser, oids, updates);
        }

        /// <summary>
        /// Sets the balance of all given users to the given value.
        /// </summary>
        /// <param name="execUser">The executing user.</param>
        /// <param name="oids">List of oids of the users to update</param>
        /// <param name="value">the new balance value</param>
        /// <returns>The number of updated users</returns>
        public long MultipleSetBalance(string execUser, List<OID> oids, int value)
        {
            Map<string, BsonValue> updates = new Map<string, BsonValue>();
            updates.Add("balance.value", value);
            // Clearing has_already_warned lets a warning be issued again for the new balance.
            updates.Add("balance.has_already_warned", false);
            long changes = this.MultipleUpdate(execUser, oids, updates);
            // The warning check runs after the balance is written and gets the same id list.
            BalanceQuotaWarning.BalanceWarning(oids);
            return changes;
        }
    }
}
