/*
 * Stores and queries account balance activity records in the MongoDB "activity" collection. The
 * create methods each build one BsonDocument per balance change, insert it with acknowledged write
 * concern and return it wrapped in the nested Activity class, whose properties read the same field
 * names back. GetFilter turns an IReportFilter into one AND-combined Mongo query plus a JSON echo
 * of the applied criteria. The public GetActivitiesForManagement uses that query for a paged,
 * sorted JSON table with totals, formatted amounts and full names, and GetActivitiesForExport
 * reuses it without paging. Methods that touch the database get a handle from a new MongoDbClient
 * each call, and the factory keeps no instance state.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.DataBase.Mongo.Misc;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using Terminal = quaravan.DataBase.Mongo.Log.Logger;

namespace quaravan.DataBase.Mongo.DB
{
    /// <summary>
    /// Holds no instance state; all of its fields are static constants.
    /// </summary>
    public sealed class ActivityFactory : IActivityFactory
    {
        /// <summary>
        /// Collection that every query and insert here targets; the nested Activity also passes it
        /// to its DBBson base.
        /// </summary>
        private static readonly string CollectionName = "activity";
        /// <summary>
        /// Fixed exec_user value written by both Braintree create methods; the exec-user filter
        /// lists the same literal among the system executors.
        /// </summary>
        private static readonly string Braintree = "Braintree";
        /// <summary>
        /// Fixed exec_user value written by CreatePayPal.
        /// </summary>
        private static readonly string PayPal = "PayPal";

        #region IActivityFactory members
        /// <summary>
        /// Returns the first document matching query wrapped as an Activity, or null when nothing
        /// matches.
        /// </summary>
        private IActivity FindOne(IMongoQuery query)
        {
            MongoDatabase db = new MongoDbClient().GetDatabase();
            
                BsonDocument entity = db.GetCollection(CollectionName).FindOneAs<BsonDocument>(query);

                if (entity != null)
                {
                    return new Activity(entity);
                }

                return null;
            
        }

        /// <summary>
        /// Sets user_id to BSON null on every record whose user_id is in userOids. Only user_id
        /// changes; username, department and amounts stay on the record. UpdateFlags.Multi makes
        /// the update hit all matches rather than the first one. A failed write is logged, not
        /// thrown, and the affected count from the result is still returned.
        /// </summary>
        public long ClearUserIds(List<OID> userOids)
        {
            MongoDatabase db = new MongoDbClient().GetDatabase();
            
                var result = db.GetCollection(CollectionName)
                    .Update(Query.In("user_id", new BsonArray(userOids)),
                        Update.Set("user_id", BsonNull.Value),
                        UpdateFlags.Multi,
                        WriteConcern.Acknowledged);

                if (!result.Ok)
                {
                    Terminal.General().Error(null, "Error: " + result.ErrorMessage);
                }

                return result.DocumentsAffected;
            
        }

        /// <summary>
        /// Counts documents matching query; a null query counts the whole collection.
        /// GetActivitiesForManagement uses it for the unpaged total sent with each page.
        /// </summary>
        private long GetTotalCount(IMongoQuery query)
        {
            MongoDatabase db = new MongoDbClient().GetDatabase();
           
                if (query == null)
                    return db.GetCollection(CollectionName).Count();
                else
                    return db.GetCollection(CollectionName).Count(query);
            
        }

        /// <summary>
        /// Writes a UserDeleted record for each listed user who still exists, uses Balance or
        /// QuotaAndBalance accounting and has a positive balance. Users not found, on quota only,
        /// or at zero or below get no record. The record books the whole balance away: a balance of
        /// 500 gives delta -500, new balance 0 and old balance 500.
        /// </summary>
        public void CreateUserDeletedActivity(List<OID> userOids, string execUser)
        {
            foreach (OID userOid in userOids)
            {
                IUser user = new UserFactory().FindByOID(userOid);
                if (user != null)
                {
                    if (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance)
                    {
                        if (user.Balance.Value > 0)
                        {
                            this.Create(ActivityType.UserDeleted, user, user.Balance.Value * -1, 0, user.Balance.Value, execUser);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts one generic activity record and returns it wrapped as Activity. The domain is
        /// taken only from domain logins and stays empty otherwise. Optional values such as
        /// department and exec user go through the conditional Add overload, which skips the field
        /// when the condition is false, so readers must treat those fields as possibly absent. On a
        /// failed acknowledged write the error is logged and a MongoException thrown, so no wrapper
        /// is returned for an unsaved document.
        /// </summary>
        public IActivity Create(ActivityType type, IUser user, int delta, int newBalance, int oldBalance, string execUser)
        {
            string domain = string.Empty;
            if (user != null && user.Login.Type == LoginType.Domain)
            {
                domain = user.Login.DomainName;
            }

            MongoDatabase db = new MongoDbClient().GetDatabase();
            // RequestStart keeps the operations inside the using block on one connection and
            // releases it on dispose.
            using (db.RequestStart())
            {
                MongoCollection<BsonDocument> collection = db.GetCollection(CollectionName);
                BsonDocument doc = new BsonDocument();
                doc.Add("type", type.ToString());
                doc.Add("user_id", user.Oid.ToBoid());
                doc.Add("username", user.Name);
                doc.Add("department", user.DepartmentName, user.DepartmentName != null);
                doc.Add("domain", domain, domain != null);
                // Lower-cased copy of the name for case-insensitive sorting; ToLower uses the
                // current culture.
                doc.Add("username_sort", user.Name.ToLower());
                doc.Add("value", delta);
                doc.Add("amount", newBalance);
                doc.Add("old_balance", oldBalance);
                doc.Add("exec_user", execUser, execUser != null);
                // Local time of the insert; GetFilter's period conditions compare against this
                // field using bounds derived from DateTime.Now.
                doc.Add("created", DateTime.Now);

                WriteConcernResult result = collection.Insert(doc, WriteConcern.Acknowledged);
                if (!result.Ok)
                {
                    Terminal.General().Error(null, "Error: " + result.ErrorMessage);
                    throw new MongoException(result.ErrorMessage);
                }

                return new Activity(doc);
            }
        }

        /// <summary>
        /// part of balance adding operation/action
        /// </summary>
        public IActivity CreateBraintreePayPal(IUser user, int delta, int newBalance, DateTime braintreeCreated, string paypalEmail, string paypalName)
        {
            // Records a balance top-up paid through Braintree with a PayPal account. Besides the
            // common fields it stores the Braintree transaction time and the payer's email and
            // name when given. The department name is stored under the department_sort key.
            string domain = string.Empty;
            if (user != null && user.Login.Type == LoginType.Domain)
            {
                domain = user.Login.DomainName;
            }

            MongoDatabase db = new MongoDbClient().GetDatabase();
            using (db.RequestStart())
            {
                MongoCollection<BsonDocument> collection = db.GetCollection(CollectionName);
                BsonDocument doc = new BsonDocument();
                doc.Add("type", ActivityType.BraintreePayPal.ToString());
                doc.Add("user_id", user.Oid.ToBoid());
                doc.Add("username", user.Name);
                doc.Add("username_sort", user.Name.ToLower());
                doc.Add("department_sort", user.DepartmentName, user.DepartmentName != null);
                doc.Add("domain", domain, domain != null);
                doc.Add("value", delta);
                doc.Add("amount", newBalance);
                doc.Add("braintree_created", braintreeCreated);
                doc.Add("braintree_paypal_email", paypalEmail, paypalEmail != null);
                doc.Add("braintree_paypal_name", paypalName, paypalName != null);
                // exec_user is fixed rather than taken from the caller, which lets the exec-user
                // filter match these records by the literal Braintree.
                doc.Add("exec_user", ActivityFactory.Braintree);
                doc.Add("created", DateTime.Now);

                WriteConcernResult result = collection.Insert(doc, WriteConcern.Acknowledged);
                if (!result.Ok)
                {
                    Terminal.General().Error(null, "Error: " + result.ErrorMessage);
                    throw new MongoException(result.ErrorMessage);
                }

                return new Activity(doc);
            }
        }

        /// <summary>
        /// part of balance adding operation/action
        /// </summary>
        public IActivity CreateBraintreeCreditCard(IUser user, int delta, int newBalance, DateTime braintreeCreated, string cardType, string cardExpire, string cardNumber)
        {
            // Records a balance top-up paid by card through Braintree, storing card type, expiry
            // and number when given. It writes no domain field, so the Domain property of such
            // records falls back to a user lookup by name.
            MongoDatabase db = new MongoDbClient().GetDatabase();
            using (db.RequestStart())
            {
                MongoCollection<BsonDocument> collection = db.GetCollection(CollectionName);
                BsonDocument doc = new BsonDocument();
                doc.Add("type", ActivityType.BraintreeCreditCard.ToString());
                doc.Add("user_id", user.Oid.ToBoid());
                doc.Add("username", user.Name);
                doc.Add("username_sort", user.Name.ToLower());
                doc.Add("department_sort", user.DepartmentName, user.DepartmentName != null);
                doc.Add("value", delta);
                doc.Add("amount", newBalance);
                doc.Add("braintree_created", braintreeCreated);
                doc.Add("braintree_card_type", cardType, cardType != null);
                doc.Add("braintree_card_expire", cardExpire, cardExpire != null);
                doc.Add("braintree_card_number", cardNumber, cardNumber != null);
                doc.Add("exec_user", ActivityFactory.Braintree);
                doc.Add("created", DateTime.Now);

                WriteConcernResult result = collection.Insert(doc, WriteConcern.Acknowledged);
                if (!result.Ok)
                {
                    Terminal.General().Error(null, "Error: " + result.ErrorMessage);
                    throw new MongoException(result.ErrorMessage);
                }

                return new Activity(doc);
            }
        }

        /// <summary>
        /// part of balance adding operation/action
        /// </summary>
        public IActivity CreatePayPal(IUser user, int delta, int newBalance, DateTime paypalCreated, string paypalEmail, string paypalName, ActivityType activityType)
        {
            // Records a PayPal top-up with activityType stored as given;
            // GetActivitiesForManagement describes PayPal, PayPalCreditCard and PayPalOtherPayment
            // alike, using the PayPal timestamp and payer data. exec_user is fixed to the PayPal
            // constant.
            string domain = string.Empty;
            if (user != null && user.Login.Type == LoginType.Domain)
            {
                domain = user.Login.DomainName;
            }

            MongoDatabase db = new MongoDbClient().GetDatabase();
            using (db.RequestStart())
            {
                MongoCollection<BsonDocument> collection = db.GetCollection(CollectionName);
                BsonDocument doc = new BsonDocument();
                doc.Add("type", activityType.ToString());
                doc.Add("user_id", user.Oid.ToBoid());
                doc.Add("username", user.Name);
                doc.Add("username_sort", user.Name.ToLower());
                doc.Add("department_sort", user.DepartmentName, user.DepartmentName != null);
                doc.Add("domain", domain, domain != null);
                doc.Add("value", delta);
                doc.Add("amount", newBalance);
                doc.Add("paypal_created", paypalCreated);
                doc.Add("paypal_payer_email", paypalEmail, paypalEmail != null);
                doc.Add("paypal_payer_name", paypalName, paypalName != null);
                doc.Add("exec_user", ActivityFactory.PayPal);
                doc.Add("created", DateTime.Now);

                WriteConcernResult result = collection.Insert(doc, WriteConcern.Acknowledged);
                if (!result.Ok)
                {
                    Terminal.General().Error(null, "Error: " + result.ErrorMessage);
                    throw new MongoException(result.ErrorMessage);
                }

                return new Activity(doc);
            }
        }

        /// <summary>
        /// Builds the JSON payload for one page of the management table: filter echo, unpaged
        /// total, the entries and a name-to-full-name map. Paging is clamped first: a negative
        /// start becomes 0 and a non-positive amount becomes 10.
        /// </summary>
        public JObject GetActivitiesForManagement(int start, int amount, string sort, string sortBy, IReportFilter filters)
        {
            // Read once so every formatted amount on the page uses the same setting.
            bool currencyFormatUsage = Config.CurrencyFormatUsage;

            #region sort
            // Sorting falls back to the created field when sort is "off" or no field is given. Any
            // sort value other than "desc" sorts ascending, so "off" yields created ascending.
            sortBy = (sort == "off" || String.IsNullOrEmpty(sortBy)) ? "created" : sortBy;

            if (start < 0) { start = 0; }
            if (amount <= 0) { amount = 10; }

            SortByBuilder orderBy = new SortByBuilder();
            if (sort == "desc")
            {
                orderBy.Descending(sortBy);
            }
            else
            {
                orderBy.Ascending(sortBy);
            }

            #endregion

            #region queryBuilder 
            JObject retFilter = new JObject();
            // GetFilter assigns retFilter through its out parameter, replacing the object created
            // above. The same query drives both the total count and the page query, so total
            // counts all matches, not just this page.
            IMongoQuery query = GetFilter(filters, out retFilter);
            #endregion

            #region retJson
            JObject retJson = new JObject() { 
                { "filter", retFilter },
                { "total", this.GetTotalCount(query) }
            };

            JArray entries = new JArray();

            CurrencyBuilder cb = new CurrencyBuilder();
            // Names of account owners and executors seen on this page, kept without duplicates for
            // one full-name lookup after the loop.
            List<string> incompleteFullNames = new List<string>();
            foreach (IActivity activity in GetActivitiesForManagement(query, orderBy, start, amount))
            {

                // Only payment-provider types get a description: a localized provider label, the
                // provider's timestamp in the installed UI culture, then the card or payer details
                // joined by spaces. Other types leave it empty.
                string description = String.Empty;
                if (activity.Type == ActivityType.BraintreeCreditCard)
                {
                    description += Text.GetText("activity.table.row.hint.type.braintree") + " ";
                    description += activity.BraintreeCreated.ToString(System.Globalization.CultureInfo.InstalledUICulture) + " ";
                    description += activity.BraintreeCardType + " " + activity.BraintreeCardNumber + " " + activity.BraintreeCardExpire;
                }
                else if (activity.Type == ActivityType.BraintreePayPal)
                {
                    description += Text.GetText("activity.table.row.hint.type.braintree") + " ";
                    description += activity.BraintreeCreated.ToString(System.Globalization.CultureInfo.InstalledUICulture) + " ";
                    description += activity.BraintreePayPalEmail + " " + activity.BraintreePayPalName;
                }
                else if (activity.Type == ActivityType.PayPalCreditCard ||
                    activity.Type == ActivityType.PayPalOtherPayment ||
                    activity.Type == ActivityType.PayPal)
                {
                    description += Text.GetText("activity.table.row.hint.type.paypal") + " ";
                    description += activity.PayPalCreated.ToString(System.Globalization.CultureInfo.InstalledUICulture) + " ";
                    description += activity.PayPalPayerEmail + " " + activity.PayPalPayerName;
                }

                // Records written with old_balance use it directly. For records lacking it the
                // value is rebuilt from new balance and delta: a top-up with new balance 1500 and
                // delta 500 gives 1000; ReduceBalance adds the delta back, so new balance 700 and
                // delta 300 give 1000; SetBalance shows 0, as does any type not listed.
                long oldBalance = 0;
                if (activity.OldBalance.HasValue)
                {
                    oldBalance = activity.OldBalance.GetValueOrDefault();
                }
                else
                {
                    switch (activity.Type)
                    {
                        case ActivityType.AddBalance:
                        case ActivityType.BraintreeCreditCard:
                        case ActivityType.BraintreePayPal:
                        case ActivityType.PayPal:
                        case ActivityType.PayPalCreditCard:
                        case ActivityType.PayPalOtherPayment:
                            oldBalance = activity.NewBalance - activity.Delta;
                            break;
                        case ActivityType.ReduceBalance:
                            oldBalance = activity.NewBalance + activity.Delta;
                            break;
                        case ActivityType.SetBalance:
                            oldBalance = 0;
                            break;
                    }
                }

                entries.Add(new JObject() { 
                    {"oid", activity.Oid.ToString()},
                    {"created", DateTimeTools.ToDateTimeString(activity.Created)},
                    {"username", activity.UserName},
                    {"department", activity.DepartmentName},
                    {"domain", activity.Domain},

                    {"type", activity.Type.ToString()},
                    {"value", cb.Create(activity.Delta, currencyFormatUsage, true)},
                    {"amount", cb.Create(activity.NewBalance, currencyFormatUsage, true)},
                    {"old_balance", cb.Create(oldBalance, currencyFormatUsage, true)},
                    {"exec_user", activity.ExecUser},
                    {"description", description}
                });

                // List.Contains also compares null, so a missing UserName or ExecUser enters this
                // list at most once.
                if (!incompleteFullNames.Contains(activity.UserName))
                {
                    incompleteFullNames.Add(activity.UserName);
                }
                if (!incompleteFullNames.Contains(activity.ExecUser))
                {
                    incompleteFullNames.Add(activity.ExecUser);
                }
            }

            retJson.Add("entries", entries);

            JObject fullnames = new JObject();
            // Full names come from the users matched by the collected names. JObject.Add throws on
            // a repeated property name, so each returned user name must be unique. Names with no
            // matching user simply have no entry in fullnames.
            new UserFactory().GetAllForNames(incompleteFullNames).ForEach(user =>
            {
                fullnames.Add(user.Name, user.Fullname);
            });
            retJson.Add("fullnames", fullnames);

            #endregion

            return retJson;
        }

        /// <summary>
        /// Returns every activity matching the filter in the requested order, without paging: skip
        /// 0 and limit 0 make the helper apply no limit. The sort rules match the management page;
        /// the filter echo from GetFilter is discarded.
        /// </summary>
        public List<IActivity> GetActivitiesForExport(string sort, string sortBy, IReportFilter iReportFilter)
        {
            #region sort
            sortBy = (sort == "off" || String.IsNullOrEmpty(sortBy)) ? "created" : sortBy;

            SortByBuilder orderBy = new SortByBuilder();
            if (sort == "desc")
            {
                orderBy.Descending(sortBy);
            }
            else
            {
                orderBy.Ascending(sortBy);
            }

            #endregion

            #region queryBuilder 
            JObject retFilter = new JObject();
            IMongoQuery query = GetFilter(iReportFilter, out retFilter);
            #endregion

            return GetActivitiesForManagement(query, orderBy, 0, 0);
        }

        /// <summary>
        /// Runs query against the collection and materializes the whole cursor into Activity
        /// wrappers. A null query is replaced by an _id existence test, which matches every
        /// document. Sort and skip are always applied; the limit only when positive, so 0 means no
        /// limit.
        /// </summary>
        private List<IActivity> GetActivitiesForManagement(IMongoQuery query, SortByBuilder sort, int skip, int limit)
        {
            List<IActivity> ebody = new List<IActivity>();

            MongoDatabase db = new MongoDbClient().GetDatabase();
           
                MongoCursor cursor = db.GetCollection(CollectionName).FindAs<BsonDocument>(query == null ? Query.Exists("_id") : query);

                cursor.SetSortOrder(sort);
                cursor.SetSkip(skip);
                if (limit > 0)
                {
                    cursor.SetLimit(limit);
                }

                foreach (BsonDocument activity in cursor)
                {
                    ebody.Add(new Activity(activity));
                }

                return ebody;
            
        }

        /// <summary>
        /// Translates an IReportFilter into one AND-combined Mongo query and fills retFilter with
        /// the applied criteria for echoing back. Each section adds a condition only when its part
        /// of the filter is set; with none set, the _id existence query matching everything is
        /// returned.
        /// </summary>
        private IMongoQuery GetFilter(IReportFilter args, out JObject retFilter)
        {
            QueryAndCombiner queryFilter = new QueryAndCombiner();

            retFilter = new JObject();

            #region timetemplate
            // A positive period template means a rolling window of that many months back from now:
            // 3 keeps records created after now minus three months. Zero or a non-number switches
            // to the explicit date range.
            string periodTemplate = args.PeriodTemplate.ToString();
            if (!String.IsNullOrEmpty(periodTemplate))
            {
                int periodTemplateInt = 0;
                Int32.TryParse(periodTemplate, out periodTemplateInt);

                if (periodTemplateInt > 0)
                {
                    queryFilter.Add(Query.GT("created", DateTime.Now.AddMonths(periodTemplateInt * -1)));
                    retFilter.Add("filterTimespan", periodTemplateInt);
                }
                else
                {
                    DateTime dateFrom;
                    // Dates are round-tripped through yyyy-MM-dd text, which drops any time of day
                    // before parsing.
                    bool fromOk = DateTimeTools.TryParseTransferDate(args.PeriodDateFrom.ToString("yyyy-MM-dd"), out dateFrom);
                    DateTime dateTo;
                    bool toOk = DateTimeTools.TryParseTransferDate(args.PeriodDateTo.ToString("yyyy-MM-dd"), out dateTo);
                    if (fromOk && toOk)
                    {
                        // Moves the end date to its last millisecond, so the range covers that
                        // whole day and a range starting and ending on the same day still passes
                        // the check below. The start bound uses GT, so it is exclusive.
                        dateTo = dateTo.AddDays(1).AddMilliseconds(-1);
                        // A start on or after the end adds no time condition and no echo entries.
                        if (dateFrom < dateTo)
                        {
                            queryFilter.Add(Query.GT("created", dateFrom));
                            queryFilter.Add(Query.LTE("created", dateTo));
                            retFilter.Add("filterTimespan", periodTemplate);
                            retFilter.Add("filterTimespanFrom", dateFrom.ToShortDateString());
                            retFilter.Add("filterTimespanTo", dateTo.ToShortDateString());
                        }
                    }
                }
            }
            #endregion

            // Each name list becomes an $in condition; the conditions are ANDed, so a record must
            // match both lists when both are given.
            if (args.UserNames.Count > 0)
            {
                queryFilter.Add(
                    Query.In("username", new BsonArray(args.UserNames))
                );
                retFilter.Add("filterUsers", String.Join(",", args.UserNames));
            }

            if (args.DepartmentNames.Count > 0)
            {
                queryFilter.Add(
                    Query.In("department", new BsonArray(args.DepartmentNames))
                );
                retFilter.Add("filterDepartments", String.Join(",", args.DepartmentNames));
            }

            #region roles
            // Roles are turned into the usernames of users holding any of them, collected without
            // duplicates and matched with $in. A role set with no users yields an empty $in, which
            // matches no record. This condition is ANDed with the explicit username list above.
            List<AdminRole> roles = args.Roles;
            if (roles.Count > 0)
            {
                List<string> usernames = new List<string>();
                foreach (AdminRole role in roles)
                {
                    foreach (IUser user in new UserFactory().GetAllForRoles(role))
                    {
                        if (!usernames.Contains(user.Name))
                        {
                            usernames.Add(user.Name);
                        }
                    }
                }

                queryFilter.Add(
                    Query.In("username", new BsonArray(usernames))
                );
                retFilter.Add("filterRoles", String.Join(",", roles.Distinct().ToList().ConvertAll<string>(role => role.ToString()).ToArray()));
            }
            #endregion
            #region execUsers
            // Selecting "User" inverts the logic: the known system executors are listed, those
            // also selected are removed, and each remaining one is excluded by a negated regex
            // condition. Selecting User and Scheduler, for example, excludes records matching
            // Braintree, Load UP and Operator, so Scheduler and all other executors remain.
            // Without "User", the selected names are ORed as regex matches.
            List<string> execUsers = args.ExecUsers;
            if (execUsers.Count > 0)
            {
                QueryOrCombiner queryRegex = new QueryOrCombiner();

                if (execUsers.Contains("User"))
                {
                    List<string> users = new List<string>() { 
                        "Braintree", 
                        "Load UP",
                        "Operator",
                        "Scheduler",
                        "User"
                    };

                    foreach (string userLocale in execUsers)
                    {
                        if (users.Contains(userLocale))
                        {
                            users.Remove(userLocale);
                        }
                    }

                    foreach (string user in users)
                    {
                        queryFilter.Add(
                            Query.Not(Query.Matches("exec_user", user))
                        );
                    }
                }
                else
                {
                    foreach (string nonUser in execUsers)
                    {
                        queryRegex.Add(
                            Query.Matches("exec_user", nonUser)
                        );
                    }
                }

                queryFilter.Add(
                    queryRegex.CombinedQuery
                );

                retFilter.Add("filterExecUsers", String.Join(",", execUsers.Distinct().ToList()));
            }
            #endregion
            #region activityScope
            // Types are compared by their enum names, matching how the create methods store the
            // type field.
            List<ActivityType> types = args.ActivityTypes;
            if (types.Count > 0)
            {

                List<string> ttypes = new List<string>();
                foreach (ActivityType type in types)
                {
                    ttypes.Add(type.ToString());
                }

                queryFilter.Add(
                    Query.In("type", new BsonArray(ttypes))
                );

                retFilter.Add("filterTypes", String.Join(",", types.Distinct().ToList().ConvertAll<string>(type => type.ToString()).ToArray()));
            }
            #endregion

            // Config.ActivityFilterOn is echoed in every response, whichever filters apply.
            retFilter.Add("on", Config.ActivityFilterOn);

            if (queryFilter.Count <= 0)
            {
                return Query.Exists("_id");
            }

            return queryFilter.CombinedQuery;
        }

        /// <summary>
        /// Lists each distinct non-null username in the collection, sorted with the default string
        /// comparer. A stored value that is neither null nor a string makes AsString throw.
        /// </summary>
        public List<string> GetUsersFromAllActivityRecords()
        {
            List<string> retList = new List<string>();

            MongoDatabase db = new MongoDbClient().GetDatabase();

                foreach (BsonValue bsonValue in db.GetCollection(CollectionName).Distinct("username"))
                {
                    if (bsonValue.BsonType != BsonType.Null)
                    {
                        retList.Add(bsonValue.AsString);
                    }
                }
            

            retList.Sort();
            return retList;
        }

        /// <summary>
        /// Same as the username list, for the department field.
        /// </summary>
        public List<string> GetDepartmentsFromAllActivityRecords()
        {
            List<string> retList = new List<string>();

            MongoDatabase db = new MongoDbClient().GetDatabase();

            foreach (BsonValue bsonValue in db.GetCollection(CollectionName).Distinct("department"))
            {
                if (bsonValue.BsonType != BsonType.Null)
                {
                    retList.Add(bsonValue.AsString);
                }
            }
            
            retList.Sort();
            return retList;
        }
        #endregion

        #region helper

        /// <summary>
        /// Read-only view over one activity document; DBBson holds the document in bson and
        /// supplies typed getters with optional defaults.
        /// </summary>
        private sealed class Activity : DBBson, IActivity
        {
            /// <summary>
            /// Field names read back from documents; they must stay in step with the names written
            /// by the create methods.
            /// </summary>
            internal struct Keys
            {
                internal const string TYPE = "type";
                internal const string USER_ID = "user_id";
                internal const string USERNAME = "username";
                internal const string DEPARTMENT = "department";
                internal const string DOMAIN = "domain";
                internal const string VALUE = "value";
                internal const string AMOUNT = "amount";
                internal const string OLD_BALANCE = "old_balance";
                internal const string EXEC_USER = "exec_user";
                internal const string CREATED = "created";

                internal const string BRAINTREE_CREATED = "braintree_created";
                internal const string BRAINTREE_CARD_TYPE = "braintree_card_type";
                internal const string BRAINTREE_CARD_EXPIRE = "braintree_card_expire";
                internal const string BRAINTREE_CARD_NUMBER = "braintree_card_number";

                internal const string BRAINTREE_PAYPAL_EMAIL = "braintree_paypal_email";
                internal const string BRAINTREE_PAYPAL_NAME = "braintree_paypal_name";

                internal const string PAYPAL_CREATED = "paypal_created";
                internal const string PAYPAL_PAYER_EMAIL = "paypal_payer_email";
                internal const string PAYPAL_PAYER_NAME = "paypal_payer_name";

            }

            internal Activity(BsonDocument activityBson) : base(activityBson, CollectionName) { }

            #region IActivity members

            public ActivityType Type
            {
                get
                {
                    // The stored enum name is parsed back into ActivityType.
                    return EnumUtil.Parse<ActivityType>(GetAsString(Keys.TYPE));
                }
            }

            public OID UserId
            {
                get
                {
                    // BOID.Null is the fallback passed to GetAsOID for records without a usable
                    // user_id.
                    return GetAsOID(Keys.USER_ID, BOID.Null);
                }
            }

            public string UserName
            {
                get
                {
                    return GetAsString(Keys.USERNAME, null);
                }
            }

            public string DepartmentName
            {
                get
                {
                    return GetAsString(Keys.DEPARTMENT, null);
                }
            }

            public string Domain
            {
                get
                {
                    // Looks up the user by name on every read, before the stored field is
                    // consulted, and uses a domain login's name as the fallback when the record
                    // has no domain field. Any exception from the lookup is swallowed, leaving the
                    // fallback null.
                    string domain = null;
                    try
                    {
                        IUser user = Core.DB.DataBase.UserFactory.FindByName(UserName, false);
                        if (user != null && user.Login.Type == LoginType.Domain)
                        {
                            domain = user.Login.DomainName;
                        }
                    }
                    catch { }

                    return GetAsString(Keys.DOMAIN, domain);
                }
            }

            public int Delta
            {
                get
                {
                    return GetAsInt(Keys.VALUE);
                }
            }

            public int NewBalance
            {
                get
                {
                    // int.MinValue is returned for a missing amount; the old-balance
                    // reconstruction uses this value as is.
                    return GetAsInt(Keys.AMOUNT, int.MinValue);
                }
            }

            public int? OldBalance
            {
                get
                {
                    // Null when the field is missing or not numeric, which makes
                    // GetActivitiesForManagement rebuild the old balance; numeric values of any
                    // BSON width are converted with ToInt32.
                    if (bson.Contains(Keys.OLD_BALANCE) == false || bson[Keys.OLD_BALANCE].IsNumeric == false)
                    {
                        return null;
                    }

                    return bson[Keys.OLD_BALANCE].ToInt32();
                }
            }

            /// <summary>
            /// Read only for the Braintree types when building descriptions.
            /// </summary>
            public DateTime BraintreeCreated
            {
                get
                {
                    return GetAsDateTime(Keys.BRAINTREE_CREATED);
                }
            }

            public string BraintreeCardType
            {
                get
                {
                    return GetAsString(Keys.BRAINTREE_CARD_TYPE, null);
                }
            }

            public string BraintreeCardExpire
            {
                get
                {
                    return GetAsString(Keys.BRAINTREE_CARD_EXPIRE, null);
                }
            }

            public string BraintreeCardNumber
            {
                get
                {
                    return GetAsString(Keys.BRAINTREE_CARD_NUMBER, null);
                }
            }

            public string BraintreePayPalEmail
            {
                get
                {
                    return GetAsString(Keys.BRAINTREE_PAYPAL_EMAIL, null);
                }
            }

            public string BraintreePayPalName
            {
                get
                {
                    return GetAsString(Keys.BRAINTREE_PAYPAL_NAME, null);
                }
            }

            public DateTime PayPalCreated
            {
                get
                {
                    // Read for the three PayPal types when building descriptions.
                    return GetAsDateTime(Keys.PAYPAL_CREATED);
                }
            }

            public string PayPalPayerEmail
            {
                get
                {
                    return GetAsString(Keys.PAYPAL_PAYER_EMAIL, null);
                }
            }

            public string PayPalPayerName
            {
                get
                {
                    return GetAsString(Keys.PAYPAL_PAYER_NAME, null);
                }
            }

            public string ExecUser
            {
                get
                {
                    return GetAsString(Keys.EXEC_USER, null);
                }
            }

            public DateTime Created
            {
                get
                {
                    // Reads the field that the default sort and the period filters query.
                    return GetAsDateTime(Keys.CREATED);
                }
            }


            #endregion
        }
        #endregion
    }
}
