/*
 * Handles the web panel's scan requests: one method starts a scan job on the device and the other
 * cancels all of the session's scan jobs. Starting follows the same order as copy: parse the
 * request, check the balance in money mode, check the license, then pass the scan type and options
 * to HpConnector. Replies are JSON success or error objects, and exceptions caught inside the try
 * are logged and reported.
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
    internal sealed class HpPanelScan
    {
        public JObject StartScanJob(WebRequest request)
        {
            // Stays null in the catch if ParseRequest throws before setting it.
            string Method = null;

            try
            {
                HpPanelTools.ParseRequest(request, out Method, out IEbxSession Session, out IDevice Device, out IUser User);

                // Money mode alone triggers the balance check, and a failed check returns its
                // message before anything is started.
                if (Core.Hp.HpTools.IsMoneyModeEnabled(Device, User))
                {
                    if (!HpPanelTools.CheckBalanceBeforeStart(Session, Device, out string ErrorMessage))
                    {
                        return WebTools.CreateErrorJson(ErrorMessage);
                    }
                }

                // Only the exact value "Email" selects the mail scan type; any other value,
                // including a different letter case, selects the network scan type.
                HpJobType JobType = (request.GetParam("scanType") == "Email") ? HpJobType.SCAN_4_MAIL : HpJobType.SCAN_4_NET;
                string ScanOptions = request.GetParam("scanOptions");
                // Without a license or trial no scan is started and the no-license text, formatted
                // with the method name, is returned.
                if (Device.IsLicensedOrTrial())
                {
                    new HpConnector(Device).ScanStart(Session, JobType, ScanOptions);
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

        public JObject CancelScanJob(WebRequest request)
        {
            string Method = null;

            // ParseRequest runs outside the try here, so an exception from it reaches the caller
            // instead of becoming an error JSON.
            HpPanelTools.ParseRequest(request, out Method, out IEbxSession Session2, out IDevice Device, out IUser User);
            IEbxSession Session = Session2;

            try
            {
                // Mail scans and network scans are looked up separately and each job is cancelled
                // and then removed; a throw in the first loop skips the second.
                foreach (IHpJob Job in HpJobFactory.FindBySession(Session2, HpJobType.SCAN_4_MAIL))
                {
                    HpJobStopper.CancelScanJob(Session, Job);
                    HpJobFactory.RemoveHpJob(Job);
                }

                foreach (IHpJob Job in HpJobFactory.FindBySession(Session2, HpJobType.SCAN_4_NET))
                {
                    HpJobStopper.CancelScanJob(Session, Job);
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
