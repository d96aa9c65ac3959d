/*
 * Reads a queue-to-device link from a JSON object: the constructor takes the queue and device OIDs
 * and a duration from fixed keys. Setting Duration also sets EndTime, so the end time is always
 * relative to the moment of assignment. Missing or unparsable values fall back to null, 0 or the
 * default date instead of throwing.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.DB;
using System;

namespace quaravan.Core.InstanPrint
{
    internal class InstantPrintQueueToDevice : IQueueDeviceRelation
    {
        public struct CodingKeys
        {
            internal const string QUEUE_ID = "queue_id";
            internal const string DEVICE_ID = "device_id";
            internal const string DURATION = "duration";
            internal const string END_TIME = "end_time";
        }

        private readonly JObject jObject;
        private long duration;

        public OID QueueId { get; set; }
        public OID DeviceId { get; set; }
        public long Duration
        {
            get { return duration; }
            set
            {
                duration = value;
                // EndTime is local now plus duration minutes, so a Duration of 30 set at 10:00
                // gives 10:30; setting Duration again recomputes it from the new moment.
                EndTime = DateTime.Now.AddMinutes(duration);
            }
        }
        public DateTime EndTime { get; set; }


        public InstantPrintQueueToDevice(JObject jObject)
        {
            this.jObject = jObject;
            QueueId = GetOidOrNull(CodingKeys.QUEUE_ID);
            DeviceId = GetOidOrNull(CodingKeys.DEVICE_ID);
            Duration = GetLong(CodingKeys.DURATION);
        }

        private OID GetOidOrNull(string key)
        {
            var jToken = jObject[key];
            if (jToken != null)
            {
                // A missing key gives null; a present value is handed to DataBase.Oid.Parse as
                // text.
                return DataBase.Oid.Parse(jToken.ToString());
            }
            return null;
        }

        private long GetLong(string key)
        {
            var jToken = jObject[key];
            if (jToken != null)
            {
                try
                {
                    // Commas are replaced by dots before parsing; any parse failure returns 0,
                    // just like a missing key.
                    return long.Parse(jToken.ToString().Replace(",", "."));
                }
                catch
                {
                    return 0;
                }
            }
            return 0;
        }

        private DateTime GetDateTime(string key)
        {
            var jToken = jObject[key];
            if (jToken != null)
            {
                try
                {
                    // A missing key or an unparsable value returns the default DateTime.
                    return DateTime.Parse(jToken.ToString());
                }
                catch
                {
                    return default;
                }
            }
            return default;
        }
    }
}
