/*
 * Answers the HP device's authorization requests with the GUIDs of the device permissions that the
 * current session user holds. AuthorizeUser refreshes the device's permission list and reloads the
 * device. It then finds the OK session and its user, resolves the user's security groups, and
 * checks each mapped permission against them. A missing device, an empty permission list or a
 * missing session returns a result with no permissions set; unexpected errors return null.
 */
using quaravan.Core.App;
using quaravan.Core.App.SecurityGroups;
using quaravan.Core.DB;
using quaravan.Core.Hp;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using OXPd.Service.AuthorizationAgent;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Threading;

namespace quaravan.Hp.EventHandler
{
    public class AuthorizationAgentService : IAuthorizationAgentService
    {
        /// <summary>
        /// Cached per instance: once user and userSecurityGroups are set, every later AuthorizeUser
        /// call on the same instance reuses them instead of loading the session user again.
        /// </summary>
        List<SecurityGroup> userSecurityGroups = null;
        IUser user = null;
        public UserAuthorizationResult AuthorizeUser(UserAuthorizationData userAuthorizationData, string serverContextId)
        {
            try
            {
                UserAuthorizationResult userAuthorizationResult = new UserAuthorizationResult();

                Log.Logger.General().Info(serverContextId, "AuthorizeUser");

                var device = DataBase.DeviceFactory.FindByIpOrResolvedIp(serverContextId);
                if (device == null || device.HpOrNull == null)
                {
                    Log.Logger.General().Error(serverContextId, "Unknown HP device");
                    return userAuthorizationResult;
                }
                // With background updating on, the refresh runs on its own thread, and the reload
                // below may read the permissions stored before that refresh completes. Otherwise
                // the refresh finishes first.
                if (Core.App.Config.HpUpdateAllPermissionsBackground)
                {
                    IDevice deviceToUpdate = device;
                    Thread updateThread = new Thread(() =>
                         {
                             try
                             {

                                 new HpConnector(deviceToUpdate).UpdateAllPermissions();
                             }
                             catch (Exception e)
                             {
                                 Log.Logger.General().Error(serverContextId, e);
                             }
                             return;
                         });
                    updateThread.Name = ToolBox.Cloud.SmallBusiness.GetNameForThread("AuthorizeUser");
                    updateThread.Start();
                }
                else
                {
                    new HpConnector(device).UpdateAllPermissions();
                }



                // Reloaded by OID so that the permissions are read from the database rather than
                // from the object found before the update.
                device = DataBase.DeviceFactory.FindByOID(device.Oid);
                if (device == null || device.HpOrNull == null)
                {
                    Log.Logger.General().Error(serverContextId, "Unknown HP device");
                    return userAuthorizationResult;
                }

                var devicepermissions = device.HpOrNull.Permissions;

                if (devicepermissions == null || devicepermissions.Count <= 0)
                {
                    Log.Logger.General().Error(serverContextId, "No permissions found.");
                    return userAuthorizationResult;
                }



                var session = DataBase.EbxSessionFactory.FindHpOkSession(device);
                if (session == null)
                {
                    Log.Logger.General().Error(device.IpAddress, "Cant find HpOkSession for device");
                    // Without an OK session there is no user to authorize, so the device is told
                    // to log out remotely.
                    new HpConnector(device).RemoteLogout();
                    return userAuthorizationResult;
                }

                if (user == null)
                {
                    user = DataBase.UserFactory.FindByOID(session.UserId);
                    if (user == null) { Log.Logger.General().Error(device.IpAddress, "Cant find user for HpOkSession"); }
                    else
                    {
                        // LastLogin is set only when the user is first loaded into the instance
                        // cache.
                        device.LastLogin = DateTime.Now;
                    }
                }

                if (userSecurityGroups == null)
                {
                    Stopwatch stopwatch = new Stopwatch();
                    stopwatch.Start();
                    userSecurityGroups = new ActiveDirectoryGroups().GetSecurityGroupsForUser(user, true);
                    stopwatch.Stop();
                    // Lookups slower than 4.5 seconds raise a warning with the time in seconds
                    // rounded to one decimal; 5230 ms is reported as 5.2.
                    if (stopwatch.ElapsedMilliseconds > 4500)
                    {
                        EventLogger.Warning("event.user.login.ad_groups.timeout",
                            new string[] { user?.Name ?? "user==null" , Convert.ToDouble(Math.Round(stopwatch.ElapsedMilliseconds / (decimal)1000, 1)).ToString() ?? "", device.IpAddress });
                    }

                }

                List<string> userPermissionGuids = new List<string>();
                foreach (var devicepermission in devicepermissions)
                {
                    // Device permissions whose names map to no valid name are skipped. The rest
                    // become a permission key, possibly adjusted for top-level buttons, and the
                    // key must check OK for the GUID to be granted.
                    var validName = Core.DB.Device.HpPermission.ValidPermissionsMapper(devicepermission.Name);
                    if (validName != null)
                    {
                        string permissionNameInTuiTables = Core.DB.Device.HpPermission.GetKeyFromName(validName);
                        permissionNameInTuiTables = Core.DB.Device.HpPermission.HandleTopLevelButtonPermission(devicepermission, device, permissionNameInTuiTables);
                        if (Core.DB.DataBase.PermissionFactory.CheckUserHpPermission(user, userSecurityGroups, device, permissionNameInTuiTables) == PermissionCheckerResult.OK)
                        {
                            userPermissionGuids.Add(devicepermission.Guid);
                        }
                    }
                }
                userAuthorizationResult.userPermissionSet = userPermissionGuids.ToArray();
                // LastPage becomes MFP only when authorization runs to completion.
                device.HpOrNull.LastPage = HpPage.MFP;
                return userAuthorizationResult;

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return null;
            }

        }

        /// <summary>
        /// Change notifications are accepted and ignored.
        /// </summary>
        public void ChangeNotification(ChangeNotificationEventData changeNotificationEventData, string serverContextId)
        {

        }
    }
}
