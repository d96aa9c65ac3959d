/*
 * Reads, creates and removes user documents in one MongoDB collection, and keeps some fields
 * derived from them up to date. Most queries leave out the two placeholder users named
 * Common.UnknownCard and Common.NoUser. Unless a caller asks for another order, results are sorted
 * by the lower-cased name_sort and then by name. Creating a user computes its short name through
 * GenerateNameShort, which asks FindByNameShort until it finds a free value. Deleting users
 * records an activity, removes the documents and then passes the ids to Remover, and the
 * multi-user helpers route their removals through that same Delete path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;
using quaravan.DataBase.Mongo.Log;
using quaravan.DataBase.Mongo.Misc;
using quaravan.DataBase.Mongo.Misc.ComplexList;
using quaravan.DataBase.Mongo.Misc.PaginatedList;
using quaravan.DataBase.Mongo.Misc.SelectionBox;

namespace quaravan.DataBase.Mongo.DB
{
    public sealed partial class UserFactory : IUserFactory, PaginatedListStrategy, IComplexListStrategy, SelectionBoxStrategy
    {
        /// <summary>
        /// Loads full user objects for one department, leaving out the two placeholder users.
        /// Sorting by name_sort (the lower-cased name) and then by name gives an order that ignores
        /// case, with the exact name as the tiebreaker.
        /// </summary>
        public List<IUser> GetAllForDepartment(OID departmentOid)
        {
            List<IUser> users = new List<IUser>();
            MongoDbClient mongoDbClient = new MongoDbClient();
            MongoDatabase database = mongoDbClient.GetDatabase(null);
            MongoCollection collection = database.GetCollection(UserFactory.CollectionName);
            MongoCursor<BsonDocument> mongoCursor = collection.FindAs<BsonDocument>(Query.And(Query.EQ("department_id", departmentOid.ToBoid()), Query.And(Query.NE("name", Common.UnknownCard), Query.NE("name", Common.NoUser))));
            mongoCursor.SetSortOrder(SortBy.Ascending(new string[]
            {
                "name_sort",
                "name"
            }));
            foreach (BsonDocument userBson in mongoCursor)
            {
                users.Add(new UserFactory.User(userBson));
            }
            return users;
        }

        /// <summary>
        /// Uses the same filter and order as GetAllForDepartment but returns only the ids, so no
        /// User object is built for each document.
        /// </summary>
        public List<OID> GetAllOidsForDepartment(OID departmentOid)
        {
            List<OID> oids = new List<OID>();
            MongoDbClient mongoDbClient = new MongoDbClient();
            MongoDatabase database = mongoDbClient.GetDatabase(null);
            MongoCollection collection = database.GetCollection(UserFactory.CollectionName);
            MongoCursor<BsonDocument> mongoCursor = collection.FindAs<BsonDocument>(Query.And(Query.EQ("department_id", departmentOid.ToBoid()), Query.And(Query.NE("name", Common.UnknownCard), Query.NE("name", Common.NoUser))));
            mongoCursor.SetSortOrder(SortBy.Ascending(new string[]
            {
                "name_sort",
                "name"
            }));
            foreach (BsonDocument userBson in mongoCursor)
            {
                // The id is rebuilt by parsing the string form of _id, so this works only when _id
                // holds an ObjectId.
                oids.Add(new BOID(ObjectId.Parse(userBson["_id"].ToString())));
            }
            return oids;
        }

        /// <summary>
        /// Matches on the domain stored inside the login subdocument, not on the department.
        /// </summary>
        public List<OID> GetAllOidsForDomain(OID domainOid)
        {
            List<OID> oids = new List<OID>();
            MongoDbClient mongoDbClient = new MongoDbClient();
            MongoDatabase database = mongoDbClient.GetDatabase(null);
            MongoCollection collection = database.GetCollection(UserFactory.CollectionName);
            MongoCursor<BsonDocument> mongoCursor = collection.FindAs<BsonDocument>(Query.And(Query.NE("name", Common.UnknownCard), Query.NE("name", Common.NoUser), Query.EQ("login.domain_id", domainOid.ToBoid())));
            mongoCursor.SetSortOrder(SortBy.Ascending(new string[]
            {
                "name_sort",
                "name"
            }));
            foreach (BsonDocument userBson in mongoCursor)
            {
                oids.Add(new BOID(ObjectId.Parse(userBson["_id"].ToString())));
            }
            return oids;
        }

        public List<OID> GetAllOidsForDomainWithCards(OID domainOid)
        {
            List<OID> oids = new List<OID>();
            MongoDbClient mongoDbClient = new MongoDbClient();
            MongoDatabase database = mongoDbClient.GetDatabase(null);
            MongoCollection collection = database.GetCollection(UserFactory.CollectionName);
            // Exists together with NE on an empty array keeps only users whose cards field is
            // present and holds at least one entry. A missing field and an empty array are both
            // left out.
            MongoCursor<BsonDocument> mongoCursor = collection.FindAs<BsonDocument>(Query.And(Query.NE("name", Common.UnknownCard), Query.NE("name", Common.NoUser), Query.EQ("login.domain_id", domainOid.ToBoid()), Query.Exists("cards"), Query.NE("cards", new BsonArray())));
            mongoCursor.SetSortOrder(SortBy.Ascending(new string[]
            {
                "name_sort",
                "name"
            }));
            foreach (BsonDocument userBson in mongoCursor)
            {
                oids.Add(new BOID(ObjectId.Parse(userBson["_id"].ToString())));
            }
            return oids;
        }

        public List<OID> GetAllOidsForDomainWithPin(OID domainOid)
        {
            List<OID> oids = new List<OID>();
            MongoDbClient mongoDbClient = new MongoDbClient();
            MongoDatabase database = mongoDbClient.GetDatabase(null);
            MongoCollection collection = database.GetCollection(UserFactory.CollectionName);
            // Keeps only users with a pin field that is present and not null. A user with no pin
            // field, or with a pin set to null, is left out.
            MongoCursor<BsonDocument> mongoCursor = collection.FindAs<BsonDocument>(Query.And(Query.NE("name", Common.UnknownCard), Query.NE("name", Common.NoUser), Query.EQ("login.domain_id", domainOid.ToBoid()), Query.Exists("pin"), Query.NE("pin", BsonNull.Value)));
            mongoCursor.SetSortOrder(SortBy.Ascending(new string[]
            {
                "name_sort",
                "name"
            }));
            foreach (BsonDocument userBson in mongoCursor)
            {
                oids.Add(new BOID(ObjectId.Parse(userBson["_id"].ToString())));
            }
            return oids;
        }

        /// <summary>
        /// Builds an AND query from the filter, then sorts it as the report asks. Users and
        /// departments are matched by their stored names, not by their ids.
        /// </summary>
        public List<IUser> GetUsersForBalanceReport(IReportFilter filter, string sortBy, ReportSortDirection sort)
        {
            List<IUser> users = new List<IUser>();
            MongoDbClient mongoDbClient = new MongoDbClient();
            MongoDatabase database = mongoDbClient.GetDatabase(null);
            MongoCollection collection = database.GetCollection(UserFactory.CollectionName);
            QueryAndCombiner queryAndCombiner = new QueryAndCombiner();
            queryAndCombiner.Add(Query.NE("name", Common.UnknownCard));
            queryAndCombiner.Add(Query.NE("name", Common.NoUser));
            // OIDs in the filter are first turned into names and then merged with the names given
            // directly, skipping duplicates. For example, Users that resolve to ["Ann"] plus
            // UserNames ["Ann","Bob"] give In("name", ["Ann","Bob"]).
            if (filter.Users.Count > 0 || filter.UserNames.Count > 0)
            {
                List<string> userNames = (from user in new UserFactory().GetAllForOIDs(filter.Users)
                select user.Name).ToList<string>();
                foreach (string userName in filter.UserNames)
                {
                    if (!userNames.Contains(userName))
                    {
                        userNames.Add(userName);
                    }
                }
                queryAndCombiner.Add(Query.In("name", new BsonArray(userNames)));
            }
            // DeviceNames from the filter go into the same list as the department names, so they
            // are matched against department_name.
            if (filter.Departments.Count > 0 || filter.DeviceNames.Count > 0)
            {
                List<string> departmentNames = (from dept in new DepartmentFactory().GetAllForOIDs(filter.Departments)
                select dept.Name).ToList<string>();
                foreach (string deviceName in filter.DeviceNames)
                {
                    if (!departmentNames.Contains(deviceName))
                    {
                        departmentNames.Add(deviceName);
                    }
                }
                queryAndCombiner.Add(Query.In("department_name", new BsonArray(departmentNames)));
            }
            // When sorting is Off or no field is named, the name fields are used. Off then falls
            // through to the ascending branch below.
            sortBy = ((sort == ReportSortDirection.Off || string.IsNullOrEmpty(sortBy)) ? "name_sort" : sortBy);
            SortByBuilder sortByBuilder = new SortByBuilder();
            string[] sortNames = new string[]
            {
                "name_sort",
                "name"
            };
            // Only the value "department" changes the sort fields. Any other sortBy value still
            // sorts by name_sort and then name.
            if (sortBy.Equals("department"))
            {
                sortNames = new string[]
                {
                    "department_name_sort",
                    "department_name"
                };
            }
            if (sort == ReportSortDirection.Desc)
            {
                sortByBuilder.Descending(sortNames);
            }
            else
            {
                sortByBuilder.Ascending(sortNames);
            }
            MongoCursor<BsonDocument> mongoCursor = collection.FindAs<BsonDocument>(queryAndCombiner.CombinedQuery);
            mongoCursor.SetSortOrder(sortByBuilder);
            foreach (BsonDocument userBson in mongoCursor)
            {
                users.Add(new UserFactory.User(userBson));
            }
            return users;
        }

        /// <summary>
        /// Counts every user except the two placeholder users.
        /// </summary>
        public long GetTotalCount()
        {
            IMongoQuery countQuery = Query.And(new IMongoQuery[]
            {
                Query.NE("name", Common.UnknownCard),
                Query.NE("name", Common.NoUser)
            });
            MongoDbClient mongoDbClient = new MongoDbClient();
            MongoDatabase database = mongoDbClient.GetDatabase(null);
            MongoCollection collection = database.GetCollection(UserFactory.CollectionName);
            return collection.Count(countQuery);
        }

        /// <summary>
        /// Adds the placeholder exclusions to an optional extra query. If the query is null, it
        /// counts what the public overload counts.
        /// </summary>
        private long GetTotalCount(IMongoQuery query)
        {
            IMongoQuery countQuery = (query == null) ? Query.And(new IMongoQuery[]
            {
                Query.NE("name", Common.UnknownCard),
                Query.NE("name", Common.NoUser)
            }) : Query.And(new IMongoQuery[]
            {
                query,
                Query.NE("name", Common.UnknownCard),
                Query.NE("name", Common.NoUser)
            });
            MongoDbClient mongoDbClient = new MongoDbClient();
            MongoDatabase database = mongoDbClient.GetDatabase(null);
            MongoCollection collection = database.GetCollection(UserFactory.CollectionName);
            return collection.Count(countQuery);
        }

        /// <summary>
        /// Returns null when no user holds this token, and also when the stored token is no longer
        /// valid according to the login's own check. A match on the token alone is not enough.
        /// </summary>
        public IUser GetOneForPasswordResetToken(string token)
        {
            IUser user = FindOne(Query.EQ("login.current_reset_password_request_token", token));
            if (user != null)
            {
                if (!user.Login.IsValidResetPasswordRequestToken)
                {
                    return null;
                }
                return user;
            }
            return null;
        }

        /// <summary>
        /// Returns the existing user if a document with this name is already there, and leaves that
        /// document unchanged. It inserts a new document only when no user has the name yet. An
        /// empty or null name throws before any database access.
        /// </summary>
        public IUser Create(string name, UserCreatorType creatorType)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new Exception("empty name for user is not allowed");
            }
            MongoDbClient mongoDbClient = new MongoDbClient();
            MongoDatabase database = mongoDbClient.GetDatabase(null);
            IUser result;
            // RequestStart ties the lookup and the insert below to one connection for the duration
            // of the using block.
            using (database.RequestStart())
            {
                MongoCollection collection = database.GetCollection(UserFactory.CollectionName);
                BsonDocument user = collection.FindOneAs<BsonDocument>(Query.EQ("name", name));
                if (user == null)
                {
                    user = new BsonDocument();
                    user["name"] = name;
                    // name_sort holds the lower-cased name, which the queries in this class use to
                    // sort without regard to case.
                    user["name_sort"] = name.ToLower();
                    // GenerateNameShort searches the collection for a free short name before this
                    // document is inserted.
                    user["name_short"] = GenerateNameShort(name);
                    // Every user made here starts as a Balance account.
                    user["acc_type"] = UserAccType.Balance.ToString();
                    user["created"] = DateTime.Now;
                    user["creator_type"] = creatorType.ToString();
                    // The insert waits for an acknowledged write. A failed result is logged and
                    // rethrown as a MongoException, so no User is returned.
                    WriteConcernResult writeConcernResult = collection.Insert(user, WriteConcern.Acknowledged);
                    if (!writeConcernResult.Ok)
                    {
                        Logger.General("Create", "C:\\workspace_vs\\Projects\\bririTo\\DataBase.Mongo\\DB\\User\\UserFactory.cs", 682).Error(null, "Error: " + writeConcernResult.ErrorMessage, Array.Empty<object>());
                        throw new MongoException(writeConcernResult.ErrorMessage);
                    }
                    Logger.General("Create", "C:\\workspace_vs\\Projects\\bririTo\\DataBase.Mongo\\DB\\User\\UserFactory.cs", 685).Info(null, string.Format("new user {0} ({1}) created", name, creatorType.ToString()), Array.Empty<object>());
                }
                result = new UserFactory.User(user);
            }
            return result;
        }

        /// <summary>
        /// An empty list returns 0 at once, with no activity recorded and no database call.
        /// </summary>
        public long Delete(List<OID> oids, string execUser = "UserFactory")
        {
            if (oids.Count == 0)
            {
                return 0L;
            }
            // The deletion activity is recorded before anything is removed. It stays recorded even
            // if the removal below then fails and throws.
            new ActivityFactory().CreateUserDeletedActivity(oids, execUser);
            MongoDbClient mongoDbClient = new MongoDbClient();
            MongoDatabase database = mongoDbClient.GetDatabase(null);
            MongoCollection collection = database.GetCollection(UserFactory.CollectionName);
            List<string> userNames = new List<string>();
            // Names are read before the removal, because after it they can no longer be read for
            // the log message. Documents without a name field are skipped.
            foreach (BsonDocument userBson in collection.FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids))).SetFields(Fields.Include(new string[]
            {
                "name"
            })))
            {
                if (userBson.Contains("name"))
                {
                    userNames.Add(userBson["name"].AsString);
                }
            }
            // The log below reports oids.Count, while the return value is the number of documents
            // the server actually removed. The two differ when some ids no longer exist.
            WriteConcernResult writeConcernResult = collection.Remove(Query.In("_id", new BsonArray(oids)), WriteConcern.Acknowledged);
            if (!writeConcernResult.Ok)
            {
                Logger.General("Delete", "C:\\workspace_vs\\Projects\\bririTo\\DataBase.Mongo\\DB\\User\\UserFactory.cs", 710).Error(null, "Error: " + writeConcernResult.ErrorMessage, Array.Empty<object>());
                throw new MongoException(writeConcernResult.ErrorMessage);
            }
            Logger.General("Delete", "C:\\workspace_vs\\Projects\\bririTo\\DataBase.Mongo\\DB\\User\\UserFactory.cs", 713).Info(null, string.Format("{0} users deleted: '{1}'", oids.Count, string.Join("', '", userNames.ToArray())), Array.Empty<object>());
            // Remover runs only after a removal that succeeded, because a failure throws first.
            Remover.DeleteUsers(execUser, oids);
            return writeConcernResult.DocumentsAffected;
        }

        /// <summary>
        /// Clears the department link of the users in the given departments. Errors are logged but
        /// not thrown. The return value counts only the documents changed by the first update.
        /// </summary>
        public long DeleteDepartmentIds(List<OID> departmentOids)
        {
            MongoDbClient mongoDbClient = new MongoDbClient();
            MongoDatabase database = mongoDbClient.GetDatabase(null);
            MongoCollection collection = database.GetCollection(UserFactory.CollectionName);
            // Sets department_id to null rather than removing it, so the second update below can
            // find these users with an equality test on null.
            WriteConcernResult writeConcernResult = collection.Update(Query.In("department_id", new BsonArray(departmentOids)), Update.Set("department_id", BsonNull.Value), UpdateFlags.Multi, WriteConcern.Acknowledged);
            if (!writeConcernResult.Ok)
            {
                Logger.General("DeleteDepartmentIds", "C:\\workspace_vs\\Projects\\bririTo\\DataBase.Mongo\\DB\\User\\UserFactory.cs", 724).Error(null, "Error: " + writeConcernResult.ErrorMessage, Array.Empty<object>());
            }
            long documentsAffected = writeConcernResult.DocumentsAffected;
            // Matching department_id against null also matches documents that have no
            // department_id at all. department_name is therefore removed from every user without a
            // department, not only from those changed by the first update.
            writeConcernResult = collection.Update(Query.EQ("department_id", BsonNull.Value), Update.Unset("department_name"), UpdateFlags.Multi, WriteConcern.Acknowledged);
            if (!writeConcernResult.Ok)
            {
                Logger.General("DeleteDepartmentIds", "C:\\workspace_vs\\Projects\\bririTo\\DataBase.Mongo\\DB\\User\\UserFactory.cs", 732).Error(null, "Error: " + writeConcernResult.ErrorMessage, Array.Empty<object>());
            }
            return documentsAffected;
        }

        /// <summary>
        /// Instance wrapper so the static cleanup can be called through the factory.
        /// </summary>
        public void DeleteForPopupUnknownUser(IJob job)
        {
            DeleteForPopupUnknownUserStatic(job);
        }

        /// <summary>
        /// Removes the users tied to this job's id. Both a failed write result and any exception
        /// are logged with the job id and swallowed, so the caller never sees an error from here.
        /// </summary>
        public static void DeleteForPopupUnknownUserStatic(IJob job)
        {
            try
            {
                MongoDbClient mongoDbClient = new MongoDbClient();
                MongoDatabase database = mongoDbClient.GetDatabase(null);
                MongoCollection collection = database.GetCollection(UserFactory.CollectionName);
                WriteConcernResult writeConcernResult = collection.Remove(Query.EQ("popup_unknown_user_job_id", job.JobId), WriteConcern.Acknowledged);
                if (!writeConcernResult.Ok)
                {
                    Logger.General("DeleteForPopupUnknownUserStatic", "C:\\workspace_vs\\Projects\\bririTo\\DataBase.Mongo\\DB\\User\\UserFactory.cs", 748).Error(job.JobId, "Error: " + writeConcernResult.ErrorMessage, Array.Empty<object>());
                }
            }
            catch (Exception ex)
            {
                Logger.General("DeleteForPopupUnknownUserStatic", "C:\\workspace_vs\\Projects\\bririTo\\DataBase.Mongo\\DB\\User\\UserFactory.cs", 751).Error(job.JobId, "Error: " + ((ex != null) ? ex.ToString() : null), Array.Empty<object>());
            }
        }

        /// <summary>
        /// Walks every user and assigns a short name with the same rules as GenerateNameShort, but
        /// it sets user.NameShort instead of returning a value. Any exception for one user is
        /// logged and the loop moves on, and Config.NameShortGenerated is set to true at the end
        /// even if some users failed.
        /// </summary>
        public void GenerateNameShortForAllUsers()
        {
            Logger.System("GenerateNameShortForAllUsers", "C:\\workspace_vs\\Projects\\bririTo\\DataBase.Mongo\\DB\\User\\UserFactory.cs", 763).Info("GenerateNameShortForAllUsers started", Array.Empty<object>());
            List<OID> allOids = GetAllOids();
            Logger.System("GenerateNameShortForAllUsers", "C:\\workspace_vs\\Projects\\bririTo\\DataBase.Mongo\\DB\\User\\UserFactory.cs", 765).Info("Found " + allOids.Count.ToString() + " users", Array.Empty<object>());
            IUser user = null;
            foreach (OID userOID in allOids)
            {
                user = FindByOID(userOID);
                if (user != null)
                {
                    try
                    {
                        string prefix = string.Empty;
                        // A name no longer than NAME_SHORT_LENGTH is used unchanged as its own
                        // short name.
                        if (user.Name.Length <= UserFactory.NAME_SHORT_LENGTH)
                        {
                            user.NameShort = user.Name;
                            Logger.System("GenerateNameShortForAllUsers", "C:\\workspace_vs\\Projects\\bririTo\\DataBase.Mongo\\DB\\User\\UserFactory.cs", 783).Info("NameShort for user " + user.Name + " = " + user.Name, Array.Empty<object>());
                        }
                        else
                        {
                            prefix = user.Name.Substring(0, UserFactory.NAME_SHORT_LENGTH);
                            if (FindByNameShort(prefix) == null)
                            {
                                user.NameShort = prefix;
                                Logger.System("GenerateNameShortForAllUsers", "C:\\workspace_vs\\Projects\\bririTo\\DataBase.Mongo\\DB\\User\\UserFactory.cs", 791).Info("NameShort for user " + user.Name + " = " + user.NameShort, Array.Empty<object>());
                            }
                            else
                            {
                                // Trims the prefix to make room for the counter digits and appends
                                // the counter. With a NAME_SHORT_LENGTH of 8, say, the prefix
                                // "Alexandr" becomes "Alexand0", "Alexand1" and so on, and from
                                // counter 10 on it becomes "Alexan10".
                                bool retry = false;
                                int counter = 0;
                                do
                                {
                                    int counterLength = counter.ToString().Length;
                                    string candidate = prefix.Substring(0, UserFactory.NAME_SHORT_LENGTH - counterLength);
                                    candidate += counter.ToString();
                                    if (FindByNameShort(candidate) != null)
                                    {
                                        retry = true;
                                        counter++;
                                        if (counter % 100 == 0)
                                        {
                                            Logger.System("GenerateNameShortForAllUsers", "C:\\workspace_vs\\Projects\\bririTo\\DataBase.Mongo\\DB\\User\\UserFactory.cs", 811).Info("NameShort for user " + user.Name + " not found after " + counter.ToString() + " tries", Array.Empty<object>());
                                        }
                                    }
                                    else
                                    {
                                        user.NameShort = candidate;
                                        Logger.System("GenerateNameShortForAllUsers", "C:\\workspace_vs\\Projects\\bririTo\\DataBase.Mongo\\DB\\User\\UserFactory.cs", 816).Info("NameShort for user " + user.Name + " = " + user.NameShort, Array.Empty<object>());
                                        retry = false;
                                    }
                                    // This stops once the counter reaches ten digits, which logs
                                    // an error and leaves that user's short name unset.
                                    if (counter.ToString().Length == 10)
                                    {
                                        Logger.System("GenerateNameShortForAllUsers", "C:\\workspace_vs\\Projects\\bririTo\\DataBase.Mongo\\DB\\User\\UserFactory.cs", 820).Error("Can't generate NameShort for user " + user.Name, Array.Empty<object>());
                                        break;
                                    }
                                    // The 5 ms pause between lookups slows the repeated queries
                                    // against the collection.
                                    Thread.Sleep(5);
                                }
                                while (retry);
                                Thread.Sleep(5);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.System("GenerateNameShortForAllUsers", "C:\\workspace_vs\\Projects\\bririTo\\DataBase.Mongo\\DB\\User\\UserFactory.cs", 827).Error(string.Concat(new string[]
                        {
                            "Can't generate NameShort for user ",
                            user.Name,
                            " Exception= ",
                            (ex != null) ? ex.ToString() : null
                        }), Array.Empty<object>());
                    }
                }
            }
            Config.NameShortGenerated = true;
        }

        /// <summary>
        /// Returns a short name that no user holds yet. The order of choices is: the whole name if
        /// it fits, then its first NAME_SHORT_LENGTH characters if they are free, then the prefix
        /// trimmed with a counter appended.
        /// </summary>
        public string GenerateNameShort(string username)
        {
            if (username.Length <= UserFactory.NAME_SHORT_LENGTH)
            {
                return username;
            }
            string prefix = username.Substring(0, UserFactory.NAME_SHORT_LENGTH);
            if (FindByNameShort(prefix) == null)
            {
                return prefix;
            }
            // Each try asks FindByNameShort once. The counter starts at 0, and a progress warning
            // is logged every 100 taken candidates.
            bool retry = false;
            int counter = 0;
            do
            {
                int counterLength = counter.ToString().Length;
                string candidate = prefix.Substring(0, UserFactory.NAME_SHORT_LENGTH - counterLength);
                candidate += counter.ToString();
                if (FindByNameShort(candidate) != null)
                {
                    retry = true;
                    counter++;
                    if (counter % 100 == 0)
                    {
                        Logger.System("GenerateNameShort", "C:\\workspace_vs\\Projects\\bririTo\\DataBase.Mongo\\DB\\User\\UserFactory.cs", 867).Warning("NameShort for user " + username + " not found after " + counter.ToString() + " tries", Array.Empty<object>());
                    }
                }
                else
                {
                    return candidate;
                }
                // If the counter grows to ten digits without finding a free candidate, the full
                // username is returned.
                if (counter.ToString().Length == 10)
                {
                    Logger.System("GenerateNameShort", "C:\\workspace_vs\\Projects\\bririTo\\DataBase.Mongo\\DB\\User\\UserFactory.cs", 873).Error("Can't generate NameShort for user " + username, Array.Empty<object>());
                    return username;
                }
                Thread.Sleep(5);
            }
            while (retry);
            return username;
        }

        /// <summary>
        /// Removes this user from the multi_user_copies list of the template that holds it, if
        /// there is one. It returns 1 when a template was found and 0 otherwise, and looks only at
        /// the first template found.
        /// </summary>
        private long RemoveMultiUserCopyFromTemplate(OID userOid)
        {
            IUser user = FindOne(Query.EQ("multi_user_copies", userOid.ToBoid()));
            if (user == null)
            {
                return 0L;
            }
            user.RemoveMultiUserCopy(userOid);
            return 1L;
        }

        /// <summary>
        /// Finds every user whose multi_user_template points at this user and deletes them. It
        /// returns 0 without deleting anything when there are none.
        /// </summary>
        private long RemoveMultiUserCopies(OID userOid)
        {
            MongoDbClient mongoDbClient = new MongoDbClient();
            MongoDatabase database = mongoDbClient.GetDatabase(null);
            MongoCollection collection = database.GetCollection(UserFactory.CollectionName);
            MongoCursor<BsonDocument> mongoCursor = collection.FindAs<BsonDocument>(Query.EQ("multi_user_template", userOid.ToBoid()));
            List<IUser> allUsers = new List<IUser>();
            foreach (BsonDocument userBson in mongoCursor)
            {
                allUsers.Add(new UserFactory.User(userBson));
            }
            if (allUsers.Count == 0)
            {
                return 0L;
            }
            Logger.General("RemoveMultiUserCopies", "C:\\workspace_vs\\Projects\\bririTo\\DataBase.Mongo\\DB\\User\\UserFactory.cs", 906).Info(null, string.Format("Deleting {0} users because they are copy of multi user which is deleted", allUsers.Count), Array.Empty<object>());
            // Going through Delete with "MultiUser" as the executing user means these copies also
            // get the deletion activity and the Remover cleanup.
            return Delete((from u in allUsers
            select u.Oid).ToList<OID>(), "MultiUser");
        }

        /// <summary>
        /// The sum is 0 or 1 from the template side plus the number of copy documents removed. Both
        /// steps always run, and the template side runs first.
        /// </summary>
        public long RemoveAllMultiUserRelations(OID userOid)
        {
            return RemoveMultiUserCopyFromTemplate(userOid) + RemoveMultiUserCopies(userOid);
        }
    }
}
