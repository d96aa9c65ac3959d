// Stand-in for the OXPd SDK's service discovery (OXPd.Domain.ServiceDiscovery) and the helper that
// reads a device's discovery document. Written from the callers in 014, 001 and 006.
namespace OXPd.Domain.ServiceDiscovery
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>One service a device offers: its type, revision and where it answers.</summary>
    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/servicediscovery/2010/04/14")]
    public class DiscoveredFeature
    {
        public string resourceType { get; set; }
        public string revision { get; set; }
        public string minorRevision { get; set; }
        /// <summary>An absolute URI, or a path (":port/path" allowed) taken relative to the device's host.</summary>
        public string resourceUri { get; set; }

        public override string ToString()
        {
            var builder = new OXPd.Common.OXPdStringBuilder(this.resourceType, "resourceType");
            builder.Add(this.revision, "revision");
            builder.Add(this.minorRevision, "minorRevision");
            builder.Add(this.resourceUri, "resourceUri");
            return builder.ToString();
        }
    }

    /// <summary>The services a device lists in its discovery document.</summary>
    [Serializable]
    [XmlType(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/servicediscovery/2010/04/14")]
    [XmlRoot(Namespace = "http://www.hp.com/schemas/imaging/OXPd/domain/servicediscovery/2010/04/14")]
    public class OXPdDiscoveryTree
    {
        public OXPdDiscoveryTree()
        {
            features = new List<DiscoveredFeature>();
        }

        [XmlArray("features")]
        [XmlArrayItem("feature")]
        public List<DiscoveredFeature> features { get; set; }

        /// <summary>The feature with exactly this type and revision, or null.</summary>
        public DiscoveredFeature GetDiscoveredFeatureByResourceTypeAndRevision(string resourceType, string revision)
        {
            foreach (DiscoveredFeature feature in features)
            {
                if (feature.resourceType == resourceType && feature.revision == revision)
                    return feature;
            }
            return null;
        }
    }

    public class ServiceNotFoundInDiscoveryTreeException : Exception
    {
        public ServiceNotFoundInDiscoveryTreeException(string resourceType, string revision)
            : base("Service " + resourceType + " (" + revision + ") not found in the discovery tree")
        {
            this.ResourceType = resourceType;
            this.Revision = revision;
        }

        public string ResourceType { get; private set; }
        public string Revision { get; private set; }
    }
}

namespace OXPd.Helpers
{
    using System.IO;
    using System.Net;
    using System.Xml.Serialization;
    using OXPd.Domain.ServiceDiscovery;

    /// <summary>Fetches a device's discovery document and turns it into an OXPdDiscoveryTree.</summary>
    public static class DiscoveryTreeTranslator
    {
        /// <summary>Where a device serves its discovery document.</summary>
        public const string DiscoveryPath = "/OXPd/discovery";

        /// <summary>
        /// Throws (WebException, InvalidOperationException) when the device cannot be read. The
        /// port is read unsigned, so ports above 32767 pass through a short.
        /// </summary>
        public static OXPdDiscoveryTree GetOXPdDiscoveryTree(string hostname, short port, bool ssl)
        {
            string url = (ssl ? "https://" : "http://") + hostname + ":" + (ushort)port + DiscoveryPath;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.Timeout = 30000;
            request.ReadWriteTimeout = 30000;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            {
                return FromStream(stream);
            }
        }

        public static OXPdDiscoveryTree FromStream(Stream stream)
        {
            return (OXPdDiscoveryTree)new XmlSerializer(typeof(OXPdDiscoveryTree)).Deserialize(stream);
        }
    }
}
