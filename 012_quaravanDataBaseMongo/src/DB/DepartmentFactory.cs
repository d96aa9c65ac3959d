/*
 * Stores department records in the MongoDB "department" collection and wraps each stored document
 * in a private Department object that reads and writes its fields by key. Finder, create and
 * delete methods open a fresh database client per call and query by _id, name or a caller-built
 * query. The same factory serves as the strategy for the paginated list, complex list and
 * selection box handlers: they call back into its search, sort, projection, count and entry
 * methods. The batch methods first read the target departments' names for logging, then apply one
 * or more multi-document updates.
 */
namespace quaravan.DataBase.Mongo.DB
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;
	using System.Web;
	using System.Linq;
	using System.Xml.Linq;
	using MongoDB.Bson;
	using MongoDB.Driver;
	using MongoDB.Driver.Builders;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	using quaravan.DataBase.Mongo.DB.NestedBson;

	using quaravan.ToolBox.Misc;
	using quaravan.Core.App;
	using quaravan.Core.DB;
	using quaravan.Core.DB.NestedBson;
	using quaravan.Core.Web;

	using quaravan.DataBase.Mongo.Misc;
	using quaravan.DataBase.Mongo.Misc.PaginatedList;
	using quaravan.DataBase.Mongo.Misc.ComplexList;
    using quaravan.DataBase.Mongo.Misc.SelectionBox;

    using quaravan.DataBase.Mongo.Log;

	public sealed class DepartmentFactory :
		IDepartmentFactory, 
		PaginatedListStrategy,
		IComplexListStrategy, 
		SelectionBoxStrategy
	{
		#region class Department

		
        /// <summary>
        /// Wraps the element at a given position of the department's roles array, so reading or
        /// writing RoleName touches only that element's role_name field; the stored string is
        /// parsed back into AdminRole with default(AdminRole) passed as the fallback.
        /// </summary>
        private sealed class RoleBson : DBBson.DBNestedInArrayBson, IRole
        {
            public RoleBson(Department parent, int position)
              : base(parent, Department.Keys.ROLES, position)
            {
            }

            public AdminRole RoleName
            {
                get { return EnumUtil.Parse<AdminRole>(GetAsString(Department.Keys.ROLE_NAME), default(AdminRole)); }
                set { SetString(Department.Keys.ROLE_NAME, value.ToString()); }
            }
        }

		/// <summary>
		/// Wraps one department document and maps each property to a fixed key in Keys; boolean
		/// settings read as false when the key is absent.
		/// </summary>
		private sealed class Department : DBBson, IDepartment, IPrintSettings
		{
            /// <summary>
            /// Holds the ewb settings of a department, but DirectlyToJoblist is kept in the
            /// department's top-level ewb_no_select field rather than inside the ewb subdocument,
            /// which matches the plain "ewb_no_select" key written by MultipleSetPrintSettings.
            /// </summary>
            internal sealed class EwbBson : EwbSettings
            {
                private Department department;

                internal EwbBson(Department department)
                    : base(department, Department.Keys.EWB)
                {
                    this.department = department;
                }

                public override bool DirectlyToJoblist
                {
                    get { return department.GetAsBool(Department.Keys.EWB_NO_SELECT, false); }
                    set { department.SetBool(Department.Keys.EWB_NO_SELECT, value); }
                }
            }

			#region Ctor
			internal Department(BsonDocument departmentBson)
				: base(departmentBson, DepartmentFactory.CollectionName)
            {
                // Guarantees a quota subdocument and a roles array exist before any nested wrapper
                // or role method reads them; both are added only when missing, so stored values
                // are never overwritten.
                if (!bson.Contains(Department.Keys.QUOTA))
                {
                    bson[Department.Keys.QUOTA] = new BsonDocument();
                }
                if (!bson.Contains(Department.Keys.ROLES))
                {
                    bson.Add(Department.Keys.ROLES, new BsonArray());
                }
			}
			#endregion

			#region Properties
            public String Name
            {
                get { return GetAsString(Department.Keys.NAME); }
                // Create also writes a lowercased name_sort next to name, and all sorting and name
                // searching in this class use that companion field.
                set { SetSortableString(Department.Keys.NAME, value); }
            }

            public DepartmentType Type
            {
                get { return EnumUtil.Parse<DepartmentType>(GetAsString(Department.Keys.TYPE), default(DepartmentType)); }
                set { SetString(Department.Keys.TYPE, value.ToString()); }
            }

            public String Description
            {
                get { return GetAsString(Department.Keys.DESCRIPTION); }
                set { SetString(Department.Keys.DESCRIPTION, value); }
            }

            /// <summary>
            /// Built on first access and cached, so repeated reads share one EwbBson over the same
            /// document.
            /// </summary>
            public IEwbSettings Ewb
            {
                get 
                {
                    if (ewbSettings != null)
                    {
                        return ewbSettings;
                    }
                    return ewbSettings = new EwbBson(this);
                }
            }
            private EwbBson ewbSettings;

            public bool ForceDuplex
			{
				get { return GetAsBool(Department.Keys.FORCEDUPLEX, false); }
				set { SetBool(Department.Keys.FORCEDUPLEX, value); }
			}

			public bool DefaultDuplex
			{
				get { return GetAsBool(Department.Keys.DEFAULT_DUPLEX, false); }
				set { SetBool(Department.Keys.DEFAULT_DUPLEX, value); }
			}

			public bool DefaultSimplex
			{
				get { return GetAsBool(Department.Keys.DEFAULT_SIMPLEX, false); }
				set { SetBool(Department.Keys.DEFAULT_SIMPLEX, value); }
			}

			public bool ForceMono
			{
				get { return GetAsBool(Department.Keys.FORCEMONO, false); }
				set { SetBool(Department.Keys.FORCEMONO, value); }
			}

			public bool DefaultMono
			{
				get { return GetAsBool(Department.Keys.DEFAULT_MONO, false); }
				set { SetBool(Department.Keys.DEFAULT_MONO, value); }
			}

            public bool ForceErasableBlue
            {
                get { return GetAsBool(Department.Keys.FORCE_ERASABLE_BLUE, false); }
                set { SetBool(Department.Keys.FORCE_ERASABLE_BLUE, value); }
            }

            public bool DoNotPrintIfLowPaper
            {
                get { return GetAsBool(Department.Keys.DO_NOT_PRINT_IF_LOW_PAPER, false); }
                set { SetBool(Department.Keys.DO_NOT_PRINT_IF_LOW_PAPER, value); }
            }
            
            public bool UseQuota
			{
				get { return GetAsBool(Department.Keys.USE_QUOTA, false); }
				set { SetBool(Department.Keys.USE_QUOTA, value); }
			}

            /// <summary>
            /// Created lazily and cached like Ewb; the constructor has already ensured the quota
            /// subdocument exists.
            /// </summary>
            public IQuota Quota
            {
                get
                {
                    if (quota != null)
                    {
                        return quota;
                    }
                    return quota = new QuotaBson(this);
                }
            }
            private QuotaBson quota;

			public DateTime Created
			{
				get { return GetAsDateTime(Department.Keys.CREATED); }
			}

			public OID PriceTableID
			{
				get { return GetAsOID(Department.Keys.PRICE_TABLE_ID); }
				set { SetOID(Department.Keys.PRICE_TABLE_ID, value); }
			}

            public List<IRole> Roles
            {
                get
                {
                    // Builds a new list on every read with one RoleBson per array index, so the
                    // list reflects the local roles array at that moment.
                    return GetList<IRole>(Department.Keys.ROLES, i => new RoleBson(this, i));
                }
            }

            public bool HasAdminRole
			{
				get { return GetAsBool(Department.Keys.HAS_ADMIN_ROLE, false); }
                set { SetBool(Department.Keys.HAS_ADMIN_ROLE, value); }
			}

            /// <summary>
            /// Adds a role only when no existing role has the same name, so duplicates never enter
            /// the array. The local array is extended first so later reads of Roles see the new
            /// role, and the same document is then passed to PushElement.
            /// </summary>
            public void AddAdminRole(AdminRole role)
            {
                if (!Roles.Exists(r => r.RoleName == role))
                {
					BsonDocument roleBson = new BsonDocument();
					roleBson.Add(Department.Keys.ROLE_NAME, role.ToString());

                    bson[Department.Keys.ROLES].AsBsonArray.Add(roleBson);
                    this.PushElement(Department.Keys.ROLES, roleBson);
                }
            }

            /// <summary>
            /// Rebuilds a document holding only role_name and removes the first array element equal
            /// to it; the match therefore relies on role elements containing just that one field,
            /// as AddAdminRole writes them. Returns false without any change when the role is not
            /// present.
            /// </summary>
            public bool RemoveAdminRole(AdminRole role)
            {
                IRole roleToRemove = Roles.Find(r => r.RoleName == role);
                if (roleToRemove != null)
                {
					BsonDocument doc = new BsonDocument();
					doc.Add(Department.Keys.ROLE_NAME, roleToRemove.RoleName.ToString());
					BsonDocument bsonToRemove = doc;

					bson[Department.Keys.ROLES].AsBsonArray.Remove(bsonToRemove);
                    this.PullElement(Department.Keys.ROLES, bsonToRemove);
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Replaces the whole roles field with an empty array through UpdateElement instead of
            /// removing roles one by one.
            /// </summary>
            public void RemoveAllRoles()
            {
                this.UpdateElement(Department.Keys.ROLES, new BsonArray());
            }
			#endregion

			#region Subclasses
            /// <summary>
            /// Binds the shared Quota wrapper to this department's "quota" subdocument.
            /// </summary>
            public sealed class QuotaBson : quaravan.DataBase.Mongo.DB.NestedBson.Quota
            {
                public QuotaBson(Department parent) : base(parent, Keys.QUOTA)
                {
                }
            }

			/// <summary>
			/// Stored field names. Several of them also appear as literal strings in
			/// MultipleSetPrintSettings, CreateSearchQuery and Create, so a rename must change
			/// those places too.
			/// </summary>
			internal struct Keys
			{
				internal const String NAME = "name";
				internal const String TYPE = "type";
				internal const String DESCRIPTION = "description";
				
				internal const String FORCEDUPLEX = "force_duplex";
				internal const String DEFAULT_DUPLEX = "default_duplex";
				internal const String DEFAULT_SIMPLEX = "default_simplex";
				internal const String FORCEMONO = "force_mono";
				internal const String DEFAULT_MONO = "default_mono";
                internal const String FORCE_ERASABLE_BLUE = "force_erasable_blue";
                internal const String DO_NOT_PRINT_IF_LOW_PAPER = "do_not_print_if_low_paper";

				internal const String USE_QUOTA = "use_quota";
                internal const String QUOTA = "quota";

				internal const String CREATED = "created";
				internal const String PRICE_TABLE_ID = "price_table_id";
				
				internal const String ROLES = "roles";
				internal const String ROLE_NAME = "role_name";
				internal const String HAS_ADMIN_ROLE = "has_admin_role";

                internal const string EWB = "ewb";
                internal const string EWB_NO_SELECT = "ewb_no_select";
			}
			#endregion
		}
		#endregion
		
		#region Constants
		/// <summary>
		/// Used database collection ("table") for departments
		/// </summary>
		private static readonly String CollectionName = "department";
		#endregion
		
		#region IDepartmentFactory.FindOne

		/// <summary>
		/// Find one department that matches the query. If multiple match the restrictions, the first
		/// one found will be returned.
		/// </summary>
		/// <param name="query">The query to use.</param>
		/// <returns>The first IDepartment object that matches the query or NULL.</returns>
		private IDepartment FindOne(IMongoQuery query)
		{
			// A new client is created per lookup; FindOneAs yields null when nothing matches,
			// which is passed on as a null department.
			BsonDocument mBson = new MongoDbClient().GetDatabase()
				.GetCollection(DepartmentFactory.CollectionName)
				.FindOneAs<BsonDocument>(query);

			return (mBson == null) ? null : new Department(mBson);
		}
		#endregion
		
		#region IDepartmentFactory.FindByName
        public IDepartment FindByName(String name, bool ignoreCase)
		{
			// Case-insensitive lookup uses an anchored regex with the "i" option over the escaped
			// name, so regex characters in names are literal and only whole names match; for "R&D
			// (Nord)" the parentheses are escaped and "r&d (nord)" also matches. A null name is
			// treated as empty. The case-sensitive path is a plain equality on name.
			return FindOne(ignoreCase ?
                Query.EQ(Department.Keys.NAME, new BsonRegularExpression("^" + Regex.Escape(name ?? String.Empty) + "$", "i")) :
                Query.EQ(Department.Keys.NAME, name));
		}
		#endregion
		
		#region IDepartmentFactory.FindOne
		public IDepartment FindByOID(OID oid)
		{
			// A null or null-valued OID returns null without touching the database.
			return (oid == null || oid.IsNull)
				? null : FindOne(Query.EQ("_id", oid.ToBoid()));
		}
		#endregion
		
		#region IDepartmentFactory.GetAll
		public List<IDepartment> GetAll()
		{
			List<IDepartment> departments = new List<IDepartment>();
			// Sorted by name_sort first, then by name as a tiebreaker, giving a case-insensitive
			// alphabetical order.
			MongoCursor<BsonDocument> cursor = new MongoDbClient().GetDatabase()
				.GetCollection(DepartmentFactory.CollectionName)
					.FindAllAs<BsonDocument>().SetSortOrder(SortBy.Ascending(Department.Keys.NAME + "_sort", Department.Keys.NAME));

			foreach (BsonDocument departmentBson in cursor)
				departments.Add(new Department(departmentBson));

			return departments;
		}
		
		public JObject GetAll(IPaginatedListParameters args)
		{
			// Delegates to the paginated list handler, which calls back into this factory's
			// strategy members.
			PaginatedListHandler paginatedListHandler = new PaginatedListHandler(this);
			return paginatedListHandler.GetValues(args);
		}

		public List<IDepartment> GetAllForOIDs(List<OID> oids)
		{
			List<IDepartment> departments = new List<IDepartment>();
			// Fetches every department whose _id is in the list, ordered by name rather than by
			// the order of the given ids; ids with no matching document are simply absent from the
			// result.
			MongoCursor<BsonDocument> cursor = new MongoDbClient().GetDatabase()
				.GetCollection(DepartmentFactory.CollectionName)
                .FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids)))
                .SetSortOrder(SortBy.Ascending(Department.Keys.NAME + "_sort", Department.Keys.NAME));

			foreach (BsonDocument departmentBson in cursor)
				departments.Add(new Department(departmentBson));

			return departments;
		}
		#endregion
		
		#region IDepartmentFactory.Create
		public IDepartment Create(String name, DepartmentType type, String description)
		{
			Department mDepartment;

			// An empty or null name is rejected with an exception before any database access.
			if (!String.IsNullOrEmpty(name))
			{
				MongoDatabase mDatabase = new MongoDbClient().GetDatabase();
				// The find and the insert run inside one request scope on the same database.
				using (mDatabase.RequestStart())
				{
					MongoCollection mCollection = mDatabase
					  .GetCollection(DepartmentFactory.CollectionName);

					// If a department with exactly this name (case-sensitive) already exists, it
					// is returned as is and the type and description arguments are ignored.
					BsonDocument mBson = mCollection.FindOneAs<BsonDocument>(Query.EQ("name", name));
					if (mBson == null)
					{
						mBson = new BsonDocument();

						mBson[Department.Keys.NAME] = name;
						// Example: name "Sales" stores name_sort "sales", which the sort and
						// search code relies on.
						mBson[Department.Keys.NAME + "_sort"] = name.ToLower();
						mBson[Department.Keys.TYPE] = type.ToString();
						mBson[Department.Keys.DESCRIPTION] = description;

						// Stored as the local time of the server at creation; there is no setter
						// for Created.
						mBson[Department.Keys.CREATED] = DateTime.Now;

						// Acknowledged write concern makes the server confirm the insert, so a
						// failure is logged and raised as MongoException instead of returning an
						// unsaved department.
						WriteConcernResult result = mCollection.Insert(mBson, WriteConcern.Acknowledged);

						if (!result.Ok)
						{
							Logger.General().Error(null, "Error: " + result.ErrorMessage);
							throw new MongoException(result.ErrorMessage);
						}

						Logger.General().Info(null,
							String.Format("new {0} department '{1}' created", type.ToString(), name));
					}
					// Wraps either the found or the newly inserted document; the constructor adds
					// the quota and roles fields to the in-memory document only.
					mDepartment = new Department(mBson);
				}
			}
            else
            {
                throw new Exception( "empty name for department is not allowed" );
            }
			return mDepartment;
		}
		#endregion
		
		#region IDepartmentFactory.Delete
		/// <summary>
		/// Deletes all departments with the given ids and returns how many documents were removed.
		/// </summary>
		public long Delete(string execUser, List<OID> oids)
		{
			MongoCollection mCollection = new MongoDbClient().GetDatabase()
			  .GetCollection(DepartmentFactory.CollectionName);

			List<string> departmentNames = new List<string>();
			// Names are collected before removal because they can no longer be read afterwards;
			// only the name field is fetched.
			foreach (BsonDocument bsonDoc in mCollection.FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids))).SetFields(Fields.Include(new string[] { "name" })))
			{
				if (bsonDoc.Contains("name"))
				{
					departmentNames.Add(bsonDoc["name"].AsString);
				}
			}

			WriteConcernResult result = mCollection.Remove(Query.In("_id", new BsonArray(oids)), WriteConcern.Acknowledged);

			if (!result.Ok)
			{
				Logger.General().Error(null, "Error: " + result.ErrorMessage);
				throw new MongoException(result.ErrorMessage);
			}

			// The logged count is the number of ids passed in, not the number removed: three ids
			// of which one is unknown log "3 departments" while the method returns 2.
			Logger.General().Info(null, string.Format("{0} departments deleted: '{1}'", oids.Count, String.Join("', '", departmentNames.ToArray())));

			// Runs only after the remove succeeded, since a failed write throws above; it receives
			// the same user and id list.
			Remover.DeleteDepartments(execUser, oids);

			return result.DocumentsAffected;
		}
		#endregion
		
		#region IDepartmentFactory (further methods)
        /// <summary>
        /// Both overloads build a SelectionBoxHandler with this factory as strategy, one from typed
        /// parameters and one from a raw string map.
        /// </summary>
        public JObject GetDepartmentsForSelectionBox(ISelectionBoxParameters args)
        {
            return new SelectionBoxHandler(args, this).GetJson();
        }

        public JObject GetDepartmentsForSelectionBox(Map<string, string> args)
        {
            return new SelectionBoxHandler(args, this).GetJson();
        }

		/// <summary>
		/// Returns the ids of every department matched by the handler's batch query, without
		/// paging.
		/// </summary>
		public List<OID> GetOidsForBatchOperation(IPaginatedListParameters args)
		{
			PaginatedListHandler paginatedListHandler = new PaginatedListHandler(this);
			IMongoQuery query = paginatedListHandler.CreateBatchQuery(args);
			List<OID> oids = new List<OID>();

			MongoCursor<BsonDocument> cursor = new MongoDbClient().GetDatabase()
				.GetCollection( "department" )
                .FindAs<BsonDocument>(query);

			// Only _id is fetched, and each ObjectId is wrapped in a BOID for the caller.
			cursor.Fields = new FieldsBuilder().Include("_id");

			foreach (BsonDocument bson in cursor)
			{
				oids.Add(new BOID(bson["_id"].AsObjectId));
			}

			return oids;
		}

		public List<ComplexListItem> GetDepartmentsForQuery(IMongoQuery query,
			FieldsBuilder fields, SortByBuilder sort, int skip, int limit)
		{
			List<ComplexListItem> departments = new List<ComplexListItem>();
			MongoCursor<BsonDocument> cursor = new MongoDbClient().GetDatabase()
				.GetCollection(DepartmentFactory.CollectionName)
                .FindAs<BsonDocument>(query == null ? Query.Exists("_id") : query);

			cursor.Fields = fields;
			cursor.SetSortOrder(sort);
			// Example: skip 20 with limit 10 returns entries 21 to 30 in sort order; a limit of
			// zero or less sets no limit and returns everything after the skipped entries.
			cursor.SetSkip(skip);

			if (limit > 0)
			{
				cursor.SetLimit(limit);
			}

			foreach (BsonDocument departmentBson in cursor)
			{
				departments.Add(new ComplexListItem(departmentBson));
			}

			return departments;
		}

		/// <summary>
		/// Counts all departments when the query is null, otherwise only the matching ones.
		/// </summary>
		private long GetTotalCount(IMongoQuery query)
		{
			if (query == null)
			{
				return new MongoDbClient().GetDatabase()
				.GetCollection(DepartmentFactory.CollectionName)
			   	.Count();
			}
			else
			{
				return new MongoDbClient().GetDatabase()
					.GetCollection(DepartmentFactory.CollectionName)
				   	.Count(query);
			}
		}
		#endregion
		
		#region MultipleUpdate

		/// <summary>
		/// Adjusts several departments' values at once.
		/// </summary>
		private long MultipleUpdate(string execUser, List<OID> oids, Map<string, BsonValue> updates)
		{
			MongoCollection mCollection = new MongoDbClient().GetDatabase()
			  .GetCollection(DepartmentFactory.CollectionName);

			// first, get names of departments for better log tracing...
			List<string> departmentNames = new List<string>();

			// Names are read first only for the log message; ids without a department contribute
			// no name.
			foreach (BsonDocument bsonDoc in mCollection.FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids))).SetFields(Fields.Include(new string[] { "name" })))
			{
				if (bsonDoc.Contains("name"))
				{
					departmentNames.Add(bsonDoc["name"].AsString);
				}
			}

			// create log message
			List<string> updateLogs = new List<string>();
			updateLogs.Add(string.Format("[{0}] Multiple update for {1} departments: '{2}':", execUser, oids.Count, String.Join("', '", departmentNames.ToArray())));

			// All updates are combined into one $set applied with the Multi flag to every listed
			// department in a single write.
			UpdateBuilder update = new UpdateBuilder();
			foreach (KeyValuePair<string, BsonValue> pair in updates)
			{
				update.Set(pair.Key, pair.Value);
				updateLogs.Add(string.Format("  '{0}' > '{1}'", pair.Key, pair.Value));
			}

			WriteConcernResult result = mCollection.Update(Query.In("_id", new BsonArray(oids)), update,
				UpdateFlags.Multi, WriteConcern.Acknowledged);

			if (!result.Ok)
			{
				Logger.Management().Error("Error: " + result.ErrorMessage);
				throw new MongoException(result.ErrorMessage);
			}

			// With several updates the header and one line per key are logged as a list; with one
			// update the header and its single line are joined into one string without a
			// separator.
			if (updates.Count > 1)
			{
				Logger.Management().Info(updateLogs);
			}
			else
			{
				Logger.Management().Info(String.Join("", updateLogs.ToArray()));
			}
			return result.DocumentsAffected;
		}
		#endregion

		#region MultipleSetPrintSettings
		
		/// <summary>
		/// Sets Printsettings on multiple departments at once.
		/// </summary>
		public long MultipleSetPrintSettings(string execUser, List<OID> oids, Map<string, string> args)
		{
			// Each setting is applied only when its argument is present and non-empty; the value
			// "true" maps to true and any other non-empty string to false.
			Map<string, BsonValue> updates = new Map<string, BsonValue>();

			// Printsettings

			string[] boolValueKeys = {
				"force_erasable_blue",
				"do_not_print_if_low_paper"
			};
			foreach (string key in boolValueKeys)
			{
				string val = args.GetStringValue(key);
				if (!String.IsNullOrEmpty(val))
				{
					// These two request keys are identical to the stored field names, so they are
					// copied through directly.
					updates.Add(key, (val == "true"));
				}
			}

			String forceDuplex = args.GetStringValue("force_duplex");
			if (!String.IsNullOrEmpty(forceDuplex))
			{
				// Forcing duplex clears both defaults, so a department never stores force_duplex
				// together with a default_duplex or default_simplex set by this block.
				updates["force_duplex"] = forceDuplex == "true";
				if (updates["force_duplex"].AsBoolean)
				{
					updates["default_duplex"] = false;
					updates["default_simplex"] = false;
				}
			}

			String defaultDuplex = args.GetStringValue("default_duplex");
			if (!String.IsNullOrEmpty(defaultDuplex))
			{
				// Order matters here: this assignment can overwrite the false set above. Example:
				// force_duplex "true" with default_duplex "true" ends as force_duplex true,
				// default_duplex true and default_simplex false, because the condition below then
				// skips clearing force_duplex.
				updates["default_duplex"] = defaultDuplex == "true";
				if (defaultDuplex == "true" && forceDuplex != "true")
				{
					updates["force_duplex"] = false;
					updates["default_simplex"] = false;
				}
			}

			String defaultSimplex = args.GetStringValue("default_simplex");
			if (!String.IsNullOrEmpty(defaultSimplex))
			{
				// Choosing default simplex clears force_duplex and default_duplex, unless
				// force_duplex was "true" in the same request, in which case force_duplex is kept.
				updates["default_simplex"] = defaultSimplex == "true";
				if (defaultSimplex == "true" && forceDuplex != "true")
				{
					updates["force_duplex"] = false;
					updates["default_duplex"] = false;
				}
			}

			String forceMono = args.GetStringValue("force_mono");
			if (!String.IsNullOrEmpty(forceMono))
			{
				updates.Add("force_mono", forceMono == "true");
			}

			String defaultMono = args.GetStringValue("default_mono");
			if (!String.IsNullOrEmpty(defaultMono))
			{
				updates.Add("default_mono", defaultMono == "true");
			}

			// Ewb
			String ewbSkip = args.GetStringValue("ewb_directly_to_joblist");
			if (!String.IsNullOrEmpty(ewbSkip))
			{
				// The request key ewb_directly_to_joblist is stored in the top-level ewb_no_select
				// field, the same field read by EwbBson.DirectlyToJoblist.
				updates.Add("ewb_no_select", ewbSkip == "true");
			}

			String ewbQuick = args.GetStringValue("ewb_quick_print");
			if (!String.IsNullOrEmpty(ewbQuick))
			{
				// Entries that an earlier or later block may also set use the indexer, so the last
				// assignment wins. Enabling quick print forces keep_job_after_printing_default to
				// false.
				updates["ewb.quick_print"] = ewbQuick == "true";
				if (ewbQuick == "true")
				{
					updates["ewb.keep_job_after_printing_default"] = false;
				}
			}

			String ewbNotify = args.GetStringValue("ewb_quick_print_notify");
			if (!String.IsNullOrEmpty(ewbNotify))
			{
				updates.Add("ewb.quick_print_notify", ewbNotify == "true");
			}

			String ewbKeep = args.GetStringValue("ewb_keep_default");
			// The keep default is written only when the same request sets ewb_quick_print to
			// exactly "false"; if ewb_quick_print is missing, ewb_keep_default is ignored.
			if (!String.IsNullOrEmpty(ewbKeep) && ewbQuick == "false")	// this only makes sence if quick print is disabled
			{
				updates["ewb.keep_job_after_printing_default"] = ewbKeep == "true";
			}

			String ewbKeepEd = args.GetStringValue("ewb_keep_editable");
			if (!String.IsNullOrEmpty(ewbKeepEd))
			{
				updates.Add("ewb.keep_job_after_printing_user_editable", ewbKeepEd == "true");
			}

			String ewbKeepButton = args.GetStringValue("ewb_show_print_and_keep_button");
			if (!String.IsNullOrEmpty(ewbKeepButton))
			{
				updates.Add("ewb.show_print_and_keep_button", ewbKeepButton == "true");
			}

			String ewbJoblistSort = args.GetStringValue("ewb_joblist_sort");
			if (!String.IsNullOrEmpty(ewbJoblistSort))
			{
				updates.Add("ewb.joblist_sort", ewbJoblistSort);
			}

			String wfeDeleteOnLogout = args.GetStringValue("workflow_delete_on_logout");
			if (!String.IsNullOrEmpty(wfeDeleteOnLogout))
			{
				updates.Add("ewb.workflow_delete_on_logout", wfeDeleteOnLogout == "true");
			}

			String wfeKillPending = args.GetStringValue("workflow_cancel_running");
			if (!String.IsNullOrEmpty(wfeKillPending))
			{
				updates.Add("ewb.workflow_cancel_running", wfeKillPending == "true");
			}

			String wfeDeleteOnError = args.GetStringValue("workflow_delete_on_error");
			if (!String.IsNullOrEmpty(wfeDeleteOnError))
			{
				updates.Add("ewb.workflow_delete_on_error", wfeDeleteOnError == "true");
			}

			String wfeErrorTimeout = args.GetStringValue("workflow_error_timeout");
			if (!String.IsNullOrEmpty(wfeErrorTimeout))
			{
				// int.Parse throws a FormatException for non-numeric input; since the write
				// happens only at the end, no department is changed in that case.
				updates.Add("ewb.workflow_error_timeout", int.Parse(wfeErrorTimeout));
			}

			// All collected updates are written in one multi-document $set by MultipleUpdate.
			return MultipleUpdate(execUser, oids, updates);
		}
		#endregion

		#region MultipleChangeQuota

		/// <summary>
		/// Sets Quota on multiple departments at once.
		/// </summary>
		public void MultipleChangeQuota(string execUser, List<OID> oids, Map<string, string> args, bool add)
		{
			// Changes the quota values named in args on every listed department, either replacing
			// or incrementing them.
			MongoCollection mCollection = new MongoDbClient().GetDatabase()
				.GetCollection(DepartmentFactory.CollectionName);

			// first, get names of departments for better log tracing...
			List<string> departmentNames = new List<string>();
			// Names are read first only for the log message.
			foreach (BsonDocument bsonDoc in mCollection.FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids))).SetFields(Fields.Include(new string[] { "name" })))
			{
				if (bsonDoc.Contains("name"))
				{
					departmentNames.Add(bsonDoc["name"].AsString);
				}
			}

			// create log message
			List<string> updateLogs = new List<string>();
			if (add == true)
			{
				updateLogs.Add(string.Format("[{0}] Multiple quota increment for {1} departments: '{2}':", execUser, oids.Count, String.Join("', '", departmentNames.ToArray())));
			}
			else
			{
				updateLogs.Add(string.Format("[{0}] Multiple quota update for {1} departments: '{2}':", execUser, oids.Count, String.Join("', '", departmentNames.ToArray())));
			}

			// Only arguments whose key is one of the Quota base keys are used; any other argument
			// is ignored. The sequence is lazy, so it is filtered again on each enumeration.
			IEnumerable<KeyValuePair<String, String>> quotaArgs = args.Where(arg => quaravan.DataBase.Mongo.DB.NestedBson.Quota.BaseKeys.AllKeys.Contains(arg.Key));
			foreach (KeyValuePair<string, string> pair in quotaArgs)
			{
				UpdateBuilder update = new UpdateBuilder();
				// Each quota key is written in its own update, so if a later key fails the earlier
				// keys stay written. "disable" sets the key to null and adds no log line.
				if (pair.Value == "disable")
				{
					// set value to NULL if update with value "disable"
					update.Set(String.Concat("quota.", pair.Key), BsonNull.Value);
				}
				else
				{
					int value = 0;
					// A value that does not parse leaves value at 0, so "abc" sets the quota to 0,
					// or adds 0 when incrementing.
					int.TryParse(pair.Value, out value);
					if (add == true)
					{
						// With add true the value is applied with $inc: a stored quota.x of 100
						// with "50" becomes 150.
						update.Inc(String.Concat("quota.", pair.Key), value);
						updateLogs.Add(string.Format("  '{0}' > (plus {1})", pair.Key, value));
					}
					else
					{
						update.Set(String.Concat("quota.", pair.Key), value);
						updateLogs.Add(string.Format("  '{0}' > {1}", pair.Key, value));
					}
				}

				// The filter skips departments whose quota key is null or missing, because
				// MongoDB's $ne null excludes both. A disabled quota is therefore never re-enabled
				// or incremented by this method, and "disable" affects only departments that still
				// have a value.
				WriteConcernResult result = mCollection.Update(Query.And(
					Query.In("_id", new BsonArray(oids)),
					Query.NE(String.Concat("quota.", pair.Key), BsonNull.Value))
					, update, UpdateFlags.Multi, WriteConcern.Acknowledged);

				if (!result.Ok)
				{
					Logger.Management().Error("Error: " + result.ErrorMessage);
					throw new MongoException(result.ErrorMessage);
				}
			}

			// Logs a list of lines when more than one quota key matched, otherwise a single joined
			// string.
			if (quotaArgs.Count() > 1)
			{
				Logger.Management().Info(updateLogs);
			}
			else
			{
				Logger.Management().Info(String.Join("", updateLogs.ToArray()));
			}
		}
		#endregion
		
		#region StrategyMethods
		#region PaginatedListStrategy
		/// <summary>
		/// Tells the paginated list handler which stored field holds the department name.
		/// </summary>
		public String NameFieldProxy
		{
			get
			{
				return Department.Keys.NAME;
			}
		}

		/// <summary>
		/// Tells the paginated list handler which stored field serves as the secondary text, here
		/// the description.
		/// </summary>
		public String SubFieldProxy
		{
			get
			{
				return Department.Keys.DESCRIPTION;
			}
		}
		#endregion
		#region SelectionBoxStrategy
		/// <summary>
		/// Returns Query.Null, so the selection box applies no extra restriction.
		/// </summary>
		public IMongoQuery CreateFilterQuery(Map<string, string> request)
		{
			// no filters defined at the moment
			return Query.Null;
		}
		#endregion
        #region ComplexListStrategy
        /// <summary>
        /// Builds an OR of one clause per requested search field, with duplicates removed first.
        /// </summary>
        public MongoDB.Driver.IMongoQuery CreateSearchQuery(string escapedSearchPattern, IEnumerable<string> searchFields)
		{
			QueryOrCombiner queryCombiner = new QueryOrCombiner();

			IList<string> searchFieldList = searchFields.Distinct().ToList();
			// With no fields given, the search covers name, description and both quota filters.
			if (searchFieldList.Count == 0)
			{
				searchFieldList = new List<string> { 
					Department.Keys.NAME, 
					Department.Keys.DESCRIPTION, 
					Department.Keys.USE_QUOTA,
					"quota_not_used"
				};
			}
			foreach (string field in searchFieldList)
			{
				switch (field)
				{
					case Department.Keys.NAME:
						// Names are matched against name_sort, the lowercased copy written at
						// creation, so the pattern is tested against lowercase text.
						queryCombiner.Add(Query.Matches(Department.Keys.NAME + "_sort", (BsonRegularExpression)escapedSearchPattern));
						break;

					case Department.Keys.DESCRIPTION:
						queryCombiner.Add(Query.Matches(Department.Keys.DESCRIPTION, (BsonRegularExpression)escapedSearchPattern));
						break;

					// The use_quota field stands for a filter rather than a text field: the
					// pattern must match name or description and use_quota must be true.
					case Department.Keys.USE_QUOTA:
						queryCombiner.Add(Query.And(
							Query.Or(
								Query.Matches(Department.Keys.NAME + "_sort", (BsonRegularExpression)escapedSearchPattern),
								Query.Matches(Department.Keys.DESCRIPTION, (BsonRegularExpression)escapedSearchPattern)
							),
							Query.EQ(Department.Keys.USE_QUOTA, BsonBoolean.True)
						));
						break;
					// Matches by name or description like the use_quota case, but only departments
					// whose use_quota is false or not set at all.
					case "quota_not_used":
						queryCombiner.Add(Query.And(
							Query.Or(
								Query.Matches(Department.Keys.NAME + "_sort", (BsonRegularExpression)escapedSearchPattern),
								Query.Matches(Department.Keys.DESCRIPTION, (BsonRegularExpression)escapedSearchPattern)
							),
							Query.Or(
								Query.EQ(Department.Keys.USE_QUOTA, BsonBoolean.False),
								Query.NotExists(Department.Keys.USE_QUOTA)
							)
						));
						break;
				}
			}

			// Field names not handled by the switch add nothing to the combined query.
			return queryCombiner.CombinedQuery;
		}

		public MongoDB.Driver.Builders.SortByBuilder CreateSortByBuilder()
		{
			SortByBuilder sort = new SortByBuilder();
			// Uses the same ordering as GetAll: name_sort first, then name.
			sort.Ascending(Department.Keys.NAME + "_sort", Department.Keys.NAME);
			return sort;
		}

		public MongoDB.Driver.Builders.FieldsBuilder CreateFieldsBuilder()
		{
			// Fetches only name, description and use_quota for list rows; MongoDB also returns _id
			// unless it is excluded.
			return new MongoDB.Driver.Builders.FieldsBuilder()
				.Include(Department.Keys.NAME, Department.Keys.DESCRIPTION, Department.Keys.USE_QUOTA);
		}

		public long GetMaxCount(IMongoQuery query)
		{
			// Counts the same departments that GetEntries pages through; a null query counts all
			// of them.
			return GetTotalCount(query);
		}

		public IList<ComplexListItem> GetEntries(IMongoQuery query,
			FieldsBuilder fields, SortByBuilder sort, int skip, int limit)
		{
			// Passes paging through to GetDepartmentsForQuery, where a limit of zero or less means
			// no limit.
			return GetDepartmentsForQuery(query, fields, sort, skip, limit);
		}
		#endregion
		#endregion
	}
}
