// Stand-in for the OXPd SDK's accessories service types that 014's copy of the SDK lacks: data types, messages and
// contracts written from the callers in 014, 001 and 003 (only the members they use).
namespace OXPd.Service.Accessories
{
    using System;
    using System.ServiceModel;
    using System.Xml.Serialization;

    internal static class XmlNamespace
    {
        internal const string Uri = "http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14";
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class Accessory
    {
        public ushort vendorId { get; set; }
        public ushort productId { get; set; }
        public string serialNumber { get; set; }
        public string manufacturer { get; set; }
        public string product { get; set; }
        public AccessoryClass accessoryClass { get; set; }
        public bool isOwned { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.vendorId, "vendorId");
            builder.Add(this.productId, "productId");
            builder.Add(this.serialNumber, "serialNumber");
            builder.Add(this.manufacturer, "manufacturer");
            builder.Add(this.product, "product");
            builder.Add(this.accessoryClass, "accessoryClass");
            builder.Add(this.isOwned, "isOwned");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class OwnedAccessoryRecord
    {
        public ushort vendorId { get; set; }
        public ushort productId { get; set; }
        public string serialNumber { get; set; }
        public string serverContextId { get; set; }
        public OXPd.Common.WebResourceWithTimeout callback { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.vendorId, "vendorId");
            builder.Add(this.productId, "productId");
            builder.Add(this.serialNumber, "serialNumber");
            builder.Add(this.serverContextId, "serverContextId");
            builder.Add(this.callback, "callback");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class SharedAccessoryRecord
    {
        public ushort vendorId { get; set; }
        public ushort productId { get; set; }
        public string serialNumber { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.vendorId, "vendorId");
            builder.Add(this.productId, "productId");
            builder.Add(this.serialNumber, "serialNumber");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class HidReport
    {
        public HidReportType reportType { get; set; }
        public byte reportId { get; set; }
        public byte[] data { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.reportType, "reportType");
            builder.Add(this.reportId, "reportId");
            builder.Add(this.data, "data");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class HidInfo
    {
        public ushort vendorId { get; set; }
        public ushort productId { get; set; }
        public ushort versionNumber { get; set; }
        public ushort inputReportLength { get; set; }
        public ushort outputReportLength { get; set; }
        public ushort featureReportLength { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.vendorId, "vendorId");
            builder.Add(this.productId, "productId");
            builder.Add(this.versionNumber, "versionNumber");
            builder.Add(this.inputReportLength, "inputReportLength");
            builder.Add(this.outputReportLength, "outputReportLength");
            builder.Add(this.featureReportLength, "featureReportLength");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class HidReportEventData
    {
        public string accessoryContextId { get; set; }
        public string serverContextId { get; set; }
        public uint ordinal { get; set; }
        public DateTime timestamp { get; set; }
        public HidReport[] reports { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.accessoryContextId, "accessoryContextId");
            builder.Add(this.serverContextId, "serverContextId");
            builder.Add(this.ordinal, "ordinal");
            builder.Add(this.timestamp, "timestamp");
            builder.AddList<HidReport>(this.reports, "reports");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public class OwnedAccessoryEventData
    {
        public string accessoryContextId { get; set; }
        public string serverContextId { get; set; }
        public OwnedAccessoryEventCode eventCode { get; set; }
        public ushort vendorId { get; set; }
        public ushort productId { get; set; }
        public string serialNumber { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder();
            builder.Add(this.accessoryContextId, "accessoryContextId");
            builder.Add(this.serverContextId, "serverContextId");
            builder.Add(this.eventCode, "eventCode");
            builder.Add(this.vendorId, "vendorId");
            builder.Add(this.productId, "productId");
            builder.Add(this.serialNumber, "serialNumber");
            return builder.ToString();
        }
    }
}
