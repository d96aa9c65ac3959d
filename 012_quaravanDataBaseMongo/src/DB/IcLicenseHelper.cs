/*
 * Tracks which device records hold a license, keeping their OIDs in one static in-memory list
 * shared by all instances. The list is filled when the type is first used and rebuilt by
 * UpdateLicenses. It is built from records flagged license true in two collections, capped at the
 * installation's license count. SetLicensed then adds or removes single entries under the same
 * rules.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using System;
using System.Collections.Generic;

namespace quaravan.DataBase.Mongo.DB
{
	public class IcLicenseHelper : IIcLicenseHelper
	{
		private class Service : List<OID>
		{
			/// <summary>
			/// Stays empty in cloud mode, in demo or unmaintained installations, or when the count
			/// is zero. The SmartOne collection is read before the DalvoVia one, and the first
			/// records returned fill the cap. An exception is logged and keeps whatever was added
			/// so far.
			/// </summary>
			internal Service()
			{
				if (!Config.CloudMode)
				{
					try
					{
						if (Installation.LicenseMode == Installation.Mode.Licensed && (Installation.HasValidVersion || Installation.HasMaintenance))
						{
							int max = Installation.IcLicensesCount;
							if (max > 0)
							{
								MongoCursor<BsonDocument> cursor = new MongoDbClient().GetDatabase().GetCollection(SmartOneFactory.CollectionName).FindAs<BsonDocument>(Query.EQ("license", true));
								foreach (BsonDocument node in cursor)
								{
									if (Count >= max)
									{
										break;
									}
									Add(new BOID(node["_id"].AsObjectId));
								}
								MongoCursor<BsonDocument> cursor2 = new MongoDbClient().GetDatabase().GetCollection(DalvoViaFactory.CollectionName).FindAs<BsonDocument>(Query.EQ("license", true));
								foreach (BsonDocument node2 in cursor2)
								{
									if (Count >= max)
									{
										break;
									}
									Add(new BOID(node2["_id"].AsObjectId));
								}
							}
						}
					}
					catch (Exception e)
					{
						Logger.System().Error(e);
					}
				}
			}
		}

		internal struct Keys
		{
			internal const string LICENSE = "license";
		}

		public int LicensesAssigned
		{
			get
			{
				if (service == null)
				{
					return 0;
				}
				return service.Count;
			}
		}

		public int LicensesAvailable => Installation.IcLicensesCount - LicensesAssigned;

		private static Service service = new Service();

		public void UpdateLicenses()
		{
			try
			{
				service = new Service();
			}
			catch (Exception ex)
			{
				Logger.System().Error(ex);
			}
		}

		public bool IsLicensed(OID oid)
		{
			if (oid.IsNull)
			{
				return false;
			}
			return service.Contains(oid);
		}

		internal bool SetLicensed(OID oid, bool value)
		{
			// Acts only when the requested state differs from the current one. Demo mode, lacking
			// both a valid version and maintenance, or a full list force value to false, which
			// also removes an already licensed OID. Example: with 3 of 3 licenses used,
			// SetLicensed(other, true) logs and returns false. Only the in-memory list changes
			// here.
			if (!oid.IsNull && value != service.Contains(oid))
			{
				if (Installation.LicenseMode == Installation.Mode.Demo)
				{
					value = false;
					Logger.System().Error("can not license > DEMO mode");
				}
				if (!Installation.HasValidVersion && !Installation.HasMaintenance)
				{
					value = false;
					Logger.System().Error("can not license > updated without maintenance");
				}
				if (value && service.Count >= Installation.IcLicensesCount)
				{
					value = false;
					Logger.System().Error("can not license > not enough licenses");
				}
				if (value && !service.Contains(oid))
				{
					service.Add(oid);
				}
				else if (!value && service.Contains(oid))
				{
					service.Remove(oid);
				}
			}
			return value;
		}
	}
}
