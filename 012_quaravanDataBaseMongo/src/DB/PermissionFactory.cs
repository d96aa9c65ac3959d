using System;
using System.Collections.Generic;
using System.Linq;

using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;

using quaravan.Core.App;
using quaravan.Core.App.SecurityGroups;
using quaravan.Core.Misc;
using quaravan.DataBase.Mongo.Misc;
using quaravan.DataBase.Mongo.Log;
using quaravan.DataBase.Mongo.DB.Permission;
using quaravan.ToolBox.Misc;

using quaravan.Core.Auth;
using static quaravan.Core.Auth.AzureAdAuthentication;
using quaravan.Core.DB;

namespace quaravan.DataBase.Mongo.DB
{
    /// <summary>
    /// The acess layer to all permissions in a mongodb.
    /// </summary>
    public sealed class PermissionFactory : IPermissionFactory
    {

        static readonly string CollectionName = "permission";
        #region Retrieve Documents

        ///<summary>
        /// Returns an IPermission from mongodb given an query.
        /// If no document could be found it returns null.
        /// </summary>
        /// <param name="query">the query string to search for</param>
        private IPermission FindOne(IMongoQuery query)
        {
            // A new client and a collection handle are created on each call. Nothing is cached in
            // this class between calls.
            BsonDocument permBson = new MongoDbClient().GetDatabase().GetCollection(CollectionName)
                .FindOneAs<BsonDocument>(query);

            // Absence is reported as null rather than thrown, so every caller has to handle null.
            if (permBson == null)
                return null;
            else
                return new Permission(permBson);
        }

        ///<summary>
        /// Returns an IPermission from mongodb given an Objec-OID.
        /// If no document could be found it returns null.
        /// </summary>
        /// <param name="oid">the Object-OID to search for</param>
        public IPermission FindByOID(OID oid)
        {
            // A null or empty OID returns null without a query, so a query on an empty _id is
            // never sent.
            if (oid == null || oid.IsNull) return null;
            return FindOne(Query.EQ("_id", oid.ToBoid()));
        }


        ///<summary>
        /// Returns the direct default printing permission for givven direct queue
        /// If no document could be found it returns null.
        /// </summary>
        /// <param name="directQueue">the queue for print</param>
        public IPermission FindDefaultDirect(IQueue directQueue)
        {
            // This finds the default entry pinned to one queue. The entry for all queues has no
            // queue_id, so it never matches here.
            return FindOne(Query.And(
                Query.EQ("type", PermissionType.Direct.ToString()),
                Query.EQ("content_type", PermContentType.Default.ToString()),
                Query.EQ("direct.queue_id", directQueue.Oid.ToBoid())
                ));
        }

        /// <summary>
        /// Returns default all direct permission.
        ///</summary>
        ///<returns></returns>
        public IPermission FindDefaultAllDirect()
        {
            // A missing field and an explicit null both mean "all queues". Checking both covers
            // documents written either way.
            var orQuery = Query.Or(Query.EQ("direct.queue_id", BsonNull.Value), Query.NotExists("direct.queue_id"));
            return FindOne(Query.And(
                    Query.EQ("type", PermissionType.Direct.ToString()),
                    Query.EQ("content_type", PermContentType.Default.ToString()),
                    orQuery
                ));
        }

        ///<summary>
        /// Returns the ebx default printing permission for givven ebx device
        /// If no document could be found it returns null.
        /// </summary>
        /// <param name="device">the device for print</param>
        public IPermission FindDefaultEbx(IDevice device)
        {
            // A null device throws on device.Oid before the query runs.
            return FindOne(Query.And(
                Query.EQ("type", PermissionType.Ebx.ToString()),
                Query.EQ("content_type", PermContentType.Default.ToString()),
                Query.EQ("ebx.device_id", device.Oid.ToBoid())
                ));
        }

        /// <summary>
        /// Returns default all ebx permission.
        ///</summary>
        ///<returns></returns>
        public IPermission FindDefaultAllEbx()
        {
            var query = Query.Or(Query.EQ("ebx.device_id", BsonNull.Value), Query.NotExists("ebx.device_id"));

            return FindOne(Query.And(
                    Query.EQ("type", PermissionType.Ebx.ToString()),
                    Query.EQ("content_type", PermContentType.Default.ToString()),
                    query
                ));
        }

        ///<summary>
        /// Returns the Esf default printing permission for givven esf device
        /// If no document could be found it returns null.
        /// </summary>
        /// <param name="device">the device for print</param>
        public IPermission FindDefaultEsf(IDevice device)
        {
            return FindOne(Query.And(
                Query.EQ("type", PermissionType.Esf.ToString()),
                Query.EQ("content_type", PermContentType.Default.ToString()),
                Query.EQ("esf.device_id", device.Oid.ToBoid())
                ));
        }

        /// <summary>
        /// Returns default all esf permission.
        ///</summary>
        ///<returns></returns>
        public IPermission FindDefaultAllEsf()
        {
            var query = Query.Or(Query.EQ("esf.device_id", BsonNull.Value), Query.NotExists("esf.device_id"));
            return FindOne(Query.And(
                    Query.EQ("type", PermissionType.Esf.ToString()),
                    Query.EQ("content_type", PermContentType.Default.ToString()),
                    query
                ));
        }

        ///<summary>
        /// Returns the hp default docqent processing permission for givven hp device
        /// If no document could be found it returns null.
        /// </summary>
        /// <param name="device">the device for print</param>
        public IPermission FindDefaultHp(IDevice device)
        {
            return FindOne(Query.And(
                Query.EQ("type", PermissionType.Hp.ToString()),
                Query.EQ("content_type", PermContentType.Default.ToString()),
                Query.EQ("hp.device_id", device.Oid.ToBoid())
                ));
        }

        /// <summary>
        /// Returns default all hp permission.
        ///</summary>
        ///<returns></returns>
        public IPermission FindDefaultAllHp()
        {
            var query = Query.Or(Query.EQ("hp.device_id", BsonNull.Value), Query.NotExists("hp.device_id"));
            return FindOne(Query.And(
                    Query.EQ("type", PermissionType.Hp.ToString()),
                    Query.EQ("content_type", PermContentType.Default.ToString()),
                    query
                ));
        }


        ///<summary>
        /// Returns all IPermission objects for all available mongodb documents.
        /// </summary>
        public List<IPermission> GetAll()
        {
            List<IPermission> result = new List<IPermission>();

            MongoDatabase mongoDatabase = new MongoDbClient().GetDatabase();
            MongoCollection<BsonDocument> permissionCollection =
                mongoDatabase.GetCollection(CollectionName);

            foreach (BsonDocument permBson in permissionCollection.FindAllAs<BsonDocument>())
            {
                result.Add(new Permission(permBson));
            }

            return result;
        }
        ///<summary>
        /// Returns all IPermission objects for all available mongodb documents regarding direct queues.
        ///</summary>
        ///<returns></returns>
        public List<IPermission> GetAllDirect()
        {
            List<IPermission> result = new List<IPermission>();

            MongoDatabase mongoDatabase = new MongoDbClient().GetDatabase();
            MongoCollection<BsonDocument> permissionCollection =
                mongoDatabase.GetCollection(CollectionName);

            foreach (BsonDocument permBson in permissionCollection.FindAs<BsonDocument>(Query.EQ("type", PermissionType.Direct.ToString())))
            {
                result.Add(new Permission(permBson));
            }

            return result;
        }
        ///<summary>
        /// Returns all IPermission objects for all available mongodb documents regarding direct queues for given queue oid.
        ///</summary>
        ///<param name="queueId"></param>
        ///<returns></returns>
        public List<IPermission> GetAllForQueue(OID queueId)
        {
            List<IPermission> result = new List<IPermission>();

            MongoDatabase mongoDatabase = new MongoDbClient().GetDatabase();
            MongoCollection<BsonDocument> permissionCollection =
                mongoDatabase.GetCollection(CollectionName);

            // An empty OID asks for the entries for all queues, not for entries with an empty id.
            IMongoQuery nested = queueId.IsNull
                ? Query.Or(Query.EQ("direct.queue_id", BsonNull.Value), Query.NotExists("direct.queue_id"))
                : Query.EQ("direct.queue_id", queueId.ToBoid());

            IMongoQuery query = Query.And(Query.EQ("type", PermissionType.Direct.ToString()), nested);

            foreach (BsonDocument permBson in permissionCollection.FindAs<BsonDocument>(query))
            {
                result.Add(new Permission(permBson));
            }

            return result;
        }

        ///<summary>
        /// Returns all IPermission objects for all available mongodb documents regarding ebx devices.
        ///</summary>
        ///<returns></returns>
        public List<IPermission> GetAllEbx()
        {
            List<IPermission> result = new List<IPermission>();

            MongoDatabase mongoDatabase = new MongoDbClient().GetDatabase();
            MongoCollection<BsonDocument> permissionCollection =
                mongoDatabase.GetCollection(CollectionName);

            foreach (BsonDocument permBson in permissionCollection.FindAs<BsonDocument>(Query.EQ("type", PermissionType.Ebx.ToString())))
            {
                result.Add(new Permission(permBson));
            }

            return result;
        }
        ///<summary>
        /// Returns all IPermission objects for all available mongodb documents regarding ebx devices for given device oid.
        ///</summary>
        ///<param name="deviceId"></param>
        ///<returns></returns>
        public List<IPermission> GetAllForEbx(OID deviceId)
        {
            List<IPermission> result = new List<IPermission>();

            MongoDatabase mongoDatabase = new MongoDbClient().GetDatabase();
            MongoCollection<BsonDocument> permissionCollection =
                mongoDatabase.GetCollection(CollectionName);

            // An empty OID selects the entries for all Ebx devices, which have no device_id.
            IMongoQuery nested= deviceId.IsNull
                ? Query.Or(Query.EQ("ebx.device_id", BsonNull.Value), Query.NotExists("ebx.device_id"))
                : Query.EQ("ebx.device_id", deviceId.ToBoid());

        IMongoQuery query = Query.And(Query.EQ("type", PermissionType.Ebx.ToString()), nested);


            foreach (BsonDocument permBson in permissionCollection.FindAs<BsonDocument>(query))
            {
                result.Add(new Permission(permBson));
            }

            return result;
        }
        ///<summary>
        /// Returns all IPermission objects for all available mongodb documents regarding Esf devices for given device oid.
        ///</summary>
        ///<param name="deviceId"></param>
        ///<returns></returns>
        public List<IPermission> GetAllForEsf(OID deviceId)
        {
            List<IPermission> result = new List<IPermission>();

            MongoDatabase mongoDatabase = new MongoDbClient().GetDatabase();
            MongoCollection<BsonDocument> permissionCollection =
                mongoDatabase.GetCollection(CollectionName);

            // An empty OID selects the entries for all Esf devices, which have no device_id.
            IMongoQuery nested = deviceId.IsNull
                ? Query.Or(Query.EQ("esf.device_id", BsonNull.Value), Query.NotExists("esf.device_id"))
                : Query.EQ("esf.device_id", deviceId.ToBoid());

            IMongoQuery query= Query.And(Query.EQ("type", PermissionType.Esf.ToString()), nested);

            foreach (BsonDocument permBson in permissionCollection.FindAs<BsonDocument>(query))
            {
                result.Add(new Permission(permBson));
            }

            return result;
        }

        ///<summary>
        /// Returns all IPermission objects for all available mongodb documents regarding hp devices for given device oid.
        ///</summary>
        ///<param name="deviceId"></param>
        ///<returns></returns>
        public List<IPermission> GetAllForHp(OID deviceId)
        {
            List<IPermission> result = new List<IPermission>();

            MongoDatabase mongoDatabase = new MongoDbClient().GetDatabase();
            MongoCollection<BsonDocument> permissionCollection =
                mongoDatabase.GetCollection(CollectionName);

             // An empty OID selects the entries for all HP devices, which have no device_id.
             IMongoQuery nested = deviceId.IsNull
                ? Query.Or(Query.EQ("hp.device_id", BsonNull.Value), Query.NotExists("hp.device_id"))
                : Query.EQ("hp.device_id", deviceId.ToBoid());

            IMongoQuery query= Query.And(Query.EQ("type", PermissionType.Hp.ToString()), nested);

            foreach (BsonDocument permBson in permissionCollection.FindAs<BsonDocument>(query))
            {
                result.Add(new Permission(permBson));
            }

            return result;
        }


        ///<summary>
        /// Returns all directqueues which are indirectly referenced in permissions entries
        /// </summary>
        public List<OID> GetUsedQueuesDistinct()
        {
            List<OID> result = new List<OID>();
            // Distinct already returns unique values. The Contains check below also removes values
            // that turn out equal after they are wrapped as OIDs.
            foreach (BsonValue nextValue in new MongoDbClient().GetDatabase()
                .GetCollection(CollectionName)
                .Distinct(
                    "direct.queue_id",
                    Query.EQ("type", PermissionType.Direct.ToString()))
                ) {
                // AsObjectId requires every value to be an ObjectId. A stored null queue_id or
                // other value type throws here instead of being skipped.
                OID devBsonId = new BOID(nextValue.AsObjectId);
                if (!result.Contains(devBsonId)) { result.Add(devBsonId); }
            }
            return result;
        }
        ///<summary>
        /// Returns all ebx devices which are indirectly referenced in permissions entries
        /// </summary>
        public List<OID> GetUsedDevicesDistinct()
        {
            List<OID> result = new List<OID>();
            foreach (BsonValue nextValue in new MongoDbClient().GetDatabase()
                .GetCollection(CollectionName)
                .Distinct(
                    "ebx.device_id",
                    Query.EQ("type", PermissionType.Ebx.ToString())
                    )
                )
            {
                // Entries without a device id have no value for Distinct to return. A stored null
                // still reaches AsObjectId.
                OID devBsonId = new BOID(nextValue.AsObjectId);
                if (!result.Contains(devBsonId)) { result.Add(devBsonId); }
            }
            return result;
        }

        ///<summary>
        /// Returns all Esf devices which are indirectly referenced in permissions entries
        /// </summary>
        public List<OID> GetUsedEsfDevicesDistinct()
        {
            List<OID> result = new List<OID>();
            foreach (BsonValue nextValue in new MongoDbClient().GetDatabase()
                .GetCollection(CollectionName)
                .Distinct(
                    "esf.device_id",
                    Query.EQ("type", PermissionType.Esf.ToString())
                    )
                )
            {
                // The Esf ids come from esf.device_id, the field Create fills from esfDevice.
                OID devBsonId = new BOID(nextValue.AsObjectId);
                if (!result.Contains(devBsonId)) { result.Add(devBsonId); }
            }
            return result;
        }

        ///<summary>
        /// Returns all hp devices which are indirectly referenced in permissions entries
        /// </summary>
        public List<OID> GetUsedHpDevicesDistinct()
        {
            List<OID> result = new List<OID>();
            foreach (BsonValue nextValue in new MongoDbClient().GetDatabase()
                .GetCollection(CollectionName)
                .Distinct(
                    "hp.device_id",
                    Query.EQ("type", PermissionType.Hp.ToString())
                    )
                )
            {
                // The HP ids come from hp.device_id.
                OID devBsonId = new BOID(nextValue.AsObjectId);
                if (!result.Contains(devBsonId)) { result.Add(devBsonId); }
            }
            return result;
        }

        ///<summary>
        /// Returns true if there is any permission for group content_type.
        /// Returns false if no permission for group content_type.
        /// </summary>
        public bool HasGroup()
        {
            // Any single entry with this content type is enough. Its type and target do not
            // matter.
            return FindOne(Query.EQ("content_type", PermContentType.Group.ToString())) != null;
        }

        /// <summary>
        /// Returns true if there is any permission for group entra_id content_type.
        /// Returns false if no permission for group entra_id content_type.
        ///</summary>
        ///<returns></returns>
        public bool HasGroupEntraId()
        {
            // This matches the EntraIdGroup content type across all permission types.
            return FindOne(Query.EQ("content_type", PermContentType.Group_Entra_Id.ToString())) != null;
        }

