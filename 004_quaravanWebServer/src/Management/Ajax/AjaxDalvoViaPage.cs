/*
 * Handles management-UI ajax requests for dalvoVia terminals: it turns request arguments into
 * database-factory calls and answers with JSON objects. One instance is built per management
 * session. It keeps the executing user and remote address for log lines, plus the configured
 * language and currency-format flag used to render texts and prices. Read calls gather a
 * terminal's fields with related queues, card profiles, monitors and price data. Write calls
 * change one named setting at a time, or apply batch changes, deletions and reboots to the OIDs
 * picked by pagination parameters, and push activation and reboot commands to terminals through
 * the DalvoviaServiceImpl singleton.
 */
using quaravan.Core;
using quaravan.Core.DB;
using quaravan.Core.DB.Terminal;
using quaravan.WebServer.Log;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.Core.Web;
using quaravan.Terminal.Communication;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Html.Templates;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using App = quaravan.Core.App;

namespace quaravan.WebServer.Management.Ajax
{
    /// <summary>
    /// Each public method serves one request and returns a JObject; failures are reported as the
    /// error object built by WebTools.CreateErrorJson, so callers must inspect the result rather
    /// than rely on exceptions, except in the two methods without a try block.
    /// </summary>
    class AjaxDalvoViaPage
    {
        /// <summary>
        /// Prefix of the form "user - address", placed in brackets at the start of the log messages
        /// written here so each change can be traced to the session that made it.
        /// </summary>
        private string execUser = string.Empty;
        /// <summary>
        /// Read from the configuration once, when the instance is created; later configuration
        /// changes are not seen by an existing instance.
        /// </summary>
        private Lang language = App.Config.Language;
        /// <summary>
        /// Also captured at construction; decides whether CurrencyBuilder formats amounts as
        /// currency in the price data.
        /// </summary>
        private bool useCurrencyFormat = App.Config.CurrencyFormatUsage;

        public AjaxDalvoViaPage(ManagementSession session)
        {
            this.execUser = session.ExecUser + " - " + session.RemoteAddress;
        }

