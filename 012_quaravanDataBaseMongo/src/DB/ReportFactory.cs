/*
 * Stores report templates as documents in the MongoDB "report" collection and hands them out as
 * IReport objects that read and write those documents directly. The nested Report class keeps the
 * three group-by slots compact and free of duplicates, and it builds its filter view over a nested
 * "filter" subdocument only when first asked. Each query, insert and delete opens a new
 * MongoDbClient. FindOne wraps any match in a Report, and Save inserts a document only when no
 * report with the same name is stored, otherwise returning the stored one. A static constructor
 * builds the built-in templates once per process, and CreateDefaults and CreateTransactionReport
 * pass them through Save, so calling them again adds nothing new.
 */
namespace quaravan.DataBase.Mongo.DB {
    using System;
    using System.Collections.Generic;

    using quaravan.Core.App;
    using quaravan.Core.DB;
    using quaravan.DataBase.Mongo;
    using quaravan.DataBase.Mongo.DB.NestedBson;
    using quaravan.ToolBox.Misc;

    using MongoDB.Bson;
    using MongoDB.Driver;
    using MongoDB.Driver.Builders;

    /// <summary>
    /// Holds no instance fields: every call reads or writes the collection afresh, and the only
    /// shared state is the static template documents. Any ReportFactory instance therefore behaves
    /// the same as any other.
    /// </summary>
    public sealed class ReportFactory : IReportFactory {
        /// <summary>
        /// Used for every collection lookup below and also passed to the Report base constructor,
        /// so each wrapped document carries the collection it belongs to.
        /// </summary>
        internal static readonly string CollectionName = "report";

        /// <summary>
        /// Wraps one report document. Getters parse values out of the document with defaults, and
        /// setters write plain strings or booleans back into it. Nothing here stores changes; Save
        /// below only inserts new documents and never updates an existing one.
        /// </summary>
        private sealed class Report : DBBson, IReport {

            /// <summary>
            /// Field names inside a report document. The static templates and ContainsInGroup use
            /// the same names as string literals, so renaming a constant here without changing
            /// those literals would split the data across two keys.
            /// </summary>
            internal struct Keys {
                internal const string NAME = "name";
                internal const string CATEGORY = "category";
                internal const string GROUPBY1 = "groupby1";
                internal const string GROUPBY2 = "groupby2";
                internal const string GROUPBY3 = "groupby3";
                internal const string SORTBY = "sort_by";
                internal const string SORTTYPE = "sort_type";
                internal const string DETAILED = "detailed";
                internal const string IS_ECO = "is_eco";
                internal const string IS_BALANCE = "is_balance";
                internal const string FILTER = "filter";
                /// <summary>
                /// Set to DateTime.Now by Create, DeepCopy and the template builder. Reports expose
                /// it read-only.
                /// </summary>
                internal const string CREATED = "created";
                /// <summary>
                /// GetAll sorts on this value first. Built-in templates use blocks of 100 per
                /// category, and Create and DeepCopy use 9999, so user-made reports sort after all
                /// templates.
                /// </summary>
                internal const string ORDER = "order";
            }

            /// <summary>
            /// Cached filter view, created by the Filter getter on first use and cleared by
            /// ReportFilterBson.ResetCachedFilter.
            /// </summary>
            private ReportFilterBson filter;

            /// <summary>
            /// Accepts any document, whether freshly inserted or loaded by FindOne. It only adds a
            /// missing filter subdocument, which means loading a report can change the in-memory
            /// document even though nothing is written back.
            /// </summary>
            internal Report (BsonDocument reportBson) : base (reportBson, CollectionName) {
                // The filter view is built over this key, so it must exist as a subdocument before
                // any Filter access. Templates and Create never set it, so every report made from
                // them gets an empty one here.
                if (!bson.Contains(Report.Keys.FILTER)) {
                    bson.Add (Report.Keys.FILTER, new BsonDocument ());
                }
            }

            /// <summary>
            /// Plain string value stored under "name". Save uses it as the identity for deciding
            /// whether a report already exists. The setter leaves name_sort, which Create and
            /// DeepCopy derive from the name, as it was.
            /// </summary>
            public string Name {
                get {
                    return GetAsString(Keys.NAME);
                }
                set {
                    SetString(Keys.NAME, value);
                }
            }

            /// <summary>
            /// Read-only. ReportCategory.Custom is passed to EnumUtil.Parse as the default for a
            /// missing or unrecognised stored string. Create and DeepCopy are the only places here
            /// that set a category on user reports, and both force Custom.
            /// </summary>
            public ReportCategory Category {
                get {
                    return EnumUtil.Parse<ReportCategory>(GetAsString(Keys.CATEGORY), ReportCategory.Custom);
                }
            }

            /// <summary>
            /// First group-by slot. The getter passes ReportField.Unused as the parse default. The
            /// setter does not write this slot alone; it rebuilds all three slots through
            /// SetGroupByFields, so setting one slot can shift the others.
            /// </summary>
            public ReportField GroupByFirst {
                get {
                    return EnumUtil.Parse<ReportField>(GetAsString (Keys.GROUPBY1), ReportField.Unused);
                }
                set {
                    SetGroupByFields (value, 0);
                }
            }

            /// <summary>
            /// Second slot. Writing here can move the value into the first slot if that slot is
            /// Unused, because SetGroupByFields packs used fields to the front.
            /// </summary>
            public ReportField GroupBySecond {
                get {
                    return EnumUtil.Parse<ReportField>(GetAsString(Keys.GROUPBY2), ReportField.Unused);
                }
                set {
                    SetGroupByFields (value, 1);
                }
            }

            /// <summary>
            /// Third slot, with the same packing and de-duplication as the other two when set.
            /// </summary>
            public ReportField GroupByThird {
                get {
                    return EnumUtil.Parse<ReportField>(GetAsString(Keys.GROUPBY3), ReportField.Unused);
                }
                set {
                    SetGroupByFields (value, 2);
                }
            }

            /// <summary>
            /// Puts newfield at the given slot, then rewrites all three slots as a packed,
            /// duplicate-free list. Example: slots [Username, Device, Unused] with Device set at
            /// position 0 become [Device, Device, Unused]; de-duplication leaves [Device]; padding
            /// gives [Device, Unused, Unused]. Setting Unused at position 0 of [Username, Device,
            /// Unused] yields [Device, Unused, Unused].
            /// </summary>
            private void SetGroupByFields(ReportField newfield, int position) {
                // Current values are read through the getters, so a stored string that does not
                // parse comes back as Unused. It is then dropped and overwritten by the rewrite
                // below.
                var fields = new List<ReportField> {GroupByFirst, GroupBySecond, GroupByThird};
                // An out-of-range position skips the replacement but still falls through to the
                // rewrite. The slots are then only normalised, with nothing changed.
                if (fields.Count > position && position >= 0) {
                    fields[position] = newfield;
                }

                var uniquefields = new List<ReportField>();
                foreach (var item in fields) {
                    if (item != ReportField.Unused) {
                        // Project is kept only when ProVersion is set or the product name check
                        // matches. Otherwise it is silently removed from every slot, including
                        // slots the caller did not touch. Example: [Username, Project, Unused] on
                        // a non-Pro install becomes [Username, Unused, Unused] after any group-by
                        // set.
                        if (Installation.ProVersion || item != ReportField.Project || ApplicationInfo.Product.Name == "MOPS") {
                            // Keeps the first occurrence, so the earlier slot wins when the same
                            // field appears twice.
                            if (!uniquefields.Contains(item)) {
                                uniquefields.Add (item);
                            }
                        }
                    }
                }

                // Pads with Unused until three entries exist. The fixed indexes 0, 1 and 2 below
                // rely on this.
                for (int i = uniquefields.Count; i < fields.Count; i++) {
                    uniquefields.Add (ReportField.Unused);
                }

                // All three keys are written on every call, even when only one value changed, so
                // the stored slots always mirror the normalised list.
                SetString(Keys.GROUPBY1, uniquefields[0].ToString());
                SetString(Keys.GROUPBY2, uniquefields[1].ToString());
                SetString(Keys.GROUPBY3, uniquefields[2].ToString());
            }

