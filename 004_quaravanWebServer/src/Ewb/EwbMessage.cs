/*
 * Builds complete HTML message pages for the EWB screens and, in one entry point, starts
 * background deletion of paused and suspended workflows before returning such a page. GetPage
 * joins the head section from GetHeader, a body holding the EwbHead bar, the headline, message and
 * hidden next-operation divs, an optional OK button and a startup script. GetPageDeletePaused
 * checks device and user first, then for each device resets single prints and may start a thread
 * that ends that device's workflows. It returns its confirmation page at once, without waiting for
 * those threads. Each call builds its string from scratch, so calls share no state.
 */
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Ewb2;
using quaravan.WebServer.Web.Request;
using System;
using System.Threading;
using Lang = quaravan.ToolBox.Misc.Lang;

namespace quaravan.WebServer.Ewb
{
    internal sealed class EwbMessage
    {
        /// <summary>
        /// Headline, message, nextOp and okButtonText are concatenated into the markup as they are,
        /// without encoding, so any markup they contain is rendered by the browser.
        /// </summary>
        public string GetPage(WebRequest request, string headline, string message, string nextOp, bool okButton = true, string okButtonText = null)
        {
            var lang = EwbTools.GetLanguage(request);

            var page = GetHeader(request) + "<body>" + new EwbHead().GetPage(request, false, true, false, true, false);

            page = page + "<div id='div_main'>";

            page = page + "   <div id='div_message_headline'>" + headline + "</div>";

            page = page + "   <div id='div_message'>" + message + "</div>";

            page = page + "   <div id='div_next_op' class='hidden'>" + nextOp + "</div>";

            if (okButton)
            {
                // A null or empty okButtonText falls back to the localized "ewb.ok" text on the
                // standard button. Any other text uses the wider button with its own id.
                if (!string.IsNullOrEmpty(okButtonText))
                {
                    page += "   <button id='btn_message_ok_300' class='button_300'>" + okButtonText + "</button>";
                }
                else
                {
                    page += "   <button id='btn_message_ok' class='button'>" + Text.GetTextEwb("ewb.ok", lang) + "</button>";
                }
            }

            page = page + "</div>";

            // Here isEB3 gets a null device, while GetHeader passes the device it resolved. The
            // EB3 branch runs both startup functions inline. The other branch defers them to
            // window.onload and wraps each in its own try, so a failure in onloadHead still lets
            // onloadMessage run. On an error it shows div_wait if present and reloads the page
            // after 1000 ms.
            if (EwbTools.isEB3(request, null))
            {
                page += "<script type='text/javascript' language='JavaScript'>onloadHead();onloadMessage();</script>";
            }
            else
            {
                page += "<script type='text/javascript' language='JavaScript'>";
                page += "window.onload = function () {";
                page += "  try { onloadHead(); } catch (e) {";
                page += "    if (document.getElementById('div_wait')) { document.getElementById('div_wait').style.display = 'block'; }";
                page += "    window.setTimeout( function() { window.location.reload(true);}, 1000);";
                page += "  };";
                page += "  try { onloadMessage(); } catch (e) {";
                page += "    if (document.getElementById('div_wait')) { document.getElementById('div_wait').style.display = 'block'; }";
                page += "    window.setTimeout( function() { window.location.reload(true);}, 1000);";
                page += "  };";
                page += "}";
                page += "</script>";
            }

            page += "</body></html>";

            return page;
        }

