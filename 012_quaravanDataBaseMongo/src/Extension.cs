/*
 * Converts an OID to BOID or ObjectId, and turns a BsonDocument into a JObject with its _id
 * renamed to a string oid.
 */
using System.Linq;

using MongoDB.Bson;

using quaravan.Core.DB;


namespace quaravan.DataBase.Mongo
{
	internal static class Extension
	{
		public static DB.BOID ToBoid(this OID oid)
		{
		    return (DB.BOID)oid;
		}

		public static ObjectId ToObjectId(this OID oid)
		{
		    return (ObjectId)(BsonValue)oid.ToBoid();
		}

		public static Newtonsoft.Json.Linq.JObject ToJObject(this BsonDocument bson)
		{
			if (bson.Contains("_id"))
			{
				// This edits the passed document itself, so the caller's document loses _id too.
				bson.Add("oid", bson ["_id"].ToString());

				bson.Remove("_id");
			}
			return Newtonsoft.Json.Linq.JObject.Parse(bson.ToJson<BsonDocument>(new  MongoDB.Bson.IO.JsonWriterSettings{ OutputMode = MongoDB.Bson.IO.JsonOutputMode.Strict }));
		}
	}
}