            /// <summary>
            /// Kept as a raw string, not parsed as an enum. Detailed templates never set sort_by,
            /// so what this returns for them is whatever GetAsString yields for a missing key. The
            /// setter calls ToString on value, so passing null throws a NullReferenceException.
            /// </summary>
            public string SortBy {
                get {
                    return GetAsString(Keys.SORTBY);
                }
                set {
                    SetString(Keys.SORTBY, value.ToString());
                }
            }

            /// <summary>
            /// ReportSortDirection.Asc is the parse default. Most detailed templates and the
            /// balance template store no sort_type and read back as Asc.
            /// </summary>
            public ReportSortDirection SortType {
                get {
                    return EnumUtil.Parse<ReportSortDirection>(GetAsString(Keys.SORTTYPE), ReportSortDirection.Asc);
                }
                set {
                    SetString(Keys.SORTTYPE, value.ToString());
                }
            }

            /// <summary>
            /// False is the default when the key is absent. Create always writes it, and every
            /// template sets it explicitly.
            /// </summary>
            public bool Detailed {
                get {
                    return GetAsBool(Keys.DETAILED, false);
                }
                set {
                    SetBool(Keys.DETAILED, value);
                }
            }

            /// <summary>
            /// Only the eco template sets is_eco. Other reports read false from the default unless
            /// DeepCopy or the setter wrote the key.
            /// </summary>
            public bool isEco {
                get {
                    return GetAsBool(Keys.IS_ECO, false);
                }
                set {
                    SetBool(Keys.IS_ECO, value);
                }
            }

            /// <summary>
            /// Only the balance template sets is_balance true. It defaults to false like the other
            /// flags.
            /// </summary>
            public bool isBalance {
                get {
                    return GetAsBool(Keys.IS_BALANCE, false);
                }
                set {
                    SetBool(Keys.IS_BALANCE, value);
                }
            }

            /// <summary>
            /// Read-only. For built-in templates this is the moment the static constructor ran, not
            /// when Save inserted the document.
            /// </summary>
            public DateTime Created {
                get {
                    return GetAsDateTime(Keys.CREATED);
                }
            }

            /// <summary>
            /// Builds the filter view on first access and returns the same instance afterwards,
            /// until ResetCachedFilter sets the field back to null and the next access builds a
            /// fresh one over the current filter subdocument.
            /// </summary>
            public IReportFilter Filter {
                get {
                    if (filter != null) {
                        return filter;
                    }
                    // The assignment expression both caches and returns the new instance.
                    return filter = new ReportFilterBson(this);
                }
            }

            /// <summary>
            /// Nested inside Report so it can clear the parent's private cache. Its base
            /// ReportFilter is given the parent and the "filter" key to work on.
            /// </summary>
            public sealed class ReportFilterBson : ReportFilter {
                private Report reportParent;

                /// <summary>
                /// The reference to the parent is kept only so ResetCachedFilter can reach the
                /// parent's cache field.
                /// </summary>
                public ReportFilterBson(Report parent) : base(parent, Keys.FILTER) {
                    reportParent = parent;
                }

                /// <summary>
                /// Returns the same key the constructor passed to the base class, so both agree on
                /// where the filter lives.
                /// </summary>
                public override string GetFilterKey() {
                    return Report.Keys.FILTER;
                }

                /// <summary>
                /// Drops the parent's cached view. This instance stays usable by anyone still
                /// holding it, but Filter will hand out a new one next time.
                /// </summary>
                public override void ResetCachedFilter() {
                    reportParent.filter = null;
                }
            }

            /// <summary>
            /// Returns an independent deep clone of the whole report document with its id removed,
            /// so inserting it creates a new record. Later edits to the clone do not touch this
            /// report's document.
            /// </summary>
            public BsonDocument DeepCopyBsonWithoutID() {
                var copy = bson.DeepClone().AsBsonDocument;
                // _ID comes from the base class. Removing it lets the database assign a new id on
                // insert instead of clashing with the source record.
                if (copy.Contains(_ID)) {
                    copy.Remove(_ID);
                }

                return copy;
            }
        }

        /// <summary>
        /// Runs a single-document query against the report collection with a fresh client and the
        /// database returned for a null name. FindOneAs returns null when nothing matches, which
        /// this method passes on as null rather than throwing.
        /// </summary>
        private IReport FindOne (IMongoQuery query) {
            BsonDocument originalReport = new MongoDbClient().GetDatabase(null).GetCollection(CollectionName).FindOneAs<BsonDocument>(query);
            if (originalReport != null) {
                return new Report(originalReport);
            }
            return null;
        }

        /// <summary>
        /// Returns null without querying when the OID is null or reports itself as null. Otherwise
        /// it matches on the document id after converting through ToBoid.
        /// </summary>
        public IReport FindByOID (OID oid) {
            if (oid != null && !oid.IsNull) {
                return this.FindOne(Query.EQ ("_id", oid.ToBoid()));
            }
            return null;
        }

        /// <summary>
        /// Exact match on the stored name field. name_sort is not consulted, so lookups are
        /// case-sensitive. Save relies on this method for its existence check.
        /// </summary>
        public IReport FindOneByName (string name) {
            return this.FindOne(Query.EQ ("name", name));
        }

