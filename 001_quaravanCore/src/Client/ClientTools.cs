/*
 * Decides whether client service features are on: the local config flag wins first, then a
 * small-business host uses its startup entry matching the static uid, and any other host uses the
 * cloud startup info flag.
 */
using System.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.ToolBox.Cloud;


namespace quaravan.Core.Client
{
    class ClientTools
    {
        /// <summary>
        /// Returns if client (bririTo.client) features enabled in cloud config.
        /// </summary>
        /// <returns>Returns if client features enabled in cloud config.</returns>
        public static bool IsClientServiceEnabled()
        {
            if (Config.ClientServiceEnabled)
            {
                return true;
            }
            else if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                // FirstOrDefault yields null when no entry carries the static uid, which the next
                // branch logs as a warning.
                StartupInfoData smallBusinessDataForUid = CloudManager.StartupInfo.SmallBusinessDatas.FirstOrDefault((sb) => sb.Uid == ToolBox.Cloud.SmallBusiness.StaticUid);

                if (smallBusinessDataForUid != null)
                {
                    return smallBusinessDataForUid.ClientServiceEnabled;
                }
                else
                {
                    Logger.System().Warning("No startupInfoData for uid = " + ToolBox.Cloud.SmallBusiness.StaticUid + " Can't set ClientServiceEnabled.");
                }
            }
            else
            {
                return CloudManager.StartupInfo.ClientServiceEnabled;
            }

            // Reached only when a small-business host has no matching entry, so a missing entry
            // counts as disabled.
            return false;
        }
    }
}
