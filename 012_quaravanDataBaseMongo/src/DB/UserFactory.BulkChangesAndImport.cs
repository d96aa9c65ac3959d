/*
 * Applies bulk changes to user documents in the Mongo user collection and imports users in bulk.
 * The changes cover balance, quota, project membership and department, and a random unused PIN can
 * be made for one user. Most bulk methods first read the names of the matched users for the log
 * line. They then send one multi-document update with acknowledged write concern, log and throw
 * MongoException when the result is not Ok, and otherwise log who ran the change. Balance changes
 * then reset the warning flag through MultipleUpdate. The import checks card ids and PINs against
 * sets loaded once and collects the new documents in an InsertBuffer.
 */
namespace quaravan.DataBase.Mongo.DB
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using global::MongoDB.Bson;
    using global::MongoDB.Bson.Serialization;
    using global::MongoDB.Bson.Serialization.Conventions;
    using global::MongoDB.Bson.Serialization.Serializers;
    using global::MongoDB.Driver;
    using global::MongoDB.Driver.Builders;
    using quaravan.Core;
    using quaravan.Core.Auth;
    using quaravan.Core.DB;
    using quaravan.Core.Misc;
    using quaravan.Core.Sync;
    using quaravan.Core.Util;
    using quaravan.DataBase.Mongo.DB.NestedBson;
    using quaravan.DataBase.Mongo.Log;
    using quaravan.DataBase.Mongo.Misc.ComplexList;
    using quaravan.DataBase.Mongo.Misc.PaginatedList;
    using quaravan.DataBase.Mongo.Misc.SelectionBox;
    using quaravan.ToolBox.Misc;

    /// <summary>
    /// Mongo factory of users
    /// </summary>
    public sealed partial class UserFactory : IUserFactory, PaginatedListStrategy, IComplexListStrategy, SelectionBoxStrategy
    {
        /// <summary>
        /// Multiple add balance
        /// </summary>
        /// <param name="execUser">The executer</param>
        /// <param name="oids">The ObjectIds of all users to be increased</param>
        /// <param name="value">The value of balance to add</param>
        /// <returns>documents affected</returns>
        public long MultipleAddBalance(string execUser, List<OID> oids, int value)
        {
            // The name lookup only feeds the log line. Ids that match no document, or documents
            // without a name, are left out of it, while the log count still uses oids.Count.
            var col = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            var usernames = new List<string>();
            foreach (var row in col.FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids))).SetFields(Fields.Include("name")))
            {
                if (row.Contains("name"))
                {
                    usernames.Add(row["name"].AsString);
                }
            }
            // A single $inc on balance.value changes all matched users in one multi update.
            // Acknowledged write concern makes Ok and DocumentsAffected reflect the server's
            // reply, and a negative value lowers the balance.
            var result = col.Update(
                Query.In("_id", new BsonArray(oids)),
                Update.Inc("balance.value", value),
                UpdateFlags.Multi,
                WriteConcern.Acknowledged);
            // Throwing here skips the flag reset below, so has_already_warned is only cleared
            // after a successful increment.
            if (!result.Ok)
            {
                Logger.Management().Error("Error: " + result.ErrorMessage);
                throw new global::MongoDB.Driver.MongoException(result.ErrorMessage);
            }
            else Logger.Management().Info("[{0}] increment balance (plus {1}) for {2} users: '{3}'", execUser, value, oids.Count, string.Join("', '", usernames.ToArray()));
            // The flag reset is a second, separate update, so the balance change and the reset are
            // not applied atomically.
            this.MultipleUpdate(execUser, oids, new Map<string, BsonValue> { { "balance.has_already_warned", false } });
            return result.DocumentsAffected;
        }

        /// <summary>
        /// Multiple reduce balance
        /// </summary>
        /// <param name="execUser">The executer</param>
        /// <param name="oids">The ObjectIds of all user to b ereduced</param>
        /// <param name="value">The value of balance to reduce</param>
        /// <returns>documents affected</returns>
        public long MultipleReduceBalance(string execUser, List<OID> oids, int value)
        {
            MongoCollection col = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            var usernames = new List<string>();
            foreach (var row in col.FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids))).SetFields(Fields.Include("name")))
            {
                if (row.Contains("name"))
                {
                    usernames.Add(row["name"].AsString);
                }
            }
            // Same path as MultipleAddBalance but with the value negated; for example, value 5 is
            // sent as $inc -5, so a negative value would raise the balance.
            WriteConcernResult result = col.Update(
                Query.In("_id", new BsonArray(oids)),
                Update.Inc("balance.value", value * -1),
                UpdateFlags.Multi,
                WriteConcern.Acknowledged);
            if (!result.Ok)
            {
                Logger.Management().Error("Error: " + result.ErrorMessage);
                throw new global::MongoDB.Driver.MongoException(result.ErrorMessage);
            }
            else Logger.Management().Info("[{0}] decrement balance (minus {1}) for {2} users: '{3}'", execUser, value, oids.Count, string.Join("', '", usernames.ToArray()));
            // The flag is reset for the same users before BalanceWarning is called, so whatever
            // that call reads of the flag already sees false.
            this.MultipleUpdate(execUser, oids, new Map<string, BsonValue> { { "balance.has_already_warned", false } });
            BalanceQuotaWarning.BalanceWarning(oids);
            return result.DocumentsAffected;
        }

        /// <summary>
        /// Update multiple quota
        /// </summary>
        /// <param name="execUser">The executer</param>
        /// <param name="oids">The ObjectIds of all user to be updated</param>
        /// <param name="args">The arguments</param>
        /// <param name="add">If true, the quota will be incremented</param>
        public void MultipleChangeQuota(string execUser, List<OID> oids, Map<string, string> args, bool add)
        {
            var col = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            var usernames = new List<string>();
            foreach (var row in col.FindAs<BsonDocument>(Query.In("_id", new BsonArray(oids))).SetFields(Fields.Include("name")))
            {
                if (row.Contains("name"))
                {
                    usernames.Add(row["name"].AsString);
                }
            }
            var logLines = new List<string>();
            if (add)
            {
                logLines.Add(String.Format("[{0}] Multiple quota increment for {1} users: '{2}':", execUser, oids.Count, String.Join("', '", usernames.ToArray())));
            }
            else
            {
                logLines.Add(String.Format("[{0}] Multiple quota update for {1} users: '{2}':", execUser, oids.Count, String.Join("', '", usernames.ToArray())));
            }
            // Keys missing from Quota.BaseKeys.AllKeys are dropped without notice. The query is
            // lazy and is enumerated again by Count() after the loop.
            var wanted = args.Where(arg => Quota.BaseKeys.AllKeys.Contains(arg.Key));
            foreach (var set in wanted)
            {
                // Each quota key gets its own multi update, so a failure on a later key leaves the
                // earlier keys already written.
                var updateBuilder = new UpdateBuilder();
                // "disable" stores null whether add is set or not, and it adds no log line.
                if (set.Value == "disable")
                {
                    updateBuilder.Set("quota." + set.Key, BsonNull.Value);
                }
                else
                {
                    var quotaValue = 0;
                    // A value that does not parse leaves quotaValue at 0, so a set writes 0 and an
                    // increment changes nothing.
                    Int32.TryParse(set.Value, out quotaValue);
                    if (add)
                    {
                        updateBuilder.Inc("quota." + set.Key, quotaValue);
                        logLines.Add(String.Format("  '{0}' > (plus {1})", set.Key, quotaValue));
                    }
                    else
                    {
                        updateBuilder.Set("quota." + set.Key, quotaValue);
                        logLines.Add(String.Format("  '{0}' > {1}", set.Key, quotaValue));
                    }
                }
                WriteConcernResult result = col.Update(
                    Query.In("_id", new BsonArray(oids)),
                    updateBuilder,
                    UpdateFlags.Multi,
                    WriteConcern.Acknowledged);
                if (!result.Ok)
                {
                    Logger.Management().Error("Error: " + result.ErrorMessage);
                    throw new global::MongoDB.Driver.MongoException(result.ErrorMessage);
                }
            }
            // logLines holds the header plus one line per key that is not disabled. With one key,
            // such as "x" set to 5, the header and "  'x' > 5" are joined into a single message;
            // with several keys the list is logged as is.
            if (wanted.Count() > 1) Logger.Management().Info(logLines);
            else Logger.Management().Info(String.Join("", logLines.ToArray()));
        }

        /// <summary>
        /// Multiple add project ids
        /// </summary>
        /// <param name="execUser">The executer</param>
        /// <param name="userOids">The user oids</param>
        /// <param name="project">The IProject</param>
        /// <returns>documents affected</returns>
        public long MultipleAddProjectId(string execUser, List<OID> userOids, IProject project)
        {
            var col = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            var oids = new List<ObjectId>();
            var usernames = new List<string>();
            // Only users whose project array does not yet contain the project id are selected,
            // since NE on an array matches when no element equals the value. The push therefore
            // adds no duplicate, and the log lists only changed users.
            foreach (var row in col.FindAs<BsonDocument>(Query.And(Query.In("_id", new BsonArray(userOids)), Query.NE("project.projects", project.Oid.ToBoid()))))
            {
                oids.Add(row["_id"].AsObjectId);
                if (row.Contains("name")) usernames.Add(row["name"].AsString);
            }
            // The update targets only the ids collected above. If none qualified, the In over an
            // empty array matches nothing and 0 is returned.
            var result = col.Update(
                Query.In("_id", new BsonArray(oids)),
                Update.Push("project.projects", project.Oid.ToBoid()),
                UpdateFlags.Multi,
                WriteConcern.Acknowledged);
            if (!result.Ok)
            {
                Logger.Management().Error("Error: " + result.ErrorMessage);
                throw new global::MongoDB.Driver.MongoException(result.ErrorMessage);
            }
            else Logger.Management().Info("[{0}] add project '{1}' for {2} users: '{3}'", execUser, project.Name, oids.Count, String.Join("', '", usernames.ToArray()));
            return result.DocumentsAffected;
        }

        /// <summary>
        /// Remove the project id of the given users
        /// </summary>
        /// <param name="execUser">The executer</param>
        /// <param name="userOids">The list of oids of all users</param>
        /// <param name="project">The project to be removed</param>
        /// <returns>documents affected</returns>
        public long MultipleRemoveProjectId(string execUser, List<OID> userOids, IProject project)
        {
            var col = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            var oids = new List<ObjectId>();
            var usernames = new List<string>();
            // EQ on the array field matches users whose project list contains the id, so only
            // actual members are counted and logged.
            foreach (var row in col.FindAs<BsonDocument>(Query.And(Query.In("_id", new BsonArray(userOids)), Query.EQ("project.projects", project.Oid.ToBoid()))))
            {
                oids.Add(row["_id"].AsObjectId);
                if (row.Contains("name")) usernames.Add(row["name"].AsString);
            }
            // $pull removes every occurrence of the id from each matched user's array.
            var result = col.Update(
                Query.In("_id", new BsonArray(oids)),
                Update.Pull("project.projects", project.Oid.ToBoid()),
                UpdateFlags.Multi,
                WriteConcern.Acknowledged);
            if (!result.Ok)
            {
                Logger.Management().Error("Error: " + result.ErrorMessage);
                throw new global::MongoDB.Driver.MongoException(result.ErrorMessage);
            }
            else Logger.Management().Info("[{0}] remove project '{1}' for {2} users: '{3}'", execUser, project.Name, oids.Count, String.Join("', '", usernames.ToArray()));
            return result.DocumentsAffected;
        }

        /// <summary>
        /// Clear project id of users
        /// </summary>
        /// <param name="execUser">The executer</param>
        /// <param name="project">The project</param>
        /// <returns>documents affected</returns>
        public long ClearProjectId(string execUser, IProject project)
        {
            var col = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            var oids = new List<ObjectId>();
            var usernames = new List<string>();
            // Unlike MultipleRemoveProjectId, this takes every user holding the project, and only
            // _id and name are fetched.
            foreach (var row in col.FindAs<BsonDocument>(Query.EQ("project.projects", project.Oid.ToBoid())).SetFields(Fields.Include("_id", "name")))
            {
                oids.Add(row["_id"].AsObjectId);
                if (row.Contains("name")) usernames.Add(row["name"].AsString);
            }
            var result = col.Update(
                Query.In("_id", new BsonArray(oids)),
                Update.Pull("project.projects", project.Oid.ToBoid()),
                UpdateFlags.Multi,
                WriteConcern.Acknowledged);
            if (!result.Ok)
            {
                Logger.Management().Error("Error: " + result.ErrorMessage);
                throw new global::MongoDB.Driver.MongoException(result.ErrorMessage);
            }
            else Logger.Management().Info("[{0}] clear project '{1}' for {2} users: '{3}'", execUser, project.Name, oids.Count, String.Join("', '", usernames.ToArray()));
            return result.DocumentsAffected;
        }

        /// <summary>
        /// Remove all deparatment of users
        /// </summary>
        /// <param name="execUser">The executer</param>
        /// <param name="departmentIds">department ids</param>
        /// <returns>documents affected</returns>
        public long ClearDepartments(string execUser, List<OID> departmentIds)
        {
            var col = new MongoDbClient().GetDatabase().GetCollection(CollectionName);
            var userOids = new List<ObjectId>();
            var usernames = new List<string>();
            foreach (var row in col.FindAs<BsonDocument>(Query.In("department_id", new BsonArray(departmentIds))).SetFields(Fields.Include("_id", "name")))
            {
                userOids.Add(row["_id"].AsObjectId);
                if (row.Contains("name")) usernames.Add(row["name"].AsString);
            }
            // When no user is in the given departments, no update is sent, nothing is logged and 0
            // is returned.
            if (userOids.Count > 0)
            {
                // Both fields are set in the same update, so each document loses its department id
                // and name together.
                var update = new UpdateBuilder();
                update.Set("department_id", BsonNull.Value);
                update.Set("department_name", String.Empty);
                var result = col.Update(
                    Query.In("_id", new BsonArray(userOids)),
                update,
                UpdateFlags.Multi,
                WriteConcern.Acknowledged);
                if (!result.Ok)
                {
                    Logger.Management().Error("Error: " + result.ErrorMessage);
                    throw new global::MongoDB.Driver.MongoException(result.ErrorMessage);
                }
                else Logger.Management().Info("[{0}] clear department for {1} users: '{2}'", execUser, userOids.Count, String.Join("', '", usernames.ToArray()));
                return result.DocumentsAffected;
            }
            return 0;
        }

        /// <summary>
        /// Generate random pin.
        /// </summary>
        /// <param name="user">The user to update</param>
        /// <param name="maxPinLength">The length of the pin</param>
        /// <returns>generated pin</returns>
        public string GenerateRandomPinAndWriteToDirectory(IUser user, int maxPinLength)
        {
            // The bounds give pins of exactly maxPinLength digits. For example, length 4 gives
            // minPin 1000 and maxPin 10000, so pins run from 1000 to 9999. A length of 10 or more
            // makes Convert.ToInt32 throw OverflowException.
            var minPin = Convert.ToInt32(Math.Pow(10, maxPinLength - 1));
            // For length 1, 10^0 is 1, which is reset to 0, so single-digit pins run from 0 to 9.
            if (minPin <= 1) minPin = 0;
            var maxPin = Convert.ToInt32(Math.Pow(10, maxPinLength));
            using (var rand = RandomNumberGenerator.Create())
            {
                var newPin = String.Empty;
                var count = 0;
                // Allows up to ten times maxPin attempts; for length 4 that is 100000 tries.
                var limit = maxPin * 10;
                do
                {
                    newPin = NextSecureInt(rand, minPin, maxPin).ToString();
                    count++;
                } while (count < limit && FindByPin(newPin) != null);
                // Stopping because of the attempt limit throws with a localized message. Otherwise
                // the pin is stored through Authentication.UpdatePin, and its return value is
                // passed back.
                if (count != limit) return new Authentication().UpdatePin(user, newPin, false, false);
                else throw new Exception(Text.GetText("userportal.account.pin.generate.limit_exceeded"));
            }
        }

        /// <summary>
        /// Returns a cryptographically random number in [minValue, maxValue).
        /// </summary>
        private static int NextSecureInt(RandomNumberGenerator rng, int minValue, int maxValue)
        {
            // The difference is taken in long so that wide int bounds cannot overflow. An empty or
            // inverted range returns minValue.
            var range = (long)maxValue - minValue;
            if (range <= 0) return minValue;
            var bytes = new byte[8];
            rng.GetBytes(bytes);
            // Eight random bytes are read as a ulong and reduced modulo the range. For example,
            // with bounds 1000 and 10000 the range is 9000, the sample lies in 0..8999 and the
            // result lies in 1000..9999.
            var sample = BitConverter.ToUInt64(bytes, 0) % (ulong)range;
            return (int)(minValue + (long)sample);
        }

        /// <summary>
        /// Builds one document per sync user through FromSyncUser, drops card ids and a PIN already
        /// in use, and inserts all documents through one buffer.
        /// </summary>
        public void CreateWhileImport(List<SyncUser> syncUsers)
        {
            var buffer = new InsertBuffer(new MongoDbClient().GetDatabase().GetCollection(CollectionName));
            // Both sets are loaded once and extended as users are processed, so duplicates between
            // users of the same import are caught as well as clashes with stored users.
            var cardIds = this.GetAllCardIds();
            var allPins = this.GetAllPins();
            var importedNames = String.Empty;
            foreach (var user in syncUsers)
            {
                var document = this.FromSyncUser(user);
                var cards = new List<BsonDocument>();
                // Empty card ids are skipped. A card id already in use is dropped with a warning,
                // but the user is still imported.
                foreach (var cardId in user.Cards)
                {
                    if (!String.IsNullOrEmpty(cardId))
                    {
                        if (!cardIds.Contains(cardId))
                        {
                            cards.Add(new BsonDocument
                            {
                                {
                                    "card", cardId
                                }
                            });
                            cardIds.Add(cardId);
                        }
                        else
                        {
                            EventLogger.Warning("event.domain.import.cardid.exists", cardId, user.Name);
                            Logger.System().Info("new card id '{0}' for user '{1}' is already in use", cardId, user.Name);
                        }
                    }
                }
                // The cards array is always added, and it is empty when the user had no usable
                // card id.
                document.Add("cards", new BsonArray(cards));
                if (!String.IsNullOrEmpty(user.Pin))
                {
                    if (!allPins.Contains(user.Pin))
                    {
                        // The PIN is recorded in allPins right away, so a later user in the batch
                        // with the same PIN is rejected.
                        document["pin"] = user.Pin;
                        allPins.Add(user.Pin);
                    }
                    else
                    {
                        // The event log shows the PIN as "****" and the system log leaves it out;
                        // in this case user.Pin is not assigned to the document.
                        EventLogger.Warning("event.domain.import.pin.exists", "****", user.Name);
                        Logger.System().Info("new pin for user {0} is already in use", user.Name);
                    }
                }
                // Documents are collected in the buffer, and the Write after the loop sends what
                // it still holds.
                buffer.Put(document);
                importedNames = importedNames + user.Name + ", ";
            }
            buffer.Write();
            // Removes the trailing separator; with no users the list stays empty and the log line
            // ends after the colon.
            if (importedNames.EndsWith(", ")) importedNames = importedNames.Substring(0, importedNames.Length - ", ".Length);
            Logger.System().Info("Users imported: " + importedNames);
        }
    }
}
