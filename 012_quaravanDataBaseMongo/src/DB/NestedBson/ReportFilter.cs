/*
 * Wraps a report's filter settings, stored as a nested BSON document, and exposes them as typed
 * properties. Scalar values (period, job types, color usage, duplex) are stored as strings or
 * dates and parsed back into enums on read. Each list value is read once from its BSON array into
 * a private cache field. List setters rewrite the array in place, pass it to UpdateElement and
 * drop the cache so the next read rebuilds it. Set copies a whole other filter in one $set update
 * on the report collection, mirrors the written values into the local document, and on success
 * clears every cache and calls the derived class's ResetCachedFilter.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.Core.DB;
using quaravan.DataBase.Mongo.Log;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace quaravan.DataBase.Mongo.DB.NestedBson
{
    internal abstract class ReportFilter : DBBson.DBNestedBson, IReportFilter
    {
        /// <summary>
        /// These are the field names inside the nested filter document. Set joins each one with
        /// GetFilterKey() and a dot to reach the same field in the report's stored document, so
        /// renaming a constant changes where values are stored and read.
        /// </summary>
        internal struct BaseKeys
        {
            internal const string PERIOD_TEMPLATE   = "period_template";
            internal const string PERIOD_FROM       = "period_from";
            internal const string PERIOD_TO         = "period_to";

            internal const string USERS             = "users";
            internal const string USERNAMES         = "usernames";
            internal const string DEPARTMENTS       = "departments";
            internal const string DEPARTMENT_NAMES  = "department_names";
            internal const string DEVICES           = "devices";
            internal const string DEVICE_NAMES      = "device_names";
            internal const string PROJECTS          = "projects";
            internal const string PROJECT_NAMES     = "project_names";
            internal const string FORMATS           = "formats";
            internal const string ROLES             = "roles";

            internal const string EXEC_USERS        = "exec_users";

            internal const string ACTIVITY_TYPES    = "activity_types";

            internal const string JOBTYPES          = "jobtypes";
            internal const string COLOR_USAGE       = "color_usage";
            internal const string DUPLEX            = "duplex";
            internal const string REPORT_FIELDS     = "report_fields";
        }

        #region filter part
        /// <summary>
        /// Must return the name of the nested document that holds this filter inside the report.
        /// Set uses it plus '.' as the path prefix for every field it updates. It then strips that
        /// prefix back off to find the local keys.
        /// </summary>
        public abstract string              GetFilterKey();
        /// <summary>
        /// Called as the last step of a successful Set, after this class's list caches are nulled,
        /// so derived classes can drop any state they keep on top of these values.
        /// </summary>
        public abstract void                ResetCachedFilter();

        #region reportfilter caching
        /// <summary>
        /// Lazy per-list caches: null means the list has not been read yet or was invalidated by a
        /// setter or Set, and the getter then rebuilds it from bson. A getter hands out this cached
        /// instance, so editing the returned list in place changes only the cache. Values reach
        /// bson only through the setters or Set.
        /// </summary>
        List<OID>                           users;
        List<String>                        usernames;

        List<OID>                           departments;
        List<String>                        departmentNames;

        List<OID>                           devices;
        List<String>                        deviceNames;

        List<OID>                           projects;
        List<String>                        projectNames;

        List<AdminRole>                     roles;
        List<ActivityType>                  activityTypes;
        List<ReportField>                   reportFields;
        List<PaperFormat>                   formats;

        List<String>                        execUsers;
        #endregion

        /// <summary>
        /// Every list key is created here if missing, so the list setters can cast bson[key] to
        /// BsonArray at once, even before Set has run.
        /// </summary>
        internal ReportFilter(DBBson parent, string bsonKey) : base(parent, bsonKey)
        {
            // Only array keys are created here. The period, job type, color usage and duplex keys
            // stay absent until first set, and their getters go through GetAsString or
            // GetAsDateTime instead.
            if (!bson.Contains(BaseKeys.USERS))
                bson.Add(BaseKeys.USERS, new BsonArray());            
   
            if (!bson.Contains(BaseKeys.DEPARTMENTS))
                bson.Add(BaseKeys.DEPARTMENTS, new BsonArray());            

            if (!bson.Contains(BaseKeys.DEVICES))
                bson.Add(BaseKeys.DEVICES, new BsonArray());            
      
            if (!bson.Contains(BaseKeys.PROJECTS))
                bson.Add(BaseKeys.PROJECTS, new BsonArray());            

            if (!bson.Contains(BaseKeys.FORMATS))
                bson.Add(BaseKeys.FORMATS, new BsonArray());

            if (!bson.Contains(BaseKeys.USERNAMES))
                bson.Add(BaseKeys.USERNAMES, new BsonArray());
            if (!bson.Contains(BaseKeys.DEPARTMENT_NAMES))
                bson.Add(BaseKeys.DEPARTMENT_NAMES, new BsonArray());
            if (!bson.Contains(BaseKeys.DEVICE_NAMES))
                bson.Add(BaseKeys.DEVICE_NAMES, new BsonArray());
            if (!bson.Contains(BaseKeys.PROJECT_NAMES))
                bson.Add(BaseKeys.PROJECT_NAMES, new BsonArray());
            if (!bson.Contains(BaseKeys.EXEC_USERS))
                bson.Add(BaseKeys.EXEC_USERS, new BsonArray());
            if (!bson.Contains(BaseKeys.ACTIVITY_TYPES))
                bson.Add(BaseKeys.ACTIVITY_TYPES, new BsonArray());
            if (!bson.Contains(BaseKeys.REPORT_FIELDS))
                bson.Add(BaseKeys.REPORT_FIELDS, new BsonArray());

            if (!bson.Contains(BaseKeys.ROLES))
                bson.Add(BaseKeys.ROLES, new BsonArray());            

        }

        public ReportFilterTimespanTemplate PeriodTemplate {
            // The value is stored as the enum's name via ToString and read back with
            // EnumUtil.Parse, which is given ThisMonth as its default value.
            get { return EnumUtil.Parse(GetAsString(BaseKeys.PERIOD_TEMPLATE), ReportFilterTimespanTemplate.ThisMonth); }
            set { SetString(BaseKeys.PERIOD_TEMPLATE, value.ToString()); }
        }

        public DateTime PeriodDateFrom
        {
            get { return GetAsDateTime(BaseKeys.PERIOD_FROM); }
            set { SetDateTime(BaseKeys.PERIOD_FROM, value); }
        }

        public DateTime PeriodDateTo
        {
            get { return GetAsDateTime(BaseKeys.PERIOD_TO); }
            set { SetDateTime(BaseKeys.PERIOD_TO, value); }
        }

        public List<OID> Users {
            get { 
                if (users == null)
                    this.users = GetList(BaseKeys.USERS, value => {
                        OID val = value.IsObjectId ? (OID)new BOID(value.AsObjectId) : (OID)BOID.Null;
                        return val;
                    });
                return users; 
            }
            // UpdateOidList rewrites the array from value. The cache is then nulled so the next
            // get reconverts from bson instead of returning the old list.
            set { UpdateOidList(value, BaseKeys.USERS); users = null; }
        }

        public List<string> UserNames
        {
            get
            {
                if (usernames == null)
                    this.usernames = GetListOfStrings(BaseKeys.USERNAMES);
                return usernames;
            }
            // Needs an existing array under the key; the constructor creates it if missing.
            set
            {
                // The existing BsonArray is cleared and refilled rather than replaced, so the same
                // array instance under the key is what UpdateElement receives. An empty value
                // leaves an empty array.
                string key = BaseKeys.USERNAMES;
                ((BsonArray)bson[key]).Clear();
                foreach (string user in value)
                    ((BsonArray)bson[key]).Add(user.ToString());
                UpdateElement(key, ((BsonArray)bson[key]));
                // Nulling the cache after UpdateElement makes the next get read the rewritten
                // array.
                usernames = null;
            }
        }

        public List<OID> Departments {
            get { 
                if (departments == null)
                    this.departments = GetList(BaseKeys.DEPARTMENTS, value => {
                        OID val = value.IsObjectId ? (OID)new BOID(value.AsObjectId) : (OID)BOID.Null;
                        return val;
                    });
                return departments; 
            }
            set { UpdateOidList(value, BaseKeys.DEPARTMENTS); departments = null; }
        }

        public List<string> DepartmentNames
        {
            get
            {
                if (departmentNames == null)
                    this.departmentNames = GetListOfStrings(BaseKeys.DEPARTMENT_NAMES);
                return departmentNames;
            }
            set
            {
                // Follows the same clear, refill, update and invalidate sequence as UserNames.
                string key = BaseKeys.DEPARTMENT_NAMES;
                ((BsonArray)bson[key]).Clear();
                foreach (string department in value)
                    ((BsonArray)bson[key]).Add(department.ToString());
                UpdateElement(key, ((BsonArray)bson[key]));
                departmentNames = null;
            }
        }

        public List<OID> Devices {
            get { 
                if (devices == null)
                    this.devices = GetList(BaseKeys.DEVICES, value => {
                        OID val = value.IsObjectId ? (OID)new BOID(value.AsObjectId) : (OID)BOID.Null;
                        return val;
                    });
                return devices; 
            }
            set { UpdateOidList(value, BaseKeys.DEVICES); devices = null; }
        }

        public List<string> DeviceNames
        {
            get
            {
                if (deviceNames == null)
                    this.deviceNames = GetListOfStrings(BaseKeys.DEVICE_NAMES);
                return deviceNames;
            }
            set
            {
                string key = BaseKeys.DEVICE_NAMES;
                ((BsonArray)bson[key]).Clear();
                foreach (string device in value)
                    ((BsonArray)bson[key]).Add(device.ToString());
                UpdateElement(key, ((BsonArray)bson[key]));
                deviceNames = null;
            }
        }

        public List<OID> Projects
        {
            get
            {
                if (projects == null)
                    this.projects = GetList(BaseKeys.PROJECTS, value => {
                        OID val = value.IsObjectId ? (OID)new BOID(value.AsObjectId) : (OID)BOID.Null;
                        return val;
                    });
                return projects;
            }
            set { UpdateOidList(value, BaseKeys.PROJECTS); projects = null; }
        }

        public List<string> ProjectNames
        {
            get
            {
                if (projectNames == null)
                    this.projectNames = GetListOfStrings(BaseKeys.PROJECT_NAMES);
                return projectNames;
            }
            set
            {
                string key = BaseKeys.PROJECT_NAMES;
                ((BsonArray)bson[key]).Clear();
                foreach (string projectName in value)
                    ((BsonArray)bson[key]).Add(projectName.ToString());
                UpdateElement(key, ((BsonArray)bson[key]));
                projectNames = null;
            }
        }

        public List<AdminRole> Roles
        {
            get
            {
                if (roles == null)
                    roles = GetListOfStrings(BaseKeys.ROLES).ConvertAll(filterRole =>
                        EnumUtil.Parse<AdminRole>(filterRole));
                return roles;
            }
            set
            {
                string key = BaseKeys.ROLES;
                ((BsonArray)bson[key]).Clear();
                foreach (AdminRole role in value)
                    ((BsonArray)bson[key]).Add(role.ToString());
                UpdateElement(key, ((BsonArray)bson[key]));
                roles = null;
            }
        }

        public List<ActivityType> ActivityTypes
        {
            get
            {
                if (activityTypes == null)
                    activityTypes = GetListOfStrings(BaseKeys.ACTIVITY_TYPES).ConvertAll(filterType =>
                        EnumUtil.Parse<ActivityType>(filterType));
                return activityTypes;
            }
            set
            {
                string key = BaseKeys.ACTIVITY_TYPES;
                ((BsonArray)bson[key]).Clear();
                foreach (ActivityType type in value)
                    ((BsonArray)bson[key]).Add(type.ToString());
                UpdateElement(key, ((BsonArray)bson[key]));
                activityTypes = null;
            }
        }

        public List<ReportField> ReportFields
        {
            get
            {
                if (reportFields == null)
                    reportFields = GetListOfStrings(BaseKeys.REPORT_FIELDS).ConvertAll(reportField =>
                        EnumUtil.Parse<ReportField>(reportField));
                return reportFields;
            }
            set
            {
                string key = BaseKeys.REPORT_FIELDS;
                ((BsonArray)bson[key]).Clear();
                foreach (ReportField field in value)
                    ((BsonArray)bson[key]).Add(field.ToString());
                UpdateElement(key, ((BsonArray)bson[key]));
                reportFields = null;
            }
        }

        /// <summary>
        /// Shared by the four OID list setters. It replaces the array's contents with each OID's
        /// BOID form via ToBoid and hands the array to UpdateElement. Callers null their own cache
        /// afterwards.
        /// </summary>
        void UpdateOidList(List<OID> newValues, string listname)
        {
            ((BsonArray)bson[listname]).Clear();
            foreach (OID oid in newValues)
                ((BsonArray)bson[listname]).Add(oid.ToBoid());
            UpdateElement(listname, ((BsonArray)bson[listname]));
        }

        public List<PaperFormat> Formats
        {
            get
            {
                if (formats == null)
                    formats = GetListOfStrings(BaseKeys.FORMATS).ConvertAll(stringifiedFormat =>
                        EnumUtil.Parse<PaperFormat>(stringifiedFormat, default(PaperFormat)));
                return formats;
            }
            set
            {
                string key = BaseKeys.FORMATS;
                ((BsonArray)bson[key]).Clear();
                foreach (PaperFormat format in value)
                    ((BsonArray)bson[key]).Add(format.ToString());
                UpdateElement(key, ((BsonArray)bson[key]));
                formats = null;
            }
        }

        public ReportFilterRecordTypes JobTypes
        {
            // The default value passed here is the bitwise OR of Print and Copy.
            get { return EnumUtil.Parse(GetAsString(BaseKeys.JOBTYPES), (ReportFilterRecordTypes.Print | ReportFilterRecordTypes.Copy)); }
            set { SetString(BaseKeys.JOBTYPES, value.ToString()); }
        }

        public ReportFilterColor ColorUsage
        {
            // None is the default value passed for both ColorUsage and Duplex.
            get { return EnumUtil.Parse(GetAsString(BaseKeys.COLOR_USAGE), ReportFilterColor.None); }
            set { SetString(BaseKeys.COLOR_USAGE, value.ToString()); }
        }

        public ReportFilterDuplex Duplex
        {
            get { return EnumUtil.Parse(GetAsString(BaseKeys.DUPLEX), ReportFilterDuplex.None); }
            set { SetString(BaseKeys.DUPLEX, value.ToString()); }
        }

        public List<string> ExecUsers
        {
            get
            {
                if (execUsers == null)
                {
                    // Exec users are plain strings, read with no conversion, like UserNames.
                    execUsers = GetListOfStrings(BaseKeys.EXEC_USERS);
                }
                return execUsers;
            }
            set
            {
                string key = BaseKeys.EXEC_USERS;
                ((BsonArray)bson[key]).Clear();
                foreach (string user in value)
                    ((BsonArray)bson[key]).Add(user.ToString());
                UpdateElement(key, ((BsonArray)bson[key]));
                execUsers = null;
            }
        }

        /// <summary>
        /// Copies every value of filter into this one. It builds a single $set update addressing
        /// this filter's fields inside the parent report's document, applies the same values to the
        /// local bson, writes the update, and only then invalidates the caches. Reading filter's
        /// list properties may fill filter's own caches.
        /// </summary>
        public void Set(IReportFilter filter)
        {
            // The report collection is opened here directly, and the write further down targets
            // the document whose _id is the parent's oid.
            MongoCollection<BsonDocument> collection = new MongoDbClient().GetDatabase().GetCollection<BsonDocument>(ReportFactory.CollectionName);

            List<String> log = new List<string>();
            log.Add(String.Format("Filter update for report '{0}'", parent.Oid.ToString()));

            // This is a dotted path into the report document. For example, with a key of 'f' the
            // users list is set at 'f.users', and other fields of the report are left as they are.
            string prefix = GetFilterKey() + ".";
            UpdateBuilder update = new UpdateBuilder();
            update.Set(prefix + BaseKeys.PERIOD_TEMPLATE, filter.PeriodTemplate.ToString());
            update.Set(prefix + BaseKeys.PERIOD_FROM    , filter.PeriodDateFrom);
            update.Set(prefix + BaseKeys.PERIOD_TO      , filter.PeriodDateTo);
            
            // OID lists are written as BOIDs and enum lists as enum names, the same encodings this
            // class's getters and setters use. That lets the local copy made below read back
            // through the normal getters.
            update.Set(prefix + BaseKeys.USERS          , new BsonArray(filter.Users.Select(oid=>oid.ToBoid())));
            update.Set(prefix + BaseKeys.USERNAMES      , new BsonArray(filter.UserNames.Select(user => user.ToString())));
            update.Set(prefix + BaseKeys.DEPARTMENTS    , new BsonArray(filter.Departments.Select(oid => oid.ToBoid())));
            update.Set(prefix + BaseKeys.DEPARTMENT_NAMES, new BsonArray(filter.DepartmentNames.Select(department => department.ToString())));
            update.Set(prefix + BaseKeys.DEVICES        , new BsonArray(filter.Devices.Select(oid => oid.ToBoid())));
            update.Set(prefix + BaseKeys.DEVICE_NAMES   , new BsonArray(filter.DeviceNames.Select(device => device.ToString())));
            update.Set(prefix + BaseKeys.PROJECTS       , new BsonArray(filter.Projects.Select(oid => oid.ToBoid())));
            update.Set(prefix + BaseKeys.PROJECT_NAMES, new BsonArray(filter.ProjectNames.Select(projectName => projectName.ToString())));
            update.Set(prefix + BaseKeys.FORMATS        , new BsonArray(filter.Formats.Select(format => format.ToString())));
            update.Set(prefix + BaseKeys.ROLES          , new BsonArray(filter.Roles.Select(role => role.ToString())));
            update.Set(prefix + BaseKeys.EXEC_USERS     , new BsonArray(filter.ExecUsers.Select(user => user.ToString())));
            update.Set(prefix + BaseKeys.ACTIVITY_TYPES , new BsonArray(filter.ActivityTypes.Select(type => type.ToString())));
            update.Set(prefix + BaseKeys.REPORT_FIELDS  , new BsonArray(filter.ReportFields.Select(field => field.ToString())));

            update.Set(prefix + BaseKeys.JOBTYPES       , filter.JobTypes.ToString());
            update.Set(prefix + BaseKeys.COLOR_USAGE    , filter.ColorUsage.ToString());
            update.Set(prefix + BaseKeys.DUPLEX         , filter.Duplex.ToString());

            // ToBsonDocument yields {$set: {path: value, ...}}, and GetElement(0) is the $set
            // entry. This loop therefore walks each path/value pair just built instead of
            // recomputing the values.
            foreach (BsonElement element in update.ToBsonDocument().GetElement(0).Value.AsBsonDocument)
            {
                // Strips the prefix to get the local key; e.g. 'f.duplex' becomes 'duplex'.
                string key = element.Name.Substring(prefix.Length);
                BsonValue value = element.Value;
                // The local document is overwritten here, before the database write below runs.
                bson[key] = value;

                log.Add("\t" + element.Name.Substring(prefix.Length) + " => " + value.ToString());
            }


            // Matches the report by its _id. WriteConcern.Acknowledged makes the call return a
            // WriteConcernResult from the server's reply, which is checked next.
            WriteConcernResult result = collection.Update(Query.EQ(_ID, parent.Oid.ToBoid()), update, UpdateFlags.Multi, WriteConcern.Acknowledged);
            // A failed write is logged and raised as MongoException, which skips the cache reset
            // and the info log below.
            if (!result.Ok)
            {
                Logger.Management().Error("Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }

            // Cached lists are cleared only after a successful write.
            users = null;
            usernames = null;
            departmentNames = null;
            deviceNames = null;
            projectNames = null;
            departments = null;
            devices = null;
            projects = null;
            formats = null;
            roles = null;
            execUsers = null;
            activityTypes = null;
            reportFields = null;

            ResetCachedFilter();

            // The gathered lines, one header plus one per updated field, are logged only after a
            // successful update.
            Logger.Management().Info(log);
        }
        #endregion
    }
}
