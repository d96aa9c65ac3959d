// Stand-in for the MongoDB server (mongod): the data it owns. In memory: databases, collections, documents in
// natural (insertion) order with an _id map. On disk under --dbpath: a folder per database and, per collection,
// an append-only log of BSON records ({op: i|u, d: doc}, {op: d, id}, {op: x, d: index}) replayed at start and
// rewritten as a snapshot at start and at shutdown when it has grown past twice the live data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;

namespace MongoStandIn.Server
{
    /// <summary>One stored document; a write puts a changed copy in Doc, so a document handed out is never changed.</summary>
    internal sealed class Entry
    {
        public BsonDocument Doc;
    }

    internal sealed class Collection : IDisposable
    {
        private readonly string file;
        private FileStream log;
        private int logRecords;

        public Collection(string name, string file)
        {
            Name = name;
            this.file = file;
        }

        public string Name { get; private set; }
        public readonly List<Entry> Entries = new List<Entry>();
        public readonly Dictionary<BsonValue, Entry> ById = new Dictionary<BsonValue, Entry>();
        public readonly List<BsonDocument> Indexes = new List<BsonDocument>();

        public IEnumerable<BsonDocument> Documents { get { return Entries.Select(e => e.Doc); } }

        public void Load()
        {
            if (!File.Exists(file)) return;
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read))
            {
                var head = new byte[4];
                while (stream.Read(head, 0, 4) == 4)
                {
                    int length = BitConverter.ToInt32(head, 0);
                    var bytes = new byte[length];
                    Buffer.BlockCopy(head, 0, bytes, 0, 4);
                    // A record cut short by a crash ends the log.
                    if (length < 5 || stream.Read(bytes, 4, length - 4) != length - 4) break;
                    Replay(BsonSerializer.Deserialize<BsonDocument>(bytes));
                    logRecords++;
                }
            }
        }

        private void Replay(BsonDocument record)
        {
            switch (record["op"].AsString)
            {
                case "i":
                case "u": Put(record["d"].AsBsonDocument); break;
                case "d": Delete(record["id"]); break;
                case "x": AddIndex(record["d"].AsBsonDocument); break;
            }
        }

        public void Put(BsonDocument doc)
        {
            Entry entry;
            if (ById.TryGetValue(doc["_id"], out entry)) entry.Doc = doc;
            else
            {
                entry = new Entry { Doc = doc };
                Entries.Add(entry);
                ById.Add(doc["_id"], entry);
            }
        }

        public void Delete(BsonValue id)
        {
            Entry entry;
            if (!ById.TryGetValue(id, out entry)) return;
            ById.Remove(id);
            Entries.Remove(entry);
        }

        public bool AddIndex(BsonDocument spec)
        {
            if (spec["name"].AsString == "_id_" || Indexes.Any(i => i["name"] == spec["name"])) return false;
            Indexes.Add(spec);
            return true;
        }

        /// <summary>Appends one record to the log and hands it to the system.</summary>
        public void Append(string op, BsonDocument doc, BsonValue id = null)
        {
            if (log == null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                log = new FileStream(file, FileMode.Append, FileAccess.Write, FileShare.Read);
            }
            var record = new BsonDocument("op", op);
            if (doc != null) record.Add("d", doc);
            if (id != null) record.Add("id", id);
            var bytes = record.ToBson();
            log.Write(bytes, 0, bytes.Length);
            log.Flush();
            logRecords++;
        }

        /// <summary>Rewrites the log as the live data when it holds more than twice as many records.</summary>
        public void Compact(bool force = false)
        {
            if (!force && logRecords <= 2 * (Entries.Count + Indexes.Count) + 16) return;
            if (log != null) { log.Dispose(); log = null; }
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            string temp = file + ".tmp";
            using (var stream = new FileStream(temp, FileMode.Create, FileAccess.Write))
            {
                foreach (var record in Indexes.Select(i => new BsonDocument { { "op", "x" }, { "d", i } })
                    .Concat(Entries.Select(e => new BsonDocument { { "op", "i" }, { "d", e.Doc } })))
                {
                    var bytes = record.ToBson();
                    stream.Write(bytes, 0, bytes.Length);
                }
                stream.Flush(true);
            }
            if (File.Exists(file)) File.Delete(file);
            File.Move(temp, file);
            logRecords = Entries.Count + Indexes.Count;
        }

        public void Drop()
        {
            Dispose();
            if (File.Exists(file)) File.Delete(file);
        }

        public void Dispose()
        {
            if (log != null) { log.Dispose(); log = null; }
        }
    }

    internal sealed class Storage
    {
        private const string Extension = ".coll";
        private readonly string dbpath;
        private readonly Dictionary<string, Dictionary<string, Collection>> databases = new Dictionary<string, Dictionary<string, Collection>>();

        public Storage(string dbpath)
        {
            this.dbpath = dbpath;
        }

        /// <summary>Reads every database folder and collection log under dbpath.</summary>
        public void Load()
        {
            Directory.CreateDirectory(dbpath);
            foreach (var dir in Directory.GetDirectories(dbpath))
            {
                var db = Path.GetFileName(dir);
                foreach (var file in Directory.GetFiles(dir, "*" + Extension))
                {
                    var name = Path.GetFileNameWithoutExtension(file);
                    var collection = Get(db, name, true);
                    collection.Load();
                    collection.Compact();
                }
            }
        }

        public Collection Get(string db, string name, bool create)
        {
            if (string.IsNullOrEmpty(name) || name.IndexOfAny(new[] { '/', '\\', '\0', '$' }) >= 0) throw new ServerException("Invalid collection name: " + name, 73);
            if (string.IsNullOrEmpty(db) || db.IndexOfAny(new[] { '/', '\\', '.', ' ', '"', '$', '\0' }) >= 0) throw new ServerException("Invalid database name: " + db, 73);
            Dictionary<string, Collection> collections;
            if (!databases.TryGetValue(db, out collections))
            {
                if (!create) return null;
                collections = new Dictionary<string, Collection>();
                databases.Add(db, collections);
            }
            Collection collection;
            if (!collections.TryGetValue(name, out collection) && create)
            {
                collection = new Collection(name, Path.Combine(Path.Combine(dbpath, db), name + Extension));
                collections.Add(name, collection);
            }
            return collection;
        }

        public IEnumerable<string> CollectionNames(string db)
        {
            Dictionary<string, Collection> collections;
            return databases.TryGetValue(db, out collections) ? collections.Keys.OrderBy(n => n, StringComparer.Ordinal).ToList() : new List<string>();
        }

        public bool Drop(string db, string name)
        {
            var collection = Get(db, name, false);
            if (collection == null) return false;
            collection.Drop();
            databases[db].Remove(name);
            return true;
        }

        public void DropDatabase(string db)
        {
            foreach (var name in CollectionNames(db).ToList()) Drop(db, name);
            databases.Remove(db);
            var dir = Path.Combine(dbpath, db);
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        /// <summary>At shutdown: compact the grown logs and close every file.</summary>
        public void Close()
        {
            foreach (var collection in databases.Values.SelectMany(c => c.Values))
            {
                collection.Compact();
                collection.Dispose();
            }
        }
    }
}
