// Stand-in for MongoDB's database tools mongodump and mongorestore, with the switches 001's BackupAndRestore passes:
//   mongodump --port=N --db D [-c C --query "<json>"] --archive=<file>
//   mongorestore --port N [--nsFrom <pattern> --nsTo <pattern>] [--batchSize=N] --archive=<file> [--drop]
// They talk to the stand-in server (stubs/MongoStandIn/Server) on 127.0.0.1 through the stand-in driver. The archive
// is the stand-in's own format: per collection a BSON header document {db, coll, count}, then that many documents.
// As the real tools, progress goes to stderr as "<time>\t<text>", a failure as "<time>\tFailed: <reason>" (exit 1).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;

namespace MongoStandIn.Tools
{
    internal static class Program
    {
        private static readonly string[] Switches = { "port", "db", "c", "query", "archive", "nsFrom", "nsTo", "batchSize", "drop" };

        private static int Main(string[] args)
        {
            try
            {
                var options = new Dictionary<string, string>();
                for (int i = 0; i < args.Length; i++)
                {
                    string name = args[i].TrimStart('-'), value = null;
                    int eq = name.IndexOf('=');
                    if (eq >= 0) { value = name.Substring(eq + 1); name = name.Substring(0, eq); }
                    if (!args[i].StartsWith("-") || !Switches.Contains(name)) throw new ArgumentException("unknown option " + args[i]);
                    if (eq < 0 && name != "drop") value = i + 1 < args.Length ? args[++i] : throw new ArgumentException("missing value for " + args[i]);
                    options[name] = value;
                }
                int port = options.ContainsKey("port") ? int.Parse(options["port"]) : 27017;
                var server = new MongoClient(new MongoClientSettings { Server = new MongoServerAddress("127.0.0.1", port) }).GetServer();
                if (!options.ContainsKey("archive")) throw new ArgumentException("--archive is required");
                if (Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location) == "mongorestore")
                    Restore(server, options);
                else
                    Dump(server, options);
                return 0;
            }
            catch (Exception e)
            {
                Log("Failed: " + e.Message);
                return 1;
            }
        }

        private static void Log(string text)
        {
            Console.Error.WriteLine(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz") + "\t" + text);
        }

        private static void Dump(MongoServer server, Dictionary<string, string> options)
        {
            if (!options.ContainsKey("db")) throw new ArgumentException("--db is required");
            MongoDatabase db = server.GetDatabase(options["db"]);
            QueryDocument query = null;
            if (options.ContainsKey("query"))
            {
                query = new QueryDocument();
                query.AddRange(BsonDocument.Parse(options["query"]));
            }
            var names = options.ContainsKey("c") ? new List<string> { options["c"] } : db.GetCollectionNames().ToList();
            string archive = options["archive"];
            using (var file = File.Create(archive))
            {
                foreach (string name in names)
                {
                    var docs = db.GetCollection(name).FindAs<BsonDocument>(query).ToList();
                    Write(file, new BsonDocument { { "db", db.Name }, { "coll", name }, { "count", docs.Count } });
                    docs.ForEach(d => Write(file, d));
                    Log("done dumping " + db.Name + "." + name + " (" + docs.Count + " documents)");
                }
            }
        }

        private static void Restore(MongoServer server, Dictionary<string, string> options)
        {
            // "$name$" in --nsFrom matches any part of a namespace; --nsTo writes the matched parts back by name
            Regex from = null;
            if (options.ContainsKey("nsFrom"))
                from = new Regex("^" + Regex.Replace(Regex.Escape(options["nsFrom"]), @"\\\$(\w+)\\\$", "(?<$1>.*?)") + "$");
            int batchSize = options.ContainsKey("batchSize") ? int.Parse(options["batchSize"]) : 1000;
            using (var file = File.OpenRead(options["archive"]))
            {
                BsonDocument header;
                while ((header = Read(file)) != null)
                {
                    string ns = header["db"].AsString + "." + header["coll"].AsString;
                    Match match = from?.Match(ns);
                    if (match != null && match.Success)
                        ns = Regex.Replace(options["nsTo"], @"\$(\w+)\$", m => match.Groups[m.Groups[1].Value].Value);
                    int dot = ns.IndexOf('.');
                    MongoDatabase db = server.GetDatabase(ns.Substring(0, dot));
                    string name = ns.Substring(dot + 1);
                    if (options.ContainsKey("drop") && db.GetCollectionNames().Contains(name))
                        db.RunCommand(new CommandDocument { { "drop", name } });
                    var collection = db.GetCollection(name);
                    var batch = new List<BsonDocument>();
                    int count = header["count"].ToInt32();
                    for (int i = 0; i < count; i++)
                    {
                        batch.Add(Read(file) ?? throw new EndOfStreamException("the archive ends inside " + ns));
                        if (batch.Count == batchSize || i == count - 1)
                        {
                            collection.InsertBatch(batch, WriteConcern.Acknowledged);
                            batch.Clear();
                        }
                    }
                    Log("finished restoring " + ns + " (" + count + " documents)");
                }
            }
        }

        private static void Write(Stream file, BsonDocument document)
        {
            byte[] bytes = document.ToBson();
            file.Write(bytes, 0, bytes.Length);
        }

        /// <summary>The next document of the archive, or null at its end.</summary>
        private static BsonDocument Read(Stream file)
        {
            var head = new byte[4];
            int got = file.Read(head, 0, 4);
            if (got == 0) return null;
            var bytes = new byte[BitConverter.ToInt32(head, 0)];
            Buffer.BlockCopy(head, 0, bytes, 0, got);
            while (got < bytes.Length)
            {
                int n = file.Read(bytes, got, bytes.Length - got);
                if (n == 0) throw new EndOfStreamException("the archive is cut short");
                got += n;
            }
            return BsonSerializer.Deserialize<BsonDocument>(bytes);
        }
    }
}