        #endregion
        #region Create Documents

        ///<summary>
        /// Creates a new IPermission object and persists it to the
        /// database. If the permission already exists it returns the
        /// pre-filled IPermission object.
        /// </summary>
        public IPermission CreateDefaultAllDirect(string execUser)
        {

            // The target is null, so this creates or returns the one default entry for all direct
            // queues, seeded with print and color allowed.
            IPermission result = Create(PermissionType.Direct, null, null, null, PermContentType.Default, null, null, null, null);

            Logger.Management().Info("[{0}] default permission for ALL direct queues created", execUser);
            return result;
        }
        /// <summary>
        /// Creates a new IPermission object with a user for direct permission and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        public IPermission CreateAllDirect(string execUser, IUser user)
        {

            // A null user throws inside Create before anything is written.
            IPermission result = Create(PermissionType.Direct, null, null, null, PermContentType.User, user, null, null, null);

            Logger.Management().Info("[{0}] new permission for user '{1}' on ALL direct queues created", execUser, user.Name);
            return result;
        }


        /// <summary>
        /// Creates a new IPermission object with a department for direct permission and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="department">The department.</param>
        /// <returns></returns>
        public IPermission CreateAllDirect(string execUser, IDepartment department)
        {

            IPermission result = Create(PermissionType.Direct, null, null, null, PermContentType.Department, null, department, null, null);

            Logger.Management().Info("[{0}] new permission for department '{1}' on ALL direct queues created", execUser, department.Name);
            return result;
        }
        /// <summary>
        /// Creates a new IPermission object with a security group for direct permission and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="securityGroup">The security group.</param>
        /// <returns></returns>
        public IPermission CreateAllDirect(string execUser, SecurityGroup securityGroup)
        {

            IPermission result = Create(PermissionType.Direct, null, null, null, PermContentType.Group, null, null, securityGroup, null);

            Logger.Management().Info("[{0}] new permission for group '{1}' on ALL direct queues created", execUser, securityGroup.Name);
            return result;
        }

        /// <summary>
        /// Creates new IPermission object with a Group EntraID for direct permission and persists it to the database.
        /// If permission already exists new permission isn't created.
        ///</summary>
        ///<param name="execUser">The executive user.</param>
        ///<param name="azureAdGroup">The Azure Ad group that'll contain group object id.</param>
        ///<returns></returns>
        public IPermission CreateAllDirect(string execUser, AzureAdGroup azureAdGroup)
        {

            IPermission result = Create(PermissionType.Direct, null, null, null, PermContentType.Group_Entra_Id, null, null, null, azureAdGroup);

            Logger.Management().Info("[{0}] new permission for group '{1}' on ALL direct queues created", execUser, azureAdGroup.DisplayName);
            return result;
        }

        /// <summary>
        /// Creates a new IPermission object for a direct queue and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="directQueue">The direct queue.</param>
        /// <returns></returns>
        public IPermission CreateDefaultDirect(string execUser, IQueue directQueue)
        {

            // The default entry pinned to a queue is created with no permission keys, so it
            // inherits until values are set.
            IPermission result = Create(PermissionType.Direct, directQueue, null, null, PermContentType.Default, null, null, null, null);

            Logger.Management().Info("[{0}] new default permission for direct queue '{1}' created", execUser, directQueue.Name);
            return result;
        }
        /// <summary>
        /// Creates a new IPermission object for a direct queue and user and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="directQueue">The direct queue.</param>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        public IPermission CreateDirect(string execUser, IQueue directQueue, IUser user)
        {

            IPermission result = Create(PermissionType.Direct, directQueue, null, null, PermContentType.User, user, null, null, null);

            Logger.Management().Info("[{0}] new permission for user '{1}' on direct queue '{2}' created", execUser, user.Name, directQueue.Name);
            return result;
        }


        /// <summary>
        /// Creates a new IPermission object for a direct queue and department and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="directQueue">The direct queue.</param>
        /// <param name="department">The department.</param>
        /// <returns></returns>
        public IPermission CreateDirect(string execUser, IQueue directQueue, IDepartment department)
        {

            IPermission result = Create(PermissionType.Direct, directQueue, null, null, PermContentType.Department, null, department, null, null);

            Logger.Management().Info("[{0}] new permission for department '{1}' on direct queue '{2}' created", execUser, department.Name, directQueue.Name);
            return result;
        }
        /// <summary>
        /// Creates a new IPermission object for a direct queue and group and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="directQueue">The direct queue.</param>
        /// <param name="securityGroup">The security group.</param>
        /// <returns></returns>
        public IPermission CreateDirect(string execUser, IQueue directQueue, SecurityGroup securityGroup)
        {

            IPermission result = Create(PermissionType.Direct, directQueue, null, null, PermContentType.Group, null, null, securityGroup, null);

            Logger.Management().Info("[{0}] new permission for group '{1}' on direct queue '{2}' created", execUser, securityGroup.Name, directQueue.Name);
            return result;
        }

        /// <summary>
        /// Creates a new IPermission object for a direct queue and Ged EntraID and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        ///</summary>
        ///<param name="execUser">The executive user.</param>
        ///<param name="directQueue">The direct queue.</param>
        ///<param name="azureAdGroup">The azurAd group.</param>
        ///<returns></returns>
        public IPermission CreateDirect(string execUser, IQueue directQueue, AzureAdGroup azureAdGroup)
        {

            IPermission result = Create(PermissionType.Direct, directQueue, null, null, PermContentType.Group_Entra_Id, null, null, null, azureAdGroup);

            Logger.Management().Info("[{0}] new permission for group '{1}' on direct queue '{2}' created", execUser, azureAdGroup.DisplayName, directQueue.Name);
            return result;
        }

        /// <summary>
        /// Creates a new IPermission object for ebx permission and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <returns></returns>
        public IPermission CreateDefaultAllEbx(string execUser)
        {

            // This creates or returns the default entry for all Ebx devices, seeded with every Ebx
            // action allowed.
            IPermission result = Create(PermissionType.Ebx, null, null, null, PermContentType.Default, null, null, null, null);
            

            Logger.Management().Info("[{0}] default permission for ALL Ebx devices created", execUser);
            return result;
        }


        /// <summary>
        /// Creates a new IPermission object for ebx permission with a user and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        public IPermission CreateAllEbx(string execUser, IUser user)
        {

            IPermission result = Create(PermissionType.Ebx, null, null, null, PermContentType.User, user, null, null, null);

            Logger.Management().Info("[{0}] new permission for user '{1}' on ALL Ebx devices created", execUser, user.Name);
            return result;
        }


        /// <summary>
        /// Creates a new IPermission object for ebx permission with a department and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="department">The department.</param>
        /// <returns></returns>
        public IPermission CreateAllEbx(string execUser, IDepartment department)
        {

            IPermission result = Create(PermissionType.Ebx, null, null, null, PermContentType.Department, null, department, null, null);

            Logger.Management().Info("[{0}] new permission for department '{1}' on ALL Ebx device created", execUser, department.Name);
            return result;
        }


        /// <summary>
        /// Creates a new IPermission object for ebx permission with a security group and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="securityGroup">The security group.</param>
        /// <returns></returns>
        public IPermission CreateAllEbx(string execUser, SecurityGroup securityGroup)
        {

            IPermission result = Create(PermissionType.Ebx, null, null, null, PermContentType.Group, null, null, securityGroup, null);

            Logger.Management().Info("[{0}] new permission for group '{1}' on ALL Ebx device created", execUser, securityGroup.Name);
            return result;
        }

        /// <summary>
        /// Creates a new IPermission object for ebx permission with a EntraID Group and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        ///</summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="azureAdGroup">The Ad group.</param>
        ///<returns></returns>
        public IPermission CreateAllEbx(string execUser, AzureAdGroup azureAdGroup)
        {

            IPermission result = Create(PermissionType.Ebx, null, null, null, PermContentType.Group_Entra_Id, null, null, null, azureAdGroup);

            Logger.Management().Info("[{0}] new permission for group '{1}' on ALL Ebx device created", execUser, azureAdGroup.DisplayName);
            return result;
        }

        /// <summary>
        /// Creates a new IPermission object for a ebxdevice and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="ebxDevice">The ebx device.</param>
        /// <returns></returns>
        public IPermission CreateDefaultEbx(string execUser, IDevice ebxDevice)
        {

            // Ebx devices are passed in the device slot; the esfDevice slot stays null.
            IPermission result = Create(PermissionType.Ebx, null, ebxDevice, null, PermContentType.Default, null, null, null, null);


            Logger.Management().Info("[{0}] new default permission for Ebx device '{1}' created", execUser, ebxDevice.UniqueIdentifier);
            return result;
        }
        /// <summary>
        /// Creates a new IPermission object for a ebxdevice and user and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="ebxDevice">The ebx device.</param>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        public IPermission CreateEbx(string execUser, IDevice ebxDevice, IUser user)
        {

            IPermission result = Create(PermissionType.Ebx, null, ebxDevice, null, PermContentType.User, user, null, null, null);


            Logger.Management().Info("[{0}] new permission for user '{1}' on Ebx device '{2}' created", execUser, user.Name, ebxDevice.UniqueIdentifier);
            return result;
        }


        /// <summary>
        /// Creates a new IPermission object for a ebxdevice and department and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="ebxDevice">The ebx device.</param>
        /// <param name="department">The department.</param>
        /// <returns></returns>
        public IPermission CreateEbx(string execUser, IDevice ebxDevice, IDepartment department)
        {

            IPermission result = Create(PermissionType.Ebx, null, ebxDevice, null, PermContentType.Department, null, department, null, null);


            Logger.Management().Info("[{0}] new permission for department '{1}' on Ebx device '{2}' created", execUser, department.Name, ebxDevice.UniqueIdentifier);
            return result;
        }
        /// <summary>
        /// Creates a new IPermission object for a ebxdevice and security group and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="ebxDevice">The ebx device.</param>
        /// <param name="securityGroup">The security group.</param>
        /// <returns></returns>
        public IPermission CreateEbx(string execUser, IDevice ebxDevice, SecurityGroup securityGroup)
        {

            IPermission result = Create(PermissionType.Ebx, null, ebxDevice, null, PermContentType.Group, null, null, securityGroup, null);


            Logger.Management().Info("[{0}] new permission for group '{1}' on Ebx device '{2}' created", execUser, securityGroup.Name, ebxDevice.UniqueIdentifier);
            return result;
        }

        /// <summary>
        /// Creates a new IPermission object for a ebxdevice and EntraId group and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        ///</summary>
        ///<param name="execUser">The executive user.</param>
        ///<param name="ebxDevice">The ebx device.</param>
        ///<param name="azureAdGroup">The group.</param>
        ///<returns></returns>
        public IPermission CreateEbx(string execUser, IDevice ebxDevice, AzureAdGroup azureAdGroup)
        {

            IPermission result = Create(PermissionType.Ebx, null, ebxDevice, null, PermContentType.Group_Entra_Id, null, null, null, azureAdGroup);


            Logger.Management().Info("[{0}] new permission for group '{1}' on Ebx device '{2}' created", execUser, azureAdGroup.DisplayName, ebxDevice.UniqueIdentifier);
            return result;
        }

        /// <summary>
        /// Creates a new IPermission object for esf permission and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <returns></returns>
        public IPermission CreateDefaultAllEsf(string execUser)
        {

            IPermission result = Create(PermissionType.Esf, null, null, null, PermContentType.Default, null, null, null, null);


            Logger.Management().Info("[{0}] default permission for ALL Esf devices created", execUser);
            return result;
        }


        /// <summary>
        /// Creates a new IPermission object for esf permission with a user and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        public IPermission CreateAllEsf(string execUser, IUser user)
        {

            IPermission result = Create(PermissionType.Esf, null, null, null, PermContentType.User, user, null, null, null);

            Logger.Management().Info("[{0}] new permission for user '{1}' on ALL Esf devices created", execUser, user.Name);
            return result;
        }


        /// <summary>
        /// Creates a new IPermission object for esf permission with a department and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="department">The department.</param>
        /// <returns></returns>
        public IPermission CreateAllEsf(string execUser, IDepartment department)
        {

            IPermission result = Create(PermissionType.Esf, null, null, null, PermContentType.Department, null, department, null, null);


            Logger.Management().Info("[{0}] new permission for department '{1}' on ALL Esf device created", execUser, department.Name);
            return result;
        }


        /// <summary>
        /// Creates a new IPermission object for esf permission with a security group and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="securityGroup">The security group.</param>
        /// <returns></returns>
        public IPermission CreateAllEsf(string execUser, SecurityGroup securityGroup)
        {

            IPermission result = Create(PermissionType.Esf, null, null, null, PermContentType.Group, null, null, securityGroup, null);


            Logger.Management().Info("[{0}] new permission for group '{1}' on ALL Esf device created", execUser, securityGroup.Name);
            return result;
        }

        /// <summary>
        /// Creates a new IPermission object for esf permission with a EntraID group and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        ///</summary>
        ///<param name="execUser">The executive user.</param>
        ///<param name="azureAdGroup">The group.</param>
        ///<returns></returns>
        public IPermission CreateAllEsf(string execUser, AzureAdGroup azureAdGroup)
        {

            IPermission result = Create(PermissionType.Esf, null, null, null, PermContentType.Group_Entra_Id, null, null, null, azureAdGroup);


            Logger.Management().Info("[{0}] new permission for group '{1}' on ALL Esf device created", execUser, azureAdGroup.DisplayName);
            return result;
        }

        /// <summary>
        /// Creates a new IPermission object for a esfdevice and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="esfDevice">The esf device.</param>
        /// <returns></returns>
        public IPermission CreateDefaultEsf(string execUser, IDevice esfDevice)
        {

            // Esf devices go into the third slot, esfDevice, not into device.
            IPermission result = Create(PermissionType.Esf, null,null, esfDevice, PermContentType.Default, null, null, null, null);


            Logger.Management().Info("[{0}] new default permission for Esf device '{1}' created", execUser, esfDevice.UniqueIdentifier);
            return result;
        }
        /// <summary>
        /// Creates a new IPermission object for a esfdevice and user and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="esfDevice">The esf device.</param>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        public IPermission CreateEsf(string execUser, IDevice esfDevice, IUser user)
        {

            IPermission result = Create(PermissionType.Esf, null, null, esfDevice, PermContentType.User, user, null, null, null);


            Logger.Management().Info("[{0}] new permission for user '{1}' on Esf device '{2}' created", execUser, user.Name, esfDevice.UniqueIdentifier);
            return result;
        }


        /// <summary>
        /// Creates a new IPermission object for a esfdevice and department and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="esfDevice">The esf device.</param>
        /// <param name="department">The department.</param>
        /// <returns></returns>
        public IPermission CreateEsf(string execUser, IDevice esfDevice, IDepartment department)
        {

            IPermission result = Create(PermissionType.Esf, null, null, esfDevice, PermContentType.Department, null, department, null, null);


            Logger.Management().Info("[{0}] new permission for department '{1}' on Esf device '{2}' created", execUser, department.Name, esfDevice.UniqueIdentifier);
            return result;
        }
        /// <summary>
        /// Creates a new IPermission object for a esfdevice and security group and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="esfDevice">The esf device.</param>
        /// <param name="securityGroup">The security group.</param>
        /// <returns></returns>
        public IPermission CreateEsf(string execUser, IDevice esfDevice, SecurityGroup securityGroup)
        {

            IPermission result = Create(PermissionType.Esf, null,null, esfDevice, PermContentType.Group, null, null, securityGroup, null);


            Logger.Management().Info("[{0}] new permission for group '{1}' on Esf device '{2}' created", execUser, securityGroup.Name, esfDevice.UniqueIdentifier);
            return result;
        }

