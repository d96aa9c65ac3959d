/*
 * Imaging and Printing SendFax Service
 *
 * SOAP implementation of ISendFaxProxy
 */

using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using OXPd.Service.SendFax;
using OXPd.Common;

namespace OXPd.Helpers
{
    /// <summary>
    /// SOAP implementation of ISendFaxProxy
    /// </summary>
    internal class SendFaxSoapProxy : SoapProxy<ISendFaxService>, ISendFaxProxy
    {
        /// <summary>
        /// Host, credentials and the resource URI found by SendFaxProxyFactory in the discovery
        /// tree go straight to the base class.
        /// </summary>
        public SendFaxSoapProxy(string hostname, string username, string adminPassword, string resourceUri) :
            base(hostname, username, adminPassword, resourceUri)
        {
            // This limit is set after the base constructor has run, so it applies to every channel
            // later taken from GetProxy but not to anything the base constructor does.
            MaxReceivedMessageSize = 655360L;
        }

        /// <summary>
        /// Overrides the base class hook with the fax service's name.
        /// </summary>
        protected override string GetServiceName()
        {
            return "SendFaxService";
        }

            /// <summary>
            /// Returns a fresh single-element array on each call; SOAP 1.2 is the only callback
            /// binding offered.
            /// </summary>
            public OXPd.Common.Binding[] GetSupportedCallbackBindings()
        {
            return new OXPd.Common.Binding[] { OXPd.Common.Binding.Soap12 };
        }

        /// <summary>
        /// As in every method here, a channel is taken per call, closed on success, and aborted
        /// before rethrowing on any failure, including a failure of Close itself, since Close on a
        /// faulted channel would throw again and hide the original error.
        /// </summary>
        public void CancelSendFaxJob(string uiContextId, string sendFaxJobId)
        {

            ISendFaxService proxy = GetProxy(false);
            try
            {
                proxy.CancelSendFaxJob(uiContextId, sendFaxJobId);
                ((ICommunicationObject)proxy).Close();
                return;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                // A bare throw keeps the original exception and stack trace for the caller.
                throw;
            }
        }

        public SendFaxOptions GetDefaultSendFaxOptions()
        {
            ISendFaxService proxy = GetProxy(false);
            try
            {
                SendFaxOptions result = proxy.GetDefaultSendFaxOptions();
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public DeviceStatus GetDeviceStatus()
        {
            ISendFaxService proxy = GetProxy(false);
            try
            {
                DeviceStatus result = proxy.GetDeviceStatus();
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public SendFaxJobStatus GetSendFaxJobStatus(string faxJobId)
        {
            ISendFaxService proxy = GetProxy(false);
            try
            {
                SendFaxJobStatus result = proxy.GetSendFaxJobStatus(faxJobId);
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public SendFaxOptionsProfile GetSendFaxOptionsProfile()
        {
            ISendFaxService proxy = GetProxy(false);
            try
            {
                SendFaxOptionsProfile result = proxy.GetSendFaxOptionsProfile();
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        /// <summary>
        /// The ticket is forwarded unchanged, and the string the service returns is passed back
        /// without any check.
        /// </summary>
        public string StartSendFaxJob(string uiContextId, string serverContextId, SendFaxTicket faxTicket)
        {
            ISendFaxService proxy = GetProxy(false);
            try
            {
                string result = proxy.StartSendFaxJob(uiContextId, serverContextId, faxTicket);
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        /// <summary>
        /// Validation is a separate round trip on its own channel; StartSendFaxJob takes no
        /// validate flag, so callers who want a check must call this first.
        /// </summary>
        public SendFaxTicketValidation ValidateSendFaxTicket(SendFaxTicket sendFaxTicket)
        {
            ISendFaxService proxy = GetProxy(false);
            try
            {
                SendFaxTicketValidation result = proxy.ValidateSendFaxTicket(sendFaxTicket);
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
}
