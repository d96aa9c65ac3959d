/*
 * Groups what is known about one device: its description, model, brand, readiness, status and
 * error strings, plus both counter sets.
 */
using System.Collections.Generic;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Util.Snmp {

    public sealed class TestSnmpData {

        public string DeviceDesc { get; set; }

        public string Model { get; set; }

        public SnmpDeviceBrand Brand { get; set; }

        public bool IsReady { get; set; }

        public string Status { get; set; }

        public List<string> StatusErrors { get; set; }

        /// <summary>
        /// FoundCounters is its own flag and is not derived from whether the counter properties
        /// below are set.
        /// </summary>
        public bool FoundCounters { get; set; }

        public SnmpCounter SnmpCounter { get; set; }

        public RawSnmpCounter RawSnmpCounter { get; set; }

    }
}
