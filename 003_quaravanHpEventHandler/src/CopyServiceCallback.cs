/*
 * Handles copy-job events pushed by a device. It resolves the device from the event's
 * serverContextId, looks up that device's session through FindHpOkSession, refreshes its
 * HpSession.LastActive time, and maps the event's result code onto the status of the HpJob with
 * the matching jobId. Every exception is caught and logged here, so the caller never receives one.
 */
using quaravan.Core.DB;
using quaravan.Hp.EventHandler.Log;
using quaravan.ToolBox.Misc;
using OXPd.Service.Copy;
using System;

namespace quaravan.Hp.EventHandler
{
    public class CopyServiceCallback : ICopyServiceCallback
    {
        public void CopyJobEvent(CopyJobEventData copyJobEventData)
        {
            // Starts empty, so an exception thrown before the device is resolved is logged without
            // an address.
            string address = string.Empty;

            try
            {
                global::quaravan.Hp.EventHandler.Log.Logger.General().Info(copyJobEventData.serverContextId, "CopyJobEvent");
                var device = DataBase.DeviceFactory.FindByIpOrResolvedIp(copyJobEventData.serverContextId);
                address = device.IpAddress;
                var ebxSession = DataBase.EbxSessionFactory.FindHpOkSession(device);
                // If the device has no such session, the event is dropped without a log entry
                // beyond the one above.
                if (ebxSession == null)
                    return;

                ebxSession.HpSession.LastActive = DateTime.Now;
                var hpJob = DataBase.HpJobFactory.GetHpJobByHpGuid(ebxSession, copyJobEventData.jobId);
                if (hpJob != null)
                {
                    // Succeeded maps to Printed, Canceled to Cancelled, Failed to Error and Active
                    // to Printing.
                    switch (copyJobEventData.status.resultCode)
                    {
                        case JobResultCode.Succeeded:
                            hpJob.Status = HpJobStatus.Printed;
                            break;
                        case JobResultCode.Canceled:
                            hpJob.Status = HpJobStatus.Cancelled;
                            break;
                        case JobResultCode.Failed:
                            hpJob.Status = HpJobStatus.Error;
                            break;
                        case JobResultCode.Active:
                            hpJob.Status = HpJobStatus.Printing;
                            break;
                        default:
                            // Any other result code throws here; the catch below logs it, and the
                            // job keeps its previous status.
                            throw new ArgumentOutOfRangeException();
                    }
                    global::quaravan.Hp.EventHandler.Log.Logger.General().Info(device.IpAddress, "Copy-> " + copyJobEventData.jobId + " Status=" + copyJobEventData.status.resultCode + " Reason=" + copyJobEventData.status.resultReason);
                }
                else
                {
                    global::quaravan.Hp.EventHandler.Log.Logger.General().Info(device.IpAddress, "Copy-> hpJob==null");
                }
            }
            catch (Exception e)
            {
                global::quaravan.Hp.EventHandler.Log.Logger.General().Error(address, e);
            }
        }
    }
}
