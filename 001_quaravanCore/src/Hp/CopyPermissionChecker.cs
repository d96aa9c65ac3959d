/*
 * Narrows the copy options that a device session offers to what the session's user may do.
 * VerifyUserCopyPermissions parses the two JSON strings passed by ref. For each permission the
 * user lacks, it removes the forbidden values from the profile's option array and sets the default
 * to the first value left. It then writes both JSON texts back through the same ref parameters.
 * CheckUserHasPermission gathers the user's security groups and asks the permission factory about
 * one HP permission key.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using quaravan.Core.App.SecurityGroups;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Hp
{
    public class CopyPermissionChecker
    {
        public static void VerifyUserCopyPermissions(IDevice device, IEbxSession session, ref string copyBasicOptionsProfile, ref string copyDefaultBasicOptions)
        {
            var user = DataBase.UserFactory.FindByOID(session.UserId);
            var logger = Logger.General();
            if (user == null)
            {
                logger.Error(device.IpAddress, "Can't find user for HpOkSession");
                // Returning here leaves both ref strings untouched, so the caller keeps the
                // unrestricted options.
                return;
            }

            // JObject.Parse throws on text that is not a JSON object, and nothing here catches it.
            JObject copyBasicOptionsProfileJson = JObject.Parse(copyBasicOptionsProfile);
            JObject copyDefaultBasicOptionsJson = JObject.Parse(copyDefaultBasicOptions);

            if (!CheckUserHasPermission(user, device, "make_a_color_copy"))
            {
                var copyBasicOptionsColorModesJson = copyBasicOptionsProfileJson["colorMode"];
                var colorModes = new JArray();
                var colorModeBlackOrWhite = string.Empty;
                // Example: ["Auto","Color","Grayscale"] becomes ["Grayscale"] with default
                // "Grayscale"; if only Auto and Color exist, the array ends empty and the default
                // is an empty string.
                foreach (var colorMode in copyBasicOptionsColorModesJson)
                {
                    if (colorMode.ToString() == "Auto") continue;
                    if (colorMode.ToString() == "Color") continue;

                    if (string.IsNullOrEmpty(colorModeBlackOrWhite))
                        colorModeBlackOrWhite = colorMode.ToString();
                    colorModes.Add(colorMode.ToString());
                }

                copyBasicOptionsProfileJson["colorMode"] = colorModes;
                copyDefaultBasicOptionsJson["colorMode"] = colorModeBlackOrWhite;
            }

            if (!CheckUserHasPermission(user, device, "one_sided_copy_output"))
            {
                var copyBasicOptionsColorModesJson = copyBasicOptionsProfileJson["outputSides"];
                var outputSides = new JArray();
                var outputSidesDuplex = string.Empty;
                foreach (var outputSide in copyBasicOptionsColorModesJson)
                {
                    // Any value beginning with "Simplex" is dropped, and the first remaining value
                    // becomes the default, e.g. ["Simplex","Duplex..."] leaves only the duplex
                    // entry.
                    if (outputSide.ToString().StartsWith("Simplex")) continue;

                    if (string.IsNullOrEmpty(outputSidesDuplex))
                        outputSidesDuplex = outputSide.ToString();
                    outputSides.Add(outputSide.ToString());
                }

                copyBasicOptionsProfileJson["outputSides"] = outputSides;
                copyDefaultBasicOptionsJson["outputSides"] = outputSidesDuplex;
            }

            // JToken.ToString() writes indented JSON, so the returned text differs in layout from
            // the input even when nothing was removed.
            copyBasicOptionsProfile = copyBasicOptionsProfileJson.ToString();
            copyDefaultBasicOptions = copyDefaultBasicOptionsJson.ToString();
        }

        static bool CheckUserHasPermission(IUser user, IDevice device, string hpPermissionKey)
        {
            List<SecurityGroup> groups = null;
            groups = new ActiveDirectoryGroups().GetSecurityGroupsForUser(user, true);

            // A null group list is logged and replaced by an empty one, so the permission check
            // still runs for the user alone.
            if (groups == null)
            {
                var logger = Logger.General();
                logger.Error(user.Name, "User security groups for user are null.");
                groups = new List<SecurityGroup>();
            }

            // Only PermissionCheckerResult.OK grants the permission; every other result counts as
            // denied.
            return DataBase.PermissionFactory.CheckUserHpPermission(user, groups, device, hpPermissionKey) ==
                   PermissionCheckerResult.OK;
        }
    }
}
