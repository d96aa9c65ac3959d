/*
 * Looks up user documents in the MongoDB collection named by CollectionName and turns each
 * BsonDocument into a User. It also runs upkeep jobs that create indexes, seed test users and
 * refresh sort fields. Each method that reads the collection directly builds a new MongoDbClient,
 * so no connection or cursor is shared between calls. Single-user lookups funnel into FindOne, and
 * the name, alias and UPN lookups retry with each Azure AD domain's Addition appended when the
 * plain value finds nothing. Most list queries leave out the two placeholder records named
 * Common.UnknownCard and Common.NoUser, which GetUnknownCard and GetNoUser fetch or create on
 * demand.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.Core.DB;
using quaravan.DataBase.Mongo.Log;
using quaravan.DataBase.Mongo.Misc.ComplexList;
using quaravan.DataBase.Mongo.Misc.PaginatedList;
using quaravan.DataBase.Mongo.Misc.SelectionBox;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace quaravan.DataBase.Mongo.DB
{
    public sealed partial class UserFactory : IUserFactory, PaginatedListStrategy, IComplexListStrategy, SelectionBoxStrategy
    {
        #region Creating User Test Data

        public void CreateTestUsers()
        {
            // Seeds 50000 internal users, one per loop pass, each logged as it is made.
            for (int i = 0; i < 50000; i++)
            {
                // The "D5" format zero-pads the counter to five digits, so the names run from
                // "00000" to "49999" and sort the same as text and as numbers.
                var name = i.ToString("D5");
                var user = this.Create(name, UserCreatorType.INTERNAL);
                user.Login.Type = LoginType.Internal;
                user.Login.Password = "123";
                // Offsetting the counter by 100 gives pins "100" to "50099", so no two test users
                // share a pin and FindByPin can tell them apart.
                user.Pin = (i + 100).ToString() ?? "";
                Logger.Test().Info("User " + name + " created");
            }
        }

        public void CreateIndex()
        {
            // Any exception is logged and swallowed, so callers never learn that a call failed;
            // indexes created before the failing call stay in place.
            try
            {
                Logger.System().Info("start create Index");

                var client = new MongoDbClient();
                var db = client.GetDatabase();
                var col = db.GetCollection(CollectionName);

                // Each CreateIndex call builds an ascending index on one field. Most of these
                // fields are the ones that the Find and GetAll methods below filter or sort on.
                col.CreateIndex("name");
                col.CreateIndex("name_sort");
                col.CreateIndex("name_short");
                col.CreateIndex("upn");
                col.CreateIndex("upn_sort");
                col.CreateIndex("type");
                col.CreateIndex("domain_id");
                col.CreateIndex("guid");
                col.CreateIndex("pin");
                col.CreateIndex("not_allowed");
                col.CreateIndex("department_id");
                col.CreateIndex("aliases");
                col.CreateIndex("aliases_sort");

                // The lowercase email fields are indexed because FindByMailAddress matches on
                // email_sort and email_aliases_sort.
                col.CreateIndex("email");
                col.CreateIndex("email_sort");
                col.CreateIndex("email_aliases_sort");

                // Backs the single-field lookup in FindByAzureAdObjectId.
                col.CreateIndex("azure_ad_object_id");

                Logger.System().Info("Index created");
            }
            catch (Exception e)
            {
                Logger.System().Error(e);
            }
        }

        /// <summary>
        /// Walks every user except the two placeholders, in name order, and reloads each one by its
        /// id.
        /// </summary>
        public void InitSortFields()
        {
            IUser user = null;
            var oids = this.GetAllOids();
            foreach (var oid in oids)
            {
                user = this.FindByOID(oid);
                if (user != null)
                {
                    // The alias and email-alias sort values are derived from the user's current
                    // data and rebuilt here.
                    user.UpdateAliasSort();
                    user.UpdateEmailAliasSort();

                    // Assigning the property its own value only runs its setter again. Any effect
                    // depends on what that setter does beyond storing the value. Empty values are
                    // skipped.
                    if (!string.IsNullOrEmpty(user.UserPrincipalName))
                        user.UserPrincipalName = user.UserPrincipalName;
                    if (!string.IsNullOrEmpty(user.PrimaryEmail))
                        user.PrimaryEmail = user.PrimaryEmail;
                }
            }
        }

        #endregion

        #region Standard Find Operations

        /// <summary>
        /// Runs a query and wraps the first matching document in a User, or returns null when
        /// nothing matches. No sort order is set, so when an Or query matches several documents,
        /// the one returned is whichever the server yields first.
        /// </summary>
        IUser FindOne(IMongoQuery query)
        {
            MongoDbClient client = new MongoDbClient();
            var db = client.GetDatabase();
            var col = db.GetCollection(CollectionName);
            BsonDocument userBson = col.FindOneAs<BsonDocument>(query);

            return userBson == null ? null : new User(userBson);
        }


        public IUser GetUnknownCard()
        {
            // FindByName with exact case also runs the Azure AD suffix retry, so a record named
            // with a suffix appended is found before a new one is created.
            var card = FindByName(Common.UnknownCard, false);
            // Only reaches Create when no record with that name exists; otherwise the stored
            // record is returned.
            return card == null ? Create(Common.UnknownCard, UserCreatorType.INTERNAL) : card;
        }

        public IUser GetNoUser()
        {
            var user = FindByName(Common.NoUser, false);
            return user == null ? Create(Common.NoUser, UserCreatorType.INTERNAL) : user;
        }

        public IUser FindByAuthenticationData(string email, string authCode)
        {
            // Both conditions must hold in the same document, so the email and the code must
            // belong to one user.
            IMongoQuery query = Query.And
                (
                    Query.EQ("authentification.email", email),
                    Query.EQ("authentification.guid", authCode)
                );
            return FindOne(query);
        }

        /// <summary>
        /// Null or empty input returns null before any query runs. A single Or query matches the
        /// value against the name, any alias and the UPN at once.
        /// </summary>
        public IUser FindByNameOrAliasOrUpn(string name, bool ignoreCase)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            IUser user = null;

            if (ignoreCase)
            {
                // In case-insensitive mode the value is lowercased and compared with the _sort
                // fields, which hold the lowercase form.
                var value = name.ToLower();
                user = FindOne
                    (
                        Query.Or
                            (
                                Query.EQ("name_sort", value),
                                Query.EQ("aliases_sort", value),
                                Query.EQ("upn_sort", value)
                            )
                    );
            }
            else
            {
                user = FindOne
                    (
                        Query.Or
                            (
                                Query.EQ("name", name),
                                Query.EQ("aliases", name),
                                Query.EQ("upn", name)
                            )
                    );
            }

            // Each Azure AD domain that has an Addition is tried in the order
            // GetAzureAdWithAddition returns, and the first hit wins. For example, "alice" with
            // Addition "#ext" is retried as "alice#ext".
            if (user == null)
            {
                // if not found, search entry with azure ad additions
                foreach (IDomain domain in new DomainFactory().GetAzureAdWithAddition())
                {
                    // Uses break, not continue: once the input already ends with one domain's
                    // Addition, no further domains are tried.
                    if (name.EndsWith(domain.AzureAd.Addition, ignoreCase, CultureInfo.InvariantCulture))
                        break; // already enhanced - no more checks

                    string nameEnhanced = name + domain.AzureAd.Addition;

                    // The retry picks the same plain or _sort fields as the first lookup,
                    // according to ignoreCase.
                    if (ignoreCase)
                    {
                        var value = nameEnhanced.ToLower();
                        user = FindOne
                            (
                                Query.Or
                                    (
                                        Query.EQ("name_sort", value),
                                        Query.EQ("aliases_sort", value),
                                        Query.EQ("upn_sort", value)
                                    )
                            );
                    }
                    else
                    {
                        user = FindOne
                            (
                                Query.Or
                                    (
                                        Query.EQ("name", nameEnhanced),
                                        Query.EQ("aliases", nameEnhanced),
                                        Query.EQ("upn", nameEnhanced)
                                    )
                            );
                    }

                    if (user != null)
                        return user;
                }
            }

            // Still null here means neither the plain value nor any suffixed value matched.
            return user;
        }

        public IUser FindByOID(OID oid)
        {
            // A null OID or one whose IsNull is set yields null without a query.
            if ((oid != null) && (!oid.IsNull))
            {
                // The OID is converted to a BSON ObjectId so it can match the stored _id.
                return FindOne(Query.EQ("_id", oid.ToBoid()));
            }

            return null;
        }

        public IUser FindByName(string name, bool ignoreCase)
        {
            IUser user;

            // With ignoreCase, a null name throws a NullReferenceException at ToLower. Exact-case
            // mode passes the name to the query unchanged.
            if (ignoreCase) user = FindOne(Query.EQ("name_sort", name.ToLower()));
            else user = FindOne(Query.EQ("name", name));

            // The suffix retry works as in FindByNameOrAliasOrUpn but checks only the name field.
            if (user == null)
            {
                // if not found, search entry with azure ad additions
                foreach (IDomain domain in new DomainFactory().GetAzureAdWithAddition())
                {
                    if (name.EndsWith(domain.AzureAd.Addition, ignoreCase, CultureInfo.InvariantCulture))
                        break; // already enhanced - no more checks

                    string nameEnhanced = name + domain.AzureAd.Addition;

                    if (ignoreCase) user = FindOne(Query.EQ("name_sort", nameEnhanced.ToLower()));
                    else user = FindOne(Query.EQ("name", nameEnhanced));

                    if (user != null)
                        return user;
                }
            }

            return user;
        }

        public IUser FindByAlias(string alias, bool ignoreCase)
        {
            IUser user;

            // Alias lookups match any element of the aliases array, or of the lowercase
            // aliases_sort array in case-insensitive mode.
            if (ignoreCase) user = FindOne(Query.EQ("aliases_sort", alias.ToLower()));
            else user = FindOne(Query.EQ("aliases", alias));

            // The suffix retry here checks only the alias fields.
            if (user == null)
            {
                // if not found, search entry with azure ad additions
                foreach (IDomain domain in new DomainFactory().GetAzureAdWithAddition())
                {
                    if (alias.EndsWith(domain.AzureAd.Addition, ignoreCase, CultureInfo.InvariantCulture))
                        break; // already enhanced - no more checks

                    string aliasEnhanced = alias + domain.AzureAd.Addition;

                    if (ignoreCase) user = FindOne(Query.EQ("aliases_sort", aliasEnhanced.ToLower()));
                    else user = FindOne(Query.EQ("aliases", aliasEnhanced));

                    if (user != null)
                        return user;
                }
            }

            return user;
        }

        /// <summary>
        /// Unlike FindByNameOrAliasOrUpn, there is no null or empty check here, and the UPN is not
        /// searched.
        /// </summary>
        public IUser FindByNameOrAlias(string value, bool ignoreCase)
        {
            IUser user = null;

            if (ignoreCase)
            {
                // With ignoreCase, a null value throws at ToLower.
                var search = value.ToLower();
                user = FindOne
                    (
                        Query.Or
                            (
                                Query.EQ("name_sort", search),
                                Query.EQ("aliases_sort", search)
                            )
                    );
            }
            else
            {
                user = FindOne
                    (
                        Query.Or
                            (
                                Query.EQ("name", value),
                                Query.EQ("aliases", value)
                            )
                    );
            }

            // The suffix retry checks the name and alias fields together for each domain.
            if (user == null)
            {
                // if not found, search entry with azure ad additions
                foreach (IDomain domain in new DomainFactory().GetAzureAdWithAddition())
                {
                    if (value.EndsWith(domain.AzureAd.Addition, ignoreCase, CultureInfo.InvariantCulture))
                        break; // already enhanced - no more checks

                    string nameEnhanced = value + domain.AzureAd.Addition;

                    if (ignoreCase)
                    {
                        var search = nameEnhanced.ToLower();
                        user = FindOne
                            (
                                Query.Or
                                    (
                                        Query.EQ("name_sort", search),
                                        Query.EQ("aliases_sort", search)
                                    )
                            );
                    }
                    else
                    {
                        user = FindOne
                            (
                                Query.Or
                                    (
                                        Query.EQ("name", nameEnhanced),
                                        Query.EQ("aliases", nameEnhanced)
                                    )
                            );
                    }

                    if (user != null)
                        return user;
                }
            }

            return user;
        }

        public IUser FindByUserPrincipalName(string upn, bool ignoreCase)
        {
            // Null or empty input returns null without querying.
            if (String.IsNullOrEmpty(upn))
                return null;

            IUser user;

            if (ignoreCase) user = FindOne(Query.EQ("upn_sort", upn.ToLower()));
            else user = FindOne(Query.EQ("upn", upn));

            if (user == null)
            {
                // if not found, search entry with azure ad additions
                foreach (IDomain domain in new DomainFactory().GetAzureAdWithAddition())
                {
                    if (upn.EndsWith(domain.AzureAd.Addition, ignoreCase, CultureInfo.InvariantCulture))
                        break; // already enhanced - no more checks

                    string upnEnhanced = upn + domain.AzureAd.Addition;

                    // The retry with the suffix matches on upn and upn_sort, as the first lookup
                    // does.
                    if (ignoreCase) user = FindOne(Query.EQ("upn_sort", upnEnhanced.ToLower()));
                    else user = FindOne(Query.EQ("upn", upnEnhanced));

                    if (user != null)
                        return user;
                }
            }

            return user;
        }

        /// <summary>
        /// Finds the by guid
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="guid">The unique identifier.</param>
        /// <returns></returns>
        public IUser FindByGuid(IDomain domain, Guid guid)
        {
            // All three conditions must hold: a domain login, the given domain's id, and the Guid
            // in its text form. Guid.ToString() gives lowercase hyphenated text, so the stored
            // guid must be in that exact form to match.
            IMongoQuery query = Query.And
                (
                    Query.EQ("login.type", LoginType.Domain.ToString()),
                    Query.EQ("login.domain_id", domain.Oid.ToBoid()),
                    Query.EQ("login.guid", guid.ToString())
                );
            return FindOne(query);
        }

        /// <summary>
        /// Finds the by azure ad object id.
        /// </summary>
        /// <param name="azureAdObjectId">The azure ad object identifier.</param>
        public IUser FindByAzureAdObjectId(string azureAdObjectId)
        {
            // Matches the top-level azure_ad_object_id field exactly.
            IMongoQuery query = Query.EQ("azure_ad_object_id", azureAdObjectId);
            return FindOne(query);
        }

        /// <summary>
        /// Limited to users whose login belongs to the given domain. The name comparison is exact
        /// and case-sensitive.
        /// </summary>
        public IUser FindByName(IDomain domain, string username)
        {
            IMongoQuery query = Query.And
                (
                    Query.EQ("login.domain_id", domain.Oid.ToBoid()),
                    Query.EQ("name", username)
                );
            IUser user = FindOne(query);
            // Retries once with this domain's Addition appended. It only does so for an Azure AD
            // domain with a non-empty Addition and a username that does not already end with it;
            // that EndsWith check is case-sensitive under the current culture.
            if ((user == null) && (domain.Type == DomainType.AzureAd) && !string.IsNullOrEmpty(domain.AzureAd.Addition) && (!username.EndsWith(domain.AzureAd.Addition)))
                return FindOne(Query.And
                (
                    Query.EQ("login.domain_id", domain.Oid.ToBoid()),
                    Query.EQ("name", username + domain.AzureAd.Addition)
                ));
            return user;
        }

        public IUser FindByNameShort(string nameShort)
        {
            // Exact match on name_short; the first match is returned if several users share it.
            var query = Query.EQ("name_short", nameShort);

            return FindOne(query);
        }


        /// <summary>
        /// Find User by email.
        /// </summary>
        /// <param name="mailAddress"></param>
        /// <returns></returns>
        public IUser FindByMailAddress(string mailAddress)
        {
            // Null or empty input returns null without querying.
            if (string.IsNullOrEmpty(mailAddress))
                return null;

            return this.FindOne
                (
                    Query.Or
                        (
                            Query.EQ("email_sort", mailAddress.ToLower()),
                            Query.EQ("email_aliases_sort", mailAddress.ToLower())
                        )
                );
        }

        /// <summary>
        /// Collects the text login guid of every user that has a parseable one, keyed by Guid with
        /// each value set to false.
        /// </summary>
        public SortedList<Guid, bool> GetAllGuids()
        {
            SortedList<Guid, bool> result = new SortedList<Guid, bool>();

            string paramGuid = "login.guid";

            MongoDbClient client = new MongoDbClient();
            var db = client.GetDatabase();
            var collection = db.GetCollection(CollectionName);
            MongoCursor cursor = collection.FindAllAs<BsonDocument>();
            // The projection reduces each returned document to login.guid (and _id), which is all
            // the loop reads.
            cursor.SetFields(paramGuid);
            // The server sort does not decide the result order, because SortedList keeps its keys
            // ordered by Guid comparison.
            cursor.SetSortOrder(SortBy.Ascending(paramGuid));

            foreach (BsonDocument item in cursor)
            {
                // login.guid is stored as text, empty for a user from no directory; a document
                // without a guid is skipped, and a duplicate guid makes SortedList.Add throw.
                BsonValue login = item.GetValue("login", BsonNull.Value);
                Guid guid;
                if (login.IsBsonDocument && Guid.TryParse(login.AsBsonDocument.GetValue("guid", string.Empty).ToString(), out guid))
                    result.Add(guid, false);
            }

            return result;
        }

        public IUser FindByCardNumber(string card)
        {
            // Matches a user when any element of the cards array has this card value.
            var query = Query.EQ("cards.card", card);
            return FindOne(query);
        }

        public IUser FindByPin(string pin)
        {
            // Exact text match on pin; the first match is returned if several share it.
            IMongoQuery query = Query.EQ("pin", pin);
            return FindOne(query);
        }

        public List<OID> GetAllOids()
        {
            List<OID> resultList = new List<OID>();
            MongoCursor cursor;

            // Filter
            IMongoQuery filter = Query.And(
                Query.NE("name", Common.UnknownCard),
                Query.NE("name", Common.NoUser));

            MongoDbClient client = new MongoDbClient();
            var db = client.GetDatabase();
            var collection = db.GetCollection(CollectionName);

            // Only the _id of each matching document is used, but the full documents are fetched.
            cursor = collection.FindAs<BsonDocument>(filter);
            // Ordered by the lowercase name first; the exact name breaks ties between names that
            // differ only in case.
            cursor.SetSortOrder(SortBy.Ascending("name_sort", "name"));

            foreach (BsonDocument item in cursor)
            {
                // The _id is turned into its hex text, parsed back into an ObjectId and wrapped in
                // a BOID. An _id that is not an ObjectId makes Parse throw.
                resultList.Add(new BOID(ObjectId.Parse(item["_id"].ToString())));
            }

            return resultList;
        }

        /// <summary>
        /// Returns full users that have a removal date set, earliest date first.
        /// </summary>
        public List<IUser> GetAllRemoveOn()
        {
            List<IUser> resultList = new List<IUser>();
            MongoCursor cursor;

            // Filter
            IMongoQuery filter = Query.And(
                Query.NE("name", Common.UnknownCard),
                Query.NE("name", Common.NoUser),
                Query.Exists("remove_on"),
                Query.NE("remove_on", DateTime.MinValue));

            MongoDbClient client = new MongoDbClient();
            var db = client.GetDatabase();
            var collection = db.GetCollection(CollectionName);

            cursor = collection.FindAs<BsonDocument>(filter);
            cursor.SetSortOrder(SortBy.Ascending("remove_on"));

            foreach (BsonDocument document in cursor)
            {
                resultList.Add(new User(document));
            }

            return resultList;
        }

        public List<OID> GetAllActivatedOids()
        {
            List<OID> resultList = new List<OID>();
            MongoCursor cursor;

            // Filter
            IMongoQuery filter = Query.And(
                Query.NE("name", Common.UnknownCard),
                Query.NE("name", Common.NoUser),
                Query.NE("not_allowed", true)
                );

            MongoDbClient client = new MongoDbClient();
            var db = client.GetDatabase();
            var collection = db.GetCollection(CollectionName);

            cursor = collection.FindAs<BsonDocument>(filter);
            cursor.SetSortOrder(SortBy.Ascending("name_sort", "name"));

            foreach (BsonDocument item in cursor)
            {
                resultList.Add(new BOID(ObjectId.Parse(item["_id"].ToString())));
            }

            return resultList;
        }

        /// <summary>
        /// Unlike the other lists, this one does not exclude the placeholder records and sets no
        /// sort order.
        /// </summary>
        public List<OID> GetAllChromeMultiUserOids()
        {
            var resultList = new List<OID>();
            MongoDbClient client = new MongoDbClient();
            var db = client.GetDatabase();
            var collection = db.GetCollection(CollectionName);
            foreach (BsonDocument item in collection.FindAs<BsonDocument>(Query.EQ("is_multi_user", true)))
                resultList.Add(new BOID(ObjectId.Parse(item["_id"].ToString())));
            return resultList;
        }

        /// <summary>
        /// getAlls for o ids.
        /// </summary>
        /// <param name="oids">The oids.</param>
        /// <returns></returns>
        public List<IUser> GetAllForOIDs(IEnumerable<OID> oids)
        {
            List<IUser> resultList = new List<IUser>();
            MongoCursor cursor;

            // Uses $in on _id, so ids that match nothing are skipped and a repeated id yields one
            // user. An empty input yields an empty list.
            IMongoQuery filter = Query.And(Query.In("_id", new BsonArray(oids)), Query.And(Query.NE("name", Common.UnknownCard), Query.NE("name", Common.NoUser)));

            MongoDbClient client = new MongoDbClient();
            var db = client.GetDatabase();
            var collection = db.GetCollection(CollectionName);

            cursor = collection.FindAs<BsonDocument>(filter);
            // Results come back in name order, not in the order of the given ids.
            cursor.SetSortOrder(SortBy.Ascending("name_sort", "name"));

            foreach (BsonDocument document in cursor)
                resultList.Add(new User(document));

            return resultList;
        }

        /// <summary>
        /// Returns Users by name list
        /// </summary>
        /// <param name="names"></param>
        /// <returns></returns>
        public List<IUser> GetAllForNames(List<string> names)
        {
            List<IUser> resultList = new List<IUser>();

            // The names must match exactly, with case. No sort is applied, so the order is
            // whatever the server returns.
            IMongoQuery filter = Query.And(Query.In("name", new BsonArray(names)), Query.And(Query.NE("name", Common.UnknownCard), Query.NE("name", Common.NoUser)));

            MongoDbClient client = new MongoDbClient();
            var db = client.GetDatabase();
            var collection = db.GetCollection(CollectionName);

            foreach (BsonDocument item in collection.FindAs<BsonDocument>(filter))
                resultList.Add(new User(item));

            return resultList;
        }

        /// <summary>
        /// Gets the by name starts with.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public List<IUser> GetAllForNameStartsWith(String name, int length = 0)
        {
            List<IUser> resultList = new List<IUser>();
            // Regex.Escape makes regex characters in the input literal, the caret anchors the
            // match at the start, and "i" ignores case. For example, "a.b" becomes "^a\.b", which
            // matches "A.Bob" but not "axb". A null name becomes "^", which matches every name.
            var regex = new BsonRegularExpression("^" + Regex.Escape(name ?? ""), "i");
            IMongoQuery filter = Query.And(Query.Matches("name", regex), Query.And(Query.NE("name", Common.UnknownCard), Query.NE("name", Common.NoUser)));
            MongoDbClient client = new MongoDbClient();
            var db = client.GetDatabase();
            var collection = db.GetCollection(CollectionName);
            foreach (BsonDocument item in collection.FindAs<BsonDocument>(filter))
            {
                // The count is checked before adding, so a positive length caps the list at
                // exactly that many users. For example, with length 3 the fourth pass breaks. A
                // length of zero or less means no cap. No sort order is set, so which users fill
                // the cap is not fixed.
                if (length > 0)
                    if (resultList.Count == length)
                        break;
                resultList.Add(new User(item));
            }

            return resultList;
        }

        public List<IUser> GetAllForRoles(AdminRole role)
        {
            List<IUser> resultList = new List<IUser>();
            MongoCursor cursor;

            // Filter
            IMongoQuery filter = Query.And(
                Query.EQ("roles.role_name", role.ToString()),
                Query.And(Query.NE("name", Common.UnknownCard), Query.NE("name", Common.NoUser))
                );

            MongoDbClient client = new MongoDbClient();
            var db = client.GetDatabase();
            var collection = db.GetCollection(CollectionName);

            cursor = collection.FindAs<BsonDocument>(filter);

            foreach (BsonDocument item in cursor)
            {
                resultList.Add(new User(item));
            }

            return resultList;
        }

        public List<IUser> GetAllAssignJobsFromOthersEnabled()
        {
            List<IUser> resultList = new List<IUser>();
            MongoCursor cursor;

            // Filter
            IMongoQuery filter = Query.And(Query.EQ("assign_jobs_from_others", true), Query.And(Query.NE("name", Common.UnknownCard), Query.NE("name", Common.NoUser)));

            MongoDbClient client = new MongoDbClient();
            var db = client.GetDatabase();
            var collection = db.GetCollection(CollectionName);

            cursor = collection.FindAs<BsonDocument>(filter);

            foreach (BsonDocument item in cursor)
            {
                resultList.Add(new User(item));
            }

            return resultList;
        }

        public List<IUser> GetAllForProject(OID projectOid)
        {
            List<IUser> resultList = new List<IUser>();
            MongoCursor cursor;

            // Filter
            IMongoQuery filter = Query.And
                (
                    Query.EQ("project.projects", projectOid.ToBoid()),
                    Query.And
                        (
                            Query.NE("name", Common.UnknownCard),
                            Query.NE("name", Common.NoUser)
                        )
                );

            MongoDbClient client = new MongoDbClient();
            var db = client.GetDatabase();
            var collection = db.GetCollection(CollectionName);

            cursor = collection.FindAs<BsonDocument>(filter);
            // Sorted by lowercase name, with the exact name as tiebreaker, as in GetAllOids.
            cursor.SetSortOrder(SortBy.Ascending("name_sort", "name"));

            foreach (BsonDocument item in cursor)
            {
                resultList.Add(new User(item));
            }

            return resultList;
        }

        #endregion
    }
}
