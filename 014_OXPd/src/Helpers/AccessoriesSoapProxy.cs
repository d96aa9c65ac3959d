/*
 * Wraps each operation of the device's accessories service in a method that takes a fresh channel
 * from the SoapProxy base, makes one SOAP call and then closes that channel. Every remote method
 * follows the same pattern: GetProxy, one service call, Close on success, and on any exception
 * Abort followed by a rethrow of the original exception. The class keeps no fields of its own, so
 * calls do not depend on each other and this code enforces no call order. Context ids, vendor and
 * product ids, callbacks and records are passed through unchanged, and results are returned as the
 * service sends them.
 */
using System;
using OXPd.Common;
using OXPd.Service.Accessories;

namespace OXPd.Helpers
{
    /// <summary>
    /// Has no access modifier, so it is internal to its assembly and callers reach it through
    /// IAccessoriesProxy; the type argument is why GetProxy returns IAccessoriesService here.
    /// </summary>
    class AccessoriesSoapProxy : SoapProxy<IAccessoriesService>, IAccessoriesProxy
    {
        /// <summary>
        /// Passes all four values straight to the base and, unlike the other SOAP proxies here,
        /// does not assign MaxReceivedMessageSize.
        /// </summary>
        public AccessoriesSoapProxy(string hostname, string username, string adminPassword, string resourceUri)
            : 
            base(hostname, username, adminPassword, resourceUri)
        {
        }
                 
        /// <summary>
        /// Override of the base's GetServiceName; it always returns the same fixed string and takes
        /// no input.
        /// </summary>
        protected override string GetServiceName()
        {
            return "AccessoriesService";
        }

        /// <summary>
        /// Answered locally without contacting the device: SOAP 1.2 is the only callback binding
        /// reported.
        /// </summary>
        public OXPd.Common.Binding[] GetSupportedCallbackBindings()
        {
            return new OXPd.Common.Binding[] { OXPd.Common.Binding.Soap12 };
        }

        public Accessory[] EnumerateAccessories()
        {
            var request = new EnumerateAccessoriesRequest();
            // Passes false to GetProxy; the owned and shared record reads, both registrations and
            // UnregisterAccessory pass true, and every other call in this class passes false.
            IAccessoriesService proxy = GetProxy(false);
            // Close is inside the try, so if either the call or the close throws, the catch aborts
            // the channel; in WCF, Abort drops a channel without the orderly shutdown that Close
            // attempts, which is what a faulted channel needs.
            try
            {
                 EnumerateAccessoriesResponse response = proxy.EnumerateAccessories(request);
                ((System.ServiceModel.IClientChannel)proxy).Close();
                // A missing response object yields null here, whereas the authentication,
                // authorization and certificate proxies throw in the same case, so callers of this
                // method must check for null.
                if (response == null)    return null;
                return response. EnumerateAccessoriesResult ;
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                // A bare throw keeps the original exception and its stack trace, so callers see
                // the service fault or communication error itself.
                throw;
            }
        }

