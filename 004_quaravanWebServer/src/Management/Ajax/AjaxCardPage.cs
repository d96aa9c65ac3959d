/*
 * Serves the management UI's card-profile Ajax calls, turning card profiles and the devices and
 * netcards that reference them into JSON replies. Each public method reads its arguments from a
 * WebRequestArguments, looks the profile up by its oid through CardProfileFactory and builds a
 * JObject for the caller. Lookups that find nothing are logged with the caller tag stored at
 * construction and answered with an error JSON. Any exception is logged and its message is
 * returned through WebTools.CreateErrorJson, so no method throws to the caller. Removing a profile
 * first moves every referencing device and netcard to another profile id and only then deletes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using Newtonsoft.Json.Linq;

namespace quaravan.WebServer.Management.Ajax
{
    internal sealed class AjaxCardPage
    {
        /// <summary>
        /// Caller tag used in every log line, built once per session as the user and remote address
        /// joined by " - ". For example, ExecUser "op" and RemoteAddress "host" give "op - host".
        /// </summary>
        private string execUser = string.Empty;


        public AjaxCardPage(ManagementSession session)
        {
            execUser = session.ExecUser + " - " + session.RemoteAddress;
        }


        public JObject CardGetAll()
        {
            try
            {
                // Lists every profile with only its oid, name and default flag. The oid is
                // rendered as a string so the client gets text rather than an object.
                IEnumerable<JObject> cards = CardProfileFactory.GetAll().Select(card => new JObject
                {
                    { "oid", $"{card.Oid}" },
                    { "name", card.Name },
                    { "defaultprofile", card.DefaultProfile }
                });
                var json = new JObject();
                json.Add("cards", new JArray(cards));
                return json;
            }
            catch (Exception e)
            {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }


        public JObject CardGetCard(WebRequestArguments args)
        {
            Lang lang = Config.Language;
            try
            {
                string oid = args.GetStringValue("oid");

                // A missing or empty oid, or one that matches no profile, skips this block and
                // falls through to the shared "unknown card profile" error below.
                ICardProfile cardProfile = null;
                if (!string.IsNullOrEmpty(oid))
                    if ((cardProfile = CardProfileFactory.FindByOID(Oid.Parse(oid))) != null)
                    {
                        var json = new JObject
                        {
                            { "oid", $"{cardProfile.Oid}" },
                            { "name", cardProfile.Name },
                            { "skipFront", cardProfile.SkipFront },
                            { "skipRear", cardProfile.SkipRear },
                            { "dataLength", cardProfile.DataLength },
                            { "reverse", cardProfile.Reverse }
                        };
                        // The converter and formater enum values are sent by name, which is the
                        // form CardChangeSetting accepts back through EnumUtil.Parse.
                        json.Add("converter", cardProfile.Converter.ToString());
                        json.Add("formater", cardProfile.Formater.ToString());
                        json.Add("defaultprofile", cardProfile.DefaultProfile);

                        // A profile counts as deleteable only when no device and no netcard
                        // reference it. This scans the full lists with Find rather than using
                        // GetAllUsingCardProfile as CardGetDevices does.
                        IDevice device = DeviceFactory.GetAll().Find(dev => dev.CardProfileID.Equals(cardProfile.Oid));
                        INetcard netcard = NetcardFactory.GetAll().Find(net => net.CardProfileID.Equals(cardProfile.Oid));
                        json.Add("deleteable", device == null && netcard == null);

                        return json;
                    }

                Logger.Management().Error("[{0}] unknown card profile BsonId '{1}'", execUser, oid);
                return WebTools.CreateErrorJson("unknown card profile");
            }
            catch (Exception e)
            {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }


        public JObject CardGetDevices(WebRequestArguments args)
        {
            Lang lang = Config.Language;
            try
            {
                string oid = args.GetStringValue("oid");

                ICardProfile cardProfile = null;
                if (!string.IsNullOrEmpty(oid))
                    if ((cardProfile = CardProfileFactory.FindByOID(Oid.Parse(oid))) != null)
                    {
                        var json = new JObject();
                        json.Add("oid", $"{cardProfile.Oid}");
                        json.Add("name", cardProfile.Name);
                        // True only when some default profile exists and this profile is not that
                        // default. When this profile is itself the default, the flag is false.
                        bool defaultProfileFound = CardProfileFactory.FindDefault() != null;
                        bool isDefault = cardProfile.DefaultProfile;
                        json.Add("defaultprofileAvailable", defaultProfileFound && !isDefault);

                        var devices = DeviceFactory.GetAllUsingCardProfile(cardProfile);
                        var netcards = NetcardFactory.GetAllUsingCardProfile(cardProfile);
                        // True when at least one device or netcard uses the profile. Both kinds
                        // are then merged into one "devices" array, told apart by their "type"
                        // field.
                        json.Add("hasDevices", devices.Count > 0 || netcards.Count > 0);
                        var devicesVectors = new JArray();
                        foreach (IDevice device in devices)
                        {
                            JObject vector = new JObject();
                            // Device entries carry this fixed type string, and netcard entries
                            // below carry "Netcard". Both have the same ipaddress and oid fields.
                            vector.Add("type", "Solvimex");
                            vector.Add("ipaddress", device.IpAddress);
                            vector.Add("oid", $"{device.Oid}");
                            devicesVectors.Add(vector);
                        }

                        foreach (INetcard netCard in netcards)
                        {
                            JObject vector = new JObject();
                            vector.Add("type", "Netcard");
                            vector.Add("ipaddress", netCard.IpAddress);
                            vector.Add("oid", $"{netCard.Oid}");
                            devicesVectors.Add(vector);
                        }

                        json.Add("devices", devicesVectors);
                        // Unlike CardGetCard, this reply is wrapped under a "card" key.
                        return new JObject { { "card", json } };
                    }

                Logger.Management().Error("[{0}] unknown card profile BsonId '{1}'", execUser, oid);
                return WebTools.CreateErrorJson("unknown card profile");
            }
            catch (Exception e)
            {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        public JObject CardCreateProfile(WebRequestArguments args)
        {
            Lang lang = Config.Language;
            try
            {
                string name = args.GetStringValue("name");
                // A profile is created only when no profile with this name is found. Otherwise the
                // reply is a localized error built from the "card.box.create.profile.exists" text
                // with the name filled in.
                if (CardProfileFactory.FindByName(name, true) == null)
                {
                    var cardProfile = CardProfileFactory.Create(name);
                    // Only the new oid is returned, so the client reads the rest of the profile
                    // with CardGetCard.
                    return new JObject {{ "oid", $"{cardProfile.Oid}" }};
                }

                Logger.Management().Error("[{0}] card profile name '{1}' already exists", execUser, name);
                return WebTools.CreateErrorJson(string.Format(Text.GetText("card.box.create.profile.exists", lang), name));
            }
            catch (Exception e)
            {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        public JObject CardRemoveProfile(WebRequestArguments args)
        {
            Lang lang = Config.Language;
            try
            {
                string oid = args.GetStringValue("oid");
                ICardProfile cardProfile = null;
                if (!string.IsNullOrEmpty(oid))
                    if ((cardProfile = CardProfileFactory.FindByOID(Oid.Parse(oid))) != null)
                    {
                        // Target profile id for the reassigned devices and netcards. It keeps this
                        // initial value unless replaceWithDefault is true and a default profile is
                        // found.
                        OID default_oid = Oid.Parse(string.Empty);
                        if (args.GetBool("replaceWithDefault", false))
                        {
                            var defaulProfile = CardProfileFactory.FindDefault();
                            if (defaulProfile != null)
                                default_oid = defaulProfile.Oid;
                        }

                        // The oids are collected into lists before the change calls so the queries
                        // are finished before any record is modified.
                        var oids = DeviceFactory.GetAllUsingCardProfile(cardProfile).Select(device => device.Oid).ToList();
                        DeviceFactory.MultipleChangeCardProfile(execUser, oids, default_oid);

                        var netcardOids = NetcardFactory.GetAllUsingCardProfile(cardProfile).Select(netcard => netcard.Oid).ToList();
                        NetcardFactory.MultipleChangeCardProfile(execUser, netcardOids, default_oid);

                        // The profile is deleted only after its devices and netcards have been
                        // moved to default_oid, so no record is left pointing at the removed oid.
                        CardProfileFactory.Delete(new List<OID> { cardProfile.Oid });
                    }

                // This success reply is also sent when the oid is empty or matches no profile,
                // because that case does nothing and falls through here.
                return new JObject { { "ok", true } };
            }
            catch (Exception e)
            {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }


        public JObject CardChangeSetting(WebRequestArguments args)
        {
            Lang lang = Config.Language;
            try
            {
                string oid = args.GetStringValue("oid");
                string name = args.GetStringValue("name");
                string value = args.GetStringValue("value");

                ICardProfile cardProfile = null;
                if (!string.IsNullOrEmpty(oid))
                    if ((cardProfile = CardProfileFactory.FindByOID(Oid.Parse(oid))) != null)
                    {
                        // Every setting change is logged with the caller, profile name, setting
                        // name and raw value before it is applied.
                        Logger.Management().Info("[{0}] card profile '{1}': {2} > '{3}'", execUser, cardProfile.Name, name, value);
                        int number = 0;
                        switch (name)
                        {
                            case "skipFront":
                                // int.TryParse leaves number at 0 when the text is not an integer,
                                // so a value of "abc" stores 0 rather than failing.
                                int.TryParse(value, out number);
                                cardProfile.SkipFront = number;
                                // Each case replies with the value read back from the profile
                                // after the assignment, not the raw input.
                                return new JObject { { "value", $"{cardProfile.SkipFront}" } };

                            case "converter":
                                cardProfile.Converter = EnumUtil.Parse(value, CardProfileConvertType.None);
                                return new JObject { { "value", cardProfile.Converter.ToString() } };

                            case "skipRear":
                                int.TryParse(value, out number);
                                cardProfile.SkipRear = number;
                                return new JObject { { "value", $"{cardProfile.SkipRear}" } };

                            case "formater":
                                cardProfile.Formater = EnumUtil.Parse(value, CardProfileFormatType.None);
                                return new JObject { { "value", cardProfile.Formater.ToString() } };

                            case "dataLength":
                                int.TryParse(value, out number);
                                cardProfile.DataLength = number;
                                return new JObject { { "value", $"{cardProfile.DataLength}" } };

                            case "reverse":
                                // Only the exact text "true" switches reverse on. Any other value,
                                // including "True" or an empty string, switches it off.
                                cardProfile.Reverse = value == "true";
                                return new JObject { { "on", cardProfile.Reverse } };

                            case "defaultprofile":
                                // The default flag is changed through SetDefaultFlag rather than a
                                // plain setter, and the reply reports DefaultProfile as read
                                // afterwards.
                                cardProfile.SetDefaultFlag(value == "true");
                                return new JObject { { "on", cardProfile.DefaultProfile } };
                        }

                        // A setting name that matches no case changes nothing and returns an empty
                        // object, although the change was already logged above.
                        return new JObject();
                    }

                Logger.Management().Error("[{0}] unknown card profile BsonId '{1}'", execUser, oid);
                return WebTools.CreateErrorJson("unknown card profile");
            }
            catch (Exception e)
            {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        public JObject CardMakeTest(WebRequestArguments args)
        {
            Lang lang = Config.Language;
            try
            {
                string oid = args.GetStringValue("oid");
                string data = args.GetStringValue("data");

                ICardProfile cardProfile = null;
                if (!string.IsNullOrEmpty(oid))
                    if ((cardProfile = CardProfileFactory.FindByOID(Oid.Parse(oid))) != null)
                    {
                        // The converter is built from the chosen profile's settings, and whatever
                        // JObject PrepareTestData produces for the sample data is returned
                        // unchanged.
                        CardNumberConverter converter = new CardNumberConverter(cardProfile);
                        return converter.PrepareTestData(data);
                    }

                Logger.Management().Error("[{0}] unknown card profile BsonId '{1}'", execUser, oid);
                return WebTools.CreateErrorJson("unknown card profile");
            }
            catch (Exception e)
            {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }
    }
}
