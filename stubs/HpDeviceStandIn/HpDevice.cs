// Stand-in for an HP device on loopback (not a rebuilt device): serves the discovery document and
// the OXPd SOAP services the product configures and calls (authentication, authorization, quota,
// statistics, UI configuration, accessories, copy, scan, device info, test, certificates) with
// in-memory state, and IPP print on an HTTPS port (see IppServer.cs). DeviceDriver.cs plays the
// device side toward the product's agents.
namespace HpDeviceStandIn
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Threading;
    using System.Xml.Serialization;
    using OXPd.Domain.ServiceDiscovery;

    /// <summary>What the device holds: the records the product registered and its jobs.</summary>
    public class DeviceState
    {
        public readonly object Lock = new object();
        public string SerialNumber = "CNSTANDIN1";
        public string ModelName = "HP Color LaserJet MFP stand-in";
        public string Location = "loopback";
        public readonly List<OXPd.Service.Authentication.AuthenticationAgentRecord> AuthenticationAgents = new List<OXPd.Service.Authentication.AuthenticationAgentRecord>();
        public OXPd.Service.Authorization.ProxyConfiguration Authorization;
        public OXPd.Service.Quota.ProxyConfiguration Quota;
        public readonly List<OXPd.Service.Statistics.StatisticsAgentRecord> StatisticsAgents = new List<OXPd.Service.Statistics.StatisticsAgentRecord>();
        public readonly List<OXPd.Service.UIConfiguration.TopLevelButtonRecord> TopLevelButtons = new List<OXPd.Service.UIConfiguration.TopLevelButtonRecord>();
        public readonly List<OXPd.Service.Accessories.OwnedAccessoryRecord> OwnedAccessories = new List<OXPd.Service.Accessories.OwnedAccessoryRecord>();
        public readonly List<OXPd.Service.Accessories.SharedAccessoryRecord> SharedAccessories = new List<OXPd.Service.Accessories.SharedAccessoryRecord>();
        /// <summary>Accessory context id -> where the reader's HID reports go (set by HidStartReading).</summary>
        public readonly Dictionary<string, OXPd.Common.WebResourceWithTimeout> HidReading = new Dictionary<string, OXPd.Common.WebResourceWithTimeout>();
        public readonly HashSet<string> OpenedAccessories = new HashSet<string>();
        /// <summary>UI contexts reserved by the product: id -> the page shown.</summary>
        public readonly Dictionary<string, string> UiContexts = new Dictionary<string, string>();
        public string CurrentUiContextId;
        public int EndedUserSessions;
        public string AuthenticationContextId;
        public string DefaultApplication;
        public OXPd.Service.UIConfiguration.HomescreenMessage HomescreenMessage;
        public OXPd.Common.LocalizedString[] CustomMessage;
        public readonly List<byte[]> Certificates = new List<byte[]>();
        public readonly List<byte[]> RemoteAppCertificates = new List<byte[]>();
        public readonly Dictionary<string, OXPd.Service.Copy.CopyJobStatus> CopyJobs = new Dictionary<string, OXPd.Service.Copy.CopyJobStatus>();
        public readonly Dictionary<string, OXPd.Service.Scan.ScanJobStatus> ScanJobs = new Dictionary<string, OXPd.Service.Scan.ScanJobStatus>();
        public bool TestServiceEnabled;

        /// <summary>The device's own permissions (id, name); the registered buttons are listed after them.</summary>
        public static readonly string[][] Permissions = new string[][]
        {
            new[] { "1b7a3f0e-6c41-4f55-9d0a-8a2f6f3c0001", "Copy" },
            new[] { "1b7a3f0e-6c41-4f55-9d0a-8a2f6f3c0002", "Make a Color Copy" },
            new[] { "1b7a3f0e-6c41-4f55-9d0a-8a2f6f3c0003", "Email" },
            new[] { "1b7a3f0e-6c41-4f55-9d0a-8a2f6f3c0004", "Fax" },
            new[] { "1b7a3f0e-6c41-4f55-9d0a-8a2f6f3c0005", "Print in color" },
            new[] { "1b7a3f0e-6c41-4f55-9d0a-8a2f6f3c0006", "Job Log and Active Jobs" },
            new[] { "1b7a3f0e-6c41-4f55-9d0a-8a2f6f3c0007", "Settings" },
        };
    }

    /// <summary>
    /// One device on an address of this machine. Start() opens the discovery port, the SOAP
    /// services (one port, a path each) and the IPP port; Stop() closes them.
    /// </summary>
    public class HpDevice : IDisposable
    {
        public const string DeviceInfoRevision = "http://www.hp.com/schemas/imaging/OXPd/service/deviceinfo/2013/03/01";
        public const string StatisticsRevision = "http://www.hp.com/schemas/imaging/OXPd/service/statistics/2014/06/26";

        private readonly List<ServiceHost> hosts = new List<ServiceHost>();
        private TcpListener discoveryListener;
        private IppServer ippServer;

        public HpDevice(string ip, int discoveryPort, int servicePort, int ippsPort)
        {
            Ip = ip;
            DiscoveryPort = discoveryPort;
            ServicePort = servicePort;
            IppsPort = ippsPort;
            State = new DeviceState();
        }

        public string Ip { get; private set; }
        public int DiscoveryPort { get; private set; }
        public int ServicePort { get; private set; }
        public int IppsPort { get; private set; }
        public DeviceState State { get; private set; }
        public IppServer Ipp { get { return ippServer; } }

        /// <summary>A port nobody listens on now.</summary>
        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>SOAP 1.2 with WS-Addressing (August 2004) over HTTP, as the OXPd clients send it.</summary>
        public static CustomBinding CreateBinding()
        {
            TextMessageEncodingBindingElement encoding = new TextMessageEncodingBindingElement(MessageVersion.Soap12WSAddressingAugust2004, System.Text.Encoding.UTF8);
            encoding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            encoding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            HttpTransportBindingElement transport = new HttpTransportBindingElement();
            transport.AuthenticationScheme = AuthenticationSchemes.Anonymous;
            transport.MaxReceivedMessageSize = 16 * 1024 * 1024;
            transport.MaxBufferSize = 16 * 1024 * 1024;
            return new CustomBinding(encoding, transport);
        }

        private string ServiceUri(string name)
        {
            return "http://" + Ip + ":" + ServicePort + "/" + name;
        }

        /// <summary>The discovery document: every service this device offers and where.</summary>
        public OXPdDiscoveryTree DiscoveryTree()
        {
            OXPdDiscoveryTree tree = new OXPdDiscoveryTree();
            Action<string, string, string> add = (type, revision, uri) => tree.features.Add(new DiscoveredFeature { resourceType = type, revision = revision, resourceUri = uri });
            add("OXPd:Authentication", "http://www.hp.com/schemas/imaging/OXPd/service/authentication/2013/03/01", ServiceUri("Authentication"));
            add("OXPd:Authorization", "http://www.hp.com/schemas/imaging/OXPd/service/authorization/2013/03/01", ServiceUri("Authorization"));
            add("OXPd:Statistics", StatisticsRevision, ServiceUri("Statistics"));
            add("OXPd:Quota", "http://www.hp.com/schemas/imaging/OXPd/service/quota/2015/07/22", ServiceUri("Quota"));
            add("OXPd:UIConfiguration", "http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14", ServiceUri("UIConfiguration"));
            add("OXPd:Accessories", "http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14", ServiceUri("Accessories"));
            add("OXPd:Copy", "http://www.hp.com/schemas/imaging/OXPd/service/copy/2017/04/04", ServiceUri("Copy"));
            add("OXPd:Scan", "http://www.hp.com/schemas/imaging/OXPd/service/scan/2010/04/14", ServiceUri("Scan"));
            add("OXPd:DeviceInfo", DeviceInfoRevision, ServiceUri("DeviceInfo"));
            add("OXPd:Test", "http://www.hp.com/schemas/imaging/OXPd/service/test/2010/04/14", ServiceUri("Test"));
            add("OXPd:CertificateManagement", "http://www.hp.com/schemas/imaging/OXPd/service/certificatemanagement/2010/04/14", ServiceUri("CertificateManagement"));
            add("pwg:hpIPPPrint", "http://www.pwg.org/ipp/2.0", ":" + IppsPort + "/ipp/print");
            return tree;
        }

        public void Start()
        {
            // Each open host keeps pool threads waiting for requests; without spare threads the
            // pool grows slowly and the first requests wait for seconds.
            int workers, ports;
            ThreadPool.GetMinThreads(out workers, out ports);
            ThreadPool.SetMinThreads(Math.Max(workers, 64), Math.Max(ports, 64));
            Open<OXPd.Service.Authentication.IAuthenticationService>(new AuthenticationService(State), "Authentication");
            Open<OXPd.Service.Authorization.IAuthorizationService>(new AuthorizationService(State), "Authorization");
            Open<OXPd.Service.Statistics.IStatisticsService>(new StatisticsService(State), "Statistics");
            Open<OXPd.Service.Quota.IQuotaService>(new QuotaService(State), "Quota");
            Open<OXPd.Service.UIConfiguration.IUIConfigurationService>(new UIConfigurationService(State), "UIConfiguration");
            Open<OXPd.Service.Accessories.IAccessoriesService>(new AccessoriesService(State), "Accessories");
            Open<OXPd.Service.Copy.ICopyService>(new CopyService(State), "Copy");
            Open<OXPd.Service.Scan.IScanService>(new ScanService(State), "Scan");
            Open<OXPd.Service.DeviceInfo.IDeviceInfoService>(new DeviceInfoService(State), "DeviceInfo");
            Open<OXPd.Service.Test.ITestService>(new TestService(State), "Test");
            Open<OXPd.Service.CertificateManagement.ICertificateManagementService>(new CertificateManagementService(State), "CertificateManagement");

            discoveryListener = new TcpListener(IPAddress.Parse(Ip), DiscoveryPort);
            discoveryListener.Start();
            Thread discovery = new Thread(ServeDiscovery) { IsBackground = true, Name = "discovery " + DiscoveryPort };
            discovery.Start();

            ippServer = new IppServer(Ip, IppsPort);
            ippServer.Start();
        }

        private void Open<T>(object service, string name)
        {
            ServiceHost host = new ServiceHost(service, new Uri(ServiceUri(name)));
            host.AddServiceEndpoint(typeof(T), CreateBinding(), ServiceUri(name));
            host.Description.Behaviors.Find<System.ServiceModel.Description.ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
            hosts.Add(host);
        }

        /// <summary>Answers the discovery document's GET on its own thread, one connection after another.</summary>
        private void ServeDiscovery()
        {
            TcpListener listener = discoveryListener;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    using (client)
                    {
                        NetworkStream stream = client.GetStream();
                        stream.ReadTimeout = 10000;
                        StreamReader reader = new StreamReader(stream, System.Text.Encoding.ASCII);
                        string[] request = (reader.ReadLine() ?? string.Empty).Split(' ');
                        while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                        string status = "404 Not Found";
                        byte[] body = new byte[0];
                        if (request.Length > 1 && request[0] == "GET" && request[1] == OXPd.Helpers.DiscoveryTreeTranslator.DiscoveryPath)
                        {
                            MemoryStream xml = new MemoryStream();
                            new XmlSerializer(typeof(OXPdDiscoveryTree)).Serialize(xml, DiscoveryTree());
                            body = xml.ToArray();
                            status = "200 OK";
                        }
                        byte[] head = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/xml\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                        stream.Write(head, 0, head.Length);
                        stream.Write(body, 0, body.Length);
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("discovery: " + e.Message);
                }
            }
        }

        public void Stop()
        {
            foreach (ServiceHost host in hosts)
            {
                try { host.Close(TimeSpan.FromSeconds(2)); }
                catch (Exception) { host.Abort(); }
            }
            hosts.Clear();
            if (discoveryListener != null)
            {
                try { discoveryListener.Stop(); } catch (Exception) { }
                discoveryListener = null;
            }
            if (ippServer != null)
            {
                ippServer.Stop();
                ippServer = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>A one-way or request/reply call to a URI the product handed the device (a callback).</summary>
        internal static void Call<T>(string uri, Action<T> call)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(CreateBinding(), new EndpointAddress(uri));
            factory.Endpoint.Binding.SendTimeout = TimeSpan.FromSeconds(30);
            try
            {
                T channel = factory.CreateChannel();
                call(channel);
                ((ICommunicationObject)channel).Close();
                factory.Close();
            }
            catch (Exception)
            {
                factory.Abort();
                throw;
            }
        }

        /// <summary>Runs a device-side callback later on its own thread; a failure is only written out.</summary>
        internal static void Later(string what, Action action)
        {
            Thread thread = new Thread(() =>
            {
                try
                {
                    Thread.Sleep(200);
                    action();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(what + ": " + e.Message);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
