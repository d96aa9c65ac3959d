/*
 * Serves typed settings from the first document of the MongoDB "config_pm" collection, keeping a
 * cached copy that is refreshed once its 5000 ms TTL has passed. Small-business hosts keep the
 * copy, read time and TTL in static dictionaries indexed by SmallBusiness.StaticUid, which
 * InitSmallBusiness must fill first. Other hosts use a static timestamp with the instance field
 * cache. SetValue and PullValue write through to the database and update the cache only after an
 * Ok write result. Lookup failures return the caller's default, and write failures return false.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.IO;
using System.Diagnostics;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.PrinterManager.Log;
using quaravan.ToolBox.Cloud;

namespace quaravan.PrinterManager.DB
{
	public sealed class ConfigPMFactory : IConfigFactory
	{
		/// <summary>
		/// MinValue makes the first lookup read the database whatever the current time is.
		/// </summary>
		private static DateTime configCacheLastRead = DateTime.MinValue;

		/// <summary>
		/// Milliseconds between reads. With a read at 08:30:00.000 the cached copy serves calls
		/// until 08:30:04.999.
		/// </summary>
		private static int configCacheTtl = 5000;

		private static ConcurrentDictionary<string, DateTime> configCacheLastReadSmallBusiness = new ConcurrentDictionary<string, DateTime>();

		private static ConcurrentDictionary<string, int> configCacheTtlSmallBusiness = new ConcurrentDictionary<string, int>();

		/// <summary>
		/// Cached document per small-business uid. A null value means not read yet or an empty
		/// collection, and both make lookups return the default.
		/// </summary>
		private static ConcurrentDictionary<string, BsonDocument> cacheSmallBusiness = new ConcurrentDictionary<string, BsonDocument>();

		private const string COLLECTION_NAME = "config_pm";

		/// <summary>
		/// Filled by reads, SetValue and PullValue. Lookups treat null as having no keys.
		/// </summary>
		private BsonDocument cache;

		/// <summary>
		/// Passing null seeds every uid listed in SmallBusinessDatas. Existing entries survive,
		/// because TryAdd does not overwrite.
		/// </summary>
		public static void InitSmallBusiness(string uid = null)
		{
			if (uid != null)
			{
				configCacheLastReadSmallBusiness.TryAdd(uid, DateTime.MinValue);
				configCacheTtlSmallBusiness.TryAdd(uid, 5000);
				cacheSmallBusiness.TryAdd(uid, null);
				return;
			}
			var smallBusinessDatas = CloudManager.StartupInfo.SmallBusinessDatas;
			foreach (StartupInfoData startupInfoData in smallBusinessDatas)
			{
				configCacheLastReadSmallBusiness.TryAdd(startupInfoData.Uid, DateTime.MinValue);
				configCacheTtlSmallBusiness.TryAdd(startupInfoData.Uid, 5000);
				cacheSmallBusiness.TryAdd(startupInfoData.Uid, null);
			}
		}

		public TDataType GetValue<TDataType>(string key, TDataType defaultValue, bool isSmallBusinessHost = false, [CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
		{
			try
			{
				// A true flag short-circuits to defaultValue before any cache or database work.
				if (isSmallBusinessHost)
				{
					return defaultValue;
				}
				if (MongoDbClient.IsAccessible)
				{
					if (CloudManager.StartupInfo.IsSmallBusinessHost)
					{
						// Indexing with an unseeded StaticUid throws KeyNotFoundException, which
						// the outer catch turns into the default.
						if (DateTime.Now >= configCacheLastReadSmallBusiness[SmallBusiness.StaticUid].AddMilliseconds(configCacheTtlSmallBusiness[SmallBusiness.StaticUid]))
						{
							try
							{
								MongoCollection<BsonDocument> collection = MongoDbClient.GetDatabase().GetCollection<BsonDocument>(COLLECTION_NAME);
								cacheSmallBusiness[SmallBusiness.StaticUid] = collection.FindOne();
							}
							catch (Exception exception)
							{
								new StackTrace();
								string message = "key=" + key + " --- " + Path.GetFileNameWithoutExtension(filePath) + "." + functionName + " [" + lineNumber + "]";
								Logger.System().Error(message + " ==> " + exception);
								throw exception;
							}
							// Updated only after a successful FindOne, so a failed read is retried
							// on the next call.
							configCacheLastReadSmallBusiness[SmallBusiness.StaticUid] = DateTime.Now;
						}
						if (cacheSmallBusiness[SmallBusiness.StaticUid] == null || !cacheSmallBusiness[SmallBusiness.StaticUid].Contains(key))
						{
							return defaultValue;
						}
						// The (object) cast means an unboxing conversion, so TDataType must match
						// the mapped .NET type exactly. A stored double read as int throws, and
						// the default comes back.
						return (TDataType)(object)BsonTypeMapper.MapToDotNetValue(cacheSmallBusiness[SmallBusiness.StaticUid][key]);
					}
					if (DateTime.Now >= configCacheLastRead.AddMilliseconds(configCacheTtl))
					{
						try
						{
							MongoCollection<BsonDocument> collection = MongoDbClient.GetDatabase().GetCollection<BsonDocument>(COLLECTION_NAME);
							cache = collection.FindOne();
						}
						catch (Exception exception)
						{
							new StackTrace();
							string message = "key=" + key + " --- " + Path.GetFileNameWithoutExtension(filePath) + "." + functionName + " [" + lineNumber + "]";
							Logger.System().Error(message + " ==> " + exception);
							throw exception;
						}
						configCacheLastRead = DateTime.Now;
					}
					if (cache == null || !cache.Contains(key))
					{
						return defaultValue;
					}
					return (TDataType)(object)BsonTypeMapper.MapToDotNetValue(cache[key]);
				}
				return defaultValue;
			}
			catch (Exception ex)
			{
				// Lookup errors never propagate. Small-business hosts write them to the console,
				// and others to the system log.
				if (CloudManager.StartupInfo.IsSmallBusinessHost)
				{
					Console.WriteLine("key=" + key + " Exception=" + ex + "\nStacktrace=" + new StackTrace());
				}
				else
				{
					Logger.System().Error("key=" + key + " Exception=" + ex);
				}
				return defaultValue;
			}
		}

		/// <summary>
		/// Inserts the key as a new document when the collection is empty, otherwise sets it on the
		/// existing document. Returns the write's Ok flag, or false on error or an inaccessible
		/// database.
		/// </summary>
		public bool SetValue<TDataType>(string key, TDataType value, [CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
		{
			if (!MongoDbClient.IsAccessible)
			{
				Logger.System().Error("key=" + key + " Exception=Db is not accessible yet");
				return false;
			}
			try
			{
				BsonValue bsonValue = BsonTypeMapper.MapToBsonValue(value);
				try
				{
					MongoCollection<BsonDocument> collection = MongoDbClient.GetDatabase().GetCollection<BsonDocument>(COLLECTION_NAME);
					// FindOne decides between update and insert, so an empty collection gets a
					// document containing only this key.
					WriteConcernResult writeConcernResult = ((collection.FindOne() != null) ? collection.Update(Query.Null, Update.Set(key, bsonValue), WriteConcern.Acknowledged) : collection.Insert(new BsonDocument
					{
						{
							key,
							bsonValue
						}
					}));
					if (writeConcernResult.Ok)
					{
						// After an Ok write the stored value is copied into the cache without a
						// re-read, creating an empty cache document first if none was loaded.
						if (CloudManager.StartupInfo.IsSmallBusinessHost)
						{
							if (cacheSmallBusiness[SmallBusiness.StaticUid] == null)
							{
								cacheSmallBusiness[SmallBusiness.StaticUid] = new BsonDocument();
							}
							cacheSmallBusiness[SmallBusiness.StaticUid][key] = bsonValue;
						}
						else
						{
							if (cache == null)
							{
								cache = new BsonDocument();
							}
							cache[key] = bsonValue;
						}
					}
					return writeConcernResult.Ok;
				}
				catch (Exception ex)
				{
					// Adds the value and caller location to the log before rethrowing to the outer
					// catch, which returns false.
					string message = "key=" + key + " value=" + value + " --- " + Path.GetFileNameWithoutExtension(filePath) + "." + functionName + " [" + lineNumber + "]";
					Logger.System().Error(message + " ==> " + ex);
					throw ex;
				}
			}
			catch (Exception ex)
			{
				Logger.System().Error("key=" + key + " Exception=" + ex);
				return false;
			}
		}

		/// <summary>
		/// Pulls matching elements out of the array under key and then replaces the cache with a
		/// fresh read of the document.
		/// </summary>
		public bool PullValue(string key, IMongoQuery query, [CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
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
					MongoCollection<BsonDocument> collection = MongoDbClient.GetDatabase().GetCollection<BsonDocument>(COLLECTION_NAME);
					// With no document present there is nothing to pull, so this returns true.
					if (collection.FindOne() == null)
					{
						return true;
					}
					WriteConcernResult writeConcernResult = collection.Update(Query.Null, Update.Pull(key, query), WriteConcern.Acknowledged);
					if (writeConcernResult.Ok)
					{
						if (CloudManager.StartupInfo.IsSmallBusinessHost)
						{
							// The cache is replaced with the server copy because the client cannot
							// tell which elements the query removed.
							cacheSmallBusiness[SmallBusiness.StaticUid] = collection.FindOne();
						}
						else
						{
							cache = collection.FindOne();
						}
					}
					return writeConcernResult.Ok;
				}
				catch (Exception ex)
				{
					string message = "key=" + key + " pull=" + query.ToBsonDocument().ToString() + " --- " + Path.GetFileNameWithoutExtension(filePath) + "." + functionName + " [" + lineNumber + "]";
					Logger.System().Error(message + " ==> " + ex);
					throw ex;
				}
			}
			catch (Exception ex)
			{
				Logger.System().Error("key=" + key + " Exception=" + ex);
				return false;
			}
		}
	}
}
