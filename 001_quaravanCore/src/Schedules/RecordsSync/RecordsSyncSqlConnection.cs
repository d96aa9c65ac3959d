/*
 * Base class for connections that write synced records into a SQL table. The constructor reads
 * host, port, authentication mode, credentials, database, schema and table from the argument map,
 * decrypts the password and sets a default Timeout of 10. It then validates, so the constructor
 * never returns an instance with required values missing. Subclasses supply opening, disposal,
 * table creation and dropping, bulk insert and the permission check.
 */
using System;
using System.Collections.Generic;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules.RecordsSync
{
    public abstract class RecordsSyncSqlConnection : IDisposable
    {
        public string Hostname { get; private set; }
        public string Port { get; private set; }
        public bool Win_Auth { get; private set; }
        public string Username { get; private set; }
        public string Password { get; private set; }
        public string DatabaseName { get; private set; }
        public string SchemaName { get; private set; }
        public string TableName { get; private set; }

        public int Timeout { get; set; }
        public abstract string Database { get; }
        public abstract string ServerVersion { get; }

        public RecordsSyncSqlConnection(Map<string, object> args)
        {
            Hostname = args.GetStringValue("hostname");
            Port = args.GetStringValue("port");
            // The comparison ignores case, so "True" and "TRUE" also select Windows
            // authentication. Any other value requires a username and password.
            Win_Auth = args.GetStringValue("windows").ToLowerInvariant() == "true";
            Username = args.GetStringValue("username");
            // The map holds the password encrypted. The property keeps the decrypted text, and
            // ValidityCheck tests that text for emptiness.
            Password = new Crypter().Decrypt(args.GetStringValue("password"));
            DatabaseName = args.GetStringValue("databaseName");
            SchemaName = args.GetStringValue("schemaName");
            TableName = args.GetStringValue("tableName");

            // This default is set before validation. The public setter lets callers change it
            // afterwards.
            Timeout = 10;
            ValidityCheck();
        }

        /// <summary>
        /// Collects every missing attribute instead of stopping at the first one, so a single
        /// exception names all of them. Username and password are required only without Windows
        /// authentication. Port and schemaName are not checked.
        /// </summary>
        private void ValidityCheck()
        {
            List<string> invalidAttributes = new List<string>();
            if (string.IsNullOrEmpty(Hostname))
            {
                invalidAttributes.Add("hostname");
            }
            if (!Win_Auth)
            {
                if (string.IsNullOrEmpty(Username))
                {
                    invalidAttributes.Add("username");
                }
                if (string.IsNullOrEmpty(Password))
                {
                    invalidAttributes.Add("password");
                }
            }
            if (string.IsNullOrEmpty(DatabaseName))
            {
                invalidAttributes.Add("databaseName");
            }
            if (string.IsNullOrEmpty(TableName))
            {
                invalidAttributes.Add("tableName");
            }

            if (invalidAttributes.Count > 0)
            {
                // Example: an empty hostname and an empty tableName give the message "Invalid
                // connection arguments: hostname,tableName".
                throw new InvalidArgumentException(invalidAttributes);
            }
        }

        public abstract void Open();

        public abstract void Dispose();

        internal abstract void CreateTable();

        internal abstract void DropTable();

        internal abstract void InsertBulk(List<IRecord> records);

        internal abstract bool HasEnoughPermissions();

        /// <summary>
        /// Derives from ArgumentException, so handlers for that type also catch it. The list
        /// constructor joins names with commas and no spaces.
        /// </summary>
        [Serializable]
        public class InvalidArgumentException : ArgumentException
        {
            public InvalidArgumentException()
                : base("Invalid connection arguments")
            { }

            public InvalidArgumentException(string attribute)
                : this(new List<string>() { attribute })
            { }

            public InvalidArgumentException(List<string> attributes)
                : base("Invalid connection arguments: " + string.Join(",", attributes))
            { }

            public InvalidArgumentException(string message, Exception inner)
                : base(message, inner)
            { }

            /// <summary>
            /// Serialization constructor that lets the [Serializable] exception be rebuilt from
            /// SerializationInfo.
            /// </summary>
            protected InvalidArgumentException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
                : base(info, context)
            { }
        }
    }
}
