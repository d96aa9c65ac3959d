/*
 * Wraps the device's authorization service: getting and setting configuration, reading permissions
 * and reading sign-in methods. Each of these calls passes true to GetProxy, uses its own channel,
 * closes it on success and aborts it before rethrowing on any failure.
 */
using System;
using OXPd.Common;
using OXPd.Service.Authorization;

namespace OXPd.Helpers
{
    class AuthorizationSoapProxy : SoapProxy<IAuthorizationService>, IAuthorizationProxy
    {
        public AuthorizationSoapProxy(string hostname, string username, string adminPassword, string resourceUri)
            : 
            base(hostname, username, adminPassword, resourceUri)
        {
            // 640 KiB (10 × 65,536 bytes), assigned after the base constructor has already run.
            MaxReceivedMessageSize = 655360L;
        }
                 
        protected override string GetServiceName()
        {
            return "AuthorizationService";
        }

        public OXPd.Common.Binding[] GetSupportedAgentBindings()
        {
            return new OXPd.Common.Binding[] { OXPd.Common.Binding.Soap12 };
        }

        /// <summary>
        /// The parameter named proxy is the configuration value being sent, and proxyx is the
        /// service channel, so keep the two names apart when editing.
        /// </summary>
        public void SetConfiguration(ProxyConfiguration proxy)
        {
            IAuthorizationService proxyx = GetProxy(true);
            try
            {
                proxyx.SetConfiguration(proxy);
                ((System.ServiceModel.IClientChannel)proxyx).Close();
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxyx).Abort();
                throw;
            }
        }

        public ProxyConfiguration GetConfiguration()
        {
            IAuthorizationService proxy = GetProxy(true);
            try
            {
                ProxyConfiguration result = proxy.GetConfiguration();
                ((System.ServiceModel.IClientChannel)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        public Permission[] GetPermissions(string languageCode)
        {
            GetPermissionsRequest request = new GetPermissionsRequest(languageCode);
            request.languageCode = languageCode;
            IAuthorizationService proxy = GetProxy(true);
            try
            {
                 GetPermissionsResponse response = proxy.GetPermissions(request);
                ((System.ServiceModel.IClientChannel)proxy).Close();
                // A null response throws rather than returning null; the catch then aborts the
                // already closed channel and rethrows.
                if (response == null)    throw new System.Exception("response is null");
                return response.GetPermissionsResult;
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        public SignInMethod[] GetSignInMethods(string languageCode)
        {
            // Only the constructor supplies languageCode here, and the response array is returned
            // as received, with the same exception on a null response.
            GetSignInMethodsRequest request = new GetSignInMethodsRequest(languageCode);
            IAuthorizationService proxy = GetProxy(true);
            
            try
            {
                 GetSignInMethodsResponse response = proxy.GetSignInMethods(request);
                ((System.ServiceModel.IClientChannel)proxy).Close();
                if (response == null)    throw new System.Exception("response is null");
                return response.GetSignInMethodsResult;
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }
    }
}
