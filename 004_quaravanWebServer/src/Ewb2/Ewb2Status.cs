/*
 * Applies a device's status report, a JSON object with optional "drawers", "toners" and
 * "jobstatus" sections, to the IDevice record. UpdateDeviceStatus first stamps the device as
 * online. It then replaces the drawer list, updates toner levels according to which colors were
 * reported and the app version, and copies the suspended-job flag. Any exception during this is
 * logged against the device, and the method still returns an empty JObject, so the caller gets the
 * same answer whether or not the report applied.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.DB;
using System;
using System.Collections.Generic;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;

namespace quaravan.WebServer.Ewb2
{
    public class Ewb2Status
    {
        public static JObject UpdateDeviceStatus(JObject json, IDevice device)
        {
            try
            {
                // Set before any parsing, so a malformed report still records the contact time.
                device.LastOnline = DateTime.Now;

                // Update drawer info
                if (json.ContainsKey("drawers"))
                {
                    Logger.General().Info(device.UniqueIdentifier, "UpdateDeviceStatus drawers");

                    JObject drawersJObject = json["drawers"] as JObject;
                    // Position in this list fixes the drawer number passed to SetDrawer: drawer1
                    // is 1, lcf is 5, bypass_tray is 6 and external_lcf is 7.
                    List<string> drawers = new List<string> { "drawer1", "drawer2", "drawer3", "drawer4", "lcf", "bypass_tray", "external_lcf" };

                    // Drawers are cleared first, so any drawer missing from this report, or
                    // lacking remaining_paper_quantity, ends up absent rather than keeping its old
                    // value.
                    device.RemoveAllDrawers();

                    for (int i = 0; i < drawers.Count; i++)
                    {
                        string drawerName = drawers[i];
                        int drawerNumber = i + 1;

                        JObject drawerJObject = drawersJObject[drawerName] as JObject;
                        if (drawerJObject != null && drawerJObject.ContainsKey("remaining_paper_quantity"))
                        {
                            int remainingPaperQuantity = (int)drawerJObject["remaining_paper_quantity"];
                            PaperFormat paperFormat = PaperFormat.Unknown;
                            // Paper size stays Unknown unless the nested
                            // oriented_paper_size.paper_size is present; Unknown is also passed to
                            // EnumUtil.Parse as its default.
                            if (drawerJObject.ContainsKey("oriented_paper_size") && (drawerJObject["oriented_paper_size"] as JObject).ContainsKey("paper_size"))
                            {
                                paperFormat = EnumUtil.Parse((string)drawerJObject["oriented_paper_size"]["paper_size"], PaperFormat.Unknown);
                            }

                            device.SetDrawer(drawerNumber, remainingPaperQuantity, paperFormat);

                            // The lcf's left tray is stored as an extra drawer numbered 8, sharing
                            // the lcf's paper format.
                            if (drawerName == "lcf" && drawerJObject.ContainsKey("left_tray_remaining_paper_quantity"))
                            {
                                device.SetDrawer(8, (int)drawerJObject["left_tray_remaining_paper_quantity"], paperFormat);
                            }
                        }
                    }
                }

                // Update toner info
                if (json.ContainsKey("toners"))
                {
                    Logger.General().Info(device.UniqueIdentifier, "UpdateDeviceStatus toners");

                    JObject tonerJObject = json["toners"] as JObject;
                    Dictionary<string, int> toners = new Dictionary<string, int>();

                    // Colors whose entry is missing or JSON null are left out of the dictionary,
                    // and which keys it holds decides the branch taken below.
                    foreach (string colorName in new string[] { "c", "k", "m", "y", "eb" })
                    {
                        if (tonerJObject.ContainsKey(colorName) && tonerJObject[colorName].ToObject<object>() != null)
                        {
                            JObject colorJObject = tonerJObject[colorName] as JObject;
                            int remainingToner = (int)colorJObject["remaining_toner_quantity"];
                            // A detached cartridge is recorded as 254 in place of its reported
                            // quantity.
                            if (colorJObject.ContainsKey("is_detached") && (bool)colorJObject["is_detached"])
                            {
                                toners[colorName] = 254;
                            }
                            else
                            {
                                toners[colorName] = remainingToner;
                            }
                        }
                    }

                    // When erasable blue is reported, only black and erasable blue are updated.
                    if (toners.ContainsKey("eb"))
                    {
                        device.TonerBlack = toners["k"];
                        device.TonerErasableBlue = toners["eb"];
                    }
                    else if (toners.ContainsKey("c") && toners.ContainsKey("m") && toners.ContainsKey("y"))
                    {
                        // Reports from app versions above 2.1.0 are taken as given and split by
                        // the device's IsColor flag. For example, "2.1.1" qualifies, while "2.1.0"
                        // and "2.1" do not, since Version(2,1) compares below Version(2,1,0).
                        if (!string.IsNullOrEmpty(device.AppVersion) && Version.TryParse(device.AppVersion, out Version appVersion) && appVersion > new Version(2, 1, 0))
                        {
                            if (device.IsColor)
                            {
                                device.TonerYellow = toners["y"];
                                device.TonerMagenta = toners["m"];
                                device.TonerCyan = toners["c"];
                                device.TonerBlack = toners["k"];
                            }
                            else
                            {
                                device.TonerBlack = toners["k"];
                            }
                        }
                        else if (toners["y"] == toners["m"] && toners["m"] == toners["c"] && toners["c"] == 0)
                        {
                            // Monochrome devices can give wrong C, Y and M values like : "c":{"remaining_toner_quantity":0},"m":{"remaining_toner_quantity":0},"y":{"remaining_toner_quantity":0}
                            // In such cases, the device must be detected as a monochrome device and the toner readings must be left unchanged as they are unknown from the values.
                            // In case the value of the OOM toner colors are 0 in Zeus B SN, it's safe to consider the Device as a monochrome.
                            List<char> MonoDeviceTypes = new List<char> { 'G', 'I', 'Z', '2', 'T' }; ;
                            // The serial number's second character only decides whether the
                            // all-zero reading is logged as info or as a warning; either way only
                            // black is updated, and cyan, magenta and yellow keep their previous
                            // values.
                            if (MonoDeviceTypes.Contains(device.SerialNumber[1]))
                            {
                                Logger.General().Info(device.UniqueIdentifier, "CMY toners' levels are 0. Monochrome device");
                            }
                            else
                            {
                                Logger.General().Warning(device.UniqueIdentifier, "CMY toners' levels are 0. Probably monochrome device");
                            }
                            device.TonerBlack = toners["k"];
                        }
                        else
                        {
                            device.TonerYellow = toners["y"];
                            device.TonerMagenta = toners["m"];
                            device.TonerCyan = toners["c"];
                            device.TonerBlack = toners["k"];
                        }
                    }
                    else
                    {
                        // Without a full set of cyan, magenta and yellow, only the black level is
                        // taken.
                        device.TonerBlack = toners["k"];
                    }
                }

                if (json.ContainsKey("jobstatus"))
                {
                    Logger.General().Info(device.UniqueIdentifier, "UpdateDeviceStatus jobstatus");
                    // jobstatus is read as a single boolean.
                    device.HasSuspendedJobs = json["jobstatus"].ToObject<bool>();
                }
            }
            catch (Exception ex)
            {
                Logger.General().Error(device.UniqueIdentifier, ex);
            }
            // An empty object is returned whether the update succeeded or failed.
            return new JObject();
        }
    }
}
