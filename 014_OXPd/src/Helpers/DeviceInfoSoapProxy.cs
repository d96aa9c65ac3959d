/*
 * Imaging and Printing DeviceInfo Service
 *
 * SOAP implementation of IDeviceInfoProxy
 */

using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using OXPd.Service.DeviceInfo;

namespace OXPd.Helpers
{
    /// <summary>
    /// SOAP implementation of IDeviceInfoProxy
    /// </summary>
    internal class DeviceInfoSoapProxy : SoapProxy<IDeviceInfoService>, IDeviceInfoProxy
    {
        public DeviceInfoSoapProxy(string hostname, string username, string adminPassword, string resourceUri) :
            base(hostname, username, adminPassword, resourceUri)
        {
            // no service specific configuration yet
        }

        /// <summary>
        /// This name is given to the SoapProxy base for this service.
        /// </summary>
        protected override string GetServiceName()
        {
            return "DeviceInfoService";
        }

        /// <summary>
        /// Implements the GetCustomerInfo request for the DeviceInfo service.
        /// <para>
        /// Pre-revision 20130301 printers do not support this method.
        /// </para>
        /// </summary>
        /// <returns>Returns customer information of the DeviceInfo service.</returns>
        public CustomerInfo GetCustomerInfo()
        {
            IDeviceInfoService proxy = GetProxy(false);

            // call the service and return the response

            try
            {
                CustomerInfo result = proxy.GetCustomerInfo();
                ((ICommunicationObject)proxy).Close();

                // A null reply is turned into an exception here; it also goes through the catch,
                // which aborts a channel that has already been closed, before it is rethrown.
                if (result == null)
                    throw new Exception("response is null");

                return result;
            }
            catch (Exception)
            {
                ((IChannel) proxy).Abort();
                throw;
            }
        }

        /// <summary>
        /// Implements the GetManufacturerInfo request for the DeviceInfo service.
        /// <para>
        /// Pre-revision 20130301 printers do not support this method.
        /// </para>
        /// </summary>
        /// <returns>Returns manufacturer information of the DeviceInfo service.</returns>
        public ManufacturerInfo GetManufacturerInfo()
        {
            // A new channel is used for each call, closed after success and aborted on failure.
            IDeviceInfoService proxy = GetProxy(false);

            // call the service and return the response

            try
            {
                ManufacturerInfo result = proxy.GetManufacturerInfo();
                ((ICommunicationObject)proxy).Close();

                if (result == null)
                    throw new Exception("response is null");

                return result;
            }
            catch (Exception)
            {
                ((IChannel) proxy).Abort();
                throw;
            }
        }
    }
}
