/*
 * Receives scan job events from the device and updates the stored job that matches the event's job
 * id in the device's active session. Success marks the job printed and errors mark it as an error.
 * A cancel marks it cancelled and then removes it after a configured delay on a separate thread.
 * Encrypted remote events are only logged.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.HpJob;
using quaravan.Hp.EventHandler.Log;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using OXPd.Service.Scan;
using System;
using System.Threading;

namespace quaravan.Hp.EventHandler
{
    public class ScanServiceCallback : IScanServiceCallback
    {
        /// <summary>
        /// The container is logged as received and not read any further.
        /// </summary>
        public void RemoteScanJobEvent(string encryptedDataContainer)
        {
            Logger.System("RemoteScanJobEvent", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\ScanServiceCallback.cs").Info("encryptedDataContainer=" + encryptedDataContainer);
        }

        public void ScanJobEvent(ScanJobEventData scanJobEventData)
        {
            Core.DB.IDevice device;
            IHpJob hpJob;
            // Filled as soon as the device is found, so the catch can log its IP; if the device
            // lookup fails it stays empty.
            var ip = string.Empty;

            try
            {
                Logger.General("ScanJobEvent", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\ScanServiceCallback.cs").Info(scanJobEventData.serverContextId, "ScanJobEvent");
                device = DataBase.DeviceFactory.FindByIpOrResolvedIp(scanJobEventData.serverContextId);
                ip = device.IpAddress;
                var ebxSession = DataBase.EbxSessionFactory.FindHpOkSession(device);
                // Without an active session the event is dropped, with nothing logged after the
                // entry line.
                if (ebxSession == null)
                {
                    return;
                }
                ebxSession.HpSession.LastActive = DateTime.Now;

                hpJob = DataBase.HpJobFactory.GetHpJobByHpGuid(ebxSession, scanJobEventData.jobId);
                if (hpJob != null)
                {
                    // Result codes not listed here leave the job status unchanged but are still
                    // logged below.
                    switch (scanJobEventData.status.resultCode)
                    {
                        case ResultCode.SUCCESS:
                            hpJob.Status = HpJobStatus.Printed;
                            break;
                        case ResultCode.CANCEL:
                            hpJob.Status = HpJobStatus.Cancelled;
                            Logger.General("ScanJobEvent", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\ScanServiceCallback.cs").Info(device.IpAddress, "Scan cancelled. Will remove HpJob (" + scanJobEventData.jobId + ") in " + Config.HpScanCanceledWaitDeleteHpJob + " ms.");
                            // The removal waits HpScanCanceledWaitDeleteHpJob milliseconds on its
                            // own thread, so this callback returns at once. The thread catches its
                            // own exceptions because the outer catch does not see failures raised
                            // on another thread. It is not marked as background, and the lambda
                            // uses the device and hpJob captured from this call.
                            var thread = new Thread(() =>
                            {
                                try
                                {
                                    Thread.Sleep(Config.HpScanCanceledWaitDeleteHpJob);
                                    Logger.General("ScanJobEvent", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\ScanServiceCallback.cs").Info(device.IpAddress, "Scan cancelled. Will remove HpJob (" + scanJobEventData.jobId + ") now");
                                    DataBase.HpJobFactory.RemoveHpJob(hpJob);
                                }
                                catch (Exception ex)
                                {
                                    Logger.General("ScanJobEvent", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\ScanServiceCallback.cs").Info(device.IpAddress, ex.Message);
                                }
                            })
                            {
                                Name = SmallBusiness.GetNameForThread("ScanJobEvent", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\ScanServiceCallback.cs")
                            };
                            thread.Start();
                            break;
                        case ResultCode.ERROR:
                        case ResultCode.JOB_ERROR:
                            hpJob.Status = HpJobStatus.Error;
                            break;
                    }

                    Logger.General("ScanJobEvent", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\ScanServiceCallback.cs").Info(device.IpAddress, "Scan-> " + scanJobEventData.jobId + " Status=" + scanJobEventData.status.resultCode + " Reason=" + scanJobEventData.status.resultReason);
                }
            }
            catch (Exception ex)
            {
                Logger.General("ScanJobEvent", "C:\\workspace_vs\\Projects\\bririTo\\Hp.EventHandler\\ScanServiceCallback.cs").Error(ip, ex);
            }
        }
    }
}
