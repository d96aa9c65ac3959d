/*
 * Hosts the device-facing SOAP services inside this process. A single HpService instance opens one
 * ServiceHost per agent or callback contract, each on its own path under a local base address
 * whose scheme and port come from Config. Start builds every host with the same custom binding,
 * opens each one independently and logs the outcome. It then calls SelfTest, which sends one
 * statistics notification through a client channel to the host it just opened, to show that the
 * endpoint answers. Stop closes whichever hosts Start created, so nothing is closed unless Start
 * has run first.
 */
using System;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using quaravan.Core.App;
using quaravan.Hp.EventHandler.Log;
using OXPd.Service.AuthenticationAgent;
using OXPd.Service.AuthorizationAgent;
using OXPd.Service.StatisticsAgent;
using OXPd.Service.QuotaAgent;
using OXPd.Service.Accessories;
using OXPd.Service.Copy;
using OXPd.Service.Scan;
using OXPd.Common;

namespace quaravan.Hp.EventHandler
{
    /// <summary>
    /// Owns the seven service hosts for their whole lifetime; the constructor is private, so the
    /// only way to get an instance is GetInstance.
    /// </summary>
    public class HpService
    {
        private static HpService server;
        /// <summary>
        /// Creates the instance on the first call, and later calls return that same object, so
        /// Start and Stop act on the same host fields.
        /// </summary>
        public static HpService GetInstance() => server ?? (server = new HpService());

        /// <summary>
        /// There is one host per contract, and each field stays null until Start reaches its block;
        /// Stop skips the null ones.
        /// </summary>
        private ServiceHost authenticationServiceHost;
        private ServiceHost authorizationServiceHost;
        private ServiceHost statisticsServiceHost;
        private ServiceHost quotaAgentServiceHost;
        private ServiceHost accessoriesServiceHost;
        private ServiceHost copyServiceHost;
        private ServiceHost scanServiceHost;

        private HpService()
        {
        }

        private static string GetServiceAddress()
        {
            return Config.HpServiceHttps ? ("https" + "://localhost:" + Config.HpServicePort.ToString()) : ("http" + "://localhost:" + Config.HpServicePort.ToString());
        }

        /// <summary>
        /// Returns a new binding on each call; every host endpoint and the SelfTest client use it,
        /// so the server and the self-test client share one message version and one transport.
        /// </summary>
        private static CustomBinding GetCustomBinding()
        {
            var binding = new CustomBinding();
            var textBindingElement = new TextMessageEncodingBindingElement();
            // Messages are text-encoded SOAP 1.2 with WS-Addressing August 2004 headers, and
            // callers must use that same version.
            textBindingElement.MessageVersion = System.ServiceModel.Channels.MessageVersion.Soap12WSAddressingAugust2004;
            // The encoding element is added before the transport element because a WCF custom
            // binding requires the transport to be the last element.
            binding.Elements.Add(textBindingElement);
            if (Config.HpServiceHttps)
            {
                var httpsBindingElement = new HttpsTransportBindingElement();
                // Anonymous means the transport asks callers for no HTTP credentials; the http
                // branch below sets the same scheme.
                httpsBindingElement.AuthenticationScheme = AuthenticationSchemes.Anonymous;
                binding.Elements.Add(httpsBindingElement);
            }
            else
            {
                var httpBindingElement = new HttpTransportBindingElement();
                httpBindingElement.AuthenticationScheme = AuthenticationSchemes.Anonymous;
                binding.Elements.Add(httpBindingElement);
            }
            return binding;
        }

