// Stand-in for the OXPd SDK's proxy base classes (OXPd.Helpers.ProxyFactory<T>, SoapProxy<T>):
// builds real WCF clients (SOAP 1.2 + WS-Addressing over HTTP or HTTPS) for the service contracts.
namespace OXPd.Helpers
{
    using System;
    using System.Net;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using OXPd.Domain.ServiceDiscovery;

    /// <summary>
    /// Base of the XxxProxyFactory classes: the short overloads forward to the full one with a
    /// default user name.
    /// </summary>
    public abstract class ProxyFactory<T> : IProxyFactory<T>
    {
        /// <summary>User name sent when the caller names none.</summary>
        public const string DefaultUsername = "admin";

        public abstract T CreateProxy(OXPdDiscoveryTree discoveryTree, string hostname, string username, string adminPassword);

        public virtual T CreateProxy(OXPdDiscoveryTree discoveryTree, string hostname, string adminPassword)
        {
            return CreateProxy(discoveryTree, hostname, DefaultUsername, adminPassword);
        }

        public virtual T CreateProxy(OXPdDiscoveryTree discoveryTree, string hostname)
        {
            return CreateProxy(discoveryTree, hostname, DefaultUsername, null);
        }
    }

    /// <summary>
    /// Base of the XxxSoapProxy classes. Each GetProxy call returns a new open channel to the
    /// service; the caller closes or aborts it.
    /// </summary>
    public abstract class SoapProxy<T> : IProxy where T : class
    {
        private string hostname;
        private string username;
        private string adminPassword;
        private string resourceUri;
        private ChannelFactory<T> factory;
        private ChannelFactory<T> adminFactory;
        private bool disposed;

        protected SoapProxy(string hostname, string username, string adminPassword, string resourceUri)
        {
            this.hostname = hostname;
            this.username = username;
            this.adminPassword = adminPassword;
            this.resourceUri = resourceUri;
            MaxReceivedMessageSize = 65536L;
            SendTimeoutInMinutes = 1;
        }

        public long MaxReceivedMessageSize { get; set; }

        public int SendTimeoutInMinutes { get; set; }

        protected abstract string GetServiceName();

        public string AdminPassword
        {
            get { return adminPassword; }
            set
            {
                adminPassword = value;
                CloseFactory(ref adminFactory);
            }
        }

        public string Hostname
        {
            get { return hostname; }
        }

        /// <summary>
        /// The service address: the resource URI when it is absolute, else https://hostname
        /// followed by the resource URI (a path, or ":port/path").
        /// </summary>
        public Uri Address
        {
            get
            {
                Uri absolute;
                if (Uri.TryCreate(resourceUri, UriKind.Absolute, out absolute) && (absolute.Scheme == Uri.UriSchemeHttp || absolute.Scheme == Uri.UriSchemeHttps))
                    return absolute;
                return new Uri("https://" + hostname + resourceUri);
            }
        }

        /// <summary>SOAP 1.2 with WS-Addressing (August 2004), text encoding, over HTTP or HTTPS.</summary>
        public static CustomBinding CreateBinding(bool https, long maxReceivedMessageSize, bool basicAuthentication)
        {
            HttpTransportBindingElement transport = https ? new HttpsTransportBindingElement() : new HttpTransportBindingElement();
            transport.MaxReceivedMessageSize = maxReceivedMessageSize;
            transport.MaxBufferSize = (int)Math.Min(maxReceivedMessageSize, int.MaxValue);
            if (basicAuthentication)
                transport.AuthenticationScheme = AuthenticationSchemes.Basic;
            TextMessageEncodingBindingElement encoding = new TextMessageEncodingBindingElement(MessageVersion.Soap12WSAddressingAugust2004, System.Text.Encoding.UTF8);
            encoding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            encoding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            return new CustomBinding(encoding, transport);
        }

        protected T GetProxy(bool useAdminCredentials)
        {
            if (disposed)
                throw new ObjectDisposedException(ToString());
            ChannelFactory<T> channelFactory = useAdminCredentials ? adminFactory : factory;
            if (channelFactory == null)
            {
                Uri address = Address;
                CustomBinding binding = CreateBinding(address.Scheme == Uri.UriSchemeHttps, MaxReceivedMessageSize, useAdminCredentials);
                binding.SendTimeout = TimeSpan.FromMinutes(SendTimeoutInMinutes);
                channelFactory = new ChannelFactory<T>(binding, new EndpointAddress(address));
                if (useAdminCredentials)
                {
                    channelFactory.Credentials.UserName.UserName = username;
                    channelFactory.Credentials.UserName.Password = adminPassword;
                    adminFactory = channelFactory;
                }
                else
                {
                    factory = channelFactory;
                }
            }
            T channel = channelFactory.CreateChannel();
            ((IClientChannel)channel).Open();
            return channel;
        }

        private static void CloseFactory(ref ChannelFactory<T> channelFactory)
        {
            if (channelFactory == null)
                return;
            try
            {
                channelFactory.Close();
            }
            catch (Exception)
            {
                channelFactory.Abort();
            }
            channelFactory = null;
        }

        public void Close()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            CloseFactory(ref factory);
            CloseFactory(ref adminFactory);
            adminPassword = null;
        }

        public override string ToString()
        {
            return "[" + GetServiceName() + " SOAP Proxy,hostname=" + hostname + ",resourceUri=" + resourceUri + "]";
        }
    }
}
