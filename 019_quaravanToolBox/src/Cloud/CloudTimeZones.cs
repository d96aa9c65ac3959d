using System;
using System.Collections.Generic;
using System.Linq;

namespace quaravan.ToolBox.Cloud
{
    /// <summary>
    /// The time zones a cloud host can be set to, under the Windows ids the product stores
    /// ("W. Europe Standard Time"). A host running in UTC is switched to the tenant's zone by
    /// SetCloudTimeZone. Where the system knows only IANA ids (Mono on Linux) the table maps them.
    /// </summary>
    public static class CloudTimeZones
    {
        private static readonly Dictionary<string, string> WindowsToIana = new Dictionary<string, string>
        {
            { "UTC", "Etc/UTC" },
            { "GMT Standard Time", "Europe/London" },
            { "Greenwich Standard Time", "Atlantic/Reykjavik" },
            { "W. Europe Standard Time", "Europe/Berlin" },
            { "Central Europe Standard Time", "Europe/Budapest" },
            { "Romance Standard Time", "Europe/Paris" },
            { "Central European Standard Time", "Europe/Warsaw" },
            { "E. Europe Standard Time", "Europe/Chisinau" },
            { "GTB Standard Time", "Europe/Bucharest" },
            { "FLE Standard Time", "Europe/Kiev" },
            { "Russian Standard Time", "Europe/Moscow" },
            { "Turkey Standard Time", "Europe/Istanbul" },
            { "Israel Standard Time", "Asia/Jerusalem" },
            { "South Africa Standard Time", "Africa/Johannesburg" },
            { "Arabian Standard Time", "Asia/Dubai" },
            { "India Standard Time", "Asia/Kolkata" },
            { "China Standard Time", "Asia/Shanghai" },
            { "Singapore Standard Time", "Asia/Singapore" },
            { "Tokyo Standard Time", "Asia/Tokyo" },
            { "Korea Standard Time", "Asia/Seoul" },
            { "AUS Eastern Standard Time", "Australia/Sydney" },
            { "W. Australia Standard Time", "Australia/Perth" },
            { "New Zealand Standard Time", "Pacific/Auckland" },
            { "Azores Standard Time", "Atlantic/Azores" },
            { "E. South America Standard Time", "America/Sao_Paulo" },
            { "Argentina Standard Time", "America/Argentina/Buenos_Aires" },
            { "Atlantic Standard Time", "America/Halifax" },
            { "Eastern Standard Time", "America/New_York" },
            { "Central Standard Time", "America/Chicago" },
            { "Mountain Standard Time", "America/Denver" },
            { "US Mountain Standard Time", "America/Phoenix" },
            { "Pacific Standard Time", "America/Los_Angeles" },
            { "Alaskan Standard Time", "America/Anchorage" },
            { "Hawaiian Standard Time", "Pacific/Honolulu" },
            { "Central Standard Time (Mexico)", "America/Mexico_City" },
        };

        /// <summary>
        /// Makes the given zone the local zone of this process.
        /// </summary>
        public static void SetCloudTimeZone(string id)
        {
            var zone = Find(id);
            if (zone == null)
            {
                throw new TimeZoneNotFoundException("Unknown time zone '" + id + "'");
            }
            string iana;
            Environment.SetEnvironmentVariable("TZ", WindowsToIana.TryGetValue(id, out iana) ? iana : zone.Id);
            TimeZoneInfo.ClearCachedData();
        }

        /// <summary>
        /// "(UTC+01:00) W. Europe Standard Time" for a known id; the id itself otherwise.
        /// </summary>
        public static string GetTimeZoneName(string id)
        {
            var zone = Find(id);
            if (zone == null)
            {
                return id;
            }
            var offset = zone.BaseUtcOffset;
            return string.Format("(UTC{0}{1:hh\\:mm}) {2}", offset < TimeSpan.Zero ? "-" : "+", offset, id);
        }

        /// <summary>
        /// Every offered zone: id to display name, ordered by offset.
        /// </summary>
        public static Dictionary<string, string> GetAllTimeZones()
        {
            return WindowsToIana.Keys.Where(id => Find(id) != null)
                .OrderBy(id => Find(id).BaseUtcOffset).ThenBy(id => id)
                .ToDictionary(id => id, GetTimeZoneName);
        }

        private static TimeZoneInfo Find(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            string iana;
            foreach (var candidate in WindowsToIana.TryGetValue(id, out iana) ? new[] { id, iana } : new[] { id })
            {
                try
                {
                    return TimeZoneInfo.FindSystemTimeZoneById(candidate);
                }
                catch (Exception)
                {
                    // Not known under this id: try the next.
                }
            }
            return null;
        }
    }
}