        /// <summary>
        /// Creates new IPermission object for EntraOne
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="esfDevice">The esf device.</param>
        /// <param name="azureAdGroup">The azurAd group.</param>
        /// <returns></returns>
        public IPermission CreateEsf(string execUser, IDevice esfDevice, AzureAdGroup azureAdGroup)
        {

            IPermission result = Create(PermissionType.Esf, null,null, esfDevice, PermContentType.Group_Entra_Id, null, null, null, azureAdGroup);


            Logger.Management().Info("[{0}] new permission for group '{1}' on Esf device '{2}' created", execUser, azureAdGroup.DisplayName, esfDevice.UniqueIdentifier);
            return result;
        }

        /// <summary>
        /// Creates a new IPermission object for hp permission and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <returns></returns>
        public IPermission CreateDefaultAllHp(string execUser)
        {

            // This creates or returns the default entry for all HP devices, seeded with settings
            // and copy denied.
            IPermission result = Create(PermissionType.Hp, null, null, null, PermContentType.Default, null, null, null, null);


            Logger.Management().Info("[{0}] default permission for ALL HP devices created", execUser);
            return result;
        }


        /// <summary>
        /// Creates a new IPermission object for hp permission with a user and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        public IPermission CreateAllHp(string execUser, IUser user)
        {

            IPermission result = Create(PermissionType.Hp, null, null, null, PermContentType.User, user, null, null, null);


            Logger.Management().Info("[{0}] new permission for user '{1}' on ALL HP devices created", execUser, user.Name);
            return result;
        }


        /// <summary>
        /// Creates a new IPermission object for hp permission with a department and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="department">The department.</param>
        /// <returns></returns>
        public IPermission CreateAllHp(string execUser, IDepartment department)
        {

            IPermission result = Create(PermissionType.Hp, null, null, null, PermContentType.Department, null, department, null, null);


            Logger.Management().Info("[{0}] new permission for department '{1}' on ALL HP device created", execUser, department.Name);
            return result;
        }


        /// <summary>
        /// Creates a new IPermission object for hp permission with a security group and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="securityGroup">The security group.</param>
        /// <returns></returns>
        public IPermission CreateAllHp(string execUser, SecurityGroup securityGroup)
        {

            IPermission result = Create(PermissionType.Hp, null, null, null, PermContentType.Group, null, null, securityGroup, null);


            Logger.Management().Info("[{0}] new permission for group '{1}' on ALL HP device created", execUser, securityGroup.Name);
            return result;
        }

        /// <summary>
        /// Creates a new IPermission object for hp permission with a EntraID group and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        ///</summary>
        ///<param name="execUser">The executive user.</param>
        ///<param name="azureAdGroup">The group.</param>
        ///<returns></returns>
        public IPermission CreateAllHp(string execUser, AzureAdGroup azureAdGroup)
        {

            IPermission result = Create(PermissionType.Hp, null, null, null, PermContentType.Group_Entra_Id, null, null, null, azureAdGroup);


            Logger.Management().Info("[{0}] new permission for group '{1}' on ALL HP device created", execUser, azureAdGroup.DisplayName);
            return result;
        }

        /// <summary>
        /// Creates a new IPermission object for hp permission and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="hpDevice">The hp device.</param>
        /// <returns></returns>
        public IPermission CreateDefaultHp(string execUser, IDevice hpDevice)
        {

            // HP devices go into the shared device slot, the same one Ebx uses.
            IPermission result = Create(PermissionType.Hp, null,hpDevice, null, PermContentType.Default, null, null, null, null);


            Logger.Management().Info("[{0}] new default permission for HP device '{1}' created", execUser, hpDevice.IpAddress);
            return result;
        }
        /// <summary>
        /// Creates a new IPermission object for hp permission and user and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="hpDevice">The hp device.</param>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        public IPermission CreateHp(string execUser, IDevice hpDevice, IUser user)
        {

            IPermission result = Create(PermissionType.Hp, null,hpDevice, null, PermContentType.User, user, null, null, null);


            Logger.Management().Info("[{0}] new permission for user '{1}' on HP device '{2}' created", execUser, user.Name, hpDevice.IpAddress);
            return result;
        }


        /// <summary>
        /// Creates a new IPermission object for hp permission and department and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="hpDevice">The hp device.</param>
        /// <param name="department">The department.</param>
        /// <returns></returns>
        public IPermission CreateHp(string execUser, IDevice hpDevice, IDepartment department)
        {

            IPermission result = Create(PermissionType.Hp, null,hpDevice, null, PermContentType.Department, null, department, null, null);


            Logger.Management().Info("[{0}] new permission for department '{1}' on HP device '{2}' created", execUser, department.Name, hpDevice.IpAddress);
            return result;
        }
        /// <summary>
        /// Creates a new IPermission object for hp permission and security group and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="hpDevice">The hp device.</param>
        /// <param name="securityGroup">The security group.</param>
        /// <returns></returns>
        public IPermission CreateHp(string execUser, IDevice hpDevice, SecurityGroup securityGroup)
        {

            IPermission result = Create(PermissionType.Hp, null, hpDevice, null, PermContentType.Group, null, null, securityGroup, null);


            Logger.Management().Info("[{0}] new permission for group '{1}' on Hp device '{2}' created", execUser, securityGroup.Name, hpDevice.IpAddress);
            return result;
        }

        /// <summary>
        /// Creates a new Ipermission object for hp permission with a EntraOne group and persists it to the
        /// database. If the permission already exists then it returns the
        /// pre-filled IPermission object.
        /// </summary>
        /// <param name="execUser">The executive user.</param>
        /// <param name="hpDevice">The hp device.</param>
        /// <param name="azureAdGroup">The azurAd group.</param>
        /// <returns></returns>
        public IPermission CreateHp(string execUser, IDevice hpDevice, AzureAdGroup azureAdGroup)
        {

            IPermission result = Create(PermissionType.Hp, null, hpDevice, null, PermContentType.Group_Entra_Id, null, null, null, azureAdGroup);


            Logger.Management().Info("[{0}] new permission for group '{1}' on Hp device '{2}' created", execUser, azureAdGroup.DisplayName, hpDevice.IpAddress);
            return result;
        }

        ///<summary>
        /// Persists a IPermission document to mongodb. If the document
        /// does not exist it would be created, otherwise the existing one is returned.
        /// </summary>
        /// <param name="type">The permission type (direct, ebx, esf, hp)</param>
        /// <param name="queue">The direct queue, mandatory for direct permission type, null otherwise.</param>
        /// <param name="device">The ebx device, mandatory for ebx and hp permission type, null otherwise.</param>
        /// <param name="esfDevice">The esf device, mandatory for esf permission type, null otherwise.</param>
        /// <param name="contentType">The content type (default, user, department, group, entra id group)</param>
        /// <param name="user">The user, mandatory for content_type user, null otherwise</param>
        /// <param name="department">The department, mandatory for content_type department, null otherwise.</param>
        /// <param name="securityGroup">The security group, mandatory for content_type group, null otherwise.</param>
        /// <param name="azureAdGroup">Azure group, mandatory for content_type entra_id_group, null otherwise.</param>
        private IPermission Create(PermissionType type, IQueue queue, IDevice device, IDevice esfDevice, PermContentType contentType,
            IUser user, IDepartment department, SecurityGroup securityGroup, AzureAdGroup azureAdGroup)
        {
            MongoDatabase mongoDatabase = new MongoDbClient().GetDatabase();
            // RequestStart keeps the find and the insert on one connection, so that a read
            // following the acknowledged insert sees the write.
            using (mongoDatabase.RequestStart())
            {
                MongoCollection<BsonDocument> permissionCollection =
                mongoDatabase.GetCollection(CollectionName);

                // This looks up an existing document with the same type, target, content type and
                // principal so that repeated calls return that document instead of inserting a
                // duplicate. The lookup and the insert are separate operations, so two concurrent
                // callers can both miss and both insert.
                QueryAndCombiner andQuery = new QueryAndCombiner();

                IMongoQuery nested = null;
                switch (type)
                {
                    case PermissionType.Direct:
                        // A null queue means the permission applies to all direct queues. It must
                        // then match documents whose queue_id is null as well as those where it is
                        // missing, because Create never writes queue_id for such entries.
                        nested = queue == null
                        ? Query.Or(Query.EQ("direct.queue_id", BsonNull.Value), Query.NotExists("direct.queue_id"))
                        : Query.EQ("direct.queue_id", queue.Oid.ToBoid());
                        break;
                    case PermissionType.Ebx:
                        // For Ebx the shared device parameter is the target. A null device selects
                        // the entry for all Ebx devices.
                        nested = device == null
                            ? Query.Or(Query.EQ("ebx.device_id", BsonNull.Value), Query.NotExists("ebx.device_id"))
                            : Query.EQ("ebx.device_id", device.Oid.ToBoid());
                        break;
                    case PermissionType.Esf:
                        // Esf is the only type that takes its target from the separate esfDevice
                        // parameter.
                        nested = esfDevice == null
                            ? Query.Or(Query.EQ("esf.device_id", BsonNull.Value), Query.NotExists("esf.device_id"))
                            : Query.EQ("esf.device_id", esfDevice.Oid.ToBoid());
                        break;                    
                    case PermissionType.Hp:
                        // Hp reuses the device parameter, the same one Ebx uses.
                        nested = device == null
                        ? Query.Or(Query.EQ("hp.device_id", BsonNull.Value), Query.NotExists("hp.device_id"))
                        : Query.EQ("hp.device_id", device.Oid.ToBoid());
                        break;
                    // Any other type leaves nested null, and it is still added to the AND query
                    // below.
                    default: break;
                }

                andQuery.Add(Query.EQ("type", type.ToString()));
                andQuery.Add(nested);
                andQuery.Add(Query.EQ("content_type", contentType.ToString()));
                // The principal key is added only for the content type that owns it. The keys must
                // match the field names written into the new document below, or the next call
                // would miss the existing document and insert another.
                if (contentType == PermContentType.User)
                {
                    andQuery.Add(Query.EQ("user_id", user.Oid.ToBoid()));
                }
                else if (contentType == PermContentType.Department)
                {
                    andQuery.Add(Query.EQ("department_id", department.Oid.ToBoid()));
                }
                else if (contentType == PermContentType.Group && securityGroup != null)
                {
                    andQuery.Add(Query.EQ("group_domain_guid", securityGroup.DomainGuid.ToString()));
                }
                else if (contentType == PermContentType.Group_Entra_Id && azureAdGroup != null)
                {
                    andQuery.Add(Query.EQ("group_entra_id_object_id", azureAdGroup.ObjectId));
                }
                else
                {
                    // For Default entries there is no principal, so nothing beyond type, target
                    // and content type constrains the search.
                    andQuery.Add(Query.Null);
                }

                // The first match wins. If duplicates already exist, which of them comes back is
                // not defined.
                BsonDocument permBson = permissionCollection.FindOneAs<BsonDocument>(andQuery.CombinedQuery);
                if (permBson == null)
                {
                    permBson = new BsonDocument();
                    permBson.Add("type", type.ToString());
                    permBson.Add("content_type", contentType.ToString());
                    // This stores local server time, not UTC.
                    permBson.Add("created", DateTime.Now);
                    if (contentType == PermContentType.User)
                    {
                        permBson.Add("user_id", user.Oid.ToBoid());
                        // The name is stored next to the id as a readable copy for log output;
                        // Delete and MultipleUpdate read these "_hrn" fields. The copy is not
                        // refreshed if the user is later renamed.
                        permBson.Add("user_id_hrn", user.Name);
                    }
                    else if (contentType == PermContentType.Department)
                    {
                        permBson.Add("department_id", department.Oid.ToBoid());
                        permBson.Add("department_id_hrn", department.Name);
                    }
                    else if (contentType == PermContentType.Group)
                    {
                        permBson.Add("group", securityGroup.Name, securityGroup.Name != null);
                        permBson.Add("group_domain_guid", securityGroup.DomainGuid.ToString());
                        permBson.Add("group_guid", securityGroup.Guid.ToString());
                        permBson.Add("group_domain",    securityGroup.Domain.Oid.ToBoid());
                        // This stores the readable domain as name@host. UpdateToNewGroupFormat
                        // writes only the name to this field.
                        permBson.Add("group_domain_hrn", securityGroup.Domain.Name + "@" + securityGroup.Domain.Host);
                    }
                    else if (contentType == PermContentType.Group_Entra_Id)
                    {
                        permBson.Add("group_entra_id_display_name", azureAdGroup.DisplayName, azureAdGroup.DisplayName != null);
                        permBson.Add("group_entra_id_object_id", azureAdGroup.ObjectId, azureAdGroup.ObjectId != null);
                        permBson.Add("group_entra_id_domain", azureAdGroup.Domain.Oid.ToBoid());
                        permBson.Add("group_entra_id_hrn", azureAdGroup.Domain.Name + "@" + azureAdGroup.Domain.Host);
                    }
                    if (type == PermissionType.Direct)
                    {
                        BsonDocument directPerms = new BsonDocument();

                        // For an id-specific entry the nested document holds only the id and name,
                        // with no permission keys, so every action stays unset and inherits until
                        // a value is set through MultipleUpdate.
                        if (queue != null) { 
                            directPerms.Add("queue_id", queue.Oid.ToBoid());
                            directPerms.Add("queue_id_hrn", queue.Name);

                        }
                        // Only the default entry for all direct queues is seeded, with print and
                        // color allowed. It is the last fallback HasUserPermission consults, so a
                        // fresh install permits printing.
                        if (queue == null && contentType == PermContentType.Default)
                        {
                            directPerms.Add("print", true);
                            directPerms.Add("color", true);
                        }
                        permBson.Add("direct", directPerms);
                    }
                    else if (type == PermissionType.Ebx)
                    {
                        BsonDocument ebxPerms = new BsonDocument();

                        if (device != null)
                        {
                            ebxPerms.Add("device_id", device.Oid.ToBoid());
                            ebxPerms.Add("device_id_hrn", device.UniqueIdentifier);
                        }
                        // Only the default entry for all Ebx devices is seeded, and every Ebx
                        // action is allowed. The key set must stay in line with
                        // GetKeyForPermission, because a key missing here is left null in the
                        // fallback and ends in the final AllowPrint anyway.
                        if (device == null && contentType == PermContentType.Default)
                        {
                            ebxPerms.Add("copy_job", true);
                            ebxPerms.Add("print_job", true);
                            ebxPerms.Add("print_management", true);
                            ebxPerms.Add("remote_scan", true);
                            ebxPerms.Add("internet_fax_transmission", true);
                            ebxPerms.Add("fax_transmission", true);
                            ebxPerms.Add("fax_received_print", true);
                            ebxPerms.Add("color_print", true);
                            ebxPerms.Add("store_to_local_storage", true);
                            ebxPerms.Add("store_to_usb_device", true);
                            ebxPerms.Add("send_email", true);
                            ebxPerms.Add("store_to_remote_server", true);
                            ebxPerms.Add("wsscan_push", true);
                            ebxPerms.Add("efiling_access", true);
                        }
                        permBson.Add("ebx", ebxPerms);
                    }
                    else if (type == PermissionType.Esf)
                    {
                        BsonDocument esfPerms = new BsonDocument();

                        if (esfDevice != null)
                        {
                            esfPerms.Add("device_id", esfDevice.Oid.ToBoid());
                            esfPerms.Add("device_id_hrn", esfDevice.UniqueIdentifier);
                        }
                        // The default entry for all Esf devices is seeded with the Ebx-style key
                        // names. The Esf checker looks up keys from GetKeyForEsfPermission, and
                        // only the keys shared by both lists take effect.
                        if (esfDevice == null && contentType == PermContentType.Default)
                        {
                            esfPerms.Add("copy_job", true);
                            esfPerms.Add("print_job", true);
                            esfPerms.Add("print_management", true);
                            esfPerms.Add("remote_scan", true);
                            esfPerms.Add("internet_fax_transmission", true);
                            esfPerms.Add("fax_transmission", true);
                            esfPerms.Add("fax_received_print", true);
                            esfPerms.Add("color_print", true);
                            esfPerms.Add("store_to_local_storage", true);
                            esfPerms.Add("store_to_usb_device", true);
                            esfPerms.Add("send_email", true);
                            esfPerms.Add("store_to_remote_server", true);
                            esfPerms.Add("wsscan_push", true);                            
                        }
                        permBson.Add("esf", esfPerms);
                    }
                    else if (type == PermissionType.Hp)
                    {
                        BsonDocument hpPerms = new BsonDocument();

                        if (device != null)
                        {
                            hpPerms.Add("device_id", device.Oid.ToBoid());
                            hpPerms.Add("device_id_hrn", device.IpAddress);
                        }
                        // The default entry for all HP devices is seeded with most actions
                        // allowed, but "settings" and "copy" are denied, so those two are blocked
                        // unless a more specific entry allows them.
                        if (device == null && contentType == PermContentType.Default)
                        {
                            hpPerms.Add("tallezo_print", true);
                            hpPerms.Add("tallezo_copy", true);
                            hpPerms.Add("tallezo_scan", true);
                            hpPerms.Add("settings", false);
                            hpPerms.Add("contacts", true);
                            hpPerms.Add("fax", true);
                            hpPerms.Add("details_or_cancel_any_users_job", true);   
                            hpPerms.Add("copy", false);
                            hpPerms.Add("make_a_color_copy", true);
                            hpPerms.Add("one_sided_copy_output", true);
                            hpPerms.Add("ability_to_modify_tray_size_and_type_settings", true);
                            hpPerms.Add("print_in_color", true);
                            hpPerms.Add("print_from_usb_drive", true);
                            hpPerms.Add("print_from_job_storage", true);
                            hpPerms.Add("email", true);
                            hpPerms.Add("ability_to_edit_the_from_field_for_email", true);
                            hpPerms.Add("scan_to_network_folder", true);
                            hpPerms.Add("scan_to_usb_drive", true);
                            hpPerms.Add("scan_to_job_storage", true);
                        }
                        permBson.Add("hp", hpPerms);

                    }

                    // The insert asks for acknowledgement so that a failed write surfaces here as
                    // an exception instead of returning a Permission object that was never stored.
                    WriteConcernResult wcr = permissionCollection.Insert(
                        permBson, WriteConcern.Acknowledged);

                    if (!wcr.Ok)
                    {
                        Logger.Management().Error("Error: " + wcr.ErrorMessage);
                        throw new MongoException(wcr.ErrorMessage);
                    }
                }

                // Both paths return a wrapper over a document: the one that already existed, or
                // the one just inserted, whose _id the driver has filled in.
                return new Permission(permBson);
            }
        }

