/*
 * Stores and looks up HP device job records in the hp_job MongoDB collection, wrapping each
 * fetched BsonDocument in the private HpJob class. Create builds and inserts a new document under
 * a process-wide lock. Lookups match the session plus one job key, and removals delete by _id or
 * by session. HpJob exposes the document's fields as properties, and most of its setters also
 * stamp last_active with the local time. It also keeps a pages array holding per-format page
 * tallies. Each database call constructs a new MongoDbClient.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.Core.DB;
using quaravan.Core.DB.HpJob;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;

namespace quaravan.DataBase.Mongo.DB
{
	public sealed class HpJobFactory : IHpJobFactory
	{
		private sealed class HpJob : DBBson, IHpJob
		{
			/// <summary>
			/// Field names of the stored job document; the accessors below repeat these names as
			/// string literals, so renaming a field means changing both places.
			/// </summary>
			public struct HpKeys
			{
				internal const string SESSION_OID = "session_oid";

				internal const string HP_PRINT_JOB_ID = "hp_print_job_id";

				internal const string JOB_TYPE = "job_type";

				internal const string JOB_STATUS = "job_status";

				internal const string JOB_ID = "job_id";

				internal const string TERMINAL_SESSION_ID = "terminal_session_id";

				internal const string HP_GUID = "hp_guid";

				internal const string CREATED = "created";

				internal const string LAST_ACTIVE = "last_active";

				internal const string PAGES_BW = "pages_bw";

				internal const string PAGES_COLOR = "pages_color";

				internal const string FORMAT = "format";

				internal const string DUPLEX_MODE = "duplex_mode";

				internal const string PRICE = "price";

				internal const string PAGES = "pages";
			}

			/// <summary>
			/// View of one entry in the parent's pages array, addressed by the position given to
			/// the constructor.
			/// </summary>
			public class HpPagesBson : DBBson.DBNestedInArrayBson, IPages
			{
				public int PagesBw
				{
					get
					{
						return GetAsInt("pages_bw");
					}
					set
					{
						SetInt("pages_bw", value);
					}
				}

				public int PagesColor
				{
					get
					{
						return GetAsInt("pages_color");
					}
					set
					{
						SetInt("pages_color", value);
					}
				}

				public PaperFormat Format
				{
					get
					{
						return EnumUtil.Parse(GetAsString("format"), PaperFormat.A4);
					}
					set
					{
						SetString("format", value.ToString());
					}
				}

				public HpPagesBson(HpJob parent, int position) : base(parent, "pages", position)
				{
				}
			}

			public OID SessionOid => GetAsOID("session_oid");

			public int HpPrintJobId
			{
				get
				{
					return GetAsInt("hp_print_job_id");
				}
				set
				{
					// This setter, like those of Type, JobId, Created and Price, refreshes
					// last_active on every assignment, even when the value is unchanged.
					LastActive = DateTime.Now;
					SetInt("hp_print_job_id", value);
				}
			}

			public string HpGuid
			{
				get
				{
					return GetAsString("hp_guid");
				}
				set
				{
					// Here and in Status, last_active moves only when the new value differs from
					// the stored one.
					if (!HpGuid.Equals(value))
					{
						LastActive = DateTime.Now;
					}
					SetString("hp_guid", value);
				}
			}

			public HpJobType Type
			{
				get
				{
					return EnumUtil.Parse<HpJobType>(GetAsString("job_type"));
				}
				set
				{
					LastActive = DateTime.Now;
					SetString("job_type", value.ToString());
				}
			}

			public HpJobStatus Status
			{
				get
				{
					return EnumUtil.Parse<HpJobStatus>(GetAsString("job_status"));
				}
				set
				{
					if (Status != value)
					{
						LastActive = DateTime.Now;
					}
					SetString("job_status", value.ToString());
				}
			}

			public string JobId
			{
				get
				{
					return GetAsString("job_id");
				}
				set
				{
					LastActive = DateTime.Now;
					SetString("job_id", value);
				}
			}

			public DateTime Created
			{
				get
				{
					return GetAsDateTime("created");
				}
				set
				{
					LastActive = DateTime.Now;
					SetDateTime("created", value);
				}
			}

			public DateTime LastActive
			{
				get
				{
					return GetAsDateTime("last_active");
				}
				set
				{
					SetDateTime("last_active", value);
				}
			}

			public EbxDuplexMode DuplexMode
			{
				get
				{
					return EnumUtil.Parse(GetAsString("duplex_mode"), EbxDuplexMode.Simplex);
				}
				// Unlike most setters, DuplexMode and Format leave last_active untouched.
				set
				{
					SetString("duplex_mode", value.ToString());
				}
			}

			public int Price
			{
				get
				{
					return GetAsInt("price");
				}
				set
				{
					LastActive = DateTime.Now;
					SetInt("price", value);
				}
			}

			public List<IPages> Pages
			{
				get
				{
					int pageIndex;
					List<IPages> list = new List<IPages>();
					// A missing or non-array pages field yields an empty list.
					if (bson.Contains("pages") && bson["pages"].IsBsonArray)
					{
						List<BsonValue> pageNodes = bson["pages"].AsBsonArray.ToList();
						pageIndex = 0;
						// Only document entries advance the counter, so non-document elements use
						// up no position. The copy into index fixes each wrapper's position before
						// the increment, giving 0, 1, 2 for three entries.
						pageNodes.ForEach(delegate (BsonValue node)
						{
							if (node.IsBsonDocument)
							{
								var index = pageIndex;
								pageIndex++;
								list.Add(new HpPagesBson(this, index));
							}
						});
					}
					return list;
				}
			}

			internal HpJob(BsonDocument hpJobBson) : base(hpJobBson, CollectionName)
			{
			}

			/// <summary>
			/// Returns the wrapped document itself, so changes made through it show up in this
			/// job's properties.
			/// </summary>
			internal BsonDocument AsBson()
			{
				return bson;
			}

			/// <summary>
			/// Adds the counts to every existing entry whose format matches, and appends a new
			/// entry only when none matches. Example: with one A4 entry of 2 black-and-white and 0
			/// color pages, AddPages(3, 1, A4) leaves it at 5 and 1, while AddPages(1, 0, A3)
			/// appends a second entry with 1, 0, A3.
			/// </summary>
			public void AddPages(int bwPages, int colorPages, PaperFormat format)
			{
				bool found = false;
				LastActive = DateTime.Now;
				// Creates the array first so the AsBsonArray call below has a field to read.
				if (!bson.Contains("pages"))
				{
					bson.Add("pages", new BsonArray());
				}
				List<BsonValue> pageNodes = bson["pages"].AsBsonArray.ToList();
				int index = 0;
				foreach (BsonValue node in pageNodes)
				{
					if (node.IsBsonDocument)
					{
						IPages pages = new HpPagesBson(this, index++);
						if (pages.Format == format)
						{
							pages.PagesBw += bwPages;
							pages.PagesColor += colorPages;
							found = true;
						}
					}
				}
				if (!found)
				{
					SetPages(bwPages, colorPages, format);
				}
			}

			/// <summary>
			/// Always appends a new entry and never replaces existing ones; the entry goes into the
			/// in-memory array and is also passed to PushElement.
			/// </summary>
			public void SetPages(int bwPages, int colorPages, PaperFormat format)
			{
				LastActive = DateTime.Now;
				if (!bson.Contains("pages"))
				{
					bson.Add("pages", new BsonArray());
				}
				BsonDocument newPages = new BsonDocument();
				newPages.Add("pages_bw", bwPages);
				newPages.Add("pages_color", colorPages);
				newPages.Add("format", format.ToString());
				bson["pages"].AsBsonArray.Add(newPages);
				PushElement("pages", newPages);
			}
		}

		private static readonly string CollectionName = "hp_job";

		/// <summary>
		/// Static, so creations from all factory instances in this process run one at a time.
		/// </summary>
		private static readonly object createLock = new object();

		private IHpJob FindOne(IMongoQuery query)
		{
			BsonDocument hpJobBson = new MongoDbClient().GetDatabase().GetCollection(CollectionName).FindOneAs<BsonDocument>(query);
			// Returns null when no document matches the query.
			if (!(hpJobBson == null))
			{
				return new HpJob(hpJobBson);
			}
			return null;
		}

		public List<IHpJob> FindBySession(IEbxSession session)
		{
			List<IHpJob> result = new List<IHpJob>();
			MongoCollection hpJobCollection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
			MongoCursor<BsonDocument> hpJobCursor = hpJobCollection.FindAs<BsonDocument>(Query.EQ("session_oid", session.Oid.ToBoid()));
			// Results come back newest first by created time; the same order is used in the other
			// list queries.
			SortByBuilder sb = new SortByBuilder().Descending("created");
			hpJobCursor.SetSortOrder(sb);
			foreach (BsonDocument hpJobBson in hpJobCursor)
			{
				result.Add(new HpJob(hpJobBson));
			}
			return result;
		}

		public List<IHpJob> FindBySession(IEbxSession session, HpJobType type)
		{
			string jobType = type.ToString();
			List<IHpJob> result = new List<IHpJob>();
			MongoCollection hpJobCollection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
			MongoCursor<BsonDocument> hpJobCursor = hpJobCollection.FindAs<BsonDocument>(Query.And(Query.EQ("session_oid", session.Oid.ToBoid()), Query.EQ("job_type", jobType)));
			SortByBuilder sb = new SortByBuilder().Descending("created");
			hpJobCursor.SetSortOrder(sb);
			foreach (BsonDocument hpJobBson in hpJobCursor)
			{
				result.Add(new HpJob(hpJobBson));
			}
			return result;
		}

		public List<IHpJob> GetNotCancelledJobs(IEbxSession session)
		{
			List<IHpJob> result = new List<IHpJob>();
			MongoCollection hpJobCollection = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
			// Matches every job of the session whose job_status is anything but Cancelled; under
			// MongoDB's not-equal rule a document with no job_status field also matches.
			MongoCursor<BsonDocument> hpJobCursor = hpJobCollection.FindAs<BsonDocument>(Query.And(Query.EQ("session_oid", session.Oid.ToBoid()), Query.NE("job_status", HpJobStatus.Cancelled.ToString())));
			SortByBuilder sb = new SortByBuilder().Descending("created");
			hpJobCursor.SetSortOrder(sb);
			foreach (BsonDocument hpJobBson in hpJobCursor)
			{
				result.Add(new HpJob(hpJobBson));
			}
			return result;
		}

		public IHpJob GetHpJobByHpGuid(IEbxSession session, string hpGuid)
		{
			// Both the key and the session must match, so a GUID belonging to another session
			// returns null.
			return FindOne(Query.And(Query.EQ("hp_guid", hpGuid), Query.EQ("session_oid", session.Oid.ToBoid())));
		}

		public IHpJob GetHpJobByHpPrintJobId(IEbxSession session, int hpPrintJobId)
		{
			return FindOne(Query.And(Query.EQ("hp_print_job_id", hpPrintJobId), Query.EQ("session_oid", session.Oid.ToBoid())));
		}

		public IHpJob GetHpJobByJob(IEbxSession session, IJob job)
		{
			return FindOne(Query.And(Query.EQ("job_id", job.JobId), Query.EQ("session_oid", session.Oid.ToBoid())));
		}

		public IHpJob GetHpJobByOid(OID oid)
		{
			return FindOne(Query.EQ("_id", oid.ToBoid()));
		}

		/// <summary>
		/// A failed result is logged and thrown, so a normal return is always true.
		/// </summary>
		public bool RemoveHpJob(IHpJob hpJob)
		{
			WriteConcernResult wcr = new MongoDbClient().GetDatabase().GetCollection(CollectionName).Remove(Query.EQ("_id", hpJob.Oid.ToBoid()), WriteConcern.Acknowledged);
			if (!wcr.Ok)
			{
				Logger.General().Error(null, "Error: " + wcr.ErrorMessage);
				throw new MongoException(wcr.ErrorMessage);
			}
			return wcr.Ok;
		}

		/// <summary>
		/// Deletes every job of the session and returns the count of removed documents reported by
		/// the server, which is also logged.
		/// </summary>
		public long RemoveAllHpJobs(IEbxSession session)
		{
			WriteConcernResult wcr = new MongoDbClient().GetDatabase().GetCollection(CollectionName).Remove(Query.EQ("session_oid", session.Oid.ToBoid()), WriteConcern.Acknowledged);
			if (!wcr.Ok)
			{
				Logger.General().Error(null, "Error: " + wcr.ErrorMessage);
				throw new MongoException(wcr.ErrorMessage);
			}
			Logger.General().Info(null, wcr.DocumentsAffected + " hpJobs for session (DeviceId:" + session.DeviceId + " UserId:" + session.UserId + " deleted");
			return wcr.DocumentsAffected;
		}

		public IHpJob CreatePrint(IEbxSession session, IJob job)
		{
			return Create(session, HpJobType.PRINT, null, job);
		}

		public IHpJob CreateCopy(IEbxSession session, string hpGuid)
		{
			return Create(session, HpJobType.COPY, hpGuid, null);
		}

		public IHpJob CreateScan4Mail(IEbxSession session, string hpGuid)
		{
			return Create(session, HpJobType.SCAN_4_MAIL, hpGuid, null);
		}

		public IHpJob CreateScan4Net(IEbxSession session, string hpGuid)
		{
			return Create(session, HpJobType.SCAN_4_NET, hpGuid, null);
		}

		/// <summary>
		/// PRINT jobs take job_id from job, which must then be non-null, and start with
		/// hp_print_job_id 0; the other types store the given hpGuid instead.
		/// </summary>
		private IHpJob Create(IEbxSession session, HpJobType type, string hpGuid, IJob job)
		{
			lock (createLock)
			{
				MongoDatabase mjobDb = new MongoDbClient().GetDatabase();
				// RequestStart binds the operations in this block to one request of the legacy
				// driver until the using block ends.
				using (mjobDb.RequestStart())
				{
					BsonDocument newHpJob = new BsonDocument();
					newHpJob["session_oid"] = session.Oid.ToBoid();
					newHpJob["job_type"] = type.ToString();
					if (type == HpJobType.PRINT)
					{
						newHpJob["hp_print_job_id"] = 0;
						newHpJob["job_id"] = job.JobId;
					}
					else
					{
						newHpJob["hp_guid"] = hpGuid;
					}
					// New jobs start as Ready, with created and last_active set to the local time.
					// They also get an empty pages array, which the pages getter and AddPages can
					// read at once.
					newHpJob["job_status"] = HpJobStatus.Ready.ToString();
					newHpJob["created"] = DateTime.Now;
					newHpJob["last_active"] = DateTime.Now;
					newHpJob["pages"] = new BsonArray();
					// Log reference: the GUID for copy and scan jobs, the job id for print jobs.
					string refData = job == null ? hpGuid : job.JobId;
					// W1 waits for acknowledgement from one server; a failed result is logged and
					// thrown rather than returned.
					WriteConcernResult wcr = mjobDb.GetCollection(CollectionName).Insert(newHpJob, WriteConcern.W1);
					if (!wcr.Ok)
					{
						Logger.General().Error(refData, "Error: " + wcr.ErrorMessage);
						throw new MongoException(wcr.ErrorMessage);
					}
					HpJob hpJob = new HpJob(newHpJob);
					Logger.General().Info(refData, "HpJob in DB created. Type=" + type);
					return hpJob;
				}
			}
		}
	}
}
