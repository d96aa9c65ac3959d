// Stand-in for the MongoDB server (mongod), started by 012's MongoDbServer as it would start mongod:
//   briritodb64.exe --dbpath <dir> --port <n> [--bind_ip 127.0.0.1] [--logpath=<file>] [--smallfiles --profile=1
//   --slowms=0 --config <file>: accepted, no effect]. It listens on loopback only. Each request is one BSON command
// document naming its database in "$db" (the client is stubs/MongoStandIn/Driver); each reply is one BSON document.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace MongoStandIn.Server
{
    internal static class Program
    {
        private const int MaxMessage = 48 * 1024 * 1024;
        private static readonly object sync = new object();
        private static readonly object logSync = new object();
        private static Storage storage;
        private static string logPath;
        private static TextWriter logWriter;
        private static TcpListener listener;
        private static volatile bool stopping;

        [System.Runtime.InteropServices.DllImport("libc", EntryPoint = "_exit")]
        private static extern void UnixExit(int status);

        private static int Main(string[] args)
        {
            var options = ParseArguments(args);
            string dbpath = options.ContainsKey("dbpath") ? options["dbpath"] : "/data/db";
            int port = options.ContainsKey("port") ? int.Parse(options["port"]) : 27017;
            options.TryGetValue("logpath", out logPath);
            if (logPath != null) OpenLog();

            IPAddress address = BindAddress(options.ContainsKey("bind_ip") ? options["bind_ip"] : "127.0.0.1");
            Log("db version stand-in, pid=" + System.Diagnostics.Process.GetCurrentProcess().Id + " port=" + port + " dbpath=" + dbpath);
            try
            {
                storage = new Storage(dbpath);
                storage.Load();
            }
            catch (Exception ex)
            {
                Log("exception in initAndListen: " + ex.Message + ", terminating");
                return 100;
            }

            listener = new TcpListener(address, port);
            try
            {
                // As mongod: a port left in TIME_WAIT by the last run can be bound again, a port in use cannot.
                // Mono's ReuseAddress also lets a second listener share the port, so a live one is looked for first.
                if (Listening(address, port)) throw new SocketException((int)SocketError.AddressAlreadyInUse);
                listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                listener.Start();
            }
            catch (SocketException ex)
            {
                Log("Failed to set up listener: SocketException: " + ex.Message);
                Log("shutting down with code:48");
                return 48;
            }
            Log("waiting for connections on port " + port);
            while (!stopping)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) when (!stopping) { continue; }
                catch (Exception) { break; }
                new Thread(() => Serve(client)) { IsBackground = true, Name = "conn" }.Start();
            }
            return 0;
        }

        /// <summary>
        /// Ends the process after shutdown, the data being on disk: the listener is closed so Main returns. Mono's
        /// Environment.Exit from a connection thread can hang while the main thread waits in accept, so the
        /// process is ended by the system call when it has not gone after a few seconds.
        /// </summary>
        private static void Stop()
        {
            stopping = true;
            new Thread(() =>
            {
                Thread.Sleep(3000);
                try { UnixExit(0); }
                catch (Exception) { Environment.Exit(0); }
            }) { IsBackground = true, Name = "exit" }.Start();
            listener.Stop();
        }

        private static bool Listening(IPAddress address, int port)
        {
            using (var probe = new TcpClient(address.AddressFamily))
            {
                try
                {
                    var connect = probe.BeginConnect(address, port, null, null);
                    if (!connect.AsyncWaitHandle.WaitOne(2000)) return false;
                    probe.EndConnect(connect);
                    return true;
                }
                catch (SocketException) { return false; }
            }
        }

        /// <summary>"--name value" and "--name=value" (quotes removed); a switch without value gets "".</summary>
        private static Dictionary<string, string> ParseArguments(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (!args[i].StartsWith("--")) continue;
                string name = args[i].Substring(2), value = "";
                int eq = name.IndexOf('=');
                if (eq >= 0) { value = name.Substring(eq + 1); name = name.Substring(0, eq); }
                else if (i + 1 < args.Length && !args[i + 1].StartsWith("--")) value = args[++i];
                options[name] = value.Trim('"', ' ');
            }
            return options;
        }

        /// <summary>Only loopback addresses are served; any other address in --bind_ip is left out.</summary>
        private static IPAddress BindAddress(string bindIp)
        {
            foreach (var item in bindIp.Split(','))
            {
                IPAddress ip;
                var text = item.Trim();
                if (text == "localhost") return IPAddress.Loopback;
                if (IPAddress.TryParse(text, out ip) && IPAddress.IsLoopback(ip)) return ip;
            }
            Log("bind_ip " + bindIp + " has no loopback address; listening on 127.0.0.1");
            return IPAddress.Loopback;
        }

        private static void OpenLog()
        {
            var dir = Path.GetDirectoryName(logPath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            logWriter = new StreamWriter(new FileStream(logPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
        }

        private static void Log(string message)
        {
            string line = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz") + " I - " + message;
            lock (logSync)
            {
                // A closed output (the starting program has ended) must not stop the server's work.
                try { Console.WriteLine(line); } catch (IOException) { }
                if (logWriter != null) logWriter.WriteLine(line);
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var head = new byte[4];
                    while (ReadExactly(stream, head, 0, 4))
                    {
                        int length = BitConverter.ToInt32(head, 0);
                        if (length < 5 || length > MaxMessage) return;
                        var bytes = new byte[length];
                        Buffer.BlockCopy(head, 0, bytes, 0, 4);
                        if (!ReadExactly(stream, bytes, 4, length - 4)) return;
                        BsonDocument reply;
                        try
                        {
                            reply = Handle(BsonSerializer.Deserialize<BsonDocument>(bytes));
                        }
                        catch (ServerException ex)
                        {
                            reply = new BsonDocument { { "ok", 0 }, { "errmsg", ex.Message }, { "code", ex.Code } };
                        }
                        catch (Exception ex)
                        {
                            reply = new BsonDocument { { "ok", 0 }, { "errmsg", ex.GetType().Name + ": " + ex.Message }, { "code", 1 } };
                        }
                        // The shutdown command is not answered: the client sees its connection close.
                        if (reply == null) return;
                        var answer = reply.ToBson();
                        stream.Write(answer, 0, answer.Length);
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }

        private static bool ReadExactly(Stream stream, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int n = stream.Read(buffer, offset, count);
                if (n <= 0) return false;
                offset += n;
                count -= n;
            }
            return true;
        }

        private static BsonDocument Ok(BsonDocument fields = null)
        {
            var reply = new BsonDocument("ok", 1);
            if (fields != null) reply.AddRange(fields);
            return reply;
        }

        private static BsonDocument Handle(BsonDocument command)
        {
            if (command.ElementCount == 0) throw new ServerException("no command", 59);
            string name = command.GetElement(0).Name;
            string db = command.GetValue("$db", "test").AsString;
            lock (sync)
            {
                if (stopping) throw new ServerException("interrupted at shutdown", 11600);
                switch (name)
                {
                    case "find": return Find(db, command);
                    case "count": return Count(db, command);
                    case "distinct": return Distinct(db, command);
                    case "aggregate": return Aggregate(db, command);
                    case "insert": return Insert(db, command);
                    case "update": return Update(db, command);
                    case "delete": return Delete(db, command);
                    case "createIndexes": return CreateIndexes(db, command);
                    case "listIndexes": return ListIndexes(db, command);
                    case "listCollections":
                        return Ok(new BsonDocument("collections", new BsonArray(storage.CollectionNames(db).Select(n => new BsonDocument { { "name", n }, { "type", "collection" } }))));
                    case "drop":
                        if (!storage.Drop(db, command["drop"].AsString)) throw new ServerException("ns not found", 26);
                        return Ok();
                    case "dropDatabase":
                        storage.DropDatabase(db);
                        return Ok(new BsonDocument("dropped", db));
                    case "setParameter":
                        return Ok(new BsonDocument("was", BsonNull.Value));
                    case "logRotate":
                        RotateLog();
                        return Ok();
                    case "ping":
                    case "isMaster":
                    case "hello":
                    case "buildInfo":
                        return Ok();
                    case "shutdown":
                        if (db != "admin") throw new ServerException("shutdown may only be run against the admin database.", 13);
                        Log("shutdown: going to close listening sockets and flush data files");
                        storage.Close();
                        Log("dbexit: rc: 0");
                        Stop();
                        return null;
                    default:
                        throw new ServerException("no such command: '" + name + "'", 59);
                }
            }
        }

        private static void RotateLog()
        {
            if (logWriter == null) return;
            logWriter.Dispose();
            File.Move(logPath, logPath + "." + DateTime.UtcNow.ToString("yyyy-MM-ddTHH-mm-ss"));
            OpenLog();
        }

        private static BsonDocument Doc(BsonDocument command, string name)
        {
            BsonValue v;
            return command.TryGetValue(name, out v) && v.IsBsonDocument ? v.AsBsonDocument : new BsonDocument();
        }

        private static IEnumerable<BsonDocument> Matching(string db, BsonDocument command, string filterName)
        {
            var collection = storage.Get(db, command.GetElement(0).Value.AsString, false);
            var filter = Doc(command, filterName);
            if (collection == null) return new List<BsonDocument>();
            return collection.Documents.Where(d => Matcher.Matches(d, filter)).ToList();
        }

        private static BsonDocument Find(string db, BsonDocument command)
        {
            IEnumerable<BsonDocument> docs = Updater.Sort(Matching(db, command, "filter"), Doc(command, "sort"));
            int skip = command.GetValue("skip", 0).ToInt32(), limit = command.GetValue("limit", 0).ToInt32();
            if (skip > 0) docs = docs.Skip(skip);
            if (limit > 0) docs = docs.Take(limit);
            var projection = Doc(command, "projection");
            return Ok(new BsonDocument("docs", new BsonArray(docs.Select(d => Updater.Project(d, projection)))));
        }

        private static BsonDocument Count(string db, BsonDocument command)
        {
            long n = Matching(db, command, "query").Count();
            int skip = command.GetValue("skip", 0).ToInt32(), limit = command.GetValue("limit", 0).ToInt32();
            n = Math.Max(0, n - skip);
            if (limit != 0) n = Math.Min(n, Math.Abs(limit));
            return Ok(new BsonDocument("n", n));
        }

        private static BsonDocument Distinct(string db, BsonDocument command)
        {
            var key = command["key"].AsString;
            var values = new List<BsonValue>();
            foreach (var doc in Matching(db, command, "query"))
                foreach (var found in Values.Resolve(doc, key))
                    foreach (var v in found.IsBsonArray ? found.AsBsonArray.ToList() : new List<BsonValue> { found })
                        if (!values.Any(x => x.BsonType == v.BsonType && Values.Equal(x, v))) values.Add(v);
            return Ok(new BsonDocument("values", new BsonArray(values)));
        }

        private static BsonDocument Aggregate(string db, BsonDocument command)
        {
            var collection = storage.Get(db, command["aggregate"].AsString, false);
            var input = collection == null ? new List<BsonDocument>() : collection.Documents.ToList();
            return Ok(new BsonDocument("docs", new BsonArray(Aggregation.Run(input, command["pipeline"].AsBsonArray))));
        }

        private static BsonDocument WriteReply(long n, BsonArray errors, BsonDocument extra = null)
        {
            var reply = Ok(new BsonDocument("n", n));
            if (extra != null) reply.AddRange(extra);
            if (errors.Count > 0) reply.Add("writeErrors", errors);
            return reply;
        }

        private static BsonDocument WriteError(int index, ServerException ex)
        {
            return new BsonDocument { { "index", index }, { "code", ex.Code }, { "errmsg", ex.Message } };
        }

        private static BsonDocument Insert(string db, BsonDocument command)
        {
            var collection = storage.Get(db, command["insert"].AsString, true);
            bool ordered = command.GetValue("ordered", true).ToBoolean();
            var errors = new BsonArray();
            long n = 0;
            var docs = command["documents"].AsBsonArray;
            for (int i = 0; i < docs.Count; i++)
            {
                var doc = docs[i].AsBsonDocument;
                if (!doc.Contains("_id")) doc.InsertAt(0, new BsonElement("_id", ObjectId.GenerateNewId()));
                if (collection.ById.ContainsKey(doc["_id"]))
                {
                    errors.Add(WriteError(i, new ServerException("E11000 duplicate key error collection: " + db + "." + collection.Name + " index: _id_ dup key: { _id: " + doc["_id"] + " }", 11000)));
                    if (ordered) break;
                    continue;
                }
                collection.Put(doc);
                collection.Append("i", doc);
                n++;
            }
            return WriteReply(n, errors);
        }

        private static BsonDocument Update(string db, BsonDocument command)
        {
            var collection = storage.Get(db, command["update"].AsString, true);
            bool ordered = command.GetValue("ordered", true).ToBoolean();
            var errors = new BsonArray();
            var upserted = new BsonArray();
            long matched = 0, modified = 0;
            var updates = command["updates"].AsBsonArray;
            for (int i = 0; i < updates.Count; i++)
            {
                var spec = updates[i].AsBsonDocument;
                var filter = Doc(spec, "q");
                var update = spec["u"].AsBsonDocument;
                bool multi = spec.GetValue("multi", false).ToBoolean();
                try
                {
                    var targets = collection.Entries.Where(e => Matcher.Matches(e.Doc, filter));
                    var hits = (multi ? targets : targets.Take(1)).ToList();
                    foreach (var entry in hits)
                    {
                        var copy = entry.Doc.DeepClone().AsBsonDocument;
                        matched++;
                        if (!Updater.Apply(copy, update)) continue;
                        entry.Doc = copy;
                        collection.Append("u", copy);
                        modified++;
                    }
                    if (hits.Count == 0 && spec.GetValue("upsert", false).ToBoolean())
                    {
                        var doc = new BsonDocument();
                        if (Updater.IsOperatorUpdate(update))
                        {
                            foreach (var e in filter)
                                if (!e.Name.StartsWith("$") && !(e.Value.IsBsonDocument && e.Value.AsBsonDocument.Names.Any(n => n.StartsWith("$"))))
                                    Values.Set(doc, e.Name, e.Value);
                        }
                        else if (filter.Contains("_id") && !filter["_id"].IsBsonDocument) doc.Add("_id", filter["_id"]);
                        Updater.Apply(doc, update);
                        if (!doc.Contains("_id")) doc.InsertAt(0, new BsonElement("_id", ObjectId.GenerateNewId()));
                        collection.Put(doc);
                        collection.Append("i", doc);
                        upserted.Add(new BsonDocument { { "index", i }, { "_id", doc["_id"] } });
                    }
                }
                catch (ServerException ex)
                {
                    errors.Add(WriteError(i, ex));
                    if (ordered) break;
                }
            }
            var extra = new BsonDocument { { "nMatched", matched }, { "nModified", modified } };
            if (upserted.Count > 0) extra.Add("upserted", upserted);
            return WriteReply(matched + upserted.Count, errors, extra);
        }

        private static BsonDocument Delete(string db, BsonDocument command)
        {
            var collection = storage.Get(db, command["delete"].AsString, false);
            long n = 0;
            if (collection != null)
            {
                foreach (var spec in command["deletes"].AsBsonArray.Select(v => v.AsBsonDocument))
                {
                    var filter = Doc(spec, "q");
                    var targets = collection.Entries.Where(e => Matcher.Matches(e.Doc, filter));
                    var hits = (spec.GetValue("limit", 0).ToInt32() == 1 ? targets.Take(1) : targets).ToList();
                    foreach (var entry in hits)
                    {
                        var id = entry.Doc["_id"];
                        collection.Delete(id);
                        collection.Append("d", null, id);
                        n++;
                    }
                }
            }
            return WriteReply(n, new BsonArray());
        }

        private static BsonDocument CreateIndexes(string db, BsonDocument command)
        {
            var collection = storage.Get(db, command["createIndexes"].AsString, true);
            int before = collection.Indexes.Count + 1;
            foreach (var spec in command["indexes"].AsBsonArray.Select(v => v.AsBsonDocument))
            {
                var index = new BsonDocument { { "v", 2 }, { "key", spec["key"] }, { "name", spec["name"] } };
                if (collection.AddIndex(index)) collection.Append("x", index);
            }
            return Ok(new BsonDocument { { "numIndexesBefore", before }, { "numIndexesAfter", collection.Indexes.Count + 1 } });
        }

        private static BsonDocument ListIndexes(string db, BsonDocument command)
        {
            var collection = storage.Get(db, command["listIndexes"].AsString, false);
            // A collection not yet created has no index (1.x read that as an empty list).
            if (collection == null) return Ok(new BsonDocument("indexes", new BsonArray()));
            var indexes = new BsonArray { new BsonDocument { { "v", 2 }, { "key", new BsonDocument("_id", 1) }, { "name", "_id_" } } };
            indexes.AddRange(collection.Indexes);
            return Ok(new BsonDocument("indexes", indexes));
        }
    }
}
