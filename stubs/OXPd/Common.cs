// Stand-in for the OXPd SDK's common types (OXPd.Common) that the tree's copy of the SDK lacks.
// Written from the callers in 014, 001 and 003: only the members they use.
namespace OXPd.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/common/2010/04/14")]
    public class NetworkCredentials
    {
        public string userName { get; set; }
        public string password { get; set; }
        public string domain { get; set; }
    }

    /// <summary>An address the device calls back (or fetches), with the binding it uses there.</summary>
    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/common/2010/04/14")]
    [XmlInclude(typeof(WebResourceWithTimeout))]
    [XmlInclude(typeof(WebResourceWithTimeoutAndRetry))]
    public class WebResource
    {
        public Binding binding { get; set; }
        public string uri { get; set; }
        public NetworkCredentials networkCredentials { get; set; }

        public override string ToString()
        {
            var builder = new OXPdStringBuilder(this.binding, "binding");
            builder.Add(this.uri, "uri");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/common/2010/04/14")]
    [XmlInclude(typeof(WebResourceWithTimeoutAndRetry))]
    public class WebResourceWithTimeout : WebResource
    {
        public ushort connectionTimeout { get; set; }
        public ushort responseTimeout { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/common/2010/04/14")]
    public class WebResourceWithTimeoutAndRetry : WebResourceWithTimeout
    {
        public ushort maxConsecutiveRetries { get; set; }
        public ushort retryInterval { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/common/2010/04/14")]
    public class BrowserTargetCommon
    {
        public string initialPostQueryFormatString { get; set; }
        public WebResource webApplication { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/common/2010/04/14")]
    public class LocalizedString
    {
        public string code { get; set; }
        public string value { get; set; }

        public override string ToString()
        {
            var builder = new OXPdStringBuilder(this.code, "code");
            builder.Add(this.value, "value");
            return builder.ToString();
        }
    }

    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/common/2010/04/14")]
    public class KeyValuePair
    {
        public string key { get; set; }
        public string valueString { get; set; }

        public override string ToString()
        {
            var builder = new OXPdStringBuilder(this.key, "key");
            builder.Add(this.valueString, "valueString");
            return builder.ToString();
        }
    }

    /// <summary>Free XML content (statistics payloads, test configuration).</summary>
    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/common/2010/04/14")]
    public class XMLElementContainer
    {
        [XmlAnyElement]
        public XmlElement[] Any { get; set; }
    }

    /// <summary>
    /// Builds the "[name=value, name=value]" text the SDK types return from ToString(); a list is
    /// written as "name={[0]=value, [1]=value}" (or "name={value, value}" without indexes).
    /// </summary>
    public class OXPdStringBuilder
    {
        private readonly List<string> parts = new List<string>();

        public OXPdStringBuilder()
        {
        }

        public OXPdStringBuilder(object value, string name)
        {
            Add(value, name);
        }

        public OXPdStringBuilder Add(object value, string name)
        {
            parts.Add(name + "=" + Format(value));
            return this;
        }

        public OXPdStringBuilder AddList<T>(T[] list, string name, bool withIndex = true)
        {
            if (list == null)
            {
                parts.Add(name + "=null");
                return this;
            }
            var items = new List<string>();
            for (int i = 0; i < list.Length; i++)
                items.Add(withIndex ? "[" + i + "]=" + Format(list[i]) : Format(list[i]));
            parts.Add(name + "={" + string.Join(", ", items) + "}");
            return this;
        }

        private static string Format(object value)
        {
            if (value == null)
                return "null";
            if (value is byte[])
                return "byte[" + ((byte[])value).Length + "]";
            if (value is XmlElement)
                return ((XmlElement)value).OuterXml;
            if (value is IEnumerable && !(value is string))
            {
                var items = new List<string>();
                foreach (object item in (IEnumerable)value)
                    items.Add(Format(item));
                return "{" + string.Join(", ", items) + "}";
            }
            return value.ToString();
        }

        public override string ToString()
        {
            return "[" + string.Join(", ", parts) + "]";
        }
    }
}
