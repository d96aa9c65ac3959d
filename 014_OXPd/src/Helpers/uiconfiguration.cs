/*
 * Implements and builds the SOAP client for the UI configuration service.
 * UIConfigurationProxyFactory finds the service's feature in a discovery tree and creates a
 * UIConfigurationSoapProxy, handing it both the feature's resource URI and the feature itself.
 * Each proxy method gets a channel from GetProxy and makes one call. It then Closes the channel,
 * or Aborts it and rethrows on any exception. Calls that receive a wrapped response message throw
 * when that response is null. ReleaseUIContext is the only method whose GetProxy flag depends on
 * state, namely the stored feature's minor revision.
 */
using System;
using OXPd.Common;
using OXPd.Domain.ServiceDiscovery;
using OXPd.Service.UIConfiguration;
using IChannel = System.ServiceModel.Channels.IChannel;

namespace OXPd.Helpers
{
    /// <summary>
    /// Resolves the UI configuration feature from discovery. Like the test factory, it either
    /// returns a non-null proxy or throws.
    /// </summary>
    public class UIConfigurationProxyFactory : ProxyFactory<IUIConfigurationProxy>
    {
        public override IUIConfigurationProxy CreateProxy(OXPdDiscoveryTree discoveryTree, string hostname, string username, string adminPassword)
        {
            // Only username is checked. A null hostname or adminPassword is passed on to the proxy
            // unchanged.
            if (username == null) throw new ArgumentNullException(nameof(username));

            IUIConfigurationProxy proxy = null;

            string resourceType = "OXPd:UIConfiguration";
            string revision = "http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14";

            // With a null tree or no matching feature, proxy stays null. The not-found exception
            // below is then thrown with the same resource type and revision used in the lookup.
            if (discoveryTree != null)
            {
                DiscoveredFeature discoveredFeature = discoveryTree.GetDiscoveredFeatureByResourceTypeAndRevision(resourceType, revision);
                if (discoveredFeature != null)
                {
                    if (discoveredFeature.resourceUri != null)
                    {
                        // Uses the five-argument constructor so the proxy keeps the feature.
                        // ReleaseUIContext later reads the feature's minor revision.
                        proxy = new UIConfigurationSoapProxy(hostname, username, adminPassword, discoveredFeature.resourceUri, discoveredFeature);
                    }
                    else
                    {
                        // A matching feature that has no resource URI is rejected outright instead
                        // of being reported as not found.
                        throw new NotSupportedException("UIConfigurationRestProxy is not supported");
                    }
                }
            }

            if (proxy == null)
            {
                throw new ServiceNotFoundInDiscoveryTreeException(resourceType, revision);
            }
            else
            {
                return proxy;
            }
        }
    }

    class UIConfigurationSoapProxy : SoapProxy<IUIConfigurationService>, IUIConfigurationProxy
    {
        /// <summary>
        /// Set only by the five-argument constructor and read only by ReleaseUIContext. It stays
        /// null when the four-argument constructor is used.
        /// </summary>
        private DiscoveredFeature discoveredFeature;

        /// <summary>
        /// Leaves discoveredFeature null, so ReleaseUIContext on such an instance always passes
        /// true to GetProxy.
        /// </summary>
        public UIConfigurationSoapProxy(
            string hostname,
            string username,
            string adminPassword,
            string resourceUri) :
            base(hostname, username, adminPassword, resourceUri)
        {
            // Both constructors set the same receive limit, 655360, which is a quarter of the test
            // proxy's 2621440.
            this.MaxReceivedMessageSize = 655360;
        }

        public UIConfigurationSoapProxy(
            string hostname,
            string username,
            string adminPassword,
            string resourceUri,
            DiscoveredFeature discoveredFeature) :
            base(hostname, username, adminPassword, resourceUri)
        {
            this.discoveredFeature = discoveredFeature;

            this.MaxReceivedMessageSize = 655360;
        }

        protected override string GetServiceName()
        {
            return "UIConfigurationService";
        }

