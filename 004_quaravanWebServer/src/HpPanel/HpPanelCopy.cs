/*
 * Handles the web panel's copy requests: one method starts a copy job on the device and the other
 * cancels the session's copy jobs. Both get the method name, session, device and user from the
 * request through HpPanelTools.ParseRequest. Both reply with a success or error JSON object. Any
 * exception is logged and turned into an error reply.
 */
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.DB.HpJob;
using quaravan.Core.Hp;
using quaravan.WebServer.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using Newtonsoft.Json.Linq;
using System;

namespace quaravan.WebServer.HpPanel
{

    internal sealed class HpPanelCopy
    {
        public JObject StartCopyJob(WebRequest request)
        {
            // Declared outside the try so the catch can log it; it stays null if ParseRequest
            // throws before assigning it.
            string Method = null;

            try
            {
                HpPanelTools.ParseRequest(request, out Method, out IEbxSession Session, out IDevice Device, out IUser User);

                // The balance check runs only when money mode is on for this device and user, and
                // a failed check returns its message before the license is checked.
                if (Core.Hp.HpTools.IsMoneyModeEnabled(Device, User))
                {
                    if (!HpPanelTools.CheckBalanceBeforeStart(Session, Device, out string ErrorMessage))
                    {
                        return WebTools.CreateErrorJson(ErrorMessage);
                    }
                }

                string CopyOptions = request.GetParam("copyOptions");
                // Copy options go on as the raw request string; without a license or trial no job
                // starts and the no-license text, formatted with the method name, is returned.
                if (Device.IsLicensedOrTrial())
                {
                    new HpConnector(Device).CopyStart(Session, CopyOptions);
                }
                else
                {
                    Logger.General().Error(Method, "no license");
                    return WebTools.CreateErrorJson(string.Format(Text.GetTextEwb("hp.general.no_license"), Method));
                }
                return WebTools.CreateSuccessJson("ok");
            }
            catch (Exception E)
            {
                Logger.General().Error(Method, E);
                return WebTools.CreateErrorJson(Text.GetTextEwb("hp.panel.error") + ":\n" + E.Message);
            }
        }

        public JObject CancelCopyJob(WebRequest request)
        {
            string Method = null;

            try
            {
                HpPanelTools.ParseRequest(request, out Method, out IEbxSession Session2, out IDevice Device, out IUser User);
                IEbxSession Session = Session2;

                // Every copy job found for this session is stopped and then removed; if one cancel
                // throws, the remaining jobs are left and the error reply is returned.
                foreach (IHpJob Job in HpJobFactory.FindBySession(Session, HpJobType.COPY))
                {
                    HpJobStopper.CancelCopyJob(Session, Job);
                    HpJobFactory.RemoveHpJob(Job);
                }
                return WebTools.CreateSuccessJson("ok");
            }
            catch (Exception E)
            {
                Logger.General().Error(Method, E);
                return WebTools.CreateErrorJson(Text.GetTextEwb("hp.panel.error") + ":\n" + E.Message);
            }
        }
    }
}
