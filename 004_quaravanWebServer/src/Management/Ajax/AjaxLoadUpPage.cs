/*
 * Serves the management page's Ajax calls for load-up terminals. Each method reads request
 * arguments, works through DataBase.LoadUpFactory and returns a JObject, and a not-found or
 * rejected input gives WebTools error JSON. The calls cover reading one terminal or listing all,
 * creating one under an unused IP address, deleting, changing one setting per call, storing and
 * reading a collector name/password pair shared by all terminals, and copying one terminal's
 * receipt lines to the rest. The only instance state is the execUser log prefix built in the
 * constructor, so an instance is tied to one management session. Money values go both ways through
 * Config.CurrencyFormatUsage, so what is read and what is written use the same format.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.WebServer.Log;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using System;
using System.Collections.Generic;
using System.Linq;

namespace quaravan.WebServer.Management.Ajax
{
    /// <summary>
    /// Has no state beyond the log prefix; every method looks the terminals up again on each call.
    /// </summary>
    internal class AjaxLoadUpPage
    {
        #region Variables

        /// <summary>
        /// Put at the front of management log lines so each entry shows who acted and from where;
        /// empty until the constructor runs.
        /// </summary>
        string execUser = string.Empty;

        #endregion


        #region Constructor

        public AjaxLoadUpPage(ManagementSession session)
        {
            // Gives a prefix of the form "<user> - <address>", taken from the session once and not
            // refreshed.
            this.execUser = session.ExecUser + " - " + session.RemoteAddress;
        }

        #endregion


        #region Load Up

        /// <summary>
        /// Builds the full edit view of one terminal. Besides its own fields it lists every card
        /// profile as oid/name pairs so the page can fill a profile selector.
        /// </summary>
        public JObject LoadUpGetLoadUp(WebRequestArguments args)
        {
            OID oid = args.GetOID("oid");
            Core.DB.Terminal.ILoadUp loadUp = DataBase.LoadUpFactory.FindByOID(oid);
            // An unknown oid is logged and answered with error JSON, and nothing else is read.
            if (loadUp == null)
                {
               Logger.Management().Error($"[{this.execUser}] unknown load up BsonId '{oid}'");
               return WebTools.CreateErrorJson($"unknown load up");
            }

            JObject resultObj = new JObject()
            {
               { "oid",                   loadUp.Oid.ToString() },
               { "ip",                    loadUp.IpAddress },
               { "device_id",             loadUp.DeviceId },
               { "cardprofileid",         loadUp.CardProfileID?.ToString() }
            };

            // Select is lazy, so the profiles are only enumerated when the JArray is built further
            // down.
            var profiles = DataBase.CardProfileFactory.GetAll().Select(
              cardprofile => new JObject
              {
                  { "oid",  cardprofile.Oid.ToString() },
                  { "name", cardprofile.Name }
              });

            resultObj.Add("activated",                 loadUp.IsActivated);
            resultObj.Add("dispenserActivated",        loadUp.IsDispenserActivated);
            resultObj.Add("enableCustomWelcome",       loadUp.EnableCustomWelcome);
            resultObj.Add("cardreaderActivated",       loadUp.EnableCardreader);
            resultObj.Add("usePin",                    loadUp.UsePin);
            resultObj.Add("cardprofiles",              new JArray(profiles));

            // The eleven keys match the setting names LoadUpChangeSetting accepts after the
            // "headerFooter." prefix, so the page can post a field back under its key path.
            JObject header = new JObject();
            header.Add("header1", loadUp.HeaderFooter.header1);
            header.Add("header2", loadUp.HeaderFooter.header2);
            header.Add("header3", loadUp.HeaderFooter.header3);
            header.Add("header4", loadUp.HeaderFooter.header4);
            header.Add("header5", loadUp.HeaderFooter.header5);
            header.Add("header6", loadUp.HeaderFooter.header6);
            header.Add("header7", loadUp.HeaderFooter.header7);
            header.Add("header8", loadUp.HeaderFooter.header8);
            header.Add("footer1", loadUp.HeaderFooter.footer1);
            header.Add("footer2", loadUp.HeaderFooter.footer2);
            header.Add("footer3", loadUp.HeaderFooter.footer3);
            resultObj.Add("headerFooter", header);

            // The stored ints are widened to long for CurrencyBuilder, the same conversion used
            // when a price is changed, so reading and changing return the same shape.
            resultObj.Add("cardPrice",                 new CurrencyBuilder().Create((long)loadUp.CardPrice, Config.CurrencyFormatUsage));
            resultObj.Add("maxAllowedValue",           new CurrencyBuilder().Create((long)loadUp.MaxAllowedValue, Config.CurrencyFormatUsage));

            return resultObj;
        }

        /// <summary>
        /// Short list for the overview: only oid and ip for each terminal, in the order
        /// GetAllLoadUps returns them.
        /// </summary>
        public JObject LoadUpGetAll()
        {
            var loadUps = DataBase.LoadUpFactory.GetAllLoadUps().Select(
                loadUp => new JObject
                {
                    { "oid", loadUp.Oid.ToString() },
                    { "ip", loadUp.IpAddress }
                });
            return new JObject()
            {
               { "load_ups", new JArray(loadUps) }
            };
        }
        /// <summary>
        /// The IP address works as a unique key: a terminal is created only when FindByIp finds
        /// none. The device id is not checked for duplicates.
        /// </summary>
        public JObject LoadUpCreateLoadUp(WebRequestArguments args)
        {
            string ip = args.GetString("ip");
            string deviceId = args.GetString("device_id");

            if (DataBase.LoadUpFactory.FindByIp(ip) == null)
                {
                Core.DB.Terminal.ILoadUp loadUp = DataBase.LoadUpFactory.Create(ip, deviceId);
                return new JObject()
                {
                    { "oid", loadUp.Oid.ToString() }
                };
            }
            // A duplicate IP is logged and the address is formatted into the localized error text.
            Logger.Management().Error($"[{this.execUser}] load up with ip address '{ip}' already exists");
            return WebTools.CreateErrorJson(string.Format(Text.GetText("load_up.box.create.load_up.exists"), ip));
        }

        /// <summary>
        /// Always answers ok, whether the oid was empty, unknown or actually deleted, so the page
        /// cannot tell from the reply whether anything was removed.
        /// </summary>
        public JObject LoadUpRemoveLoadUp(WebRequestArguments args)
        {
            string oidString = args.GetStringValue("oid");

            Core.DB.Terminal.ILoadUp loadUp = null;
            if (!string.IsNullOrEmpty(oidString))
                {
                    loadUp = DataBase.LoadUpFactory.FindByOID(DataBase.Oid.Parse(oidString));
                    if (loadUp != null)
                    {
                        // Delete takes a list of ids, so the single id is wrapped in a one-element
                        // list.
                        DataBase.LoadUpFactory.Delete(new List<OID>() { loadUp.Oid });
                    }
                }

            return new JObject() { { "ok", true } };
        }
        /// <summary>
        /// Changes one field per call, chosen by "name", with "value" always passed as a string.
        /// Each case returns the stored value read back so the page shows what was kept.
        /// </summary>
        public JObject LoadUpChangeSetting(WebRequestArguments args)
        {
            OID oid = args.GetOID("oid");
            string name = args.GetString("name");
            string value = args.GetString("value");

            Core.DB.Terminal.ILoadUp loadUp = DataBase.LoadUpFactory.FindByOID(oid);
            if (loadUp == null)
                {
                Logger.Management().Error($"[{this.execUser}] unknown load up BsonId '{oid}'");
                return WebTools.CreateErrorJson("unknown load up");
            }

            // Logged before the switch, so an unknown name shows up first as info and then as an
            // error.
            Logger.Management().Info($"[{this.execUser}] load up '{loadUp.IpAddress}': {name} > '{value}'");

            switch (name)
            {
                case "device_id":
                     loadUp.DeviceId = value;
                     return new JObject() { { "value", loadUp.DeviceId } };

                case "cardprofileid":
                    // An empty value clears the profile assignment, and any other value must parse
                    // as an OID.
                    if (string.IsNullOrEmpty(value))
                    {
                        loadUp.CardProfileID = null;
                        
                    }
                    else
                    {
                        loadUp.CardProfileID = DataBase.Oid.Parse(value);
                    }
                   
                    return new JObject() { { "value", (loadUp.CardProfileID)?.ToString() } };

                case "activated":
                    // Only the exact string "true" sets the flag. "True", "1" or an empty value
                    // all set it to false, and the same holds for the other flags below.
                    loadUp.IsActivated = (value == "true");
                    return new JObject() { { "value", loadUp.IsActivated } };

                case "dispenserActivated":
                    loadUp.IsDispenserActivated = (value == "true");
                    return new JObject() { { "value", loadUp.IsDispenserActivated } };

                case "enableCustomWelcome":
                    loadUp.EnableCustomWelcome = (value == "true");
                    return new JObject() { { "value", loadUp.EnableCustomWelcome } };

                case "cardreaderActivated":
                    loadUp.EnableCardreader = (value == "true");
                    return new JObject() { { "value", loadUp.EnableCardreader } };

                case "usePin":
                    loadUp.UsePin = (value == "true");
                    return new JObject() { { "value", loadUp.UsePin } };

                case "cardPrice":
                        // Parsed with the same currency format that is used for output. The reply
                        // is built from the parsed int rather than read back from the terminal.
                        int cardPrice = CurrencyParser.ParseFromRequest(value, Config.CurrencyFormatUsage);
                        loadUp.CardPrice = (int)cardPrice;
                        return new JObject() { { "value", new CurrencyBuilder().Create((long)cardPrice, Config.CurrencyFormatUsage)
                } };

                case "maxAllowedValue":
                        int maxAllowedValue = CurrencyParser.ParseFromRequest(value, Config.CurrencyFormatUsage);
                        loadUp.MaxAllowedValue = (int)maxAllowedValue;
                        return new JObject() {
                    { "value", new CurrencyBuilder().Create((long)maxAllowedValue, Config.CurrencyFormatUsage)
                    } };

                // Receipt lines are stored exactly as sent; this method neither trims nor limits
                // their length.
                case "headerFooter.header1":
                    loadUp.HeaderFooter.header1 = value;
                    return new JObject() { { "value", loadUp.HeaderFooter.header1 } };

                case "headerFooter.header2":
                    loadUp.HeaderFooter.header2 = value;
                    return new JObject() { { "value", loadUp.HeaderFooter.header2 } };

                case "headerFooter.header3":
                    loadUp.HeaderFooter.header3 = value;
                    return new JObject() { { "value", loadUp.HeaderFooter.header3 } };

                case "headerFooter.header4":
                    loadUp.HeaderFooter.header4 = value;
                    return new JObject() { { "value", loadUp.HeaderFooter.header4 } };

                case "headerFooter.header5":
                    loadUp.HeaderFooter.header5 = value;
                    return new JObject() { { "value", loadUp.HeaderFooter.header5 } };

                case "headerFooter.header6":
                    loadUp.HeaderFooter.header6 = value;
                    return new JObject() { { "value", loadUp.HeaderFooter.header6 } };

                case "headerFooter.header7":
                    loadUp.HeaderFooter.header7 = value;
                    return new JObject() { { "value", loadUp.HeaderFooter.header7 } };

                case "headerFooter.header8":
                    loadUp.HeaderFooter.header8 = value;
                    return new JObject() { { "value", loadUp.HeaderFooter.header8 } };

                case "headerFooter.footer1":
                    loadUp.HeaderFooter.footer1 = value;
                    return new JObject() { { "value", loadUp.HeaderFooter.footer1 } };

                case "headerFooter.footer2":
                    loadUp.HeaderFooter.footer2 = value;
                    return new JObject() { { "value", loadUp.HeaderFooter.footer2 } };

                case "headerFooter.footer3":
                    loadUp.HeaderFooter.footer3 = value;
                    return new JObject() { { "value", loadUp.HeaderFooter.footer3 } };

                // An unrecognised name changes nothing; the error line has no execUser prefix.
                default:
                    Logger.Management().Error($"unknown attribute '{name}'");
                    return WebTools.CreateErrorJson("unknown attribute");
            }
        }

        /// <summary>
        /// Builds one two-element list, name then password, and assigns it to every terminal. With
        /// no terminals nothing is stored, but the reply still echoes both entries.
        /// </summary>
        public JObject LoadUpAddCollector(WebRequestArguments args)
        {
            var loadUps = DataBase.LoadUpFactory.GetAllLoadUps();

            List<string> collector = new List<string>();
            collector.Add(args.GetString("collector_name")); // name 
            collector.Add(args.GetString("collector_pass")); // password
            foreach (var loadUp in loadUps)
            {
                loadUp.Collector = collector;
            }
            return new JObject()
            {
                { "collector", new JArray(collector) }
            };
        }

        /// <summary>
        /// Reads the pair from the first terminal only, which relies on LoadUpAddCollector having
        /// given every terminal the same pair. With no terminals the reply holds an empty array.
        /// </summary>
        public JObject LoadUpGetCollector(WebRequestArguments args)
        {
            var loadUps = DataBase.LoadUpFactory.GetAllLoadUps();

            List<string> collector = new List<string>(2);
            if (loadUps.Count != 0)
            {
                // Index 0 is the name and index 1 the password, the same order LoadUpAddCollector
                // writes.
                collector.Add(loadUps[0].Collector[0]); // name 
                collector.Add(loadUps[0].Collector[1]); // password
            }
            
            return new JObject()
            {
                { "collector", new JArray(collector) }
            };
        }

        /// <summary>
        /// Copies all eleven receipt header and footer lines from the terminal named by "oid" to
        /// every other terminal. The count of terminals overwritten goes into the localized success
        /// text: with four terminals the count is three.
        /// </summary>
        public JObject LoadUpCloneReceiptSettings(WebRequestArguments args)
        {
            string language = Config.Language;

            try
            {
                string original_oidString = args.GetStringValue("oid");
                Core.DB.Terminal.ILoadUp original_LoadUp = DataBase.LoadUpFactory.FindByOID(DataBase.Oid.Parse(original_oidString));

                int i = 0;

                foreach (var loadUp in DataBase.LoadUpFactory.GetAllLoadUps())
                {
                    // Compared by Oid so the source terminal is neither rewritten nor counted.
                    if (!loadUp.Oid.Equals(original_LoadUp.Oid))
                    {
                        loadUp.HeaderFooter.header1 = original_LoadUp.HeaderFooter.header1;
                        loadUp.HeaderFooter.header2 = original_LoadUp.HeaderFooter.header2;
                        loadUp.HeaderFooter.header3 = original_LoadUp.HeaderFooter.header3;
                        loadUp.HeaderFooter.header4 = original_LoadUp.HeaderFooter.header4;
                        loadUp.HeaderFooter.header5 = original_LoadUp.HeaderFooter.header5;
                        loadUp.HeaderFooter.header6 = original_LoadUp.HeaderFooter.header6;
                        loadUp.HeaderFooter.header7 = original_LoadUp.HeaderFooter.header7;
                        loadUp.HeaderFooter.header8 = original_LoadUp.HeaderFooter.header8;
                        loadUp.HeaderFooter.footer1 = original_LoadUp.HeaderFooter.footer1;
                        loadUp.HeaderFooter.footer2 = original_LoadUp.HeaderFooter.footer2;
                        loadUp.HeaderFooter.footer3 = original_LoadUp.HeaderFooter.footer3;                        
                         
                        i++;
                    }
                }
                return WebTools.CreateSuccessJson(string.Format(Text.GetText("load_up.box.receipt.clone.success"), i));
            }
            catch (Exception ex)
            {
                Logger.Management().Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        #endregion
    }
}
