/*
 * Stores and reads SNMP table definitions as BSON documents in the "snmp_table" collection, each
 * wrapped in the nested SnmpTable class, which maps properties to the field names in Keys. Lookups
 * go through FindOne or a full scan. Add and Import insert only when no document has the same
 * name, and otherwise return the stored one; Import takes its values from an XML file.
 * ImportSnmpCollection and ExportSnmpCollection run external restore and dump tools, drain their
 * error output and log the first "Failed" line.
 */
using quaravan.Core.Log;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using MongoDB.Bson;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.SnmpTable;
using quaravan.DataBase.Mongo.DB;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace quaravan.DataBase.Mongo
{
    public sealed class SnmpTableFactory : ISnmpTableFactory
    {
        /// <summary>
        /// Shared by the FindBy methods: returns the first matching document wrapped as an
        /// SnmpTable, or null when none matches. Each call opens a new MongoDbClient.
        /// </summary>
        private ISnmpTable FindOne(IMongoQuery query)
        {
            var snmpTableBson = new MongoDbClient().GetDatabase(null).GetCollection(CollectionName).FindOneAs(typeof(BsonDocument), query) as BsonDocument;
            if (snmpTableBson != null)
            {
                return new SnmpTable(snmpTableBson);
            }
            return null;
        }

        public ISnmpTable FindByOID(OID oid)
        {
            // A null OID, or one whose IsNull is true, returns null without querying; otherwise
            // ToBoid converts it to match the _id field.
            if ((oid != null) && (!oid.IsNull))
            {
                return FindOne(Query.EQ("_id", oid.ToBoid()));
            }
            return null;
        }

        /// <summary>
        /// The value passed as ip is compared exactly against the name field.
        /// </summary>
        public ISnmpTable FindByName(String ip)
        {
            return FindOne(Query.EQ(SnmpTable.Keys.NAME, ip));
        }

        /// <summary>
        /// Reads every document with no filter; an empty collection gives an empty list, never
        /// null.
        /// </summary>
        public List<ISnmpTable> GetAllSnmpTables()
        {
            List<ISnmpTable> list = new List<ISnmpTable>();
            var cursor = new MongoDbClient().GetDatabase(null).GetCollection(CollectionName).FindAllAs(typeof(BsonDocument));
            foreach (BsonDocument snmpTableBson in cursor)
            {
                list.Add(new SnmpTable(snmpTableBson));
            }
            return list;
        }

        private static readonly String CollectionName = "snmp_table";

        /// <summary>
        /// Find-or-create by name. An existing document is returned unchanged and description is
        /// ignored; otherwise a new document holding name and description is inserted. A null or
        /// empty name throws before any database access.
        /// </summary>
        public ISnmpTable Add(String name, String description)
        {
            if (!String.IsNullOrEmpty(name))
            {
                var database = new MongoDbClient().GetDatabase(null);
                // The lookup and the insert run inside one driver request, which the using block
                // ends; keep both calls inside it.
                using (database.RequestStart())
                {
                    var collection = database.GetCollection(CollectionName);
                    BsonDocument table = collection.FindOneAs(typeof(BsonDocument), Query.EQ(SnmpTable.Keys.NAME, name)) as BsonDocument;
                    if (table == null)
                    {
                        table = new BsonDocument();
                        table[SnmpTable.Keys.NAME] = name;
                        table[SnmpTable.Keys.DESCRIPTION] = description;
                        // Acknowledged write concern makes the server confirm the insert; a failed
                        // result is logged and thrown as MongoException, so no table is returned
                        // for a failed insert.
                        var result = collection.Insert(typeof(BsonDocument), table, WriteConcern.Acknowledged);
                        if (!result.Ok)
                        {
                            Logger.General().Error(null, "Error: " + result.ErrorMessage);
                            throw new MongoException(result.ErrorMessage);
                        }
                    }

                    return new SnmpTable(table);
                }
            }
            else
            {
                throw new Exception("empty name is not allowed");
            }
        }

        /// <summary>
        /// Returns the text of an optional child element, or an empty string when root has no
        /// element named tag.
        /// </summary>
        private String parseXmlValue(XElement root, String tag)
        {
            XElement element = root.Element(tag);
            if (element != null)
                return element.Value;

            return String.Empty;
        }

        /// <summary>
        /// Reads &lt;name&gt;.xml from Application.SnmpTablesDirectory, then inserts it like Add
        /// when no table of that name exists. If one exists it is returned as stored, and the
        /// file's values are not applied, although the file is still read first.
        /// </summary>
        public ISnmpTable Import(String name, String description)
        {
            if (!String.IsNullOrEmpty(name))
            {
                // Rejects names with any directory part, so the file always comes from the tables
                // directory; e.g. "../x" has file name "x", which differs, and throws
                // ArgumentException.
                if (!String.Equals(Path.GetFileName(name), name, StringComparison.Ordinal))
                {
                    throw new ArgumentException("table name must not contain a path", "name");
                }
                // The directory is concatenated directly with the name, so it must already end in
                // a separator; Path.Combine with one element returns it as is.
                String pathName = Path.Combine(new String[]{
                Application.SnmpTablesDirectory
                        + name
                        + ".xml"

                });
                // XDocument.Load throws on a missing or malformed file, before the database is
                // touched.
                XElement root = XDocument.Load(pathName).Root;

                // These fourteen elements are required: Element returns null for a missing one,
                // and reading Value then throws NullReferenceException.
                String copyA3 = root.Element("copyA3").Value;
                String copyA3Color = root.Element("copyA3Color").Value;

                String copyA4 = root.Element("copyA4").Value;
                String copyA4Color = root.Element("copyA4Color").Value;

                String printA3 = root.Element("printA3").Value;
                String printA3Color = root.Element("printA3Color").Value;
                String printA4 = root.Element("printA4").Value;
                String printA4Color = root.Element("printA4Color").Value;
                String receiveFax = root.Element("receiveFax").Value;
                String sendFax = root.Element("sendFax").Value;
                String stateOID = root.Element("stateOID").Value;
                String stateValues = root.Element("stateValues").Value;
                String scan4net = root.Element("scan4net").Value;
                String scan4mail = root.Element("scan4mail").Value;
                // The two plotter elements are optional and default to an empty string.
                String plotterRunning = parseXmlValue(root, "plotterRunning");
                String plotterSquare = parseXmlValue(root, "plotterSquare");

                var database = new MongoDbClient().GetDatabase(null);
                using (database.RequestStart())
                {
                    var collection = database.GetCollection(CollectionName);
                    BsonDocument table = collection.FindOneAs(typeof(BsonDocument), Query.EQ(SnmpTable.Keys.NAME, name)) as BsonDocument;
                    if (table == null)
                    {
                        table = new BsonDocument();
                        table[SnmpTable.Keys.NAME] = name;
                        table[SnmpTable.Keys.DESCRIPTION] = description;
                        table["copyA3"] = copyA3;
                        table["copyA4"] = copyA4;
                        table["copyA3Color"] = copyA3Color;
                        table["copyA4Color"] = copyA4Color;
                        table["printA3"] = printA3;
                        table["printA4"] = printA4;
                        table["printA3Color"] = printA3Color;
                        table["printA4Color"] = printA4Color;
                        table["receiveFax"] = receiveFax;
                        table["sendFax"] = sendFax;
                        table["stateOID"] = stateOID;
                        table["stateValues"] = stateValues;
                        // The tags scan4net and scan4mail are stored as scan4Net and scan4Mail,
                        // matching Keys.SCAN4NET and Keys.SCAN4MAIL, which the properties read.
                        table["scan4Net"] = scan4net;
                        table["scan4Mail"] = scan4mail;
                        table["plotterRunning"] = plotterRunning;
                        table["plotterSquare"] = plotterSquare;
                        var result = collection.Insert(typeof(BsonDocument), table, WriteConcern.Acknowledged);
                        if (!result.Ok)
                        {
                            Logger.General().Error(null, "Error: " + result.ErrorMessage);
                            throw new MongoException(result.ErrorMessage);
                        }
                    }

                    return new SnmpTable(table);
                }
            }
            else
            {
                throw new Exception("empty name is not allowed");
            }
        }

        /// <summary>
        /// Removes tables whose _id is in oids and returns the count the server reports. Names are
        /// fetched first, with only the name field, because the log message needs them after the
        /// documents are gone.
        /// </summary>
        public Int64 Delete(List<OID> oids)
        {
            var collection = new MongoDbClient().GetDatabase(null).GetCollection(CollectionName);
            List<String> names = new List<String>();
            foreach (BsonDocument table in collection.FindAs(typeof(BsonDocument), Query.In("_id", new BsonArray((System.Collections.IEnumerable)oids))).SetFields(Fields.Include(new String[] { SnmpTable.Keys.NAME })))
            {
                if (table.Contains(SnmpTable.Keys.NAME))
                {
                    names.Add(table[SnmpTable.Keys.NAME].AsString);
                }
            }
            // A failed remove is logged and thrown, so the info message below is written only
            // after success.
            var result = collection.Remove(Query.In("_id", new BsonArray((System.Collections.IEnumerable)oids)), WriteConcern.Acknowledged);
            if (!result.Ok)
            {
                Logger.General().Error(null, "Error: " + result.ErrorMessage);
                throw new MongoException(result.ErrorMessage);
            }
            // Example: two ids named A and B log "2 table deleted: 'A', 'B'"; the count is
            // oids.Count, while the return value is DocumentsAffected.
            Logger.General().Info(null, String.Format("{0} table deleted: '{1}'", oids.Count, String.Join("', '", names.ToArray())));
            return result.DocumentsAffected;
        }

        /// <summary>
        /// Restores the default SNMP tables from an archive by running the Application.MongoRestore
        /// tool against the configured port, with the database locked meanwhile.
        /// </summary>
        public void ImportSnmpCollection()
        {
            ProcessStartInfo proc = new ProcessStartInfo();
            proc.UseShellExecute = false;
            proc.RedirectStandardError = true;
            proc.FileName = Application.MongoRestore;
            proc.Arguments = "--port " + Config.MongoDbPort + " --archive=bin\\snmp_tables.archive\""; ;
            Logger.System().Info("Create default snmp tables: " + proc.FileName + " " + proc.Arguments);
            List<String> resultErrorLines = new List<String>();
            Process process = new Process();
            process.StartInfo = proc;
            // The finally block clears the lock, so it is released even when starting or reading
            // the process throws.
            Core.DB.DataBase.LockDB(true);
            try
            {
                process.Start();
                Logger.System().Info("Creating default snmp tables started.");
                int i = 0;
                // Reads standard error until ReadLine returns null at end of stream, echoing each
                // line. The final null is stored too, which is what the loop condition checks
                // through the last list element.
                do
                {
                    String line = process.StandardError.ReadLine();
                    resultErrorLines.Add(line);

                    if (line != null)
                    {
                        Console.WriteLine(line);
                    }
                    i++;
                }
                while (resultErrorLines[i - 1] != null);
                // Waiting only after the stream is drained keeps the child from stalling on a full
                // error pipe.
                process.WaitForExit();
                Core.DB.DataBase.LockDB(false);
                Logger.System().Info("Creating default snmp tables finished.");
                // Logs the first line whose second tab-separated field starts with "Failed" and
                // stops; e.g. "x\tFailed: y" is reported, while a line without a tab is skipped.
                for (int j = 0; j < resultErrorLines.Count; j++)
                {
                    if (resultErrorLines[j] != null)
                    {
                        String[] returnString = resultErrorLines[j].Split('\t');
                        if ((returnString.Length > 1) && returnString[1].StartsWith("Failed"))
                        {
                            Logger.System().Error("Creating default snmp tables failed. Message - " + returnString[1]);
                            break;
                        }
                    }
                }
            }
            catch
            {
                // Exceptions from starting or reading the process are logged here and not passed
                // to the caller.
                Logger.System().Error("Database restore failed.");
            }
            finally
            {
                // Close frees the Process resources; it does not stop a child still running.
                process.Close();
                Core.DB.DataBase.LockDB(false);
            }
        }

        /// <summary>
        /// Dumps the snmp_table collection of the tallezo database to snmp_tables.archive with the
        /// Application.MongoDump tool. Output is checked as in ImportSnmpCollection, but no
        /// database lock is taken.
        /// </summary>
        public void ExportSnmpCollection()
        {
            ProcessStartInfo proc = new ProcessStartInfo();
            proc.UseShellExecute = false;
            proc.RedirectStandardError = true;
            proc.FileName = Application.MongoDump;
            // The archive path is relative, so the file goes to the current working directory.
            proc.Arguments = "--port=" + Config.MongoDbPort + " --archive=snmp_tables.archive"+" --collection snmp_table"+" --db tallezo"; ;
            Logger.System().Info("Backup started: " + proc.FileName + " " + proc.Arguments);
            Process process = new Process();
            process.StartInfo = proc;
            try
            {
                process.Start();
                Logger.System().Info("Mongodump started. Exporting Snmp Collection");
                List<String> returnStringLines = new List<String>();
                int i = 0;
                do
                {
                    String line = process.StandardError.ReadLine();
                    returnStringLines.Add(line);

                    if (line != null)
                    {
                        Console.WriteLine(line);
                    }
                    i++;
                }
                while (returnStringLines[i - 1] != null);
                process.WaitForExit();
                Logger.System().Info("Mongodump finished.");
                for (int j = 0; j < returnStringLines.Count; j++)
                {
                    if (returnStringLines[j] != null)
                    {
                        String[] returnString = returnStringLines[j].Split('\t');
                        if ((returnString.Length > 1) && returnString[1].StartsWith("Failed"))
                        {
                            Logger.System().Error("Database backup failed. Message - " + returnString[1]);
                            break;
                        }
                    }
                }
            }
            catch
            {
                // As in the import, exceptions are logged and not rethrown.
                Logger.System().Error("Database could not be saved.");
            }
            finally
            {
                process.Close();
            }
        }

        /// <summary>
        /// Wraps one snmp_table document; each property reads or writes one string field through
        /// the DBBson helpers GetAsString and SetString. Name has no setter here, so it is fixed by
        /// Add or Import.
        /// </summary>
        private sealed class SnmpTable : DBBson, ISnmpTable
        {
            internal SnmpTable(BsonDocument snmpTableBson) : base(snmpTableBson, CollectionName) { }

            public String Name
            {
                get { return GetAsString(Keys.NAME); }
            }

            public String Description
            {
                get { return GetAsString(Keys.DESCRIPTION); }
                set { SetString(Keys.DESCRIPTION, value); }
            }

            public String CopyA3
            {
                get { return GetAsString(Keys.COPYA3); }
                set { SetString(Keys.COPYA3, value); }
            }

            public String CopyA4
            {
                get { return GetAsString(Keys.COPYA4); }
                set { SetString(Keys.COPYA4, value); }
            }

            public String CopyA3Color
            {
                get { return GetAsString(Keys.COPYA3COLOR); }
                set { SetString(Keys.COPYA3COLOR, value); }
            }

            public String CopyA4Color
            {
                get { return GetAsString(Keys.COPYA4COLOR); }
                set { SetString(Keys.COPYA4COLOR, value); }
            }

            public String PrintA4
            {
                get { return GetAsString(Keys.PRINTA4); }
                set { SetString(Keys.PRINTA4, value); }
            }

            public String PrintA4Color
            {
                get { return GetAsString(Keys.PRINTA4COLOR); }
                set { SetString(Keys.PRINTA4COLOR, value); }
            }

            public String PrintA3
            {
                get { return GetAsString(Keys.PRINTA3); }
                set { SetString(Keys.PRINTA3, value); }
            }

            public String PrintA3Color
            {
                get { return GetAsString(Keys.PRINTA3COLOR); }
                set { SetString(Keys.PRINTA3COLOR, value); }
            }

            public String Scan4Mail
            {
                get { return GetAsString(Keys.SCAN4MAIL); }
                set { SetString(Keys.SCAN4MAIL, value); }
            }

            public String Scan4Net
            {
                get { return GetAsString(Keys.SCAN4NET); }
                set { SetString(Keys.SCAN4NET, value); }
            }

            public string ReceiveFax
            {
                get { return GetAsString(Keys.RECEIVEFAX); }
                set { SetString(Keys.RECEIVEFAX, value); }
            }

            public string SendFax
            {
                get { return GetAsString(Keys.SENDFAX); }
                set { SetString(Keys.SENDFAX, value); }
            }

            public string PlotterRunning
            {
                get { return GetAsString(Keys.PLOTTERRUNNING); }
                set { SetString(Keys.PLOTTERRUNNING, value); }
            }

            public string PlotterSquare
            {
                get { return GetAsString(Keys.PLOTTERSQUARE); }
                set { SetString(Keys.PLOTTERSQUARE, value); }
            }

            public String StateOID
            {
                get { return GetAsString(Keys.STATEOID); }
                set { SetString(Keys.STATEOID, value); }
            }

            public String StateValues
            {
                get { return GetAsString(Keys.STATEVALUES); }
                set { SetString(Keys.STATEVALUES, value); }
            }

            /// <summary>
            /// Field names of the stored documents. Add and Import write some of these same strings
            /// as literals, so renaming a key means changing them there too.
            /// </summary>
            internal struct Keys
            {
                internal const String NAME = "name";
                internal const String DESCRIPTION = "description";
                internal const String COPYA3 = "copyA3";
                internal const String COPYA3COLOR = "copyA3Color";
                internal const String COPYA4 = "copyA4";
                internal const String COPYA4COLOR = "copyA4Color";
                internal const String PRINTA3 = "printA3";
                internal const String PRINTA3COLOR = "printA3Color";
                internal const String PRINTA4 = "printA4";
                internal const String PRINTA4COLOR = "printA4Color";
                internal const String NAMEFROMXML = "nameFromXml";
                internal const String RECEIVEFAX = "receiveFax";
                internal const String SENDFAX = "sendFax";
                internal const String STATEISTABLE = "stateIsTable";
                internal const String STATEOID = "stateOID";
                internal const String STATEVALUES = "stateValues";
                internal const String VALUES2INACT = "stateValues2Inactivity";
                internal const String VALUESINACT = "stateValuesInactivity";
                internal const String SCAN4MAIL = "scan4Mail";
                internal const String SCAN4NET = "scan4Net";
                internal const String PLOTTERRUNNING = "plotterRunning";
                internal const String PLOTTERSQUARE = "plotterSquare";
            }
        }
    }
}