        /// <summary>
        /// Builds the full editing view of one dalvoVia: its own fields, virtual queues, card
        /// profiles, direct queues with their monitor host, and price data from the default price
        /// table.
        /// </summary>
        public JObject DalvoViaGetDalvoVia(WebRequestArguments args)
        {
            try
            {
                // A missing or empty "oid" argument is not an error here; the caller gets an empty
                // object with no error marker.
                if (string.IsNullOrEmpty(args.GetStringValue("oid"))) return new JObject();
                OID oid = args.GetOID("oid");

                var dalvoVia = DataBase.DalvoViaFactory.FindByOID(oid);
                if (dalvoVia != null)
                {
                    JObject data = new JObject();
                    data.Add("oid", dalvoVia.Oid.ToString());
                    data.Add("ip", dalvoVia.TerminalIp);
                    data.Add("description", dalvoVia.Description);
                    data.Add("cardprofileid", dalvoVia.CardProfileID.ToString());

                    // The projection to {oid, name} objects runs only when the JArray below
                    // enumerates the query.
                    var virtualqueues = from queue in DataBase.QueueFactory.GetAllForOIDs(dalvoVia.Virtualqueues)
                    select new JObject()
                    {
                        { "oid", queue.Oid.ToString() },
                        { "name", queue.Name }
                    };

                    data.Add("virtualqueues", new JArray(virtualqueues));
                    // TargetQueue is written via ToString, so an unset target reaches the client
                    // as whatever that conversion yields, not as a JSON null.
                    data.Add("targetqueue", dalvoVia.TargetQueue.ToString());

                    var cardprofiles = from cardprofile in DataBase.CardProfileFactory.GetAll()
                    select new JObject()
                    {
                        { "oid", cardprofile.Oid.ToString() },
                        { "name", cardprofile.Name }
                    };

                    data.Add("activated", dalvoVia.IsActivated);
                    data.Add("license", dalvoVia.License);
                    data.Add("copyPrint", dalvoVia.CopyPrint.ToString());

                    // Lists every queue of type IppDirect or Direct, not only queues linked to
                    // this terminal, so the UI can offer them all as choices.
                    JArray directQueues = new JArray();
                    // Monitors are loaded once, outside the queue loop, and matched in memory
                    // instead of queried per queue.
                    List<IMonitor> monitors = DataBase.MonitorFactory.GetAll();
                    foreach (var queue in DataBase.QueueFactory.GetAllForTypes(QueueType.IppDirect, QueueType.Direct))
                    {
                        JObject direct = new JObject();
                        direct.Add("oid", queue.Oid.ToString());
                        direct.Add("name", queue.Name);
                        direct.Add("type", queue.Type.ToString());

                        foreach (var monitor in monitors)
                        {
                            // Only the first monitor whose OID equals the queue's MonitorID is
                            // used; a queue with no match simply has no "monitor" key.
                            if (monitor.Oid.Equals(queue.MonitorID))
                            {
                                direct.Add("monitor", monitor.HostName);
                                break;
                            }
                        }

                        directQueues.Add(direct);
                    }

                    data.Add("cardprofiles", new JArray(cardprofiles));
                    data.Add("directQueues", directQueues);

                    // May be null; pricelines then stays empty, "price_types" is left out entirely
                    // and "pricetable" is sent as null.
                    var priceTable = DataBase.PriceTableFactory.GetDefault();
                    JArray pricelines = new JArray();
                    if (priceTable != null)
                    {
                        // Each configured price line of the terminal is shown with its price type,
                        // a localized label looked up under "touch_on.price_types." plus the type
                        // name, and that type's amount from the default table.
                        foreach (KeyValuePair<String, PriceType> line in dalvoVia.TalleZoPrices.GetAllPriceLines())
                        {

                            pricelines.Add(
                                new JObject()
                                {
                                    { "name", line.Value.ToString() },
                                    { "text", Text.GetText("touch_on.price_types." + line.Value.ToString(), this.language) },
                                    { "value",  new CurrencyBuilder().Create(priceTable.GetPriceValue(line.Value), this.useCurrencyFormat) }
                                }
                            );
                        }
                    }
                    // Added even when no price table exists, so the client always receives this
                    // key, possibly as an empty array.
                    data.Add("pricelines", pricelines);
                    JArray priceTypes = new JArray();
                    if (priceTable != null)
                    {
                        foreach (KeyValuePair<string, int> priceType in priceTable.GetAllPrices())
                        {
                            // Price types whose key contains "quota" (any letter case) keep their
                            // raw integer, since a quota is a count and not money; for example
                            // "PrintQuota" with 50 is sent as 50, while other keys go through
                            // CurrencyBuilder.
                            if (priceType.Key.ToLowerInvariant().Contains("quota"))
                            {
                                priceTypes.Add(new JObject()
                                {
                                    {"name", priceType.Key},
                                    {"text", Text.GetText("touch_on.price_types." + priceType.Key, this.language)},
                                    {"value", priceType.Value}
                                });
                            }
                            else
                            {
                                priceTypes.Add(new JObject()
                                {
                                    {"name", priceType.Key},
                                    {"text", Text.GetText("touch_on.price_types." + priceType.Key, this.language)},
                                    {"value", new CurrencyBuilder().Create(priceType.Value, this.useCurrencyFormat) }
                                });
                            }
                        }

                        data.Add("price_types", priceTypes);
                    }

                    data.Add("pricetable", priceTable?.Name);
                    data.Add("copyAccountingType", dalvoVia.CopyAccountingType.ToString());
                    data.Add("printAccountingType", dalvoVia.PrintAccountingType.ToString());

                    return data;
                }
                else
                {
                    // The lookup found nothing for a well-formed OID; this is logged with the
                    // session prefix and reported as an error object.
                    Logger.Management().Error(string.Format("[{0}] unknown dalvoVia BsonId '{1}'", this.execUser, oid));
                    return WebTools.CreateErrorJson("unknown dalvoVia");
                }
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Hands the paging, sorting and filtering arguments to the factory, which builds the JSON
        /// list itself.
        /// </summary>
        public JObject DalvoViaGetAll(WebRequestArguments args)
        {
            var language = App.Config.Language;

            try
            {
                return DataBase.DalvoViaFactory.GetAllDalvoVias(new PaginatedListParameters(args));
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }


        /// <summary>
        /// Returns the choices that do not depend on a single terminal, currently only the
        /// card-profile list as {oid, name} pairs.
        /// </summary>
        public JObject DalvoViaGetUniversalSets()
        {
            try
            {
                JObject returnData = new JObject();

                var cardprofiles = from cardprofile in DataBase.CardProfileFactory.GetAll()
                select new JObject()
                {
                    { "oid", cardprofile.Oid.ToString() },
                    { "name", cardprofile.Name }
                };

                returnData.Add("cardprofiles", new JArray(cardprofiles));

                return returnData;
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Creates a terminal record from "ip" and "description" and returns its new OID; without a
        /// try block, an exception from the factory reaches the caller.
        /// </summary>
        public JObject DalvoViaCreateDalvoVia(WebRequestArguments args)
        {
            string ip = args.GetString("ip");
            string description = args.GetString("description");

            // The IP address must be unique among dalvoVias; a second terminal with the same
            // address is refused with a localized message that includes the address.
            if (DataBase.DalvoViaFactory.FindByIp(ip) != null)
            {
                Logger.Management().Error(string.Format("[{0}] dalvoVia with ip address '{1}' already exists", this.execUser, ip));
                return WebTools.CreateErrorJson(string.Format(Text.GetText("touch_on.box.create.touch_on.exists"), ip));
            }

            var dalvoVia = DataBase.DalvoViaFactory.Create(ip, description);

            return new JObject()
            {
                { "oid", dalvoVia.Oid.ToString() }
            };
        }


        public JObject DalvoViaRemoveDalvoVia(WebRequestArguments args)
        {
            var language = App.Config.Language;

            try
            {
                // The terminals to delete are the ones the list query selects from the pagination
                // arguments, not an explicit id list.
                List<OID> removeIDList = DataBase.DalvoViaFactory.GetOidsForBatchQuery(new PaginatedListParameters(args));

                long nbrRemoved = DataBase.DalvoViaFactory.Delete(removeIDList);

                // The number actually deleted is formatted into the localized message, so the
                // count can be lower than the selection if some records were already gone.
                return new JObject()
                {
                    { "message", string.Format(Text.GetText("touch_on.box.remove.message", language), nbrRemoved) }
                };
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }


        /// <summary>
        /// Applies one setting ("name" = "value") to a single terminal and echoes back the stored
        /// value so the UI can show what was really saved.
        /// </summary>
        public JObject DalvoViaChangeSetting(WebRequestArguments args)
        {
            OID oid = args.GetOID("oid");           // dalvoVia ID
            string name = args.GetString("name");   // setting name
            string value = args.GetString("value"); // setting value

            var dalvoVia = DataBase.DalvoViaFactory.FindByOID(oid);
            if (dalvoVia == null)
            {
                Logger.Management().Error(string.Format("[{0}] unknown dalvoVia BsonId '{1}'", this.execUser, oid));
                return WebTools.CreateErrorJson("unknown dalvoVia");
            }

            // Logged before the switch, so even unknown setting names are recorded with the value
            // that was sent.
            Logger.Management().Info(string.Format("[{0}] dalvoVia '{1}': {2} > '{3}'", this.execUser, dalvoVia.TerminalIp, name, value));

            switch (name)
            {
                case "description":
                    {
                        dalvoVia.Description = value;
                        return new JObject()
                        {
                            { "value", dalvoVia.Description }
                        };
                    }
                case "cardprofileid":
                    {
                        // An empty value clears the card profile; anything else must parse as an
                        // OID or an exception propagates, since this method has no try block.
                        if (string.IsNullOrEmpty(value))
                        {
                            dalvoVia.CardProfileID = null;
                        }
                        else
                        {
                            dalvoVia.CardProfileID = DataBase.Oid.Parse(value);
                        }
                        return new JObject()
                        {
                            { "value", dalvoVia.CardProfileID.ToString() }
                        };
                    }
                case "targetqueue":
                    {
                        // Stays null when the value is empty or names no existing queue, and
                        // SetTargetQueue(null) then clears the target.
                        IQueue newTarget = null;
                        if (!string.IsNullOrEmpty(value))
                        {
                            newTarget = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(value));
                            if (newTarget != null)
                            {
                                // A queue can be the target of only one dalvoVia; if any dalvoVia
                                // is found with it as target, the change is refused and the
                                // message names that terminal's IP.
                                IDalvoVia p = DataBase.DalvoViaFactory.FindOneByTargetqueue(DataBase.Oid.Parse(value));
                                if (!(p == null))
                                {
                                    return WebTools.CreateErrorJson(string.Format(Text.GetText("touch_on.change.targetqueue.message", language), p.TerminalIp));
                                }
                            }
                        }
                        dalvoVia.SetTargetQueue(newTarget);
                        return new JObject()
                        {
                            { "value", dalvoVia.TargetQueue.ToString() }
                        };
                    }
                case "virtualqueues":
                    {
                        // The value is a list of OIDs that replaces the virtual queues; the reply
                        // reloads the queues from the database, so OIDs with no matching queue
                        // drop out of the answer.
                        dalvoVia.UpdateVirtualQueues(WebRequestArguments.ParseOidList(value));
                        var virtualqueues = from queue in DataBase.QueueFactory.GetAllForOIDs(dalvoVia.Virtualqueues)
                                            select new JObject()
                                            {
                                                { "oid", queue.Oid.ToString() },
                                                { "name", queue.Name }
                                            };

                        return new JObject()
                        {
                            { "value", new JArray(virtualqueues) }
                        };
                    }
                case "activated":
                    {
                        var dalvoviaServiceInstance = DalvoviaServiceImpl.GetInstance();
                        // Only the exact string "true" enables; any other value, including empty,
                        // sends "disable" and stores false.
                        if (value == "true")
                        {
                            // The terminal is notified before the flag is stored, so a failing
                            // notification leaves the stored state unchanged.
                            dalvoviaServiceInstance.sendAdminNotifications(dalvoVia.TerminalIp, "enable");
                        }
                        else
                        {
                            dalvoviaServiceInstance.sendAdminNotifications(dalvoVia.TerminalIp, "disable");
                        }
                        dalvoVia.IsActivated = (value == "true");
                        return new JObject()
                        {
                            { "value", dalvoVia.IsActivated }
                        };
                    }
                case "license":
                    {
                        bool onOff = (value == "true");
                        // Switching on needs a free license (LicensesAvailable > 0); switching off
                        // is always allowed and frees one.
                        bool available = onOff && DataBase.IcLicenseHelper.LicensesAvailable > 0;
                        if (available || !onOff)
                        {
                            dalvoVia.License = onOff;
                            Logger.Management().Info(string.Format("[{0}] dalvoVia {1}: License > switched {2}", this.execUser, dalvoVia.SerialNumber, (onOff ? "on" : "off")));
                            return new JObject()
                            {
                                { "value", dalvoVia.License }
                            };
                        }

                        Logger.Management().Error(string.Format("[{0}] dalvoVia {1} > not enough licenses", this.execUser, dalvoVia.SerialNumber));
                        // The refusal still carries the unchanged License value so the client can
                        // reset its switch.
                        var jObject = WebTools.CreateErrorJson(Text.GetText("touch.on.no.more.license"));
                        jObject.Add("value", dalvoVia.License);
                        return jObject;
                    }
                case "copyPrint":
                    {
                        // An empty value leaves CopyPrint as it is and just echoes the current
                        // setting.
                        if (!string.IsNullOrEmpty(value))
                        {
                            dalvoVia.CopyPrint = EnumUtil.Parse<DalvoViaFunctions>(value);
                        }

                        return new JObject()
                        {
                            { "value", dalvoVia.CopyPrint.ToString() }
                        };
                    }
                // The eight price-line cases parse the value into a PriceType and answer under the
                // line's own key instead of "value".
                case "line1":
                    {
                        dalvoVia.TalleZoPrices.Line1 = EnumUtil.Parse<PriceType>(value);
                        return new JObject()
                        {
                            { "line1", dalvoVia.TalleZoPrices.Line1.ToString() }
                        };
                    }
                case "line2":
                    {
                        dalvoVia.TalleZoPrices.Line2 = EnumUtil.Parse<PriceType>(value);
                        return new JObject()
                        {
                            { "line2", dalvoVia.TalleZoPrices.Line2.ToString() }
                        };
                    }
                case "line3":
                    {
                        dalvoVia.TalleZoPrices.Line3 = EnumUtil.Parse<PriceType>(value);
                        return new JObject()
                        {
                            { "line3", dalvoVia.TalleZoPrices.Line3.ToString() }
                        };
                    }
                case "line4":
                    {
                        dalvoVia.TalleZoPrices.Line4 = EnumUtil.Parse<PriceType>(value);
                        return new JObject()
                        {
                            { "line4", dalvoVia.TalleZoPrices.Line4.ToString() }
                        };
                    }
                case "line5":
                    {
                        dalvoVia.TalleZoPrices.Line5 = EnumUtil.Parse<PriceType>(value);
                        return new JObject()
                        {
                            { "line5", dalvoVia.TalleZoPrices.Line5.ToString() }
                        };
                    }
                case "line6":
                    {
                        dalvoVia.TalleZoPrices.Line6 = EnumUtil.Parse<PriceType>(value);
                        return new JObject()
                        {
                            { "line6", dalvoVia.TalleZoPrices.Line6.ToString() }
                        };
                    }
                case "line7":
                    {
                        dalvoVia.TalleZoPrices.Line7 = EnumUtil.Parse<PriceType>(value);
                        return new JObject()
                        {
                            { "line7", dalvoVia.TalleZoPrices.Line7.ToString() }
                        };
                    }
                case "line8":
                    {
                        dalvoVia.TalleZoPrices.Line8 = EnumUtil.Parse<PriceType>(value);
                        return new JObject()
                        {
                            { "line8", dalvoVia.TalleZoPrices.Line8.ToString() }
                        };
                    }
                case "copyAccountingType":
                    {
                        dalvoVia.CopyAccountingType = EnumUtil.Parse<AccountingType>(value);
                        // Budget accounting for copies turns on SNMP accounting on the target's
                        // direct queue, if it has one. Moving away from Budget leaves that flag as it is.
                        if (dalvoVia.CopyAccountingType == AccountingType.Snmp && DataBase.QueueFactory.FindByOID(dalvoVia.TargetQueue)?.DirectOrNull != null)
                        {
                            DataBase.QueueFactory.FindByOID(dalvoVia.TargetQueue).DirectOrNull.IsSnmpAccounted = true;
                        }
                        return new JObject()
                        {
                            { "copyAccountingType", dalvoVia.CopyAccountingType.ToString() }
                        };
                    }
                case "printAccountingType":
                    {
                        dalvoVia.PrintAccountingType = EnumUtil.Parse<AccountingType>(value);
                        // Same rule as for copies: Snmp print accounting marks the target's direct
                        // queue as SNMP-accounted, and no other type resets it.
                        if (dalvoVia.PrintAccountingType == AccountingType.Snmp && DataBase.QueueFactory.FindByOID(dalvoVia.TargetQueue)?.DirectOrNull != null)
                        {
                            DataBase.QueueFactory.FindByOID(dalvoVia.TargetQueue).DirectOrNull.IsSnmpAccounted = true;
                        }
                        return new JObject()
                        {
                            { "printAccountingType", dalvoVia.PrintAccountingType.ToString() }
                        };
                    }
                default:
                    {
                        // Unlike the other messages, this one has no session prefix and records
                        // only the rejected name.
                        Logger.Management().Error("unknown attribute '" + name + "'");
                        return WebTools.CreateErrorJson("unknown attribute");
                    }
            }
        }


        /// <summary>
        /// Applies the card profile and/or the settings map to every terminal the pagination
        /// arguments select, then notifies each of its activation state.
        /// </summary>
        public JObject DalvoViaDoBatchChangeDalvoVia(WebRequestArguments args)
        {
            var language = App.Config.Language;

            try
            {
                var dalvoviaServiceInstance = DalvoviaServiceImpl.GetInstance();
                List<OID> idList = DataBase.DalvoViaFactory.GetOidsForBatchQuery(new PaginatedListParameters(args));
                long nbrUpdated = 0;

                var cardprofile = args.GetStringValue("cardprofile");

                if (!string.IsNullOrEmpty(cardprofile))
                {
                    // The card profile value must parse as an OID; a parse failure is caught below
                    // and returned as error JSON.
                    nbrUpdated = DataBase.DalvoViaFactory.MultipleChangeCardProfile(idList, DataBase.Oid.Parse(cardprofile));
                }

                var activated = args.GetStringValue("activated");

                if (!string.IsNullOrEmpty(activated))
                {
                    // If both card profile and activation are given, this count replaces the
                    // earlier one, so the message reports only the settings update.
                    nbrUpdated = DataBase.DalvoViaFactory.MultipleChangeSettings(idList, args.ToMap());

                    // Settings are already saved for the whole batch at this point; if a terminal
                    // cannot be found, the loop stops with an error and the remaining terminals
                    // get no notification.
                    foreach (OID oid in idList)
                    {
                        var dalvoVia = DataBase.DalvoViaFactory.FindByOID(oid);
                        if (dalvoVia == null)
                        {
                            Logger.Management().Error(string.Format("[{0}] unknown dalvoVia BsonId '{1}'", this.execUser, oid));
                            return WebTools.CreateErrorJson("unknown dalvoVia");
                        }


                        string _activated = args.ToMap().GetStringValue("activated");
                        // As in the single change, only "true" sends "enable"; every other value
                        // sends "disable".
                        if (_activated == "true")
                        {
                            dalvoviaServiceInstance.sendAdminNotifications(dalvoVia.TerminalIp, "enable");
                        }
                        else
                        {
                            dalvoviaServiceInstance.sendAdminNotifications(dalvoVia.TerminalIp, "disable");
                        }
                    }
                }

                return new JObject()
                {
                    { "message", string.Format(Text.GetText("touch_on.box.batch.settings.message", language), nbrUpdated) }
                };
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        /// <summary>
        /// Sends a "reboot" command to each selected terminal in turn; a terminal missing from the
        /// database ends the loop with an error, after earlier terminals were already told to
        /// reboot.
        /// </summary>
        public JObject DalvoViaRebootTerminal(WebRequestArguments args)
        {

            try
            {
                List<OID> idList = DataBase.DalvoViaFactory.GetOidsForBatchQuery(new PaginatedListParameters(args));
                var dalvoviaServiceinstance = DalvoviaServiceImpl.GetInstance();
                foreach (OID oid in idList)
                {
                    var dalvoVia = DataBase.DalvoViaFactory.FindByOID(oid);
                    if (dalvoVia == null)
                    {
                        Logger.Management().Error(string.Format("[{0}] unknown dalvoVia BsonId '{1}'", this.execUser, oid));
                        return WebTools.CreateErrorJson("unknown dalvoVia");
                    }

                    dalvoviaServiceinstance.sendAdminNotifications(dalvoVia.TerminalIp, "reboot");
                }

                // Success text is looked up in the language captured at construction, since this
                // method has no local language variable.
                return new JObject()
                {
                    { "message", Text.GetText("touch_on.box.reboot.message.success", language) }
                };
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }
    }
}
