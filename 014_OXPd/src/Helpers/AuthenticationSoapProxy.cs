/*
 * Exposes the device's authentication service through the per-call channel pattern the other SOAP
 * proxies use: GetProxy, one call, then Close, or Abort and rethrow on any exception. The agent
 * record reads, registration and unregistration pass true to GetProxy, while reserving and
 * releasing an authentication context pass false.
 */
using System;
using OXPd.Common;
using OXPd.Service.Authentication;

namespace OXPd.Helpers
{
    class AuthenticationSoapProxy : SoapProxy<IAuthenticationService>, IAuthenticationProxy
    {
        public AuthenticationSoapProxy(string hostname, string username, string adminPassword, string resourceUri)
            : 
            base(hostname, username, adminPassword, resourceUri)
        {
            // 655,360 bytes is 640 KiB, ten times 65,536. It is assigned after the base
            // constructor returns, so the base constructor itself still sees the earlier value.
            MaxReceivedMessageSize = 655360L;
        }
                 
        protected override string GetServiceName()
        {
            return "AuthenticationService";
        }

        /// <summary>
        /// Answered locally with no call to the device; SOAP 1.2 is the only agent binding listed.
        /// </summary>
        public OXPd.Common.Binding[] GetSupportedAgentBindings()
        {
            return new OXPd.Common.Binding[] { OXPd.Common.Binding.Soap12 };
        }

        public AuthenticationAgentRecord GetAuthenticationAgentRecord(string agentId)
        {
            IAuthenticationService proxy = GetProxy(true);
            try
            {
                AuthenticationAgentRecord result = proxy.GetAuthenticationAgentRecord(agentId);
                ((System.ServiceModel.IClientChannel)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        public AuthenticationAgentRecord[] GetAuthenticationAgentRecords()
        {
            IAuthenticationService proxy = GetProxy(true);
            try
            {
                // The request is built inside the try here, so a failure while building it also
                // reaches the catch, where the channel is aborted.
                GetAuthenticationAgentRecordsRequest request = new GetAuthenticationAgentRecordsRequest();
                GetAuthenticationAgentRecordsResponse response = proxy.GetAuthenticationAgentRecords(request);
                ((System.ServiceModel.IClientChannel)proxy).Close();
                // A null response throws a plain Exception after Close has already run; the catch
                // then aborts the closed channel and rethrows, so callers get an exception rather
                // than null, unlike the accessories proxy.
                if (response == null)    throw new System.Exception("response is null");
                return response.GetAuthenticationAgentRecordsResult;
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        public void RegisterAuthenticationAgent(AuthenticationAgentRecord record)
        {
            IAuthenticationService proxy = GetProxy(true);
            try
            {
                proxy.RegisterAuthenticationAgent(record);
                ((System.ServiceModel.IClientChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        public void ReleaseAuthenticationContext(string authenticationContextId)
        {
            IAuthenticationService proxy = GetProxy(false);
            try
            {
                proxy.ReleaseAuthenticationContext(authenticationContextId);
                ((System.ServiceModel.IClientChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        /// <summary>
        /// Returns the service's string unchanged; the class keeps no copy, so the caller must hold
        /// on to it.
        /// </summary>
        public string ReserveAuthenticationContext(string agentId)
        {
            IAuthenticationService proxy = GetProxy(false);
            try
            {
                string result = proxy.ReserveAuthenticationContext(agentId);
                ((System.ServiceModel.IClientChannel)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        public void UnregisterAuthenticationAgent(string agentId)
        {
            IAuthenticationService proxy = GetProxy(true);
            try
            {
                proxy.UnregisterAuthenticationAgent(agentId);
                ((System.ServiceModel.IClientChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }
    }
}
