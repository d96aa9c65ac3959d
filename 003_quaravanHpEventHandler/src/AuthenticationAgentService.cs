/*
 * Answers the HP device's authentication agent calls by vouching for the user who already holds an
 * OK panel session on this server. GetPrePromptResult lets the prompt go ahead.
 * GetPostPromptResult checks the device, its license and its session, then returns the session
 * user's identity and language. SignOutNotification ends the session when the device signs the
 * user out. Each failed check returns a Canceled result whose message is the product name followed
 * by a localized text, and records a login-failure event.
 */
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using OXPd.Service.AuthenticationAgent;
using System;

namespace quaravan.Hp.EventHandler
{
    public class AuthenticationAgentService : IAuthenticationAgentService
    {

        public PostPromptResult GetPostPromptResult(string authenticationContextId, string languageCode, string serverContextId)
        {

            // Replaced so that logs and error messages show a placeholder instead of an empty
            // context id.
            if (string.IsNullOrEmpty(serverContextId))
            {
                serverContextId = "EmptyServerContextId";
            }

            try
            {
                Log.Logger.General().Info(serverContextId, "GetPostPromptResult authenticationContextId=" + authenticationContextId);

                PostPromptResult postPromptResult = new PostPromptResult();
                var device = DataBase.DeviceFactory.FindByIpOrResolvedIp(serverContextId);
                if (device == null)
                {
                    postPromptResult.failureMessage = ApplicationInfo.Product.DisplayName + " - " + string.Format(Text.GetText("hp.general.error.unknown_device"), serverContextId);
                    postPromptResult.resultCode = PostPromptResultCode.Canceled;

                    Log.Logger.General().Error(serverContextId, postPromptResult.failureMessage);
                    EventLogger.Error("hp.event.user.login.fail", new string[] { serverContextId, postPromptResult.failureMessage });
                    return postPromptResult;
                }

                if (device.HpOrNull == null)
                {
                    postPromptResult.failureMessage = ApplicationInfo.Product.DisplayName + " - " + string.Format(Text.GetText("hp.general.error.hp_device"), serverContextId);
                    postPromptResult.resultCode = PostPromptResultCode.Canceled;

                    Log.Logger.General().Error(serverContextId, postPromptResult.failureMessage);
                    EventLogger.Error("hp.event.user.login.fail", new string[] { serverContextId, postPromptResult.failureMessage });
                    return postPromptResult;
                }

                // An unlicensed device also has its session logged out and its last page reset
                // before the prompt is canceled.
                if (!device.IsLicensedOrTrial())
                {
                    postPromptResult.failureMessage = ApplicationInfo.Product.DisplayName + " - " + string.Format(Text.GetText("hp.general.no_license"), serverContextId);
                    postPromptResult.resultCode = PostPromptResultCode.Canceled;
                    device.HpOrNull.LastPage = HpPage.UNKNOWN;
                    Core.Hp.HpLoginLogout.Logout(device, HpLogoutCaller.SignoutNotification, "!device.IsLicensedOrTrial");

                    Log.Logger.General().Error(serverContextId, postPromptResult.failureMessage);
                    EventLogger.Error("hp.event.user.login.fail", new string[] { serverContextId, postPromptResult.failureMessage });
                    return postPromptResult;
                }

                // Stored on the device only after the known-device, HP and license checks have
                // passed.
                device.HpOrNull.AuthenticationContextIdNoRefresh = authenticationContextId;

                // A pending unknown-card session takes precedence over a normal login. Its jobs
                // and the session itself are deleted and the prompt is canceled, so the next
                // attempt starts without it.
                var unknownCardSession = DataBase.EbxSessionFactory.FindSession(device, EbxSessionStatus.HpUnknownCard);
                if (unknownCardSession != null)
                {
                    postPromptResult.failureMessage = ApplicationInfo.Product.DisplayName + " - " + Text.GetText("hp.login.unknown_card");
                    postPromptResult.resultCode = PostPromptResultCode.Canceled;
                    device.HpOrNull.LastPage = HpPage.UNKNOWN;
                    DataBase.HpJobFactory.RemoveAllHpJobs(unknownCardSession);
                    DataBase.EbxSessionFactory.DeleteHpSession(unknownCardSession);

                    EventLogger.Error("hp.event.user.login.fail", new string[] { serverContextId, postPromptResult.failureMessage });
                    return postPromptResult;
                }

                // Only a user already logged in through an OK session can be authenticated here;
                // this method never checks credentials itself.
                var session = DataBase.EbxSessionFactory.FindHpOkSession(device);
                if (session == null)
                {
                    postPromptResult.failureMessage = ApplicationInfo.Product.DisplayName + " - " + string.Format(Text.GetText("hp.general.error.no_session"), serverContextId);
                    postPromptResult.resultCode = PostPromptResultCode.Canceled;
                    device.HpOrNull.LastPage = HpPage.UNKNOWN;

                    Log.Logger.General().Error(serverContextId, postPromptResult.failureMessage);
                    EventLogger.Error("hp.event.user.login.fail", new string[] { serverContextId, postPromptResult.failureMessage });
                    return postPromptResult;
                }

                var user = DataBase.UserFactory.FindByOID(session.UserId);

                if (user == null)
                {
                    postPromptResult.failureMessage = ApplicationInfo.Product.DisplayName + " - " + string.Format(Text.GetText("hp.general.error.unknown_user"), serverContextId);
                    postPromptResult.resultCode = PostPromptResultCode.Canceled;
                    device.HpOrNull.LastPage = HpPage.UNKNOWN;

                    EventLogger.Error("hp.event.user.login.fail", new string[] { serverContextId, postPromptResult.failureMessage });
                    return postPromptResult;
                }

                // The user's name fills both userName and sAMAccountName. The display and fully
                // qualified names use the full name when one is set, else the name, so Name user1
                // with an empty Fullname gives user1 in all four.
                postPromptResult.authenticationInfo = new AuthenticationInfo();
                postPromptResult.authenticationInfo.authenticatedUserInfo = new OXPd.Domain.Security.AuthenticatedUserInfo();
                postPromptResult.authenticationInfo.authenticatedUserInfo.authenticationType = OXPd.Domain.Security.AuthenticationType.Other;
                postPromptResult.authenticationInfo.authenticatedUserInfo.userName = user.Name;
                postPromptResult.authenticationInfo.authenticatedUserInfo.sAMAccountName = user.Name;
                postPromptResult.authenticationInfo.authenticatedUserInfo.displayName = string.IsNullOrEmpty(user.Fullname) ? user.Name : user.Fullname;
                postPromptResult.authenticationInfo.authenticatedUserInfo.fullyQualifiedUserName = string.IsNullOrEmpty(user.Fullname) ? user.Name : user.Fullname;



                postPromptResult.authenticationInfo.userPreferences = new OXPd.Domain.Security.UserPreferences();

                // The panel language follows the user's stored language, not the languageCode
                // passed in.
                postPromptResult.authenticationInfo.userPreferences.languageCode = Core.Hp.HpTools.GetLanguageCodeFromLang(user.Language);

                postPromptResult.resultCode = PostPromptResultCode.Succeeded;

                return postPromptResult;
            }
            catch (Exception e)
            {
                // Even on failure, returns a Canceled result carrying the exception message.
                // Resetting LastPage is best effort and its own errors are ignored; null is
                // returned only if building this result fails.
                try
                {
                    PostPromptResult postPromptResult = new PostPromptResult();
                    postPromptResult.failureMessage = ApplicationInfo.Product.DisplayName + " - " + string.Format(Text.GetText("hp.login.error"), e.Message);
                    postPromptResult.resultCode = PostPromptResultCode.Canceled;

                    try
                    {
                        var device = DataBase.DeviceFactory.FindByIpOrResolvedIp(serverContextId);
                        device.HpOrNull.LastPage = HpPage.UNKNOWN;
                    }
                    catch (Exception) { }
                    EventLogger.Error("hp.login.error", new string[] { serverContextId, postPromptResult.failureMessage });
                    return postPromptResult;
                }
                catch (Exception ex)
                {
                    Log.Logger.General().Error(serverContextId, ex);
                    return null;
                }
            }
        }

