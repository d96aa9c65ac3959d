using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Serialization;
using OXPd.Domain.ServiceDiscovery;
using OXPd.Helpers;
using OXPd.Service.DeviceInfo;
using Xunit;

namespace OXPd.Tests
{
    public class ProxyTests
    {
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        class DeviceInfoService : IDeviceInfoService
        {
            public ManufacturerInfo GetManufacturerInfo()
            {
                return new ManufacturerInfo { deviceSerialNumber = "CNB1234567", modelName = "M527" };
            }

            public CustomerInfo GetCustomerInfo()
            {
                return new CustomerInfo { deviceLocation = "Room 12" };
            }
        }

        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // A device on loopback: its discovery document lists DeviceInfo; the tree read from it
        // gives the factory the service address, and the proxy's call reaches the service.
        [Fact]
        public async Task DeviceInfoProxyFromLoopbackDiscoveryReadsTheDevice()
        {
            int servicePort = FreePort();
            int discoveryPort = FreePort();
            OXPdDiscoveryTree served = new OXPdDiscoveryTree();
            served.features.Add(new DiscoveredFeature
            {
                resourceType = "OXPd:DeviceInfo",
                revision = "http://www.hp.com/schemas/imaging/OXPd/service/deviceinfo/2013/03/01",
                resourceUri = "http://127.0.0.1:" + servicePort + "/DeviceInfo",
            });

            ServiceHost host = new ServiceHost(new DeviceInfoService(), new Uri("http://127.0.0.1:" + servicePort + "/"));
            host.AddServiceEndpoint(typeof(IDeviceInfoService), SoapProxy<IDeviceInfoService>.CreateBinding(false, 65536, false), "DeviceInfo");
            HttpListener discovery = new HttpListener();
            discovery.Prefixes.Add("http://127.0.0.1:" + discoveryPort + "/");
            host.Open();
            discovery.Start();
            try
            {
                Task serve = Task.Run(() =>
                {
                    HttpListenerContext context = discovery.GetContext();
                    Assert.Equal(DiscoveryTreeTranslator.DiscoveryPath, context.Request.Url.AbsolutePath);
                    new XmlSerializer(typeof(OXPdDiscoveryTree)).Serialize(context.Response.OutputStream, served);
                    context.Response.Close();
                });
                OXPdDiscoveryTree tree = DiscoveryTreeTranslator.GetOXPdDiscoveryTree("127.0.0.1", (short)discoveryPort, false);
                Assert.Same(serve, await Task.WhenAny(serve, Task.Delay(10000)));

                IDeviceInfoProxy proxy = new DeviceInfoProxyFactory().CreateProxy(tree, "127.0.0.1", "secret");
                try
                {
                    ManufacturerInfo info = proxy.GetManufacturerInfo();
                    Assert.Equal("CNB1234567", info.deviceSerialNumber);
                    Assert.Equal("M527", info.modelName);
                    Assert.Equal("Room 12", proxy.GetCustomerInfo().deviceLocation);
                }
                finally
                {
                    proxy.Close();
                }
                Assert.Throws<ServiceNotFoundInDiscoveryTreeException>(() => new CopyProxyFactory().CreateProxy(tree, "127.0.0.1", "secret"));
            }
            finally
            {
                discovery.Close();
                host.Abort();
            }
        }
    }
}
