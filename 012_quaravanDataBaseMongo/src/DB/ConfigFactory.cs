/*
 * Reads and writes key/value pairs that live as fields of one document in the config collection,
 * and caches that document so reads hit the database at most once per TTL. On a small-business
 * host the cached document, its last-read time and its TTL are kept in static dictionaries keyed
 * by SmallBusiness.StaticUid, and InitSmallBusiness must register that uid first. On any other
 * host each ConfigFactory instance keeps its own cached copy. Writes go to the database first and
 * then patch the matching cache in place. Failures are logged and turned into the default value or
 * false instead of being thrown.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.ToolBox.Cloud;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;

namespace quaravan.DataBase.Mongo.DB
{
    public sealed class ConfigFactory : IConfigFactory
    {
        public static readonly string CollectionName = "config";

        /// <summary>
        /// Per instance, like the cache below: each instance reloads its own cache once its TTL
        /// runs out.
        /// </summary>
        private DateTime configCacheLastRead = DateTime.MinValue;
        /// <summary>
        /// Shared by every instance; with 5000, a document read at 10:00:00.000 is read again on
        /// the first call at or after 10:00:05.000.
        /// </summary>
        private static int configCacheTtl = 5000; //milliseconds
        private BsonDocument cache = null;

        /// <summary>
        /// Entries are added only through InitSmallBusiness; a uid that was never registered makes
        /// the indexers in GetValue throw KeyNotFoundException.
        /// </summary>
        private static ConcurrentDictionary<string, DateTime> configCacheLastReadSmallBusiness = new ConcurrentDictionary<string, DateTime>();
        private static ConcurrentDictionary<string, int> configCacheTtlSmallBusiness = new ConcurrentDictionary<string, int>();
        private static ConcurrentDictionary<string, BsonDocument> cacheSmallBusiness = new ConcurrentDictionary<string, BsonDocument>();

        /// <summary>
        /// TryAdd leaves an existing entry untouched, so calling this again keeps any cached
        /// document and timestamp already held for that uid.
        /// </summary>
        public static void InitSmallBusiness(string uid = null)
        {
            if (uid != null)
            {
                configCacheLastReadSmallBusiness.TryAdd(uid, DateTime.MinValue);
                configCacheTtlSmallBusiness.TryAdd(uid, 5000); //milliseconds
                cacheSmallBusiness.TryAdd(uid, null);
            }
            else
            {
                // With no uid given, every small-business entry from the startup info is
                // registered.
                foreach (var d in CloudManager.StartupInfo.SmallBusinessDatas)
                {
                    configCacheLastReadSmallBusiness.TryAdd(d.Uid, DateTime.MinValue);
                    configCacheTtlSmallBusiness.TryAdd(d.Uid, 5000); //milliseconds
                    cacheSmallBusiness.TryAdd(d.Uid, null);
                }
            }
        }

        public TDataType GetValue<TDataType>(string key, TDataType defaultValue, bool isSmallBusinessSystem = false, [CallerMemberName] String functionName = "", [CallerFilePath] String filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            try
            {
                // Callers that flag a small-business system always get the default, without
                // touching the cache or the database.
                if (isSmallBusinessSystem)
                {
                    return defaultValue;
                }

                if (MongoDbClient.IsAccessible)
                {
                    if (CloudManager.StartupInfo.IsSmallBusinessHost)
                    {
                        var smallBusinessUid = SmallBusiness.StaticUid;
                        // Update cache once every ttl
                        if (DateTime.Now >= configCacheLastReadSmallBusiness[smallBusinessUid].AddMilliseconds(configCacheTtlSmallBusiness[smallBusinessUid]))
                        {
                            try
                            {
                                var mongoConfigCollection = new MongoDbClient().GetDatabase().GetCollection<BsonDocument>(ConfigFactory.CollectionName);
                                cacheSmallBusiness[smallBusinessUid] = mongoConfigCollection.FindOne();
                            }
                            catch (Exception ex)
                            {
                                var msg = "key=" + key + " --- " + Path.GetFileNameWithoutExtension(filePath) + "." + functionName + " [" + lineNumber + "]";
                                Logger.System().Error(msg + " ==> " + ex);
                                // Rethrowing leaves the last-read time unchanged, so the next call
                                // tries the read again; the outer catch logs the error a second
                                // time and returns the default.
                                throw ex;
                            }
                            configCacheLastReadSmallBusiness[smallBusinessUid] = DateTime.Now;
                        }

                        // A null document means the collection was empty when last read, so every
                        // key falls back to the default.
                        if (cacheSmallBusiness[smallBusinessUid] == null || (!cacheSmallBusiness[smallBusinessUid].Contains(key)))
                        {
                            return defaultValue;
                        }
                        // The cast is an unboxing of the mapped .NET value, so the requested type
                        // must match the stored one exactly: an Int32 field read as long throws
                        // InvalidCastException, which the outer catch turns into the default.
                        return (TDataType)BsonTypeMapper.MapToDotNetValue(cacheSmallBusiness[smallBusinessUid][key]);
                    }
                    else
                    {
                        // Update cache once every ttl
                        if (DateTime.Now >= configCacheLastRead.AddMilliseconds(configCacheTtl))
                        {
                            try
                            {
                                var mongoConfigCollection = new MongoDbClient().GetDatabase().GetCollection<BsonDocument>(ConfigFactory.CollectionName);
                                cache = mongoConfigCollection.FindOne();
                            }
                            catch (Exception ex)
                            {
                                var msg = "key=" + key + " --- " + Path.GetFileNameWithoutExtension(filePath) + "." + functionName + " [" + lineNumber + "]";
                                Logger.System().Error(msg + " ==> " + ex);
                                throw ex;
                            }
                            configCacheLastRead = DateTime.Now;
                        }

                        // Same lookup as the small-business branch, but against this instance's
                        // own cache.
                        if (cache == null || !cache.Contains(key))
                        {
                            return defaultValue;
                        }
                        return (TDataType)BsonTypeMapper.MapToDotNetValue(cache[key]);
                    }
                }
                else
                {
                    // Database is not yet accessible
                    return defaultValue;
                }
            }
            catch (Exception ex)
            {
                Logger.System().Error("key=" + key + " Exception=" + ex);

                return defaultValue;
            }
        }

        public bool SetValue<TDataType>(string key, TDataType value, [CallerMemberName] String functionName = "", [CallerFilePath] String filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            if (!MongoDbClient.IsAccessible)
            {
                Logger.System().Error("key=" + key + " Exception=Db is not accessible yet");
                return false;
            }

            try
            {
                // The value is converted to BSON before any database call, so a type with no BSON
                // mapping fails here and ends in the outer catch, which returns false.
                var bson = BsonTypeMapper.MapToBsonValue(value);
                try
                {
                    var mongoConfigCollection = new MongoDbClient().GetDatabase().GetCollection<BsonDocument>(ConfigFactory.CollectionName);

                    WriteConcernResult res;
                    // The first write creates the single config document; every later write sets
                    // the field on it.
                    if (mongoConfigCollection.FindOne() == null)
                    {
                        res = mongoConfigCollection.Insert(new BsonDocument { { key, bson } });
                    }
                    else
                    {
                        // Query.Null matches any document, and without UpdateFlags.Multi only one
                        // is updated, which fits a collection meant to hold a single document.
                        res = mongoConfigCollection.Update(Query.Null, Update.Set(key, bson), WriteConcern.Acknowledged);
                    }

                    if (res.Ok)
                    {
                        // Cache new or updated value
                        if (CloudManager.StartupInfo.IsSmallBusinessHost)
                        {
                            // A cache that is still null, because it was never loaded or the
                            // collection was empty, is started as an empty document so the key can
                            // be stored.
                            if (cacheSmallBusiness[SmallBusiness.StaticUid] == null)
                            {
                                cacheSmallBusiness[SmallBusiness.StaticUid] = new BsonDocument();
                            }
                            cacheSmallBusiness[SmallBusiness.StaticUid][key] = bson;
                        }
                        else
                        {
                            if (cache == null)
                            {
                                cache = new BsonDocument();
                            }
                            cache[key] = bson;
                        }
                    }

                    return res.Ok;
                }
                catch (Exception ex)
                {
                    var msg = "key=" + key + " value=" + value?.ToString() + " --- " + Path.GetFileNameWithoutExtension(filePath) + "." + functionName + " [" + lineNumber + "]";
                    Logger.System().Error(msg + " ==> " + ex);
                    // Rethrown so the outer catch logs it once more and returns false, which keeps
                    // exceptions from reaching the caller.
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                Logger.System().Error("key=" + key + " Exception=" + ex);

                return false;
            }
        }

        public bool UnsetValue(string key, [CallerMemberName] String functionName = "", [CallerFilePath] String filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            if (!MongoDbClient.IsAccessible)
            {
                Logger.System().Error("key=" + key + " Exception=Db is not accessible yet");
                return false;
            }

            try
            {
                try
                {
                    var mongoConfigCollection = new MongoDbClient().GetDatabase().GetCollection<BsonDocument>(ConfigFactory.CollectionName);
                    // With no config document there is nothing to unset, so this counts as success
                    // and no update is sent.
                    if (mongoConfigCollection.FindOne() == null)
                    {
                        // No document yet, thus no entries
                        return true;
                    }

                    WriteConcernResult res = mongoConfigCollection.Update(Query.Null, Update.Unset(key), WriteConcern.Acknowledged);

                    if (res.Ok)
                    {
                        // Remove single entry from cache
                        if (CloudManager.StartupInfo.IsSmallBusinessHost)
                        {
                            // The null-conditional skips the cache when it has not been loaded;
                            // that cache picks up the change on its next TTL refresh.
                            cacheSmallBusiness[SmallBusiness.StaticUid]?.Remove(key);
                        }
                        else
                        {
                            cache?.Remove(key);
                        }
                    }

                    return res.Ok;
                }
                catch (Exception ex)
                {
                    var msg = "key=" + key + " --- " + Path.GetFileNameWithoutExtension(filePath) + "." + functionName + " [" + lineNumber + "]";
                    Logger.System().Error(msg + " ==> " + ex);
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                // Every failure ends here as false after logging, matching how SetValue reports
                // errors.
                Logger.System().Error("key=" + key + " Exception=" + ex);

                return false;
            }
        }
    }
}
