/*
 * Turns an Ewb2 page request into a response body. GetHtmlForPage looks up the device from the
 * request and swaps the requested page for APP_OUTDATED when the device's app version check fails,
 * unless config says to ignore it. It then lowercases the page name, using SELECT when it is
 * empty, and hands it to the matching page builder, which fills response.Message. Start and end
 * are logged with elapsed time. Ewb2HtmlPage gives the HtmlPage base its directories and a
 * permission set of one entry.
 */
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Html;
using quaravan.WebServer.Html.Permissions;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Session;
using System;
using System.Diagnostics;

namespace quaravan.WebServer.Ewb2
{
    class Ewb2HtmlRouter : HtmlRouterBase
    {
        /// <summary>
        /// Built once in the constructor and handed out by the HtmlPage property.
        /// </summary>
        private Ewb2HtmlPage html;
        private Lang language;

        /// <summary>
        /// The switch compares against the lowercased page name, so these values must stay
        /// lowercase or they can never match.
        /// </summary>
        public const string SELECT = "select";
        public const string PRINT_SELECT = "print_select";
        public const string PROJECT_SELECT = "project_select";
        public const string CARD_ASSIGN = "card_assign";
        public const string CARD_ASSIGN_AFTER_LOGIN = "card_assign_after_login";
        public const string DELETE_PAUSED = "delete_paused";
        public const string LOGOUT_AFTER = "logout_after";
        public const string APP_OUTDATED = "app_outdated";

        public Ewb2HtmlRouter()
        {
            language = Core.App.Config.Language;
            html = new Ewb2HtmlPage(Core.App.Config.Language);
        }

        public override HtmlPage HtmlPage {
            get { return html; }
        }

        public override void GetHtmlForPage(string pageName, WebSessionBase session, Web.Request.WebRequest request, ref Web.WebResponse response)
        {
            // The device drives both the version check and the log identifier.
            var device = Ewb2Tools.GetDevice(request);

            string op = pageName;

            // query EB version, for supported features
            if (!Core.App.Config.IgnoreEbCloudAppVersionOnLogin &&
                !Core.DB.DataBase.DeviceFactory.CheckEbCloudAppVersion(device))
            {
                // This runs before the empty-name default, so an outdated app overrides any
                // requested page, including an empty one.
                op = APP_OUTDATED;
            }

            // A null or empty name falls back to SELECT; lowercasing makes, e.g., "Card_Assign"
            // route to CARD_ASSIGN.
            op = string.IsNullOrEmpty(op) ? SELECT : op;
            op = op.ToLower();

            bool doLogging = false;
            // The full response body is logged only for devices whose identifier is listed in
            // config.
            if (Core.App.Config.EwbLogging.Contains(device.UniqueIdentifier))
                doLogging = true;

            Stopwatch swPageGeneration = new Stopwatch();
            swPageGeneration.Start();
            // The same tick value is written on the START and DONE lines, so the two can be paired
            // in the log.
            var tic = DateTime.Now.Ticks;

            Logger.General().Info(device.UniqueIdentifier, $"op={op} START @{tic}");

            switch (op)
            {
                case SELECT:
                    response.Message = new Ewb.EwbSelect().GetPage(request);
                    break;
                case PRINT_SELECT:
                    response.Message = new Ewb.EwbPrintSelect().GetPage(request);
                    break;
                case PROJECT_SELECT:
                    response.Message = new Ewb.EwbProjectSelect().GetPage(request);
                    break;
                case CARD_ASSIGN:
                    response.Message = new Ewb.EwbCardAssign().GetPage(request);
                    break;
                case CARD_ASSIGN_AFTER_LOGIN:
                    response.Message = new Ewb.EwbCardAssignAfterLogin().GetPage(request);
                    break;
                case DELETE_PAUSED:
                    response.Message = new Ewb.EwbMessage().GetPageDeletePaused(request);
                    break;
                case APP_OUTDATED:
                    {
                        // The language comes from the request and hides the class field of the
                        // same name.
                        var language = Ewb.EwbTools.GetLanguage(request);
                        response.Message = new Ewb.EwbMessage().GetPage(
                            request,
                            Core.Misc.Text.GetText("ebx.panel.app_version.outdated", language),
                            "",
                            APP_OUTDATED,
                            false
                        );
                    }
                    break;
                // Unrecognized names get BadRequest with a plain text body instead of a page.
                default:
                    response.Status = Web.ResponseStatus.BadRequest;
                    response.Message = "Unknown request";
                    break;
            }

            if (doLogging)
                Logger.General().Info(device.UniqueIdentifier, $"response.Message={response.Message}");

            swPageGeneration.Stop();
            // This line is keyed by the remote address, while START is keyed by the device
            // identifier.
            Logger.General().Info(request.RemoteAddress, $"op={op} DONE in {swPageGeneration.ElapsedMilliseconds} ms @{tic}");
        }
    }

    class Ewb2HtmlPage: HtmlPage
    {
        public Ewb2HtmlPage(Lang language): base(language)
        {}

        internal override HtmlPermissionsBase HtmlPermissions {
            // A new permissions object is built on each access.
            get { return new Ewb2HtmlPermissions(); }
        }

        internal override string MainDirectory
        {
            get { return Core.App.Application.Ewb2Directory; }
        }

        /// <summary>
        /// This directory is written with a backslash separator.
        /// </summary>
        internal override string HtmlDirectory { get { return "html\\"; } }
    }

    public class Ewb2HtmlPermissions : HtmlPermissionsBase
    {
        public HtmlPermission Dummy { get; private set; }
        
        public Ewb2HtmlPermissions()
        {
            // The only permission this set contains.
            Dummy = new HtmlPermission("Dummy", true);
        }

        public override System.Collections.Generic.IEnumerable<HtmlPermission> GetAll()
        {
            // A new one-item list is returned on each call.
            return new System.Collections.Generic.List<HtmlPermission> { Dummy };
        }
    }    
}