        #endregion
        #region Delete Documents

        ///<summary>
        /// Deletes all IPermission objects for all available mongodb documents regarding direct queues for given queue oid.
        ///</summary>
        ///<param name="queue"></param>
        ///<returns></returns>
        public long DeleteAllForDirect(string execUser, IQueue queue)
        {
            // A null queue removes nothing and returns 0 without logging. This keeps a null from
            // turning into a query on a missing id.
            if (queue != null)
            {
                MongoDatabase mongoDatabase = new MongoDbClient().GetDatabase();
                MongoCollection<BsonDocument> permissionCollection = mongoDatabase.GetCollection(CollectionName);

                // This removes every content type tied to this queue: defaults, users, departments
                // and groups. Entries for all queues have no queue_id, so they never match.
                WriteConcernResult wcr = permissionCollection.Remove(
                    Query.EQ("direct.queue_id", queue.Oid.ToBoid()),
                    WriteConcern.Acknowledged);

                if (!wcr.Ok)
                {
                    Logger.Management().Error("Error: " + wcr.ErrorMessage);
                    throw new MongoException(wcr.ErrorMessage);
                }
                else
                {
                    Logger.Management().Info("[{0}] all permission entries for direct queue '{1}' deleted", execUser, queue.Name);
                }

                return wcr.DocumentsAffected;
            }
            else
            {
                return 0;
            }
        }
        ///<summary>
        /// Deletes all IPermission objects for all available mongodb documents regarding ebx devices for given device oid.
        ///</summary>
        ///<param name="device"></param>
        ///<returns></returns>
        public long DeleteAllForEbx(string execUser, IDevice device)
        {
            if (device != null)
            {
                MongoDatabase mongoDatabase = new MongoDbClient().GetDatabase();
                MongoCollection<BsonDocument> permissionCollection = mongoDatabase.GetCollection(CollectionName);

                // This removes every entry pinned to this Ebx device. Entries for all devices are
                // not touched.
                WriteConcernResult wcr = permissionCollection.Remove(
                    Query.EQ("ebx.device_id", device.Oid.ToBoid()),
                    WriteConcern.Acknowledged);

                if (!wcr.Ok)
                {
                    Logger.Management().Error("Error: " + wcr.ErrorMessage);
                    throw new MongoException(wcr.ErrorMessage);
                }
                else
                {
                    Logger.Management().Info("[{0}] all permission entries for ebx device '{1}' deleted", execUser, device.UniqueIdentifier);
                }
                return wcr.DocumentsAffected;
            }
            else
            {
                return 0;
            }
        }

        ///<summary>
        /// Deletes all IPermission objects for all available mongodb documents regarding Esf devices for given device oid.
        ///</summary>
        ///<param name="device"></param>
        ///<returns></returns>
        public long DeleteAllForEsf(string execUser, IDevice device)
        {
            if (device != null)
            {
                MongoDatabase mongoDatabase = new MongoDbClient().GetDatabase();
                MongoCollection<BsonDocument> permissionCollection = mongoDatabase.GetCollection(CollectionName);

                // This matches on esf.device_id, the field Create writes from the esfDevice
                // argument.
                WriteConcernResult wcr = permissionCollection.Remove(
                    Query.EQ("esf.device_id", device.Oid.ToBoid()),
                    WriteConcern.Acknowledged);

                if (!wcr.Ok)
                {
                    Logger.Management().Error("Error: " + wcr.ErrorMessage);
                    throw new MongoException(wcr.ErrorMessage);
                }
                else
                {
                    Logger.Management().Info("[{0}] all permission entries for esf device '{1}' deleted", execUser, device.UniqueIdentifier);
                }
                return wcr.DocumentsAffected;
            }
            else
            {
                return 0;
            }
        }

        ///<summary>
        /// Deletes all IPermission objects for all available mongodb documents regarding hp devices for given device oid.
        ///</summary>
        ///<param name="device"></param>
        ///<returns></returns>
        public long DeleteAllForHp(string execUser, IDevice device)
        {
            if (device != null)
            {
                MongoDatabase mongoDatabase = new MongoDbClient().GetDatabase();
                MongoCollection<BsonDocument> permissionCollection = mongoDatabase.GetCollection(CollectionName);

                // HP entries are found by hp.device_id. The log shows the IP address, because that
                // is the readable name Create stored for HP devices.
                WriteConcernResult wcr = permissionCollection.Remove(
                    Query.EQ("hp.device_id", device.Oid.ToBoid()),
                    WriteConcern.Acknowledged);

                if (!wcr.Ok)
                {
                    Logger.Management().Error("Error: " + wcr.ErrorMessage);
                    throw new MongoException(wcr.ErrorMessage);
                }
                else
                {
                    Logger.Management().Info("[{0}] all permission entries for hp device '{1}' deleted", execUser, device.IpAddress);
                }
                return wcr.DocumentsAffected;
            }
            else
            {
                return 0;
            }
        }


        ///<summary>
        /// Deletes all IPermission objects for all provided users.
        ///</summary>
        ///<param name="users"></param>
        ///<returns></returns>
        public long DeleteAllForUsers(string execUser, List<OID> users)
        {
            // An empty list still goes to the server as an $in with no values, which removes
            // nothing. It also writes an info line with a count of 0.
            if (users != null)
            {
                MongoDatabase mongoDatabase = new MongoDbClient().GetDatabase();
                MongoCollection<BsonDocument> permissionCollection = mongoDatabase.GetCollection(CollectionName);

                WriteConcernResult wcr = permissionCollection.Remove(
                    Query.In("user_id", new BsonArray(users)),
                    WriteConcern.Acknowledged);

                if (!wcr.Ok)
                {
                    Logger.Management().Error("Error: " + wcr.ErrorMessage);
                    throw new MongoException(wcr.ErrorMessage);
                }
                else
                {
                    Logger.Management().Info("[{0}] deleted all permission entries for {1} users", execUser, users.Count);
                }
                return wcr.DocumentsAffected;
            }
            else
            {
                return 0;
            }
        }
        ///<summary>
        /// Deletes all IPermission objects for all provided departments.
        ///</summary>
        ///<param name="departments"></param>
        ///<returns></returns>
        public long DeleteAllForDepartment(string execUser, List<OID> departments)
        {
            if (departments != null)
            {
                MongoDatabase mongoDatabase = new MongoDbClient().GetDatabase();
                MongoCollection<BsonDocument> permissionCollection = mongoDatabase.GetCollection(CollectionName);

                WriteConcernResult wcr = permissionCollection.Remove(
                    Query.In("department_id", new BsonArray(departments)),
                    WriteConcern.Acknowledged);

                if (!wcr.Ok)
                {
                    Logger.Management().Error("Error: " + wcr.ErrorMessage);
                    throw new MongoException(wcr.ErrorMessage);
                }
                else
                {
                    Logger.Management().Info("[{0}] deleted all permission entries for {1} departments", execUser, departments.Count);
                }
                return wcr.DocumentsAffected;
            }
            else
            {
                return 0;
            }
        }

        ///<summary>
        /// Deletes all IPermission objects for all provided group domains.
        ///</summary>
        ///<param name="groupDomains"></param>
        ///<returns></returns>
        public long DeleteAllForGroupDomains(string execUser, List<OID> groupDomains)
        {
            if (groupDomains != null)
            {
                MongoDatabase mongoDatabase = new MongoDbClient().GetDatabase();
                MongoCollection<BsonDocument> permissionCollection = mongoDatabase.GetCollection(CollectionName);

                // Entries are removed by the domain id stored in group_domain, so deleting a
                // domain takes all of its group entries with it.
                WriteConcernResult wcr = permissionCollection.Remove(
                    Query.In("group_domain", new BsonArray(groupDomains)),
                    WriteConcern.Acknowledged);

                if (!wcr.Ok)
                {
                    Logger.Management().Error("Error: " + wcr.ErrorMessage);
                    throw new MongoException(wcr.ErrorMessage);
                }
                else
                {
                    Logger.Management().Info("[{0}] deleted all permission entries for {1} groupDomains", execUser, groupDomains.Count);
                }
                return wcr.DocumentsAffected;
            }
            else
            {
                return 0;
            }
        }

        ///<summary>
        /// Deletes all IPermission objects for all provided EntraID group object ids.
        ///</summary>
        ///<param name="groupEntraIdObjectIds"></param>
        ///<returns></returns>
        public long DeleteAllForGroupEntraId(string execUser, List<string> groupEntraIdObjectIds)
        {
            if (groupEntraIdObjectIds != null)
            {
                MongoDatabase mongoDatabase = new MongoDbClient().GetDatabase();
                MongoCollection<BsonDocument> permissionCollection = mongoDatabase.GetCollection(CollectionName);

                // The object ids are matched as plain strings, the form Create stores.
                WriteConcernResult wcr = permissionCollection.Remove(
                    Query.In("group_entra_id_object_id", new BsonArray(groupEntraIdObjectIds)),
                    WriteConcern.Acknowledged);

                if (!wcr.Ok)
                {
                    Logger.Management().Error("Error: " + wcr.ErrorMessage);
                    throw new MongoException(wcr.ErrorMessage);
                }
                else
                {
                    // The log text reads "groupDomains", but the count is the number of cloud
                    // group object ids.
                    Logger.Management().Info("[{0}] deleted all permission entries for {1} groupDomains", execUser, groupEntraIdObjectIds.Count);
                }
                return wcr.DocumentsAffected;
            }
            else
            {
                return 0;
            }
        }

