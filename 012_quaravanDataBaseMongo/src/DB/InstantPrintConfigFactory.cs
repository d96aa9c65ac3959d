/*
 * Keeps the list of instant-print durations in the first document of the instant_print_config
 * collection, inserting a default document when the collection is empty. Each public factory call
 * re-reads that document, wraps it, and lets the wrapper read or rewrite its durations array.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using quaravan.Core.DB.InstantPrint;
using System.Collections.Generic;

namespace quaravan.DataBase.Mongo.DB
{
	public sealed class InstantPrintConfigFactory : IInstantPrintConfigFactory
	{
		private sealed class InstantPrintConfig : DBBson, IInstantPrintConfig
		{
			internal struct Keys
			{
				internal const string CONFIG_NAME = "config_name";

				internal const string INSTANT_PRINT_DURATIONS = "durations";
			}

			public List<long> Durations
			{
				get
				{
					List<long> result = new List<long>();
					// Reads each element with AsInt64, which expects a stored 64-bit integer.
					foreach (BsonValue value in bson["durations"].AsBsonArray)
					{
						result.Add(value.AsInt64);
					}
					return result;
				}
				set
				{
					// Clears the in-memory array, then passes the whole new list to UpdateElement
					// as the replacement.
					bson["durations"].AsBsonArray.Clear();
					UpdateElement("durations", new BsonArray(value));
				}
			}

			internal InstantPrintConfig(BsonDocument instantPrintBson) : base(instantPrintBson, CollectionName)
			{
				if (!bson.Contains("durations"))
				{
					bson.Add("durations", new BsonArray());
				}
			}

			internal static List<long> DefaultDurations()
			{
				return new List<long>
				{
					30L,
					60L,
					120L,
					240L,
					480L
				};
			}

			/// <summary>
			/// Duplicates are kept, and the list is sorted ascending before being written back, so
			/// adding 45 to 30, 60 gives 30, 45, 60; always reports true.
			/// </summary>
			public bool AddDuration(long duration)
			{
				var durations = Durations;
				durations.Add(duration);
				durations.Sort();
				Durations = durations;
				return true;
			}

			public bool RemoveDuration(long duration)
			{
				var durations = Durations;
				// Removes every equal entry and reports whether any existed; the list is written
				// back even when nothing was removed.
				int count = durations.RemoveAll((long d) => d == duration);
				Durations = durations;
				return count > 0;
			}
		}

		private static readonly string CollectionName = "instant_print_config";

		private static IInstantPrintConfig GetConfigByName(string name)
		{
			BsonDocument configBson = GetConfigDocument();
			if (configBson == null)
			{
				return null;
			}
			// The name is checked as a field of the document, not against config_name, so
			// GetConfigByName("durations") succeeds whenever a durations field exists.
			if (configBson.Contains(name))
			{
				return new InstantPrintConfig(configBson);
			}
			return null;
		}

		private static BsonDocument GetConfigDocument()
		{
			MongoCollection collection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
			foreach (BsonDocument configBson in collection.FindAllAs<BsonDocument>())
			{
				return configBson;
			}
			BsonDocument newConfig = new BsonDocument();
			newConfig.Add("config_name", "default");
			newConfig.Add("durations", new BsonArray(InstantPrintConfig.DefaultDurations()));
			// Null comes back only when the default insert is not acknowledged as Ok; the public
			// methods then return an empty list or false.
			if (collection.Insert(newConfig, WriteConcern.Acknowledged).Ok)
			{
				return newConfig;
			}
			return null;
		}

		public List<long> GetDurations()
		{
			IInstantPrintConfig instantPrintConfig = GetConfigByName("durations");
			if (instantPrintConfig != null)
			{
				return instantPrintConfig.Durations;
			}
			return new List<long>();
		}

		public bool AddDuration(long duration)
		{
			IInstantPrintConfig instantPrintConfig = GetConfigByName("durations");
			if (instantPrintConfig != null)
			{
				return instantPrintConfig.AddDuration(duration);
			}
			return false;
		}

		public bool RemoveDuration(long duration)
		{
			IInstantPrintConfig instantPrintConfig = GetConfigByName("durations");
			if (instantPrintConfig != null)
			{
				return instantPrintConfig.RemoveDuration(duration);
			}
			return false;
		}
	}
}