        public string GetPageDeletePaused(WebRequest request)
        {
            var lang = EwbTools.GetLanguage(request);

            // A non-empty result is an error page and is returned instead of the message page.
            // Only the user from the check is used below.
            var error = new EwbTools().CheckDeviceAndUser(request, out var device, out var user);
            if (error.Length > 0)
            {
                return error;
            }

            // Every device is processed, not only the one making the request. The user narrows the
            // resets and workflow lookups.
            foreach (var d in Core.DB.DataBase.DeviceFactory.GetAll())
            {
                // reset some "pausing" JOBs that could not reset their prints due to the error in EB2
                Core.DB.DataBase.JobFactory.ResetEwbSinglePrint(d, user, "EWB delete workflows");

                var workflows = Core.DB.DataBase.EbxWorkflowFactory.GetPausedAndSupspendedJobsForDevice(d, user);
                // A null or empty list starts no thread, so a device without paused or suspended
                // workflows costs only the reset and the lookup.
                if (workflows != null && workflows.Count > 0)
                {
                    // One thread is started per device that has workflows. Each thread captures
                    // its own d and workflows, because a C# foreach variable is fresh on every
                    // iteration. Failures are only logged and never reach the caller.
                    new Thread(() =>
                    {
                        try
                        {
                            var workflowIds = string.Empty;
                            foreach (var workflow in workflows)
                            {
                                // This builds a list for the log. For ids 12 and 15 it gives "12,
                                // 15, ", and the trailing separator is then cut to "12, 15".
                                workflowIds = workflowIds + workflow.WorkflowId + ", ";
                            }
                            if (workflowIds.EndsWith(", "))
                            {
                                workflowIds = workflowIds.Substring(0, workflowIds.Length - 2);
                            }

                            Logger.General().Info(d.UniqueIdentifier, "Start delete workflows " + workflowIds);
                            var op = Core.Solvimex.OutputManager.GetInstance(d, "EbwMessage");
                            foreach (var workflow in workflows)
                            {
                                // Each workflow has its own try, so one failing EndWorkflow does
                                // not stop the rest. The outer catch covers failures before the
                                // loop, such as getting the OutputManager instance.
                                try
                                {
                                    op.EndWorkflow(workflow, "EWB delete workflows");
                                }
                                catch (Exception e)
                                {
                                    Logger.General().Error(d.UniqueIdentifier, "Could not delete workflow: " + workflow.WorkflowId + " Exception:" + e);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.General().Error(d.UniqueIdentifier, "Error while deleting workflows. Exception: " + e);
                        }
                    }) { Name = ToolBox.Cloud.SmallBusiness.GetNameForThread() }.Start();
                }
            }
            // The confirmation is shown no matter how the background deletions turn out. okButton
            // is false, so this page has no button, and "select" goes into the hidden
            // next-operation div.
            return new EwbMessage().GetPage(request, Text.GetTextEwb("ewb.info", lang), Text.GetTextEwb("ewb.info.delete_workflows.ok", lang), "select", false, null);
        }

        /// <summary>
        /// Returns only the head section, up to "&lt;/head&gt;". GetPage appends "&lt;body&gt;" and
        /// the closing tags itself. When isEwb2 is true, the stylesheet links get the cloud address
        /// as a prefix; otherwise the prefix is empty and the paths are relative.
        /// </summary>
        private string GetHeader(WebRequest request)
        {
            Ewb2Tools.CheckForEwb2(request, out var isEwb2, out _, out var device);

            var domain = string.Empty;
            if (isEwb2)
            {
                domain = Ewb2Tools.GetCloudAddress();
            }

            var page = "";
            // Only the non-EWB2 page gets the XML declaration, the XHTML doctype and the opening
            // html element. The EWB2 page starts directly with head.
            if (!isEwb2)
            {
                page += "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";
                page += "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">";
                page += "<html xmlns=\"http://www.w3.org/1999/xhtml\">";
            }
            page += "  <head>";
            page += "    <meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" />";
            page += "    <title>" + ApplicationInfo.Product.Name + " " + quaravan.Core.App.Application.PackageVersion + "</title>";
            page += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + domain + "/ewb/css/global.css\" />";

            // Stylesheet order matters, because later sheets override earlier ones in the cascade.
            // The order is the global base, screen-size sheets, model sheets, then the message
            // base with its own screen-size and display-mode sheets.
            if (EwbTools.Has800x600Screen(request, device))
            {
                page += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + domain + "/ewb/css/global800x600.css\" />";
            }

            if (EwbTools.Has1024x600Screen(request, device))
            {
                page += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + domain + "/ewb/css/global1024x600.css\" />";
            }

            if (EwbTools.isEB3(request, device))
            {
                page += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + domain + "/ewb/css/global3.css\" />";
            }

            if (EwbTools.isEBN(request, device))
            {
                // The BRIGHT display mode selects the B sheet, and any other mode selects the N
                // sheet. The same choice is repeated for the message sheets below.
                if (device.EbnDisplayMode == ToolBox.Misc.EbnDisplayMode.BRIGHT)
                {
                    page += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + domain + "/ewb/css/globalB.css\" />";
                }
                else
                {
                    page += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + domain + "/ewb/css/globalN.css\" />";
                }
            }

            if (EwbTools.isEB4(request, device))
            {
                page += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + domain + "/ewb/css/global4.css\" />";
            }

            page += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + domain + "/ewb/css/message.css\" />";

            if (EwbTools.Has800x600Screen(request, device))
            {
                page += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + domain + "/ewb/css/message800x600.css\" />";
            }

            if (EwbTools.Has1024x600Screen(request, device))
            {
                page += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + domain + "/ewb/css/message1024x600.css\" />";
            }

            if (EwbTools.isEBN(request, device))
            {
                if (device.EbnDisplayMode == ToolBox.Misc.EbnDisplayMode.BRIGHT)
                {
                    page += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + domain + "/ewb/css/messageB.css\" />";
                }
                else
                {
                    page += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + domain + "/ewb/css/messageN.css\" />";
                }
            }

            // Exactly one core script is loaded, checked in order: EWB2, then EB3, then the
            // default. Script paths are always relative and never get the cloud prefix.
            if (isEwb2)
            {
                page += "    <script type=\"text/javascript\" src=\"/ewb/js/core_ewb2.js\"></script>";
            }
            else if (EwbTools.isEB3(request, device))
            {
                page += "    <script type=\"text/javascript\" src=\"/ewb/js/core_3.js\"></script>";
            }
            else
            {
                page += "    <script type=\"text/javascript\" src=\"/ewb/js/core.js\"></script>";
            }
            // head.js and message.js are always added after the chosen core script, whatever the
            // variant.
            page += "    <script type=\"text/javascript\" src=\"/ewb/js/head.js\"></script>";
            page += "    <script type=\"text/javascript\" src=\"/ewb/js/message.js\"></script>";

            page += "  </head>";

            return page;
        }
    }
}