        ///<summary>
        /// Deletes all IPermission objects for all provided bson ids.
        ///</summary>
        ///<param name="oids"></param>
        ///<returns></returns>
        public long Delete(string execUser, List<OID> oids)
        {
            MongoDatabase mongoDatabase = new MongoDbClient().GetDatabase();
            MongoCollection<BsonDocument> permissionCollection = mongoDatabase.GetCollection(CollectionName);

            List<String> logNotes = new List<string>();
            logNotes.Add(string.Format("[{0}] delete {1} permission entries:", execUser, oids.Count));
            // Readable descriptions are gathered before the removal, because afterwards the
            // documents are gone. Ids with no document are counted in the header line but get no
            // detail line.
            foreach (BsonDocument doc in permissionCollection.FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids))))
            {
                // EnumUtil.Parse is called without a fallback, so the outcome for a document with
                // an unknown type depends on EnumUtil.
                PermissionType type = EnumUtil.Parse<PermissionType>(doc["type"].AsString);

                if (type == PermissionType.Direct)
                {
                    string path = string.Empty;
                    if (doc.Contains("direct") && doc["direct"].IsBsonDocument)
                    {
                        // The raw queue ObjectId is logged, not the queue name. Entries without a
                        // queue are shown as "Default".
                        path = doc["direct"].AsBsonDocument.Contains("queue_id") ? doc["direct"].AsBsonDocument["queue_id"].AsObjectId.ToString() : string.Empty;
                    }

                    // Default entries have no principal, and this method writes no detail line for
                    // them.
                    if (doc["content_type"].AsString == PermContentType.User.ToString())
                    {
                        // This reads the "_hrn" copy written at creation, so the log shows the
                        // name as it was then.
                        logNotes.Add(string.Format("  user '{0}' on direct queue '{1}'", doc["user_id_hrn"].AsString, path == "" ? "Default" : path));
                    }
                    else if (doc["content_type"].AsString == PermContentType.Department.ToString())
                    {
                        logNotes.Add(string.Format("  department '{0}' on direct queue '{1}'", doc["department_id_hrn"].AsString, path == "" ? "Default" : path));
                    }
                    else if (doc["content_type"].AsString == PermContentType.Group.ToString())
                    {
                        logNotes.Add(string.Format("  group '{0}' on direct queue '{1}'", doc["group"].AsString, path == "" ? "Default" : path));
                    }
                    else if (doc["content_type"].AsString == PermContentType.Group_Entra_Id.ToString())
                    {
                        logNotes.Add(string.Format("  group_entra_id '{0}' on direct queue '{1}'", doc["group_entra_id_display_name"].AsString, path == "" ? "Default" : path));
                    }
                }
                else if (type == PermissionType.Ebx)
                {
                    string path = string.Empty;
                    if (doc.Contains("ebx") && doc["ebx"].IsBsonDocument)
                    {
                        path = doc["ebx"].AsBsonDocument.Contains("device_id") ? doc["ebx"].AsBsonDocument["device_id"].AsObjectId.ToString() : string.Empty;
                    }

                    if (doc["content_type"].AsString == PermContentType.User.ToString())
                    {
                        logNotes.Add(string.Format("  user '{0}' on ebx device '{1}'", doc["user_id_hrn"].AsString, path == "" ? "Default" : path));
                    }
                    else if (doc["content_type"].AsString == PermContentType.Department.ToString())
                    {
                        logNotes.Add(string.Format("  department '{0}' on ebx device '{1}'", doc["department_id_hrn"].AsString, path == "" ? "Default" : path));
                    }
                    else if (doc["content_type"].AsString == PermContentType.Group.ToString())
                    {
                        logNotes.Add(string.Format("  group '{0}' on ebx device '{1}'", doc["group"].AsString, path == "" ? "Default" : path));
                    }
                    else if (doc["content_type"].AsString == PermContentType.Group_Entra_Id.ToString())
                    {
                        logNotes.Add(string.Format("  group_entra_id '{0}' on ebx device '{1}'", doc["group_entra_id_display_name"].AsString, path == "" ? "Default" : path));
                    }
                }
            }

            // The removal runs once, by id, over the whole list with acknowledgement. The log is
            // written only after it succeeds.
            WriteConcernResult wcr = permissionCollection.Remove(
                Query.In("_id", new BsonArray(oids)),
                WriteConcern.Acknowledged);

            if (!wcr.Ok)
            {
                Logger.Management().Error("Error: " + wcr.ErrorMessage);
                throw new MongoException(wcr.ErrorMessage);
            }
            else
            {
                // The whole list of log lines is written as one call, so the header and its
                // details stay together.
                Logger.Management().Info(logNotes);
            }
            // This returns the number of documents actually removed, which can be lower than
            // oids.Count.
            return wcr.DocumentsAffected;
        }

        #endregion
        #region Update Documents

        public void UpdateToNewGroupFormat(OID oid, SecurityGroup securityGroup)
        {
            MongoCollection<BsonDocument> permissionCollection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            UpdateBuilder update = new UpdateBuilder();
            update.Set("group_domain_guid", securityGroup.DomainGuid.ToString());
            update.Set("group_domain", securityGroup.Domain.Oid.ToBoid());
            update.Set("group_domain_hrn", securityGroup.Domain.Name);
            update.Set("group_guid", securityGroup.Guid.ToString());
            // This is a one-time rewrite of a single document into the group fields that Create
            // writes today. Unlike Create, it stores only the domain name in group_domain_hrn, and
            // the result is not checked.
            permissionCollection.Update(Query.EQ("_id", oid.ToBoid()), update, UpdateFlags.Multi, WriteConcern.Acknowledged);
        }

        ///<summary>
        /// Updates multiple entries in database.
        ///</summary>
        ///<param name="execUser"></param>
        ///<param name="oids"></param>
        ///<param name="doctype"></param>
        ///<param name="name"></param>
        ///<param name="value"></param>
        ///<returns></returns>
        public long MultipleUpdate(string execUser, List<OID> oids, PermissionType doctype, string name, bool? value)
        {
            // The field name arrives without the type prefix and is scoped here to the nested
            // document, for example "print" with Direct becomes "direct.print".
            if (doctype == PermissionType.Direct)
            {
                name = "direct." + name;
            }
            else if (doctype == PermissionType.Ebx)
            {
                name = "ebx." + name;
            }
            else if (doctype == PermissionType.Esf)
            {
                name = "esf." + name;
            }
            else if (doctype == PermissionType.Hp)
            {
                name = "hp." + name;
            }

            MongoDatabase mongoDatabase = new MongoDbClient().GetDatabase();
            MongoCollection<BsonDocument> permissionCollection = mongoDatabase.GetCollection(CollectionName);

            List<String> logNotes = new List<string>();
            // A null value is logged as "inherited". Setting the field to null makes
            // HasUserPermission's query skip the entry, so the next source decides.
            logNotes.Add(string.Format("[{0}] update {1} permission entries: '{2}' > {3}", execUser, oids.Count, name, !value.HasValue ? "inherited" : value.Value ? "allow" : "deny"));
            // The descriptions are collected before the update. They record which entries are
            // about to change, not their old values.
            foreach (BsonDocument doc in permissionCollection.FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids))))
            {
                PermissionType type = EnumUtil.Parse<PermissionType>(doc["type"].AsString);

                if (type == PermissionType.Direct)
                {
                    string path = string.Empty;
                    if (doc.Contains("direct") && doc["direct"].IsBsonDocument)
                    {
                        path = doc["direct"].AsBsonDocument.Contains("queue_id") ? doc["direct"].AsBsonDocument["queue_id"].AsObjectId.ToString() : string.Empty;
                    }

                    if (doc["content_type"].AsString == PermContentType.User.ToString())
                    {
                        logNotes.Add(string.Format("  user '{0}' on direct queue '{1}'", doc["user_id_hrn"].AsString, path == "" ? "Default" : path));
                    }
                    else if (doc["content_type"].AsString == PermContentType.Department.ToString())
                    {
                        logNotes.Add(string.Format("  department '{0}' on direct queue '{1}'", doc["department_id_hrn"].AsString, path == "" ? "Default" : path));
                    }
                    else if (doc["content_type"].AsString == PermContentType.Group.ToString())
                    {
                        logNotes.Add(string.Format("  group '{0}' on direct queue '{1}'", doc["group"].AsString, path == "" ? "Default" : path));
                    }
                    else if (doc["content_type"].AsString == PermContentType.Group_Entra_Id.ToString())
                    {
                        logNotes.Add(string.Format("  group_entra_id '{0}' on direct queue '{1}'", doc["group_entra_id_display_name"].AsString, path == "" ? "Default" : path));
                    }
                    else
                    {
                        logNotes.Add(string.Format("  'Default' on direct queue '{0}'", path == "" ? "Default" : path));
                    }
                }
                else if (type == PermissionType.Ebx)
                {
                    string path = string.Empty;
                    if (doc.Contains("ebx") && doc["ebx"].IsBsonDocument)
                    {
                        path = doc["ebx"].AsBsonDocument.Contains("device_id") ? doc["ebx"].AsBsonDocument["device_id"].AsObjectId.ToString() : string.Empty;
                    }

                    if (doc["content_type"].AsString == PermContentType.User.ToString())
                    {
                        logNotes.Add(string.Format("  user '{0}' on ebx device '{1}'", doc["user_id_hrn"].AsString, path == "" ? "Default" : path));
                    }
                    else if (doc["content_type"].AsString == PermContentType.Department.ToString())
                    {
                        logNotes.Add(string.Format("  department '{0}' on ebx device '{1}'", doc["department_id_hrn"].AsString, path == "" ? "Default" : path));
                    }
                    else if (doc["content_type"].AsString == PermContentType.Group.ToString())
                    {
                        logNotes.Add(string.Format("  group '{0}' on ebx device '{1}'", doc["group"].AsString, path == "" ? "Default" : path));
                    }
                    else if (doc["content_type"].AsString == PermContentType.Group_Entra_Id.ToString())
                    {
                        logNotes.Add(string.Format("  group_entra_id '{0}' on ebx device '{1}'", doc["group_entra_id_display_name"].AsString, path == "" ? "Default" : path));
                    }
                    else
                    {
                        logNotes.Add(string.Format("  'Default' on ebx device '{0}'", path == "" ? "Default" : path));
                    }
                }
                else if (type == PermissionType.Esf)
                {
                    string path = string.Empty;
                    if (doc.Contains("esf") && doc["esf"].IsBsonDocument)
                    {
                        path = doc["esf"].AsBsonDocument.Contains("device_id") ? doc["esf"].AsBsonDocument["device_id"].AsObjectId.ToString() : string.Empty;
                    }

                    if (doc["content_type"].AsString == PermContentType.User.ToString())
                    {
                        logNotes.Add(string.Format("  user '{0}' on esf device '{1}'", doc["user_id_hrn"].AsString, path == "" ? "Default" : path));
                    }
                    else if (doc["content_type"].AsString == PermContentType.Department.ToString())
                    {
                        logNotes.Add(string.Format("  department '{0}' on esf device '{1}'", doc["department_id_hrn"].AsString, path == "" ? "Default" : path));
                    }
                    else if (doc["content_type"].AsString == PermContentType.Group.ToString())
                    {
                        logNotes.Add(string.Format("  group '{0}' on esf device '{1}'", doc["group"].AsString, path == "" ? "Default" : path));
                    }
                    else if (doc["content_type"].AsString == PermContentType.Group_Entra_Id.ToString())
                    {
                        logNotes.Add(string.Format("  group '{0}' on esf device '{1}'", doc["group_entra_id_display_name"].AsString, path == "" ? "Default" : path));
                    }
                    else
                    {
                        logNotes.Add(string.Format("  'Default' on esf device '{0}'", path == "" ? "Default" : path));
                    }
                }

            }

            // The same field is set on every listed document, regardless of its stored type, so
            // all ids are expected to share the given doctype. The update is acknowledged, and
            // Multi lets one statement change them all.
            WriteConcernResult wcr = permissionCollection.Update(Query.In("_id", new BsonArray(oids)),
                Update.Set(name, value), UpdateFlags.Multi, WriteConcern.Acknowledged);

            if (!wcr.Ok)
            {
                Logger.Management().Error("Error: " + wcr.ErrorMessage);
                throw new MongoException(wcr.ErrorMessage);
            }
            else
            {
                Logger.Management().Info(logNotes);
            }
            return wcr.DocumentsAffected;
        }

        #endregion
        #region Model Details/Helper



        /// <summary>
        /// Returns a map of ebx permissions to permission states for given user.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="securityGroups"></param>
        /// <param name="azureAdGroups"></param>
        /// <returns></returns>
        public Map<EbxPermission, PermissionState[]> GetAllPermissionsFor(IUser user, List<SecurityGroup> securityGroups, List<AzureAdGroup> azureAdGroups)
        {
            // A new helper is built for each call. Nothing is cached across users.
            PermissionStatesForUser psfu = new PermissionStatesForUser(user, securityGroups, azureAdGroups);
            return psfu.GetAllPermissions();
        }

        /// <summary>
        /// This gathers every Ebx permission value that applies to one user across all devices,
        /// giving one combined state per permission.
        /// </summary>
        private sealed class PermissionStatesForUser
        {
            private Map<EbxPermission, string> allEbxPermissions;
            private IUser user;
            private BsonArray groups;
            private BsonArray groupsEntraId;
            private string ebxKey;
            private string deviceKey;

            /// <summary>
            /// Constructor of class
            /// </summary>
            /// <param name="user"></param>
            /// <param name="securityGroups"></param>
            /// <param name="azureAdGroups"></param>
            public PermissionStatesForUser(IUser user, List<SecurityGroup> securityGroups, List<AzureAdGroup> azureAdGroups)
            {
                allEbxPermissions = new Map<EbxPermission, string>() {
                    { EbxPermission.CopyJob, null },
                    { EbxPermission.PrintJob, null },
                    { EbxPermission.PrintManagement, null },
                    { EbxPermission.RemoteScan, null },
                    { EbxPermission.InternetFaxTransmission, null },
                    { EbxPermission.FaxTransmission, null },
                    { EbxPermission.FaxReceivedPrint, null },
                    { EbxPermission.ColorPrint, null },
                    { EbxPermission.StoreToLocalStorage, null },
                    { EbxPermission.StoreToUSBDevice, null },
                    { EbxPermission.SendEmail, null },
                    { EbxPermission.StoreToRemoteServer, null },
                    { EbxPermission.WSScanPush, null },
                    { EbxPermission.eFilingAccess, null }
                };

                foreach (EbxPermission permission in allEbxPermissions.Keys.ToList())
                {
                    // Filling the values from GetKeyForPermission keeps the field names in one
                    // place. The keys are copied with ToList first, because the map is written to
                    // inside the loop.
                    allEbxPermissions[permission] = PermissionFactory.GetKeyForPermission(permission);
                }

                this.user = user;

                groups = new BsonArray();
                foreach (var group in securityGroups)
                {
                    groups.Add(group.DomainGuid.ToString());
                }

                groupsEntraId = new BsonArray();
                foreach (var group in azureAdGroups)
                {
                    groupsEntraId.Add(group.ObjectId.ToString());
                }

                ebxKey = "ebx";
                // Only Ebx permissions are covered by this helper.
                deviceKey = "device_id";
            }

            /// <summary>
            /// Returns a map of ebx permissions to permission states.
            /// </summary>
            public Map<EbxPermission, PermissionState[]> GetAllPermissions()
            {
                List<string> permissions = new List<string>(allEbxPermissions.Values);

                MongoDatabase mongoDatabase = new MongoDbClient().GetDatabase();
                MongoCollection<BsonDocument> permissionCollection = mongoDatabase.GetCollection(CollectionName);

                QueryAndCombiner andQuery = new QueryAndCombiner();
                andQuery.Add(Query.EQ("type", PermissionType.Ebx.ToString()));
                andQuery.Add(CreateContentTypeSubQuery(user, groups, groupsEntraId));

                MongoCursor cursor = permissionCollection.FindAs<BsonDocument>(andQuery.CombinedQuery);
                // Sorting by device id puts entries without an id first. PermissionArray receives
                // entries in this order; what it does with that order lies in its own code.
                cursor.SetSortOrder(SortBy.Ascending(ebxKey + "." + deviceKey));

                //this dictionary holds a value for all devices and all content types for each permission
                Map<string, PermissionArray> combinedValues = new Map<string, PermissionArray>();
                foreach (BsonDocument doc in cursor)
                {
                    if (doc.Contains("content_type") && doc.Contains(ebxKey))
                    {
                        BsonDocument nested = doc[ebxKey].AsBsonDocument;

                        bool hasId = nested.Contains(deviceKey) && nested[deviceKey] != null;

                        foreach (string permission in permissions)
                        {
                            // The permission names come from GetKeyForPermission, so they are the
                            // bare names, without the "ebx." prefix.
                            bool? value = nested.Contains(permission) ? nested[permission].AsNullableBoolean : null;
                            PermContentType containt = EnumUtil.Parse<PermContentType>(doc["content_type"].AsString);

                            if (!combinedValues.ContainsKey(permission)) { combinedValues.Add(permission, new PermissionArray()); }
                            // Each permission collects one value per content type, with separate
                            // handling for entries that carry a device id, as flagged by hasId.
                            combinedValues[permission].SetByContentType(containt, value, hasId);
                        }
                    }
                }

                Map<EbxPermission, PermissionState[]> permStates = new Map<EbxPermission, PermissionState[]>();
                foreach (KeyValuePair<EbxPermission, string> kvp in allEbxPermissions)
                {
                    EbxPermission type = kvp.Key;
                    string name = kvp.Value;

                    // A permission that no matching document mentions is left out of the result
                    // map entirely, not given an empty state.
                    if (combinedValues.ContainsKey(name))
                    {
                        PermissionArray permArray = combinedValues[name];
                        // Each state array holds two states: the combined value over all matching
                        // entries, and the combined value that also takes device-specific entries
                        // into account.
                        permStates.Put(type, new PermissionState[] { permArray.Combined, permArray.CombinedWithDevice });
                    }
                }

                return permStates;
            }
        }

        /// <summary>
        /// Creates common query string for all direct and ebx searches
        /// </summary>
        /// <param name="user"></param>
        /// <param name="groups"></param>
        /// <param name="groupsEntraId"></param>
        static IMongoQuery CreateContentTypeSubQuery(IUser user, BsonArray groups, BsonArray groupsEntraId)
        {
            QueryOrCombiner orQuery = new QueryOrCombiner();

            // These are the clauses of one OR, one per way an entry can apply to this user.
            orQuery.Add(Query.And(Query.EQ("content_type", PermContentType.User.ToString()), Query.EQ("user_id", user.Oid.ToBoid())));
            // A user without a department contributes Query.Null. The OR combiner is relied on to
            // drop it, so department entries never match.
            orQuery.Add(user.DepartmentId.IsNull
                ? Query.Null
                : Query.And(Query.EQ("content_type", PermContentType.Department.ToString()), Query.EQ("department_id", user.DepartmentId.ToBoid())));
            // With no groups, the group clause is left out entirely rather than sent as an $in
            // with an empty list.
            orQuery.Add(groups.Count == 0
                ? Query.Null
                : Query.And(Query.EQ("content_type", PermContentType.Group.ToString()), Query.In("group_domain_guid", groups)));
            orQuery.Add(groupsEntraId.Count == 0
                ? Query.Null
                : Query.And(Query.EQ("content_type", PermContentType.Group_Entra_Id.ToString()), Query.In("group_entra_id_object_id", groupsEntraId)));
            // Default entries always apply, whatever the user.
            orQuery.Add(Query.EQ("content_type", PermContentType.Default.ToString()));

            return orQuery.CombinedQuery;
        }

        #region User Ebx Permissions

        /// <summary>
        /// check if a user is allowed to perform given ebx device action
        /// </summary>
        public PermissionCheckerResult CheckUserEbxPermission(IUser user, List<SecurityGroup> securityGroups, IDevice device, EbxPermission permission, ref List<AzureAdGroup> azureAdGroups)
        {
            // The checks run in a fixed order: a missing device, then the license, then the
            // permission key. A missing device is reported before any query is made.
            if (device == null) { return PermissionCheckerResult.NoDevicePerm; }
            if (device.IsLicensedOrTrial() == false) { return PermissionCheckerResult.NoLicense; }

            string permKey = GetKeyForPermission(permission);
            // An enum value without a key mapping is allowed without looking at the database.
            if (String.IsNullOrEmpty(permKey)) { return PermissionCheckerResult.OK; }

            // Cloud groups are fetched only when the caller passed null. The fetched list is
            // handed back through the ref parameter, so a second check in the same request can
            // reuse it instead of querying again.
            if (azureAdGroups == null)
            {
                azureAdGroups = AzureAdAuthentication.GetGroupsForUser(user, false);
            }

            return HasUserPermission(user, securityGroups, azureAdGroups, device.Oid, "ebx", "device_id", permKey);
        }
        /// <summary>
        /// check if a user is allowed to perform given esf device action
        /// </summary>
        public PermissionCheckerResult CheckUserEsfPermission(IUser user, List<SecurityGroup> securityGroups, IDevice device, EsfPermission permission)
        {
            if (device == null) { return PermissionCheckerResult.NoDevicePerm; }
            if (device.IsLicensedOrTrial() == false) { return PermissionCheckerResult.NoLicense; }

            string permKey = GetKeyForEsfPermission(permission);
            // An Esf action without a key mapping is allowed, just as for Ebx.
            if (String.IsNullOrEmpty(permKey)) { return PermissionCheckerResult.OK; }

            // The cloud groups are fetched on every Esf check, since this overload takes no list
            // from the caller.
            return HasUserPermission(user, securityGroups, AzureAdAuthentication.GetGroupsForUser(user, false), device.Oid, "esf", "device_id", permKey);
        }
        /// <summary>
        /// check if a user is allowed to perform given hp device action
        /// </summary>
        public PermissionCheckerResult CheckUserHpPermission(IUser user, List<SecurityGroup> securityGroups, IDevice device, string supportedPermissionKey)
        {
            if (device == null) { return PermissionCheckerResult.NoDevicePerm; }
            if (device.IsLicensedOrTrial() == false) { return PermissionCheckerResult.NoLicense; }

            // An empty HP key is allowed. The key is passed through unchanged, so it must be one
            // of the field names stored under "hp".
            if (String.IsNullOrEmpty(supportedPermissionKey)) { return PermissionCheckerResult.OK; }

            return HasUserPermission(user, securityGroups, AzureAdAuthentication.GetGroupsForUser(user, false), device.Oid, "hp", "device_id", supportedPermissionKey);
        }

        /// <summary>
        /// check if a user is allowed to perform given ebx device action
        /// </summary>
        public bool HasUserEbxPermission(IUser user, IDevice device, List<SecurityGroup> securityGroups, EbxPermission permission)
        {
            List<AzureAdGroup> lst = null;
            // AllowPrint is the only result that means permission. NoDevice, NoLicense and every
            // Forbidden value map to false.
            if (CheckUserEbxPermission(user, securityGroups, device, permission, ref lst) == PermissionCheckerResult.OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// check if a user is allowed to perform given esf device action
        /// </summary>
        public bool HasUserEsfPermission(IUser user, IDevice device, List<SecurityGroup> securityGroups, EsfPermission permission)
        {
            if (CheckUserEsfPermission(user, securityGroups, device, permission) == PermissionCheckerResult.OK)
            {
                return true;
            }
            return false;
        }

        
        /// <summary>
        /// check if a user is allowed to perform given printing action
        /// </summary>
        public bool HasUserEbxPrintPermissions(IUser user, IDevice device, List<SecurityGroup> securityGroups, IJob job, out string message)
        {
            message = string.Empty;

            List<AzureAdGroup> lst = null;
            PermissionCheckerResult perm = CheckUserEbxPermission(user, securityGroups, device, EbxPermission.PrintJob, ref lst);
            // message is set before the outcome is known. On the allowed path without color it
            // holds whatever GenerateMessage returns for AllowPrint.
            message = GenerateMessage(perm, false, user, null, device);
            if (perm == PermissionCheckerResult.OK)
            {
                // Color requires a second check. Print permission is necessary but not sufficient,
                // and the message is replaced with the color-specific text.
                if (job.Color == true)
                {
                    // The ref list filled by the first check is reused here, so cloud groups are
                    // fetched once per call.
                    perm = CheckUserEbxPermission(user, securityGroups, device, EbxPermission.ColorPrint, ref lst);
                    message = GenerateMessage(perm, true, user, null, device);
                    if (perm != PermissionCheckerResult.OK) Logger.General().Info(null, "user '" + user.Name + "' device '" + device.UniqueIdentifier + "' " + message);
                    return perm == PermissionCheckerResult.OK;
                }
                return true;
            }
            else if (perm == PermissionCheckerResult.NoLicense)
            {
                Logger.General().Error(device.UniqueIdentifier, "No license.");
                EventLogger.Error("event.ldap.no_license", device.UniqueIdentifier);
            }
            // This line logs the device identifier when a device is present, so a NoDevice
            // result from the checker for a missing device is logged here as well.
            Logger.General().Info(device?.UniqueIdentifier, "user '" + user.Name + "' device '" + device?.UniqueIdentifier + "' " + message);

            return false;
        }

        /// <summary>
        /// check if a user is allowed to perform given printing action
        /// </summary>
        public bool HasUserEbxPrintPermissions(IUser user, IDevice device, List<SecurityGroup> securityGroups, bool color, out string message)
        {
            message = string.Empty;

            List<AzureAdGroup> lst = null;
            PermissionCheckerResult perm = CheckUserEbxPermission(user, securityGroups, device, EbxPermission.PrintJob, ref lst);
            message = GenerateMessage(perm, false, user, null, device);
            if (perm == PermissionCheckerResult.OK)
            {
                if (color == true)
                {
                    perm = CheckUserEbxPermission(user, securityGroups, device, EbxPermission.ColorPrint, ref lst);
                    message = GenerateMessage(perm, true, user, null, device);
                    if (perm != PermissionCheckerResult.OK) Logger.General().Info(null, "user '" + user.Name + "' device '" + device.UniqueIdentifier + "' " + message);
                    return perm == PermissionCheckerResult.OK;
                }
                return true;
            }
            else if (perm == PermissionCheckerResult.NoLicense)
            {
                Logger.General().Error(device.UniqueIdentifier, "No license.");
                EventLogger.Error("event.ldap.no_license", device.UniqueIdentifier);
            }
            Logger.General().Info(null, "user '" + user.Name + "' device '" + device?.UniqueIdentifier + "' " + message);
            return false;
        }

        ///<summary>
        /// Convenience method for DirectQueue Printing.
        /// check if a user is allowed to perform given printing action
        ///</summary>
        ///<returns></returns>
        public bool HasUserDirectPrintPermissions(IUser user, IQueue queue, List<SecurityGroup> securityGroups, bool color)
        {
            string msg;
            // This overload drops the message, so callers get only the yes or no answer.
            return HasUserDirectPrintPermissions(user, queue, securityGroups, color, out msg);
        }


        /// <summary>
        /// Convenience method for DirectQueue Printing.
        /// check if a user is allowed to perform given printing action
        /// </summary>
        public bool HasUserDirectPrintPermissions(IUser user, IQueue queue, List<SecurityGroup> securityGroups, bool color, out string message)
        {
            message = string.Empty;

            // Cloud groups are fetched once and shared by the print check and the color check.
            List<AzureAdGroup> azureAdGroups = AzureAdAuthentication.GetGroupsForUser(user, false);
            // Direct queues use "queue_id" as the id key and the plain keys "print" and "color",
            // matching the keys Create writes under "direct".
            PermissionCheckerResult perm = HasUserPermission(user, securityGroups, azureAdGroups, queue.Oid, "direct", "queue_id", "print");
            if (perm == PermissionCheckerResult.OK)
            {
                if (color == true)
                {
                    perm = HasUserPermission(user, securityGroups, azureAdGroups, queue.Oid, "direct", "queue_id", "color");
                    message = GenerateMessage(perm, true, user, queue, null);
                    if (perm != PermissionCheckerResult.OK) Logger.General().Info(null, "user '" + user.Name + "' queue '" + queue.Name + "' " + message);
                    return (perm == PermissionCheckerResult.OK);
                }
                return true;
            }
            // The print-denied message is produced only on the denied path. On a plain successful
            // print, message stays empty.
            message = GenerateMessage(perm, false, user, queue, null);
            Logger.General().Info(null, "user '" + user.Name + "' queue '" + queue.Name + "' " + message);
            return false;
        }

        /// <summary>
        /// Returns message for permission
        /// </summary>
        /// <param name="perm"></param>
        /// <param name="color"></param>
        /// <param name="user"></param>
        /// <param name="queue"></param>
        /// <param name="device"></param>
        /// <returns></returns>
        private string GenerateMessage(PermissionCheckerResult perm, bool color, IUser user, IQueue queue, IDevice device)
        {
            string message = string.Empty;
            if (color == true)
            {
                // The color and non-color texts come from separate resource keys, but they share
                // the same argument rules.
                switch (perm)
                {
                    case PermissionCheckerResult.NoUserPerm:
                        message = string.Format(Text.GetText("permission_checker.no_color_user", quaravan.Core.App.Config.Language), user.Name);
                        break;
                    // NoDevice is the result for a denying default entry as well as for a missing
                    // device. The device or queue name is added when either is known, and the
                    // argument is empty otherwise.
                    case PermissionCheckerResult.NoDevicePerm:
                        string DeviceName = string.Empty;
                        if (device != null)
                        {
                            DeviceName += device.UniqueIdentifier;
                            // The description is added in parentheses only when it is set.
                            DeviceName += string.IsNullOrEmpty(device.Description) ? "" : " (" + device.Description + ") ";
                        }
                        else if (queue != null)
                        {
                            DeviceName += queue.Name;
                        }

                        message = string.Format(Text.GetText("permission_checker.no_color_device", quaravan.Core.App.Config.Language), DeviceName);
                        break;
                    case PermissionCheckerResult.NoDepartmentPerm:
                        // The department text is given the user's department name, not the
                        // department entry that denied the action.
                        message = string.Format(Text.GetText("permission_checker.no_color_department", quaravan.Core.App.Config.Language), user.DepartmentName);
                        break;
                    case PermissionCheckerResult.NoGroupPerm:
                        // For group denials the user name is given, because HasUserPermission does
                        // not report which group denied.
                        message = string.Format(Text.GetText("permission_checker.no_color_group", quaravan.Core.App.Config.Language), user.Name);
                        break;
                    case PermissionCheckerResult.NoGroupEntraIdPerm:
                        message = string.Format(Text.GetText("permission_checker.no_color_group_entra_id", quaravan.Core.App.Config.Language), user.Name);
                        break;
                    // AllowPrint, NoLicense and any other result produce an empty message.
                    default: break;
                }

            }
            else
            {
                switch (perm)
                {
                    case PermissionCheckerResult.NoUserPerm:
                        message = string.Format(Text.GetText("permission_checker.no_print_user", quaravan.Core.App.Config.Language), user.Name);
                        break;
                    case PermissionCheckerResult.NoDevicePerm:
                        string DeviceName = string.Empty;
                        if (device != null)
                        {
                            DeviceName += device.UniqueIdentifier;
                            DeviceName += string.IsNullOrEmpty(device.Description) ? "" : " (" + device.Description + ") ";
                        }
                        else if (queue != null)
                        {
                            DeviceName += queue.Name;
                        }
                        message = string.Format(Text.GetText("permission_checker.no_print_device", quaravan.Core.App.Config.Language), DeviceName);
                        break;
                    case PermissionCheckerResult.NoDepartmentPerm:
                        message = string.Format(Text.GetText("permission_checker.no_print_department", quaravan.Core.App.Config.Language), user.DepartmentName);
                        break;
                    case PermissionCheckerResult.NoGroupPerm:
                        message = string.Format(Text.GetText("permission_checker.no_print_group", quaravan.Core.App.Config.Language), user.Name);
                        break;
                    case PermissionCheckerResult.NoGroupEntraIdPerm:
                        message = string.Format(Text.GetText("permission_checker.no_print_group_entra_id", quaravan.Core.App.Config.Language), user.Name);
                        break;
                    default: break;
                }


            }

            return message;
        }
        #endregion

        /// <summary>
        /// Returns the permission key
        /// </summary>
        /// <param name="permission"></param>
        /// <returns></returns>
        private static string GetKeyForPermission(EbxPermission permission)
        {
            switch (permission)
            {
                case EbxPermission.CopyJob: return "copy_job";
                case EbxPermission.PrintJob: return "print_job";
                case EbxPermission.PrintManagement: return "print_management";
                case EbxPermission.RemoteScan: return "remote_scan";
                case EbxPermission.InternetFaxTransmission: return "internet_fax_transmission";
                case EbxPermission.FaxTransmission: return "fax_transmission";
                case EbxPermission.FaxReceivedPrint: return "fax_received_print";
                case EbxPermission.ColorPrint: return "color_print";
                case EbxPermission.StoreToLocalStorage: return "store_to_local_storage";
                case EbxPermission.StoreToUSBDevice: return "store_to_usb_device";
                case EbxPermission.SendEmail: return "send_email";
                case EbxPermission.StoreToRemoteServer: return "store_to_remote_server";
                case EbxPermission.WSScanPush: return "wsscan_push";
                case EbxPermission.eFilingAccess: return "efiling_access";
            }
            // Unmapped values return an empty string, which the callers read as "allowed without
            // lookup".
            return string.Empty;
        }

        /// <summary>
        /// Esf keys differ in part from the Ebx keys. These are the names the Esf check looks for
        /// in the "esf" sub-document and that EsfPermsBson reads.
        /// </summary>
        private static string GetKeyForEsfPermission(EsfPermission permission)
        {
            switch (permission)
            {
                case EsfPermission.CopyJob: return "copy_job";
                case EsfPermission.ColorCopy: return "color_copy";

                case EsfPermission.PrintJob: return "print_job";
                case EsfPermission.ColorPrint: return "color_print";
                

                case EsfPermission.FaxTransmission: return "fax_function";
                case EsfPermission.FaxReceivedPrint: return "fax_print";
                case EsfPermission.UsbColorPrint: return "usb_color_print";
                case EsfPermission.UsbPrint: return "usb_print";
                case EsfPermission.UsbScan: return "usb_scan";
                case EsfPermission.Ftp: return "ftp_function";
                case EsfPermission.Email: return "email_function";
                case EsfPermission.HeldJobs: return "held_jobs";


                
            }
            // This mirrors GetKeyForPermission: an unmapped Esf action yields an empty key and is
            // allowed.
            return string.Empty;
        }

        /// <summary>
        /// Checks whether the user may perform the given permission on the given device or queue.
        /// Entries for the given id win over entries without id; within each, the content types
        /// are checked in the order user, department, group, EntraID group, default.
        /// </summary>
        private PermissionCheckerResult HasUserPermission(IUser user, List<SecurityGroup> securityGroups, List<AzureAdGroup> azureAdGroups, OID deviceBsonId, string type, string queueKey, string permission)
        {
            BsonArray groups = new BsonArray();
            // Groups are matched by their domain GUID string, which is the same form Create stores
            // in "group_domain_guid".
            foreach (SecurityGroup group in securityGroups)
            {
                groups.Add(group.DomainGuid.ToString());
            }

            BsonArray groupsEntraId = new BsonArray();
            // Cloud groups are matched by object id, the same value Create stores in
            // "group_entra_id_object_id".
            foreach (AzureAdGroup group in azureAdGroups)
            {
                groupsEntraId.Add(group.ObjectId.ToString());
            }

            // permissionType stays empty for any other type string. The query then matches no
            // "type" value, nothing is found, and the method returns AllowPrint.
            string permissionType = "";
            if (type == "direct")
            {
                permissionType = PermissionType.Direct.ToString();
            }
            else if (type == "ebx")
            {
                permissionType = PermissionType.Ebx.ToString();
            }
            else if (type == "esf")
            {
                permissionType = PermissionType.Esf.ToString();
            }
            else if (type == "hp")
            {
                permissionType = PermissionType.Hp.ToString();
            }

            // Both keys are dotted paths into the nested document for the type. For example, type
            // "ebx" with queueKey "device_id" and permission "print_job" gives "ebx.device_id" and
            // "ebx.print_job".
            string idKey = type + "." + queueKey;
            string permKey = type + "." + permission;

            QueryAndCombiner andQuery = new QueryAndCombiner();
            andQuery.Add(Query.EQ("type", permissionType));
            // This matches entries for this exact queue or device and also entries that apply to
            // all of them, stored with a null or absent id. Both kinds are fetched in one query
            // and separated later by the offset.
            andQuery.Add(Query.Or(Query.EQ(idKey, deviceBsonId.ToBoid()), Query.EQ(idKey, BsonNull.Value), Query.NotExists(idKey)));
            // Only entries that actually set this permission to true or false are loaded. An entry
            // with the key missing or null stays out of the result and cannot take a slot.
            andQuery.Add(Query.And(Query.Exists(permKey), Query.NE(permKey, BsonNull.Value)));
            // This limits the results to the entries that apply to this user: their own user
            // entry, their department, any of their directory or cloud groups, and every default
            // entry.
            andQuery.Add(CreateContentTypeSubQuery(user, groups, groupsEntraId));

            // first five values for entries with id, last five for entries without id
            bool?[] values = new bool?[10];
            foreach (BsonDocument doc in new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindAs<BsonDocument>(andQuery.CombinedQuery))
            {
                if (doc.Contains("content_type") && doc.Contains(type))
                {
                    BsonDocument nested = doc[type].AsBsonDocument;
                    // An entry counts as id-specific when its nested document holds the id key
                    // with a value; otherwise its value goes into the second half of the array.
                    // For example, a user entry for this device lands in slot 0, and a user entry
                    // for all devices lands in slot 5.
                    int offset = nested.Contains(queueKey) && nested[queueKey] != null ? 0 : 5;
                    bool? value = nested.Contains(permission) ? nested[permission].AsNullableBoolean : null;

                    switch (EnumUtil.Parse<PermContentType>(doc["content_type"].AsString))
                    {
                        case PermContentType.User:
                            // User, department and default entries simply overwrite their slot. At
                            // most one entry per slot is expected, because Create reuses an
                            // existing document with the same type, target and content type.
                            values[offset] = value;
                            break;
                        case PermContentType.Department:
                            values[offset + 1] = value;
                            break;
                        case PermContentType.Group:
                            // A user can belong to several groups, so several group entries may
                            // match. Once one of them has stored false, later ones cannot
                            // overwrite it, so a single denying group outweighs any number of
                            // allowing groups. A null from a later group can replace an earlier
                            // true, but the query only returns entries whose permission key is set
                            // and not null.
                            if (values[offset + 2] != false) { values[offset + 2] = value; }
                            break;
                        case PermContentType.Group_Entra_Id:
                            // This applies the same rule to EntraID groups: a deny from any
                            // matching cloud group sticks regardless of the order the documents
                            // come back in.
                            if (values[offset + 3] != false) { values[offset + 3] = value; }
                            break;
                        case PermContentType.Default:
                            values[offset + 4] = value;
                            break;
                        default: break;
                    }
                }
                else
                {
                    // A matched document missing "content_type" or the nested type document is
                    // logged and does not take part in the decision.
                    Logger.System().Error("nok");
                }
            }

            // The first slot holding a value decides the result. true allows the action. false
            // reports which content type denied it, and each denial comes from one of the two
            // slots for that content type (for example 1 or 6 for department). Slots left null are
            // skipped, so an unset key falls through to the next, more general, source.
            for (int i = 0; i < values.Length; i++)
            {
                if (!values[i].HasValue) continue;

                if (values[i].Value) return PermissionCheckerResult.OK;
                if (i == 0 || i == 5) return PermissionCheckerResult.NoUserPerm;
                if (i == 1 || i == 6) return PermissionCheckerResult.NoDepartmentPerm;
                if (i == 2 || i == 7) return PermissionCheckerResult.NoGroupPerm;
                if (i == 3 || i == 8) return PermissionCheckerResult.NoGroupEntraIdPerm;
                // A deny that comes from a default entry is reported as NoDevice. This is the
                // value GenerateMessage turns into the "device" text.
                if (i == 4 || i == 9) return PermissionCheckerResult.NoDevicePerm;
            }

            // When no matching entry sets this permission at all, the action is allowed. An empty
            // collection therefore permits everything.
            return PermissionCheckerResult.OK;
        }

        #endregion
        #region Data Structs

        /// <summary>
        /// This object represents an PermissionDocumet from mongodb.
        /// It wraps the mongodb bson functionality.
        /// </summary>
        sealed class Permission : DBBson, IPermission
        {
            /// <summary>
            /// cached the bson node to not to touch mongodb for read access.
            /// </summary>
            private DirectPermsBson direct;
            private EbxPermsBson ebx;
            private HpPermsBson hp;
            private EsfPermsBson esf;

            /// <summary>
            /// internal constructor, pass in a mongodb
            /// bson document and the Permission class wraps your document.
            /// </summary>
            /// <param name="permBson">the underlying mongodb driver bson document</param>
            internal Permission(BsonDocument permBson)
                : base(permBson, CollectionName)
            {
            }

            /// <summary> See <see cref="quaravan.Core.DB.IPermission.Type"/> for details. </summary> 
            public PermissionType Type
            {
                // Unknown or missing type strings read as Direct rather than throwing.
                get { return quaravan.ToolBox.Misc.EnumUtil.Parse<PermissionType>(GetAsString(Keys.TYPE), PermissionType.Direct); }
            }

            /// <summary> See <see cref="quaravan.Core.DB.IPermission.ContentType"/> for details. </summary> 
            public PermContentType ContentType
            {
                // Unknown or missing content types read as Default.
                get { return quaravan.ToolBox.Misc.EnumUtil.Parse<PermContentType>(GetAsString(Keys.CONTENT_TYPE), PermContentType.Default); }
            }

            /// <summary> See <see cref="quaravan.Core.DB.IPermission.UserID"/> for details. </summary> 
            public OID UserID
            {
                get { return GetAsOID(Keys.USER_ID); }
            }

            /// <summary> See <see cref="quaravan.Core.DB.IPermission.DepartmentID"/> for details. </summary> 
            public OID DepartmentID
            {
                get { return GetAsOID(Keys.DEPARTMENT_ID); }
            }

            /// <summary> See <see cref="quaravan.Core.DB.IPermission.Group"/> for details. </summary> 
            public string Group
            {
                get { return GetAsString(Keys.GROUP); }
                set { SetString(Keys.GROUP, value); }
            }
            /// <summary> See <see cref="quaravan.Core.DB.IPermission.GroupDomainGuid"/> for details. </summary> 
            public DomainGuid GroupDomainGuid
            {
                // The outcome for a document without group_domain_guid, such as a non-group entry,
                // depends on DomainGuid.Parse.
                get { return DomainGuid.Parse(GetAsString(Keys.GROUP_DOMAIN_GUID)); }
                set { SetString(Keys.GROUP_DOMAIN_GUID, value.ToString()); }
            }

            /// <summary> See <see cref="quaravan.Core.DB.IPermission.GroupGuid"/> for details. </summary> 
            public string GroupGuid
            {
                get { return GetAsString(Keys.GROUP_GUID); }
                set { SetString(Keys.GROUP_GUID, value); }
            }

            /// <summary> See <see cref="quaravan.Core.DB.IPermission.GroupDomain"/> for details. </summary> 
            public OID GroupDomain
            {
                get { return GetAsOID(Keys.GROUP_DOMAIN); }
                set { SetOID(Keys.GROUP_DOMAIN, value); }
            }

            /// <summary> See <see cref="quaravan.Core.DB.IPermission.GroupEntraIdDiplayName"/> for details. </summary> 
            public string GroupEntraIdDiplayName
            {
                get { return GetAsString(Keys.GROUP_ENTRA_ID_DISPLAY_NAME); }
                set { SetString(Keys.GROUP_ENTRA_ID_DISPLAY_NAME, value); }
            }

            /// <summary> See <see cref="quaravan.Core.DB.IPermission.GroupEntraIdDomain"/> for details. </summary> 
            public OID GroupEntraIdDomain
            {
                get { return GetAsOID(Keys.GROUP_ENTRA_ID_DOMAIN); }
                set { SetOID(Keys.GROUP_ENTRA_ID_DOMAIN, value); }
            }

            /// <summary> See <see cref="quaravan.Core.DB.IPermission.GroupEntraIdDomainHrn"/> for details. </summary> 
            public string GroupEntraIdDomainHrn
            {
                get { return GetAsString(Keys.GROUP_ENTRA_ID_DOMAIN_HRN); }
                set { SetString(Keys.GROUP_ENTRA_ID_DOMAIN_HRN, value); }
            }

            /// <summary> See <see cref="quaravan.Core.DB.IPermission.GroupEntraIdObjectId"/> for details. </summary> 
            public string GroupEntraIdObjectId
            {
                get { return GetAsString(Keys.GROUP_ENTRA_ID_OBJECT_ID); }
                set { SetString(Keys.GROUP_ENTRA_ID_OBJECT_ID, value); }
            }

            /// <summary> See <see cref="quaravan.Core.DB.IPermission.DirectPermsOrNull"/> for details. </summary> 
            public IDirectPermissions DirectPermsOrNull
            {
                get
                {
                    // A sub-document that is present but null counts as absent. Once one wrapper
                    // has been returned, the same instance is returned while the key stays
                    // present.
                    if (bson.Contains(Keys.DIRECT) && !bson[Keys.DIRECT].IsBsonNull)
                    {
                        if (direct != null) return direct;
                        return direct = new DirectPermsBson(this);
                    }
                    else return null;
                }
            }

            /// <summary> See <see cref="quaravan.Core.DB.IPermission.EbxPermsOrNull"/> for details. </summary> 
            public IEbxPermissions EbxPermsOrNull
            {
                get
                {
                    if (bson.Contains(Keys.EBX) && !bson[Keys.EBX].IsBsonNull)
                    {
                        if (ebx != null) return ebx;
                        return ebx = new EbxPermsBson(this);
                    }
                    else return null;
                }
            }

            /// <summary> See <see cref="quaravan.Core.DB.IPermission.HpPermsOrNull"/> for details. </summary> 
            public IHpPermissions HpPermsOrNull
            {
                get
                {
                    if (bson.Contains(Keys.HP) && !bson[Keys.HP].IsBsonNull)
                    {
                        if (hp != null) return hp;
                        return hp = new HpPermsBson(this);
                    }
                    else return null;
                }
            }

            /// <summary> See <see cref="quaravan.Core.DB.IPermission.Created"/> for details. </summary> 
            public DateTime Created
            {
                get { return GetAsDateTime(Keys.CREATED); }
            }
            
            public IEsfPermissions EsfPermsOrNull
            {
                get
                {
                    if (bson.Contains(Keys.ESF) && !bson[Keys.ESF].IsBsonNull)
                    {
                        if (esf != null) return esf;
                        return esf = new EsfPermsBson(this);
                    }
                    else return null;
                }
            }

            /// <summary>
            /// The permission keys for permission mongodb documents
            /// </summary>
            internal struct Keys
            {
                /// <summary>
                /// These names must match the string literals used in Create and in the queries,
                /// because the two are not tied together by the compiler.
                /// </summary>
                internal const string TYPE = "type";
                internal const string CONTENT_TYPE = "content_type";
                internal const string USER_ID = "user_id";
                internal const string DEPARTMENT_ID = "department_id";
                internal const string GROUP = "group";
                internal const string GROUP_GUID = "group_guid";
                internal const string GROUP_DOMAIN = "group_domain";
                internal const string GROUP_DOMAIN_HRN = "group_domain_hrn";
                internal const string GROUP_DOMAIN_GUID = "group_domain_guid";
                internal const string GROUP_ENTRA_ID_DISPLAY_NAME = "group_entra_id_display_name";
                internal const string GROUP_ENTRA_ID_DOMAIN= "group_entra_id_domain";
                /// <summary>
                /// The constant name says DOMAIN_HRN, but the field name is "group_entra_id_hrn",
                /// the name Create writes.
                /// </summary>
                internal const string GROUP_ENTRA_ID_DOMAIN_HRN = "group_entra_id_hrn";
                internal const string GROUP_ENTRA_ID_OBJECT_ID = "group_entra_id_object_id";
                internal const string CREATED = "created";
                internal const string DIRECT = "direct";
                internal const string QUEUE_ID = "queue_id";
                internal const string DIRECT_PRINT = "print";
                internal const string DIRECT_COLOR = "color";
                internal const string EBX = "ebx";

                internal const string ESF = "esf";
                internal const string DEVICE_ID = "device_id";
                internal const string COPY_JOB = "copy_job";
                internal const string PRINT_JOB = "print_job";
                internal const string PRINT_MANAGEMENT = "print_management";
                internal const string REMOTE_SCAN = "remote_scan";
                internal const string INTERNET_FAX_TRANSMISSION = "internet_fax_transmission";
                internal const string FAX_TRANSMISSION = "fax_transmission";
                internal const string FAX_RECEIVED_PRINT = "fax_received_print";
                internal const string COLOR_PRINT = "color_print";
                internal const string STORE_TO_LOCAL_STORAGE = "store_to_local_storage";
                internal const string STORE_TO_USB_DEVICE = "store_to_usb_device";
                internal const string SEND_EMAIL = "send_email";
                internal const string STORE_TO_REMOTE_SERVER = "store_to_remote_server";
                internal const string WSSCAN_PUSH = "wsscan_push";
                internal const string EFILING_ACCESS = "efiling_access";
                internal const string COLOR_COPY = "color_copy";
                internal const string FAX_FUNCTION = "fax_function";
                internal const string FAX_PRINT = "fax_print";
                internal const string USB_COLOR_PRINT = "usb_color_print";
                internal const string USB_PRINT = "usb_print";
                internal const string USB_SCAN = "usb_scan";
                internal const string FTP_FUNCTION = "ftp_function";
                internal const string HELD_JOBS = "held_jobs";
                internal const string EMAIL_FUNCTION = "email_function";
                internal const string HP = "hp";
            }

            /// <summary>
            /// Object wrapping mongo db direct permissions
            /// </summary>
            public sealed class DirectPermsBson : DBBson.DBNestedBson, IDirectPermissions
            {
                public DirectPermsBson(Permission parent) : base(parent, Keys.DIRECT) { }

                public MongoDB.Bson.BsonDocument AsBsonDocument()
                {
                    return bson;
                }

                /// <summary> See <see cref="quaravan.Core.DB.IDirectPermissions.QueueID"/> for details. </summary> 
                public OID QueueID
                {
                    get { return GetAsOID(Keys.QUEUE_ID); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IDirectPermissions.Print"/> for details. </summary> 
                public bool? Print
                {
                    get { return GetAsNullableBool(Keys.DIRECT_PRINT); }
                    set { SetNullableBool(Keys.DIRECT_PRINT, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IDirectPermissions.Color"/> for details. </summary> 
                public bool? Color
                {
                    get { return GetAsNullableBool(Keys.DIRECT_COLOR); }
                    set { SetNullableBool(Keys.DIRECT_COLOR, value); }
                }
            }

            /// <summary>
            /// Object wrapping mongo db ebx permissions
            /// </summary>
            public sealed class EbxPermsBson : DBBson.DBNestedBson, IEbxPermissions
            {
                public EbxPermsBson(Permission parent) : base(parent, Keys.EBX) { }

                public MongoDB.Bson.BsonDocument AsBsonDocument()
                {
                    return bson;
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEbxPermissions.DeviceID"/> for details. </summary> 
                public OID DeviceID
                {
                    get { return GetAsOID(Keys.DEVICE_ID); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEbxPermissions.CopyJob"/> for details. </summary> 
                public bool? CopyJob
                {
                    get { return GetAsNullableBool(Keys.COPY_JOB); }
                    set { SetNullableBool(Keys.COPY_JOB, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEbxPermissions.PrintJob"/> for details. </summary> 
                public bool? PrintJob
                {
                    get { return GetAsNullableBool(Keys.PRINT_JOB); }
                    set { SetNullableBool(Keys.PRINT_JOB, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEbxPermissions.PrintManagement"/> for details. </summary> 
                public bool? PrintManagement
                {
                    get { return GetAsNullableBool(Keys.PRINT_MANAGEMENT); }
                    set { SetNullableBool(Keys.PRINT_MANAGEMENT, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEbxPermissions.RemoteScan"/> for details. </summary> 
                public bool? RemoteScan
                {
                    get { return GetAsNullableBool(Keys.REMOTE_SCAN); }
                    set { SetNullableBool(Keys.REMOTE_SCAN, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEbxPermissions.InternetFaxTransmission"/> for details. </summary> 
                public bool? InternetFaxTransmission
                {
                    get { return GetAsNullableBool(Keys.INTERNET_FAX_TRANSMISSION); }
                    set { SetNullableBool(Keys.INTERNET_FAX_TRANSMISSION, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEbxPermissions.FaxTransmission"/> for details. </summary> 
                public bool? FaxTransmission
                {
                    get { return GetAsNullableBool(Keys.FAX_TRANSMISSION); }
                    set { SetNullableBool(Keys.FAX_TRANSMISSION, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEbxPermissions.FaxReceivedPrint"/> for details. </summary> 
                public bool? FaxReceivedPrint
                {
                    get { return GetAsNullableBool(Keys.FAX_RECEIVED_PRINT); }
                    set { SetNullableBool(Keys.FAX_RECEIVED_PRINT, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEbxPermissions.ColorPrint"/> for details. </summary> 
                public bool? ColorPrint
                {
                    get { return GetAsNullableBool(Keys.COLOR_PRINT); }
                    set { SetNullableBool(Keys.COLOR_PRINT, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEbxPermissions.StoreToLocalStorage"/> for details. </summary> 
                public bool? StoreToLocalStorage
                {
                    get { return GetAsNullableBool(Keys.STORE_TO_LOCAL_STORAGE); }
                    set { SetNullableBool(Keys.STORE_TO_LOCAL_STORAGE, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEbxPermissions.StoreToUSBDevice"/> for details. </summary> 
                public bool? StoreToUSBDevice
                {
                    get { return GetAsNullableBool(Keys.STORE_TO_USB_DEVICE); }
                    set { SetNullableBool(Keys.STORE_TO_USB_DEVICE, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEbxPermissions.SendEmail"/> for details. </summary> 
                public bool? SendEmail
                {
                    get { return GetAsNullableBool(Keys.SEND_EMAIL); }
                    set { SetNullableBool(Keys.SEND_EMAIL, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEbxPermissions.StoreToRemoteServer"/> for details. </summary> 
                public bool? StoreToRemoteServer
                {
                    get { return GetAsNullableBool(Keys.STORE_TO_REMOTE_SERVER); }
                    set { SetNullableBool(Keys.STORE_TO_REMOTE_SERVER, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEbxPermissions.WSScanPush"/> for details. </summary> 
                public bool? WSScanPush
                {
                    get { return GetAsNullableBool(Keys.WSSCAN_PUSH); }
                    set { SetNullableBool(Keys.WSSCAN_PUSH, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEbxPermissions.eFilingAccess"/> for details. </summary> 
                public bool? eFilingAccess
                {
                    get { return GetAsNullableBool(Keys.EFILING_ACCESS); }
                    set { SetNullableBool(Keys.EFILING_ACCESS, value); }
                }

                /// <summary>
                /// Every Ebx key is emitted, with null for unset values, so clients always receive
                /// the full key set.
                /// </summary>
                public Newtonsoft.Json.Linq.JObject AsJson()
                {
                    Newtonsoft.Json.Linq.JObject json = new Newtonsoft.Json.Linq.JObject();
                    string[] keys = new string[]{
                        Keys.COPY_JOB, Keys.PRINT_JOB, Keys.PRINT_MANAGEMENT, Keys.REMOTE_SCAN, Keys.INTERNET_FAX_TRANSMISSION, Keys.FAX_TRANSMISSION, Keys.FAX_RECEIVED_PRINT,
                        Keys.COLOR_PRINT, Keys.STORE_TO_LOCAL_STORAGE, Keys.STORE_TO_USB_DEVICE, Keys.SEND_EMAIL, Keys.STORE_TO_REMOTE_SERVER, Keys.WSSCAN_PUSH, Keys.EFILING_ACCESS
                    };

                    foreach (string key in keys)
                    {
                        json.Add(key, GetAsNullableBool(key));
                    }

                    return json;
                }
            }

            /// <summary>
            /// Object wrapping mongo db esf permissions
            /// </summary>
            public sealed class EsfPermsBson : DBBson.DBNestedBson, IEsfPermissions
            {
                public EsfPermsBson(Permission parent) : base(parent, Keys.ESF) { }

                public MongoDB.Bson.BsonDocument AsBsonDocument()
                {
                    return bson;
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEsfPermissions.DeviceID"/> for details. </summary> 
                public OID DeviceID
                {
                    get { return GetAsOID(Keys.DEVICE_ID); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEsfPermissions.CopyJob"/> for details. </summary> 
                public bool? CopyJob
                {
                    get { return GetAsNullableBool(Keys.COPY_JOB); }
                    set { SetNullableBool(Keys.COPY_JOB, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEsfPermissions.ColorCopy"/> for details. </summary> 
                public bool? ColorCopy
                {
                    get { return GetAsNullableBool(Keys.COLOR_COPY); }
                    set { SetNullableBool(Keys.COLOR_COPY, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEsfPermissions.PrintJob"/> for details. </summary> 
                public bool? PrintJob
                {
                    get { return GetAsNullableBool(Keys.PRINT_JOB); }
                    set { SetNullableBool(Keys.PRINT_JOB, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEsfPermissions.ColorPrint"/> for details. </summary> 
                public bool? ColorPrint
                {
                    get { return GetAsNullableBool(Keys.COLOR_PRINT); }
                    set { SetNullableBool(Keys.COLOR_PRINT, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEsfPermissions.FaxFunction"/> for details. </summary> 
                public bool? FaxFunction
                {
                    get { return GetAsNullableBool(Keys.FAX_FUNCTION); }
                    set { SetNullableBool(Keys.FAX_FUNCTION, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEsfPermissions.FaxPrint"/> for details. </summary> 
                public bool? FaxPrint
                {
                    get { return GetAsNullableBool(Keys.FAX_PRINT); }
                    set { SetNullableBool(Keys.FAX_PRINT, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEsfPermissions.UsbColorPrint"/> for details. </summary> 
                public bool? UsbColorPrint
                {
                    get { return GetAsNullableBool(Keys.USB_COLOR_PRINT); }
                    set { SetNullableBool(Keys.USB_COLOR_PRINT, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEsfPermissions.UsbPrint"/> for details. </summary> 
                public bool? UsbPrint
                {
                    get { return GetAsNullableBool(Keys.USB_PRINT); }
                    set { SetNullableBool(Keys.USB_PRINT, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEsfPermissions.UsbScan"/> for details. </summary> 
                public bool? UsbScan
                {
                    get { return GetAsNullableBool(Keys.USB_SCAN); }
                    set { SetNullableBool(Keys.USB_SCAN, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEsfPermissions.FtpFunction"/> for details. </summary> 
                public bool? FtpFunction
                {
                    get { return GetAsNullableBool(Keys.FTP_FUNCTION); }
                    set { SetNullableBool(Keys.FTP_FUNCTION, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEsfPermissions.HeldJobFunction"/> for details. </summary> 
                public bool? HeldJobFunction
                {
                    get { return GetAsNullableBool(Keys.HELD_JOBS); }
                    set { SetNullableBool(Keys.HELD_JOBS, value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IEsfPermissions.EmailFunction"/> for details. </summary> 
                public bool? EmailFunction
                {
                    get { return GetAsNullableBool(Keys.EMAIL_FUNCTION); }
                    set { SetNullableBool(Keys.EMAIL_FUNCTION, value); }
                }

                /// <summary>
                /// The Esf JSON uses the Esf key names from GetKeyForEsfPermission, not the names
                /// Create seeds for Esf defaults.
                /// </summary>
                public Newtonsoft.Json.Linq.JObject AsJson()
                {
                    Newtonsoft.Json.Linq.JObject json = new Newtonsoft.Json.Linq.JObject();
                    string[] keys = new string[]{
                        Keys.COPY_JOB, Keys.COLOR_COPY, Keys.PRINT_JOB, Keys.COLOR_PRINT, 
                        Keys.FAX_FUNCTION, Keys.FAX_PRINT, Keys.USB_COLOR_PRINT, Keys.USB_PRINT, Keys.USB_SCAN, Keys.FTP_FUNCTION, Keys.HELD_JOBS, Keys.EMAIL_FUNCTION
                    };

                    foreach (string key in keys)
                    {
                        json.Add(key, GetAsNullableBool(key));
                    }

                    return json;
                }
            }

            /// <summary>
            /// Object wrapping mongo db hp permissions
            /// </summary>
            public sealed class HpPermsBson : DBBson.DBNestedBson, IHpPermissions
            {
                public HpPermsBson(Permission parent) : base(parent, Keys.HP) { }

                public MongoDB.Bson.BsonDocument AsBsonDocument()
                {
                    return bson;
                }

                /// <summary> See <see cref="quaravan.Core.DB.IHpPermissions.DeviceID"/> for details. </summary> 
                public OID DeviceID
                {
                    get { return GetAsOID(Keys.DEVICE_ID); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IHpPermissions.TalleZoPrint"/> for details. </summary> 
                public bool? TalleZoPrint
                {
                    get { return GetAsNullableBool("tallezo_print"); }
                    set { SetNullableBool("tallezo_print", value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IHpPermissions.TalleZoCopy"/> for details. </summary> 
                public bool? TalleZoCopy
                {
                    get { return GetAsNullableBool("tallezo_copy"); }
                    set { SetNullableBool("tallezo_copy", value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IHpPermissions.TalleZoScan"/> for details. </summary> 
                public bool? TalleZoScan
                {
                    get { return GetAsNullableBool("tallezo_scan"); }
                    set { SetNullableBool("tallezo_scan", value); }
                }
                /// <summary> See <see cref="quaravan.Core.DB.IHpPermissions.AdminSettings"/> for details. </summary> 
                public bool? AdminSettings
                {
                    get { return GetAsNullableBool("settings"); }
                    set { SetNullableBool("settings", value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IHpPermissions.Contacts"/> for details. </summary> 
                public bool? Contacts
                {
                    get { return GetAsNullableBool("contacts"); }
                    set { SetNullableBool("contacts", value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IHpPermissions.Fax"/> for details. </summary> 
                public bool? Fax
                {
                    get { return GetAsNullableBool("fax"); }
                    set { SetNullableBool("fax", value); }
                }


                /// <summary> See <see cref="quaravan.Core.DB.IHpPermissions.DetailsOrCancelAnyUsersJob"/> for details. </summary> 
                public bool? DetailsOrCancelAnyUsersJob
                {
                    get { return GetAsNullableBool("details_or_cancel_any_users_job"); }
                    set { SetNullableBool("details_or_cancel_any_users_job", value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IHpPermissions.Copy"/> for details. </summary> 
                public bool? Copy
                {
                    get { return GetAsNullableBool("copy"); }
                    set { SetNullableBool("copy", value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IHpPermissions.MakeAColorCopy"/> for details. </summary> 
                public bool? MakeAColorCopy
                {
                    get { return GetAsNullableBool("make_a_color_copy"); }
                    set { SetNullableBool("make_a_color_copy", value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IHpPermissions.OneSidedCopyOutput"/> for details. </summary> 
                public bool? OneSidedCopyOutput
                {
                    get { return GetAsNullableBool("one_sided_copy_output"); }
                    set { SetNullableBool("one_sided_copy_output", value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IHpPermissions.AbilityToModifyTraySizeAndTypeSettings"/> for details. </summary> 
                public bool? AbilityToModifyTraySizeAndTypeSettings
                {
                    get { return GetAsNullableBool("ability_to_modify_tray_size_and_type_settings"); }
                    set { SetNullableBool("ability_to_modify_tray_size_and_type_settings", value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IHpPermissions.PrintInColor"/> for details. </summary> 
                public bool? PrintInColor
                {
                    get { return GetAsNullableBool("print_in_color"); }
                    set { SetNullableBool("print_in_color", value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IHpPermissions.PrintFromUsbDrive"/> for details. </summary> 
                public bool? PrintFromUsbDrive
                {
                    get { return GetAsNullableBool("print_from_usb_drive"); }
                    set { SetNullableBool("print_from_usb_drive", value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IHpPermissions.PrintFromJobStorage"/> for details. </summary> 
                public bool? PrintFromJobStorage
                {
                    get { return GetAsNullableBool("print_from_job_storage"); }
                    set { SetNullableBool("print_from_job_storage", value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IHpPermissions.Email"/> for details. </summary> 
                public bool? Email
                {
                    get { return GetAsNullableBool("email"); }
                    set { SetNullableBool("email", value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IHpPermissions.AbilityToEditTheFromFieldForEmail"/> for details. </summary> 
                public bool? AbilityToEditTheFromFieldForEmail
                {
                    get { return GetAsNullableBool("ability_to_edit_the_from_field_for_email"); }
                    set { SetNullableBool("ability_to_edit_the_from_field_for_email", value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IHpPermissions.ScanToNetworkFolder"/> for details. </summary> 
                public bool? ScanToNetworkFolder
                {
                    get { return GetAsNullableBool("scan_to_network_folder"); }
                    set { SetNullableBool("scan_to_network_folder", value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IHpPermissions.ScanToUsbDrive"/> for details. </summary> 
                public bool? ScanToUsbDrive
                {
                    get { return GetAsNullableBool("scan_to_usb_drive"); }
                    set { SetNullableBool("scan_to_usb_drive", value); }
                }

                /// <summary> See <see cref="quaravan.Core.DB.IHpPermissions.ScanToJobStorage"/> for details. </summary> 
                public bool? ScanToJobStorage
                {
                    get { return GetAsNullableBool("scan_to_job_storage"); }
                    set { SetNullableBool("scan_to_job_storage", value); }
                }

                public Newtonsoft.Json.Linq.JObject AsJson()
                {
                    Newtonsoft.Json.Linq.JObject json = new Newtonsoft.Json.Linq.JObject();
                    // This key list is repeated in AsStringList, and the two must be kept
                    // identical.
                    string[] keys = new string[]{
                        "tallezo_print", "tallezo_copy", "tallezo_scan", "settings", "contacts", "fax", "details_or_cancel_any_users_job", "print_from_job_storage",
                        "copy", "make_a_color_copy", "one_sided_copy_output","ability_to_modify_tray_size_and_type_settings", "print_in_color", "print_from_usb_drive",
                        "email","ability_to_edit_the_from_field_for_email","scan_to_network_folder","scan_to_usb_drive","scan_to_job_storage"
                    };

                    foreach (string key in keys)
                    {
                        json.Add(key, GetAsNullableBool(key));
                    }

                    return json;
                }

                /// <summary>
                /// The same HP key names as AsJson, in the same order.
                /// </summary>
                public List<string> AsStringList()
                {
                    return new List<string> { 
                        "tallezo_print", "tallezo_copy", "tallezo_scan", "settings", "contacts", "fax", "details_or_cancel_any_users_job", "print_from_job_storage",
                        "copy", "make_a_color_copy", "one_sided_copy_output","ability_to_modify_tray_size_and_type_settings", "print_in_color", "print_from_usb_drive",
                        "email","ability_to_edit_the_from_field_for_email","scan_to_network_folder","scan_to_usb_drive","scan_to_job_storage"
                    };
                }
            }
        }
        #endregion
    }
}
