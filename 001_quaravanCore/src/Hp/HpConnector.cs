/*
 * Wraps the OXPd web services of one networked device behind a single connector object that
 * resolves the device record, optionally pings it, and then drives installation, login, panel
 * messages, copy, scan, print, accessory, certificate and panel-test operations. Each public
 * method builds a short-lived nested helper bound to the device, and that helper asks the static
 * Proxy class for a service proxy. Proxy keeps one discovery tree per IP address in a process-wide
 * dictionary, so only the first request for an address pays for discovery. Registration ids and
 * panel state such as agent GUIDs, button ids and LastPage are stored on the device's HpOrNull
 * record, and later calls read them back, so the order of registration steps matters. Copy and
 * scan starts reload the session and create job records keyed by the GUID the device returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web;
using OXPd.Common;
using OXPd.Domain.ServiceDiscovery;
using OXPd.Helpers;
using OXPd.Service.Accessories;
using OXPd.Service.Authentication;
using OXPd.Service.Authorization;
using OXPd.Service.Copy;
using OXPd.Service.DeviceInfo;
using OXPd.Service.Quota;
using OXPd.Service.Scan;
using OXPd.Service.Statistics;
using OXPd.Service.Test;
using OXPd.Service.UIConfiguration;

namespace quaravan.Core.Hp
{
    /// <summary>
    /// Holds one resolved device, and every public method delegates to a nested helper created for
    /// that call. The helpers keep no state between calls apart from what they write onto the
    /// device record and the static caches in Proxy, Copy and Test.
    /// </summary>
    public class HpConnector
    {
        /// <summary>
        /// Central factory for every OXPd service proxy used in this class. Each Get method follows
        /// the same steps: reuse or build the discovery tree for the device IP, then create the
        /// proxy with that tree, the IP and the HpOrNull AdminPass.
        /// </summary>
        class Proxy
        {
            /// <summary>
            /// Keyed by the device IP string and shared by all threads and all devices. The shown
            /// code only adds entries, so a tree found once for an address is reused for the rest
            /// of the process, even if the device is later reconfigured.
            /// </summary>
            static System.Collections.Concurrent.ConcurrentDictionary<string, OXPdDiscoveryTree> trees = new System.Collections.Concurrent.ConcurrentDictionary<string, OXPdDiscoveryTree>();

            /// <summary>
            /// Runs OXPd discovery against the configured port and SSL flag and times it, so slow
            /// discovery shows up in the general log next to the IP.
            /// </summary>
            private static OXPdDiscoveryTree GetNewTree(string ip)
            {
                Core.Log.Logger.General().Info(ip, "GetOXPdDiscoveryTree start (Port=" + Core.App.Config.HpOxpPort + " Ssl=" + Core.App.Config.HpOxpSsl + ")");
                Stopwatch sw = new Stopwatch();
                sw.Start();
                // The port is cast to short, so the configured value must fit in a signed 16-bit
                // range for the cast to keep it unchanged.
                OXPdDiscoveryTree T = DiscoveryTreeTranslator.GetOXPdDiscoveryTree(ip, (short)Core.App.Config.HpOxpPort, Core.App.Config.HpOxpSsl);
                // TryAdd keeps whichever tree was stored first if two callers miss the cache at
                // the same moment. Each caller still returns the tree it built itself.
                trees.TryAdd(ip, T);

                Core.Log.Logger.General().Info(ip, "GetOXPdDiscoveryTree done in " + sw.ElapsedMilliseconds + " ms");

                return T;
            }

            /// <summary>
            /// Used by the Authentication helper for agent registration and for reserving and
            /// releasing the authentication context. The AdminPass read through HpOrNull is the
            /// credential given to the proxy, so a wrong password shows up as a failure of the
            /// service call, not here.
            /// </summary>
            internal static IAuthenticationProxy GetAuthenticationProxy(DB.IDevice device)
            {
                OXPdDiscoveryTree T = null;
                // Checking ContainsKey and then indexing means a cached tree is used without any
                // further contact with the device. Only a cache miss triggers the slow discovery
                // in GetNewTree.
                if (trees.ContainsKey(device.IpAddress))
                    T = trees[device.IpAddress];
                else
                    T = GetNewTree(device.IpAddress);

                // A new factory object is created on every call. Only the discovery tree is
                // cached, not the proxy itself.
                return (new AuthenticationProxyFactory()).CreateProxy(T, device.IpAddress, device.HpOrNull.AdminPass);
            }

            /// <summary>
            /// Used by the Authorization helper to read and write the authorization configuration
            /// and to fetch the device's permission list. It follows the same cache-or-discover
            /// steps as GetAuthenticationProxy.
            /// </summary>
            public static IAuthorizationProxy GetAuthorizationProxy(DB.IDevice device)
            {
                OXPdDiscoveryTree T = null;
                if (trees.ContainsKey(device.IpAddress))
                    T = trees[device.IpAddress];
                else
                    T = GetNewTree(device.IpAddress);

                return (new AuthorizationProxyFactory()).CreateProxy(T, device.IpAddress, device.HpOrNull.AdminPass);
            }

            /// <summary>
            /// Used by the Statistics helper to register, list and unregister statistics agents on
            /// the device.
            /// </summary>
            public static IStatisticsProxy GetStatisticsProxy(DB.IDevice device)
            {
                OXPdDiscoveryTree T = null;
                if (trees.ContainsKey(device.IpAddress))
                    T = trees[device.IpAddress];
                else
                    T = GetNewTree(device.IpAddress);

                return (new StatisticsProxyFactory()).CreateProxy(T, device.IpAddress, device.HpOrNull.AdminPass);
            }

            /// <summary>
            /// Used by the Quota helper to read, set and clear the quota configuration.
            /// </summary>
            public static IQuotaProxy GetQuotaProxy(DB.IDevice device)
            {
                OXPdDiscoveryTree T = null;
                if (trees.ContainsKey(device.IpAddress))
                    T = trees[device.IpAddress];
                else
                    T = GetNewTree(device.IpAddress);

                return (new QuotaProxyFactory()).CreateProxy(T, device.IpAddress, device.HpOrNull.AdminPass);
            }

            /// <summary>
            /// Used by IppClient for job attribute queries and print job cancellation.
            /// </summary>
            public static IIppProxy GetIppProxy(DB.IDevice device)
            {
                OXPdDiscoveryTree T = null;
                if (trees.ContainsKey(device.IpAddress))
                    T = trees[device.IpAddress];
                else
                    T = GetNewTree(device.IpAddress);

                return (new IppProxyFactory()).CreateProxy(T, device.IpAddress, device.HpOrNull.AdminPass);
            }

            /// <summary>
            /// Used for top-level buttons, UI context reservation, inactivity timer resets, default
            /// application, home screen message and session end.
            /// </summary>
            public static IUIConfigurationProxy GetUIConfigurationProxy(DB.IDevice device)
            {
                OXPdDiscoveryTree T = null;
                if (trees.ContainsKey(device.IpAddress))
                    T = trees[device.IpAddress];
                else
                    T = GetNewTree(device.IpAddress);

                return (new UIConfigurationProxyFactory()).CreateProxy(T, device.IpAddress, device.HpOrNull.AdminPass);
            }

            /// <summary>
            /// Used by the Accessories helper for accessory registration, enumeration,
            /// unregistration and the HID read calls.
            /// </summary>
            public static IAccessoriesProxy GetAccessoriesProxy(DB.IDevice device)
            {
                OXPdDiscoveryTree T = null;
                if (trees.ContainsKey(device.IpAddress))
                    T = trees[device.IpAddress];
                else
                    T = GetNewTree(device.IpAddress);

                return (new AccessoriesProxyFactory()).CreateProxy(T, device.IpAddress, device.HpOrNull.AdminPass);
            }

            /// <summary>
            /// Used by the Copy helper, including the static GetDeviceStatus, which passes its
            /// device in directly.
            /// </summary>
            public static ICopyProxy GetCopyProxy(DB.IDevice device)
            {
                OXPdDiscoveryTree T = null;
                if (trees.ContainsKey(device.IpAddress))
                    T = trees[device.IpAddress];
                else
                    T = GetNewTree(device.IpAddress);

                return (new CopyProxyFactory()).CreateProxy(T, device.IpAddress, device.HpOrNull.AdminPass);
            }

            /// <summary>
            /// Used by the Scan helper for option profiles, defaults, ticket validation, job start
            /// and cancel.
            /// </summary>
            public static IScanProxy GetScanProxy(DB.IDevice device)
            {
                OXPdDiscoveryTree T = null;
                if (trees.ContainsKey(device.IpAddress))
                    T = trees[device.IpAddress];
                else
                    T = GetNewTree(device.IpAddress);

                return (new ScanProxyFactory()).CreateProxy(T, device.IpAddress, device.HpOrNull.AdminPass);
            }

            /// <summary>
            /// Used by DeviceInfo to read the manufacturer and customer info that Install copies
            /// onto the device record.
            /// </summary>
            public static IDeviceInfoProxy GetDeviceInfoProxy(DB.IDevice device)
            {
                OXPdDiscoveryTree T = null;
                if (trees.ContainsKey(device.IpAddress))
                    T = trees[device.IpAddress];
                else
                    T = GetNewTree(device.IpAddress);

                return (new DeviceInfoProxyFactory()).CreateProxy(T, device.IpAddress, device.HpOrNull.AdminPass);
            }

            /// <summary>
            /// Used by the panel test methods at the end of HpConnector and by Test.StartTimeout,
            /// which later disables the service again.
            /// </summary>
            public static ITestProxy GetTestProxy(DB.IDevice device)
            {
                OXPdDiscoveryTree T = null;
                if (trees.ContainsKey(device.IpAddress))
                    T = trees[device.IpAddress];
                else
                    T = GetNewTree(device.IpAddress);

                return (new TestProxyFactory()).CreateProxy(T, device.IpAddress, device.HpOrNull.AdminPass);
            }

            /// <summary>
            /// Used by CertificateManagement to import or remove a certificate given as raw bytes.
            /// </summary>
            public static ICertificateManagementProxy GetCertificateManagementProxy(DB.IDevice device)
            {
                OXPdDiscoveryTree T = null;
                if (trees.ContainsKey(device.IpAddress))
                    T = trees[device.IpAddress];
                else
                    T = GetNewTree(device.IpAddress);

                return (new CertificateManagementProxyFactory()).CreateProxy(T, device.IpAddress, device.HpOrNull.AdminPass);
            }
        }


        /// <summary>
        /// Manages the device's authorization proxy configuration and mirrors the device permission
        /// list into the local HpOrNull record.
        /// </summary>
        class Authorization
        {
            private DB.IDevice device;

            /// <summary>
            /// Refuses devices without an HpOrNull record, so the methods below can use HpOrNull
            /// without a null check.
            /// </summary>
            public Authorization(DB.IDevice device)
            {
                if (device.HpOrNull == null)
                    throw new Exception("Device " + device.IpAddress + " is not a HP device");
                this.device = device;
            }

            /// <summary>
            /// Fetches permissions in the language from the app configuration and replaces the
            /// locally stored set. If GetPermissions throws, the local set is left unchanged,
            /// because the removal runs only after the fetch succeeds.
            /// </summary>
            public void UpdateAllPermissions()
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                Core.Log.Logger.General().Info(device.IpAddress, "Start");

                IAuthorizationProxy p = Proxy.GetAuthorizationProxy(device);
                // The configured language is mapped to a device language code by HpTools, and each
                // permission's localizedName comes back in that language.
                Permission[] permissions = p.GetPermissions(HpTools.GetLanguageCodeFromLang(Core.App.Config.Language));

                // Clearing before re-adding makes the local list an exact copy of the device list,
                // so permissions removed on the device also disappear locally.
                device.HpOrNull.RemoveAllPermissions();
                foreach (Permission permission in permissions)
                {
                    device.HpOrNull.AddPermission(permission.id, permission.name, permission.localizedName.value);
                }

                Core.Log.Logger.General().Info(device.IpAddress, "Finished in " + sw.ElapsedMilliseconds + " ms");
            }

            /// <summary>
            /// Clears the authorization configuration on the device and forgets its id locally.
            /// </summary>
            public void RemoveAuthorization()
            {
                IAuthorizationProxy p = Proxy.GetAuthorizationProxy(device);
                OXPd.Service.Authorization.ProxyConfiguration proxyConfiguration = null;

                // Sending a null configuration to SetConfiguration is how this class clears the
                // authorization settings on the device.
                p.SetConfiguration(proxyConfiguration);
                // With the GUID emptied, the next SetAuthorization generates a fresh id instead of
                // reusing this one.
                device.HpOrNull.AuthorizationGuid = string.Empty;

                Core.Log.Logger.General().Info(device.IpAddress, "RemoveAuthorization done.");
            }

            /// <summary>
            /// Builds a full authorization configuration that points the device at this server's
            /// AuthorizationAgent SOAP 1.2 endpoint and uploads it in a single SetConfiguration
            /// call.
            /// </summary>
            public void SetAuthorization()
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                Core.Log.Logger.General().Info(device.IpAddress, "Start");

                IAuthorizationProxy p = Proxy.GetAuthorizationProxy(device);

                OXPd.Service.Authorization.ProxyConfiguration proxyConfiguration = new OXPd.Service.Authorization.ProxyConfiguration();
                // The GUID is created only when none is stored, so repeated calls rewrite the same
                // configuration id.
                if (string.IsNullOrEmpty(device.HpOrNull.AuthorizationGuid))
                    device.HpOrNull.AuthorizationGuid = Guid.NewGuid().ToString();
                proxyConfiguration.name = HpTools.GetName();
                proxyConfiguration.localizedName = new LocalizedString[] { new LocalizedString() { value = HpTools.GetName(), code = "en-US" } };
                proxyConfiguration.localizedDescription = new LocalizedString[] { new LocalizedString() { value = HpTools.GetName(), code = "en-US" } };
                proxyConfiguration.id = device.HpOrNull.AuthorizationGuid;
                // The device IP is used as the server context id, which lets this server tell
                // devices apart when the device calls back. The authentication agent and other
                // registrations use the same convention.
                proxyConfiguration.serverContextId = device.IpAddress;
                proxyConfiguration.enableSignInChoice = false;
                proxyConfiguration.authorizationAgent = new WebResourceWithTimeout();
                proxyConfiguration.authorizationAgent.binding = Binding.Soap12;
                // The agent address is the service base address from HpTools plus a fixed path, so
                // the service base address must be reachable from the device.
                proxyConfiguration.authorizationAgent.uri = HpTools.GetServiceAddress() + "/AuthorizationAgent/AuthorizationAgentService.svc";
                proxyConfiguration.authorizationAgent.connectionTimeout = Core.App.Config.HpConnectionTimeout;
                proxyConfiguration.authorizationAgent.responseTimeout = Core.App.Config.HpResponseTimeout;
                proxyConfiguration.guestPermissionSet = null;
                proxyConfiguration.guestUserOverrides = null;
                proxyConfiguration.addNewPermissionToGuestPermissionSet = false;
                // Links the configuration to the authentication agent by its GUID. That GUID is
                // set by Authentication.RegisterAuthenticationAgent, which is why Install
                // registers authentication before calling this method. If no agent is registered
                // yet, the field is sent as an empty or null string.
                proxyConfiguration.defaultSignInMethod = device.HpOrNull.AuthenticationGuid;
                proxyConfiguration.enableChangeNotification = true;
                proxyConfiguration.changeNotificationMaxRetries = (ushort)0;
                proxyConfiguration.changeNotificationRetryInterval = (ushort)1;
                proxyConfiguration.permissionToSignInMethodMap = null;

                p.SetConfiguration(proxyConfiguration);

                Core.Log.Logger.General().Info(device.IpAddress, "Finished in " + sw.ElapsedMilliseconds + " ms");
            }

            /// <summary>
            /// Returns the live configuration from the device. GetAuthorizationUri and
            /// GetConfigurationForManagement both handle a null result.
            /// </summary>
            public OXPd.Service.Authorization.ProxyConfiguration GetAuthorization()
            {
                return Proxy.GetAuthorizationProxy(device).GetConfiguration();
            }
        }


        /// <summary>
        /// Registers and removes the authentication agent and reserves or releases the
        /// authentication context, storing the agent GUID on the HpOrNull record.
        /// </summary>
        class Authentication
        {
            private DB.IDevice device;

            public Authentication(DB.IDevice device)
            {
                if (device.HpOrNull == null)
                    throw new Exception("Device " + device.IpAddress + " is not a HP device");
                this.device = device;
            }

            /// <summary>
            /// Registers this server as the device's authentication agent, with a SOAP 1.2 callback
            /// and a browser page that the panel shows for sign-in.
            /// </summary>
            public void RegisterAuthenticationAgent()
            {
                IAuthenticationProxy p = Proxy.GetAuthenticationProxy(device);

                // Reuses the stored GUID when there is one, so re-registration updates the same
                // agent id. UnregisterAll* and UnregisterAuthentication clear it, which gives the
                // next registration a fresh id.
                if (string.IsNullOrEmpty(device.HpOrNull.AuthenticationGuid))
                    device.HpOrNull.AuthenticationGuid = Guid.NewGuid().ToString();

                AuthenticationAgentRecord a = new AuthenticationAgentRecord();
                a.id = device.HpOrNull.AuthenticationGuid;
                a.name = HpTools.GetName();
                a.localizedName = new LocalizedString[] { new LocalizedString() { value = HpTools.GetName(), code = "en-US" } };
                a.localizedDescription = new LocalizedString[] { new LocalizedString() { value = HpTools.GetName(), code = "en-US" } };
                a.authenticationAgent = new WebResourceWithTimeout() { connectionTimeout = Core.App.Config.HpConnectionTimeout, responseTimeout = Core.App.Config.HpResponseTimeout, uri = HpTools.GetServiceAddress() + "/AuthenticationAgent/AuthenticationAgentService.svc", binding = Binding.Soap12 };
                a.enablePrePromptCheck = false;
                Core.Log.Logger.General().Info(device.IpAddress, "UseEmbedded=" + (device.HpOrNull.LoginType == ToolBox.Misc.EHpPanelLoginType.Embedded).ToString());
                // The Embedded login type shows the credentials page and any other value shows the
                // login page. Both pages receive ServerContextId set to the device IP in the
                // initial post query.
                if (device.HpOrNull.LoginType == ToolBox.Misc.EHpPanelLoginType.Embedded)
                    a.userPromptTarget = new BrowserTargetCommon() { initialPostQueryFormatString = "ServerContextId=" + device.IpAddress, webApplication = new WebResource() { uri = HpTools.GetWebServerAddress() + "/?page=credentials", binding = Binding.Plain } };
                else
                    a.userPromptTarget = new BrowserTargetCommon() { initialPostQueryFormatString = "ServerContextId=" + device.IpAddress, webApplication = new WebResource() { uri = HpTools.GetWebServerAddress() + "/?page=login", binding = Binding.Plain } };
                a.enableSignoutNotification = true;
                a.signoutNotificationMaxRetries = Core.App.Config.HpRetries;
                a.signoutNotificationRetryInterval = Core.App.Config.HpRetryInterval;
                // The same IP-based context id is sent here and in the prompt query string, so the
                // server can match agent calls and page requests to one device.
                a.serverContextId = device.IpAddress;
                p.RegisterAuthenticationAgent(a);

                Core.Log.Logger.General().Info(device.IpAddress, "RegisterAuthenticationAgent done");
            }


            /// <summary>
            /// Asks the device to start the sign-in flow for the registered agent GUID. It retries
            /// because the call can fail while the panel is busy.
            /// </summary>
            public void ReserveAuthenticationContext()
            {
                IAuthenticationProxy p = Proxy.GetAuthenticationProxy(device);
                int tries = 5;
                Exception thrownexc = null;
                // With tries = 5 the method makes up to five attempts and sleeps 2000 ms after
                // each failure, including the last, so a device that always fails costs about 10
                // seconds before the last error is rethrown.
                while (tries > 0)
                {
                    tries--;
                    try
                    {
                        p.ReserveAuthenticationContext(device.HpOrNull.AuthenticationGuid);
                        return;
                    }
                    catch (Exception ex)
                    {
                        Core.Log.Logger.General().Error(device.IpAddress, "Error=" + ex.Message + " Tries left=" + tries);
                        thrownexc = ex;
                    }
                    // Reached only after a failed attempt, because a successful attempt returns
                    // from inside the try.
                    Thread.Sleep(2000);
                }

                // Rethrows the exception from the final attempt. thrownexc is non-null whenever
                // the loop ends without returning.
                if (thrownexc != null)
                    throw thrownexc;
            }

            /// <summary>
            /// Releases the authentication context whose id is read through
            /// AuthenticationContextIdRefreshed on the HpOrNull record.
            /// </summary>
            public void ReleaseAuthenticationContext()
            {
                IAuthenticationProxy p = Proxy.GetAuthenticationProxy(device);
                try
                {
                    p.ReleaseAuthenticationContext(device.HpOrNull.AuthenticationContextIdRefreshed);
                }
                catch (Exception ex)
                {
                    Core.Log.Logger.General().Info(device.IpAddress, ex.Message);
                    // Any failure is logged and wrapped in HpConnectionException with the original
                    // as inner exception, so callers can tell connection problems apart from other
                    // errors.
                    throw new HpConnectionException(ex.Message, ex);
                }
            }

            /// <summary>
            /// Returns null when the device reports no record array. An empty array is passed
            /// through as is.
            /// </summary>
            public AuthenticationAgentRecord[] GetAllAuthentication()
            {
                IAuthenticationProxy p = Proxy.GetAuthenticationProxy(device);
                AuthenticationAgentRecord[] agents = p.GetAuthenticationAgentRecords();
                if (agents == null)
                {
                    Core.Log.Logger.General().Info(device.IpAddress, "AuthenticationAgentRecord[] = null");
                    return null;
                }
                Core.Log.Logger.General().Info(device.IpAddress, "Found " + agents.Length + " AuthenticationAgentRecord");
                return agents;
            }

            /// <summary>
            /// Unregisters every authentication agent on the device, including those of other
            /// software, and then clears the stored GUID.
            /// </summary>
            public void UnregisterAllAuthentication()
            {
                IAuthenticationProxy p = Proxy.GetAuthenticationProxy(device);

                AuthenticationAgentRecord[] agents = p.GetAuthenticationAgentRecords();

                if (agents == null)
                {
                    Core.Log.Logger.General().Info(device.IpAddress, "AuthenticationAgentRecord[] = null");
                    return;
                }

                Core.Log.Logger.General().Info(device.IpAddress, "Found " + agents.Length + " AuthenticationAgentRecord");

                foreach (AuthenticationAgentRecord agent in agents)
                {
                    p.UnregisterAuthenticationAgent(agent.id);
                    Core.Log.Logger.General().Info(device.IpAddress, "UnregisterAuthenticationAgent " + agent.name + " done");
                }

                // Reached only when the device returned a list. On a null list the method returns
                // early and the stored GUID stays in place.
                device.HpOrNull.AuthenticationGuid = string.Empty;
            }

            /// <summary>
            /// Unregisters only agents whose name starts with ApplicationInfo.Product.DisplayName
            /// and leaves other vendors' agents in place.
            /// </summary>
            public void UnregisterAllOwnAuthentication()
            {
                IAuthenticationProxy p = Proxy.GetAuthenticationProxy(device);

                AuthenticationAgentRecord[] agents = p.GetAuthenticationAgentRecords();

                if (agents == null)
                {
                    Core.Log.Logger.General().Info(device.IpAddress, "AuthenticationAgentRecord[] = null");
                    return;
                }

                Core.Log.Logger.General().Info(device.IpAddress, "Found " + agents.Length + " AuthenticationAgentRecord");

                foreach (AuthenticationAgentRecord agent in agents)
                {
                    // The name prefix is the only test, so any agent registered under a name that
                    // starts with DisplayName is removed, whatever GUID it has.
                    if (agent.name.StartsWith(ApplicationInfo.Product.DisplayName))
                    {
                        p.UnregisterAuthenticationAgent(agent.id);
                        Core.Log.Logger.General().Info(device.IpAddress, "UnregisterAuthenticationAgent " + agent.name + " done");
                    }
                }

                // Cleared after the loop even when no agent matched, so the next registration uses
                // a new GUID.
                device.HpOrNull.AuthenticationGuid = string.Empty;
            }

            /// <summary>
            /// Does nothing when no GUID is stored. Otherwise it removes only the agent with that
            /// exact id.
            /// </summary>
            public void UnregisterAuthentication()
            {
                if (string.IsNullOrEmpty(device.HpOrNull.AuthenticationGuid) == false)
                {
                    IAuthenticationProxy p = Proxy.GetAuthenticationProxy(device);
                    p.UnregisterAuthenticationAgent(device.HpOrNull.AuthenticationGuid);
                    device.HpOrNull.AuthenticationGuid = string.Empty;
                    Core.Log.Logger.General().Info(device.IpAddress, "UnregisterAuthenticationAgent done");
                }
            }
        }

        /// <summary>
        /// Reads, sets and clears the quota proxy configuration, storing the quota id on the
        /// HpOrNull record.
        /// </summary>
        class Quota
        {
            private DB.IDevice device;

            public Quota(DB.IDevice device)
            {
                if (device.HpOrNull == null)
                    throw new Exception("Device " + device.IpAddress + " is not a HP device");
                this.device = device;
            }

            public OXPd.Service.Quota.ProxyConfiguration GetConfiguration()
            {
                return Proxy.GetQuotaProxy(device).GetConfiguration();
            }

            /// <summary>
            /// Clears the quota configuration by sending null. Unlike RemoveAuthorization, it does
            /// not clear QuotaGuid, so a later SetConfiguration reuses the old id.
            /// </summary>
            public void RemoveConfiguration()
            {
                IQuotaProxy p = Proxy.GetQuotaProxy(device);
                OXPd.Service.Quota.ProxyConfiguration proxyConfiguration = null;
                p.SetConfiguration(proxyConfiguration);
            }

            /// <summary>
            /// Registers this server's QuotaAgent SOAP 1.2 endpoint and two message pages shown on
            /// the panel when a limit is reached or before a job starts.
            /// </summary>
            public void SetConfiguration()
            {
                IQuotaProxy p = Proxy.GetQuotaProxy(device);
                OXPd.Service.Quota.ProxyConfiguration proxyConfiguration = new OXPd.Service.Quota.ProxyConfiguration();

                // Same reuse rule as the other agents: a GUID is created once and kept for later
                // uploads.
                if (string.IsNullOrEmpty(device.HpOrNull.QuotaGuid))
                    device.HpOrNull.QuotaGuid = Guid.NewGuid().ToString();
                proxyConfiguration.id = device.HpOrNull.QuotaGuid;
                proxyConfiguration.name = HpTools.GetName();
                proxyConfiguration.localizedName = new LocalizedString[] { new LocalizedString() { value = HpTools.GetName(), code = "en-US" } };
                proxyConfiguration.localizedDescription = new LocalizedString[] { new LocalizedString() { value = HpTools.GetName(), code = "en-US" } };
                proxyConfiguration.serverContextId = device.IpAddress;
                proxyConfiguration.enablePostAuthCreditsStringCheck = true;
                proxyConfiguration.enableStartJobPrePromptCheck = true;
                proxyConfiguration.quotaAgent = new WebResourceWithTimeout();
                proxyConfiguration.quotaAgent.binding = Binding.Soap12;
                proxyConfiguration.quotaAgent.uri = HpTools.GetServiceAddress() + "/QuotaAgent/QuotaAgentService.svc";
                proxyConfiguration.quotaAgent.connectionTimeout = Core.App.Config.HpConnectionTimeout;
                proxyConfiguration.quotaAgent.responseTimeout = Core.App.Config.HpResponseTimeout;
                proxyConfiguration.quotaAgent.networkCredentials = null;
                // Reconcile retries are fixed at 5 with an interval of 60 and do not follow the
                // HpRetries settings used elsewhere in this class.
                proxyConfiguration.reconcileMaxRetries = (ushort)5;
                proxyConfiguration.reconcileRetryInterval = (ushort)60;
                // Both prompt targets open the panel's message page, and the message_label
                // parameter selects which text key that page shows.
                proxyConfiguration.limitReachedUserPromptTarget = new BrowserTargetCommon();
                proxyConfiguration.limitReachedUserPromptTarget.initialPostQueryFormatString = "limitReachedUserPromptTarget_initialPostQueryFormatString";
                proxyConfiguration.limitReachedUserPromptTarget.webApplication = new WebResource();
                proxyConfiguration.limitReachedUserPromptTarget.webApplication.binding = Binding.Plain;
                proxyConfiguration.limitReachedUserPromptTarget.webApplication.uri = HpTools.GetWebServerAddress() + "/?page=message&message_label=limitReachedUserPromptTarget&message_ok=ok";
                proxyConfiguration.limitReachedUserPromptTarget.webApplication.networkCredentials = null;
                proxyConfiguration.startJobUserPromptTarget = new BrowserTargetCommon();
                proxyConfiguration.startJobUserPromptTarget.initialPostQueryFormatString = "startJobUserPromptTarget_initialPostQueryFormatString";
                proxyConfiguration.startJobUserPromptTarget.webApplication = new WebResource();
                proxyConfiguration.startJobUserPromptTarget.webApplication.binding = Binding.Plain;
                proxyConfiguration.startJobUserPromptTarget.webApplication.uri = HpTools.GetWebServerAddress() + "/?page=message&message_label=startJobUserPromptTarget&message_ok=ok";
                proxyConfiguration.startJobUserPromptTarget.webApplication.networkCredentials = null;
                p.SetConfiguration(proxyConfiguration);

                Core.Log.Logger.General().Info(device.IpAddress, "SetQuota done");
            }
        }

        /// <summary>
        /// Manages what appears on the device panel: top-level buttons, UI context reservation,
        /// default application, home screen message, inactivity timer and session end.
        /// </summary>
        class UiConfiguration
        {
            private DB.IDevice device;

            public UiConfiguration(DB.IDevice device)
            {
                if (device.HpOrNull == null)
                    throw new Exception("Device " + device.IpAddress + " is not a HP device");
                // The device is reloaded from the database by Oid instead of keeping the passed
                // instance, so the helper works on the stored record. The HpOrNull check above
                // still runs on the passed instance.
                this.device = DB.DataBase.DeviceFactory.FindByOID(device.Oid);
            }

            /// <summary>
            /// Registers up to three panel buttons, one each for print, copy and scan, depending on
            /// the flags. Each button gets a new GUID, which is stored in the matching
            /// TopLevelButton*Id field. If the icon file cannot be read or a registration fails,
            /// the exception stops the method and buttons registered earlier in the same call stay
            /// on the device.
            /// </summary>
            public void RegisterTopLevelButton(bool print, bool copy, bool scan)
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                Core.Log.Logger.General().Info(device.IpAddress, "Start");

                IUIConfigurationProxy p = Proxy.GetUIConfigurationProxy(device);

                string panelInfo = string.Empty;

                // In development mode every title gets a suffix of a dot plus the last part of the
                // configured IP address, so a configured address ending in 57 adds ".57". This
                // helps tell several test servers apart on one panel.
                if (Core.App.Config.DevelopmentMode)
                    panelInfo = "." + Core.App.Config.IpAddress.Split('.').Last();

                if (print)
                {
                    // Seven localized entries are built from the same text key, each prefixed with
                    // the product display name. The same array serves as both title and
                    // description.
                    LocalizedString[] titleAndDescription = new LocalizedString[]{
                    new LocalizedString() { value = ApplicationInfo.Product.DisplayName + " " + Core.Misc.Text.GetText("hp.toplevel.print", ToolBox.Misc.Languages.Deutsch) + panelInfo, code="de-DE" },
                    new LocalizedString() { value = ApplicationInfo.Product.DisplayName + " " + Core.Misc.Text.GetText("hp.toplevel.print", ToolBox.Misc.Languages.English) + panelInfo, code="en-US" },
                    new LocalizedString() { value = ApplicationInfo.Product.DisplayName + " " + Core.Misc.Text.GetText("hp.toplevel.print", ToolBox.Misc.Languages.Spanish) + panelInfo, code="es-ES" },
                    new LocalizedString() { value = ApplicationInfo.Product.DisplayName + " " + Core.Misc.Text.GetText("hp.toplevel.print", ToolBox.Misc.Languages.French) + panelInfo, code="fr-FR" },
                    new LocalizedString() { value = ApplicationInfo.Product.DisplayName + " " + Core.Misc.Text.GetText("hp.toplevel.print", ToolBox.Misc.Languages.Italian) + panelInfo, code="it-IT" },
                    new LocalizedString() { value = ApplicationInfo.Product.DisplayName + " " + Core.Misc.Text.GetText("hp.toplevel.print", ToolBox.Misc.Languages.Nederlands) + panelInfo, code="nl-NL" },
                    new LocalizedString() { value = ApplicationInfo.Product.DisplayName + " " + Core.Misc.Text.GetText("hp.toplevel.print", ToolBox.Misc.Languages.Hungarian) + panelInfo, code="hu-HU" }
                };

                    TopLevelButtonRecord toplevel = new TopLevelButtonRecord();
                    toplevel.browserTarget = new BrowserTarget();
                    toplevel.browserTarget.webApplication = new WebResource();
                    toplevel.browserTarget.webApplication.binding = Binding.Plain;
                    toplevel.browserTarget.webApplication.uri = HpTools.GetWebServerAddress() + "/?page=printjobs";
                    // The requested positions 1, 2 and 3 keep print, copy and scan in that order
                    // when all three are registered.
                    toplevel.requestedPosition = 1;
                    // A new id on every call means that calling this method twice without removing
                    // buttons first registers a second set of buttons.
                    toplevel.id = Guid.NewGuid().ToString();
                    // The icon path is built with a backslash separator under HpPanelDirectory.
                    // File.ReadAllBytes throws if the file is missing, which stops the method
                    // before this button is registered.
                    toplevel.icon = File.ReadAllBytes(Core.App.Application.HpPanelDirectory + @"\images\tallezo_panel.png");
                    toplevel.title = titleAndDescription;
                    toplevel.description = titleAndDescription;

                    p.RegisterTopLevelButton(toplevel);
                    // The id is stored only after registration succeeds, so a failed registration
                    // leaves the previous id in place.
                    device.HpOrNull.TopLevelButtonPrintId = toplevel.id;
                }

                // Same steps as the print block, with the copy text key, the copy page and
                // position 2.
                if (copy)
                {
                    LocalizedString[] titleAndDescription = new LocalizedString[]{
                    new LocalizedString() { value = ApplicationInfo.Product.DisplayName +" " + Core.Misc.Text.GetText("hp.toplevel.copy", ToolBox.Misc.Languages.Deutsch) + panelInfo, code="de-DE" },
                    new LocalizedString() { value = ApplicationInfo.Product.DisplayName +" " + Core.Misc.Text.GetText("hp.toplevel.copy", ToolBox.Misc.Languages.English) + panelInfo, code="en-US" },
                    new LocalizedString() { value = ApplicationInfo.Product.DisplayName +" " + Core.Misc.Text.GetText("hp.toplevel.copy", ToolBox.Misc.Languages.Spanish) + panelInfo, code="es-ES" },
                    new LocalizedString() { value = ApplicationInfo.Product.DisplayName +" " + Core.Misc.Text.GetText("hp.toplevel.copy", ToolBox.Misc.Languages.French) + panelInfo, code="fr-FR" },
                    new LocalizedString() { value = ApplicationInfo.Product.DisplayName +" " + Core.Misc.Text.GetText("hp.toplevel.copy", ToolBox.Misc.Languages.Italian) + panelInfo, code="it-IT" },
                    new LocalizedString() { value = ApplicationInfo.Product.DisplayName +" " + Core.Misc.Text.GetText("hp.toplevel.copy", ToolBox.Misc.Languages.Nederlands) + panelInfo, code="nl-NL" },
                    new LocalizedString() { value = ApplicationInfo.Product.DisplayName +" " + Core.Misc.Text.GetText("hp.toplevel.copy", ToolBox.Misc.Languages.Hungarian) + panelInfo, code="hu-HU" }
                };

                    TopLevelButtonRecord toplevel = new TopLevelButtonRecord();
                    toplevel.browserTarget = new BrowserTarget();
                    toplevel.browserTarget.webApplication = new WebResource();
                    toplevel.browserTarget.webApplication.binding = Binding.Plain;
                    toplevel.browserTarget.webApplication.uri = HpTools.GetWebServerAddress() + "/?page=copy";
                    toplevel.requestedPosition = 2;
                    toplevel.id = Guid.NewGuid().ToString();
                    toplevel.icon = File.ReadAllBytes(Core.App.Application.HpPanelDirectory + @"\images\tallezo_panel.png");
                    toplevel.title = titleAndDescription;
                    toplevel.description = titleAndDescription;

                    p.RegisterTopLevelButton(toplevel);
                    device.HpOrNull.TopLevelButtonCopyId = toplevel.id;
                }

                // Same steps as the print block, with the scan text key, the scan page and
                // position 3.
                if (scan)
                {
                    LocalizedString[] titleAndDescription = new LocalizedString[]{
                    new LocalizedString() { value = ApplicationInfo.Product.DisplayName +" " + Core.Misc.Text.GetText("hp.toplevel.scan", ToolBox.Misc.Languages.Deutsch) + panelInfo, code="de-DE" },
                    new LocalizedString() { value = ApplicationInfo.Product.DisplayName +" " + Core.Misc.Text.GetText("hp.toplevel.scan", ToolBox.Misc.Languages.English) + panelInfo, code="en-US" },
                    new LocalizedString() { value = ApplicationInfo.Product.DisplayName +" " + Core.Misc.Text.GetText("hp.toplevel.scan", ToolBox.Misc.Languages.Spanish) + panelInfo, code="es-ES" },
                    new LocalizedString() { value = ApplicationInfo.Product.DisplayName +" " + Core.Misc.Text.GetText("hp.toplevel.scan", ToolBox.Misc.Languages.French) + panelInfo, code="fr-FR" },
                    new LocalizedString() { value = ApplicationInfo.Product.DisplayName +" " + Core.Misc.Text.GetText("hp.toplevel.scan", ToolBox.Misc.Languages.Italian) + panelInfo, code="it-IT" },
                    new LocalizedString() { value = ApplicationInfo.Product.DisplayName +" " + Core.Misc.Text.GetText("hp.toplevel.scan", ToolBox.Misc.Languages.Nederlands) + panelInfo, code="nl-NL" },
                    new LocalizedString() { value = ApplicationInfo.Product.DisplayName +" " + Core.Misc.Text.GetText("hp.toplevel.scan", ToolBox.Misc.Languages.Hungarian) + panelInfo, code="hu-HU" }
                };

                    TopLevelButtonRecord toplevel = new TopLevelButtonRecord();
                    toplevel.browserTarget = new BrowserTarget();
                    toplevel.browserTarget.webApplication = new WebResource();
                    toplevel.browserTarget.webApplication.binding = Binding.Plain;
                    toplevel.browserTarget.webApplication.uri = HpTools.GetWebServerAddress() + "/?page=scan";
                    toplevel.requestedPosition = 3;
                    toplevel.id = Guid.NewGuid().ToString();
                    toplevel.icon = File.ReadAllBytes(Core.App.Application.HpPanelDirectory + @"\images\tallezo_panel.png");
                    toplevel.title = titleAndDescription;
                    toplevel.description = titleAndDescription;

                    p.RegisterTopLevelButton(toplevel);
                    device.HpOrNull.TopLevelButtonScanId = toplevel.id;
                }

                Core.Log.Logger.General().Info(device.IpAddress, "Finished in " + sw.ElapsedMilliseconds + " ms");
            }

            /// <summary>
            /// Removes every button whose localized title starts with the product display name.
            /// Each failed unregistration is logged and the loop goes on with the next button.
            /// </summary>
            public void RemoveOwnTopLevelButton()
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();

                IUIConfigurationProxy p = Proxy.GetUIConfigurationProxy(device);
                TopLevelButtonRecord[] toplevels = p.GetTopLevelButtonRecords();

                if ((toplevels != null) && (toplevels.Length != 0))
                {
                    foreach (TopLevelButtonRecord b in toplevels)
                    {
                        // Any localized title can match, so a button is found even if only one
                        // language starts with the display name.
                        foreach (LocalizedString title in b.title)
                        {
                            if (title.value.StartsWith(ApplicationInfo.Product.DisplayName))
                            {
                                try
                                {
                                    p.UnregisterTopLevelButton(b.id);
                                    Core.Log.Logger.General().Info(device.IpAddress, "Removing TopLevel Button " + title.value + " " + b.browserTarget?.ToString());
                                }
                                catch (Exception e)
                                {
                                    Core.Log.Logger.General().Error(device.IpAddress, "Error while removing TopLevel Button " + title.value + " " + b.browserTarget?.ToString() + " Exception: " + e);
                                }
                                // Stops checking titles after the first match, so each button gets
                                // at most one unregister call and one log line.
                                break;
                            }
                        }
                    }
                }

                Core.Log.Logger.General().Info(device.IpAddress, "Finished in " + sw.ElapsedMilliseconds + " ms");
            }

            /// <summary>
            /// Unregisters every top-level button on the device, including other applications'
            /// buttons. A failed unregistration propagates and stops the loop.
            /// </summary>
            public void RemoveAllTopLevelButton()
            {
                IUIConfigurationProxy p = Proxy.GetUIConfigurationProxy(device);
                TopLevelButtonRecord[] toplevels = p.GetTopLevelButtonRecords();

                if ((toplevels == null) || (toplevels.Length == 0))
                    return;

                foreach (TopLevelButtonRecord b in toplevels)
                {
                    p.UnregisterTopLevelButton(b.id);
                    // The title is used only for logging. The empty catch keeps a missing or empty
                    // title array from stopping the removal loop after the button is already gone.
                    string title = string.Empty;
                    try
                    {
                        title = b.title[0].value;
                    }
                    catch (Exception)
                    {

                    }
                    Core.Log.Logger.General().Info(device.IpAddress, "Removing TopLevel Button " + title + " " + b.browserTarget?.ToString());
                }
            }

            /// <summary>
            /// Sets the panel default application to a fixed id string. Errors are only written to
            /// the console and are not rethrown.
            /// </summary>
            public void SetDefaultApplication()
            {
                IUIConfigurationProxy p = Proxy.GetUIConfigurationProxy(device);
                try
                {
                    p.SetDefaultApplication("3e39cbdc-8760-4dd2-b598-a2898c35e701");
                    Console.WriteLine("SetDefaultApplication done.");
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }

            }

            /// <summary>
            /// Passing null to SetDefaultApplication clears the default application. As above,
            /// failures go only to the console.
            /// </summary>
            public void ResetDefaultApplication()
            {
                IUIConfigurationProxy p = Proxy.GetUIConfigurationProxy(device);
                try
                {
                    p.SetDefaultApplication(null);
                    Console.WriteLine("ResetDefaultApplication done.");
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }

            }

            /// <summary>
            /// Publishes a fixed two-language home screen message with Message visibility. Errors
            /// are written to the console and swallowed.
            /// </summary>
            public void SetHomeScreenMessage()
            {
                IUIConfigurationProxy p = Proxy.GetUIConfigurationProxy(device);
                try
                {
                    HomescreenMessage message = new HomescreenMessage();
                    message.message = new LocalizedString[] {
                    new LocalizedString() { value = "bririTo HomescreenMessage", code="de-DE" },
                    new LocalizedString() { value = "bririTo HomescreenMessage", code="en-US" }
                    };
                    message.visibility = HomescreenMessageVisibility.Message;
                    p.SetHomescreenMessage(message);
                    Console.WriteLine("SetDefaultApplication done.");
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }

            }

            /// <summary>
            /// Shows the page at uri on the panel by reserving a UI context, retrying with a 500 ms
            /// pause. With noException set, the first failure returns at once without logging or
            /// retrying. Otherwise, once tries reaches 0 the failure is wrapped in
            /// HpConnectionException, logged again by the outer catch and rethrown.
            /// </summary>
            public void ReserveUIContext(string uri, bool noException, int tries = 3)
            {
                try
                {
                    // With the default of 3 there are up to three attempts, about 500 ms apart. If
                    // tries is 0 or less, the loop body never runs and the method returns without
                    // any reservation.
                    while (tries > 0)
                    {
                        try
                        {
                            tries--;
                            // The proxy is fetched inside the retry loop, so an error during
                            // discovery for an uncached IP is retried as well.
                            IUIConfigurationProxy p = Proxy.GetUIConfigurationProxy(device);
                            p.ReserveUIContext(uri);
                            return;
                        }
                        catch (Exception e)
                        {
                            if (noException)
                                return;

                            Core.Log.Logger.General().Info(device.IpAddress, "Can't ReserveUIContext. (Tries left=" + tries + ") " + e.Message);

                            // Throwing only on the last attempt lets the earlier failures fall
                            // through to the sleep and loop again.
                            if (tries == 0)
                                throw new HpConnectionException(e.Message, e);
                        }
                        Thread.Sleep(500);
                    }
                }
                catch (Exception e)
                {
                    // Catches the HpConnectionException from the last attempt, and anything else
                    // raised outside the inner try, logs it and rethrows it unchanged.
                    Core.Log.Logger.General().Info(device.IpAddress, "Can't ReserveUIContext. " + e.Message);
                    throw;
                }

            }

            /// <summary>
            /// Releases the given UI context and reports success on the console only.
            /// </summary>
            public void ReleaseUIContext(string uiContextId)
            {
                IUIConfigurationProxy p = Proxy.GetUIConfigurationProxy(device);
                p.ReleaseUIContext(uiContextId);
                Console.WriteLine("ReleaseUIContext done.");
            }

            /// <summary>
            /// Writes each UI attribute key and string value to the console. Nothing is returned.
            /// </summary>
            public void GetUIAttributes()
            {
                IUIConfigurationProxy p = Proxy.GetUIConfigurationProxy(device);

                foreach (KeyValuePair pair in p.GetUIAttributes())
                {
                    Console.WriteLine("Device Attributes " + pair.key.ToString() + " : " + pair.valueString);
                }
            }

            /// <summary>
            /// Ends the user session using the context id read through UIContextIdRefreshed on the
            /// HpOrNull record. HpConnector.UiEndSession wraps this and ignores failures.
            /// </summary>
            public void EndSession()
            {
                IUIConfigurationProxy p = Proxy.GetUIConfigurationProxy(device);
                p.EndUserSession(device.HpOrNull.UIContextIdRefreshed);
            }

            /// <summary>
            /// Returns the live button list from the device for the management view.
            /// </summary>
            public TopLevelButtonRecord[] GetTopLevelButtonRecords()
            {
                IUIConfigurationProxy p = Proxy.GetUIConfigurationProxy(device);
                return p.GetTopLevelButtonRecords();
            }

            /// <summary>
            /// Keeps the panel session alive by resetting the device inactivity timer for the given
            /// context.
            /// </summary>
            public void ResetUIInactivityTimer(string uiContextId)
            {
                IUIConfigurationProxy p = Proxy.GetUIConfigurationProxy(device);
                p.ResetUIInactivityTimer(uiContextId);
            }

        }

        /// <summary>
        /// Registers and removes the statistics agent that receives job and sheet notifications
        /// from the device.
        /// </summary>
        class Statistics
        {
            private DB.IDevice device;

            public Statistics(DB.IDevice device)
            {
                if (device.HpOrNull == null)
                    throw new Exception("Device " + device.IpAddress + " is not a HP device");
                this.device = device;
            }

            /// <summary>
            /// Registers this server's StatisticsAgent SOAP 1.2 endpoint, using the configured
            /// timeouts and retries, with notifications for printed and scanned sheets.
            /// </summary>
            public void RegisterStatisticsAgent()
            {
                IStatisticsProxy p = Proxy.GetStatisticsProxy(device);

                // The GUID is created once and reused, like the authentication and authorization
                // ids.
                if (string.IsNullOrEmpty(device.HpOrNull.StatisticsGuid))
                    device.HpOrNull.StatisticsGuid = Guid.NewGuid().ToString();
                StatisticsAgentRecord s = new StatisticsAgentRecord();
                s.id = device.HpOrNull.StatisticsGuid;
                s.name = HpTools.GetName();
                s.localizedName = new LocalizedString[] { new LocalizedString() { value = HpTools.GetName(), code = "en-US" } };
                s.localizedDescription = new LocalizedString[] { new LocalizedString() { value = HpTools.GetName(), code = "en-US" } };
                s.serverContextId = device.IpAddress;
                // The retry fields of this agent are ushort, so the configured counts are cast to
                // ushort before being assigned.
                s.statisticsAgent = new WebResourceWithTimeoutAndRetry();
                s.statisticsAgent.binding = Binding.Soap12;
                s.statisticsAgent.uri = HpTools.GetServiceAddress() + "/StatisticsAgent/StatisticsAgentService.svc";
                s.statisticsAgent.connectionTimeout = Core.App.Config.HpConnectionTimeout;
                s.statisticsAgent.responseTimeout = Core.App.Config.HpResponseTimeout;
                s.statisticsAgent.maxConsecutiveRetries = (ushort)Core.App.Config.HpRetries;
                s.statisticsAgent.retryInterval = (ushort)Core.App.Config.HpRetryInterval;
                s.statisticsAgent.networkCredentials = null;
                // Records can be deleted on the device without an acknowledgement. Data is
                // persisted once per completed job.
                s.ackRequiredForDelete = false;
                s.enablePrintedSheetDeliveredNotification = true;
                s.enableScannedSheetDeliveredNotification = true;

                s.dataPersistenceFrequency = PersistenceFrequency.JobCompleted;

                p.RegisterStatisticsAgent(s);

                Core.Log.Logger.General().Info(device.IpAddress, "RegisterStatisticsAgent done.");
            }

            public StatisticsAgentRecord[] GetStatisticsAgents()
            {
                IStatisticsProxy p = Proxy.GetStatisticsProxy(device);
                return p.GetStatisticsAgentRecords();
            }

            /// <summary>
            /// Unregisters every statistics agent on the device, whatever its name, and then clears
            /// the stored GUID.
            /// </summary>
            public void UnregisterAllStatisticsAgents()
            {
                IStatisticsProxy p = Proxy.GetStatisticsProxy(device);

                StatisticsAgentRecord[] agents = p.GetStatisticsAgentRecords();

                // A null list from the device is treated as empty, so the GUID is still cleared
                // when there is nothing to remove.
                foreach (StatisticsAgentRecord a in agents ?? new StatisticsAgentRecord[0])
                {
                    Core.Log.Logger.General().Info(device.IpAddress, "UnregisterStatisticsAgents " + a.name);
                    p.UnregisterStatisticsAgent(a.id);
                }
                device.HpOrNull.StatisticsGuid = string.Empty;
                Core.Log.Logger.General().Info(device.IpAddress, "UnregisterStatisticsAgents done.");
            }

            /// <summary>
            /// Same as UnregisterAllStatisticsAgents, but only agents whose name starts with the
            /// product display name are removed. The stored GUID is cleared even if none matched.
            /// </summary>
            public void UnregisterAllOwnStatisticsAgents()
            {
                IStatisticsProxy p = Proxy.GetStatisticsProxy(device);

                StatisticsAgentRecord[] agents = p.GetStatisticsAgentRecords();

                foreach (StatisticsAgentRecord a in agents ?? new StatisticsAgentRecord[0])
                {
                    if (a.name.StartsWith(ApplicationInfo.Product.DisplayName))
                    {
                        p.UnregisterStatisticsAgent(a.id);
                        Core.Log.Logger.General().Info(device.IpAddress, "UnregisterStatisticsAgents " + a.name + " done");
                    }
                }
                device.HpOrNull.StatisticsGuid = string.Empty;
                Core.Log.Logger.General().Info(device.IpAddress, "UnregisterStatisticsAgents done.");
            }

            /// <summary>
            /// Does nothing without a stored GUID. Otherwise it unregisters exactly that id and
            /// clears it.
            /// </summary>
            public void UnregisterStatisticsAgent()
            {
                if (string.IsNullOrEmpty(device.HpOrNull.StatisticsGuid) == false)
                {
                    IStatisticsProxy p = Proxy.GetStatisticsProxy(device);
                    p.GetStatisticsAgentRecords();
                    p.UnregisterStatisticsAgent(device.HpOrNull.StatisticsGuid);
                    device.HpOrNull.StatisticsGuid = string.Empty;
                    Core.Log.Logger.General().Info(device.IpAddress, "UnregisterStatisticsAgent done.");
                }
            }
        }

        /// <summary>
        /// Thin IPP access for print jobs through the device's IPP proxy.
        /// </summary>
        class IppClient
        {
            private DB.IDevice device;

            public IppClient(DB.IDevice device)
            {
                if (device.HpOrNull == null)
                    throw new Exception("Device " + device.IpAddress + " is not a HP device");
                this.device = device;
            }

            /// <summary>
            /// Cancels the job by the device print job id stored on the job record, HpPrintJobId,
            /// and not by its HpGuid.
            /// </summary>
            public IppResponse CancelJob(DB.HpJob.IHpJob hpJob)
            {
                IIppProxy p = Proxy.GetIppProxy(device);
                return p.CancelJob(hpJob.HpPrintJobId);
            }

            /// <summary>
            /// Queries attributes for a numeric job id and returns the raw IPP response to the
            /// caller.
            /// </summary>
            public IppResponse GetJobAttributes(int jobId)
            {
                return Proxy.GetIppProxy(device).GetJobAttributes(jobId);
            }
        }

        /// <summary>
        /// Reads identity data from the device. Every getter makes its own service call, so reading
        /// all three values means three round trips.
        /// </summary>
        class DeviceInfo
        {
            private DB.IDevice device;

            public DeviceInfo(DB.IDevice device)
            {
                if (device.HpOrNull == null)
                    throw new Exception("Device " + device.IpAddress + " is not a HP device");
                this.device = device;
            }

            /// <summary>
            /// Serial number and model both come from GetManufacturerInfo, while the location comes
            /// from GetCustomerInfo.
            /// </summary>
            public string GetSerialNumber()
            {
                return Proxy.GetDeviceInfoProxy(device).GetManufacturerInfo().deviceSerialNumber;
            }

            public string GetLocation()
            {
                return Proxy.GetDeviceInfoProxy(device).GetCustomerInfo().deviceLocation;
            }

            public string GetModel()
            {
                return Proxy.GetDeviceInfoProxy(device).GetManufacturerInfo().modelName;
            }
        }

        /// <summary>
        /// Starts, validates and cancels copy jobs for the device of one session, and reports
        /// device status.
        /// </summary>
        internal class Copy
        {
            /// <summary>
            /// Static, so it is shared by all devices and threads. It is set inside the background
            /// thread in GetDeviceStatus and is not reset in the code shown here.
            /// </summary>
            static bool _getDeviceStatusThreadRunning = false;

            private DB.IDevice device;
            private DB.IEbxSession session;

            /// <summary>
            /// The device is looked up from the session's DeviceId. The session is kept because
            /// StartCopyJob reloads it by Oid to attach the job record.
            /// </summary>
            public Copy(DB.IEbxSession session)
            {
                this.session = session;
                device = DB.DataBase.DeviceFactory.FindByOID(session.DeviceId);
                if (device.HpOrNull == null)
                    throw new Exception("Device " + device.IpAddress + " is not a HP device");
            }

            /// <summary>
            /// Builds the helper from a device without a session. The device is reloaded from the
            /// database by Oid.
            /// </summary>
            public Copy(DB.IDevice device)
            {
                this.device = DB.DataBase.DeviceFactory.FindByOID(device.Oid);
                if (device.HpOrNull == null)
                    throw new Exception("Device " + device.IpAddress + " is not a HP device");
            }

            public CopyOptionsProfile GetCopyOptionsProfile()
            {
                return Proxy.GetCopyProxy(device).GetCopyOptionsProfile();
            }

            /// <summary>
            /// Combines the device's option definitions with the adjusted defaults from
            /// GetDefaultCopyOptions into one string through CopyOptionsHelper.
            /// </summary>
            public string GetCopyOptionsProfileString()
            {
                return quaravan.Core.Hp.Copy.CopyOptionsHelper.ConvertOptionDefinitionsToString(Proxy.GetCopyProxy(device).GetCopyOptionsProfile().optionDefinitions, GetDefaultCopyOptions());
            }

            /// <summary>
            /// Starts from the device defaults and then forces the ADF as scan source, ISO A4 as
            /// original size and the numeric media size 129 as output size.
            /// </summary>
            public CopyOptions GetDefaultCopyOptions()
            {
                CopyOptions copyOptions = Proxy.GetCopyProxy(device).GetDefaultCopyOptions();
                copyOptions.scanSource = OXPd.Domain.Options.ScanSourceId.Adf;
                copyOptions.originalMediaSize = OXPd.Domain.Media.MediaSizeId.ISO_A4_210x297mm;
                copyOptions.outputMediaSize = (OXPd.Domain.Media.MediaSizeId)129;
                return copyOptions;
            }

            public string GetDefaultCopyOptionsString()
            {
                return GetDefaultCopyOptions().ToString();
            }

            /// <summary>
            /// Builds a copy ticket from either the user option string or the helper defaults,
            /// validates it on the device, adds the callback and starts the job. On success it
            /// records an HpJob on the reloaded session.
            /// </summary>
            public void StartCopyJob(string copyOptions = null)
            {
                CopyTicket copyTicket = new CopyTicket();
                copyTicket.copyOptions = new CopyOptions();

                ICopyProxy p = Proxy.GetCopyProxy(device);

                if (copyOptions != null)
                {
                    // The parser receives the ticket by ref and returns the options to use. They
                    // are assigned back to the ticket so the ticket holds the parsed options even
                    // if the parser replaced the object.
                    CopyOptions options = UserOptionsParser.ApplyCopyOptions(ref copyTicket, copyOptions);
                    copyTicket.copyOptions = options;
                }
                else
                {
                    // Without user options, the empty CopyOptions created above are filled by
                    // CopyOptionsHelper rather than by GetDefaultCopyOptions.
                    quaravan.Core.Hp.Copy.CopyOptionsHelper.SetDefaultCopyOptions(copyTicket.copyOptions);
                }

                // Validation runs before the callback is attached, so the device checks only the
                // copy options. An invalid ticket throws with the validation result in the message
                // and no job is started.
                CopyTicketValidation copyTicketValidation = ValidateCopyTicket(copyTicket);

                if (!copyTicketValidation.isTicketValid)
                    throw new Exception("Copy Ticket is not Valid. " + copyTicketValidation);

                // The device reports copy job progress to this SOAP 1.2 callback, using the
                // configured timeouts and retries.
                copyTicket.callback = new WebResourceWithTimeoutAndRetry { connectionTimeout = Core.App.Config.HpConnectionTimeout, responseTimeout = Core.App.Config.HpResponseTimeout, retryInterval = Core.App.Config.HpRetryInterval, maxConsecutiveRetries = Core.App.Config.HpRetries, uri = HpTools.GetServiceAddress() + "/Copy/CopyServiceCallback.svc", binding = Binding.Soap12 };

                // The context id is read through UIContextIdNoRefresh and the device IP is passed
                // as server context id. The GUID returned here identifies the job for the callback
                // and for later cancellation.
                string hpGuid = p.StartCopyJob(device.HpOrNull.UIContextIdNoRefresh, device.IpAddress, copyTicket, true);

                // A null GUID ends the method after logging, so no job record is created and the
                // caller gets no exception.
                if (hpGuid == null)
                {
                    Core.Log.Logger.General().Error(device.IpAddress, "StartCopyJob hpGuid=null");
                    return;
                }

                Core.Log.Logger.General().Info(device.IpAddress, "Copy job started. HpGuid=" + hpGuid);

                // The session is reloaded by Oid so the job is attached to the current stored
                // session. If the session is gone, the job is running on the device but only an
                // error is logged.
                session = DB.DataBase.EbxSessionFactory.FindSessionById(session.Oid);
                if (session != null)
                    DB.DataBase.HpJobFactory.CreateCopy(session, hpGuid);
                else
                    Core.Log.Logger.General().Error(device.IpAddress, "session == null");
            }

            /// <summary>
            /// Cancels by the job's HpGuid within the same UI context used to start it.
            /// HpConnector.CopyCancel tolerates the fault for an already finished job.
            /// </summary>
            public void CancelCopyJob(DB.HpJob.IHpJob hpJob)
            {
                ICopyProxy p = Proxy.GetCopyProxy(device);
                p.CancelCopyJob(device.HpOrNull.UIContextIdNoRefresh, hpJob.HpGuid);
            }

            /// <summary>
            /// Sends the ticket to the device for validation without starting anything.
            /// </summary>
            public CopyTicketValidation ValidateCopyTicket(CopyTicket copyTicket)
            {
                ICopyProxy p = Proxy.GetCopyProxy(device);
                return p.ValidateCopyTicket(copyTicket);
            }

            /// <summary>
            /// Returns the current device status as JSON and logs it. The first call also starts a
            /// background thread that reads and logs the status again after one second.
            /// </summary>
            public static string GetDeviceStatus(DB.IDevice device)
            {
                ICopyProxy p = Proxy.GetCopyProxy(device);

                DeviceStatus d = p.GetDeviceStatus();

                Core.Log.Logger.General().Info(device.IpAddress, "GetDeviceStatus=" + ToolBox.Misc.Helper.ObjectToJson(d));

                // The returned JSON comes from the first reading. The lambda reassigns the
                // captured d only after a one-second sleep, which normally ends after this method
                // has already returned.
                if (_getDeviceStatusThreadRunning == false)
                {
                    new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                       {
                           try
                           {
                               // The flag is set only once the new thread runs, so two calls made
                               // very close together can each start a thread before either sets
                               // it.
                               _getDeviceStatusThreadRunning = true;
                               Thread.Sleep(1000);
                               d = p.GetDeviceStatus();
                               Core.Log.Logger.General().Info(device.IpAddress, "GetDeviceStatus=" + ToolBox.Misc.Helper.ObjectToJson(d));
                           }
                           catch (Exception ex)
                           {
                               Core.Log.Logger.General().Error(device.IpAddress, ex);
                           }
                       })) { Name = ToolBox.Cloud.SmallBusiness.GetNameForThread() }.Start();
                }

                // Serializes d at return time. Because d is captured by the lambda, a thread that
                // had already finished would change what is returned.
                return ToolBox.Misc.Helper.ObjectToJson(d);
            }
        }

        /// <summary>
        /// Builds and starts scan jobs whose files are uploaded to this server's web address, and
        /// logs the device scan capabilities.
        /// </summary>
        internal class Scan
        {
            /// <summary>
            /// Appended to the web server address to form the upload destination of every scan
            /// ticket built in this class.
            /// </summary>
            internal static readonly String ScanUploadDirectory = "/scan_upload";

            private DB.IDevice device;
            private DB.IEbxSession session;

            /// <summary>
            /// The device is taken from the session's DeviceId. The session is needed by
            /// StartScanJob to attach the job record.
            /// </summary>
            public Scan(DB.IEbxSession session)
            {
                this.session = session;
                device = DB.DataBase.DeviceFactory.FindByOID(session.DeviceId);
                if (device.HpOrNull == null)
                    throw new Exception("Device " + device.IpAddress + " is not a HP device");
            }

            public Scan(DB.IDevice device)
            {
                this.device = DB.DataBase.DeviceFactory.FindByOID(device.Oid);
                if (device.HpOrNull == null)
                    throw new Exception("Device " + device.IpAddress + " is not a HP device");
            }

            /// <summary>
            /// Both profile-string methods ask for the profile of the StoreInNetworkFolder mode,
            /// the only transmission mode used by the tickets in this class.
            /// </summary>
            public string GetBasicOptionsProfileString()
            {
                return HpConnector.Proxy.GetScanProxy(device).GetBasicOptionsProfile(TransmissionMode.StoreInNetworkFolder).ToString();
            }

            public string GetBasicOptionsProfile2String()
            {
                return HpConnector.Proxy.GetScanProxy(device).GetBasicOptionsProfile2(TransmissionMode.StoreInNetworkFolder).ToString();
            }

            public void LogBasicOptionsProfile2()
            {
                IScanProxy proxy = Proxy.GetScanProxy(device);
                string basicOptionProfiles2raw = proxy.GetBasicOptionsProfile2(TransmissionMode.StoreInNetworkFolder).ToString();

                string[] rows = basicOptionProfiles2raw.Replace("[", "").Replace("]", "").Replace("}, ", "}," + Environment.NewLine).Replace(" customMaxWidth", Environment.NewLine + "customMaxWidth").Replace(" customMinLength", Environment.NewLine + "customMinLength").Replace(" customMinWidth", Environment.NewLine + "customMinWidth").Replace(" darknessAdjustments", Environment.NewLine + "darknessAdjustments").Replace("}", "").Replace("{", "").Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                string outd = string.Empty;
                foreach (string row in rows)
                {
                    if (row.EndsWith(","))
                        outd = outd + row.Substring(0, row.Length - 1) + Environment.NewLine;
                    else
                        outd = outd + row + Environment.NewLine;
                }
            }

            /// <summary>
            /// Queries the file options profile for every FileType and ColorMode pair. Exceptions
            /// for pairs the device rejects are ignored, so one unsupported pair does not stop the
            /// rest.
            /// </summary>
            public void LogFileOptionsProfile()
            {
                IScanProxy proxy = Proxy.GetScanProxy(device);

                foreach (FileType fileType in (FileType[])Enum.GetValues(typeof(FileType)))
                {
                    foreach (ColorMode colorMode in (ColorMode[])Enum.GetValues(typeof(ColorMode)))
                    {
                        StringBuilder stringBuilder = new StringBuilder(string.Empty);

                        try
                        {
                            stringBuilder.Append(fileType.ToString() + " -> " + colorMode.ToString() + " = ");
                            proxy.GetFileOptionsProfile(fileType, colorMode);
                        }
                        catch (Exception)
                        { }

                    }
                }
            }

            /// <summary>
            /// Logs one line per transmission mode and destination type pair reported by the
            /// device.
            /// </summary>
            public void LogTransmissionModes()
            {
                IScanProxy proxy = Proxy.GetScanProxy(device);

                foreach (DestinationTypesByTransmissionMode destinationTypesByTransmissionMode in proxy.GetTransmissionModeProfile().destinationTypesByTransmissionModes)
                {
                    foreach (DestinationType destinationType in destinationTypesByTransmissionMode.destinationTypes)
                        Core.Log.Logger.General().Info(device.IpAddress, "TransmissionMode=" + destinationTypesByTransmissionMode.transmissionMode + " -> DestinationType=" + destinationType);
                }
            }

            /// <summary>
            /// Starts from the device defaults for the mode and then forces PDF output at 300 DPI.
            /// The ticket builders rely on this, since they derive the file options from these
            /// overridden values.
            /// </summary>
            public BasicOptions GetDefaultBasicOptions(TransmissionMode transmissionMode)
            {
                BasicOptions basicOptions = Proxy.GetScanProxy(device).GetDefaultBasicOptions(transmissionMode);
                basicOptions.fileType = FileType.Pdf;
                basicOptions.resolution = Resolution.DPI_300;

                return basicOptions;
            }

            public string GetDefaultBasicOptionsString()
            {
                return GetDefaultBasicOptions(TransmissionMode.StoreInNetworkFolder).ToString();
            }

            /// <summary>
            /// Same overrides as GetDefaultBasicOptions, for the version 2 options type.
            /// </summary>
            public BasicOptions2 GetDefaultBasicOptions2(TransmissionMode transmissionMode)
            {
                BasicOptions2 basicOptions2 = Proxy.GetScanProxy(device).GetDefaultBasicOptions2(transmissionMode);
                basicOptions2.fileType = FileType.Pdf;
                basicOptions2.resolution = Resolution.DPI_300;
                return basicOptions2;
            }

            public string GetDefaultBasicOptions2String()
            {
                return GetDefaultBasicOptions2(TransmissionMode.StoreInNetworkFolder).ToString();
            }

            public void LogDefaultBasicOptions2()
            {
                IScanProxy proxy = Proxy.GetScanProxy(device);
                string defaultBasicOptions2raw = GetDefaultBasicOptions2(TransmissionMode.StoreInNetworkFolder).ToString().Replace("[", "").Replace("]", "").Replace(", ", Environment.NewLine);
            }

            /// <summary>
            /// File options depend on the file type and color mode pair, so callers must fetch them
            /// again whenever either value changes.
            /// </summary>
            public OXPd.Service.Scan.FileOptions GetDefaultFileOptions(FileType fileType, ColorMode colorMode)
            {
                return Proxy.GetScanProxy(device).GetDefaultFileOptions(fileType, colorMode);
            }

            /// <summary>
            /// Same traversal as LogFileOptionsProfile, calling GetDefaultFileOptions for each pair
            /// and ignoring the pairs that throw.
            /// </summary>
            public void LogDefaultFileOptions()
            {
                IScanProxy proxy = Proxy.GetScanProxy(device);

                foreach (FileType fileType in (FileType[])Enum.GetValues(typeof(FileType)))
                {
                    foreach (ColorMode colorMode in (ColorMode[])Enum.GetValues(typeof(ColorMode)))
                    {
                        StringBuilder stringBuilder = new StringBuilder(string.Empty);
                        try
                        {
                            stringBuilder.Append(fileType.ToString() + " -> " + colorMode.ToString() + " = ");
                            proxy.GetDefaultFileOptions(fileType, colorMode);
                        }
                        catch (Exception)
                        { }

                    }
                }
            }

            /// <summary>
            /// Tries the version 1 scan ticket first and falls back to ScanTicket2 on any
            /// exception. The first exception is discarded without logging. If both fail, the error
            /// is logged and the second exception is rethrown, so the caller knows no job started.
            /// </summary>
            public void StartScanJob(ToolBox.Misc.HpJobType scanType, string scanOptions = null)
            {
                IScanProxy p = Proxy.GetScanProxy(device);

                string hpGuid = null;
                try
                {
                    hpGuid = FinallyStartScanJob(p, scanOptions);
                }
                catch
                {
                    try
                    {
                        hpGuid = FinallyStartScanJob2(p, scanOptions);
                    }
                    catch (Exception ex)
                    {
                        Core.Log.Logger.General().Error(device.IpAddress, "ScanJob could not be started. " + ex.Message);
                        throw;
                    }
                }

                // Only a null GUID gets here. Exceptions from both ticket versions have already
                // propagated from the catch block above.
                if (hpGuid == null)
                {
                    Core.Log.Logger.General().Error(device.IpAddress, "StartScanJob hpGuid=null");
                    return;
                }

                Core.Log.Logger.General().Info(device.IpAddress, "Scan job started. HpGuid=" + hpGuid);

                // Reloads the session by Oid before creating the job record. If the session no
                // longer exists, the started job is logged but not recorded.
                session = DB.DataBase.EbxSessionFactory.FindSessionById(session.Oid);
                if (session == null)
                {
                    Core.Log.Logger.General().Error(device.IpAddress, "session == null");
                    return;
                }

                // Only the two mail and network-folder types create a job record. For any other
                // type the scan job is already running on the device, but only an error is logged.
                switch (scanType)
                {
                    case ToolBox.Misc.HpJobType.SCAN_4_MAIL:
                        DB.DataBase.HpJobFactory.CreateScan4Mail(session, hpGuid);
                        break;

                    case ToolBox.Misc.HpJobType.SCAN_4_NET:
                        DB.DataBase.HpJobFactory.CreateScan4Net(session, hpGuid);
                        break;

                    default:
                        Core.Log.Logger.General().Error(device.IpAddress, "Unknown scanType=" + scanType);
                        break;
                }
            }

            /// <summary>
            /// Builds a version 1 ticket: defaults first, then user options, then the fixed file
            /// name, the transmission mode, the callback and the upload destination, and validates
            /// it before starting.
            /// </summary>
            string FinallyStartScanJob(IScanProxy proxy, string scanOptions = null)
            {
                ScanTicket scanTicket = new ScanTicket();
                scanTicket.basicOptions = GetDefaultBasicOptions(TransmissionMode.StoreInNetworkFolder);
                // The first file options match the forced PDF defaults. They are replaced if user
                // options are applied below.
                scanTicket.fileOptions = GetDefaultFileOptions(scanTicket.basicOptions.fileType, scanTicket.basicOptions.colorMode);

                // The parser edits the ticket by ref and returns the resulting basic options. File
                // options are fetched again for the returned type and color, so a user choice of
                // another format gets matching file options.
                if (scanOptions != null)
                {
                    BasicOptions options = UserOptionsParser.ApplyScanOptions(ref scanTicket, scanOptions);
                    scanTicket.fileOptions = GetDefaultFileOptions(options.fileType, options.colorMode);
                }


                // Each ticket gets a name base from the local clock with millisecond resolution,
                // so two tickets built within the same millisecond share a name.
                scanTicket.scanFileNameBase = CreateScanFileName();
                scanTicket.transmissionMode = TransmissionMode.StoreInNetworkFolder;
                // The callback receives job status over SOAP 1.2, while the destination is a plain
                // HTTP address on the web server where the device delivers the file. Both use the
                // configured timeouts and retries.
                scanTicket.callback = new WebResourceWithTimeoutAndRetry { connectionTimeout = Core.App.Config.HpConnectionTimeout, responseTimeout = Core.App.Config.HpResponseTimeout, retryInterval = Core.App.Config.HpRetryInterval, maxConsecutiveRetries = Core.App.Config.HpRetries, uri = HpTools.GetServiceAddress() + "/Scan/ScanServiceCallback.svc", binding = Binding.Soap12 };
                scanTicket.destination = new WebResourceWithTimeoutAndRetry { connectionTimeout = Core.App.Config.HpConnectionTimeout, responseTimeout = Core.App.Config.HpResponseTimeout, retryInterval = Core.App.Config.HpRetryInterval, maxConsecutiveRetries = Core.App.Config.HpRetries, uri = HpTools.GetWebServerAddress() + ScanUploadDirectory, binding = Binding.Plain };

                // An invalid ticket throws, which makes StartScanJob fall back to the version 2
                // ticket.
                ScanTicketValidation scanTicketValidation = ValidateScanTicket(scanTicket);
                if (scanTicketValidation.isScanTicketValid == false)
                    throw new Exception("Scan Ticket is not Valid. " + scanTicketValidation);

                // Passes the context id read through UIContextIdNoRefresh and the device IP, and
                // returns the job GUID from the device.
                return proxy.StartScanJob(device.HpOrNull.UIContextIdNoRefresh, device.IpAddress, scanTicket);
            }

            /// <summary>
            /// Version 2 counterpart of FinallyStartScanJob, used only after the version 1 attempt
            /// has thrown.
            /// </summary>
            string FinallyStartScanJob2(IScanProxy proxy, string scanOptions = null)
            {
                ScanTicket2 scanTicket = new ScanTicket2();
                scanTicket.basicOptions = GetDefaultBasicOptions2(TransmissionMode.StoreInNetworkFolder);
                scanTicket.fileOptions = GetDefaultFileOptions(scanTicket.basicOptions.fileType, scanTicket.basicOptions.colorMode);

                if (scanOptions != null)
                {
                    BasicOptions2 options = UserOptionsParser2.ApplyScanOptions(ref scanTicket, scanOptions);
                    scanTicket.fileOptions = GetDefaultFileOptions(options.fileType, options.colorMode);
                }

                scanTicket.scanFileNameBase = CreateScanFileName();
                scanTicket.transmissionMode = TransmissionMode.StoreInNetworkFolder;
                // Unlike version 1, the callback has no retry settings and both timeouts are fixed
                // at 60 instead of coming from configuration.
                scanTicket.callback = new WebResourceWithTimeout { connectionTimeout = (ushort)60, responseTimeout = (ushort)60, uri = HpTools.GetServiceAddress() + "/Scan/ScanServiceCallback.svc", binding = Binding.Soap12 };
                // The destination uses fixed values of 60 for both timeouts, 3 retries and a retry
                // interval of 1.
                scanTicket.destination = new WebResourceWithTimeoutAndRetry { connectionTimeout = (ushort)60, responseTimeout = (ushort)60, uri = HpTools.GetWebServerAddress() + ScanUploadDirectory, binding = Binding.Plain, maxConsecutiveRetries = (ushort)3, retryInterval = 1 };

                // customWidth is set to 999999 after the user options are applied, so it replaces
                // any width the parser set, and the ticket is validated with that value.
                scanTicket.basicOptions.customWidth = 999999f;

                ScanTicketValidation scanTicketValidation = ValidateScanTicket2(scanTicket);
                if (scanTicketValidation.isScanTicketValid == false)
                    throw new Exception("Scan Ticket is not Valid. " + scanTicketValidation);

                return proxy.StartScanJob2(device.HpOrNull.UIContextIdNoRefresh, device.IpAddress, scanTicket);
            }

            /// <summary>
            /// Cancels by the job's HpGuid in the same UI context used at start.
            /// HpConnector.ScanCancelJob tolerates the fault for a job that is no longer active.
            /// </summary>
            public void CancelScanJob(DB.HpJob.IHpJob hpJob)
            {
                IScanProxy p = Proxy.GetScanProxy(device);
                p.CancelScanJob(device.HpOrNull.UIContextIdNoRefresh, hpJob.HpGuid);
            }

            public ScanTicketValidation ValidateScanTicket(ScanTicket scanTicket)
            {
                IScanProxy p = Proxy.GetScanProxy(device);
                return p.ValidateScanTicket(scanTicket);
            }

            /// <summary>
            /// The attribute names the return message part ValidateScanTicketResult for WCF
            /// serialization, matching the version 1 operation's result name.
            /// </summary>
            [return: System.ServiceModel.MessageParameterAttribute(Name = "ValidateScanTicketResult")]
            public ScanTicketValidation ValidateScanTicket2(ScanTicket2 scanTicket)
            {
                IScanProxy p = Proxy.GetScanProxy(device);
                return p.ValidateScanTicket2(scanTicket);
            }

            /// <summary>
            /// Produces names of the form Scan_ followed by year, month, day, hour, minute, second
            /// and milliseconds, each separated by underscores.
            /// </summary>
            private string CreateScanFileName()
            {
                return "Scan_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_fff");
            }
        }

        /// <summary>
        /// Registers the card reader accessories this server owns on the device and gives access to
        /// enumeration, unregistration and HID reading.
        /// </summary>
        class Accessories
        {
            private DB.IDevice device;

            /// <summary>
            /// Fixed vendor and product id pairs registered by RegisterOwnedAccessory. Some pairs
            /// share a vendor id or a product id, so only the full pair identifies an accessory.
            /// </summary>
            const UInt16 vendorId_TWN3 = 2520;
            const UInt16 productId_TWN3 = 784;

            const UInt16 vendorId_TWN4 = 2520;
            const UInt16 productId_TWN4 = 1040;

            const UInt16 vendorId_Pixid = 157;
            const UInt16 productId_Pixid = 784;

            const UInt16 vendorId_CMF = 2070;
            const UInt16 productId_CMF = 35;

            const UInt16 vendorId_PHG = 5840;
            const UInt16 productId_PHG = 2072;

            public Accessories(DB.IDevice device)
            {
                if (device.HpOrNull == null)
                    throw new Exception("Device " + device.IpAddress + " is not a HP device");
                this.device = device;
            }

            /// <summary>
            /// Registers the five built-in id pairs and then any extra pairs from
            /// HpCardVendorProductId, all with the same SOAP 1.2 callback and the device IP as
            /// server context. An error in a built-in registration propagates, while errors in the
            /// extra pairs are only logged.
            /// </summary>
            public void RegisterOwnedAccessory()
            {
                Core.Log.Logger.General().Info(device.IpAddress, "RegisterOwnedAccessory start");

                IAccessoriesProxy p = Proxy.GetAccessoriesProxy(device);
                // A single record object is reused. Only vendorId and productId change between
                // calls, and each call sends the values that are current at that moment.
                OwnedAccessoryRecord ona = new OwnedAccessoryRecord();
                ona.callback = new WebResourceWithTimeout() { connectionTimeout = 20, responseTimeout = 20, uri = HpTools.GetServiceAddress() + "/Accessories/AccessoriesServiceCallback.svc", binding = Binding.Soap12, networkCredentials = null };
                ona.serverContextId = device.IpAddress;
                ona.vendorId = vendorId_TWN3;
                ona.productId = productId_TWN3;
                p.RegisterOwnedAccessory(ona);
                Core.Log.Logger.General().Info(device.IpAddress, "RegisterOwnedAccessory TWN3 done");

                // Each registration is followed by its own log line, so the log shows how far the
                // sequence got if a later call throws.
                ona.vendorId = vendorId_TWN4;
                ona.productId = productId_TWN4;
                p.RegisterOwnedAccessory(ona);
                Core.Log.Logger.General().Info(device.IpAddress, "RegisterOwnedAccessory TWN4 done");

                ona.vendorId = vendorId_Pixid;
                ona.productId = productId_Pixid;
                p.RegisterOwnedAccessory(ona);
                Core.Log.Logger.General().Info(device.IpAddress, "RegisterOwnedAccessory Pixid done");

                ona.vendorId = vendorId_CMF;
                ona.productId = productId_CMF;
                p.RegisterOwnedAccessory(ona);
                Core.Log.Logger.General().Info(device.IpAddress, "RegisterOwnedAccessory CMF done");

                ona.vendorId = vendorId_PHG;
                ona.productId = productId_PHG;
                p.RegisterOwnedAccessory(ona);
                Core.Log.Logger.General().Info(device.IpAddress, "RegisterOwnedAccessory PHG done");


                // The setting is a flat comma list read as vendor,product pairs. For example,
                // "100,200,300,400" registers (100,200) and then (300,400).
                if (!string.IsNullOrEmpty(Core.App.Config.HpCardVendorProductId))
                {
                    try
                    {
                        // StringSplitOptions.None keeps empty entries, so a doubled or trailing
                        // comma yields an empty string that Convert.ToUInt16 cannot parse.
                        string[] cardConfigs = Core.App.Config.HpCardVendorProductId.Split(new String[] { "," }, StringSplitOptions.None);

                        // Stepping by 2 reads index i and i+1. With an odd count, the last index
                        // i+1 is out of range and throws after the complete pairs before it are
                        // registered.
                        for (var i = 0; i < cardConfigs.Length; i = i+2)
                        {
                            ona.vendorId = Convert.ToUInt16(cardConfigs[i]);
                            ona.productId = Convert.ToUInt16(cardConfigs[i+1]);
                            p.RegisterOwnedAccessory(ona);
                            Core.Log.Logger.General().Info(device.IpAddress, "RegisterOwnedAccessory " + ona.vendorId + "," + ona.productId + " done");
                        }
                    }
                    catch (Exception e)
                    {
                        // Non-numeric values, values above 65535 and an odd number of entries all
                        // end up here. Pairs registered before the failure stay registered.
                        Core.Log.Logger.General().Error(device.IpAddress, "Error at HpCardVendorProductId = '" + Core.App.Config.HpCardVendorProductId + "' Error: " + e.ToString());
                    }
                }
            }


            /// <summary>
            /// Unregisters every owned record and then every shared record reported by the device.
            /// A null list from either query is skipped.
            /// </summary>
            public void UnRegisterAllAccessories()
            {
                IAccessoriesProxy p = Proxy.GetAccessoriesProxy(device);

                OwnedAccessoryRecord[] ownRecords = p.GetOwnedAccessoryRecords();
                if (ownRecords != null)
                {
                    foreach (OwnedAccessoryRecord r in ownRecords)
                    {
                        Core.Log.Logger.General().Info(device.IpAddress, "UnRegisterOwnedAccessory vendorId=" + r.vendorId + " productId=" + r.productId + " serialNumber=" + r.serialNumber);
                        // An empty serial number is sent as null, which this code uses to mean no
                        // serial number.
                        p.UnregisterAccessory(r.vendorId, r.productId, string.IsNullOrEmpty(r.serialNumber) ? null : r.serialNumber);
                    }
                }

                // Shared accessories are removed through the same UnregisterAccessory call, keyed
                // by vendor, product and serial.
                SharedAccessoryRecord[] shareRecords = p.GetSharedAccessoryRecords();

                if (shareRecords != null)
                {
                    foreach (SharedAccessoryRecord r in shareRecords)
                    {
                        Core.Log.Logger.General().Info(device.IpAddress, "UnRegisterSharedAccessory vendorId=" + r.vendorId + " productId=" + r.productId + " serialNumber=" + r.serialNumber);
                        p.UnregisterAccessory(r.vendorId, r.productId, string.IsNullOrEmpty(r.serialNumber) ? null : r.serialNumber);
                    }
                }
            }

            public OwnedAccessoryRecord[] GetOwnedAccessoryRecords()
            {
                IAccessoriesProxy p = Proxy.GetAccessoriesProxy(device);
                return p.GetOwnedAccessoryRecords();
            }

            /// <summary>
            /// Returns the raw accessory list from the device. AccessoriesEnumerate turns it into
            /// HTML.
            /// </summary>
            public Accessory[] EnumerateAccessories()
            {
                IAccessoriesProxy p = Proxy.GetAccessoriesProxy(device);
                return p.EnumerateAccessories();
            }

            /// <summary>
            /// Opens the HID accessory identified by the context id, logging before and after so a
            /// hanging call shows in the log.
            /// </summary>
            public void HidOpen(String accessoryContextId)
            {
                Core.Log.Logger.General().Info(device.IpAddress, "HidOpen " + accessoryContextId);
                IAccessoriesProxy p = Proxy.GetAccessoriesProxy(device);
                p.HidOpen(accessoryContextId);
                Core.Log.Logger.General().Info(device.IpAddress, "HidOpen done");
            }

            public void GetSupportedAccessoryClasses()
            {
                Core.Log.Logger.General().Info(device.IpAddress, "GetSupportedAccessoryClasses start");
                IAccessoriesProxy p = Proxy.GetAccessoriesProxy(device);
                var v = p.GetSupportedAccessoryClasses();
            }

            /// <summary>
            /// Starts reading from an opened HID accessory. Data is reported to the same
            /// accessories callback address used for registration, with 20-second timeouts.
            /// </summary>
            public void HidStartReading(string accessoryContextId, string serverContextId)
            {
                Core.Log.Logger.General().Info(device.IpAddress, "HidStartReading");
                IAccessoriesProxy p = Proxy.GetAccessoriesProxy(device);

                OXPd.Common.WebResourceWithTimeout wrt = new OXPd.Common.WebResourceWithTimeout()
                {
                    connectionTimeout = 20,
                    responseTimeout = 20,
                    uri = HpTools.GetServiceAddress() + "/Accessories/AccessoriesServiceCallback.svc",
                    binding = Binding.Soap12,
                    networkCredentials = null,
                };

                p.HidStartReading(accessoryContextId, serverContextId, wrt);
                Core.Log.Logger.General().Info(device.IpAddress, "HidStartReading done.");
            }
        }

        /// <summary>
        /// Keeps a single process-wide timer that disables the test service after a number of
        /// seconds. It is shared by all devices.
        /// </summary>
        class Test
        {
            /// <summary>
            /// Static, so only one timeout thread exists at a time. It is reset to null by
            /// StopTimeout so that a later StartTimeout can create a new one.
            /// </summary>
            private static Thread TimeoutThread;
            private static int TimeoutS;

            /// <summary>
            /// When no thread is running, starts one that counts TimeoutS down once per second
            /// while the service is enabled, and then disables the service and stops. When a thread
            /// is already running, it only resets the counter, so each test call pushes the
            /// deadline back.
            /// </summary>
            public static void StartTimeout(ITestProxy proxy, int timeoutS)
            {
                // A second call while the thread runs keeps the proxy captured by the first call,
                // so the thread goes on polling the first device even if the new call came from
                // another one.
                if (TimeoutThread == null)
                {
                    TimeoutS = timeoutS;
                    bool timeoutRunning = false;
                    TimeoutThread = new Thread(() =>
                    {
                        try
                        {
                            timeoutRunning = true;
                            do
                            {
                                // The loop also ends early if IsServiceEnabled returns false, for
                                // example after a manual _testDisableService, and then disables
                                // the service once more.
                                if (TimeoutS > 0 && proxy.IsServiceEnabled())
                                {
                                    TimeoutS--;
                                    Thread.Sleep(1000);
                                }
                                else
                                {
                                    try
                                    {
                                        // The finally block runs even if DisableService throws, so
                                        // the loop flag and the static thread field are always
                                        // reset. The exception then reaches the outer catch and is
                                        // logged.
                                        proxy.DisableService();
                                    }
                                    finally
                                    {
                                        timeoutRunning = false;
                                        // Called from the timer thread itself, so the Interrupt
                                        // inside StopTimeout targets this thread. The loop ends
                                        // right after because timeoutRunning is false.
                                        StopTimeout();
                                    }
                                }
                            } while (timeoutRunning);
                        }
                        catch (Exception e)
                        {
                            // Also catches the ThreadInterruptedException raised in Thread.Sleep
                            // when StopTimeout is called from another thread. In that case the
                            // service is not disabled by this thread.
                            Core.Log.Logger.System().Error(e);
                        }
                    });
                    TimeoutThread.Name = ToolBox.Cloud.SmallBusiness.GetNameForThread();
                    TimeoutThread.Start();
                }
                else
                    TimeoutS = timeoutS;
            }

            /// <summary>
            /// Interrupts the running thread and forgets it, so the next StartTimeout creates a new
            /// thread.
            /// </summary>
            public static void StopTimeout()
            {
                if (TimeoutThread != null)
                {
                    TimeoutThread.Interrupt();
                    TimeoutThread = null;
                }
            }
        }

        /// <summary>
        /// Passes raw certificate bytes to the device certificate management service for import or
        /// removal.
        /// </summary>
        class CertificateManagement
        {
            private DB.IDevice device;

            public CertificateManagement(DB.IDevice device)
            {
                if (device.HpOrNull == null)
                    throw new Exception("Device " + device.IpAddress + " is not a HP device");
                this.device = device;
            }

            public void ImportCertificate(byte[] certificate)
            {
                ICertificateManagementProxy p = HpConnector.Proxy.GetCertificateManagementProxy(device);
                p.ImportCertificate(certificate);
            }

            public void RemoveCertificate(byte[] certificate)
            {
                ICertificateManagementProxy p = HpConnector.Proxy.GetCertificateManagementProxy(device);
                p.RemoveCertificate(certificate);
            }
        }

        /// <summary>
        /// The resolved database record used by every method. It replaces the instance the caller
        /// passed in.
        /// </summary>
        private DB.IDevice device;

        /// <summary>
        /// Resolves the device record, requires an HpOrNull record and, when pinging is enabled and
        /// the device is configured, fails with HpConnectionException if the ping fails. Any
        /// exception thrown here leaves the caller without a connector.
        /// </summary>
        public HpConnector(DB.IDevice device)
        {
            if (device != null)
            {
                // Lookup by Oid comes first and lookup by IP or resolved IP is the fallback, so a
                // caller holding a stale or detached device object still gets the stored record.
                this.device = DB.DataBase.DeviceFactory.FindByOID(device.Oid);
                if (this.device == null)
                    this.device = DB.DataBase.DeviceFactory.FindByIpOrResolvedIp(device.IpAddress);
            }
            // Dereferences this.device, so a null argument or a device found by neither lookup
            // fails with a NullReferenceException, not with the message below.
            if (this.device.HpOrNull == null)
                throw new Exception("Device " + this.device.IpAddress + " is not a HP device");

            // The ping runs only when HpUsePing is set and only for devices already marked
            // configured, so an unconfigured device can still be installed without a ping.
            if (Core.App.Config.HpUsePing == true && ToolBox.Misc.PingHost.Ping(this.device.IpAddress, Core.App.Config.HpPingTimeout) == false && this.device.HpOrNull.IsConfigured)
            {
                //ignore when session alive with MoneyMode (or anonymousMoneyMode)
                DB.IEbxSession ebx = DB.DataBase.EbxSessionFactory.FindHpOkSession(device);
                // Looks for an active session on the device. The keep-alive below applies only
                // when that session's user has MoneyMode enabled.
                if (ebx != null)
                {
                    DB.IUser user = DB.DataBase.UserFactory.FindByOID(ebx.UserId);
                    if (user != null && HpTools.IsMoneyModeEnabled(device, user) == true)
                    {
                        // Frame 1 is the caller of this constructor. Its method name is logged so
                        // the warning shows which operation hit the unreachable device.
                        StackFrame frame = (new StackTrace()).GetFrame(1);
                        var methodName = frame.GetMethod().Name;
                        Core.Log.Logger.General().Warning(this.device.IpAddress, "Device is not pingable and user " + user.Name + " is logged in with MoneyMode. Will keep session alive. Called by " + methodName);
                        // Refreshing LastActive keeps the session from looking idle while the
                        // device cannot be reached.
                        ebx.HpSession.LastActive = DateTime.Now;
                    }
                }

                // Thrown on every failed ping, including the MoneyMode case, so the caller never
                // gets a connector for an unreachable configured device.
                throw new HpConnectionException(this.device.IpAddress + " is not pingable.");
            }
        }


        /// <summary>
        /// Ends the current UI session and ignores every failure, so callers can use it before
        /// showing a new page without checking whether a session exists.
        /// </summary>
        public void UiEndSession()
        {
            try
            {
                UiConfiguration p = new UiConfiguration(device);
                p.EndSession();
                // Reached only when EndSession succeeds, so after a failure LastPage keeps its
                // previous value.
                device.HpOrNull.LastPage = ToolBox.Misc.HpPage.UNKNOWN;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Private so that no connector can exist without a resolved device.
        /// </summary>
        private HpConnector()
        {
        }

        #region AutoConfigurationSection
        /// <summary>
        /// Configures the device from scratch: optional removal of existing agents and buttons,
        /// then registration of authentication, authorization, accessories, device options,
        /// statistics and buttons, then permission sync, panel services, device identity and
        /// finally IsConfigured. Any exception stops the sequence and leaves IsConfigured
        /// unchanged.
        /// </summary>
        public void Install()
        {
            #region Remove Existing Configs
            // The remove-all flags take priority over the remove-own flags for each kind, and if
            // neither is set, existing registrations are kept.
            if (Core.App.Config.HpAutoConfigRemoveAuthenticationAgents == true)
            {
                new Authentication(device).UnregisterAllAuthentication();
            }
            else if (Core.App.Config.HpAutoConfigRemoveOwnAuthenticationAgents == true)
            {
                new Authentication(device).UnregisterAllOwnAuthentication();
            }

            if (Core.App.Config.HpAutoConfigRemoveStatisticsAgents == true)
            {
                new Statistics(device).UnregisterAllStatisticsAgents();
            }
            else if (Core.App.Config.HpAutoConfigRemoveOwnStatisticsAgents == true)
            {
                new Statistics(device).UnregisterAllOwnStatisticsAgents();
            }

            if (Core.App.Config.HpAutoConfigRemoveApps == true)
            {
                new UiConfiguration(device).RemoveAllTopLevelButton();
            }
            else if (Core.App.Config.HpAutoConfigRemoveOwnApps == true)
            {
                new UiConfiguration(device).RemoveOwnTopLevelButton();
            }

            // The quota configuration is always cleared, and Install does not register a new one.
            new Quota(device).RemoveConfiguration();

            #endregion

            #region Install

            // Must run before SetAuthorization, because it sets AuthenticationGuid, which the
            // authorization configuration uses as its default sign-in method. After
            // UnregisterAllAuthentication the GUID is empty, so a new one is generated here.
            new Authentication(device).RegisterAuthenticationAgent();
            // Sends the configuration to the device with the GUID set just above as its default
            // sign-in method.
            new Authorization(device).SetAuthorization();
            new Accessories(device).RegisterOwnedAccessory();
            // Device options are first unset and then set again, so settings from an earlier
            // install do not linger.
            HpTools.UnsetDeviceOptions(device);
            HpTools.SetDeviceOptions(device, true);
            new Statistics(device).RegisterStatisticsAgent();
            // Which buttons are registered depends on the three HpAutoConfigInstall flags, and
            // each registered button gets a new id.
            new UiConfiguration(device).RegisterTopLevelButton(Core.App.Config.HpAutoConfigInstallPrint, Core.App.Config.HpAutoConfigInstallCopy, Core.App.Config.HpAutoConfigInstallScan);
            // Runs after the authentication and authorization setup above, so the local permission
            // list reflects the device after that setup.
            new Authorization(device).UpdateAllPermissions();
            // The welcome screen and inactivity timer services are started per device through
            // their GetInstance accessors. Uninstall stops them.
            WelcomeScreen.GetInstance(device).Start();
            UiInactivityTimer.GetInstance(device).Start();
            // Three separate DeviceInfo calls copy serial number, location and model onto the
            // device record.
            device.SerialNumber = new DeviceInfo(device).GetSerialNumber();
            device.Location = new DeviceInfo(device).GetLocation();
            device.Model = new DeviceInfo(device).GetModel();
            // Set only at the very end, so a failure at any earlier step leaves the device
            // unmarked and a new Install can be run.
            device.HpOrNull.IsConfigured = true;

            #endregion
        }

        /// <summary>
        /// Removes this server's registrations step by step. Each step has its own try, so one
        /// failure does not skip the others.
        /// </summary>
        public void Uninstall()
        {
            // Despite its name, this flag records whether every removal step succeeded.
            // IsConfigured is cleared only in that case, so a partly failed uninstall keeps the
            // device marked configured.
            bool hpMarkedConfigured = true;

            try
            {
                new Authentication(device).UnregisterAllOwnAuthentication();
            }
            catch
            {
                hpMarkedConfigured = false;
            }

            try
            {
                new Authorization(device).RemoveAuthorization();
            }
            catch
            {
                hpMarkedConfigured = false;
            }

            try
            {
                new Statistics(device).UnregisterAllOwnStatisticsAgents();
            }
            catch
            {
                hpMarkedConfigured = false;
            }

            try
            {
                new UiConfiguration(device).RemoveOwnTopLevelButton();
            }
            catch
            {
                hpMarkedConfigured = false;
            }

            try
            {
                new Quota(device).RemoveConfiguration();
            }
            catch
            {
                hpMarkedConfigured = false;
            }

            try
            {
                WelcomeScreen.GetInstance(device).Stop();
            }
            catch
            {
                hpMarkedConfigured = false;
            }

            try
            {
                UiInactivityTimer.GetInstance(device).Stop();
            }
            catch
            {
                hpMarkedConfigured = false;
            }

            // If any of the seven steps threw, the device stays marked configured and the ping
            // check in the constructor still applies to it.
            if (hpMarkedConfigured == true)
                device.HpOrNull.IsConfigured = false;
        }

        /// <summary>
        /// Returns the authorization agent address configured on the device, or null when there is
        /// no configuration, no agent or URI, or when the call or Uri parsing throws.
        /// </summary>
        public Uri GetAuthorizationUri()
        {
            try
            {
                OXPd.Service.Authorization.ProxyConfiguration proxyConfiguration = new Authorization(device).GetAuthorization();

                if (
                        (proxyConfiguration != null)
                     && (proxyConfiguration.authorizationAgent != null)
                     && (proxyConfiguration.authorizationAgent.uri != null)
                   )
                    return new Uri(proxyConfiguration.authorizationAgent.uri);
            }
            catch
            {

            }
            return null;
        }


        /// <summary>
        /// Builds HTML fragments describing authentication, authorization, quota, statistics and
        /// button registrations for a management page. A failure in the authentication section ends
        /// the method, while failures in later sections add an error entry and go on with the next
        /// section.
        /// </summary>
        public List<string> GetConfigurationForManagement()
        {
            List<string> l = new List<string>();

            // Localized prefix for the red error lines added by each catch block below.
            string getError = Core.Misc.Text.GetText("hp.panel.get_configuration.error");

            try
            {
                AuthenticationAgentRecord[] authenticationAgentRecords = new Authentication(device).GetAllAuthentication();
                if ((authenticationAgentRecords != null) && (authenticationAgentRecords.Count() > 0))
                {
                    string s = string.Empty;
                    foreach (AuthenticationAgentRecord authenticationAgentRecord in authenticationAgentRecords)
                    {
                        s = s + "<b>Authentication: " + authenticationAgentRecord.name + "</b>" +
                                " (ID: " + authenticationAgentRecord.id + ")<br>" +
                                "<blockquote>" +
                                "Agent: " + authenticationAgentRecord.authenticationAgent.uri + "<br>" +
                                "UserPrompt: " + authenticationAgentRecord.userPromptTarget.webApplication.uri +
                                "</blockquote>";
                    }
                    l.Add(s + "<br><br>");
                }
            }
            catch (System.ServiceModel.Security.MessageSecurityException ex)
            {
                // A MessageSecurityException on the first call adds a second line with the
                // password hint text, and no further sections are queried.
                Core.Log.Logger.System().Error(ex);
                l.Add("<p style='color:red'>" + getError + " GetConfiguration.Authentication: " + ex.Message + "</p>");
                l.Add("<p style='color:red'>" + Core.Misc.Text.GetText("hp.panel.get_configuration.error_pass") + "</p>");
                return l;
            }
            catch (Exception ex)
            {
                Core.Log.Logger.System().Error(ex);
                l.Add("<p style='color:red'>" + getError + " GetConfiguration.Authentication: " + ex.Message + "</p>");
                // Returning here also skips the final trimming and the not-found message, so the
                // list holds only the error line.
                return l;
            }

            // Unlike the authentication section, errors from here on are recorded and the
            // remaining sections are still queried.
            try
            {
                OXPd.Service.Authorization.ProxyConfiguration proxyConfiguration = new Authorization(device).GetAuthorization();
                if (proxyConfiguration != null)
                {
                    string s = string.Empty;
                    s = s + "<b>Authorization: " + proxyConfiguration.name + "</b>" +
                        " (ID: " + proxyConfiguration.id + ")<br>" +
                        "<blockquote>" +
                        "Agent: " + proxyConfiguration.authorizationAgent.uri + "<br>" +
                        "DefaultSignIn:" + proxyConfiguration.defaultSignInMethod +
                        "</blockquote>";

                    l.Add(s + "<br><br>");
                }
            }
            catch (Exception ex)
            {
                Core.Log.Logger.System().Error(ex);
                l.Add("<p style='color:red'>" + getError + " Authorization: " + ex.Message + "</p>");
            }

            try
            {
                OXPd.Service.Quota.ProxyConfiguration quotaConfig = new Quota(device).GetConfiguration();
                if (quotaConfig != null)
                {
                    string s = string.Empty;
                    s = s + "<b>Quota: " + quotaConfig.name + "</b>" +
                            " (ID: " + quotaConfig.id + ")<br>" +
                            "<blockquote>" +
                            "Agent: " + quotaConfig.quotaAgent.uri +
                            "</blockquote>";
                    l.Add(s + "<br><br>");
                }
            }
            catch (Exception ex)
            {
                Core.Log.Logger.System().Error(ex);
                l.Add("<p style='color:red'>" + getError + " Quota: " + ex.Message + "</p>");
            }

            try
            {
                StatisticsAgentRecord[] statisticsAgentRecords = new Statistics(device).GetStatisticsAgents();
                if ((statisticsAgentRecords != null) && (statisticsAgentRecords.Count() > 0))
                {
                    string s = string.Empty;
                    foreach (StatisticsAgentRecord statisticsAgentRecord in statisticsAgentRecords)
                    {
                        s = s + "<b>Statistics: " + statisticsAgentRecord.name + "</b>" +
                                " (ID: " + statisticsAgentRecord.id + ")<br>" +
                                "<blockquote>" +
                                "Agent: " + statisticsAgentRecord.statisticsAgent.uri +
                                "</blockquote>";
                    }
                    l.Add(s + "<br><br>");
                }
            }
            catch (Exception ex)
            {
                Core.Log.Logger.System().Error(ex);
                l.Add("<p style='color:red'>" + getError + " Statistics: " + ex.Message + "</p>");
            }

            try
            {
                TopLevelButtonRecord[] topLevelButtonRecords = new UiConfiguration(device).GetTopLevelButtonRecords();
                if ((topLevelButtonRecords != null) && (topLevelButtonRecords.Count() > 0))
                {
                    string s = string.Empty;
                    foreach (TopLevelButtonRecord topLevelButtonRecord in topLevelButtonRecords)
                    {
                        s = s + "<b>TopLevelButton: " + topLevelButtonRecord.title[0].value + 
                            "</b><blockquote>" + "URI: " + topLevelButtonRecord.browserTarget.webApplication.uri + "</blockquote>";
                    }
                    l.Add(s + "<br><br>");
                }
            }
            catch (Exception ex)
            {
                Core.Log.Logger.System().Error(ex);
                l.Add("<p style='color:red'>" + getError + " TopLevelButton: " + ex.Message + "</p>");
            }

            // Each section ends with a double break. The last entry has its double breaks removed
            // so the page does not end with spacing, while an error entry at the end is left as it
            // is.
            if (l.Count > 0)
            {
                // Replace removes every double break in that last entry, not only the final one.
                if (l.Last().EndsWith("<br><br>"))
                    l[l.Count - 1] = l.Last().Replace("<br><br>", "");
            }
            else
                l.Add(Core.Misc.Text.GetText("hp.panel.get_configuration.not_found"));

            return l;
        }

        /// <summary>
        /// Maps a configuration name from the management page to a removal call. Matching is exact
        /// and case-sensitive, and an unknown name does nothing.
        /// </summary>
        public void RemoveConfiguration(string name)
        {
            switch (name)
            {
                case "Authentication":
                    {
                        new Authentication(device).UnregisterAllOwnAuthentication();
                    }
                    break;
                case "AllAuthentication":
                    {
                        new Authentication(device).UnregisterAllAuthentication();
                    }
                    break;
                case "Authorization":
                    {
                        new Authorization(device).RemoveAuthorization();
                    }
                    break;
                case "Quota":
                    {
                        new Quota(device).RemoveConfiguration();
                    }
                    break;
                case "Statistics":
                    {
                        new Statistics(device).UnregisterAllOwnStatisticsAgents();
                    }
                    break;
                case "AllStatistics":
                    {
                        new Statistics(device).UnregisterAllStatisticsAgents();
                    }
                    break;
                case "Toplevelbutton":
                    {
                        new UiConfiguration(device).RemoveOwnTopLevelButton();
                    }
                    break;
                case "AllToplevelbutton":
                    {
                        new UiConfiguration(device).RemoveAllTopLevelButton();
                    }
                    break;
                default:
                    break;
            }
        }


        #endregion

        #region AuthenticationSection
        /// <summary>
        /// Ends any current UI session first. LastPage is set before the reservation, so it stays
        /// LOGIN_STARTED if all five reservation attempts fail.
        /// </summary>
        public void RemoteLogin()
        {
            UiEndSession();
            device.HpOrNull.LastPage = ToolBox.Misc.HpPage.LOGIN_STARTED;

            new Authentication(device).ReserveAuthenticationContext();
            Core.Log.Logger.General().Info(device.IpAddress, "RemoteLogin done");
        }

        /// <summary>
        /// Releases the authentication context. Failures reach the caller as HpConnectionException
        /// from ReleaseAuthenticationContext.
        /// </summary>
        public void RemoteLogout()
        {
            new Authentication(device).ReleaseAuthenticationContext();
            Core.Log.Logger.General().Info(device.IpAddress, "RemoteLogout done");
        }
        #endregion

        #region Authorization
        /// <summary>
        /// Syncs the local permission list with the device.
        /// </summary>
        public void UpdateAllPermissions()
        {
            new Authorization(device).UpdateAllPermissions();
        }

        #endregion

        #region QuotaSection
        /// <summary>
        /// Uploads the quota configuration with its QuotaGuid, creating the GUID on first use.
        /// </summary>
        public void QuotaRegisterAgent()
        {
            new Quota(device).SetConfiguration();
        }

        /// <summary>
        /// Clears the device quota configuration while keeping the stored QuotaGuid.
        /// </summary>
        public void QuotaUnregisterAgent()
        {
            new Quota(device).RemoveConfiguration();
        }
        #endregion

        #region DeviceInfoSection
        /// <summary>
        /// Each of these calls queries the device live and does not read the stored record fields.
        /// </summary>
        public string DeviceInfoGetSerialNumber()
        {
            return new DeviceInfo(device).GetSerialNumber();
        }

        public string DeviceInfoGetLocation()
        {
            return new DeviceInfo(device).GetLocation();
        }

        public string DeviceInfoGetModel()
        {
            return new DeviceInfo(device).GetModel();
        }
        #endregion

        #region UiConfigurationSection

        #region Public


        /// <summary>
        /// Shows the page with the default three attempts and rethrows the final failure.
        /// </summary>
        public void UiReserveContext(string uri)
        {
            new UiConfiguration(device).ReserveUIContext(uri, false);
        }

        /// <summary>
        /// Gives up silently on the first failure and does not retry.
        /// </summary>
        public void UiReserveContextNoException(string uri)
        {
            new UiConfiguration(device).ReserveUIContext(uri, true);
        }

        /// <summary>
        /// Uses the context id read through UIContextIdRefreshed, the same one used by EndSession.
        /// </summary>
        public void UiResetInactivityTimer()
        {
            new UiConfiguration(device).ResetUIInactivityTimer(device.HpOrNull.UIContextIdRefreshed);
        }

        /// <summary>
        /// Puts the panel into service mode unless a user session is active or service mode is
        /// already showing, so repeated calls do not reload the page.
        /// </summary>
        public void UiShowServiceMode(string message = "")
        {
            // An active session takes priority, and service mode is never forced over it.
            if (DB.DataBase.EbxSessionFactory.FindHpOkSession(device) != null)
                return;

            // The LastPage check makes the call idempotent while the panel is in service mode.
            if (device.HpOrNull.LastPage == ToolBox.Misc.HpPage.SERVICE_MODE)
                return;

            UiEndSession();
            device.HpOrNull.LastPage = ToolBox.Misc.HpPage.SERVICE_MODE;

            // An empty message keeps the previous ServiceModeMessage, so the page shows the
            // earlier text.
            if (!string.IsNullOrEmpty(message))
                device.ServiceModeMessage = message;

            string serviceModeUri = HpTools.GetWebServerAddress() + "/?page=service_mode";

            // Uses five attempts instead of the default three. A final failure propagates after
            // LastPage has already been set to SERVICE_MODE.
            new UiConfiguration(device).ReserveUIContext(serviceModeUri, false, 5);
            UiInactivityTimer.GetInstance(device).Start();
        }
        #endregion

        #region Message
        /// <summary>
        /// Shortcut with the localized OK label and a reset time of 30000.
        /// </summary>
        public void UiShowMessage(ToolBox.Misc.HpMessageType type, string context, string message, Dictionary<string, string> customParams = null)
        {
            UiShowMessage(type, context, message, Core.Misc.Text.GetText("hp.message.page.ok"), 30000, customParams);
        }

        /// <summary>
        /// Shows the message page on the panel with a title chosen by type and URL-encoded query
        /// parameters. The call is skipped while a message page is already showing.
        /// </summary>
        public void UiShowMessage(ToolBox.Misc.HpMessageType type, string context, string message, string messageOkLabel, int resetTime, Dictionary<string, string> customParams = null)
        {
            // Because this check comes first, a second message is dropped while the first one is
            // still showing.
            if (device.HpOrNull.LastPage == ToolBox.Misc.HpPage.MESSAGE)
            {
                return;
            }


            UiEndSession();
            device.HpOrNull.LastPage = ToolBox.Misc.HpPage.MESSAGE;

            string title = string.Empty;
            // A type other than INFO, WARNING or ERROR leaves the title empty, and the page still
            // shows the message.
            switch (type)
            {
                case ToolBox.Misc.HpMessageType.INFO:
                    title = Core.Misc.Text.GetTextEwb("hp.message.page.title_info");
                    break;
                case ToolBox.Misc.HpMessageType.WARNING:
                    title = Core.Misc.Text.GetTextEwb("hp.message.page.title_warning");
                    break;
                case ToolBox.Misc.HpMessageType.ERROR:
                    title = Core.Misc.Text.GetTextEwb("hp.message.page.title_error");
                    break;
            }

            string messageUri = HpTools.GetWebServerAddress() + "/?page=message";
            // HttpUtility.UrlEncode turns spaces into plus signs and escapes reserved characters,
            // so a context of "a b&c" becomes a+b%26c.
            messageUri = messageUri + "&context=" + HttpUtility.UrlEncode(context);
            messageUri = messageUri + "&message_type=" + HttpUtility.UrlEncode(type.ToString());
            messageUri = messageUri + "&message_title=" + HttpUtility.UrlEncode(title);
            messageUri = messageUri + "&message_label=" + HttpUtility.UrlEncode(message);
            messageUri = messageUri + "&message_ok=" + HttpUtility.UrlEncode(messageOkLabel);

            // A reset time of 0 or less omits message_reset, so the message page gets no reset
            // value.
            if (resetTime > 0)
                messageUri = messageUri + "&message_reset=" + resetTime.ToString();
            // Custom parameters are appended after the fixed ones, in the dictionary's enumeration
            // order, with both key and value encoded.
            if (customParams != null)
            {
                foreach (KeyValuePair<string, string> pair in customParams)
                {
                    messageUri = messageUri + "&" + HttpUtility.UrlEncode(pair.Key) + "=" + HttpUtility.UrlEncode(pair.Value);
                }
            }

            // Uses the default of three attempts. A final failure propagates after LastPage is
            // already MESSAGE, which blocks further messages until LastPage changes.
            new UiConfiguration(device).ReserveUIContext(messageUri, false);
        }

        #endregion
        #endregion

        #region CopySection

        /// <summary>
        /// The Copy helper resolves the device from the session, not from this connector's device
        /// field.
        /// </summary>
        public void CopyStart(DB.IEbxSession session, string copyOptions = null)
        {
            new HpConnector.Copy(session).StartCopyJob(copyOptions);
        }

        /// <summary>
        /// Treats a fault saying there is no active job as a finished cancellation and logs it. Any
        /// other fault is rethrown, and non-fault exceptions propagate unchanged.
        /// </summary>
        public void CopyCancel(DB.IEbxSession session, DB.HpJob.IHpJob hpJob)
        {
            try
            {
                new HpConnector.Copy(session).CancelCopyJob(hpJob);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // The match is on the fault message text, so a device that words this fault
                // differently makes the exception propagate.
                if (ex.Message.Contains("no active job to be canceled") == false)
                    throw ex;
                Core.Log.Logger.General().Info(device.IpAddress, "Canceled CopyJob " + hpJob.HpGuid + " ->" + ex.Message);
            }
        }

        /// <summary>
        /// Returns the first status reading as JSON. See Copy.GetDeviceStatus for the background
        /// follow-up reading.
        /// </summary>
        public string CopyDeviceStatus()
        {
            return Copy.GetDeviceStatus(device);
        }

        public void CopyLog(DB.IEbxSession session)
        {
            CopyOptions X = new HpConnector.Copy(session).GetDefaultCopyOptions();
            CopyOptionsProfile p = new HpConnector.Copy(session).GetCopyOptionsProfile();
        }
        #endregion

        #region Copy options
        /// <summary>
        /// Returns the stored copy option strings after the permission checker has adjusted them
        /// for the session user, plus the user's last project and subproject. The device parameter
        /// hides the connector's own device field.
        /// </summary>
        public Newtonsoft.Json.Linq.JObject CopyGetDeviceOptions(DB.IEbxSession session, DB.IDevice device)
        {
            Newtonsoft.Json.Linq.JObject jop = new Newtonsoft.Json.Linq.JObject();
            string copyOptionProfiles = device.HpOrNull.CopyBasicOptionsProfile;

            string copyDefaultOptions = device.HpOrNull.CopyDefaultBasicOptions;
            // The checker receives both strings by ref and may replace them before they are added
            // to the result.
            CopyPermissionChecker.VerifyUserCopyPermissions(device, session, ref copyOptionProfiles, ref copyDefaultOptions);

            jop.Add("copyOptionsProfile", copyOptionProfiles);
            jop.Add("defaultCopyOptions", copyDefaultOptions);

            // Project data is added only for sessions with a user. A subproject is added only if a
            // project is present.
            if (!session.UserId.IsNull)
            {
                DB.IUser user = DB.DataBase.UserFactory.FindByOID(session.UserId);
                if (user != null && !string.IsNullOrEmpty(user.ProjectSettings.LastProject))
                {
                    jop.Add("current_project", user.ProjectSettings.LastProject);

                    if (!string.IsNullOrEmpty(user.ProjectSettings.LastSubproject))
                    {
                        jop.Add("current_subproject", user.ProjectSettings.LastSubproject);
                    }
                }
            }
            return jop;
        }
        #endregion

        #region PrintSection

        /// <summary>
        /// Delegates to IppClient for a live IPP attribute query.
        /// </summary>
        public IppResponse PrintGetJobAttributes(int jobId)
        {
            return new IppClient(device).GetJobAttributes(jobId);
        }

        /// <summary>
        /// Uses the device passed in, which hides the connector's own field, so the cancel can
        /// target another device than the one this connector was built for.
        /// </summary>
        public IppResponse PrintCancel(DB.IDevice device, DB.HpJob.IHpJob hpJob)
        {
            return new IppClient(device).CancelJob(hpJob);
        }
        #endregion



        #region ScanSection

        /// <summary>
        /// Runs every scan logging helper in a fixed order against the session's device. Each
        /// helper makes its own service calls.
        /// </summary>
        public void ScanLog(DB.IEbxSession session)
        {
            Scan s = new HpConnector.Scan(session);
            s.LogTransmissionModes();
            s.LogBasicOptionsProfile2();
            s.LogDefaultBasicOptions2();
            s.LogFileOptionsProfile();
            s.LogDefaultFileOptions();
        }

        /// <summary>
        /// Starts the scan with the version 1 ticket and falls back to version 2.
        /// </summary>
        public void ScanStart(DB.IEbxSession session, ToolBox.Misc.HpJobType scanType, string scanOptions = null)
        {
            new HpConnector.Scan(session).StartScanJob(scanType, scanOptions);
        }

        /// <summary>
        /// Same tolerance rule as CopyCancel: the no-active-job fault is logged as a finished
        /// cancellation and every other fault is rethrown.
        /// </summary>
        public void ScanCancelJob(DB.IEbxSession session, DB.HpJob.IHpJob hpJob)
        {
            try
            {
                new HpConnector.Scan(session).CancelScanJob(hpJob);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                if (ex.Message.Contains("no active job to be canceled") == false)
                    throw ex;
                Core.Log.Logger.General().Info(device.IpAddress, "Canceled ScanJob " + hpJob.HpGuid + " ->" + ex.Message);
            }
        }

        /// <summary>
        /// Combines stored scan option strings with a permission object for the session. The device
        /// parameter hides the connector's device field.
        /// </summary>
        public Newtonsoft.Json.Linq.JObject ScanGetDeviceOptions(DB.IEbxSession session, DB.IDevice device)
        {

            Newtonsoft.Json.Linq.JObject jop = new Newtonsoft.Json.Linq.JObject();
            string scanOptionProfiles = device.HpOrNull.ScanBasicOptionsProfile;
            string scanDefaultOptions = device.HpOrNull.ScanDefaultBasicOptions;

            // Both permissions start as false, and only the checker can turn them on, so a failed
            // or empty check leaves scanning denied.
            Newtonsoft.Json.Linq.JObject jp = new Newtonsoft.Json.Linq.JObject();
            jp.Add("email", false);
            jp.Add("scan_to_network_folder", false);
            ScanPermissionChecker.VerifyUserScanPermissions(device, session, ref jp);

            jop.Add("permissions", jp);
            jop.Add("basicOptionsProfile", scanOptionProfiles);
            jop.Add("defaultBasicOptions", scanDefaultOptions);

            return jop;
        }
        #endregion

        #region AccessoriesSection
        /// <summary>
        /// Enumerate all accessories attached to the device
        /// </summary>
        /// <returns></returns>
        public string AccessoriesEnumerate()
        {
            Accessory[] accessories = new Accessories(device).EnumerateAccessories();
            string result = string.Empty;
            // The counter starts at 0, so the first accessory is listed as "Accessory No. 0", and
            // every entry ends with a rule.
            int i = 0;
            string hr = "<br><hr>";
            foreach (Accessory a in accessories)
            {
                result = result + "Accessory No. " + i.ToString() + "<br>";
                result = result + "Class=" + a.accessoryClass.ToString() + "<br>";
                result = result + "IsOwnd=" + a.isOwned.ToString() + "<br>";
                result = result + "Manufacturer=" + a.manufacturer + "<br>";
                result = result + "ProductId=" + a.productId.ToString() + "<br>";
                result = result + "SerialNumber=" + a.serialNumber + "<br>";
                result = result + "VendorId=" + a.vendorId.ToString() + "<br>";
                result = result + hr;
                i++;
            }
            return result;
        }

        /// <summary>
        /// Unregister all registerd accessories
        /// </summary>
        public void AccessoriesUnregisterAll()
        {
            new Accessories(device).UnRegisterAllAccessories();
        }
        #endregion

        #region AccessorySection
        /// <summary>
        /// Registers the built-in and configured accessory id pairs for this connector's device.
        /// </summary>
        public void AccessoryRegisterOwn()
        {
            new Accessories(device).RegisterOwnedAccessory();
        }

        /// <summary>
        /// Opens the HID accessory with the given context id.
        /// </summary>
        public void AccessoryHidOpen(string accessoryContextId)
        {
            new Accessories(device).HidOpen(accessoryContextId);
        }

        /// <summary>
        /// Starts HID reading with the accessories callback as the data target.
        /// </summary>
        public void AccessoryHidStartReading(string accessoryContextId, string serverContextId)
        {
            new Accessories(device).HidStartReading(accessoryContextId, serverContextId);
        }

        /// <summary>
        /// Formats the owned accessory records as HTML, including each record's callback URI and
        /// server context id, numbered from 0.
        /// </summary>
        public string AccessoryGetOwn()
        {
            var response = new HpConnector.Accessories(device).GetOwnedAccessoryRecords();
            string result = string.Empty;
            int i = 0;
            string hr = "<br><hr>";
            foreach (var o in response)
            {
                result = result + "Accessory No. " + i.ToString() + "<br>";
                result = result + "Uri=" + o.callback.uri + "<br>";
                result = result + "ServerContextId=" + o.serverContextId + "<br>";
                result = result + "ProductId=" + o.productId.ToString() + "<br>";
                result = result + "SerialNumber=" + o.serialNumber + "<br>";
                result = result + "VendorId=" + o.vendorId.ToString() + "<br>";
                result = result + hr;
                i++;
            }
            return result;
        }
        #endregion

        #region CertficateManagement
        /// <summary>
        /// Passes the certificate bytes to the device for import.
        /// </summary>
        public void CertificateManagementImportCertificate(byte[] certificate)
        {
            new CertificateManagement(device).ImportCertificate(certificate);
        }

        /// <summary>
        /// Passes the certificate bytes to the device for removal.
        /// </summary>
        public void CertificateManagementRemoveCertificate(byte[] certificate)
        {
            new CertificateManagement(device).RemoveCertificate(certificate);
        }
        #endregion

        #region PanelTest
        /// <summary>
        /// Enables the device test service and starts, or resets, a 10-second countdown after which
        /// the service is disabled again.
        /// </summary>
        public void _testEnableService()
        {
            ITestProxy proxy = Proxy.GetTestProxy(device);
            proxy.EnableService();
            // Each test call goes through here, so the service stays enabled for 10 seconds after
            // the most recent test action.
            Test.StartTimeout(proxy, 10);
        }

        public void _testDisableService()
        {
            ITestProxy proxy = Proxy.GetTestProxy(device);
            proxy.DisableService();
        }

        /// <summary>
        /// Enables the service first and then presses at the given screen coordinates.
        /// </summary>
        public void _testPressScreen(UInt16 x, UInt16 y)
        {
            ITestProxy proxy = Proxy.GetTestProxy(device);
            _testEnableService();
            proxy.PressScreen(x, y);
        }

        /// <summary>
        /// Enables the service first and sends the key. The two middle flags are always false and
        /// only the shift flag comes from the caller.
        /// </summary>
        public void _testPressKey(OXPd.Service.Test.KeyCode keyCode, bool isShiftPressed)
        {
            ITestProxy proxy = Proxy.GetTestProxy(device);
            _testEnableService();
            proxy.PressKey(keyCode, false, false, isShiftPressed);
        }

        /// <summary>
        /// Builds a script that moves every element with the given class by range pixels in the
        /// chosen direction. For example, Down with range 50 adds "elem[i].scrollTop += 50;". The
        /// result is parsed as an integer and is 0 when the script returns nothing numeric.
        /// </summary>
        public int _testScroll(ToolBox.Misc.EHpPanelTestScrollDirection scrollDirection, string elementId = "remote-scroll-container", int range = 50)
        {
            // elementId is used as a CSS class name, not as an element id, and is inserted into
            // the script without escaping.
            string js = "var elem = document.getElementsByClassName('" + elementId + "');";
            js += "if (elem && elem.length > 0) {";
            js += "for (var i = 0; i < elem.length; i++) {";

            switch (scrollDirection)
            {
                case ToolBox.Misc.EHpPanelTestScrollDirection.Up:
                    js += string.Format("elem[i].scrollTop -= {0};", range);
                    break;
                case ToolBox.Misc.EHpPanelTestScrollDirection.Down:
                    js += string.Format("elem[i].scrollTop += {0};", range);
                    break;
                case ToolBox.Misc.EHpPanelTestScrollDirection.Left:
                    js += string.Format("elem[i].scrollLeft -= {0};", range);
                    break;
                case ToolBox.Misc.EHpPanelTestScrollDirection.Right:
                    js += string.Format("elem[i].scrollLeft += {0};", range);
                    break;
            }

            js += "}";
            js += "}";

            int scrollValue;

            // TryParse sets scrollValue to 0 when the result is null or not an integer, so 0 is
            // also returned when the script fails.
            int.TryParse(_testExecuteJavaScript(js), out scrollValue);

            return scrollValue;
        }

        /// <summary>
        /// Enables the service and runs the script with a null first argument, returning the script
        /// result as a string.
        /// </summary>
        public string _testExecuteJavaScript(string script)
        {
            ITestProxy proxy = Proxy.GetTestProxy(device);
            _testEnableService();

            return proxy.ExecuteJavaScript(null, script);
        }

        /// <summary>
        /// Enables the service and returns the current panel screen capture as raw bytes.
        /// </summary>
        public byte[] _testGetScreenCapture()
        {
            ITestProxy proxy = Proxy.GetTestProxy(device);
            _testEnableService();

            return proxy.GetScreenCapture();
        }
        #endregion
    }
}