        //Spec Ver 1.0 and above.
        public void EndUserSession(String uiContextId)
        {
            // GetProxy sits outside the try in every method here. A failure to obtain a channel
            // therefore propagates without any Abort attempt.
            IUIConfigurationService proxy = GetProxy(false);
            try
            {
                proxy.EndUserSession(uiContextId);

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }

        //Spec Ver 1.0 and above.
        public ApplicationAccessPoint[] GetApplicationAccessPoints(string languageCode)
        {
            ApplicationAccessPoint[] retVal;
            IUIConfigurationService proxy = GetProxy(true);
            try
            {
                GetApplicationAccessPointsRequest parameters = new GetApplicationAccessPointsRequest();
                parameters.languageCode = languageCode;
                GetApplicationAccessPointsResponse response = proxy.GetApplicationAccessPoints(parameters);

                ((IChannel)proxy).Close();
                // A null response is turned into an exception after Close. The catch below handles
                // it like any other failure, aborting the channel and rethrowing.
                if (response == null)
                {
                    throw new Exception("response is null");
                }
                else
                {
                    // Only the response wrapper is checked for null. A non-null response may still
                    // carry a null result array, which is returned as it is.
                    retVal = response.GetApplicationAccessPointsResult;
                }
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
            return retVal;
        }

        //Spec Ver 1.0 and above.
        public BrowserConfiguration GetBrowserConfiguration()
        {
            BrowserConfiguration retVal;
            IUIConfigurationService proxy = GetProxy(true);
            try
            {
                // Operations without a wrapper return the service value directly. Unlike the
                // request and response methods, no null check is made here.
                retVal = proxy.GetBrowserConfiguration();

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
            return retVal;
        }

        //Spec Ver 1.0 and above.
        public string GetCurrentLanguage()
        {
            String retVal;
            IUIConfigurationService proxy = GetProxy(false);
            try
            {
                retVal = proxy.GetCurrentLanguage();

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
            return retVal;
        }

        //Spec Ver 1.0 and above.
        public LocalizedString[] GetCustomMessage()
        {
            LocalizedString[] retVal;
            IUIConfigurationService proxy = GetProxy(true);
            try
            {
                // The request is sent with no fields set. The localized strings come from
                // GetCustomMessageResult after the null-response check.
                GetCustomMessageRequest parameters = new GetCustomMessageRequest();
                GetCustomMessageResponse response = proxy.GetCustomMessage(parameters);

                ((IChannel)proxy).Close();
                if (response == null)
                {
                    throw new Exception("response is null");
                }
                else
                {
                    retVal = response.GetCustomMessageResult;
                }
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
            return retVal;
        }

        //Spec Ver 1.0 and above.
        public HomescreenMessage GetHomescreenMessage()
        {
            HomescreenMessage retVal;
            IUIConfigurationService proxy = GetProxy(true);
            try
            {
                retVal = proxy.GetHomescreenMessage();

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
            return retVal;
        }

        //Spec Ver 1.4 and above.
        public TopLevelButtonRecord GetTopLevelButtonRecord(string buttonId)
        {
            TopLevelButtonRecord retVal;
            IUIConfigurationService proxy = GetProxy(true);
            try
            {
                // The buttonId is forwarded unchanged. Whatever the service returns, including
                // null, is passed back.
                retVal = proxy.GetTopLevelButtonRecord(buttonId);

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
            return retVal;
        }

        //Spec Ver 1.0 and above.
        public TopLevelButtonRecord[] GetTopLevelButtonRecords()
        {
            TopLevelButtonRecord[] retVal;
            IUIConfigurationService proxy = GetProxy(true);
            try
            {
                GetTopLevelButtonRecordsRequest parameters = new GetTopLevelButtonRecordsRequest();
                GetTopLevelButtonRecordsResponse response = proxy.GetTopLevelButtonRecords(parameters);

                ((IChannel)proxy).Close();
                // Follows the same null rule as GetApplicationAccessPoints: a null wrapper throws
                // and aborts, while a null result inside a wrapper is returned.
                if (response == null)
                {
                    throw new Exception("response is null");
                }
                else
                {
                    retVal = response.GetTopLevelButtonRecordsResult;
                }
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
            return retVal;
        }

        //Spec Ver 1.0 and above.
        public KeyValuePair[] GetUIAttributes()
        {
            KeyValuePair[] retVal;
            // Passes false to GetProxy, unlike GetApplicationAccessPoints, GetCustomMessage and
            // GetTopLevelButtonRecords, which pass true.
            IUIConfigurationService proxy = GetProxy(false);
            try
            {
                GetUIAttributesRequest parameters = new GetUIAttributesRequest();
                GetUIAttributesResponse response = proxy.GetUIAttributes(parameters);

                ((IChannel)proxy).Close();
                if (response == null)
                {
                    throw new Exception("response is null");
                }
                else
                {
                    retVal = response.GetUIAttributesResult;
                }
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
            return retVal;
        }

        //Spec Ver 1.0 and above.
        public UIProfile GetUIProfile()
        {
            UIProfile retVal;
            IUIConfigurationService proxy = GetProxy(true);
            try
            {
                retVal = proxy.GetUIProfile();

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
            return retVal;
        }

        //Spec Ver 1.4 and above.
        public void RegisterTopLevelButton(TopLevelButtonRecord topLevelButtonRecord)
        {
            IUIConfigurationService proxy = GetProxy(true);
            try
            {
                proxy.RegisterTopLevelButton(topLevelButtonRecord);

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }

        //Spec Ver 1.0 and above.
        public void ReleaseUIContext(String uiContextId)
        {
            // The GetProxy flag is chosen from the stored feature's minorRevision before any call
            // is made. For example, a minorRevision of "1.1" gives true, while "2.0" or any value
            // other than the three listed gives false. A null feature or a null minorRevision
            // gives true.
            IUIConfigurationService proxy;
            if (discoveredFeature != null && discoveredFeature.minorRevision != null)
            {
                //minor revision 1.0, 1.1, 1.2
                if (discoveredFeature.minorRevision.Equals("1.0") ||
                    discoveredFeature.minorRevision.Equals("1.1") ||
                    discoveredFeature.minorRevision.Equals("1.2"))
                {
                    proxy = GetProxy(true);
                }
                else
                {
                    //any later minor revision
                    proxy = GetProxy(false);
                }
            }
            else
            {
                //if discoveredFeature is not set OR minorRevision is unknown
                //by default use more secure access
                proxy = GetProxy(true);
            }
            // The channel is chosen above the try, so this try covers only the call and Close, as
            // in the other methods.
            try
            {
                proxy.ReleaseUIContext(uiContextId);

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        //Spec Ver 1.0 and above.
        public String ReserveUIContext(BrowserTarget browserTarget)
        {
            String retVal;
            IUIConfigurationService proxy = GetProxy(true);
            try
            {
                // The service's string is returned unchanged.
                retVal = proxy.ReserveUIContext(browserTarget);

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
            return retVal;
        }

        //Spec Ver 1.0 and above.
        public String ReserveUIContext(String webApplicationUri)
        {
            String retVal;
            IUIConfigurationService proxy = GetProxy(true);

            // This overload wraps a bare URI into a BrowserTarget with Plain binding, no network
            // credentials and no initial post query format string. It then makes the same call as
            // the BrowserTarget overload. The URI string is not validated here.
            BrowserTarget browserTarget = new BrowserTarget();
            browserTarget.initialPostQueryFormatString = null;

            WebResource webApplication = new WebResource();
            webApplication.binding = Binding.Plain;
            webApplication.networkCredentials = null;
            webApplication.uri = webApplicationUri;

            browserTarget.webApplication = webApplication;
            try
            {
                retVal = proxy.ReserveUIContext(browserTarget);

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
            return retVal;
        }

        //Spec Ver 1.0 and above.
        public void SetBrowserConfiguration(BrowserConfiguration browserConfiguration)
        {
            IUIConfigurationService proxy = GetProxy(true);
            try
            {
                proxy.SetBrowserConfiguration(browserConfiguration);

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }

        //Spec Ver 1.0 and above.
        public void SetCustomMessage(LocalizedString[] message)
        {
            IUIConfigurationService proxy = GetProxy(true);
            try
            {
                // The message array goes in a request wrapper. No response is read, so only Close
                // and the exception path matter.
                SetCustomMessageRequest parameters = new SetCustomMessageRequest();
                parameters.message = message;
                proxy.SetCustomMessage(parameters);

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }

        //Spec Ver 1.0 and above.
        public void SetHomescreenMessage(HomescreenMessage message)
        {
            IUIConfigurationService proxy = GetProxy(true);
            try
            {
                proxy.SetHomescreenMessage(message);

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }

        //Spec Ver 1.4 and above.
        public void UnregisterTopLevelButton(string buttonId)
        {
            IUIConfigurationService proxy = GetProxy(true);
            try
            {
                proxy.UnregisterTopLevelButton(buttonId);

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }

        //Spec Ver 2.0.
        public KeyValuePair[] GetConfigurableUIAttributes()
        {
            KeyValuePair[] keyValuePairs;
            IUIConfigurationService proxy = GetProxy(false);
            try
            {
                GetConfigurableUIAttributesRequest parameters = new GetConfigurableUIAttributesRequest();
                GetConfigurableUIAttributesResponse response = proxy.GetConfigurableUIAttributes(parameters);

                ((IChannel)proxy).Close();
                // Follows the same null-response rule as the other wrapped calls, but passes false
                // to GetProxy.
                if (response == null)
                {
                    throw new Exception("response is null");
                }
                else
                {
                    keyValuePairs = response.GetConfigurableUIAttributesResult;
                }
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
            return keyValuePairs;
        }

        //Spec Ver 2.0.
        public RemoteReserveResponse ReserveRemoteUIContext(SignedMessage signedMessage)
        {
            RemoteReserveResponse remoteReserveResponse;
            IUIConfigurationService proxy = GetProxy(false);
            try
            {
                // This method does not inspect the signed message. It forwards the message and
                // returns the service's RemoteReserveResponse as received.
                remoteReserveResponse = proxy.ReserveRemoteUIContext(signedMessage);

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
            return remoteReserveResponse;
        }

        //Spec Ver 2.0.
        public void ResetUIInactivityTimer(String uiContextId)
        {
            IUIConfigurationService proxy = GetProxy(false);
            try
            {
                // Passes false to GetProxy and sends the context id unchanged.
                proxy.ResetUIInactivityTimer(uiContextId);

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }
        //Spec Veer 1.52
        public void SetDefaultApplication(String applicationId)
        {
            IUIConfigurationService proxy = GetProxy(true);
            try
            {
                // Both this setter and GetDefaultApplication below pass true to GetProxy. The id
                // string is forwarded unchanged.
                proxy.SetDefaultApplication(applicationId);

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }

        //Spec Veer 1.52
        public string GetDefaultApplication()
        {
            String retVal;
            IUIConfigurationService proxy = GetProxy(true);
            try
            {
                // The service's string is returned as received, including null.
                retVal = proxy.GetDefaultApplication();

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
            return retVal;
        }
    }
}
