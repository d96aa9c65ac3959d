// Stand-in for the legacy MongoDB C# client API: settings, client, server and database handles, and the wire
// connection to the stand-in server (stubs/MongoStandIn/Server). Each request and each reply is one BSON document
// (a BSON document starts with its own length); requests are command documents naming their database in "$db".
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;

namespace MongoDB.Driver
{
    public class MongoServerAddress : IEquatable<MongoServerAddress>
    {
        public MongoServerAddress(string host) : this(host, 27017) { }
        public MongoServerAddress(string host, int port)
        {
            if (host == null) throw new ArgumentNullException("host");
            Host = host;
            Port = port;
        }
        public string Host { get; private set; }
        public int Port { get; private set; }
        public bool Equals(MongoServerAddress other) { return other != null && other.Host == Host && other.Port == Port; }
        public override bool Equals(object obj) { return Equals(obj as MongoServerAddress); }
        public override int GetHashCode() { return Host.GetHashCode() ^ Port; }
        public override string ToString() { return Host + ":" + Port; }
    }

    /// <summary>Kept and shown to the caller; the stand-in server does not check credentials.</summary>
    public class MongoCredential
    {
        private MongoCredential(string source, string username, string password)
        {
            Source = source;
            Username = username;
            Password = password;
        }
        public static MongoCredential CreateMongoCRCredential(string databaseName, string username, string password)
        {
            return new MongoCredential(databaseName, username, password);
        }
        public string Source { get; private set; }
        public string Username { get; private set; }
        public string Password { get; private set; }
    }

    public class MongoClientSettings
    {
        public MongoClientSettings()
        {
            Server = new MongoServerAddress("localhost", 27017);
            Credentials = new MongoCredential[0];
        }
        public MongoServerAddress Server { get; set; }
        public IEnumerable<MongoCredential> Credentials { get; set; }
    }

    public class MongoClient
    {
        static MongoClient() { BsonValueSubclassSerializationProvider.Register(); }

        public MongoClient(MongoClientSettings settings)
        {
            if (settings == null) throw new ArgumentNullException("settings");
            Settings = settings;
        }
        public MongoClientSettings Settings { get; private set; }
        public MongoServer GetServer() { return new MongoServer(Settings); }
    }

    /// <summary>A handle on one server; every handle on the same address shares one pool of sockets.</summary>
    public class MongoServer
    {
        private static readonly ConcurrentDictionary<MongoServerAddress, ConnectionPool> pools = new ConcurrentDictionary<MongoServerAddress, ConnectionPool>();
        private readonly ConnectionPool pool;

        internal MongoServer(MongoClientSettings settings)
        {
            BsonValueSubclassSerializationProvider.Register();
            Settings = settings;
            pool = pools.GetOrAdd(settings.Server, a => new ConnectionPool(a));
        }
        public MongoClientSettings Settings { get; private set; }
        public MongoDatabase GetDatabase(string databaseName)
        {
            if (databaseName == null) throw new ArgumentNullException("databaseName");
            return new MongoDatabase(this, databaseName);
        }
        /// <summary>Closes the idle sockets of this address.</summary>
        public void Disconnect() { pool.Clear(); }

        internal BsonDocument Send(BsonDocument request) { return pool.Send(request); }
    }

    public class MongoDatabase
    {
        internal MongoDatabase(MongoServer server, string name)
        {
            Server = server;
            Name = name;
        }
        public MongoServer Server { get; private set; }
        public string Name { get; private set; }

        public MongoCollection<BsonDocument> GetCollection(string collectionName) { return GetCollection<BsonDocument>(collectionName); }
        public MongoCollection<TDefaultDocument> GetCollection<TDefaultDocument>(string collectionName)
        {
            if (collectionName == null) throw new ArgumentNullException("collectionName");
            return new MongoCollection<TDefaultDocument>(this, collectionName);
        }

        public IEnumerable<string> GetCollectionNames()
        {
            var reply = Command(new BsonDocument("listCollections", 1));
            return reply["collections"].AsBsonArray.Select(c => c["name"].AsString).OrderBy(n => n, StringComparer.Ordinal).ToList();
        }

        /// <summary>1.x bound a series of operations to one socket; here every request is already answered in order.</summary>
        public IDisposable RequestStart() { return new NoRequest(); }

        public CommandResult RunCommand(IMongoCommand command)
        {
            if (command == null) throw new ArgumentNullException("command");
            return new CommandResult(Command(command.ToBsonDocument()));
        }

        /// <summary>Sends a command to this database; a reply with ok 0 throws MongoCommandException.</summary>
        internal BsonDocument Command(BsonDocument command)
        {
            var request = new BsonDocument(command.Elements);
            request["$db"] = Name;
            var reply = Server.Send(request);
            if (!reply.GetValue("ok", 0).ToBoolean())
                throw new MongoCommandException(reply.GetValue("errmsg", "command failed").ToString(), reply);
            return reply;
        }

        private sealed class NoRequest : IDisposable { public void Dispose() { } }
    }

    /// <summary>Sockets to one server, each used by one request at a time.</summary>
    internal sealed class ConnectionPool
    {
        private const int ConnectTimeout = 5000;
        private const int SocketTimeout = 120000;
        private readonly MongoServerAddress address;
        private readonly ConcurrentBag<TcpClient> idle = new ConcurrentBag<TcpClient>();

        public ConnectionPool(MongoServerAddress address) { this.address = address; }

        public BsonDocument Send(BsonDocument request)
        {
            TcpClient client = Take();
            try
            {
                var stream = client.GetStream();
                byte[] bytes = request.ToBson();
                stream.Write(bytes, 0, bytes.Length);
                byte[] head = ReadExactly(stream, 4);
                int length = BitConverter.ToInt32(head, 0);
                if (length < 5) throw new IOException("Bad reply length " + length + " from " + address);
                byte[] reply = new byte[length];
                Buffer.BlockCopy(head, 0, reply, 0, 4);
                ReadExactly(stream, reply, 4, length - 4);
                idle.Add(client);
                return BsonSerializer.Deserialize<BsonDocument>(reply);
            }
            catch
            {
                client.Close();
                throw;
            }
        }

        public void Clear()
        {
            TcpClient client;
            while (idle.TryTake(out client)) client.Close();
        }

        private TcpClient Take()
        {
            TcpClient client;
            while (idle.TryTake(out client))
            {
                // A socket whose server has gone reads as readable with nothing to read.
                var s = client.Client;
                if (s.Connected && !(s.Poll(0, SelectMode.SelectRead) && s.Available == 0)) return client;
                client.Close();
            }
            client = new TcpClient();
            try
            {
                var connect = client.BeginConnect(address.Host, address.Port, null, null);
                if (!connect.AsyncWaitHandle.WaitOne(ConnectTimeout)) throw new TimeoutException("Timed out after " + ConnectTimeout + " ms.");
                client.EndConnect(connect);
            }
            catch (Exception ex)
            {
                client.Close();
                throw new MongoConnectionException("Unable to connect to server " + address + ": " + ex.Message + ".", ex);
            }
            client.NoDelay = true;
            client.ReceiveTimeout = SocketTimeout;
            client.SendTimeout = SocketTimeout;
            return client;
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            ReadExactly(stream, buffer, 0, count);
            return buffer;
        }

        private static void ReadExactly(Stream stream, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int n = stream.Read(buffer, offset, count);
                if (n <= 0) throw new EndOfStreamException("The server closed the connection.");
                offset += n;
                count -= n;
            }
        }
    }
}