        /// <summary>
        /// Opens seven hosts in a fixed order and then runs SelfTest. It returns normally even if
        /// every host failed, so failures show up only in the System log.
        /// </summary>
        public void Start()
        {
            // Each service is opened in its own try block, so a host that cannot start (for
            // example, because the port or URL cannot be registered) is logged while the remaining
            // hosts still start.
            try
            {
                var address = new Uri(GetServiceAddress() + "/AuthenticationAgent/AuthenticationAgentService.svc");
                // The same URI serves as both the host's base address and the endpoint address, so
                // the service answers at exactly that path.
                authenticationServiceHost = new ServiceHost(typeof(AuthenticationAgentService), new Uri[] { address });
                authenticationServiceHost.AddServiceEndpoint(typeof(IAuthenticationAgentService), GetCustomBinding(), address);
                // Removing before adding replaces any existing ServiceDebugBehavior; adding a
                // second behavior of the same type to the keyed behaviors collection would throw.
                authenticationServiceHost.Description.Behaviors.Remove(typeof(System.ServiceModel.Description.ServiceDebugBehavior));
                // IncludeExceptionDetailInFaults returns the details of unhandled server
                // exceptions to the calling device inside the SOAP fault.
                authenticationServiceHost.Description.Behaviors.Add(new System.ServiceModel.Description.ServiceDebugBehavior() { IncludeExceptionDetailInFaults = true });
                // Open starts listening. An exception from it, or from any earlier step in this
                // block, is caught and logged, and Start moves on to the next host.
                authenticationServiceHost.Open();
                global::quaravan.Hp.EventHandler.Log.Logger.System().Info("Opened Hp AuthenticationAgentService at " + address);
            }
            catch (Exception ex)
            {
                global::quaravan.Hp.EventHandler.Log.Logger.System().Error("Error at open AuthenticationAgentService " + ex);
            }

            try
            {
                var address = new Uri(GetServiceAddress() + "/AuthorizationAgent/AuthorizationAgentService.svc");
                authorizationServiceHost = new ServiceHost(typeof(AuthorizationAgentService), new Uri[] { address });
                authorizationServiceHost.AddServiceEndpoint(typeof(IAuthorizationAgentService), GetCustomBinding(), address);
                authorizationServiceHost.Description.Behaviors.Remove(typeof(System.ServiceModel.Description.ServiceDebugBehavior));
                authorizationServiceHost.Description.Behaviors.Add(new System.ServiceModel.Description.ServiceDebugBehavior() { IncludeExceptionDetailInFaults = true });
                authorizationServiceHost.Open();
                global::quaravan.Hp.EventHandler.Log.Logger.System().Info("Opened Hp AuthorizationAgentService at " + address);
            }
            catch (Exception ex)
            {
                global::quaravan.Hp.EventHandler.Log.Logger.System().Error("Error at open AuthorizationAgentService " + ex);
            }

            try
            {
                var address = new Uri(GetServiceAddress() + "/StatisticsAgent/StatisticsAgentService.svc");
                statisticsServiceHost = new ServiceHost(typeof(StatisticsAgentService), new Uri[] { address });
                statisticsServiceHost.AddServiceEndpoint(typeof(IStatisticsAgentService), GetCustomBinding(), address);
                statisticsServiceHost.Description.Behaviors.Remove(typeof(System.ServiceModel.Description.ServiceDebugBehavior));
                statisticsServiceHost.Description.Behaviors.Add(new System.ServiceModel.Description.ServiceDebugBehavior() { IncludeExceptionDetailInFaults = true });
                statisticsServiceHost.Open();
                global::quaravan.Hp.EventHandler.Log.Logger.System().Info("Opened Hp StatisticsAgentService at " + address);
            }
            catch (Exception ex)
            {
                global::quaravan.Hp.EventHandler.Log.Logger.System().Error("Error at open StatisticsAgentService " + ex);
            }

            try
            {
                var address = new Uri(GetServiceAddress() + "/QuotaAgent/QuotaAgentService.svc");
                quotaAgentServiceHost = new ServiceHost(typeof(QuotaAgentService), new Uri[] { address });
                quotaAgentServiceHost.AddServiceEndpoint(typeof(IQuotaAgentService), GetCustomBinding(), address);
                quotaAgentServiceHost.Description.Behaviors.Remove(typeof(System.ServiceModel.Description.ServiceDebugBehavior));
                quotaAgentServiceHost.Description.Behaviors.Add(new System.ServiceModel.Description.ServiceDebugBehavior() { IncludeExceptionDetailInFaults = true });
                quotaAgentServiceHost.Open();
                global::quaravan.Hp.EventHandler.Log.Logger.System().Info("Opened Hp QuotaAgentService at " + address);
            }
            catch (Exception ex)
            {
                global::quaravan.Hp.EventHandler.Log.Logger.System().Error("Error at open QuotaAgentService " + ex);
            }
            try
            {
                // The Accessories, Copy and Scan hosts serve callback contracts, which devices
                // call to push events, such as the copy-job events handled by CopyServiceCallback.
                var address = new Uri(GetServiceAddress() + "/Accessories/AccessoriesServiceCallback.svc");
                accessoriesServiceHost = new ServiceHost(typeof(AccessoriesServiceCallback), new Uri[] { address });
                accessoriesServiceHost.AddServiceEndpoint(typeof(IAccessoriesServiceCallback), GetCustomBinding(), address);
                accessoriesServiceHost.Description.Behaviors.Remove(typeof(System.ServiceModel.Description.ServiceDebugBehavior));
                accessoriesServiceHost.Description.Behaviors.Add(new System.ServiceModel.Description.ServiceDebugBehavior() { IncludeExceptionDetailInFaults = true });
                accessoriesServiceHost.Open();
                global::quaravan.Hp.EventHandler.Log.Logger.System().Info("Opened Hp AccessoriesServiceCallback");
            }
            catch (Exception ex)
            {
                global::quaravan.Hp.EventHandler.Log.Logger.System().Error("Error at open AccessoriesServiceCallback " + ex);
            }
            try
            {
                var address = new Uri(GetServiceAddress() + "/Copy/CopyServiceCallback.svc");
                copyServiceHost = new ServiceHost(typeof(CopyServiceCallback), new Uri[] { address });
                copyServiceHost.AddServiceEndpoint(typeof(ICopyServiceCallback), GetCustomBinding(), address);
                copyServiceHost.Description.Behaviors.Remove(typeof(System.ServiceModel.Description.ServiceDebugBehavior));
                copyServiceHost.Description.Behaviors.Add(new System.ServiceModel.Description.ServiceDebugBehavior() { IncludeExceptionDetailInFaults = true });
                copyServiceHost.Open();
                global::quaravan.Hp.EventHandler.Log.Logger.System().Info("Opened Hp CopyServiceCallback at " + address);
            }
            catch (Exception ex)
            {
                global::quaravan.Hp.EventHandler.Log.Logger.System().Error("Error at open CopyServiceCallback " + ex);
            }

            try
            {
                var address = new Uri(GetServiceAddress() + "/Scan/ScanServiceCallback.svc");
                scanServiceHost = new ServiceHost(typeof(ScanServiceCallback), new Uri[] { address });
                scanServiceHost.AddServiceEndpoint(typeof(IScanServiceCallback), GetCustomBinding(), address);
                scanServiceHost.Description.Behaviors.Remove(typeof(System.ServiceModel.Description.ServiceDebugBehavior));
                scanServiceHost.Description.Behaviors.Add(new System.ServiceModel.Description.ServiceDebugBehavior() { IncludeExceptionDetailInFaults = true });
                scanServiceHost.Open();
                global::quaravan.Hp.EventHandler.Log.Logger.System().Info("Opened Hp ScanServiceCallback at " + address);
            }
            catch (Exception ex)
            {
                global::quaravan.Hp.EventHandler.Log.Logger.System().Error("Error at open ScanServiceCallback " + ex);
            }

            // Runs after all hosts have been opened, so the statistics endpoint it calls is
            // already listening; if that host failed to open, SelfTest only logs the error.
            SelfTest();
        }

