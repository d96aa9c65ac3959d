/*
 * Ajax handlers that answer management selection boxes by turning request arguments into one JSON
 * page of choices. Most of them pass the arguments to a database factory, either as a map or
 * wrapped in SelectionBoxParameters. The paper format, security group and Azure AD group handlers
 * page the results themselves. Each reads skip and limit with the same clamping, filters by a
 * search pattern, skips blocked oids, and returns entries together with skipEntries,
 * entriesPerPage and maxEntries. The class keeps no state of its own; only the help-box toggle
 * writes configuration.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Imaging;

using quaravan.Core.Auth;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.Core.Web;
using quaravan.Core.App.SecurityGroups;

using quaravan.ToolBox.Misc;

using quaravan.WebServer.Misc;
using quaravan.WebServer.Web;
using quaravan.WebServer.Web.Session;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Html;
using quaravan.WebServer.Html.Templates;
using quaravan.WebServer.Management;



using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace quaravan.WebServer.Management.Ajax
{
    /// <summary>
    /// Holds no fields, so any instance can serve any request, and the handlers do not depend on
    /// being called in a set order.
    /// </summary>
    sealed class AjaxGeneral
    {
        internal AjaxGeneral()
        {
        }

        internal JObject GeneralGetUsersForSelection(WebRequestArguments args)
        {
            return DataBase.UserFactory.GetUsersForSelectionBox(args.ToMap());
        }

        internal JObject GeneralGetDepartmentsForSelection(WebRequestArguments args)
        {
            return DataBase.DepartmentFactory.GetDepartmentsForSelectionBox(args.ToMap());
        }

        internal JObject GeneralGetDevicesForSelection(WebRequestArguments args)
        {
            // The device page is the object returned. Direct queues from a second query are
            // appended to its entries array, so the paging fields are only those the device query
            // produced.
            JObject devices = DataBase.DeviceFactory.GetDevicesForSelectionBox(new SelectionBoxParameters(args));
            JArray queues = DataBase.QueueFactory.GetDirectQueuesForSelectionBox(new SelectionBoxParameters(args));
            // The cast needs "entries" to be a JArray; any other token type throws
            // InvalidCastException.
            JArray entries = (JArray)devices["entries"];
            foreach (JObject queue in queues)
            {
                entries.Add(queue);
            }
            return devices;
        }

        internal JObject GeneralGetProjectsForSelection(WebRequestArguments args)
        {
            return DataBase.ProjectFactory.GetProjectsForSelectionBox(new SelectionBoxParameters(args));
        }

        internal JObject GeneralGetFormatsForSelection(WebRequestArguments args)
        {
            int skip = 0;
            // TryParse leaves 0 when the value is missing or not a number, so "abc" gives skip 0;
            // negative values are also raised to 0.
            Int32.TryParse(args.GetStringValue("skip"), out skip);
            if (skip < 0)
            {
                skip = 0;
            }
            int limit = 0;
            Int32.TryParse(args.GetStringValue("limit"), out limit);
            // A missing, zero or negative limit becomes 10, so a page is never empty because of a
            // bad limit.
            if (limit <= 0)
            {
                limit = 10;
            }
            string pattern = args.GetStringValue("pattern");
            List<string> blockedOids = args.GetStringList("blockedOids");
            // Every matching format is collected before paging. With 25 matches, skip 20 and limit
            // 10, five entries come back and maxEntries is 25.
            List<PaperFormat> formats = GetAllPaperFormatsForManagement(blockedOids, pattern);

            string unknownFormat = Text.GetText("general.unknown");
            // The oid is always the enum name. Only the display name of PaperFormat.Unknown is
            // replaced by the localized "general.unknown" text.
            JArray entries = new JArray(formats.Skip(skip).Take(limit).ToList().ConvertAll(format => new JObject { { "oid", format.ToString() }, { "name", format == PaperFormat.Unknown ? unknownFormat : format.ToString() } }));
            long maxEntries = formats.Count;
            return new JObject { { "entries", entries }, { "skipEntries", skip }, { "entriesPerPage", limit }, { "maxEntries", maxEntries } };
        }

        /// <summary>
        /// Builds the full filtered list that GeneralGetFormatsForSelection later pages. Blocked
        /// names that EnumUtil.Parse rejects are dropped by the empty catch, so one bad name does
        /// not fail the request. Results follow the order of Enum.GetValues.
        /// </summary>
        private List<PaperFormat> GetAllPaperFormatsForManagement(List<string> blockedFormatNames, string searchPattern)
        {
            List<PaperFormat> blockedFormats = new List<PaperFormat>();
            foreach (var blockedFormat in blockedFormatNames)
            {
                try
                {
                    blockedFormats.Add(EnumUtil.Parse<PaperFormat>(blockedFormat));
                }
                catch
                {

                }
            }
            List<PaperFormat> toReturn = new List<PaperFormat>();
            foreach (PaperFormat format in Enum.GetValues(typeof(PaperFormat)))
            {
                if (true == blockedFormats.Contains(format))
                {
                    continue;
                }
                // Case-insensitive substring match on the enum name; a null pattern makes IndexOf
                // throw.
                if (true == format.ToString().IndexOf(searchPattern, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    toReturn.Add(format);
                }
            }
            return toReturn;
        }

        internal JObject GeneralGetSecurityGroupsForSelection(WebRequestArguments args)
        {
            int skip = 0;
            Int32.TryParse(args.GetStringValue("skip"), out skip);
            if (skip < 0)
            {
                skip = 0;
            }
            int limit = 0;
            Int32.TryParse(args.GetStringValue("limit"), out limit);
            if (limit <= 0)
            {
                limit = 10;
            }
            string pattern = args.GetStringValue("pattern");
            // Blocked oids are parsed into DomainGuid values before being compared with groups.
            List<DomainGuid> blockedOids = DomainGuid.Parse(args.GetStringList("blockedOids"));
            var activeDirectoryGroups = new ActiveDirectoryGroups();
            // ActiveDirectoryGroups does the skipping and limiting itself. The count on the next
            // line is a separate query with the same blocked list and pattern, so maxEntries is
            // the total before paging.
            JArray entries = new JArray(activeDirectoryGroups.GetAllGroupsForManagement(blockedOids, pattern, skip, limit).ToList().ConvertAll(group => new JObject { { "oid", group.DomainGuid.ToString() }, { "name", group.Name }, { "fullname", group.LongName } }));
            long maxEntries = activeDirectoryGroups.GetCountForManagement(blockedOids, pattern);
            return new JObject { { "entries", entries }, { "skipEntries", skip }, { "entriesPerPage", limit }, { "maxEntries", maxEntries } };
        }

        /// <summary>
        /// Gathers groups from every Azure AD domain that does not use self-enrollment, then pages
        /// the combined list in memory. All groups of each such domain are fetched on every
        /// request.
        /// </summary>
        internal JObject GeneralGetEntraIdGroupdForSelection(WebRequestArguments args)
        {
            int skip = 0;
            Int32.TryParse(args.GetStringValue("skip"), out skip);
            if (skip < 0)
            {
                skip = 0;
            }
            int limit = 0;
            Int32.TryParse(args.GetStringValue("limit"), out limit);
            if (limit <= 0)
            {
                limit = 10;
            }
            string pattern = args.GetStringValue("pattern");
            List<String> blockedOids = args.GetStringList("blockedOids");
            JArray entries = new JArray();
            long count = 0;

            foreach (IDomain domain in DataBase.DomainFactory.GetAll())
            {
                if (domain.Type != DomainType.AzureAd || domain.AzureAd.SelfEnrollment)
                {
                    continue;
                }

                foreach (AzureAdAuthentication.AzureAdGroup group in AzureAdAuthentication.GetAllGroups(domain))
                {
                    // Blocked oids are compared with the bare ObjectId, not with the composed oid
                    // this method returns.
                    if (true == blockedOids.Contains(group.ObjectId))
                    {
                        continue;
                    }
                    if (true == group.DisplayName.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        count++;
                        // The returned oid joins the group ObjectId, the domain oid and the
                        // display name with "@", so the receiver gets the domain and name along
                        // with the group id.
                        entries.Add(new JObject {
                            {"oid", group.ObjectId + "@" + domain.Oid + "@" + group.DisplayName},
                            {"name", group.DisplayName},
                            {"fullname", group.DisplayName + "@" + group.Domain.Name}});
                    }
                }
            }
            // Paging runs after every domain has been read, and count is the total before paging.
            // With three domains of four matches each, skip 10 and limit 10 give two entries and
            // maxEntries 12.
            entries = new JArray(entries.Skip(skip).Take(limit));
            return new JObject { { "entries", entries }, { "skipEntries", skip }, { "entriesPerPage", limit }, { "maxEntries", count } };
        }

        internal JObject GeneralGetQueuesForSelection(WebRequestArguments args)
        {
            return DataBase.QueueFactory.GetQueuesForSelectionBox(new SelectionBoxParameters(args));
        }

        internal JObject GeneralGetVirtualQueuesForSelection(WebRequestArguments args)
        {
            return DataBase.QueueFactory.GetVirtualQueuesForSelectionBox(new SelectionBoxParameters(args));
        }

        internal JObject GeneralGetVirtualQueuesForUploadSelection(WebRequestArguments args)
        {
            // The monitor is looked up by the local host IP. If none is found, a null oid is
            // passed on through the null-conditional operator.
            IMonitor monitor = DataBase.MonitorFactory.FindByIP(DataBase.MonitorFactory.LocalHostIp);
            return DataBase.QueueFactory.GetVirtualQueuesForUploadSelectionBox(new SelectionBoxParameters(args), monitor?.Oid);
        }

        internal JObject GeneralGetVirtualQueuesForChromeSelection(WebRequestArguments args)
        {
            IMonitor monitor = DataBase.MonitorFactory.FindByIP(DataBase.MonitorFactory.LocalHostIp);
            return DataBase.QueueFactory.GetVirtualQueuesForChromeSelectionBox(new SelectionBoxParameters(args), monitor?.Oid);
        }

        internal JObject GeneralGetIppQueuesForSelection(WebRequestArguments args)
        {
            return DataBase.QueueFactory.GetIppQueuesForSelectionBox(new SelectionBoxParameters(args));
        }

        internal JObject GeneralGetTemporaryInstantPrintDevicesForSelection(WebRequestArguments args)
        {
            return DataBase.DeviceFactory.GetTemporaryInstantPrintDevicesForSelectionBox(new SelectionBoxParameters(args));
        }

        internal JObject GeneralGetTemporaryInstantPrintQueuesForSelection(WebRequestArguments args)
        {
            // All queues minus those available for instant print gives the queues to exclude,
            // whose oids are joined with commas into blockedOids.
            var instantPrintQueueOids = DataBase.QueueFactory.GetAllInstantPrintAvailable().Select(q => q.Oid);
            var nonInstantPrintQueueOids = DataBase.QueueFactory.GetAll().Select(q => q.Oid).Except(instantPrintQueueOids);
            WebRequestArguments preparedArgs = new WebRequestArguments();
            preparedArgs.Add("blockedOids", String.Join(",", nonInstantPrintQueueOids.Select(oid => oid.ToString())));
            // overWriteOld replaces any blockedOids the caller sent, and it changes the caller's
            // args object itself.
            args.Add(preparedArgs, overWriteOld: true);
            // SelectionBoxParameters is created only after args has been changed, so it reads the
            // replaced blockedOids.
            return DataBase.QueueFactory.GetTemporaryInstantPrintQueuesForSelectionBox(new SelectionBoxParameters(args));
        }

        internal JObject GeneralGetEbxAndVirtualQueuesForSelection(WebRequestArguments args)
        {
            return DataBase.QueueFactory.GetEbxAndVirtualQueuesForSelectionBox(new SelectionBoxParameters(args));
        }

        internal JObject GeneralGetWindowsQueuesForSelection(WebRequestArguments args)
        {
            return DataBase.QueueFactory.GetWindowsQueuesForSelectionBox(new SelectionBoxParameters(args));
        }

        internal JObject GeneralToggleHelpBox(WebRequestArguments args)
        {
            // Both help-box flags take the same "value", and a missing value switches both off. So
            // "on" reports that value: when either flag is true, both are.
            Config.ShowHelpBox = args.GetBool("value", false);
            Config.ShowHelpBox40 = args.GetBool("value", false);
            return new JObject { { "on", Config.ShowHelpBox || Config.ShowHelpBox40} };
        }
    }
}