        public PrePromptResult GetPrePromptResult(string authenticationContextId, string languageCode, string serverContextId)
        {
            try
            {
                Log.Logger.General().Info(serverContextId, "GetPrePromptResult for " + authenticationContextId);

                OXPd.Service.AuthenticationAgent.PrePromptResult prePromptResult = new OXPd.Service.AuthenticationAgent.PrePromptResult();
                // Reports success unconditionally; all device and session checks happen in
                // GetPostPromptResult.
                prePromptResult.resultCode = PrePromptResultCode.Succeeded;

                return prePromptResult;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return null;
            }
        }

        public void SignOutNotification(string authenticationContextId, string serverContextId)
        {
            IDevice device = null;
            try
            {
                Log.Logger.General().Info(serverContextId, "SignOutNotfication for " + authenticationContextId);

                device = DataBase.DeviceFactory.FindByIpOrResolvedIp(serverContextId);
                if (device == null)
                {
                    Log.Logger.General().Error(serverContextId, "Can't find device by ip");
                    return;
                }

                // LastPage is reset before the session lookup, so it is reset even when no OK
                // session exists and no logout follows.
                device.HpOrNull.LastPage = HpPage.UNKNOWN;

                var session = DataBase.EbxSessionFactory.FindSession(device, EbxSessionStatus.OK);
                if (session == null)
                {
                    Log.Logger.General().Error(device.IpAddress, "Can't find session for device");
                    return;
                }

                // Logout runs only for a device with an OK session; a missing device or session is
                // logged and ignored.
                Core.Hp.HpLoginLogout.Logout(device, HpLogoutCaller.SignoutNotification, "SignOutNotification");
            }
            catch (Exception ex)
            {
                Log.Logger.General().Error(serverContextId, ex);
            }
        }
    }
}
