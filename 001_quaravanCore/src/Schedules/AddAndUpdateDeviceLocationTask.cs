/*
 * Fills in missing device locations by querying the devices over SNMP. Every stored device is
 * visited, but only those with an empty location and a known IP address are queried, and the
 * device type decides which query runs. Errors are caught per device, so one unreachable device
 * does not stop the rest. Only a failure while listing the devices ends the run, and it goes to
 * the system log.
 */
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;
using System;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.Core.Util.Snmp;
using quaravan.ToolBox;

namespace quaravan.Core.Schedules
{
    class AddAndUpdateDeviceLocationTask : IScheduleTask
    {
        public string TaskName { get; set; }

        public void Execute(Map<string, object> args, bool taskManuallyExecuted)
        {
            try
            {
                foreach (var device in DataBase.DeviceFactory.GetAll())
                {
                    try
                    {
                        if (String.IsNullOrEmpty(device.Location))
                        {
                            if (!String.IsNullOrEmpty(device.IpAddress))
                            {
                                Snmp snmp = new Snmp(device);

                                // Both of these types use the plain location query. Any other type
                                // needs a serial number before the other query is tried; without
                                // one its location stays empty.
                                if (device.Type == DeviceType.Ebx || device.Type == DeviceType.Eb3)
                                {
                                    device.Location = snmp.GetDeviceLocation();
                                }
                                else
                                {
                                    if (!String.IsNullOrEmpty(device.SerialNumber))
                                    {
                                        device.Location = snmp.GetEsfDeviceLocation();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Network errors from the SNMP library are recognised by type name and
                        // logged as warnings with their message only. Every other exception is
                        // logged as an error with full details.
                        if(ex.GetType().ToString() == "SnmpSharpNet.SnmpNetworkException")
                        {
                            Logger.General().Warning(device.IpAddress, ex.Message);
                        }
                        else
                        {
                            Logger.General().Error(device.IpAddress, ex);
                        }

                    }
                }
            }
            catch (Exception exc)
            {
                Logger.System().Error(exc);
            }
        }

        public void UpdateAfterExecute(ITask task) { }
    }
}
