/*
 * Dispatches device-panel HTML requests by their op parameter to the page builder for that screen
 * and writes the page into the response passed in. Every request's start and duration are logged.
 * An empty op means the select page. The op is lower-cased before matching, so matching ignores
 * case. Clients whose mapped address is listed in Config.EwbLogging also have the full response
 * body logged.
 */
using quaravan.WebServer.Log;
using quaravan.WebServer.Web;
using quaravan.WebServer.Web.Request;
using System;
using System.Diagnostics;
using quaravan.Core.App;

namespace quaravan.WebServer.Ewb
{
    internal sealed class EwbHtmlRouter
    {
        /// <summary>
        /// Op values matched in GetResponse; since the op is lower-cased first, these must stay
        /// lower case to match.
        /// </summary>
        public const string SELECT = "select";
        public const string PRINT_SELECT = "print_select";
        public const string PROJECT_SELECT = "project_select";
        public const string CARD_ASSIGN = "card_assign";
        public const string CARD_ASSIGN_AFTER_LOGIN = "card_assign_after_login";
        public const string DELETE_PAUSED = "delete_paused";
        public const string LOGOUT_AFTER = "logout_after";

        /// <summary>
        /// Fills Message, and Status for an unknown op, on the given response and returns that same
        /// object.
        /// </summary>
        internal WebResponse GetResponse(WebRequest request, ref WebResponse response)
        {
            var ipAddressClient = request.RemoteAddress;
            ipAddressClient = EwbTools.GetIp(ipAddressClient);

            var op = request.GetParam("op");
            op = String.IsNullOrEmpty(op) ? SELECT : op;

            op = op.ToLower();

            bool debugModeEnabled = false;
            if (Config.EwbLogging.Contains(ipAddressClient))
            {
                debugModeEnabled = true;
            }

            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // The start tick value tags both the START and DONE log lines, so the two entries of
            // one request can be paired.
            long start = DateTime.Now.Ticks;

            Logger.General().Info(request.RemoteAddress, $"op={op} START @{start}");
            switch (op)
            {
                case SELECT: response.Message = new EwbSelect().GetPage(request); break;
                case PRINT_SELECT: response.Message = new EwbPrintSelect().GetPage(request); break;
                case PROJECT_SELECT: response.Message = new EwbProjectSelect().GetPage(request); break;
                case CARD_ASSIGN: response.Message = new EwbCardAssign().GetPage(request); break;
                case CARD_ASSIGN_AFTER_LOGIN: response.Message = new EwbCardAssignAfterLogin().GetPage(request); break;
                case DELETE_PAUSED: response.Message = new EwbMessage().GetPageDeletePaused(request); break;
                // Any op outside the cases above gets a BadRequest status with a fixed message.
                default:
                    response.Status = ResponseStatus.BadRequest;
                    response.Message = "Unknown request";
                    break;
            }

            if (debugModeEnabled)
            {
                Logger.General().Info(ipAddressClient, "response.Message=" + response.Message);
            }

            stopWatch.Stop();
            Logger.General().Info(request.RemoteAddress, $"op={op} DONE in {stopWatch.ElapsedMilliseconds} ms @{start}");

            return response;
        }
    }
}
