/*
 * Reads and writes project documents in a MongoDB collection and wraps each one in a private
 * Project object that exposes name, description, global flag, creation time and a nested array of
 * subprojects. Each query method opens its own MongoDbClient, builds an IMongoQuery and turns
 * every returned BsonDocument into a Project. List results are mostly sorted by the lowercase copy
 * in name_sort, with name breaking ties. Create and AddSubproject write lowercase name_sort and
 * description_sort copies next to the display values, and the sorts and unanchored regex searches
 * work on those copies. The class also acts as the strategy object for PaginatedListHandler and
 * SelectionBoxHandler, which call back into its search, sort, field, count and entry methods to
 * build management and selection-box JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using quaravan.Core.DB;

using quaravan.DataBase.Mongo.Misc;
using quaravan.DataBase.Mongo.Misc.PaginatedList;
using quaravan.DataBase.Mongo.Misc.ComplexList;
using quaravan.DataBase.Mongo.Misc.SelectionBox;
using quaravan.DataBase.Mongo.Log;

using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Driver;
using MongoDB.Driver.Builders;

using Newtonsoft.Json.Linq;

using quaravan.Core.Web;
using quaravan.ToolBox.Misc;

namespace quaravan.DataBase.Mongo.DB
{
    /// <summary>
    /// Holds no instance fields; every method creates its own client and collection handle, so
    /// calls do not depend on each other's order.
    /// </summary>
    public sealed class ProjectFactory : IProjectFactory,
                                         PaginatedListStrategy, IComplexListStrategy, SelectionBoxStrategy
    {
        /// <summary>
        /// Collection read and written by every method here, and also handed to each Project
        /// through the DBBson base constructor.
        /// </summary>
        private static readonly string CollectionName = "project";


        #region "Factory Methods..."

        /// <summary>
        /// Returns the first document the server yields for the query, with no sort applied, or
        /// null when nothing matches.
        /// </summary>
        private IProject FindOne(IMongoQuery query)
        {
            MongoDbClient mc = new MongoDbClient();
            MongoDatabase Database = mc.GetDatabase();
            MongoCollection Collection = Database.GetCollection(CollectionName);

            BsonDocument dbcol = Collection.FindOneAs<BsonDocument>(query);
            if (dbcol != null)
            {
                return new Project(dbcol);
            }
            return null;
        }

        /// <summary>
        /// Makes user text match literally inside a regex, so "a.b" becomes "a\.b". A null input
        /// becomes an empty string, so "^" plus the result matches every value.
        /// </summary>
        private static string EscapeSearch(string text)
        {
            return Regex.Escape(text ?? String.Empty);
        }

        public IProject FindByOID(OID oid)
        {
            // A null or IsNull OID returns null at once without querying.
            if ((oid != null) && (!oid.IsNull))
            {
                return this.FindOne(Query.EQ(DBBson._ID, oid.ToBoid()));
            }
            return null;
        }

        public IProject FindByName(string name, bool ignoreCase)
        {
            // The anchored "^...$" pattern with the "i" flag makes this a whole-value,
            // case-insensitive match: "Alpha" finds "ALPHA" but not "Alpha2". The plain EQ branch
            // is exact and case-sensitive.
            if (ignoreCase)
            {
                return this.FindOne(Query.EQ(Project.Keys.NAME, new BsonRegularExpression("^" + EscapeSearch(name) + "$", "i")));
            }
            return this.FindOne(Query.EQ(Project.Keys.NAME, name));
        }

        public List<IProject> GetAll()
        {
            List<IProject> list = new List<IProject>();
            MongoDbClient mc = new MongoDbClient();

            // Sorting on name_sort first groups names that differ only in case, and the raw name
            // then fixes their order among themselves.
            MongoCursor<BsonDocument> Cursor = mc.GetDatabase().GetCollection(CollectionName)
                .FindAllAs<BsonDocument>()
                .SetSortOrder(SortBy.Ascending("name_sort", Project.Keys.NAME));

            foreach (BsonDocument bson in Cursor)
            {
                list.Add(new Project(bson));
            }
            return list;
        }

        public List<IProject> GetAllUserProjects()
        {
            List<IProject> list = new List<IProject>();
            MongoDbClient mc = new MongoDbClient();

            // EQ false does not match documents that lack the global field, although the Project
            // getter reads a missing flag as true, so such documents are left out here.
            MongoCursor<BsonDocument> Cursor = mc.GetDatabase().GetCollection(CollectionName)
                .FindAs<BsonDocument>(Query.EQ(Project.Keys.GLOBAL, false))
                .SetSortOrder(SortBy.Ascending("name_sort", Project.Keys.NAME));

            foreach (BsonDocument bson in Cursor)
            {
                list.Add(new Project(bson));
            }
            return list;
        }


        public List<IProject> GetAllForMobileService(string pattern, string username, int skip, int limit)
        {
            QueryAndCombiner qAnd = new QueryAndCombiner();
            // Query.Null stands for "no pattern filter" when the pattern is null or empty.
            IMongoQuery query = Query.Null;
            if (!String.IsNullOrEmpty(pattern))
            {
                // The pattern is lowercased and then escaped, and it is matched unanchored against
                // the lowercase copies, giving a case-insensitive substring search: "Proj" finds a
                // project named "My project".
                string escapedPattern = Regex.Escape(pattern.ToLower());
                query = Query.Or(Query.Matches("name_sort", escapedPattern),
                                 Query.Matches("description_sort", escapedPattern));
            }
            qAnd.Add(query);

            // apply user restricted settings
            IUser user = new UserFactory().FindByNameOrAliasOrUpn(username, true);
            // If no user is found for the name, this clause is not added and only the pattern
            // narrows the result.
            if (user != null)
            {
                // The user sees the projects listed in their settings plus any global project.
                qAnd.Add(Query.Or(Query.In(DBBson._ID, new BsonArray(user.ProjectSettings.ProjectIds)),
                                  Query.EQ(Project.Keys.GLOBAL, true)));
            }

            List<IProject> list = new List<IProject>();
            // The server applies the sort before skip and limit whatever the chaining order, so
            // pages follow name_sort order.
            MongoCursor<BsonDocument> cursor = new MongoDbClient().GetDatabase().GetCollection(CollectionName)
                .FindAs<BsonDocument>(qAnd.CombinedQuery)
                .SetSkip(skip)
                .SetLimit(limit)
                .SetSortOrder(SortBy.Ascending("name_sort", Project.Keys.NAME));

            foreach (BsonDocument bson in cursor)
            {
                list.Add(new Project(bson));
            }
            return list;
        }

        
        [Obsolete]
        public List<IProject> GetUserAndGlobal(List<OID> projectIds, string search, int skip, int limit, bool desc, ref long count)
        {
            // In this overload, desc picks the single field that the case-insensitive prefix is
            // tested on: description when true, name otherwise.
            BsonRegularExpression sp = new BsonRegularExpression("^" + EscapeSearch(search), "i");
            IMongoQuery Q = Query.Or(Query.And(Query.In(DBBson._ID, new BsonArray(projectIds)), Query.EQ(desc ? Project.Keys.DESCRIPTION : Project.Keys.NAME, sp)),
                                     Query.And(Query.EQ(Project.Keys.GLOBAL, true), Query.EQ(desc ? Project.Keys.DESCRIPTION : Project.Keys.NAME, sp)));
                                     
            return this.GetUserAndGlobalForQuery(Q, skip, limit, desc, ref count);
        }

        [Obsolete]
        public List<IProject> GetUserAndGlobal(List<OID> favorites, List<OID> projectIds, string search, int skip, int limit, bool desc, ref long count)
        {
            return this.GetUserAndGlobal(favorites, projectIds, search, false, skip, limit, desc, ref count);
        }

        /// <summary>
        /// Favorites are excluded from both branches, so a caller can list them separately with
        /// GetUserFavorites and show the rest here.
        /// </summary>
        public List<IProject> GetUserAndGlobal(List<OID> favorites, List<OID> projectIds, string search, bool deepSearchIncludeSubprojects, int skip, int limit, bool desc, ref long count)
        {
            string escapedSearch = EscapeSearch(search);
            BsonRegularExpression sp = new BsonRegularExpression("^" + escapedSearch, "i");
            // sp is a prefix match and desp a substring match. For search "log", sp matches
            // "Logging", and desp also matches "Backlog".
            BsonRegularExpression desp = new BsonRegularExpression(".*" + escapedSearch + ".*", "i");

            IMongoQuery extraOr = Query.Or(Query.EQ(Project.Keys.NAME, sp), Query.EQ(Project.Keys.DESCRIPTION, sp));
            // Deep search adds the substring tests and also tests subprojects.name and
            // subprojects.description, so a project qualifies when any one of its subprojects
            // matches.
            if (deepSearchIncludeSubprojects)
            {
                extraOr =
                    Query.Or(
                            Query.EQ(Project.Keys.NAME, sp),
                            Query.EQ(Project.Keys.DESCRIPTION, sp),
                            Query.EQ(Project.Keys.NAME, desp),
                            Query.EQ(Project.Keys.DESCRIPTION, desp),

                            Query.EQ("subprojects.description", sp),
                            Query.EQ("subprojects.name", sp),
                            Query.EQ("subprojects.description", desp),
                            Query.EQ("subprojects.name", desp)
                            );
            }

            // One branch covers projects listed in projectIds, the other global ones. Both drop
            // favorites and require extraOr.
            IMongoQuery query = Query.Or(
                                    Query.And(Query.In(DBBson._ID, new BsonArray(projectIds)), Query.NotIn(DBBson._ID, new BsonArray(favorites)), extraOr),
                                    Query.And(Query.EQ(Project.Keys.GLOBAL, true), Query.NotIn(DBBson._ID, new BsonArray(favorites)), extraOr)
                                );

            return this.GetUserAndGlobalForQuery(query, skip, limit, desc, ref count);
        }

        public List<IProject> GetUserAndGlobal(List<OID> projectIds, string search, int skip, int limit, ref long count)
        {
            BsonRegularExpression sp = new BsonRegularExpression("^" + EscapeSearch(search), "i");
            IMongoQuery Q = Query.Or(Query.And(Query.In(DBBson._ID, new BsonArray(projectIds)), Query.Or(Query.EQ(Project.Keys.NAME, sp), Query.EQ(Project.Keys.DESCRIPTION, sp))),
                                     Query.And(Query.EQ(Project.Keys.GLOBAL, true), Query.Or(Query.EQ(Project.Keys.NAME, sp), Query.EQ(Project.Keys.DESCRIPTION, sp))));

            return this.GetUserAndGlobalForQuery(Q, skip, limit, false, ref count);
        }

        public List<IProject> GetUserAndGlobal(List<OID> favorites, List<OID> projectIds, string search, int skip, int limit, ref long count)
        {
            BsonRegularExpression sp = new BsonRegularExpression("^" + EscapeSearch(search), "i");
            IMongoQuery Q = Query.Or(Query.And(Query.In(DBBson._ID, new BsonArray(projectIds)), Query.NotIn(DBBson._ID, new BsonArray(favorites)), Query.Or(Query.EQ(Project.Keys.NAME, sp), Query.EQ(Project.Keys.DESCRIPTION, sp))),
                                     Query.And(Query.EQ(Project.Keys.GLOBAL, true), Query.NotIn(DBBson._ID, new BsonArray(favorites)), Query.Or(Query.EQ(Project.Keys.NAME, sp), Query.EQ(Project.Keys.DESCRIPTION, sp))));

            return this.GetUserAndGlobalForQuery(Q, skip, limit, false, ref count);
        }

        /// <summary>
        /// Shared by the GetUserAndGlobal overloads. count receives the total number of matches
        /// before skip and limit, so the caller can work out the number of pages.
        /// </summary>
        private List<IProject> GetUserAndGlobalForQuery(IMongoQuery query, int skip, int limit, bool sortByDesc, ref long count)
        {
            List<IProject> ret = new List<IProject>();
            MongoDbClient mc = new MongoDbClient();

            MongoCollection Collection = mc.GetDatabase().GetCollection(CollectionName);
            // The count and the page come from two separate reads of the collection.
            count = Collection.Count(query);

            MongoCursor<BsonDocument> Cursor = Collection.FindAs<BsonDocument>(query);
                
            // sortByDesc orders by description_sort then description, and otherwise by name_sort
            // then name.
            if (sortByDesc)
            {
                Cursor = Cursor.SetSortOrder(SortBy.Ascending("description_sort", Project.Keys.DESCRIPTION));
            }
            else // sort by name
            {
                Cursor = Cursor.SetSortOrder(SortBy.Ascending("name_sort", Project.Keys.NAME));
            }
            // A limit of 0 is read by MongoDB as no limit.
            Cursor = Cursor.SetSkip(skip).SetLimit(limit);

            foreach (BsonDocument bson in Cursor)
            {
                ret.Add(new Project(bson));
            }
            return ret;
        }

        [Obsolete]
        public List<IProject> GetUserFavorites(List<OID> projectIds, string search, int skip, int limit, bool desc, ref long count)
        {
            return this.GetUserFavorites(projectIds, search, false, skip, limit, desc, ref count);
        }

        /// <summary>
        /// Unlike GetUserAndGlobal, there is no global branch: only projects in projectIds can be
        /// returned, and count is their total before paging.
        /// </summary>
        public List<IProject> GetUserFavorites(List<OID> projectIds, string search, bool deepSearchIncludeSubprojects, int skip, int limit, bool desc, ref long count)
        {
            string escapedSearch = EscapeSearch(search);
            BsonRegularExpression sp = new BsonRegularExpression("^" + escapedSearch, "i");
            BsonRegularExpression desp = new BsonRegularExpression(".*" + escapedSearch + ".*", "i");

            IMongoQuery extraOr = Query.Or(Query.EQ(Project.Keys.NAME, sp), Query.EQ(Project.Keys.DESCRIPTION, sp));
            if (deepSearchIncludeSubprojects)
            {
                extraOr =
                    Query.Or(
                            Query.EQ(Project.Keys.NAME, sp),
                            Query.EQ(Project.Keys.DESCRIPTION, sp),
                            Query.EQ(Project.Keys.NAME, desp),
                            Query.EQ(Project.Keys.DESCRIPTION, desp),

                            Query.EQ("subprojects.description", sp),
                            Query.EQ("subprojects.name", sp),
                            Query.EQ("subprojects.description", desp),
                            Query.EQ("subprojects.name", desp)
                            );
            }

            // A project must be in projectIds and match the name or description prefix, or any
            // extraOr test when deep search is on.
            IMongoQuery Q = Query.Or(Query.And(
                                        Query.In(DBBson._ID, new BsonArray(projectIds)),
                                        Query.Or(
                                            Query.EQ(Project.Keys.NAME, sp),
                                            Query.EQ(Project.Keys.DESCRIPTION, sp),
                                            extraOr)
                                        )
                                    );

            List<IProject> ret = new List<IProject>();
            MongoDbClient mc = new MongoDbClient();
            MongoDatabase Database = mc.GetDatabase();
            MongoCollection Collection = Database.GetCollection(CollectionName);
            count = Collection.Count(Q);

            MongoCursor<BsonDocument> Cursor = Collection.FindAs<BsonDocument>(Q);
                
            if (desc)
            {
                Cursor = Cursor.SetSortOrder(SortBy.Ascending("description_sort", Project.Keys.DESCRIPTION));
            }
            else // sort by name
            {
                Cursor = Cursor.SetSortOrder(SortBy.Ascending("name_sort", Project.Keys.NAME));
            }
            Cursor = Cursor.SetSkip(skip);

            // A limit of zero or less leaves the cursor unlimited, so every match from skip onward
            // is returned.
            if (limit > 0)
            {
                Cursor = Cursor.SetLimit(limit);
            }

            foreach (BsonDocument bson in Cursor)
            {
                ret.Add(new Project(bson));
            }
            return ret;
        }

        /// <summary>
        /// Works in memory on one project's subprojects. desc chooses whether the case-insensitive
        /// prefix test runs on the description or the name.
        /// </summary>
        public List<ISubproject> GetSubprojectsByProjectOid(OID projectId, string search, int skip, int limit, bool desc, ref long count)
        {
            List<ISubproject> ret = new List<ISubproject>();

            IProject p = this.FindByOID(projectId);

            // count is the number of all subprojects, not of matches. A project with 12
            // subprojects of which 3 match gives count 12.
            count = p.Subprojects.Count;

            // The Subprojects getter returns the list sorted by name, so positions and pages
            // follow that order.
            for (int i = 0; (i < count); i++)
            {
                // The skip and limit apply to array positions before the filter, so a page
                // can hold fewer than limit matches. With skip 10 and limit 5, only positions 10
                // onward are looked at, and entries there that fail the prefix test still use up
                // positions.
                if ((i >= skip) && (ret.Count < limit))
                {
                    ISubproject sp = p.Subprojects[i];
                    if ((desc ? sp.Description : sp.Name).StartsWith(search, StringComparison.InvariantCultureIgnoreCase))
                        ret.Add(sp);
                }
            }
            return ret;
        }


        /// <summary>
        /// Counts listed plus global projects with no search filter, for comparison with the
        /// filtered counts.
        /// </summary>
        public long GetUserAndGlobalCount(List<OID> projectIds)
        {
            MongoDbClient mc = new MongoDbClient();
            return mc.GetDatabase().GetCollection(CollectionName).Count(Query.Or(Query.In(DBBson._ID, new BsonArray(projectIds)), Query.EQ(Project.Keys.GLOBAL, true)));
        }

        /// <summary>
        /// An empty oids sequence gives an empty $in array, which matches no document.
        /// </summary>
        public List<IProject> GetAllForOIDs(IEnumerable<OID> oids)
        {
            List<IProject> list = new List<IProject>();
            MongoDbClient mc = new MongoDbClient();

            MongoCursor<BsonDocument> Cursor = mc.GetDatabase().GetCollection(CollectionName)
                .FindAs<BsonDocument>(Query.In(DBBson._ID, new BsonArray(oids)))
                .SetSortOrder(SortBy.Ascending("name_sort", Project.Keys.NAME));

            foreach (BsonDocument bson in Cursor)
            {
                list.Add(new Project(bson));
            }
            return list;
        }

        /// <summary>
        /// If a project with exactly this name (case-sensitive) exists, it is returned unchanged,
        /// and the description and global arguments are ignored.
        /// </summary>
        public IProject Create(string projectName, string description, bool global)
        {
            if (!String.IsNullOrEmpty(projectName))
            {
                MongoDatabase Database = new MongoDbClient().GetDatabase();
                // RequestStart binds the lookup and the insert to one connection for the length of
                // the using block.
                using (Database.RequestStart())
                {
                    MongoCollection Collection = Database.GetCollection(CollectionName);
                    BsonDocument bson = Collection.FindOneAs<BsonDocument>(Query.EQ(Project.Keys.NAME, projectName));
                    if (bson == null)
                    {
                        bson = new BsonDocument();
                        bson[Project.Keys.NAME] = projectName;
                        // The lowercase copies feed the name_sort and description_sort sorts and
                        // regex searches used throughout this class.
                        bson["name_sort"] = projectName.ToLower();
                        bson[Project.Keys.GLOBAL] = global;
                        bson[Project.Keys.DESCRIPTION] = description ?? String.Empty;
                        bson["description_sort"] = (description ?? String.Empty).ToLower();
                        // Stores local time from DateTime.Now.
                        bson[Project.Keys.CREATED] = DateTime.Now;

                        // Acknowledged write concern makes the server report the outcome, so
                        // result.Ok reflects whether the insert happened.
                        WriteConcernResult result = Collection.Insert(bson, WriteConcern.Acknowledged);
                        if (!result.Ok)
                        {
                            Logger.General().Error(null, "Error: " + result.ErrorMessage);
                            throw new MongoException(result.ErrorMessage);
                        }
                    }
                    return new Project(bson);
                }
            }
            // A null or empty name ends up here and throws.
            throw new Exception("empty name for project is not allowed");
        }

        /// <summary>
        /// oids is enumerated three times (find, remove, log count), so it should yield the same
        /// items each time.
        /// </summary>
        public long Delete(IEnumerable<OID> oids)
        {
            MongoCollection Collection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);

            List<String> names = new List<String>();
            // Names are read before removal because the documents are gone afterwards; only the
            // name field is fetched, for the log line.
            foreach (BsonDocument bson in Collection
                                        .FindAs<BsonDocument>(Query.In(DBBson._ID, new BsonArray(oids)))
                                        .SetFields(Fields.Include(Project.Keys.NAME)))
            {
                // Documents without a name are skipped and do not appear in the log text.
                if (bson.Contains(Project.Keys.NAME))
                {
                    names.Add(bson[Project.Keys.NAME].AsString);
                }
            }
            
            WriteConcernResult result = Collection.Remove(Query.In(DBBson._ID, new BsonArray(oids)), WriteConcern.Acknowledged);
            if (!result.Ok)
            {
                Logger.General().Error(null, "Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }

            // The logged count is the number of requested ids, while the returned value is what
            // the server actually removed, so they can differ when some ids do not exist.
            Logger.General().Info(null, String.Format("{0} projects deleted: '{1}'"
                                                                    , oids.Count(), String.Join("', '", names.ToArray())));

            return result.DocumentsAffected;
        }

        public void DeleteAll()
        {
            // Query.Null as the remove filter deletes every document in the collection.
            WriteConcernResult result = new MongoDbClient().GetDatabase().GetCollection(CollectionName).Remove(Query.Null, WriteConcern.Acknowledged);
            if (!result.Ok)
            {
                Logger.General().Error(null, "Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            Logger.General().Info(null, String.Format("All projects deleted"));
        }

        #endregion
        #region "Web services..."

        /// <summary>
        /// PaginatedListHandler builds the query with this factory as its strategy, and only the
        /// _id values of the matches are returned.
        /// </summary>
        public List<OID> GetOidsForBatchQuery(IPaginatedListParameters args)
        {
            IMongoQuery query = (new PaginatedListHandler(this)).CreateBatchQuery(args);

            List<OID> oids = new List<OID>();
            MongoCursor<BsonDocument> cursor = new MongoDbClient().GetDatabase().GetCollection(CollectionName)
                .FindAs<BsonDocument>(Query.And(query));
            // Projecting to _id alone keeps each returned document small.
            cursor.Fields = new FieldsBuilder().Include(DBBson._ID);
            foreach (BsonDocument bson in cursor)
            {
                // AsObjectId throws when an _id is not an ObjectId.
                oids.Add(new BOID(bson[DBBson._ID].AsObjectId));
            }
            return oids;
        }

        public JObject GetProjectsForManagement(IPaginatedListParameters args)
        {
            return new PaginatedListHandler(this).GetValues(args);
        }

        public JObject GetProjectsForSelectionBox(ISelectionBoxParameters args)
        {
            return new SelectionBoxHandler(args, this).GetJson();
        }

        public JObject GetUserProjectsForSelectionBox(ISelectionBoxParameters args)
        {
            SelectionBoxHandler handler = new SelectionBoxHandler(args, this);
            // Narrows the selection box to non-global projects, under the same missing-field rule
            // as GetAllUserProjects.
            handler.ExtendQueryBy(Query.EQ(Project.Keys.GLOBAL, false));
            return handler.GetJson();
        }

        // complex strategy
        private long GetCountFor(IMongoQuery query)
        {
            MongoDbClient mc = new MongoDbClient();
            MongoCollection Collection = mc.GetDatabase().GetCollection(CollectionName);

            // Every document has _id, so a null query counts the whole collection.
            var q = query == null ? Query.Exists(DBBson._ID) : query;

            return Collection.Count(q);
        }

        /// <summary>
        /// The cursor setters change the cursor in place, so their return values need not be kept.
        /// A limit of zero or less leaves the result unlimited.
        /// </summary>
        private IList<ComplexListItem> GetProjectsForQuery(IMongoQuery query, FieldsBuilder fields, SortByBuilder sort, int skip, int limit)
        {
            MongoDbClient mc = new MongoDbClient();
            MongoCollection Collection = mc.GetDatabase().GetCollection(CollectionName);

            MongoCursor<BsonDocument> Cursor = Collection.FindAs<BsonDocument>(query);
            Cursor.Fields = fields;
            Cursor.SetSortOrder(sort);
            Cursor.SetSkip(skip);
            if (limit > 0) Cursor.SetLimit(limit);

            List<ComplexListItem> rset = new List<ComplexListItem>();
            foreach (BsonDocument doc in Cursor)
            {
                rset.Add(new ComplexListItem(doc));
            }
            return rset;
        }

        #endregion
        #region "Interface Factory impl..."

        /// <summary>
        /// searchFields is not used: the pattern is always matched unanchored, without the "i"
        /// flag, against the two lowercase copies, so an uppercase letter in the pattern finds
        /// nothing.
        /// </summary>
        public IMongoQuery CreateSearchQuery(string escapedSearchPattern, IEnumerable<String> searchFields)
        {
            return Query.Or(Query.Matches("name_sort", escapedSearchPattern),
                            Query.Matches("description_sort", escapedSearchPattern));
        }

        // SORT
        public SortByBuilder CreateSortByBuilder()
        {
            SortByBuilder sort = new SortByBuilder();
            sort.Ascending("name_sort", Project.Keys.NAME);
            return sort;
        }

        // FIELDS
        public FieldsBuilder CreateFieldsBuilder()
        {
            // The projection names only name; MongoDB still returns _id unless it is excluded.
            return new FieldsBuilder().Include(Project.Keys.NAME);
        }

        #endregion
        #region "CompleteListStrategy impl..."

        public IList<ComplexListItem> GetEntries(IMongoQuery query, FieldsBuilder fields, SortByBuilder sort, int skip, int limit)
        {
            return GetProjectsForQuery(query, fields, sort, skip, limit);
        }

        public long GetMaxCount(IMongoQuery query)
        {
            return this.GetCountFor(query);
        }

        /// <summary>
        /// Field names handed to the list strategies for an item's main and secondary text: name
        /// and description.
        /// </summary>
        public String NameFieldProxy
        {
            get { return Project.Keys.NAME; }
        }
        public String SubFieldProxy
        {
            get { return Project.Keys.DESCRIPTION; }
        }

        public IMongoQuery CreateFilterQuery(Map<string, string> filters)
        {
            IMongoQuery ret = Query.Null;

            return ret;
        }
        #endregion

        /// <summary>
        /// Wraps one project document. Reads and writes go through the DBBson helpers against the
        /// stored fields listed in Keys.
        /// </summary>
        private sealed class Project : DBBson, IProject
        {
            internal Project(BsonDocument projectBson)
                : base(projectBson, CollectionName)
            {
                // Adds an empty subprojects array to the in-memory document when it is missing, so
                // GetList and the AsBsonArray calls below always find an array; nothing is written
                // to the database here.
                if (!this.bson.Contains(Keys.SUBPROJECTS))
                {
                    this.bson.Add(Keys.SUBPROJECTS, new BsonArray());
                }
            }

            public string Name
            {
                get { return this.GetAsString(Keys.NAME); }
                set { this.SetSortableString(Keys.NAME, value); }
            }

            public bool Global
            {
                // A document without a global field reads as global.
                get { return this.GetAsBool(Keys.GLOBAL, true); }
                set { this.SetBool(Keys.GLOBAL, value); }
            }

            public string Description
            {
                get { return this.GetAsString(Keys.DESCRIPTION); }
                set { this.SetSortableString(Keys.DESCRIPTION, value); }
            }

            public List<ISubproject> Subprojects
            {
                get {
                    // Builds a fresh list on each call. Each SubprojectBson keeps its original
                    // array position, so sorting the list by name does not change which array
                    // element an item reads and writes.
                    List<ISubproject> subprojects = GetList<ISubproject>(Keys.SUBPROJECTS, (i) => new SubprojectBson(this, i));
                    subprojects.Sort((x, y) => x.Name.CompareTo(y.Name));
                    return subprojects;
                }
            }

            public DateTime Created
            {
                get { return this.GetAsDateTime(Keys.CREATED); }
            }

            internal struct Keys
            {
                internal const string NAME = "name";
                internal const string GLOBAL = "global";
                internal const string DESCRIPTION = "description";
                internal const string SUBPROJECTS = "subprojects";
                internal const string CREATED = "created";
            }

            /// <summary>
            /// Returns the raw array length, or 0 when the field is missing or not an array.
            /// </summary>
            public long SubprojectCount()
            {
                if (this.bson.Contains(Keys.SUBPROJECTS) && this.bson[Keys.SUBPROJECTS].IsBsonArray)
                {
                    return this.bson[Keys.SUBPROJECTS].AsBsonArray.Count;
                }
                return 0;
            }

            /// <summary>
            /// The duplicate check compares names exactly and case-sensitively. A null name throws
            /// at ToLower.
            /// </summary>
            public bool AddSubproject(String name, String description)
            {
                if (!this.Subprojects.Exists(sp => sp.Name == name))
                {
                    BsonDocument newSub = new BsonDocument();
                    newSub.Add(SubprojectBson.SubKeys.NAME, name);
                    newSub.Add("name_sort", name.ToLower());
                    newSub.Add(SubprojectBson.SubKeys.DESCRIPTION, description ?? String.Empty);
                    newSub.Add("description_sort", (description ?? String.Empty).ToLower());
                    // The local array is updated next to PushElement, so later reads on this same
                    // object already see the new entry.
                    this.bson[Keys.SUBPROJECTS].AsBsonArray.Add(newSub);
                    this.PushElement(Keys.SUBPROJECTS, newSub);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Rebuilds the element with the same four fields in the same order as AddSubproject,
            /// because both the local Remove and the pull match a whole embedded document by
            /// equality, which compares the elements in order.
            /// </summary>
            public bool RemoveSubproject(String name)
            {
                ISubproject sub = this.Subprojects.Find(sp => sp.Name == name);
                if (sub != null)
                {
                    BsonDocument newSub = new BsonDocument();
                    newSub.Add(SubprojectBson.SubKeys.NAME, sub.Name);
                    newSub.Add("name_sort", sub.Name.ToLower());
                    newSub.Add(SubprojectBson.SubKeys.DESCRIPTION, sub.Description);
                    newSub.Add("description_sort", sub.Description.ToLower());
                    this.bson[Keys.SUBPROJECTS].AsBsonArray.Remove(newSub);
                    this.PullElement(Keys.SUBPROJECTS, newSub);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Reads and writes one subprojects array element through its parent Project, found by
            /// its position in the array.
            /// </summary>
            public sealed class SubprojectBson : DBBson.DBNestedInArrayBson, ISubproject
            {
                public SubprojectBson(Project parent, int position)
                    : base(parent, ProjectFactory.Project.Keys.SUBPROJECTS, position)
                {
                }

                public string Name
                {
                    get { return this.GetAsString(SubprojectBson.SubKeys.NAME); }
                    set { this.SetSortableString(SubprojectBson.SubKeys.NAME, value); }
                }

                public string Description
                {
                    get { return this.GetAsString(SubKeys.DESCRIPTION); }
                    set { this.SetSortableString(SubprojectBson.SubKeys.DESCRIPTION, value); }
                }

                /// <summary>
                /// Uses the same key strings as the project level, and the sortable copies sit
                /// beside them under name_sort and description_sort.
                /// </summary>
                public struct SubKeys
                {
                    public const string NAME = "name";
                    public const string DESCRIPTION = "description";
                }
            }
        }


    }
}
