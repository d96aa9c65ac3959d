/*
 * Implements and builds a SOAP client for a test service whose operations echo strings and bytes,
 * read browser state, capture the screen, run scripts and inject key and screen presses.
 * TestProxyFactory looks up the service's resource type and revision in a discovery tree and
 * creates a TestSoapProxy bound to the feature's resource URI. Every TestSoapProxy operation
 * follows the same lifecycle: get a typed channel from GetProxy, make exactly one service call,
 * Close the channel on success, or Abort it and rethrow on any exception. The flag passed to
 * GetProxy is set separately for each operation, so a method copied as a template must keep the
 * flag of the operation it wraps.
 */
using System;
using OXPd.Common;
using OXPd.Domain.ServiceDiscovery;
using OXPd.Service.Test;
using IChannel = System.ServiceModel.Channels.IChannel;

namespace OXPd.Helpers
{
    /// <summary>
    /// Resolves the test feature from discovery and returns a ready proxy. It never returns null,
    /// because every path that ends without a proxy throws.
    /// </summary>
    public class TestProxyFactory : ProxyFactory<ITestProxy>
    {
        public override ITestProxy CreateProxy(OXPdDiscoveryTree discoveryTree, string hostname, string username, string adminPassword)
        {
            // Only username is checked here. A null hostname or adminPassword is passed on to the
            // proxy constructor unchanged.
            if (username == null) throw new ArgumentNullException(nameof(username));

            ITestProxy proxy = null;

            // These two strings form the lookup key for the discovery tree and are also reported
            // in the not-found exception, so both places always show the same pair.
            string resourceType = "OXPd:Test";
            string revision = "http://www.hp.com/schemas/imaging/OXPd/service/test/2010/04/14";

            // A null tree is not an error by itself: proxy stays null and control falls through to
            // the not-found exception below.
            if (discoveryTree != null)
            {
                DiscoveredFeature discoveredFeature = discoveryTree.GetDiscoveredFeatureByResourceTypeAndRevision(resourceType, revision);
                if (discoveredFeature != null)
                {
                    // A feature that has a resource URI gets the SOAP proxy. A feature found
                    // without one is rejected with NotSupportedException rather than the not-found
                    // exception.
                    if (discoveredFeature.resourceUri != null)
                    {
                        proxy = new TestSoapProxy(hostname, username, adminPassword, discoveredFeature.resourceUri);
                    }
                    else
                    {
                        throw new NotSupportedException("TestRestProxy is not supported");
                    }
                }

            }

            // Reached with a null proxy when the tree is null or the lookup returned no feature.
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

    /// <summary>
    /// Declared without an access modifier, so it is internal to its assembly. Outside code sees it
    /// only as the ITestProxy that the factory returns.
    /// </summary>
    class TestSoapProxy : SoapProxy<ITestService>, ITestProxy
    {
        public TestSoapProxy(string hostname, string username, string adminPassword, string resourceUri) :
            base(hostname, username, adminPassword, resourceUri)
        {
            // This is four times the 655360 receive limit that the UI configuration proxy sets.
            // Operations of this proxy return byte arrays such as screen captures and binary
            // echoes.
            this.MaxReceivedMessageSize = 2621440;
            this.SendTimeoutInMinutes = 10; // Default Timeout set to 10 minutes
        }

        protected override string GetServiceName()
        {
            return "TestService";
        }

        /// <summary>
        /// Answers locally without contacting the service. It returns a new one-element array on
        /// every call, so a caller may change the array without affecting later results.
        /// </summary>
        public Binding[] GetSupportedCallbackBindings()
        {
            return new Binding[] { Binding.Soap12 };
        }
        public string SyncEchoString(string message, uint millisecondsDelay)
        {

            // GetProxy is called outside the try. If it throws, there is no channel to abort, and
            // the exception goes straight to the caller.
            ITestService proxy = GetProxy(false);
            try
            {
                // The result is read before Close, so a failure while closing still reaches the
                // catch, which aborts and rethrows. The string is returned only after a clean
                // close.
                string result = proxy.SyncEchoString(message, millisecondsDelay);

                ((IChannel)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                // A bare throw rethrows the original exception with its stack trace, so callers
                // see the service or channel error rather than one raised by this wrapper.
                throw;
            }
        }

        public void AsyncEchoString(string message, uint millisecondsDelay, WebResourceWithTimeout callback)
        {
            ITestService proxy = GetProxy(false);
            try
            {
                // Returns once the request call and Close complete. The callback is only forwarded
                // to the service along with the message and delay, and this method never reads it.
                proxy.AsyncEchoString(message, millisecondsDelay, callback);
                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }

        //Added in Spec Version 1.1 
        public byte[] SyncEchoBinary(byte[] data, uint millisecondsDelay)
        {
            ITestService proxy = GetProxy(false);
            try
            {
                // Binary echo goes through a request and response message pair instead of plain
                // parameters. The bytes are unwrapped from SyncEchoBinaryResult after Close.
                SyncEchoBinaryRequest parameters = new SyncEchoBinaryRequest(data, millisecondsDelay);
                SyncEchoBinaryResponse response = proxy.SyncEchoBinary(parameters);

                ((IChannel)proxy).Close();
                return response.SyncEchoBinaryResult;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public void AsyncEchoBinary(byte[] data, uint millisecondsDelay, WebResourceWithTimeout callback)
        {
            ITestService proxy = GetProxy(false);
            try
            {
                // The callback travels inside the request message together with the data and
                // delay. No response value is read.
                AsyncEchoBinaryRequest parameters = new AsyncEchoBinaryRequest(data, millisecondsDelay, callback);
                proxy.AsyncEchoBinary(parameters);

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }


        public String ExecuteJavaScript(String uiContextId, String script)
        {

            // Passes true to GetProxy, while the echo methods and GetBrowserState pass false.
            ITestService proxy = GetProxy(true);
            try
            {
                String result = proxy.ExecuteJavaScript(uiContextId, script);

                ((IChannel)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }

        public BrowserState GetBrowserState()
        {

            ITestService proxy = GetProxy(false);
            try
            {
                // The BrowserState object from the service is returned as received, with no null
                // check.
                BrowserState result = proxy.GetBrowserState();

                ((IChannel)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }

        public byte[] GetScreenCapture()
        {

            ITestService proxy = GetProxy(true);
            try
            {
                // The request message is sent with no fields set. The capture bytes come back in
                // GetScreenCaptureResult.
                GetScreenCaptureRequest parameters = new GetScreenCaptureRequest();
                GetScreenCaptureResponse response = proxy.GetScreenCapture(parameters);

                ((IChannel)proxy).Close();
                return response.GetScreenCaptureResult;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }

        public void PressKey(KeyCode key, bool isAltPressed, bool isControlPressed, bool isShiftPressed)
        {

            ITestService proxy = GetProxy(true);
            try
            {
                // The key and the three modifier flags are sent together in a single call.
                proxy.PressKey(key, isAltPressed, isControlPressed, isShiftPressed);

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }

        /// <summary>
        /// The ushort type itself limits each coordinate to the range 0 through 65535. No further
        /// range check is made before sending.
        /// </summary>
        public void PressScreen(ushort xCoord, ushort yCoord)
        {

            ITestService proxy = GetProxy(true);
            try
            {
                proxy.PressScreen(xCoord, yCoord);

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }

        public void SetCaret(bool visible)
        {

            ITestService proxy = GetProxy(true);
            try
            {
                proxy.SetCaret(visible);

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }

        public bool IsServiceEnabled()
        {

            ITestService proxy = GetProxy(false);
            try
            {
                bool result = proxy.IsServiceEnabled();

                ((IChannel)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }

        public void EnableService()
        {

            ITestService proxy = GetProxy(true);
            try
            {
                proxy.EnableService();

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }

        public void DisableService()
        {

            ITestService proxy = GetProxy(false);
            try
            {
                proxy.DisableService();

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }

        /// <summary>
        /// The payload container is sent unchanged, and the service's container is returned
        /// unchanged. This class inspects neither.
        /// </summary>
        public XMLElementContainer GetTestStatistics(XMLElementContainer payload)
        {

            ITestService proxy = GetProxy(true);
            try
            {
                XMLElementContainer result = proxy.GetTestStatistics(payload);

                ((IChannel)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }

        public XMLElementContainer GetTestConfiguration()
        {

            ITestService proxy = GetProxy(true);
            try
            {
                XMLElementContainer result = proxy.GetTestConfiguration();

                ((IChannel)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }

        /// <summary>
        /// The access point id is forwarded unchanged. Nothing here checks it against the access
        /// points the service reports.
        /// </summary>
        public void LaunchAppAccessPoint(string appAccessPointId)
        {

            ITestService proxy = GetProxy(true);
            try
            {
                proxy.LaunchAppAccessPoint(appAccessPointId);

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }

        public void SetTestConfiguration(XMLElementContainer config)
        {

            ITestService proxy = GetProxy(true);
            try
            {
                // The configuration container is sent as given. This is the write counterpart of
                // GetTestConfiguration.
                proxy.SetTestConfiguration(config);

                ((IChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();

                throw;
            }
        }
    }
}
