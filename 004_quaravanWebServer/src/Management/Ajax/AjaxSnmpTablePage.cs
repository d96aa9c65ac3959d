/*
 * Handles management Ajax requests for SNMP tables. Each public method reads named arguments,
 * works through DataBase.SnmpTableFactory and answers with a JObject, either a small result or an
 * error built by WebTools.CreateErrorJson. The executing user captured at construction only
 * prefixes log lines. Tables can be created, removed, read, listed and edited one attribute at a
 * time. Export writes one table as XML into Application.SnmpTablesDirectory, and
 * SnmpTableGetAllTableNames reports XML files there whose names match no stored table.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using quaravan.WebServer.Web.Misc;
using System.Linq;
using quaravan.WebServer.Log;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer;
using quaravan.Core.DB.SnmpTable;
using System.Xml.Linq;
using System.IO;
using quaravan.Core.App;
using Application = quaravan.Core.App.Application;

namespace quaravan.WebServer.Management.Ajax
{
    class AjaxSnmpTablePage
    {
        /// <summary>
        /// Set once from the session and read only when building log messages.
        /// </summary>
        private string execUser = string.Empty;

        public AjaxSnmpTablePage(ManagementSession session)
        {
            this.execUser = session.ExecUser;
        }

        public JObject SnmpTableAddSnmpTable(WebRequestArguments args)
        {
            string name = args.GetString("name");
            string description = args.GetString("description");
            
            // The existence check and the Add are separate calls, so a name counts as taken
            // exactly when FindByName returns a table; how names are compared is up to the
            // factory.
            if (DataBase.SnmpTableFactory.FindByName(name) == null)
            {
                var snmpTable = DataBase.SnmpTableFactory.Add(name, description);
                return new JObject { { "oid", snmpTable.Oid.ToString() } };
            }
            else
            {
                Logger.Management().Error(string.Format("[{0}] snmpTable with name address '{1}' already exists", this.execUser, name));
                return WebTools.CreateErrorJson(string.Format(Text.GetText("snmp_table.box.create.exists"), name));
            }
        }

        public JObject SnmpTableImportXMLSnmpTable(WebRequestArguments args)
        {
            // Names arrive pipe-separated, so "a|b" yields two imports, and an empty string still
            // yields one empty name.
            string[] names = args.GetString("names").Split('|');
            string description = args.GetString("description");

            ISnmpTable table = null;

            // Names are processed in order and the first existing name stops the loop, but earlier
            // names stay imported: with "a|b" where b exists, a is imported and the reply is the
            // error for b.
            foreach (string name in names)
            {
                if (DataBase.SnmpTableFactory.FindByName(name) == null)
                {
                    table = DataBase.SnmpTableFactory.Import(name, description);
                }
                else
                {
                    Logger.Management().Error(string.Format("[{0}] snmpTable with name address '{1}' already exists", this.execUser, name));
                    return WebTools.CreateErrorJson(string.Format(Text.GetText("snmp_table.box.create.exists"), name));
                }
            }
            // Only the oid of the last imported table is returned, not the whole batch.
            return new JObject { { "oid", table.Oid.ToString() } };
        }
        public JObject SnmpTableImportSnmpCollection(WebRequestArguments args)
        {
            // The reply is a fixed flag; nothing from the factory call is put into it.
            DataBase.SnmpTableFactory.ImportSnmpCollection();

            return new JObject { { "import", true } };
        }

        public JObject SnmpTableExportSnmpCollection(WebRequestArguments args)
        {
            // As with the import, the reply flag is constant and carries no result from the
            // factory.
            DataBase.SnmpTableFactory.ExportSnmpCollection();

            return new JObject { { "export", true } };
        }

        public JObject Export(WebRequestArguments args)
        {
            // An unknown oid skips the file write, yet the method still answers with export true.
            OID oid = args.GetOID("oid");
            ISnmpTable table = DataBase.SnmpTableFactory.FindByOID(oid);

            string tableName = table?.Name;

            if (table != null)
            {
                string filePath = Path.Combine(Application.SnmpTablesDirectory, tableName + ".xml");
                // The table name comes from stored data and becomes part of a path, so it is
                // resolved first; for directory "/data/snmp" and name "../x", the path resolves to
                // "/data/x.xml" and is rejected.
                if (!IsInsideDirectory(Application.SnmpTablesDirectory, filePath))
                {
                    Logger.Management().Error(string.Format("[{0}] invalid snmp table name '{1}' for export", this.execUser, tableName));
                    return WebTools.CreateErrorJson("invalid table name");
                }

                // The description is not written, and element names differ in case from the JSON
                // keys used elsewhere (stateOID against stateOid, sendFax against sendfax), so the
                // two formats are not interchangeable.
                XDocument document = new XDocument(
                    new XDeclaration("1.0", null, null),
                    new XElement("SNMPTable",
                        new XElement("copyA3", table.CopyA3),
                        new XElement("copyA3Color", table.CopyA3Color),
                        new XElement("copyA4", table.CopyA4),
                        new XElement("copyA4Color", table.CopyA4Color),
                        new XElement("name", tableName),
                        new XElement("printA3", table.PrintA3),
                        new XElement("printA3Color", table.PrintA3Color),
                        new XElement("printA4", table.PrintA4),
                        new XElement("printA4Color", table.PrintA4Color),
                        new XElement("scan4mail", table.Scan4Mail),
                        new XElement("scan4net", table.Scan4Net),
                        new XElement("sendFax", table.SendFax),
                        new XElement("receiveFax", table.ReceiveFax),
                        new XElement("stateOID", table.StateOID),
                        new XElement("stateValues", table.StateValues),
                        new XElement("plotterRunning", table.PlotterRunning),
                        new XElement("plotterSquare", table.PlotterSquare)
                ));
            
                // Save overwrites an existing file of the same name.
                document.Save(filePath);
            }
            return new JObject { { "export", true } };
        }

        /// <summary>
        /// Both paths go through GetFullPath, so relative parts and ".." are resolved before the
        /// prefix test; an empty or null directory means the current working directory.
        /// </summary>
        private static bool IsInsideDirectory(string directory, string path)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
            // The trailing separator keeps a sibling such as "/data/snmpOther/x.xml" from passing
            // as inside "/data/snmp".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            // The comparison ignores case, so a path differing from the base only in letter case
            // still counts as inside.
            return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }


        public JObject SnmpTableRemoveSnmpTable(WebRequestArguments args)
        {
            // The oid is read as a raw string and parsed with DataBase.Oid.Parse, unlike the other
            // methods that use args.GetOID.
            string oid = args.GetStringValue("oid");
            ISnmpTable snmpTable = null;
            // An empty oid or an unknown table makes this a no-op, and the reply is still ok.
            if (!string.IsNullOrEmpty(oid))
            {
                snmpTable = DataBase.SnmpTableFactory.FindByOID(DataBase.Oid.Parse(oid));
                if (snmpTable != null)
                {
                    DataBase.SnmpTableFactory.Delete(new List<OID> { snmpTable.Oid });
                }
            }

            return new JObject { { "ok", true } };
        }

        /// <summary>
        /// Returns every attribute of one table with the oid as a string; an unknown oid is logged
        /// and answered with an error.
        /// </summary>
        public JObject SnmpTableGetSnmpTable(WebRequestArguments args)
        {
            OID oid = args.GetOID("oid");

            ISnmpTable snmpTable = DataBase.SnmpTableFactory.FindByOID(oid);

            if (snmpTable != null)
            {
                return new JObject
                {
                    { "oid", snmpTable.Oid.ToString() },
                    { "name", snmpTable.Name },
                    { "description", snmpTable.Description },
                    { "copyA3", snmpTable.CopyA3 },
                    { "copyA3Color", snmpTable.CopyA3Color },
                    { "copyA4", snmpTable.CopyA4 },
                    { "copyA4Color", snmpTable.CopyA4Color },
                    { "printA3", snmpTable.PrintA3 },
                    { "printA3Color", snmpTable.PrintA3Color },
                    { "printA4", snmpTable.PrintA4 },
                    { "printA4Color", snmpTable.PrintA4Color },
                    { "scan4mail", snmpTable.Scan4Mail },
                    { "scan4net", snmpTable.Scan4Net },
                    { "receivefax", snmpTable.ReceiveFax },
                    { "sendfax", snmpTable.SendFax },
                    { "stateOid", snmpTable.StateOID },
                    { "stateValues", snmpTable.StateValues },
                    { "plotterRunning", snmpTable.PlotterRunning },
                    { "plotterSquare", snmpTable.PlotterSquare }
                };
            }
            else
            {
                Logger.Management().Error(string.Format("[{0}] unknown snmp table BsonId '{1}'", this.execUser, oid));
                return WebTools.CreateErrorJson("unknown table");
            }
        }

        public JObject SnmpTableGetAll()
        {
            // Each entry carries only oid and name, enough for a selection list;
            // SnmpTableGetSnmpTable supplies the details.
            IEnumerable<JObject> snmpTableObjects = from table in DataBase.SnmpTableFactory.GetAllSnmpTables() select new JObject { { "oid", table.Oid.ToString() }, { "name", table.Name} };
            return new JObject { { "snmp_tables", new JArray(snmpTableObjects) } };
        }


        /// <summary>
        /// Sets one attribute chosen by name to the given string and returns the value read back
        /// from the property, so the client sees what the table holds after its setter ran.
        /// </summary>
        public JObject SnmpTableChangeSetting(WebRequestArguments args)
        {
            OID oid = args.GetOID("oid");
            string name = args.GetString("name");
            string value = args.GetString("value");
            ISnmpTable snmpTable = quaravan.Core.DB.DataBase.SnmpTableFactory.FindByOID(oid);

            if (snmpTable == null)
            {
                Logger.Management().Error(string.Format("[{0}] unknown table BsonId '{1}'", this.execUser, oid));
                return WebTools.CreateErrorJson("unknown table id");
            }

            // This line is written before the switch, so it is logged even when the attribute name
            // turns out to be unknown.
            Logger.Management().Info(string.Format("[{0}] Table for Brand '{1}': {2} > '{3}'", this.execUser, snmpTable.Name, snmpTable.Description, value));

            // Keys are matched case-sensitively and follow the JSON keys of SnmpTableGetSnmpTable,
            // for example "receivefax" and "stateOid".
            switch (name)
            {
                case "description":
                    snmpTable.Description = value;
                    return new JObject{ { "value", snmpTable.Description } };
                case "copyA3":
                    snmpTable.CopyA3 = value;
                    return new JObject { { "value", snmpTable.CopyA3 } };
                case "copyA4":
                    snmpTable.CopyA4 = value;
                    return new JObject { { "value", snmpTable.CopyA4 } };
                case "printA4":
                    snmpTable.PrintA4 = value;
                    return new JObject { { "value", snmpTable.PrintA4 } };
                case "printA3":
                    snmpTable.PrintA3 = value;
                    return new JObject { { "value", snmpTable.PrintA3 } };
                case "scan4mail":
                    snmpTable.Scan4Mail = value;
                    return new JObject { { "value", snmpTable.Scan4Mail } };
                case "scan4net":
                    snmpTable.Scan4Net = value;
                    return new JObject { { "value", snmpTable.Scan4Net } };
                case "receivefax":
                    snmpTable.ReceiveFax = value;
                    return new JObject { { "value", snmpTable.ReceiveFax } };
                case "sendfax":
                    snmpTable.SendFax = value;
                    return new JObject { { "value", snmpTable.SendFax } };
                case "copyA3Color":
                    snmpTable.CopyA3Color = value;
                    return new JObject { { "value", snmpTable.CopyA3Color } };
                case "copyA4Color":
                    snmpTable.CopyA4Color = value;
                    return new JObject { { "value", snmpTable.CopyA4Color } };
                case "printA4Color":
                    snmpTable.PrintA4Color = value;
                    return new JObject { { "value", snmpTable.PrintA4Color } };
                case "printA3Color":
                    snmpTable.PrintA3Color = value;
                    return new JObject { { "value", snmpTable.PrintA3Color } };
                case "stateOid":
                    snmpTable.StateOID = value;
                    return new JObject { { "value", snmpTable.StateOID } };
                case "stateValues":
                    snmpTable.StateValues = value;
                    return new JObject { { "value", snmpTable.StateValues } };
                case "plotterRunning":
                    snmpTable.PlotterRunning = value;
                    return new JObject { { "value", snmpTable.PlotterRunning } };
                case "plotterSquare":
                    snmpTable.PlotterSquare = value;
                    return new JObject { { "value", snmpTable.PlotterSquare } };
                // Nothing is changed for an unknown name, and this log line has no user prefix.
                default:
                    Logger.Management().Error("unknown attribute '" + name + "'");
                    return WebTools.CreateErrorJson("unknown attribute");
            }
        }

        /// <summary>
        /// Lists XML files that have no stored table of the same name, as candidates for
        /// SnmpTableImportXMLSnmpTable.
        /// </summary>
        public JObject SnmpTableGetAllTableNames()
        {
            List<ISnmpTable> snmpTables = DataBase.SnmpTableFactory.GetAllSnmpTables();
            List<string> snmpTableNames = new List<string>();
            foreach (var table in snmpTables) {
                snmpTableNames.Add(table.Name);
            }

            // File names are taken without the ".xml" extension so they can be compared with table
            // names directly.
            List<string> snmpFileTableNames = (from xmlFilePath in Directory.GetFiles(Application.SnmpTablesDirectory, "*.xml")
                             let name = Path.GetFileNameWithoutExtension(xmlFilePath)
                             select name).ToList();
            // Except uses the default string comparer, so the match is case-sensitive and
            // duplicates are removed; files A.xml and B.xml with one stored table A give ["B"].
            List<string> missingtable = snmpFileTableNames.Except(snmpTableNames).ToList();

            return new JObject { { "snmp_table_names", new JArray(missingtable) } };
        }

    }
}
