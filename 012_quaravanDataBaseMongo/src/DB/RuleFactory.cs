/*
 * Stores rules and a single script in one MongoDB collection named "rule". The script lives in its
 * own document marked by a "script" field, and rule queries skip it by asking for documents
 * without that field. The factory finds, creates, deletes and prunes rules, and it feeds a
 * paginated management list through the strategy interfaces. The nested Rule class wraps one
 * document and writes each change through the members it inherits from DBBson. Priority changes go
 * through OrderChanger, which swaps "order" values among neighbouring rules in one bulk write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using Newtonsoft.Json.Linq;
using quaravan.Core.App.SecurityGroups;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.Core.DB.Rules;
using quaravan.Core.Web;
using quaravan.DataBase.Mongo.Log;
using quaravan.DataBase.Mongo.Misc.PaginatedList;
using quaravan.DataBase.Mongo.Misc.ComplexList;
using quaravan.ToolBox.Misc;

namespace quaravan.DataBase.Mongo.DB
{
    public sealed class RuleFactory : IRuleFactory, PaginatedListStrategy, IComplexListStrategy
    {
        /// <summary>
        /// Rules and the script document share this collection, so every rule query must leave out
        /// documents that have a SCRIPT field.
        /// </summary>
        private static readonly string CollectionName = "rule";
        /// <summary>
        /// Field name that marks the one script document. GetAll filters it out with NotExists, and
        /// the script methods find it with Exists.
        /// </summary>
        private const string SCRIPT = "script";
        /// <summary>
        /// Opens a fresh client per call and returns the first match wrapped as a Rule, or null
        /// when nothing matches. OrderChanger also uses it to re-read a rule after a reorder.
        /// </summary>
        private static IRule FindOne(IMongoQuery query)
        {
            var db = new MongoDbClient().GetDatabase();
            var col = db.GetCollection(CollectionName);
            var bson = col.FindOneAs<BsonDocument>(query);

            return bson == null ? null : new Rule(bson);
        }


        public IRule FindByOID(OID oid)
        {
            // A null or IsNull oid returns null at once and never reaches the database.
            return oid != null && !oid.IsNull
                ? RuleFactory.FindOne(Query.EQ("_id", oid.ToBoid()))
                : null;
        }
        public IRule FindByName(string name)
        {
            // Name lookups are exact matches. A null name is wrapped in a BsonString as it is.
            return RuleFactory.FindOne(Query.EQ("name", new BsonString(name)));
        }

        public List<IRule> GetAll()
        {
            var result = new List<IRule>();

            var dbClient = new MongoDbClient();
            var db = dbClient.GetDatabase();
            var col = db.GetCollection(CollectionName);
            // NotExists(SCRIPT) leaves out the script document. Sorting by "order" ascending
            // returns the rules in priority order, lowest order value first.
            var cursor = col.FindAs<BsonDocument>(Query.NotExists(SCRIPT));
            cursor.SetSortOrder(SortBy.Ascending("order"));
            foreach (var bson in cursor)
            {
                result.Add(new Rule(bson));
            }
            return result;
        }

        /// <summary>
        /// Makes sure the script document exists and leaves any existing script untouched. A
        /// missing one is created with an empty script and DateTime.MinValue as its creation time.
        /// </summary>
        public void InitScript()
        {
            var db = new MongoDbClient().GetDatabase();
            var col = db.GetCollection(CollectionName);
            var bson = col.FindOneAs<BsonDocument>(Query.Exists(SCRIPT));

            if (bson != null) return;
            bson = new BsonDocument();
            bson[SCRIPT] = string.Empty;
            bson["created"] = DateTime.MinValue;
            var insertResult = col.Insert(bson);
            // A failed insert is logged and then rethrown as a MongoException, so callers never go
            // on without a script document.
            if (!insertResult.Ok)
            {
                Logger.General().Error(null, $"Error: {insertResult.ErrorMessage}");
                throw new MongoException(insertResult.ErrorMessage);
            }
        }

        /// <summary>
        /// Upsert done by hand: the first call inserts the script document, and later calls
        /// overwrite only its SCRIPT field by _id. The "created" value set at insert is kept.
        /// </summary>
        public void WriteScript(string script)
        {
            var db = new MongoDbClient().GetDatabase();
            var col = db.GetCollection(CollectionName);
            var bson = col.FindOneAs<BsonDocument>(Query.Exists(SCRIPT));

            // No script document yet, so this insert carries the script and the current time,
            // unlike InitScript's empty placeholder.
            if (bson == null)
            {
                bson = new BsonDocument();
                bson[SCRIPT] = script;
                bson["created"] = DateTime.Now;
                var insertResult = col.Insert(bson);
                if (!insertResult.Ok)
                {
                    Logger.General().Error(null, $"Error: {insertResult.ErrorMessage}");
                    throw new MongoException(insertResult.ErrorMessage);
                }
            }
            else
            {
                var updateBuilder = new UpdateBuilder();
                updateBuilder.Set(SCRIPT, script);
                // Matching on the document's own _id makes sure only the one script document is
                // overwritten.
                var writeResult = col.Update(Query.EQ("_id", bson["_id"]), updateBuilder, WriteConcern.Acknowledged);
                if (!writeResult.Ok)
                {
                    Logger.General().Error(null, $"Error: {writeResult.ErrorMessage}");
                    throw new MongoException(writeResult.ErrorMessage);
                }
            }
        }

        public string ReadScript()
        {
            var db = new MongoDbClient().GetDatabase();
            var col = db.GetCollection(CollectionName);
            var bson = col.FindOneAs<BsonDocument>(Query.Exists(SCRIPT));

            // With no script document this returns an empty string rather than null. A script
            // stored as a non-string value would fail at AsString.
            return bson != null ? bson[SCRIPT].AsString : string.Empty;
        }

        /// <summary>
        /// Inserts a new rule document with a unique name and the next free order, then writes its
        /// condition and action through the wrapper. A null or empty name and a duplicate name both
        /// throw. Nothing is written in either case.
        /// </summary>
        public IRule Create(string name, RuleConditionType condition, string conditionValue, RuleActionType action, string actionValue)
        {
            if(!string.IsNullOrEmpty(name))
            { 
                // create database instance to guarantee atomic control
                var db = new MongoDbClient().GetDatabase();

                IRule rule = null;

                // only single threaded actions possible (within database)
                using (db.RequestStart())
                {
                    var rules = db.GetCollection(CollectionName);
                    // The name check and the insert run inside the same request, so the duplicate
                    // test and the order lookup see the same connection.
                    var bson = rules.FindOneAs<BsonDocument>(Query.EQ("name", name));
                    if (bson == null)
                    {
                        // find rule with biggest order
                        var cursor = rules.FindAllAs<BsonDocument>();
                        // Sorting descending with a limit of one reads only the highest order.
                        // Example: if the largest order is 7, the loop sets order to 7 and the new
                        // rule gets 8. In an empty collection the loop never runs, so the first
                        // rule gets 1.
                        cursor.SetSortOrder(SortBy.Descending("order"));
                        cursor.SetLimit(1);
                        var order = 0;
                        foreach (var o in cursor)
                        {
                            order = new Rule(o).Order;
                        }
                        order++;

                        bson = new BsonDocument();
                        bson["name"] = name;
                        bson["created"] = DateTime.Now;
                        bson["order"] = order;

                        // Only name, created and order are inserted here. The condition and action
                        // subdocuments are added afterwards by CreateCondition and CreateAction on
                        // the wrapper.
                        var insertResult = rules.Insert(bson, WriteConcern.Acknowledged);
                        if (!insertResult.Ok)
                        {
                            Logger.General().Error(null, $"Error: {insertResult.ErrorMessage}");
                            throw new MongoException(insertResult.ErrorMessage);
                        }
                    }
                    else
                    {
                        throw new Exception($"rule with the name '{name}' already exists");
                    }

                    // The inserted document is wrapped so the condition and action setters can
                    // write into the stored rule.
                    var scriptRule = new Rule(bson);
                    scriptRule.CreateCondition(condition, conditionValue);
                    scriptRule.CreateAction(action, actionValue);

                    rule = scriptRule;
                }

                return rule;
            }
            else
            {
                throw new Exception("empty name for rule is not allowed");
            }
        }


        /// <summary>
        /// Reads the names of the rules to be removed first, because after Remove they can no
        /// longer be read for the log message.
        /// </summary>
        public long Delete(List<OID> oids)
        {
            var col = new MongoDbClient().GetDatabase().GetCollection(CollectionName);

            var ruleNames = new List<string>();
            // Projects only "name", so just that field and _id come back for logging.
            var fields = Fields.Include("name");
            foreach (var bson in col.FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids)))
                .SetFields(fields))
            {
                // Documents without a name are skipped when the log list is built, but they are
                // still removed below.
                if (bson.Contains("name"))
                    ruleNames.Add(bson["name"].AsString);
            }
            // The same id list is used for the lookup and the removal. The return value is the
            // server's affected count, while the log line reports how many ids were asked for.
            var writeResult = col.Remove(Query.In("_id", new BsonArray(oids)), WriteConcern.Acknowledged);
            if (!writeResult.Ok)
            {
                Logger.General().Error(null, $"Error: {writeResult.ErrorMessage}");
                throw new MongoException(writeResult.ErrorMessage);
            }
            Logger.General().Info(null, $"{oids.Count} rules deleted: '{string.Join("', '", ruleNames.ToArray())}'");
            return writeResult.DocumentsAffected;
        }

        /// <summary>
        /// Strips the given user ids from the "users" array of every rule that lists any of them.
        /// Each matching document is rewritten with $set, and write failures are only logged, not
        /// thrown.
        /// </summary>
        public long DeleteUserIdsApplier(List<OID> userOids)
        {
            var userIds = userOids.Select(oid => new BsonObjectId(oid.ToObjectId()));
            var col = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            var result = col.FindAs<BsonDocument>(Query.In("users", new BsonArray(userOids)));
            WriteConcernResult writeResult = null;
            foreach (var doc in result)
            {
                var actualUserIds = doc.GetValue("users").AsBsonArray;
                // Except leaves in every array element that is not one of the given ObjectIds.
                // Example: users [a, b, c] with userOids [b] becomes [a, c].
                var diff = actualUserIds.Except(userIds);
                writeResult = col.Update(Query.EQ("_id", doc.GetValue("_id")), Update.Set("users", new BsonArray(diff)));
                if (!writeResult.Ok)
                {
                    Logger.General().Error(null, $"Error: {writeResult.ErrorMessage}");
                }
            }
            // Count() asks the server for the number of documents that match the cursor's query.
            // It is not the number of updates that succeeded.
            return result.Count();
        }

        /// <summary>
        /// Removes whole rules, not just ids: any rule whose action value, a string, equals one of
        /// the user ids' string forms is deleted.
        /// </summary>
        public long DeleteUserIdsAction(List<OID> userOids)
        {
            var userIds = userOids.Select(oid => oid.ToString());
            var col = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            var writeResult = col.Remove(Query.In("action.value", new BsonArray(userIds)));
            if (!writeResult.Ok)
            {
                Logger.General().Error(null, $"Error: {writeResult.ErrorMessage}");
            }
            return writeResult.DocumentsAffected;
        }

        /// <summary>
        /// Same pruning as DeleteUserIdsApplier, applied to the "queues" array.
        /// </summary>
        public long DeleteQueueIdsApplier(List<OID> queueOids)
        {
            var queueIds = queueOids.Select(oid => new BsonObjectId(oid.ToObjectId()));
            var col = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            var result = col.FindAs<BsonDocument>(Query.In("queues", new BsonArray(queueOids)));
            WriteConcernResult writeResult = null;
            foreach (var doc in result)
            {
                var actualQueueIds = doc.GetValue("queues").AsBsonArray;
                var diff = actualQueueIds.Except(queueIds);
                writeResult = col.Update(Query.EQ("_id", doc.GetValue("_id")), Update.Set("queues", new BsonArray(diff)));
                if (!writeResult.Ok)
                {
                    Logger.General().Error(null, $"Error: {writeResult.ErrorMessage}");
                }
            }
            return result.Count();
        }

        /// <summary>
        /// Deletes rules whose action value matches a queue id's string form, the same way
        /// DeleteUserIdsAction does for users.
        /// </summary>
        public long DeleteQueueIdsAction(List<OID> queueOids)
        {
            var queueIds = queueOids.Select(oid => oid.ToString());
            var col = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            var writeResult = col.Remove(Query.In("action.value", new BsonArray(queueIds)));
            if (!writeResult.Ok)
            {
                Logger.General().Error(null, $"Error: {writeResult.ErrorMessage}");
            }
            return writeResult.DocumentsAffected;
        }

        /// <summary>
        /// Same pruning as the other Applier methods, applied to the "departments" array. The
        /// parameter name does not match the field it prunes.
        /// </summary>
        public long DeleteDepartmentIdsApplier(List<OID> queueOids)
        {
            var departmentIds = queueOids.Select(oid => new BsonObjectId(oid.ToObjectId()));
            var col = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            var result = col.FindAs<BsonDocument>(Query.In("departments", new BsonArray(queueOids)));
            WriteConcernResult writeResult = null;
            foreach (var doc in result)
            {
                var actualDepartmentIds = doc.GetValue("departments").AsBsonArray;
                var diff = actualDepartmentIds.Except(departmentIds);
                writeResult = col.Update(Query.EQ("_id", doc.GetValue("_id")), Update.Set("departments", new BsonArray(diff)));
                if (!writeResult.Ok)
                {
                    Logger.General().Error(null, $"Error: {writeResult.ErrorMessage}");
                }
            }
            return result.Count();
        }



        /// <summary>
        /// A null query counts the whole collection, script document included.
        /// </summary>
        private long GetTotalCount(IMongoQuery query)
        {
            var collection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            return query == null ? collection.Count() : collection.Count(query);
        }

        /// <summary>
        /// Builds one page of list items. A null query becomes Exists("_id"), which matches every
        /// document. A limit of zero or less leaves the cursor unlimited, so the caller gets every
        /// entry after skip.
        /// </summary>
        private List<ComplexListItem> GetRulesForQuery(IMongoQuery query, FieldsBuilder fields, SortByBuilder sort, int skip, int limit)
        {
            var col = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            var cursor = col.FindAs<BsonDocument>(query ?? Query.Exists("_id"));
            cursor.Fields = fields;
            cursor.SetSortOrder(sort);
            cursor.SetSkip(skip);
            if(limit > 0) { cursor.SetLimit(limit); }
            var result = new List<ComplexListItem>();
            foreach (var bson in cursor)
            {
                result.Add(new ComplexListItem(bson));
            }
            return result;
        }

        /// <summary>
        /// Ignores searchFields and always matches the pattern against "name" or "name_sort". The
        /// pattern is passed to Matches without further escaping, so the caller must escape it.
        /// </summary>
        public IMongoQuery CreateSearchQuery(string escapedSearchPattern, IEnumerable<string> searchFields)
        {
            return Query.Or(Query.Matches("name", escapedSearchPattern), Query.Matches("name_sort", escapedSearchPattern));
        }

        /// <summary>
        /// Default list order is ascending "order", the same order GetAll uses.
        /// </summary>
        public SortByBuilder CreateSortByBuilder()
        {
            var sortByBuilder = new SortByBuilder();
            sortByBuilder.Ascending("order");
            return sortByBuilder;
        }

        public string NameFieldProxy => "name";
        public string SubFieldProxy => string.Empty;

        public IList<ComplexListItem> GetEntries(IMongoQuery query, FieldsBuilder fields, SortByBuilder sort, int skip, int limit)
        {
            return GetRulesForQuery(query, fields, sort, skip, limit);
        }

        public long GetMaxCount(IMongoQuery query)
        {
            return GetTotalCount(query);
        }

        /// <summary>
        /// Rules have no filter options, so every request gives Query.Null.
        /// </summary>
        public IMongoQuery CreateFilterQuery(Map<string, string> request)
        {
            return Query.Null;
        }

        /// <summary>
        /// An empty FieldsBuilder adds no projection, so full documents are loaded.
        /// </summary>
        public FieldsBuilder CreateFieldsBuilder()
        {
            return new FieldsBuilder();
        }

        /// <summary>
        /// Passes this factory as the strategy for PaginatedListHandler, which builds the JSON page
        /// from the query, count and entry methods above.
        /// </summary>
        public JObject GetRulesForManagement(IPaginatedListParameters args)
        {
            return new PaginatedListHandler(this).GetValues(args);
        }

        /// <summary>
        /// Wraps one rule document. Property reads and writes go through the DBBson helpers, and
        /// list changes are pushed with UpdateElement.
        /// </summary>
        private sealed class Rule : DBBson, IRule
        {
            internal Rule(BsonDocument ruleBson)
                : base(ruleBson, CollectionName)
            {
                // Missing arrays are filled in on the in-memory document only, so the list getters
                // and Add/Remove methods can assume the arrays exist. Nothing is written here.
                if (!bson.Contains(Keys.USERS)) { bson[Keys.USERS] = new BsonArray(); }
                if (!bson.Contains(Keys.DEPARTMENTS)) { bson[Keys.DEPARTMENTS] = new BsonArray(); }
                if (!bson.Contains(Keys.SECURITY_GROUPS)) { bson[Keys.SECURITY_GROUPS] = new BsonArray(); }
                if (!bson.Contains(Keys.ENTRA_ID_GROUPS)) { bson[Keys.ENTRA_ID_GROUPS] = new BsonArray(); }
                if (!bson.Contains(Keys.QUEUES)) { bson[Keys.QUEUES] = new BsonArray(); }
            }

            public string Name
            {
                get { return GetAsString(Keys.NAME); }
                set { SetString(Keys.NAME, value); }
            }
            public bool Notification
            {
                get { return GetAsBool(Keys.NOTIFICATION); }
                set { SetBool(Keys.NOTIFICATION, value); }
            }
            /// <summary>
            /// Read-only here; order changes go through IncreasePriority and DecreasePriority.
            /// </summary>
            public int Order
            {
                get { return GetAsInt(Keys.ORDER); }
            }
            public List<OID> Users
            {
                get
                {
                    // Elements that are not ObjectIds become BOID.Null instead of being dropped,
                    // so the list keeps the same length as the stored array.
                    return GetList(Keys.USERS, value =>
                    {
                        if (!value.IsObjectId) { return BOID.Null; }
                        OID ansOID = new BOID(value.AsObjectId);
                        return ansOID;
                    });
                }
            }
            public List<OID> Departments
            {
                get
                {
                    return GetList(Keys.DEPARTMENTS, value =>
                    {
                        if (!value.IsObjectId) { return BOID.Null; }
                        OID ansOID = new BOID(value.AsObjectId);
                        return ansOID;
                    });
                }
            }
            public List<OID> Queues
            {
                get
                {
                    return GetList(Keys.QUEUES, value =>
                    {
                        if (!value.IsObjectId) { return BOID.Null; }
                        OID ansOID = new BOID(value.AsObjectId);
                        return ansOID;
                    });
                }
            }

            public List<DomainGuid> SecurityGroups
            {
                // Non-string elements become null before DomainGuid.Parse sees them.
                get { return DomainGuid.Parse(GetList(Keys.SECURITY_GROUPS, x => x.IsString ? x.AsString : null)); }
            }

            public List<AzureAdAuthentication.AzureAdGroup> EntraIdGroups
            {
                // Each element is read with AsString, so a non-string element throws instead of
                // being skipped.
                get { return GetList(Keys.ENTRA_ID_GROUPS, x => AzureAdAuthentication.ConvertStringToGroup(x.AsString)); }
            }

            /// <summary>
            /// The SecurityGroups getter rebuilds the list from the document on each pass. A group
            /// repeated in the input is therefore added only once. The array is written only when
            /// at least one group was added.
            /// </summary>
            public void AddSecurityGroups(List<DomainGuid> securityGroups)
            {
                var change = false;
                foreach (var item in securityGroups)
                {
                    if (!SecurityGroups.Contains(item))
                    {
                        change = true;
                        bson[Keys.SECURITY_GROUPS].AsBsonArray.Add(item.ToString());
                    }
                }
                if (change)
                {
                    UpdateElement(Keys.SECURITY_GROUPS, bson[Keys.SECURITY_GROUPS]);
                }
            }

            /// <summary>
            /// Loops over the groups stored now and removes each one that appears in the argument.
            /// The inner while removes every copy of its string, so duplicates in storage also go.
            /// </summary>
            public void RemoveSecurityGroups(List<DomainGuid> securityGroups)
            {
                var change = false;
                foreach (var item in SecurityGroups)
                {
                    if (securityGroups.Contains(item))
                    {
                        change = true;
                        while (bson[Keys.SECURITY_GROUPS].AsBsonArray.Remove(item.ToString()))
                        {
                        }
                    }
                }
                if (change)
                {
                    UpdateElement(Keys.SECURITY_GROUPS, bson[Keys.SECURITY_GROUPS]);
                }
            }

            /// <summary>
            /// Entra ID groups are treated as equal when their ObjectId matches. New ones are
            /// stored in their ToConnectedString form.
            /// </summary>
            public void AddEntraIdGroups(List<AzureAdAuthentication.AzureAdGroup> azureAdGroups)
            {
                var change = false;
                foreach (var azureAdGroup in azureAdGroups)
                {
                    if (!EntraIdGroups.Any(x => x.ObjectId == azureAdGroup.ObjectId))
                    {
                        change = true;
                        bson[Keys.ENTRA_ID_GROUPS].AsBsonArray.Add(azureAdGroup.ToConnectedString());
                    }
                }
                if (change)
                {
                    UpdateElement(Keys.ENTRA_ID_GROUPS, bson[Keys.ENTRA_ID_GROUPS]);
                }
            }

            /// <summary>
            /// Presence is checked by ObjectId, but removal matches the exact connected string. A
            /// stored entry with the same ObjectId and a different string form stays in the array.
            /// </summary>
            public void RemoveEntraIdGroups(List<AzureAdAuthentication.AzureAdGroup> azureAdGroups)
            {
                var change = false;
                foreach (var azureAdGroup in azureAdGroups)
                {
                    if (EntraIdGroups.Any(x => x.ObjectId == azureAdGroup.ObjectId))
                    {
                        change = true;
                        while (bson[Keys.ENTRA_ID_GROUPS].AsBsonArray.Remove(azureAdGroup.ToConnectedString()))
                        {
                        }
                    }
                }
                if (change)
                {
                    UpdateElement(Keys.ENTRA_ID_GROUPS, bson[Keys.ENTRA_ID_GROUPS]);
                }
            }

            /// <summary>
            /// Queues is rebuilt from the document on each check, so an id repeated in the input is
            /// stored once. New ids are added as BOIDs.
            /// </summary>
            public void AddQueues(List<OID> queueIds)
            {
                var change = false;
                foreach (var queueId in queueIds)
                {
                    if (!Queues.Contains(queueId))
                    {
                        change = true;
                        bson[Keys.QUEUES].AsBsonArray.Add(queueId.ToBoid());
                    }
                }
                if (change)
                {
                    UpdateElement(Keys.QUEUES, bson[Keys.QUEUES]);
                }
            }

            /// <summary>
            /// The while loop removes every copy of the ObjectId, so duplicate entries do not
            /// survive a removal.
            /// </summary>
            public void RemoveQueues(List<OID> queueIds)
            {
                var change = false;
                foreach (var queueId in queueIds)
                {
                    if (Queues.Contains(queueId))
                    {
                        change = true;
                        while (bson[Keys.QUEUES].AsBsonArray.Remove(queueId.ToObjectId()))
                        {
                        }
                    }
                }
                if (change)
                {
                    UpdateElement(Keys.QUEUES, bson[Keys.QUEUES]);
                }
            }

            /// <summary>
            /// Same add pattern as AddQueues, applied to the "users" array.
            /// </summary>
            public void AddUsers(List<OID> userIds)
            {
                var change = false;
                foreach (var userId in userIds)
                {
                    if (!Users.Contains(userId))
                    {
                        change = true;
                        bson[Keys.USERS].AsBsonArray.Add(userId.ToBoid());
                    }
                }
                if (change)
                {
                    UpdateElement(Keys.USERS, bson[Keys.USERS]);
                }
            }

            /// <summary>
            /// Same remove pattern as RemoveQueues: every copy of each given user id is removed.
            /// </summary>
            public void RemoveUsers(List<OID> userIds)
            {
                var change = false;
                foreach (var userId in userIds)
                {
                    if (Users.Contains(userId))
                    {
                        change = true;
                        while (bson[Keys.USERS].AsBsonArray.Remove(userId.ToObjectId()))
                        {
                        }
                    }
                }
                if (change)
                {
                    UpdateElement(Keys.USERS, bson[Keys.USERS]);
                }
            }
            /// <summary>
            /// Same add pattern, applied to the "departments" array.
            /// </summary>
            public void AddDepartments(List<OID> deparmentIds)
            {
                var change = false;
                foreach (var deparmentId in deparmentIds)
                {
                    if (!Departments.Contains(deparmentId))
                    {
                        change = true;
                        bson[Keys.DEPARTMENTS].AsBsonArray.Add(deparmentId.ToBoid());
                    }
                }
                if (change)
                {
                    UpdateElement(Keys.DEPARTMENTS, bson[Keys.DEPARTMENTS]);
                }
            }

            /// <summary>
            /// Same remove pattern, applied to the "departments" array.
            /// </summary>
            public void RemoveDepartments(List<OID> deparmentIds)
            {
                var change = false;
                foreach (var deparmentId in deparmentIds)
                {
                    if (Departments.Contains(deparmentId))
                    {
                        change = true;
                        while (bson[Keys.DEPARTMENTS].AsBsonArray.Remove(deparmentId.ToObjectId()))
                        {
                        }
                    }
                }
                if (change)
                {
                    UpdateElement(Keys.DEPARTMENTS, bson[Keys.DEPARTMENTS]);
                }
            }

            /// <summary>
            /// Created on first access to Condition and then reused for the lifetime of this Rule.
            /// </summary>
            private ConditionBson conditionBson;
            public IRuleCondition Condition
            {
                get { return conditionBson ?? (conditionBson = new ConditionBson(this)); }
            }

            /// <summary>
            /// Creates and stores an empty condition subdocument when there is none, so the nested
            /// setters have a document to write into. An existing condition keeps its document and
            /// has its type and value overwritten.
            /// </summary>
            public IRuleCondition CreateCondition(RuleConditionType condition, string value)
            {
                if (!bson.Contains(Keys.CONDITION))
                {
                    bson[Keys.CONDITION] = new BsonDocument();
                    UpdateElement(Keys.CONDITION, bson[Keys.CONDITION]);
                }

                Condition.Type = condition;
                Condition.Value = value;
                return Condition;
            }

            /// <summary>
            /// Created on first access to Action and then reused, the same way as the condition
            /// wrapper.
            /// </summary>
            private ActionBson actionBson;
            public IRuleAction Action
            {
                get { return actionBson ?? (actionBson = new ActionBson(this)); }
            }

            /// <summary>
            /// Same pattern as CreateCondition, applied to the "action" subdocument.
            /// </summary>
            public IRuleAction CreateAction(RuleActionType action, string value)
            {
                if (!bson.Contains(Keys.ACTION))
                {
                    bson[Keys.ACTION] = new BsonDocument();
                    UpdateElement(Keys.ACTION, bson[Keys.ACTION]);
                }

                Action.Type = action;
                Action.Value = value;
                return Action;
            }
            /// <summary>
            /// Rules sort by ascending order, so raising priority lowers the order value. Only the
            /// local document gets the new order; OrderChanger has already written it to the
            /// database.
            /// </summary>
            public void IncreasePriority(int steps)
            {
                bson[Keys.ORDER] = new OrderChanger(this).DecreaseBy(steps);
            }
            /// <summary>
            /// Lowering priority moves the rule to a larger order value by swapping with the rules
            /// that follow it.
            /// </summary>
            public void DecreasePriority(int steps)
            {
                bson[Keys.ORDER] = new OrderChanger(this).IncreaseBy(steps);
            }
            /// <summary>
            /// View of the "condition" subdocument. The type is stored as the enum name and parsed
            /// back on read.
            /// </summary>
            public sealed class ConditionBson : DBNestedBson, IRuleCondition
            {
                public ConditionBson(Rule parent)
                    : base(parent, Keys.CONDITION)
                {
                }

                public RuleConditionType Type
                {
                    get { return EnumUtil.Parse<RuleConditionType>(GetAsString(Keys.TYPE)); }
                    set { SetString(Keys.TYPE, value.ToString()); }
                }
                public string Value
                {
                    get { return GetAsString(Keys.VALUE); }
                    set { SetString(Keys.VALUE, value); }
                }
            }
            /// <summary>
            /// View of the "action" subdocument. Its Value is the string the DeleteUserIdsAction
            /// and DeleteQueueIdsAction queries compare ids against.
            /// </summary>
            public sealed class ActionBson : DBNestedBson, IRuleAction
            {
                public ActionBson(Rule parent)
                    : base(parent, Keys.ACTION)
                {
                }

                public RuleActionType Type
                {
                    get { return EnumUtil.Parse<RuleActionType>(GetAsString(Keys.TYPE)); }
                    set { SetString(Keys.TYPE, value.ToString()); }
                }
                public string Value
                {
                    get { return GetAsString(Keys.VALUE); }
                    set { SetString(Keys.VALUE, value); }
                }
            }

            /// <summary>
            /// Moves one rule a number of places in the order sequence by rotating order values
            /// among it and the rules it passes. It uses its own collection handle.
            /// </summary>
            private class OrderChanger
            {
                public OrderChanger(Rule changeRule)
                {
                    this.changeRule = changeRule;
                    this.rulesCollection = new MongoDbClient()
                        .GetDatabase()
                        .GetCollection(CollectionName);
                }

                public int IncreaseBy(int steps)
                {
                    return ChangeOrderBy(steps, true);
                }

                public int DecreaseBy(int steps)
                {
                    return ChangeOrderBy(steps, false);
                }

                /// <summary>
                /// Trace for increase with steps 2 and rule order 5 when neighbours 6 and 7 exist.
                /// The list comes back reversed as [7, 6]. Rule 7 takes 6, rule 6 takes 5, and the
                /// moving rule takes 7. A decrease from 5 works the same way with [3, 4]: 3 takes
                /// 4, 4 takes 5, and the rule takes 3.
                /// </summary>
                private int ChangeOrderBy(int steps, bool isIncrease)
                {
                    var neighbours = GetRulesByNeighbourhood(steps, isIncrease);
                    // With no neighbour in that direction the rule is already first or last, so
                    // nothing is written and the current order is returned.
                    if (neighbours.Count < 1)
                    {
                        return changeRule.Order;
                    }
                    // After the reversal the first neighbour is the farthest one, so its order
                    // becomes the moving rule's new position.
                    var next = neighbours.First();

                    var bulk = rulesCollection.InitializeUnorderedBulkOperation();
                    // skip the last one to be able to update it with changeRule order
                    var max = neighbours.Count - 1;
                    for (var i = 0; i < max; i++)
                    {
                        bulk.Find(BuildOidQuery(neighbours[i]))
                            .UpdateOne(UpdateOrderTo(neighbours[i + 1].Order));
                    }
                    bulk.Find(BuildOidQuery(neighbours[max]))
                        .UpdateOne(UpdateOrderTo(changeRule.Order));
                    bulk.Find(BuildOidQuery(changeRule))
                        .UpdateOne(UpdateOrderTo(next.Order));
                    var result = bulk.Execute(WriteConcern.Acknowledged);
                    // Every rule touched must report a change: the neighbours plus the moving
                    // rule. If the count differs, the failure is logged and the old order is
                    // returned instead of re-reading.
                    if (result.ModifiedCount != neighbours.Count + 1)
                    {
                        Logger.General().Error(null, $"Database bulk operation did not execute all commands: {result}");
                        return changeRule.Order;
                    }
                    // Reads the order back from the database instead of trusting next.Order.
                    return RuleFactory.FindOne(BuildOidQuery(changeRule)).Order;
                }

                /// <summary>
                /// Gets up to |steps| rules just beyond this one in the chosen direction, sorted
                /// nearest first. The reversal then puts the farthest first, which is the order
                /// ChangeOrderBy needs for its shift.
                /// </summary>
                private List<Rule> GetRulesByNeighbourhood(int steps, bool isIncrease)
                {
                    var query = isIncrease
                        ? Query.GT("order", changeRule.Order)
                        : Query.LT("order", changeRule.Order)
                        ;
                    var cursor = rulesCollection.FindAs<BsonDocument>(query);
                    var sortByBuilder = isIncrease
                        ? new SortByBuilder().Ascending("order")
                        : new SortByBuilder().Descending("order")
                        ;
                    cursor.SetSortOrder(sortByBuilder);
                    // Math.Abs makes a negative step count behave like the positive one; the
                    // direction comes only from isIncrease.
                    cursor.SetLimit(Math.Abs(steps));
                    var neighbours = new List<Rule>();
                    foreach (var bson in cursor)
                    {
                        neighbours.Add(new Rule(bson));
                    }
                    neighbours.Reverse();
                    return neighbours;
                }

                private static UpdateBuilder UpdateOrderTo(int nextOrder)
                {
                    return new UpdateBuilder().Set(Keys.ORDER, nextOrder);
                }

                /// <summary>
                /// Matches a rule by its _id, so each bulk update touches exactly one document.
                /// </summary>
                private static IMongoQuery BuildOidQuery(Rule rule)
                {
                    return Query.EQ("_id", rule.Oid.ToBoid());
                }

                private Rule changeRule;
                private MongoCollection<BsonDocument> rulesCollection;
            }

            /// <summary>
            /// BSON field names for a rule document and its condition and action subdocuments.
            /// Queries in the factory use the same names as literal strings, so a rename must
            /// change both places.
            /// </summary>
            public struct Keys
            {
                internal const string ORDER = "order";
                internal const string NAME = "name";
                internal const string CREATED = "created";
                internal const string CONDITION = "condition";
                internal const string ACTION = "action";
                internal const string NOTIFICATION = "notification";
                internal const string TYPE = "type";
                internal const string VALUE = "value";
                internal const string USERS = "users";
                internal const string DEPARTMENTS = "departments";
                internal const string SECURITY_GROUPS = "security_groups";
                internal const string ENTRA_ID_GROUPS = "entra_id_groups";
                internal const string QUEUES = "queues";
            }
        }
    }
}
