/*
 * Handles the management UI's Ajax calls for price tables: create, delete, list, read one, and
 * change one attribute at a time. Each method takes request arguments and returns a Newtonsoft
 * JObject. Lookups and changes go straight to DataBase.PriceTableFactory. The class keeps just one
 * piece of state, the executing user's name from the ManagementSession, which tags most log
 * messages. Prices are formatted by CurrencyBuilder and read back with CurrencyParser, both
 * steered by Config.CurrencyFormatUsage, while quotas are plain integers.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.PriceTable;
using quaravan.WebServer.Log;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;

namespace quaravan.WebServer.Management.Ajax
{
    /// <summary>
    /// Each instance is bound to one management session. Its methods do not depend on one another,
    /// so the client may call them in any order.
    /// </summary>
    internal class AjaxPriceTablesPage
    {
        /// <summary>
        /// The name of the user who issues the requests, copied once by the constructor. It appears
        /// in square brackets at the start of the error and info log lines so each change can be
        /// traced to a user.
        /// </summary>
        private string execUser = String.Empty;

        /// <summary>
        /// Reads the session's ExecUser once; later changes to the session are not seen by this
        /// instance.
        /// </summary>
        public AjaxPriceTablesPage(ManagementSession session)
        {
            this.execUser = session.ExecUser;
        }

        /// <summary>
        /// Creates a table from the "name" and "description" arguments. On success it returns
        /// {"oid": "&lt;new id&gt;"}; if the name is taken it returns an error JSON instead.
        /// </summary>
        public Newtonsoft.Json.Linq.JObject PriceTableAddPriceTable(WebRequestArguments args)
        {
            string name = args.GetString("name");
            string desc = args.GetString("description");
            // Table names are kept distinct: an existing table with the same name blocks creation.
            // Only a null lookup result leads to Add.
            if (DataBase.PriceTableFactory.FindByName(name) == null)
            {
                IPriceTable newPriceTable = DataBase.PriceTableFactory.Add(name, desc);
                return new Newtonsoft.Json.Linq.JObject { { "oid", newPriceTable.Oid.ToString() } };
            }
            else
            {
                Logger.Management("PriceTableAddPriceTable", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxPriceTablesPage.cs", 30).Error($"[{this.execUser}] Table with name address '{name}' already exists");
                // The localized message is a format string with the rejected name filled in, so
                // the client can show which name clashed.
                return WebTools.CreateErrorJson(string.Format(Text.GetText("price_table.box.create.exists"), name));
            }
        }

        /// <summary>
        /// Deletes the table whose id is given in "oid". It always answers {"ok": true}, so the
        /// client cannot tell a real deletion from a missing or unknown id.
        /// </summary>
        public Newtonsoft.Json.Linq.JObject PriceTableRemovePriceTable(WebRequestArguments args)
        {
            string id_str = args.GetStringValue("oid");
            IPriceTable priceTable = null;
            // A null or empty id skips the lookup and the delete, and still falls through to the
            // success reply.
            if (!String.IsNullOrEmpty(id_str))
            {
                // The id is parsed and looked up before deleting, so Delete is called only for a
                // table that currently exists.
                if ((priceTable = DataBase.PriceTableFactory.FindByOID(DataBase.Oid.Parse(id_str))) != null)
                {
                    // Delete takes a list of ids; here the list holds exactly one.
                    DataBase.PriceTableFactory.Delete(new List<OID>() { priceTable.Oid });
                }
            }
            
            return new Newtonsoft.Json.Linq.JObject { { "ok", true } };
        }

        /// <summary>
        /// Returns {"price_tables": [{"oid", "name"}, ...]} for a listing view. It carries no
        /// prices or quotas, which are fetched per table through PriceTableGetPriceTable. With no
        /// tables the array is empty.
        /// </summary>
        public Newtonsoft.Json.Linq.JObject PriceTablesGetAll()
        {
            // The Select is lazy; it is enumerated when the JArray below is built from it.
            IEnumerable<Newtonsoft.Json.Linq.JObject> table_entries = DataBase.PriceTableFactory.GetAllPriceTables()
                .Select(table => new Newtonsoft.Json.Linq.JObject { { "oid", table.Oid.ToString() }, { "name", table.Name } });
            return new Newtonsoft.Json.Linq.JObject { { "price_tables", new Newtonsoft.Json.Linq.JArray(table_entries) } };
        }

        /// <summary>
        /// Returns every editable attribute of one table. Each key here except "oid" and "name"
        /// matches a case in PriceTableChangeSetting, so a field can be edited by sending its key
        /// back as the "name" argument.
        /// </summary>
        public Newtonsoft.Json.Linq.JObject PriceTableGetPriceTable(WebRequestArguments args)
        {
            OID oid = args.GetOID("oid");

            // The format flag is read once, so every price in this reply is formatted the same
            // way.
            bool currency_format_usage = Config.CurrencyFormatUsage;
            CurrencyBuilder builder = new CurrencyBuilder();

            IPriceTable priceTable = DataBase.PriceTableFactory.FindByOID(oid);
            if (priceTable != null)
            {
                // Prices go through builder.Create; quotas are emitted as raw numbers; the plotter
                // accounting type is sent as its enum name, the form PriceTableChangeSetting
                // parses back.
                return new Newtonsoft.Json.Linq.JObject {
                    { "oid", priceTable.Oid.ToString() },
                    { "name", priceTable.Name },
                    { "description", priceTable.Description },
                    { "copyA3", builder.Create(priceTable.CopyA3, currency_format_usage) },
                    { "copyA3Color", builder.Create(priceTable.CopyA3Color, currency_format_usage) },
                    { "copyA4", builder.Create(priceTable.CopyA4, currency_format_usage) },
                    { "copyA4Color", builder.Create(priceTable.CopyA4Color, currency_format_usage) },
                    { "printA3", builder.Create(priceTable.PrintA3, currency_format_usage) },
                    { "printA3Color", builder.Create(priceTable.PrintA3Color, currency_format_usage) },
                    { "printA4", builder.Create(priceTable.PrintA4, currency_format_usage) },
                    { "printA4Color", builder.Create(priceTable.PrintA4Color, currency_format_usage) },
                    { "scan4mail", builder.Create(priceTable.Scan4Mail, currency_format_usage) },
                    { "scan4net", builder.Create(priceTable.Scan4Net, currency_format_usage) },
                    { "receivefax", builder.Create(priceTable.ReceiveFax, currency_format_usage) },
                    { "sendfax", builder.Create(priceTable.SendFax, currency_format_usage) },
                    { "plotterUnitPrice", builder.Create(priceTable.PlotterUnitPrice, currency_format_usage) },
                    { "plotterAccountingType", priceTable.PlotterAccountingType.ToString() },
                    { "copyA3Quota", priceTable.CopyA3Quota },
                    { "copyA3ColorQuota", priceTable.CopyA3ColorQuota },
                    { "copyA4Quota", priceTable.CopyA4Quota },
                    { "copyA4ColorQuota", priceTable.CopyA4ColorQuota },
                    { "printA3Quota", priceTable.PrintA3Quota },
                    { "printA3ColorQuota", priceTable.PrintA3ColorQuota },
                    { "printA4Quota", priceTable.PrintA4Quota },
                    { "printA4ColorQuota", priceTable.PrintA4ColorQuota },
                    { "scan4mailQuota", priceTable.Scan4MailQuota },
                    { "scan4netQuota", priceTable.Scan4NetQuota },
                    { "receivefaxQuota", priceTable.ReceiveFaxQuota },
                    { "sendfaxQuota", priceTable.SendFaxQuota },
                    { "plotterUnitPriceQuota", priceTable.PlotterUnitPriceQuota }
                };
            }
            else
            {
                // An unknown id is logged with the user and answered with an error JSON rather
                // than an exception.
                Logger.Management("PriceTableGetPriceTable", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxPriceTablesPage.cs", 97).Error($"[{this.execUser}] unknown table BsonId '{oid}'");
                return WebTools.CreateErrorJson("unknown load up");
            }
        }

        /// <summary>
        /// Updates one attribute: "name" picks the attribute, "value" carries the new value as
        /// text. It returns {"value": ...} read back from the table after assignment, so the client
        /// sees the stored form. For example, name "copyA4Quota" with value "250" sets CopyA4Quota
        /// to 250 and returns {"value": 250}.
        /// </summary>
        public Newtonsoft.Json.Linq.JObject PriceTableChangeSetting(WebRequestArguments args)
        {
            OID oid = args.GetOID("oid");
            string name = args.GetString("name");
            string value = args.GetString("value");

            // The lookup runs before any parsing, so an unknown table id is reported even when the
            // value would not parse.
            IPriceTable priceTable = DataBase.PriceTableFactory.FindByOID(oid);

            bool currency_format_usage = Config.CurrencyFormatUsage;
            CurrencyBuilder builder = new CurrencyBuilder();

            // With no table found, nothing is assigned and an error JSON is returned.
            if (priceTable == null)
            {
                Logger.Management("PriceTableChangeSetting", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxPriceTablesPage.cs", 112).Error($"[{this.execUser}] unknown table BsonId '{oid}'");
                return WebTools.CreateErrorJson("unknown table id");
            }

            // This info line is written before "name" is checked, so an unknown attribute still
            // leaves an info line, followed by the error from the default case.
            Logger.Management("PriceTableChangeSetting", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxPriceTablesPage.cs", 116).Info($"[{this.execUser}] Table for Brand '{priceTable.Name}': {priceTable.Description} > '{value}'");

            // Matching is case-sensitive and exact; the keys must match those produced by
            // PriceTableGetPriceTable.
            switch (name)
            {
                // The description is stored as given, with no parsing or trimming.
                case "description":
                    priceTable.Description = value;
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", priceTable.Description }
                    };
                // Every price case parses the text with CurrencyParser using the configured
                // format, stores it, then formats the stored value with the same builder as
                // PriceTableGetPriceTable.
                case "copyA3":
                    priceTable.CopyA3 = CurrencyParser.ParseFromRequest(value, Config.CurrencyFormatUsage);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", builder.Create(priceTable.CopyA3, currency_format_usage) }
                    };
                case "copyA4":
                    priceTable.CopyA4 = CurrencyParser.ParseFromRequest(value, Config.CurrencyFormatUsage);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", builder.Create(priceTable.CopyA4, currency_format_usage) }
                    };
                case "printA4":
                    priceTable.PrintA4 = CurrencyParser.ParseFromRequest(value, Config.CurrencyFormatUsage);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", builder.Create(priceTable.PrintA4, currency_format_usage) }
                    };
                case "printA3":
                    priceTable.PrintA3 = CurrencyParser.ParseFromRequest(value, Config.CurrencyFormatUsage);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", builder.Create(priceTable.PrintA3, currency_format_usage) }
                    };
                case "scan4mail":
                    priceTable.Scan4Mail = CurrencyParser.ParseFromRequest(value, Config.CurrencyFormatUsage);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", builder.Create(priceTable.Scan4Mail, currency_format_usage) }
                    };
                case "scan4net":
                    priceTable.Scan4Net = CurrencyParser.ParseFromRequest(value, Config.CurrencyFormatUsage);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", builder.Create(priceTable.Scan4Net, currency_format_usage) }
                    };
                case "receivefax":
                    priceTable.ReceiveFax = CurrencyParser.ParseFromRequest(value, Config.CurrencyFormatUsage);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", builder.Create(priceTable.ReceiveFax, currency_format_usage) }
                    };
                case "sendfax":
                    priceTable.SendFax = CurrencyParser.ParseFromRequest(value, Config.CurrencyFormatUsage);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", builder.Create(priceTable.SendFax, currency_format_usage) }
                    };
                case "copyA3Color":
                    priceTable.CopyA3Color = CurrencyParser.ParseFromRequest(value, Config.CurrencyFormatUsage);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", builder.Create(priceTable.CopyA3Color, currency_format_usage) }
                    };
                case "copyA4Color":
                    priceTable.CopyA4Color = CurrencyParser.ParseFromRequest(value, Config.CurrencyFormatUsage);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", builder.Create(priceTable.CopyA4Color, currency_format_usage) }
                    };
                case "printA4Color":
                    priceTable.PrintA4Color = CurrencyParser.ParseFromRequest(value, Config.CurrencyFormatUsage);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", builder.Create(priceTable.PrintA4Color, currency_format_usage) }
                    };
                case "printA3Color":
                    priceTable.PrintA3Color = CurrencyParser.ParseFromRequest(value, Config.CurrencyFormatUsage);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", builder.Create(priceTable.PrintA3Color, currency_format_usage) }
                    };
                case "plotterUnitPrice":
                    priceTable.PlotterUnitPrice = CurrencyParser.ParseFromRequest(value, Config.CurrencyFormatUsage);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", builder.Create(priceTable.PlotterUnitPrice, currency_format_usage) }
                    };
                // Every quota case uses int.Parse. Non-numeric text raises FormatException, and
                // text outside the int range raises OverflowException. Neither is caught here, so
                // the property stays unchanged and the exception leaves this method.
                case "copyA3Quota":
                    priceTable.CopyA3Quota = int.Parse(value);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", priceTable.CopyA3Quota }
                    };
                case "copyA4Quota":
                    priceTable.CopyA4Quota = int.Parse(value);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", priceTable.CopyA4Quota }
                    };
                case "printA4Quota":
                    priceTable.PrintA4Quota = int.Parse(value);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", priceTable.PrintA4Quota }
                    };
                case "printA3Quota":
                    priceTable.PrintA3Quota = int.Parse(value);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", priceTable.PrintA3Quota }
                    };
                case "scan4mailQuota":
                    priceTable.Scan4MailQuota = int.Parse(value);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", priceTable.Scan4MailQuota }
                    };
                case "scan4netQuota":
                    priceTable.Scan4NetQuota = int.Parse(value);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", priceTable.Scan4NetQuota }
                    };
                case "receivefaxQuota":
                    priceTable.ReceiveFaxQuota = int.Parse(value);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", priceTable.ReceiveFaxQuota }
                    };
                case "sendfaxQuota":
                    priceTable.SendFaxQuota = int.Parse(value);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", priceTable.SendFaxQuota }
                    };
                case "copyA3ColorQuota":
                    priceTable.CopyA3ColorQuota = int.Parse(value);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", priceTable.CopyA3ColorQuota }
                    };
                case "copyA4ColorQuota":
                    priceTable.CopyA4ColorQuota = int.Parse(value);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", priceTable.CopyA4ColorQuota }
                    };
                case "printA4ColorQuota":
                    priceTable.PrintA4ColorQuota = int.Parse(value);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", priceTable.PrintA4ColorQuota }
                    };
                case "printA3ColorQuota":
                    priceTable.PrintA3ColorQuota = int.Parse(value);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", priceTable.PrintA3ColorQuota }
                    };
                case "plotterUnitPriceQuota":
                    priceTable.PlotterUnitPriceQuota = int.Parse(value);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", priceTable.PlotterUnitPriceQuota }
                    };
                // The value is turned into a PlotterAccountingType with EnumUtil.Parse, then
                // echoed as the enum name.
                case "plotterAccountingType":
                    priceTable.PlotterAccountingType = EnumUtil.Parse<PlotterAccountingType>(value);
                    return new Newtonsoft.Json.Linq.JObject {
                        { "value", priceTable.PlotterAccountingType.ToString() }
                    };
                // Any other attribute name is logged with the name but without the user prefix,
                // and answered with an error JSON; no property is changed.
                default:
                    Logger.Management("PriceTableChangeSetting", "C:\\workspace_vs\\Projects\\bririTo\\WebServer\\Management\\Ajax\\AjaxPriceTablesPage.cs", 217).Error("unknown attribute '" + name + "'");
                    return WebTools.CreateErrorJson("unknown attribute");
            }
        }
    }
}
