/*
 * Wraps one MongoDB document for list output: the constructor turns its "_id" into a string "oid"
 * field, AddState records a status per key, and ToJObject returns the document with those statuses
 * under "states".
 */
using MongoDB.Bson;
using Newtonsoft.Json.Linq;
using quaravan.DataBase.Mongo.DB;
using System.Collections.Generic;

namespace quaravan.DataBase.Mongo.Misc.ComplexList
{
    public class ComplexListItem
    {
        private BsonDocument doc;

        private Dictionary<string, State> states;

        public enum State
        {
            Ok,
            Warning,
            Error,
        }

        public ComplexListItem(BsonDocument doc)
        {
            BOID foreignKey = new BOID(doc["_id"].AsObjectId);
            // The passed document itself is changed. "_id" must exist and hold an ObjectId, or the
            // lookup throws.
            doc.Add(@"oid", doc["_id"].ToString());
            doc.Remove(@"_id");

            this.doc = doc;
            this.states = new Dictionary<string, State>();
        }

        public void AddState(string key, State state)
        {
            // Adding a key a second time throws, because Dictionary.Add rejects duplicate keys.
            this.states.Add(key, state);
        }

        public JObject ToJObject()
        {
            JObject jstates = new JObject();

            foreach (KeyValuePair<string, State> item in this.states)
            {
                // Statuses are written as numbers: Ok is 0, Warning is 1 and Error is 2.
                jstates.Add(item.Key, (int)item.Value);
            }

            JObject jobj = this.doc.ToJObject();
            jobj.Add("states", jstates);
            return jobj;
        }
    }
}
