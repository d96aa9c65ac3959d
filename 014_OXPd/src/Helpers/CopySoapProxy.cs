/*
 * Imaging and Printing Copy Service
 *
 * SOAP implementation of ICopyProxy
 */

using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using OXPd.Service.Copy;
using OXPd.Common;

namespace OXPd.Helpers
{
    /// <summary>
    /// SOAP implementation of ICopyProxy
    /// </summary>
    internal class CopySoapProxy : SoapProxy<ICopyService>, ICopyProxy
    {
        /// <summary>
        /// Passes the host, credentials and discovered resource URI straight to the base class; the
        /// constructor body only adds a larger limit on received messages.
        /// </summary>
        public CopySoapProxy(string hostname, string username, string adminPassword, string resourceUri) :
            base(hostname, username, adminPassword, resourceUri)
        {
            // This runs after the base constructor has finished, so the limit is in place before
            // any service method calls GetProxy, but it is not visible while the base constructor
            // itself runs.
            MaxReceivedMessageSize = 655360L;
        }

        /// <summary>
        /// Overrides the base class hook so that the base receives this proxy's service name.
        /// </summary>
        protected override string GetServiceName()
        {
            return "CopyService";
        }

            /// <summary>
            /// Builds a new one-element array on every call, so a caller that changes the array
            /// affects no other caller; SOAP 1.2 is the only binding offered.
            /// </summary>
            public OXPd.Common.Binding[] GetSupportedCallbackBindings()
        {
            return new OXPd.Common.Binding[] { OXPd.Common.Binding.Soap12 };
        }

        /// <summary>
        /// Every operation in this class follows one pattern: take a channel from GetProxy(false),
        /// make exactly one service call, then Close it. If the call or the Close throws, the
        /// channel is aborted and the same exception is rethrown, because Close on a faulted
        /// channel would itself throw and hide the first error.
        /// </summary>
        public void CancelCopyJob(string uiContextId, string copyJobId)
        {

            ICopyService proxy = GetProxy(false);
            try
            {
                // The Close after this call is inside the try, so a failure while closing after a
                // successful call still reaches the catch, aborts the channel and surfaces to the
                // caller.
                proxy.CancelCopyJob(uiContextId, copyJobId);
                ((ICommunicationObject)proxy).Close();
                return;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                // A bare throw keeps the original stack trace, so callers see the communication or
                // service fault itself rather than a wrapper.
                throw;
            }
        }

        public CopyOptionsProfile GetCopyOptionsProfile()
        {
            ICopyService proxy = GetProxy(false);
            try
            {
                CopyOptionsProfile result = proxy.GetCopyOptionsProfile();
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public CopyOptions GetDefaultCopyOptions()
        {
            ICopyService proxy = GetProxy(false);
            try
            {
                CopyOptions result = proxy.GetDefaultCopyOptions();
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public CopyJobStatus GetCopyJobStatus(string copyJobId)
        {
            ICopyService proxy = GetProxy(false);
            try
            {
                CopyJobStatus result = proxy.GetCopyJobStatus(copyJobId);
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
            ICopyService proxy = GetProxy(false);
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

        /// <summary>
        /// The ticket and validate flag are forwarded unchanged, and the returned string comes
        /// straight from the service without a null check.
        /// </summary>
        public string StartCopyJob(string uiContextId, string serverContextId, CopyTicket copyTicket, bool validate)
        {
            ICopyService proxy = GetProxy(false);
            try
            {
                string result = proxy.StartCopyJob(uiContextId, serverContextId, copyTicket, validate);
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public CopyTicketValidation ValidateCopyTicket(CopyTicket copyTicket)
        {
            ICopyService proxy = GetProxy(false);
            try
            {
                CopyTicketValidation result = proxy.ValidateCopyTicket(copyTicket);
                ((ICommunicationObject)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public string ReleaseCopyJob(string uiContextId, string serverContextId, ReleaseCopyTicket releaseCopyTicket)
        {
            ICopyService proxy = GetProxy(false);
            try
            {
                string result = proxy.ReleaseCopyJob(uiContextId, serverContextId, releaseCopyTicket);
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
        /// The stored-job password is sent exactly as given; because nothing is returned, the only
        /// sign of success is that no exception is thrown.
        /// </summary>
        public void DeleteStoredCopyJob(string uiContextId, string copyJobId, string storeJobPassword)
        {

            ICopyService proxy = GetProxy(false);
            try
            {
                proxy.DeleteStoredCopyJob(uiContextId, copyJobId, storeJobPassword);
                ((ICommunicationObject)proxy).Close();
                return;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }

        public StoredCopyJob[] EnumerateStoredCopyJobs(string uiContextId)
        {
            // The id is wrapped in a request message before a channel exists, so building the
            // request cannot leave a channel open; only the reply's EnumerateStoredCopyJobsResult
            // array is handed back to the caller.
            EnumerateStoredCopyJobsRequest request = new EnumerateStoredCopyJobsRequest(uiContextId);
            ICopyService proxy = GetProxy(false);
            try
            {
                EnumerateStoredCopyJobsResponse result = proxy.EnumerateStoredCopyJobs(request);
                ((ICommunicationObject)proxy).Close();
                return result.EnumerateStoredCopyJobsResult;
            }
            catch (Exception)
            {
                ((IChannel)proxy).Abort();
                throw;
            }
        }
    }
}
