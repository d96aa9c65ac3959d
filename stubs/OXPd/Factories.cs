// Stand-in for the OXPd SDK's proxy factories and SOAP proxies that 014's copy of the SDK lacks
// (accessories, quota, scan, statistics), written after the tree's CopyProxyFactory/CopySoapProxy.
namespace OXPd.Helpers
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using OXPd.Domain.ServiceDiscovery;
    using OXPd.Service.Scan;

    /// <summary>Creates the Accessories proxy from the device's discovery tree.</summary>
    public class AccessoriesProxyFactory : ProxyFactory<IAccessoriesProxy>, IProxyFactory<IAccessoriesProxy>
    {
        public override IAccessoriesProxy CreateProxy(OXPdDiscoveryTree discoveryTree, string hostname, string username, string adminPassword)
        {
            if (username == null)
                throw new ArgumentNullException("username");

            IAccessoriesProxy proxy = null;
            string resourceType = "OXPd:Accessories";
            string revision = "http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14";
            if (discoveryTree != null)
            {
                DiscoveredFeature feature = discoveryTree.GetDiscoveredFeatureByResourceTypeAndRevision(resourceType, revision);
                if (feature != null)
                {
                    if (feature.resourceUri != null)
                        proxy = new AccessoriesSoapProxy(hostname, username, adminPassword, feature.resourceUri);
                    else
                        throw new NotSupportedException("AccessoriesRestProxy is not supported");
                }
            }
            if (proxy == null)
                throw new ServiceNotFoundInDiscoveryTreeException(resourceType, revision);
            return proxy;
        }
    }

    /// <summary>Creates the Quota proxy from the device's discovery tree.</summary>
    public class QuotaProxyFactory : ProxyFactory<IQuotaProxy>, IProxyFactory<IQuotaProxy>
    {
        public override IQuotaProxy CreateProxy(OXPdDiscoveryTree discoveryTree, string hostname, string username, string adminPassword)
        {
            if (username == null)
                throw new ArgumentNullException("username");

            IQuotaProxy proxy = null;
            string resourceType = "OXPd:Quota";
            string revision = "http://www.hp.com/schemas/imaging/OXPd/service/quota/2015/07/22";
            if (discoveryTree != null)
            {
                DiscoveredFeature feature = discoveryTree.GetDiscoveredFeatureByResourceTypeAndRevision(resourceType, revision);
                if (feature != null)
                {
                    if (feature.resourceUri != null)
                        proxy = new QuotaSoapProxy(hostname, username, adminPassword, feature.resourceUri);
                    else
                        throw new NotSupportedException("QuotaRestProxy is not supported");
                }
            }
            if (proxy == null)
                throw new ServiceNotFoundInDiscoveryTreeException(resourceType, revision);
            return proxy;
        }
    }

    /// <summary>SOAP implementation of IQuotaProxy: one channel per call, closed on success, aborted on failure.</summary>
    internal class QuotaSoapProxy : SoapProxy<OXPd.Service.Quota.IQuotaService>, IQuotaProxy
    {
        public QuotaSoapProxy(string hostname, string username, string adminPassword, string resourceUri)
            : base(hostname, username, adminPassword, resourceUri)
        {
        }

        protected override string GetServiceName()
        {
            return "QuotaService";
        }

        public OXPd.Common.Binding[] GetSupportedAgentBindings()
        {
            return new OXPd.Common.Binding[] { OXPd.Common.Binding.Soap12 };
        }

        public void SetConfiguration(OXPd.Service.Quota.ProxyConfiguration proxyConfiguration)
        {
            OXPd.Service.Quota.IQuotaService proxy = GetProxy(true);
            try
            {
                proxy.SetConfiguration(proxyConfiguration);
                ((ICommunicationObject)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public OXPd.Service.Quota.ProxyConfiguration GetConfiguration()
        {
            OXPd.Service.Quota.IQuotaService proxy = GetProxy(true);
            try
            {
                OXPd.Service.Quota.ProxyConfiguration result = proxy.GetConfiguration();
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }
    }

    /// <summary>Creates the Scan proxy from the device's discovery tree.</summary>
    public class ScanProxyFactory : ProxyFactory<IScanProxy>, IProxyFactory<IScanProxy>
    {
        public override IScanProxy CreateProxy(OXPdDiscoveryTree discoveryTree, string hostname, string username, string adminPassword)
        {
            if (username == null)
                throw new ArgumentNullException("username");

            IScanProxy proxy = null;
            string resourceType = "OXPd:Scan";
            string revision = "http://www.hp.com/schemas/imaging/OXPd/service/scan/2010/04/14";
            if (discoveryTree != null)
            {
                DiscoveredFeature feature = discoveryTree.GetDiscoveredFeatureByResourceTypeAndRevision(resourceType, revision);
                if (feature != null)
                {
                    if (feature.resourceUri != null)
                        proxy = new ScanSoapProxy(hostname, username, adminPassword, feature.resourceUri);
                    else
                        throw new NotSupportedException("ScanRestProxy is not supported");
                }
            }
            if (proxy == null)
                throw new ServiceNotFoundInDiscoveryTreeException(resourceType, revision);
            return proxy;
        }
    }

    /// <summary>SOAP implementation of IScanProxy: one channel per call, closed on success, aborted on failure.</summary>
    internal class ScanSoapProxy : SoapProxy<IScanService>, IScanProxy
    {
        public ScanSoapProxy(string hostname, string username, string adminPassword, string resourceUri)
            : base(hostname, username, adminPassword, resourceUri)
        {
            MaxReceivedMessageSize = 655360L;
        }

        protected override string GetServiceName()
        {
            return "ScanService";
        }

        public OXPd.Common.Binding[] GetSupportedCallbackBindings()
        {
            return new OXPd.Common.Binding[] { OXPd.Common.Binding.Soap12 };
        }

        public void CancelScanJob(string uiContextId, string scanJobId)
        {
            IScanService proxy = GetProxy(false);
            try
            {
                proxy.CancelScanJob(uiContextId, scanJobId);
                ((ICommunicationObject)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public BasicOptionsProfile GetBasicOptionsProfile(TransmissionMode transmissionMode)
        {
            IScanService proxy = GetProxy(false);
            try
            {
                BasicOptionsProfile result = proxy.GetBasicOptionsProfile(transmissionMode);
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public BasicOptions GetDefaultBasicOptions(TransmissionMode transmissionMode)
        {
            IScanService proxy = GetProxy(false);
            try
            {
                BasicOptions result = proxy.GetDefaultBasicOptions(transmissionMode);
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public FileOptions GetDefaultFileOptions(FileType fileType, ColorMode colorMode)
        {
            IScanService proxy = GetProxy(false);
            try
            {
                FileOptions result = proxy.GetDefaultFileOptions(fileType, colorMode);
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public FileOptionsProfile GetFileOptionsProfile(FileType fileType, ColorMode colorMode)
        {
            IScanService proxy = GetProxy(false);
            try
            {
                FileOptionsProfile result = proxy.GetFileOptionsProfile(fileType, colorMode);
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public ScanJobStatus GetScanJobStatus(string scanJobId)
        {
            IScanService proxy = GetProxy(false);
            try
            {
                ScanJobStatus result = proxy.GetScanJobStatus(scanJobId);
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public ScannerStatus GetScannerStatus()
        {
            IScanService proxy = GetProxy(false);
            try
            {
                ScannerStatus result = proxy.GetScannerStatus();
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public TransmissionModeProfile GetTransmissionModeProfile()
        {
            IScanService proxy = GetProxy(false);
            try
            {
                TransmissionModeProfile result = proxy.GetTransmissionModeProfile();
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public string StartScanJob(string uiContextId, string serverContextId, ScanTicket scanTicket)
        {
            IScanService proxy = GetProxy(false);
            try
            {
                string result = proxy.StartScanJob(uiContextId, serverContextId, scanTicket);
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public ScanTicketValidation ValidateScanTicket(ScanTicket scanTicket)
        {
            IScanService proxy = GetProxy(false);
            try
            {
                ScanTicketValidation result = proxy.ValidateScanTicket(scanTicket);
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public BasicOptionsProfile2 GetBasicOptionsProfile2(TransmissionMode transmissionMode)
        {
            IScanService proxy = GetProxy(false);
            try
            {
                BasicOptionsProfile2 result = proxy.GetBasicOptionsProfile2(transmissionMode);
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public BasicOptions2 GetDefaultBasicOptions2(TransmissionMode transmissionMode)
        {
            IScanService proxy = GetProxy(false);
            try
            {
                BasicOptions2 result = proxy.GetDefaultBasicOptions2(transmissionMode);
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public string StartScanJob2(string uiContextId, string serverContextId, ScanTicket2 scanTicket)
        {
            IScanService proxy = GetProxy(false);
            try
            {
                string result = proxy.StartScanJob2(uiContextId, serverContextId, scanTicket);
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public ScanTicketValidation ValidateScanTicket2(ScanTicket2 scanTicket)
        {
            IScanService proxy = GetProxy(false);
            try
            {
                ScanTicketValidation result = proxy.ValidateScanTicket2(scanTicket);
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public string StartRemoteScanJob2(string uiContextId, string serverContextId, ScanTicket2 scanTicket)
        {
            IScanService proxy = GetProxy(false);
            try
            {
                string result = proxy.StartRemoteScanJob2(uiContextId, serverContextId, scanTicket);
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }
    }

    /// <summary>Creates the Statistics proxy from the device's discovery tree.</summary>
    public class StatisticsProxyFactory : ProxyFactory<IStatisticsProxy>, IProxyFactory<IStatisticsProxy>
    {
        public override IStatisticsProxy CreateProxy(OXPdDiscoveryTree discoveryTree, string hostname, string username, string adminPassword)
        {
            if (username == null)
                throw new ArgumentNullException("username");

            IStatisticsProxy proxy = null;
            string resourceType = "OXPd:Statistics";
            string revision = "http://www.hp.com/schemas/imaging/OXPd/service/statistics/2014/06/26";
            if (discoveryTree != null)
            {
                DiscoveredFeature feature = discoveryTree.GetDiscoveredFeatureByResourceTypeAndRevision(resourceType, revision);
                if (feature != null)
                {
                    if (feature.resourceUri != null)
                        proxy = new StatisticsSoapProxy(hostname, username, adminPassword, feature.resourceUri);
                    else
                        throw new NotSupportedException("StatisticsRestProxy is not supported");
                }
            }
            if (proxy == null)
                throw new ServiceNotFoundInDiscoveryTreeException(resourceType, revision);
            return proxy;
        }
    }

    /// <summary>SOAP implementation of IStatisticsProxy: one channel per call, closed on success, aborted on failure.</summary>
    internal class StatisticsSoapProxy : SoapProxy<OXPd.Service.Statistics.IStatisticsService>, IStatisticsProxy
    {
        public StatisticsSoapProxy(string hostname, string username, string adminPassword, string resourceUri)
            : base(hostname, username, adminPassword, resourceUri)
        {
            MaxReceivedMessageSize = 655360L;
        }

        protected override string GetServiceName()
        {
            return "StatisticsService";
        }

        public OXPd.Common.Binding[] GetSupportedAgentBindings()
        {
            return new OXPd.Common.Binding[] { OXPd.Common.Binding.Soap12 };
        }

        public OXPd.Domain.Statistics.JobStatisticsData GetJobData(uint ordinal)
        {
            OXPd.Service.Statistics.IStatisticsService proxy = GetProxy(true);
            try
            {
                OXPd.Domain.Statistics.JobStatisticsData result = proxy.GetJobData(ordinal);
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public OXPd.Service.Statistics.JobIdByOrdinal[] GetJobList()
        {
            OXPd.Service.Statistics.IStatisticsService proxy = GetProxy(true);
            try
            {
                OXPd.Service.Statistics.JobIdByOrdinal[] result = proxy.GetJobList();
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public OXPd.Service.Statistics.StatisticsAgentRecord GetStatisticsAgentRecord(string agentId)
        {
            OXPd.Service.Statistics.IStatisticsService proxy = GetProxy(true);
            try
            {
                OXPd.Service.Statistics.StatisticsAgentRecord result = proxy.GetStatisticsAgentRecord(agentId);
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public OXPd.Service.Statistics.StatisticsAgentRecord[] GetStatisticsAgentRecords()
        {
            OXPd.Service.Statistics.IStatisticsService proxy = GetProxy(true);
            try
            {
                OXPd.Service.Statistics.StatisticsAgentRecord[] result = proxy.GetStatisticsAgentRecords();
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public void RegisterStatisticsAgent(OXPd.Service.Statistics.StatisticsAgentRecord statisticsAgentRecord)
        {
            OXPd.Service.Statistics.IStatisticsService proxy = GetProxy(true);
            try
            {
                proxy.RegisterStatisticsAgent(statisticsAgentRecord);
                ((ICommunicationObject)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public void UnregisterStatisticsAgent(string agentId)
        {
            OXPd.Service.Statistics.IStatisticsService proxy = GetProxy(true);
            try
            {
                proxy.UnregisterStatisticsAgent(agentId);
                ((ICommunicationObject)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public void UnregisterAllCriticalStatisticsAgents()
        {
            OXPd.Service.Statistics.IStatisticsService proxy = GetProxy(true);
            try
            {
                proxy.UnregisterAllCriticalStatisticsAgents();
                ((ICommunicationObject)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }
    }
}
