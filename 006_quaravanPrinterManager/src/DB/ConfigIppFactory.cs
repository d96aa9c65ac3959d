/*
 * Caches a single configuration document from the MongoDB "ippserver" collection and answers typed
 * key lookups from it, re-reading the document at most once per 5000 ms window. There are two
 * cache paths. On a host whose startup info marks it as small business, the document, its read
 * time and its TTL live in static dictionaries keyed by SmallBusiness.StaticUid. Otherwise they
 * live in one static timestamp plus the instance field cache. InitSmallBusiness must seed the
 * dictionary entries before GetValue, SetValue or PullValue run on such a host, because those
 * methods index the dictionaries directly. Writes go to the database first and touch the cache
 * only when the result is Ok.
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
	public sealed class ConfigIppFactory : IConfigFactory
	{
		/// <summary>
		/// Starts at DateTime.MinValue, so the first GetValue always passes the TTL check and reads
		/// the database.
		/// </summary>
		private static DateTime configCacheLastRead = DateTime.MinValue;

		/// <summary>
		/// TTL in milliseconds, added to the last read time. A read at 10:00:00.000 is reused until
		/// 10:00:04.999, and a call at 10:00:05.000 or later refreshes it, because the check uses
		/// &gt;=.
		/// </summary>
		private static int configCacheTtl = 5000;

		/// <summary>
		/// Per-uid read time, TTL and cached document for small-business hosts. Entries are created
		/// only by InitSmallBusiness through TryAdd.
		/// </summary>
		private static ConcurrentDictionary<string, DateTime> configCacheLastReadSmallBusiness = new ConcurrentDictionary<string, DateTime>();

		private static ConcurrentDictionary<string, int> configCacheTtlSmallBusiness = new ConcurrentDictionary<string, int>();

		private static ConcurrentDictionary<string, BsonDocument> cacheSmallBusiness = new ConcurrentDictionary<string, BsonDocument>();

		private const string COLLECTION_NAME = "ippserver";

		/// <summary>
		/// Instance-level copy of the collection's first document. It stays null until a read or
		/// write fills it, and is also null when the collection is empty.
		/// </summary>
		private BsonDocument cache;

		/// <summary>
		/// With a uid, seeds only that uid. With null, seeds every uid in the startup info's
		/// SmallBusinessDatas. TryAdd keeps existing entries, so a repeated call does not reset a
		/// cached document or its read time.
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
				// Callers that pass true get the default with no database access and no cache
				// lookup.
				if (isSmallBusinessHost)
				{
					return defaultValue;
				}
				if (MongoDbClient.IsAccessible)
				{
					if (CloudManager.StartupInfo.IsSmallBusinessHost)
					{
						// The indexer throws KeyNotFoundException if InitSmallBusiness was not run
						// for StaticUid, and the outer catch turns that into defaultValue.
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
							// The timestamp is set only after FindOne succeeds, so a failed read
							// leaves the window expired and the next call retries.
							configCacheLastReadSmallBusiness[SmallBusiness.StaticUid] = DateTime.Now;
						}
						if (cacheSmallBusiness[SmallBusiness.StaticUid] == null || !cacheSmallBusiness[SmallBusiness.StaticUid].Contains(key))
						{
							return defaultValue;
						}
						// MapToDotNetValue returns object, so this cast unboxes. A BSON int32
						// comes back as int, and asking for long throws InvalidCastException,
						// which the outer catch logs before returning defaultValue.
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
					// A missing document and a missing key both fall back to the default.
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
				// Every failure in the lookup ends here, so GetValue never throws. Small-business
				// hosts print to the console with a stack trace instead of writing to the system
				// log.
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
		/// Writes one key into the collection's single document and mirrors it into the matching
		/// cache only when the result is Ok. Returns false when the database is not accessible or
		/// anything throws.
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
					// If a document exists, Query.Null applies no filter and Update.Set replaces
					// just this key. Otherwise a new document holding only this key is inserted.
					WriteConcernResult writeConcernResult = ((collection.FindOne() != null) ? collection.Update(Query.Null, Update.Set(key, bsonValue), WriteConcern.Acknowledged) : collection.Insert(new BsonDocument
					{
						{
							key,
							bsonValue
						}
					}));
					if (writeConcernResult.Ok)
					{
						// The cache is patched locally rather than re-read, and its read timestamp
						// is left unchanged, so the TTL refresh still happens on schedule.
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
					// Records the value and caller location, then rethrows so the outer catch logs
					// again and returns false.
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
		/// Removes the elements matching query from the array stored under key, then reloads the
		/// whole document into the cache.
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
					// An empty collection has nothing to pull from and counts as success without
					// any write.
					if (collection.FindOne() == null)
					{
						return true;
					}
					WriteConcernResult writeConcernResult = collection.Update(Query.Null, Update.Pull(key, query), WriteConcern.Acknowledged);
					if (writeConcernResult.Ok)
					{
						if (CloudManager.StartupInfo.IsSmallBusinessHost)
						{
							// Re-reading after the pull keeps the cache equal to the stored
							// document, because only the server applied the match that removed
							// elements.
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