        /// <summary>
        /// Acts as a client of this process's own statistics endpoint. A successful call shows that
        /// the address, binding and service work end to end, and a failure is logged together with
        /// the address that was used.
        /// </summary>
        private void SelfTest()
        {
            // Declared outside the try so the catch can log the address; it stays empty only if
            // building the address itself throws.
            string address = String.Empty;
            try
            {
                address = GetServiceAddress() + "/StatisticsAgent/StatisticsAgentService.svc";
                // Uses the same binding and address as the statistics host, so the test exercises
                // exactly the configuration that devices use.
                var channelFactory = new ChannelFactory<IStatisticsAgentService>(GetCustomBinding(), address);
                var statisticsAgentServiceClient = channelFactory.CreateChannel();
                var container = new XMLElementContainer();
                global::quaravan.Hp.EventHandler.Log.Logger.System().Info("SelfTest HpService start. Address=" + address);
                // Sends fixed SelfTest strings and an empty XMLElementContainer, so
                // StatisticsAgentService receives one notification carrying these marker values
                // each time Start runs.
                statisticsAgentServiceClient.PrintedSheetDeliveredNotification("SelfTest", "SelfTest", container, "SelfTest");
            }
            catch (Exception ex)
            {
                global::quaravan.Hp.EventHandler.Log.Logger.System().Error("Error at SelfTest HpService. Address=" + address + " Exception: " + ex);
            }
        }

        /// <summary>
        /// Closes the hosts in the same order Start opened them, skipping any that were never
        /// created. Each Close waits for in-flight calls to finish, within the default close
        /// timeout.
        /// </summary>
        public void Stop()
        {
            if (authenticationServiceHost != null)
            {
                authenticationServiceHost.Close();
                global::quaravan.Hp.EventHandler.Log.Logger.System().Info("STOP authenticationServiceHost");
            }

            if (authorizationServiceHost != null)
            {
                authorizationServiceHost.Close();
                global::quaravan.Hp.EventHandler.Log.Logger.System().Info("STOP authorizationServiceHost");
            }

            if (statisticsServiceHost != null)
            {
                statisticsServiceHost.Close();
                global::quaravan.Hp.EventHandler.Log.Logger.System().Info("STOP statisticsServiceHost");
            }

            if (quotaAgentServiceHost != null)
            {
                quotaAgentServiceHost.Close();
                global::quaravan.Hp.EventHandler.Log.Logger.System().Info("STOP quotaAgentServiceHost");
            }

            if (accessoriesServiceHost != null)
            {
                accessoriesServiceHost.Close();
                global::quaravan.Hp.EventHandler.Log.Logger.System().Info("STOP accessoriesServiceHost");
            }
            
            if (copyServiceHost != null)
            {
                copyServiceHost.Close();
                global::quaravan.Hp.EventHandler.Log.Logger.System().Info("STOP copyServiceHost");
            }

            if (scanServiceHost != null)
            {
                scanServiceHost.Close();
                global::quaravan.Hp.EventHandler.Log.Logger.System().Info("STOP scanServiceHost");
            }
        }
    }
}
