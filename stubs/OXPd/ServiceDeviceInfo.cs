// Stand-in for the OXPd SDK's device information service types that 014's copy of the SDK lacks: data types, messages and
// contracts written from the callers in 014, 001 and 003 (only the members they use).
namespace OXPd.Service.DeviceInfo
{
    using System;
    using System.ServiceModel;
    using System.Xml.Serialization;

    internal static class XmlNamespace
    {
        internal const string Uri = "http://www.hp.com/schemas/imaging/OXPd/service/deviceinfo/2013/03/01";
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class ManufacturerInfo
    {
        public string manufacturer { get; set; }
        public string modelName { get; set; }
        public string deviceSerialNumber { get; set; }
        public string firmwareVersion { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.manufacturer, "manufacturer");
            builder.Add(this.modelName, "modelName");
            builder.Add(this.deviceSerialNumber, "deviceSerialNumber");
            builder.Add(this.firmwareVersion, "firmwareVersion");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class CustomerInfo
    {
        public string deviceName { get; set; }
        public string deviceLocation { get; set; }
        public string assetNumber { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.deviceName, "deviceName");
            builder.Add(this.deviceLocation, "deviceLocation");
            builder.Add(this.assetNumber, "assetNumber");
            return builder.ToString();
        }
    }
}