        /// <summary>
        /// Same shape as EnumerateAccessories, but it passes true to GetProxy and returns null when
        /// no response object comes back.
        /// </summary>
        public OwnedAccessoryRecord[] GetOwnedAccessoryRecords()
        {
            var request = new GetOwnedAccessoryRecordsRequest();
            IAccessoriesService proxy = GetProxy(true);
            try
            {
                 GetOwnedAccessoryRecordsResponse response = proxy.GetOwnedAccessoryRecords(request);
                ((System.ServiceModel.IClientChannel)proxy).Close();
                if (response == null)    return null;
                return response. GetOwnedAccessoryRecordsResult ;
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        public SharedAccessoryRecord[] GetSharedAccessoryRecords()
        {
            var request = new GetSharedAccessoryRecordsRequest();
            IAccessoriesService proxy = GetProxy(true);
            try
            {
                 GetSharedAccessoryRecordsResponse response = proxy.GetSharedAccessoryRecords(request);
                ((System.ServiceModel.IClientChannel)proxy).Close();
                if (response == null)    return null;
                return response. GetSharedAccessoryRecordsResult ;
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        /// <summary>
        /// Unlike the three array reads above, this contract method takes no request wrapper and
        /// returns the array directly, so there is no response object to test for null.
        /// </summary>
        public AccessoryClass[] GetSupportedAccessoryClasses()
        {
            IAccessoriesService proxy = GetProxy(false);
            try
            {
                AccessoryClass[] result = proxy.GetSupportedAccessoryClasses();
                ((System.ServiceModel.IClientChannel)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        /// <summary>
        /// This and the other Hid methods identify the target only by accessoryContextId and
        /// forward it unchanged; nothing here validates it or tracks whether HidOpen was called
        /// first.
        /// </summary>
        public void HidClose(string accessoryContextId)
        {
            IAccessoriesService proxy = GetProxy(false);
            try
            {
                proxy.HidClose(accessoryContextId);
                ((System.ServiceModel.IClientChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        public HidInfo HidGetInfo(string accessoryContextId)
        {
            IAccessoriesService proxy = GetProxy(false);
            try
            {
                HidInfo result = proxy.HidGetInfo(accessoryContextId);
                ((System.ServiceModel.IClientChannel)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        public void HidOpen(string accessoryContextId)
        {
            IAccessoriesService proxy = GetProxy(false);
            try
            {
                proxy.HidOpen(accessoryContextId);
                ((System.ServiceModel.IClientChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        /// <summary>
        /// Returns the HidReport the service sends for the requested report type, with no checking
        /// of its contents.
        /// </summary>
        public HidReport HidReadReport(string accessoryContextId, HidReportType reportType)
        {
            IAccessoriesService proxy = GetProxy(false);
            try
            {
                HidReport result = proxy.HidReadReport(accessoryContextId, reportType);
                ((System.ServiceModel.IClientChannel)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        /// <summary>
        /// The callback resource and serverContextId go to the device as given; this method returns
        /// once the start request completes and does not itself receive anything sent later to the
        /// callback.
        /// </summary>
        public void HidStartReading(string accessoryContextId, string serverContextId, WebResourceWithTimeout callback)
        {
            IAccessoriesService proxy = GetProxy(false);
            try
            {
                proxy.HidStartReading(accessoryContextId, serverContextId, callback);
                ((System.ServiceModel.IClientChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        public void HidStopReading(string accessoryContextId)
        {
            IAccessoriesService proxy = GetProxy(false);
            try
            {
                proxy.HidStopReading(accessoryContextId);
                ((System.ServiceModel.IClientChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        public void HidWriteReport(string accessoryContextId, HidReport hidReport)
        {
            IAccessoriesService proxy = GetProxy(false);
            try
            {
                proxy.HidWriteReport(accessoryContextId, hidReport);
                ((System.ServiceModel.IClientChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        public void RegisterOwnedAccessory(OwnedAccessoryRecord ownedAccessoryRecord)
        {
            IAccessoriesService proxy = GetProxy(true);
            try
            {
                proxy.RegisterOwnedAccessory(ownedAccessoryRecord);
                ((System.ServiceModel.IClientChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        public void RegisterSharedAccessory(SharedAccessoryRecord sharedAccessoryRecord)
        {
            IAccessoriesService proxy = GetProxy(true);
            try
            {
                proxy.RegisterSharedAccessory(sharedAccessoryRecord);
                ((System.ServiceModel.IClientChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        public void ReleaseSharedAccessoryContext(string accessoryContextId)
        {
            IAccessoriesService proxy = GetProxy(false);
            try
            {
                proxy.ReleaseSharedAccessoryContext(accessoryContextId);
                ((System.ServiceModel.IClientChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        /// <summary>
        /// vendorId and productId are ushort, so each is already limited to 0–65535 before the
        /// call; serialNumber is sent as is.
        /// </summary>
        public void ResendOwnedAccessoryEvent(ushort vendorId, ushort productId, string serialNumber)
        {
            IAccessoriesService proxy = GetProxy(false);
            try
            {
                proxy.ResendOwnedAccessoryEvent(vendorId, productId, serialNumber);
                ((System.ServiceModel.IClientChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        /// <summary>
        /// Returns the service's string result unchanged; the class keeps no copy of it.
        /// </summary>
        public string ReserveSharedAccessoryContext(string uiContextId, ushort vendorId, ushort productId, string serialNumber)
        {
            IAccessoriesService proxy = GetProxy(false);
            try
            {
                string result = proxy.ReserveSharedAccessoryContext(uiContextId, vendorId, productId, serialNumber);
                ((System.ServiceModel.IClientChannel)proxy).Close();
                return result;
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        /// <summary>
        /// Identifies the accessory by the same vendor id, product id and serial number triple that
        /// ResendOwnedAccessoryEvent takes, and passes true to GetProxy.
        /// </summary>
        public void UnregisterAccessory(ushort vendorId, ushort productId, string serialNumber)
        {
            IAccessoriesService proxy = GetProxy(true);
            try
            {
                proxy.UnregisterAccessory(vendorId, productId, serialNumber);
                ((System.ServiceModel.IClientChannel)proxy).Close();
            }
            catch (Exception)
            {
                ((System.ServiceModel.IClientChannel)proxy).Abort();
                throw;
            }
        }

        /// <summary>
        /// Same forwarding as HidStartReading, but it calls the service's HidStartRemoteReading
        /// operation.
        /// </summary>
        public void HidStartRemoteReading(string accessoryContextId, string serverContextId, WebResourceWithTimeout callback)
        {
            IAccessoriesService proxy = GetProxy(false);
            try
            {
                proxy.HidStartRemoteReading(accessoryContextId, serverContextId, callback);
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