        /// <summary>
        /// Reports whether the second or third group-by slot holds exactly text. The first slot is
        /// not checked. Each value is compared with text as a BSON value, so only a string equal to
        /// text matches. Because &amp;&amp; binds tighter than ||, each Contains guards its own
        /// comparison.
        /// </summary>
        public bool ContainsInGroup(BsonDocument doc, string text) {
            if (
                doc.Contains("groupby2") && doc ["groupby2"] == text ||
                doc.Contains("groupby3") && doc ["groupby3"] == text) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads every report sorted by order then name and filters them by product. One product
        /// drops reports with Project or RecordType in slots two or three and those in the Eco or
        /// Transaction category. Pro or the named product get everything. All others lose any
        /// report with Project in any slot. The result is an empty list, never null, when nothing
        /// is stored.
        /// </summary>
        public List<IReport> GetAll () {
            var result = new List<IReport>();
            var cursor = new MongoDbClient().GetDatabase(null).GetCollection(CollectionName).FindAllAs<BsonDocument>();
            // The sort is set on the cursor before iterating, which is when the query runs.
            // Built-in templates (order 100 to 800) come first, then user reports at 9999 in name
            // order.
            cursor.SetSortOrder(SortBy.Ascending("order").Ascending("name"));
            // This branch is checked first, so it applies even on a Pro install.
            if (Application.CSProduct == CSProduct.TALLEZO) {
                foreach (var doc in cursor) {
                    // Uses ContainsInGroup, which skips the first slot. A report whose first slot
                    // is Project (such as project.summary) passes this test, while
                    // user.project.summary is removed because Project sits in slot two.
                    if (!ContainsInGroup(doc, ReportField.Project.ToString()) &&
                            !ContainsInGroup(doc, ReportField.RecordType.ToString()) &&
                            doc ["category"].ToString() != ReportCategory.Eco.ToString() &&
                            doc ["category"].ToString() != ReportCategory.Transaction.ToString()) {
                        result.Add(new Report(doc));
                    }
                }
            }
            else if (Installation.ProVersion || ApplicationInfo.Product.Name == "MOPS") {
                // No filtering at all: every stored report is wrapped and returned.
                foreach (var doc in cursor) {
                    result.Add (new Report(doc));
                }
            } else {
                foreach (var doc in cursor) {
                    // Unlike ContainsInGroup, this branch checks all three slots, so any report
                    // grouped by Project in any position is hidden.
                    if (doc.Contains("groupby1") && doc ["groupby1"] == ReportField.Project.ToString()) {
                        continue;
                    }
                    if (doc.Contains("groupby2") && doc ["groupby2"] == ReportField.Project.ToString()) {
                        continue;
                    }
                    if (doc.Contains("groupby3") && doc ["groupby3"] == ReportField.Project.ToString()) {
                        continue;
                    }
                    result.Add (new Report(doc));
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a fresh custom report with all group-by slots Unused and hands it to Save. If a
        /// report with the same name already exists, that existing report is returned unchanged and
        /// isDetailed is ignored.
        /// </summary>
        public IReport Create (string name, bool isDetailed) {
            if (!string.IsNullOrEmpty(name)) {
                var report = new BsonDocument();
                report [Report.Keys.NAME] = name;
                // Lower-cased copy of the name, written alongside it. This class neither sorts nor
                // queries on it.
                report ["name_sort"] = name.ToLowerInvariant();
                report [Report.Keys.CATEGORY] = ReportCategory.Custom.ToString();
                report [Report.Keys.DETAILED] = isDetailed;
                report [Report.Keys.GROUPBY1] = ReportField.Unused.ToString();
                report [Report.Keys.GROUPBY2] = ReportField.Unused.ToString();
                report [Report.Keys.GROUPBY3] = ReportField.Unused.ToString();
                // Places user reports after all built-in templates in GetAll's ordering.
                report [Report.Keys.ORDER] = 9999;
                report [Report.Keys.CREATED]= DateTime.Now;
                // Save performs the name check and insert, so the returned report wraps either
                // this new document or the stored one with that name.
                return Save(report);
            }

            // Both null and empty names end here. A name made only of spaces passes the check
            // above and is stored.
            throw new Exception("empty name for report template is not allowed");
        }

        /// <summary>
        /// Saves only the transaction template. Like CreateDefaults, it returns the existing report
        /// when one with the name "transaction.summary" is already stored.
        /// </summary>
        public IReport CreateTransactionReport () {
            return Save(transactionReport);
        }

        // deletes all reports in the oids list
        public long Delete(List<OID> oids) {
            // Removes every document whose id is in the list, in a single call. Acknowledged write
            // concern makes the server report the outcome, so result carries Ok, an error message
            // and the count removed.
            WriteConcernResult result =
                new MongoDbClient().GetDatabase(null).GetCollection(CollectionName)
                    .Remove(Query.In("_id", new BsonArray(oids)), WriteConcern.Acknowledged);

            // On failure the error is logged to the system log and rethrown as MongoException, so
            // callers never get a count for a failed remove.
            if (!result.Ok) {
                Log.Logger.System().Error(null, new object[] { "Error: " + result.ErrorMessage });
                throw new MongoException(result.ErrorMessage);
            }

            // Logs the number of ids requested, which can differ from the number actually removed
            // if some ids matched nothing.
            Log.Logger.General().Info(null, "{0} reports deleted", oids.Count);

            // Actual count removed, for example 2 when three ids were given and one no longer
            // existed.
            return result.DocumentsAffected;
        }

        /// <summary>
        /// Copies every setting of report into a new custom report named name. The cast throws
        /// InvalidCastException for any IReport not created by this factory. As with Create, if
        /// name is already in use, Save returns that stored report and the copy is discarded.
        /// </summary>
        public IReport DeepCopy (IReport report, string name) {
            // The clone already carries group-bys, sort, detailed flag and the filter subdocument,
            // so only identity and placement fields are overwritten below.
            var document = ((Report)report).DeepCopyBsonWithoutID();
            document.Set(Report.Keys.NAME, name);
            // name.ToLowerInvariant throws NullReferenceException when name is null. The Set call
            // above would already have stored the null.
            document.Set("name_sort", name.ToLowerInvariant());
            // Copies of built-in templates become Custom, so Category no longer reports the
            // template's category.
            document.Set(Report.Keys.CATEGORY, ReportCategory.Custom.ToString());
            // Same order value as Create, so copies sort with user reports.
            document.Set(Report.Keys.ORDER, 9999);
            document.Set(Report.Keys.CREATED, DateTime.Now);

            // Writes the flags explicitly from the source's getters. A source without the keys
            // still gets is_eco and is_balance stored as false in the copy.
            document.Set(Report.Keys.IS_ECO, report.isEco);
            document.Set(Report.Keys.IS_BALANCE, report.isBalance);

            return Save(document);
        }

        /// <summary>
        /// Built-in template documents, one pair of summary and detailed per grouping. They are
        /// filled once by the static constructor and inserted by CreateDefaults.
        /// </summary>
        static BsonDocument userSummaryReport;
        static BsonDocument userDetailedReport;

        static BsonDocument userDeviceSummaryReport;
        static BsonDocument userDeviceDetailedReport;

        static BsonDocument userProjectSummaryReport;
        static BsonDocument userProjectDetailedReport;

        static BsonDocument userRecordTypeSummaryReport;
        static BsonDocument userRecordTypeDetailedReport;

        static BsonDocument userJobColorTypeSummaryReport;
        static BsonDocument userJobColorTypeDetailedReport;

        static BsonDocument departmentSummaryReport;
        static BsonDocument departmentDetailedReport;

        static BsonDocument departmentUserSummaryReport;
        static BsonDocument departmentUserDetailedReport;

        static BsonDocument departmentDeviceSummaryReport;
        static BsonDocument departmentDeviceDetailedReport;

        static BsonDocument departmentProjectSummaryReport;
        static BsonDocument departmentProjectDetailedReport;

        static BsonDocument departmentRecordTypeSummaryReport;
        static BsonDocument departmentRecordTypeDetailedReport;

        static BsonDocument departmentJobColorTypeSummaryReport;
        static BsonDocument departmentJobColorTypeDetailedReport;

        static BsonDocument deviceSummaryReport;
        static BsonDocument deviceDetailedReport;

        static BsonDocument deviceUserSummaryReport;
        static BsonDocument deviceUserDetailedReport;

        /// <summary>
        /// These fields hold the "device.department" templates, which group by Device then
        /// Department.
        /// </summary>
        static BsonDocument deviceDeviceSummaryReport;
        static BsonDocument deviceDeviceDetailedReport;

        static BsonDocument deviceProjectSummaryReport;
        static BsonDocument deviceProjectDetailedReport;

        static BsonDocument deviceRecordTypeSummaryReport;
        static BsonDocument deviceRecordTypeDetailedReport;

        static BsonDocument deviceJobColorTypeSummaryReport;
        static BsonDocument deviceJobColorTypeDetailedReport;

        static BsonDocument projectSummaryReport;
        static BsonDocument projectDetailedReport;

        static BsonDocument projectUserSummaryReport;
        static BsonDocument projectUserDetailedReport;

        /// <summary>
        /// Holds the "project.department" templates, which group by Project then Department.
        /// </summary>
        static BsonDocument projectDeviceSummaryReport;
        static BsonDocument projectDeviceDetailedReport;

        /// <summary>
        /// Holds the "project.device" templates, which group by Project then Device.
        /// </summary>
        static BsonDocument projectProjectSummaryReport;
        static BsonDocument projectProjectDetailedReport;

        static BsonDocument projectRecordTypeSummaryReport;
        static BsonDocument projectRecordTypeDetailedReport;

        static BsonDocument projectJobColorTypeSummaryReport;
        static BsonDocument projectJobColorTypeDetailedReport;

        /// <summary>
        /// Single templates for the protocol, eco, transaction and balance categories. Protocol,
        /// eco and transaction use no group-by slots.
        /// </summary>
        static BsonDocument protocolDetailedReport;
        static BsonDocument ecoSummaryReport;
        static BsonDocument transactionReport;
        static BsonDocument balanceReport;

        /// <summary>
        /// Runs once before first use of ReportFactory, so every template shares the same created
        /// timestamp. Keys are written as literals that must stay equal to the Report.Keys
        /// constants. Summary templates carry sort_by and sort_type; most detailed templates leave
        /// them out and fall back to the getter defaults.
        /// </summary>
        static ReportFactory() {
            // User category, orders 100 to 109. Each summary takes an even number and its detailed
            // partner the next odd one.
            userSummaryReport = new BsonDocument ();
            userSummaryReport.Add ("name", "user.summary");
            userSummaryReport.Add ("category", ReportCategory.User.ToString());
            userSummaryReport.Add ("groupby1", ReportField.Username.ToString());
            userSummaryReport.Add ("groupby2", ReportField.Unused.ToString());
            userSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            userSummaryReport.Add ("detailed", false);
            userSummaryReport.Add ("sort_by", ReportField.Username.ToString());
            userSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            userSummaryReport.Add ("order", 100);
            userSummaryReport.Add ("created", DateTime.Now);

            // Detailed variant: no sort_by or sort_type, so SortType reads as Asc.
            userDetailedReport = new BsonDocument ();
            userDetailedReport.Add ("name", "user.detailed");
            userDetailedReport.Add ("category", ReportCategory.User.ToString ());
            userDetailedReport.Add ("groupby1", ReportField.Username.ToString());
            userDetailedReport.Add ("groupby2", ReportField.Unused.ToString());
            userDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            userDetailedReport.Add ("detailed", true);
            userDetailedReport.Add ("order", 101);
            userDetailedReport.Add ("created", DateTime.Now);

            userDeviceSummaryReport = new BsonDocument();
            userDeviceSummaryReport.Add ("name", "user.device.summary");
            userDeviceSummaryReport.Add ("category", ReportCategory.User.ToString());
            userDeviceSummaryReport.Add ("groupby1", ReportField.Username.ToString());
            userDeviceSummaryReport.Add ("groupby2", ReportField.Device.ToString());
            userDeviceSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            userDeviceSummaryReport.Add ("sort_by", ReportField.Username.ToString());
            userDeviceSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            userDeviceSummaryReport.Add ("detailed", false);
            userDeviceSummaryReport.Add ("order", 102);
            userDeviceSummaryReport.Add ("created", DateTime.Now);

            userDeviceDetailedReport = new BsonDocument ();
            userDeviceDetailedReport.Add ("name", "user.device.detailed");
            userDeviceDetailedReport.Add ("category", ReportCategory.User.ToString ());
            userDeviceDetailedReport.Add ("groupby1", ReportField.Username.ToString());
            userDeviceDetailedReport.Add ("groupby2", ReportField.Device.ToString());
            userDeviceDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            userDeviceDetailedReport.Add ("detailed", true);
            userDeviceDetailedReport.Add ("order", 103);
            userDeviceDetailedReport.Add ("created", DateTime.Now);

            // Groups by Project in slot two. CreateDefaults inserts it only in the gated block,
            // and some GetAll branches hide it.
            userProjectSummaryReport = new BsonDocument();
            userProjectSummaryReport.Add ("name", "user.project.summary");
            userProjectSummaryReport.Add ("category", ReportCategory.User.ToString());
            userProjectSummaryReport.Add ("groupby1", ReportField.Username.ToString());
            userProjectSummaryReport.Add ("groupby2", ReportField.Project.ToString());
            userProjectSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            userProjectSummaryReport.Add ("sort_by", ReportField.Username.ToString());
            userProjectSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            userProjectSummaryReport.Add ("detailed", false);
            userProjectSummaryReport.Add ("order", 104);
            userProjectSummaryReport.Add ("created", DateTime.Now);

            userProjectDetailedReport = new BsonDocument ();
            userProjectDetailedReport.Add ("name", "user.project.detailed");
            userProjectDetailedReport.Add ("category", ReportCategory.User.ToString ());
            userProjectDetailedReport.Add ("groupby1", ReportField.Username.ToString());
            userProjectDetailedReport.Add ("groupby2", ReportField.Project.ToString());
            userProjectDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            userProjectDetailedReport.Add ("detailed", true);
            userProjectDetailedReport.Add ("order", 105);
            userProjectDetailedReport.Add ("created", DateTime.Now);

            // Second slot is RecordType. The first GetAll branch hides reports with RecordType in
            // slot two or three.
            userRecordTypeSummaryReport = new BsonDocument();
            userRecordTypeSummaryReport.Add ("name", "user.rectype.summary");
            userRecordTypeSummaryReport.Add ("category", ReportCategory.User.ToString());
            userRecordTypeSummaryReport.Add ("groupby1", ReportField.Username.ToString());
            userRecordTypeSummaryReport.Add ("groupby2", ReportField.RecordType.ToString());
            userRecordTypeSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            userRecordTypeSummaryReport.Add ("sort_by", ReportField.Username.ToString());
            userRecordTypeSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            userRecordTypeSummaryReport.Add ("detailed", false);
            userRecordTypeSummaryReport.Add ("order", 106);
            userRecordTypeSummaryReport.Add ("created", DateTime.Now);

            userRecordTypeDetailedReport = new BsonDocument ();
            userRecordTypeDetailedReport.Add ("name", "user.rectype.detailed");
            userRecordTypeDetailedReport.Add ("category", ReportCategory.User.ToString ());
            userRecordTypeDetailedReport.Add ("groupby1", ReportField.Username.ToString());
            userRecordTypeDetailedReport.Add ("groupby2", ReportField.RecordType.ToString());
            userRecordTypeDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            userRecordTypeDetailedReport.Add ("detailed", true);
            userRecordTypeDetailedReport.Add ("order", 107);
            userRecordTypeDetailedReport.Add ("created", DateTime.Now);

            // Second slot is JobColorType, which no GetAll branch filters out.
            userJobColorTypeSummaryReport = new BsonDocument();
            userJobColorTypeSummaryReport.Add ("name", "user.job.color.summary");
            userJobColorTypeSummaryReport.Add ("category", ReportCategory.User.ToString());
            userJobColorTypeSummaryReport.Add ("groupby1", ReportField.Username.ToString());
            userJobColorTypeSummaryReport.Add ("groupby2", ReportField.JobColorType.ToString());
            userJobColorTypeSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            userJobColorTypeSummaryReport.Add ("sort_by", ReportField.Username.ToString());
            userJobColorTypeSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            userJobColorTypeSummaryReport.Add ("detailed", false);
            userJobColorTypeSummaryReport.Add ("order", 108);
            userJobColorTypeSummaryReport.Add ("created", DateTime.Now);

            userJobColorTypeDetailedReport = new BsonDocument ();
            userJobColorTypeDetailedReport.Add ("name", "user.job.color.detailed");
            userJobColorTypeDetailedReport.Add ("category", ReportCategory.User.ToString ());
            userJobColorTypeDetailedReport.Add ("groupby1", ReportField.Username.ToString());
            userJobColorTypeDetailedReport.Add ("groupby2", ReportField.JobColorType.ToString());
            userJobColorTypeDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            userJobColorTypeDetailedReport.Add ("detailed", true);
            userJobColorTypeDetailedReport.Add ("order", 109);
            userJobColorTypeDetailedReport.Add ("created", DateTime.Now);

            // Department category, orders 200 to 211, with Department as the first slot.
            departmentSummaryReport = new BsonDocument ();
            departmentSummaryReport.Add ("name", "department.summary");
            departmentSummaryReport.Add ("category", ReportCategory.Department.ToString());
            departmentSummaryReport.Add ("groupby1", ReportField.Department.ToString());
            departmentSummaryReport.Add ("groupby2", ReportField.Unused.ToString());
            departmentSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            departmentSummaryReport.Add ("sort_by", ReportField.Department.ToString());
            departmentSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            departmentSummaryReport.Add ("detailed", false);
            departmentSummaryReport.Add ("order", 200);
            departmentSummaryReport.Add ("created", DateTime.Now);

            departmentDetailedReport = new BsonDocument ();
            departmentDetailedReport.Add ("name", "department.detailed");
            departmentDetailedReport.Add ("category", ReportCategory.Department.ToString ());
            departmentDetailedReport.Add ("groupby1", ReportField.Department.ToString());
            departmentDetailedReport.Add ("groupby2", ReportField.Unused.ToString());
            departmentDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            departmentDetailedReport.Add ("detailed", true);
            departmentDetailedReport.Add ("order", 201);
            departmentDetailedReport.Add ("created", DateTime.Now);

            // Department then Username. sort_by stays on the first group field, as in every
            // summary template.
            departmentUserSummaryReport = new BsonDocument ();
            departmentUserSummaryReport.Add ("name", "department.user.summary");
            departmentUserSummaryReport.Add ("category", ReportCategory.Department.ToString());
            departmentUserSummaryReport.Add ("groupby1", ReportField.Department.ToString());
            departmentUserSummaryReport.Add ("groupby2", ReportField.Username.ToString());
            departmentUserSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            departmentUserSummaryReport.Add ("sort_by", ReportField.Department.ToString());
            departmentUserSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            departmentUserSummaryReport.Add ("detailed", false);
            departmentUserSummaryReport.Add ("order", 202);
            departmentUserSummaryReport.Add ("created", DateTime.Now);

            departmentUserDetailedReport = new BsonDocument ();
            departmentUserDetailedReport.Add ("name", "department.user.detailed");
            departmentUserDetailedReport.Add ("category", ReportCategory.Department.ToString ());
            departmentUserDetailedReport.Add ("groupby1", ReportField.Department.ToString());
            departmentUserDetailedReport.Add ("groupby2", ReportField.Username.ToString());
            departmentUserDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            departmentUserDetailedReport.Add ("detailed", true);
            departmentUserDetailedReport.Add ("order", 203);
            departmentUserDetailedReport.Add ("created", DateTime.Now);

            departmentDeviceSummaryReport = new BsonDocument ();
            departmentDeviceSummaryReport.Add ("name", "department.device.summary");
            departmentDeviceSummaryReport.Add ("category", ReportCategory.Department.ToString ());
            departmentDeviceSummaryReport.Add ("groupby1", ReportField.Department.ToString());
            departmentDeviceSummaryReport.Add ("groupby2", ReportField.Device.ToString());
            departmentDeviceSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            departmentDeviceSummaryReport.Add ("sort_by", ReportField.Department.ToString());
            departmentDeviceSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            departmentDeviceSummaryReport.Add ("detailed", false);
            departmentDeviceSummaryReport.Add ("order", 204);
            departmentDeviceSummaryReport.Add ("created", DateTime.Now);

            departmentDeviceDetailedReport = new BsonDocument ();
            departmentDeviceDetailedReport.Add ("name", "department.device.detailed");
            departmentDeviceDetailedReport.Add ("category", ReportCategory.Department.ToString ());
            departmentDeviceDetailedReport.Add ("groupby1", ReportField.Department.ToString());
            departmentDeviceDetailedReport.Add ("groupby2", ReportField.Device.ToString());
            departmentDeviceDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            departmentDeviceDetailedReport.Add ("detailed", true);
            departmentDeviceDetailedReport.Add ("order", 205);
            departmentDeviceDetailedReport.Add ("created", DateTime.Now);

            // Department then Project. It is saved only inside the gated block of CreateDefaults.
            departmentProjectSummaryReport = new BsonDocument();
            departmentProjectSummaryReport.Add ("name", "department.project.summary");
            departmentProjectSummaryReport.Add ("category", ReportCategory.Department.ToString());
            departmentProjectSummaryReport.Add ("groupby1", ReportField.Department.ToString());
            departmentProjectSummaryReport.Add ("groupby2", ReportField.Project.ToString());
            departmentProjectSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            departmentProjectSummaryReport.Add ("sort_by", ReportField.Department.ToString());
            departmentProjectSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            departmentProjectSummaryReport.Add ("detailed", false);
            departmentProjectSummaryReport.Add ("order", 206);
            departmentProjectSummaryReport.Add ("created", DateTime.Now);

            departmentProjectDetailedReport = new BsonDocument ();
            departmentProjectDetailedReport.Add ("name", "department.project.detailed");
            departmentProjectDetailedReport.Add ("category", ReportCategory.Department.ToString ());
            departmentProjectDetailedReport.Add ("groupby1", ReportField.Department.ToString());
            departmentProjectDetailedReport.Add ("groupby2", ReportField.Project.ToString());
            departmentProjectDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            departmentProjectDetailedReport.Add ("detailed", true);
            departmentProjectDetailedReport.Add ("order", 207);
            departmentProjectDetailedReport.Add ("created", DateTime.Now);

            departmentRecordTypeSummaryReport = new BsonDocument();
            departmentRecordTypeSummaryReport.Add ("name", "department.rectype.summary");
            departmentRecordTypeSummaryReport.Add ("category", ReportCategory.Department.ToString());
            departmentRecordTypeSummaryReport.Add ("groupby1", ReportField.Department.ToString());
            departmentRecordTypeSummaryReport.Add ("groupby2", ReportField.RecordType.ToString());
            departmentRecordTypeSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            departmentRecordTypeSummaryReport.Add ("sort_by", ReportField.Department.ToString());
            departmentRecordTypeSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            departmentRecordTypeSummaryReport.Add ("detailed", false);
            departmentRecordTypeSummaryReport.Add ("order", 208);
            departmentRecordTypeSummaryReport.Add ("created", DateTime.Now);

            departmentRecordTypeDetailedReport = new BsonDocument ();
            departmentRecordTypeDetailedReport.Add ("name", "department.rectype.detailed");
            departmentRecordTypeDetailedReport.Add ("category", ReportCategory.Department.ToString ());
            departmentRecordTypeDetailedReport.Add ("groupby1", ReportField.Department.ToString());
            departmentRecordTypeDetailedReport.Add ("groupby2", ReportField.RecordType.ToString());
            departmentRecordTypeDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            departmentRecordTypeDetailedReport.Add ("detailed", true);
            departmentRecordTypeDetailedReport.Add ("order", 209);
            departmentRecordTypeDetailedReport.Add ("created", DateTime.Now);

            departmentJobColorTypeSummaryReport = new BsonDocument();
            departmentJobColorTypeSummaryReport.Add ("name", "department.job.color.summary");
            departmentJobColorTypeSummaryReport.Add ("category", ReportCategory.Department.ToString());
            departmentJobColorTypeSummaryReport.Add ("groupby1", ReportField.Department.ToString());
            departmentJobColorTypeSummaryReport.Add ("groupby2", ReportField.JobColorType.ToString());
            departmentJobColorTypeSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            departmentJobColorTypeSummaryReport.Add ("sort_by", ReportField.Department.ToString());
            departmentJobColorTypeSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            departmentJobColorTypeSummaryReport.Add ("detailed", false);
            departmentJobColorTypeSummaryReport.Add ("order", 210);
            departmentJobColorTypeSummaryReport.Add ("created", DateTime.Now);

            departmentJobColorTypeDetailedReport = new BsonDocument ();
            departmentJobColorTypeDetailedReport.Add ("name", "department.job.color.detailed");
            departmentJobColorTypeDetailedReport.Add ("category", ReportCategory.Department.ToString ());
            departmentJobColorTypeDetailedReport.Add ("groupby1", ReportField.Department.ToString());
            departmentJobColorTypeDetailedReport.Add ("groupby2", ReportField.JobColorType.ToString());
            departmentJobColorTypeDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            departmentJobColorTypeDetailedReport.Add ("detailed", true);
            departmentJobColorTypeDetailedReport.Add ("order", 211);
            departmentJobColorTypeDetailedReport.Add ("created", DateTime.Now);

            // Device category, orders 300 to 311, with Device as the first slot.
            deviceSummaryReport = new BsonDocument ();
            deviceSummaryReport.Add ("name", "device.summary");
            deviceSummaryReport.Add ("category", ReportCategory.Device.ToString());
            deviceSummaryReport.Add ("groupby1", ReportField.Device.ToString());
            deviceSummaryReport.Add ("groupby2", ReportField.Unused.ToString());
            deviceSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            deviceSummaryReport.Add ("sort_by", ReportField.Device.ToString());
            deviceSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            deviceSummaryReport.Add ("detailed", false);
            deviceSummaryReport.Add ("order", 300);
            deviceSummaryReport.Add ("created", DateTime.Now);

            deviceDetailedReport = new BsonDocument ();
            deviceDetailedReport.Add ("name", "device.detailed");
            deviceDetailedReport.Add ("category", ReportCategory.Device.ToString ());
            deviceDetailedReport.Add ("groupby1", ReportField.Device.ToString());
            deviceDetailedReport.Add ("groupby2", ReportField.Unused.ToString());
            deviceDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            deviceDetailedReport.Add ("detailed", true);
            deviceDetailedReport.Add ("order", 301);
            deviceDetailedReport.Add ("created", DateTime.Now);

            deviceUserSummaryReport = new BsonDocument ();
            deviceUserSummaryReport.Add ("name", "device.user.summary");
            deviceUserSummaryReport.Add ("category", ReportCategory.Device.ToString ());
            deviceUserSummaryReport.Add ("groupby1", ReportField.Device.ToString());
            deviceUserSummaryReport.Add ("groupby2", ReportField.Username.ToString());
            deviceUserSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            deviceUserSummaryReport.Add ("sort_by", ReportField.Device.ToString());
            deviceUserSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            deviceUserSummaryReport.Add ("detailed", false);
            deviceUserSummaryReport.Add ("order", 302);
            deviceUserSummaryReport.Add ("created", DateTime.Now);

            deviceUserDetailedReport = new BsonDocument ();
            deviceUserDetailedReport.Add ("name", "device.user.detailed");
            deviceUserDetailedReport.Add ("category", ReportCategory.Device.ToString ());
            deviceUserDetailedReport.Add ("groupby1", ReportField.Device.ToString());
            deviceUserDetailedReport.Add ("groupby2", ReportField.Username.ToString());
            deviceUserDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            deviceUserDetailedReport.Add ("detailed", true);
            deviceUserDetailedReport.Add ("order", 303);
            deviceUserDetailedReport.Add ("created", DateTime.Now);

            // The field name says device.device, but the stored name is
            // "device.department.summary" and slot two is Department. The stored values are what
            // Save and GetAll see.
            deviceDeviceSummaryReport = new BsonDocument ();
            deviceDeviceSummaryReport.Add ("name", "device.department.summary");
            deviceDeviceSummaryReport.Add ("category", ReportCategory.Device.ToString ());
            deviceDeviceSummaryReport.Add ("groupby1", ReportField.Device.ToString());
            deviceDeviceSummaryReport.Add ("groupby2", ReportField.Department.ToString());
            deviceDeviceSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            deviceDeviceSummaryReport.Add ("sort_by", ReportField.Device.ToString());
            deviceDeviceSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            deviceDeviceSummaryReport.Add ("detailed", false);
            deviceDeviceSummaryReport.Add ("order", 304);
            deviceDeviceSummaryReport.Add ("created", DateTime.Now);

            deviceDeviceDetailedReport = new BsonDocument ();
            deviceDeviceDetailedReport.Add ("name", "device.department.detailed");
            deviceDeviceDetailedReport.Add ("category", ReportCategory.Device.ToString ());
            deviceDeviceDetailedReport.Add ("groupby1", ReportField.Device.ToString());
            deviceDeviceDetailedReport.Add ("groupby2", ReportField.Department.ToString());
            deviceDeviceDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            deviceDeviceDetailedReport.Add ("detailed", true);
            deviceDeviceDetailedReport.Add ("order", 305);
            deviceDeviceDetailedReport.Add ("created", DateTime.Now);

            // Device then Project, saved only in the gated block.
            deviceProjectSummaryReport = new BsonDocument ();
            deviceProjectSummaryReport.Add ("name", "device.project.summary");
            deviceProjectSummaryReport.Add ("category", ReportCategory.Device.ToString ());
            deviceProjectSummaryReport.Add ("groupby1", ReportField.Device.ToString());
            deviceProjectSummaryReport.Add ("groupby2", ReportField.Project.ToString());
            deviceProjectSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            deviceProjectSummaryReport.Add ("sort_by", ReportField.Device.ToString());
            deviceProjectSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            deviceProjectSummaryReport.Add ("detailed", false);
            deviceProjectSummaryReport.Add ("order", 306);
            deviceProjectSummaryReport.Add ("created", DateTime.Now);

            deviceProjectDetailedReport = new BsonDocument ();
            deviceProjectDetailedReport.Add ("name", "device.project.detailed");
            deviceProjectDetailedReport.Add ("category", ReportCategory.Device.ToString ());
            deviceProjectDetailedReport.Add ("groupby1", ReportField.Device.ToString());
            deviceProjectDetailedReport.Add ("groupby2", ReportField.Project.ToString());
            deviceProjectDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            deviceProjectDetailedReport.Add ("detailed", true);
            deviceProjectDetailedReport.Add ("order", 307);
            deviceProjectDetailedReport.Add ("created", DateTime.Now);

            deviceRecordTypeSummaryReport = new BsonDocument ();
            deviceRecordTypeSummaryReport.Add ("name", "device.rectype.summary");
            deviceRecordTypeSummaryReport.Add ("category", ReportCategory.Device.ToString ());
            deviceRecordTypeSummaryReport.Add ("groupby1", ReportField.Device.ToString());
            deviceRecordTypeSummaryReport.Add ("groupby2", ReportField.RecordType.ToString());
            deviceRecordTypeSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            deviceRecordTypeSummaryReport.Add ("sort_by", ReportField.Device.ToString());
            deviceRecordTypeSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            deviceRecordTypeSummaryReport.Add ("detailed", false);
            deviceRecordTypeSummaryReport.Add ("order", 308);
            deviceRecordTypeSummaryReport.Add ("created", DateTime.Now);

            deviceRecordTypeDetailedReport = new BsonDocument ();
            deviceRecordTypeDetailedReport.Add ("name", "device.rectype.detailed");
            deviceRecordTypeDetailedReport.Add ("category", ReportCategory.Device.ToString ());
            deviceRecordTypeDetailedReport.Add ("groupby1", ReportField.Device.ToString());
            deviceRecordTypeDetailedReport.Add ("groupby2", ReportField.RecordType.ToString());
            deviceRecordTypeDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            deviceRecordTypeDetailedReport.Add ("detailed", true);
            deviceRecordTypeDetailedReport.Add ("order", 309);
            deviceRecordTypeDetailedReport.Add ("created", DateTime.Now);

            deviceJobColorTypeSummaryReport = new BsonDocument ();
            deviceJobColorTypeSummaryReport.Add ("name", "device.job.color.summary");
            deviceJobColorTypeSummaryReport.Add ("category", ReportCategory.Device.ToString ());
            deviceJobColorTypeSummaryReport.Add ("groupby1", ReportField.Device.ToString());
            deviceJobColorTypeSummaryReport.Add ("groupby2", ReportField.JobColorType.ToString());
            deviceJobColorTypeSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            deviceJobColorTypeSummaryReport.Add ("sort_by", ReportField.Device.ToString());
            deviceJobColorTypeSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            deviceJobColorTypeSummaryReport.Add ("detailed", false);
            deviceJobColorTypeSummaryReport.Add ("order", 310);
            deviceJobColorTypeSummaryReport.Add ("created", DateTime.Now);

            deviceJobColorTypeDetailedReport = new BsonDocument ();
            deviceJobColorTypeDetailedReport.Add ("name", "device.job.color.detailed");
            deviceJobColorTypeDetailedReport.Add ("category", ReportCategory.Device.ToString ());
            deviceJobColorTypeDetailedReport.Add ("groupby1", ReportField.Device.ToString());
            deviceJobColorTypeDetailedReport.Add ("groupby2", ReportField.JobColorType.ToString());
            deviceJobColorTypeDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            deviceJobColorTypeDetailedReport.Add ("detailed", true);
            deviceJobColorTypeDetailedReport.Add ("order", 311);
            deviceJobColorTypeDetailedReport.Add ("created", DateTime.Now);

            // Project category, orders 400 to 411. Project sits in slot one, which the first
            // GetAll branch does not inspect, while the last branch hides it.
            projectSummaryReport = new BsonDocument ();
            projectSummaryReport.Add ("name", "project.summary");
            projectSummaryReport.Add ("category", ReportCategory.Project.ToString());
            projectSummaryReport.Add ("groupby1", ReportField.Project.ToString());
            projectSummaryReport.Add ("groupby2", ReportField.Unused.ToString());
            projectSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            projectSummaryReport.Add ("sort_by", ReportField.Project.ToString());
            projectSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            projectSummaryReport.Add ("detailed", false);
            projectSummaryReport.Add ("order", 400);
            projectSummaryReport.Add ("created", DateTime.Now);

            projectDetailedReport = new BsonDocument ();
            projectDetailedReport.Add ("name", "project.detailed");
            projectDetailedReport.Add ("category", ReportCategory.Project.ToString ());
            projectDetailedReport.Add ("groupby1", ReportField.Project.ToString());
            projectDetailedReport.Add ("groupby2", ReportField.Unused.ToString());
            projectDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            projectDetailedReport.Add ("detailed", true);
            projectDetailedReport.Add ("order", 401);
            projectDetailedReport.Add ("created", DateTime.Now);

            projectUserSummaryReport = new BsonDocument ();
            projectUserSummaryReport.Add ("name", "project.user.summary");
            projectUserSummaryReport.Add ("category", ReportCategory.Project.ToString ());
            projectUserSummaryReport.Add ("groupby1", ReportField.Project.ToString());
            projectUserSummaryReport.Add ("groupby2", ReportField.Username.ToString());
            projectUserSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            projectUserSummaryReport.Add ("sort_by", ReportField.Project.ToString());
            projectUserSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            projectUserSummaryReport.Add ("detailed", false);
            projectUserSummaryReport.Add ("order", 402);
            projectUserSummaryReport.Add ("created", DateTime.Now);

            projectUserDetailedReport = new BsonDocument ();
            projectUserDetailedReport.Add ("name", "project.user.detailed");
            projectUserDetailedReport.Add ("category", ReportCategory.Project.ToString ());
            projectUserDetailedReport.Add ("groupby1", ReportField.Project.ToString());
            projectUserDetailedReport.Add ("groupby2", ReportField.Username.ToString());
            projectUserDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            projectUserDetailedReport.Add ("detailed", true);
            projectUserDetailedReport.Add ("order", 403);
            projectUserDetailedReport.Add ("created", DateTime.Now);

            // Stored as "project.department.summary" with Project then Department, despite the
            // field name.
            projectDeviceSummaryReport = new BsonDocument ();
            projectDeviceSummaryReport.Add ("name", "project.department.summary");
            projectDeviceSummaryReport.Add ("category", ReportCategory.Project.ToString ());
            projectDeviceSummaryReport.Add ("groupby1", ReportField.Project.ToString());
            projectDeviceSummaryReport.Add ("groupby2", ReportField.Department.ToString());
            projectDeviceSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            projectDeviceSummaryReport.Add ("sort_by", ReportField.Project.ToString());
            projectDeviceSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            projectDeviceSummaryReport.Add ("detailed", false);
            projectDeviceSummaryReport.Add ("order", 404);
            projectDeviceSummaryReport.Add ("created", DateTime.Now);

            projectDeviceDetailedReport = new BsonDocument ();
            projectDeviceDetailedReport.Add ("name", "project.department.detailed");
            projectDeviceDetailedReport.Add ("category", ReportCategory.Project.ToString ());
            projectDeviceDetailedReport.Add ("groupby1", ReportField.Project.ToString());
            projectDeviceDetailedReport.Add ("groupby2", ReportField.Department.ToString());
            projectDeviceDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            projectDeviceDetailedReport.Add ("detailed", true);
            projectDeviceDetailedReport.Add ("order", 405);
            projectDeviceDetailedReport.Add ("created", DateTime.Now);

            // Stored as "project.device.summary" with Project then Device, despite the field name.
            projectProjectSummaryReport = new BsonDocument ();
            projectProjectSummaryReport.Add ("name", "project.device.summary");
            projectProjectSummaryReport.Add ("category", ReportCategory.Project.ToString ());
            projectProjectSummaryReport.Add ("groupby1", ReportField.Project.ToString());
            projectProjectSummaryReport.Add ("groupby2", ReportField.Device.ToString());
            projectProjectSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            projectProjectSummaryReport.Add ("sort_by", ReportField.Project.ToString());
            projectProjectSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            projectProjectSummaryReport.Add ("detailed", false);
            projectProjectSummaryReport.Add ("order", 406);
            projectProjectSummaryReport.Add ("created", DateTime.Now);

            projectProjectDetailedReport = new BsonDocument ();
            projectProjectDetailedReport.Add ("name", "project.device.detailed");
            projectProjectDetailedReport.Add ("category", ReportCategory.Project.ToString ());
            projectProjectDetailedReport.Add ("groupby1", ReportField.Project.ToString());
            projectProjectDetailedReport.Add ("groupby2", ReportField.Device.ToString());
            projectProjectDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            projectProjectDetailedReport.Add ("detailed", true);
            projectProjectDetailedReport.Add ("order", 407);
            projectProjectDetailedReport.Add ("created", DateTime.Now);

            projectRecordTypeSummaryReport = new BsonDocument ();
            projectRecordTypeSummaryReport.Add ("name", "project.rectype.summary");
            projectRecordTypeSummaryReport.Add ("category", ReportCategory.Project.ToString ());
            projectRecordTypeSummaryReport.Add ("groupby1", ReportField.Project.ToString());
            projectRecordTypeSummaryReport.Add ("groupby2", ReportField.RecordType.ToString());
            projectRecordTypeSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            projectRecordTypeSummaryReport.Add ("sort_by", ReportField.Project.ToString());
            projectRecordTypeSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            projectRecordTypeSummaryReport.Add ("detailed", false);
            projectRecordTypeSummaryReport.Add ("order", 408);
            projectRecordTypeSummaryReport.Add ("created", DateTime.Now);

            projectRecordTypeDetailedReport = new BsonDocument ();
            projectRecordTypeDetailedReport.Add ("name", "project.rectype.detailed");
            projectRecordTypeDetailedReport.Add ("category", ReportCategory.Project.ToString ());
            projectRecordTypeDetailedReport.Add ("groupby1", ReportField.Project.ToString());
            projectRecordTypeDetailedReport.Add ("groupby2", ReportField.RecordType.ToString());
            projectRecordTypeDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            projectRecordTypeDetailedReport.Add ("detailed", true);
            projectRecordTypeDetailedReport.Add ("order", 409);
            projectRecordTypeDetailedReport.Add ("created", DateTime.Now);

            projectJobColorTypeSummaryReport = new BsonDocument ();
            projectJobColorTypeSummaryReport.Add ("name", "project.job.color.summary");
            projectJobColorTypeSummaryReport.Add ("category", ReportCategory.Project.ToString ());
            projectJobColorTypeSummaryReport.Add ("groupby1", ReportField.Project.ToString());
            projectJobColorTypeSummaryReport.Add ("groupby2", ReportField.JobColorType.ToString());
            projectJobColorTypeSummaryReport.Add ("groupby3", ReportField.Unused.ToString());
            projectJobColorTypeSummaryReport.Add ("sort_by", ReportField.Project.ToString());
            projectJobColorTypeSummaryReport.Add ("sort_type", ReportSortDirection.Asc.ToString());
            projectJobColorTypeSummaryReport.Add ("detailed", false);
            projectJobColorTypeSummaryReport.Add ("order", 410);
            projectJobColorTypeSummaryReport.Add ("created", DateTime.Now);

            projectJobColorTypeDetailedReport = new BsonDocument ();
            projectJobColorTypeDetailedReport.Add ("name", "project.job.color.detailed");
            projectJobColorTypeDetailedReport.Add ("category", ReportCategory.Project.ToString ());
            projectJobColorTypeDetailedReport.Add ("groupby1", ReportField.Project.ToString());
            projectJobColorTypeDetailedReport.Add ("groupby2", ReportField.JobColorType.ToString());
            projectJobColorTypeDetailedReport.Add ("groupby3", ReportField.Unused.ToString());
            projectJobColorTypeDetailedReport.Add ("detailed", true);
            projectJobColorTypeDetailedReport.Add ("order", 411);
            projectJobColorTypeDetailedReport.Add ("created", DateTime.Now);

            // Protocol template: order 500, detailed, no group-by fields.
            protocolDetailedReport = new BsonDocument ();
            protocolDetailedReport.Add ("name", "protocol.detailed");
            protocolDetailedReport.Add ("category", ReportCategory.Protocol.ToString ());
            protocolDetailedReport.Add ("groupby1", ReportField.Unused.ToString ());
            protocolDetailedReport.Add ("groupby2", ReportField.Unused.ToString ());
            protocolDetailedReport.Add ("groupby3", ReportField.Unused.ToString ());
            protocolDetailedReport.Add ("detailed", true);
            protocolDetailedReport.Add ("order", 500);
            protocolDetailedReport.Add ("created", DateTime.Now);

            // Only template with is_eco true. Its Eco category makes the first GetAll branch hide
            // it.
            ecoSummaryReport = new BsonDocument ();
            ecoSummaryReport.Add ("name", "eco.summary");
            ecoSummaryReport.Add ("category", ReportCategory.Eco.ToString ());
            ecoSummaryReport.Add ("groupby1", ReportField.Unused.ToString ());
            ecoSummaryReport.Add ("groupby2", ReportField.Unused.ToString ());
            ecoSummaryReport.Add ("groupby3", ReportField.Unused.ToString ());
            ecoSummaryReport.Add ("detailed", false);
            ecoSummaryReport.Add ("is_eco", true);
            ecoSummaryReport.Add ("order", 600);
            ecoSummaryReport.Add ("created", DateTime.Now);

            // Also saved on its own by CreateTransactionReport. Its Transaction category makes the
            // first GetAll branch hide it.
            transactionReport = new BsonDocument ();
            transactionReport.Add ("name", "transaction.summary");
            transactionReport.Add ("category", ReportCategory.Transaction.ToString ());
            transactionReport.Add ("groupby1", ReportField.Unused.ToString ());
            transactionReport.Add ("groupby2", ReportField.Unused.ToString ());
            transactionReport.Add ("groupby3", ReportField.Unused.ToString ());
            transactionReport.Add ("detailed", false);
            transactionReport.Add ("order", 700);
            transactionReport.Add ("created", DateTime.Now);

            // Groups by Username then Department and sets is_balance. It has sort_by but no
            // sort_type, so SortType reads as Asc. CreateDefaults saves it only in the gated
            // block.
            balanceReport = new BsonDocument ();
            balanceReport.Add ("name", "balance.summary");
            balanceReport.Add ("category", ReportCategory.Balance.ToString ());
            balanceReport.Add ("groupby1", ReportField.Username.ToString ());
            balanceReport.Add ("groupby2", ReportField.Department.ToString ());
            balanceReport.Add ("groupby3", ReportField.Unused.ToString ());
            balanceReport.Add ("sort_by", ReportField.Username.ToString ());
            balanceReport.Add ("detailed", false);
            balanceReport.Add ("is_balance", true);
            balanceReport.Add ("order", 800);
            balanceReport.Add ("created", DateTime.Now);
        }

        /// <summary>
        /// Inserts each built-in template whose name is not yet stored. Calling it again skips
        /// existing names, leaving stored templates, including edited ones, untouched. This gate
        /// checks Application.CSProduct, while GetAll and SetGroupByFields compare
        /// ApplicationInfo.Product.Name.
        /// </summary>
        public void CreateDefaults() {
            Save(userSummaryReport);
            Save(userDetailedReport);

            Save(userDeviceSummaryReport);
            Save(userDeviceDetailedReport);

            Save(userRecordTypeSummaryReport);
            Save(userRecordTypeDetailedReport);

            Save(userJobColorTypeSummaryReport);
            Save(userJobColorTypeDetailedReport);

            Save(departmentSummaryReport);
            Save(departmentDetailedReport);

            Save(departmentUserSummaryReport);
            Save(departmentUserDetailedReport);

            Save(departmentDeviceSummaryReport);
            Save(departmentDeviceDetailedReport);

            Save(departmentRecordTypeSummaryReport);
            Save(departmentRecordTypeDetailedReport);

            Save(departmentJobColorTypeSummaryReport);
            Save(departmentJobColorTypeDetailedReport);

            Save(deviceSummaryReport);
            Save(deviceDetailedReport);

            Save(deviceUserSummaryReport);
            Save(deviceUserDetailedReport);

            Save(deviceDeviceSummaryReport);
            Save(deviceDeviceDetailedReport);

            Save(deviceRecordTypeSummaryReport);
            Save(deviceRecordTypeDetailedReport);

            Save(deviceJobColorTypeSummaryReport);
            Save(deviceJobColorTypeDetailedReport);

            // Templates that group by Project, and the balance template, are only created for Pro
            // installs or the MOPS product.
            if (Installation.ProVersion || Application.CSProduct == CSProduct.MOPS) {
                Save(userProjectSummaryReport);
                Save(userProjectDetailedReport);

                Save(departmentProjectSummaryReport);
                Save(departmentProjectDetailedReport);

                Save(deviceProjectSummaryReport);
                Save(deviceProjectDetailedReport);

                Save(projectSummaryReport);
                Save(projectDetailedReport);

                Save(projectUserSummaryReport);
                Save(projectUserDetailedReport);

                Save(projectDeviceSummaryReport);
                Save(projectDeviceDetailedReport);

                Save(projectProjectSummaryReport);
                Save(projectProjectDetailedReport);

                Save(projectRecordTypeSummaryReport);
                Save(projectRecordTypeDetailedReport);

                Save(projectJobColorTypeSummaryReport);
                Save(projectJobColorTypeDetailedReport);

                Save(balanceReport);
            }

            // Saved on every install, after the gated block, whatever the edition or product.
            Save(protocolDetailedReport);
            Save (ecoSummaryReport);
            // Inserted here too, so a later CreateTransactionReport normally finds it and returns
            // the stored report.
            Save(transactionReport);
        }

        /// <summary>
        /// Insert-if-absent keyed on name. It returns the stored report when the name exists,
        /// otherwise it inserts bson and wraps it. The check and the insert are two separate
        /// operations, so only this lookup keeps names unique.
        /// </summary>
        private IReport Save (BsonDocument bson) {
            var database = new MongoDbClient().GetDatabase(null);
            // RequestStart pins the lookup and insert to one connection for the duration of the
            // using block, so the insert runs on the connection that did the check.
            using (database.RequestStart()) {
                // GetElement throws when the document has no name element, and AsString throws if
                // the name is not a string. Every caller in this class sets a string name first.
                string name = bson.GetElement ("name").Value.AsString;
                // A hit returns the stored document wrapped as Report. The passed bson is then
                // discarded, even if its other fields differ.
                IReport report = FindOneByName(name);
                if (report == null) {
                    // Acknowledged write concern makes the insert wait for the server's answer, so
                    // res reflects success or failure.
                    var res = (database.GetCollection(ReportFactory.CollectionName)).Insert(bson, WriteConcern.Acknowledged);
                    Log.Logger.System().Info("Report ---> Report Created {0}", name);
                    // A failed insert is logged to the system log and rethrown as MongoException,
                    // so callers never get a report for an unsaved document.
                    if(!res.Ok){
                        Log.Logger.System().Error(null, new object[] { "Error: " + res.ErrorMessage });
                        throw new MongoException(res.ErrorMessage);
                    }

                    // Wraps the document just inserted, so the returned report reflects exactly
                    // what was written.
                    report = new Report(bson);  // reinstantiate it for the new created record!
                }

                // Non-null on both paths: either the stored report or the freshly inserted one.
                return report;
            }
        }
    }
}
