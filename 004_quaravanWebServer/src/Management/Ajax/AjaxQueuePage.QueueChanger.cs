/*
 * Applies a single attribute change, sent as a name and value pair in a web request, to the
 * direct-printing part of a queue and answers with a JSON object for the page. DoChange logs the
 * request and filters the attribute name, and ChangeDirectQueue does the per-attribute work on the
 * queue and user held in the shared fields queue and execUser. Most branches store the value and
 * echo the stored result under "value". Some branches cascade. Turning off SNMP or print modes can
 * strip fallback links from other direct queues, and raw or IPP print changes are pushed to a
 * PrinterManager through the queue's monitor. Warnings are built as a JSON object that the "value"
 * entry is then added to, while errors return early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Misc;
using quaravan.Core.DB;
using quaravan.WebServer.Log;
using quaravan.ToolBox.Misc;
using quaravan.Core.Misc;
using quaravan.Core.App;
using quaravan.Core.PrinterManager;

namespace quaravan.WebServer.Management.Ajax {
    internal sealed partial class AjaxQueuePage
    {

        private partial class QueueChanger {
            /// <summary>
            /// Reads the attribute name from the "name" argument and the new text from "value",
            /// then dispatches on the name. A name not in the case list gets an error JSON and the
            /// queue is left alone. A missing name matches no case either, so it also lands in the
            /// default branch.
            /// </summary>
            public JObject DoChange(WebRequestArguments webArgs)
            {
                string type = webArgs.GetString("name");
                string value = webArgs.GetString("value");

                // Logged before the name is checked, so rejected and unknown attributes also
                // appear in the management log with the executing user and the queue name.
                Logger.Management("DoChange").Info($"[{execUser}] queue '{queue.Name}': {type} > '{value}'");

                switch (type)
                {
                    // Each listed name falls through to ChangeDirectQueue, which switches on the
                    // same string again. A name added here also needs its own case there, or it
                    // ends in that method's default error.
                    case "direct.snmpEnabled":
                    case "direct.description":
                    case "direct.snmpAccounted":
                    case "direct.ippPrinterUrl":
                    case "direct.snmp_table_id":
                    case "direct.deleteCommand":
                    case "direct.ipAddress":
                    case "direct.bwPrinter":
                    case "direct.usb2print":
                    case "direct.rawPrint":
                    case "direct.ippPrint":
                    case "direct.location":
                    case "direct.ipAutodetect":
                    case "direct.model":
                    case "direct.color":
                    case "direct.print":
                    case "direct.serial":
                    case "direct.duplex":
                    case "direct.name_for_report":
                    case "direct.price_table_id":
                    case "direct.copy":
                    case "direct.scan":
                        return ChangeDirectQueue(type, value);
                    default:
                        return WebTools.CreateErrorJson(string.Format("unknown attribute '{0}'", type));
                }
            }
            /// <summary>
            /// Changes one attribute on the direct part of this.queue and returns the JSON answer.
            /// It returns a warning object with "value" added when the change was adjusted or had
            /// side effects, and an error object when it was refused.
            /// </summary>
            private JObject ChangeDirectQueue(string type, string value)
            {
                // directQueue is the direct part of this.queue. Queues without one get an error and
                // nothing is changed.
                if (queue.DirectOrNull is not IDirectQueue directQueue)
                    return WebTools.CreateErrorJson("queue is no direct queue attribute");

                switch (type)
                {
                    // Enabling SNMP needs an address. Without one, the address is autodetected if
                    // the queue allows it; otherwise SNMP and accounting are both forced off and a
                    // warning asks for a manual address.
                    case "direct.snmpEnabled":
                        bool isUseSnmpEnabled = WebRequestArguments.ParseBool(value, false);
                        JObject result = new JObject();
                        string autoDetectAddress = null;

                        if (isUseSnmpEnabled && string.IsNullOrEmpty(directQueue.IpAddress))
                        {
                            if (directQueue.AutoDetectIp)
                            {
                                // The second argument is passed as true in every call in this
                                // file. The returned address is used only if it is non-empty.
                                autoDetectAddress = GetIpFor(this.queue, true);
                            }
                            // For example, with an empty IpAddress and AutoDetectIp off,
                            // autoDetectAddress stays null, so this branch turns SNMP off and
                            // returns the manual-address warning with "value" false.
                            if (string.IsNullOrEmpty(autoDetectAddress))
                            {
                                directQueue.IsSnmpEnabled = false;
                                directQueue.IsSnmpAccounted = false;
                                result = WebTools.CreateWarningJson(Text.GetText("queue.snmp.address.warning.manually"));
                            }
                            else
                            {
                                // The detected address is stored on the queue before SNMP is
                                // switched on, so the enabled state always has an address behind
                                // it in this path.
                                directQueue.IpAddress = autoDetectAddress;
                                directQueue.IsSnmpEnabled = true;
                            }
                        }
                        else if (isUseSnmpEnabled && Application.CSProduct == CSProduct.TALLEZO && Config.UseDalvoViaCommunicationProtocol && directQueue.SnmpTableID.IsNull)
                        {
                            // Reached only when enabling with an address already set. For
                            // CSProduct.TALLEZO with Config.UseDalvoViaCommunicationProtocol on
                            // and no SNMP table chosen, a warning is returned and IsSnmpEnabled
                            // keeps its previous value.
                            result = WebTools.CreateWarningJson(Text.GetText("queue.snmp.address.warning.snmp_table"));
                        }
                        else if (isUseSnmpEnabled)
                        {
                            directQueue.IsSnmpEnabled = true;
                        }
                        else
                        {
                            // Turning SNMP off also turns accounting off, so this branch never
                            // leaves IsSnmpAccounted on without IsSnmpEnabled.
                            directQueue.IsSnmpEnabled = false;
                            directQueue.IsSnmpAccounted = false;

                            // After SNMP is turned off, this queue can no longer serve as a
                            // fallback. Every Direct, IppDirect or EbxDirect queue pointing to
                            // it loses that link.
                            if (Config.AllowRedirectToDirectOrEbx)
                            {
                                // Collects the Direct, IppDirect and EbxDirect queues whose
                                // fallback is set and points at this queue's Oid. Unset ids are
                                // filtered out first, before the Equals comparison.
                                var queues = DataBase.QueueFactory.GetAllForTypes(QueueType.Direct, QueueType.IppDirect, QueueType.EbxDirect)
                                    .Where(q => !q.DirectOrNull.FallbackQueueID.IsNull).Where(q => q.DirectOrNull.FallbackQueueID.Equals(this.queue.Oid)).ToList();

                                if (queues.Count > 0)
                                {
                                    // Aggregate needs at least one element, which the Count check
                                    // guarantees. With one queue named A, the text is just "A";
                                    // with A and B it becomes "</br>A</br>B".
                                    string queueNames = queues.Select(q => q.Name).ToList().Aggregate((current, next) => $"</br>{current}</br>{next}");
                                    // The warning replaces any earlier result. The names are
                                    // listed so the user sees which queues lost their fallback.
                                    result = WebTools.CreateWarningJson(string.Format(Text.GetText("printer.warning.fallback.disable"), queueNames));
                                    foreach (var q in queues)
                                    {
                                        q.DirectOrNull.RemoveFallbackQueue();

                                        // An EbxDirect queue also has the fallback stored on its
                                        // target device, so the device link is cleared as well. A
                                        // missing device is skipped.
                                        if (q.Type == QueueType.EbxDirect)
                                        {
                                            var device = DataBase.DeviceFactory.FindByOID(q.TargetDeviceID);
                                            if (device != null)
                                                device.FallbackQueueID = null;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // When redirecting to direct or Ebx queues is not allowed, turning
                                // SNMP off always answers with this warning, and no fallback links
                                // are touched.
                                result = WebTools.CreateWarningJson(Text.GetText("printer.warning.snmp.enabled.disable.fallback.is.unavailable"));
                            }

                        }

                        // Read back from the queue after every branch, so the page gets the real
                        // state. For example, it shows false when autodetection failed.
                        result.Add("value", this.queue.DirectOrNull.IsSnmpEnabled);
                        return result;
                    case "direct.description":
                        directQueue.Description = value;
                        return new JObject { { "value", directQueue.Description } };
                    // The address is stored as given, even when empty. Clearing it while SNMP
                    // accounting is on switches accounting off, because accounting needs an
                    // address, and the answer carries a warning.
                    case "direct.ipAddress":
                        JObject output = new JObject();

                        directQueue.IpAddress = value;
                        if (directQueue.IsSnmpAccounted && string.IsNullOrEmpty(value))
                        {
                            directQueue.IsSnmpAccounted = false;
                            output = WebTools.CreateWarningJson(Text.GetText("queue.snmp.address.warning.manually"));
                        }
                        output.Add("value", directQueue.IpAddress);
                        // The "snmpEnabled" key carries IsSnmpAccounted, so the page can update
                        // its accounting control together with the address.
                        output.Add("snmpEnabled", directQueue.IsSnmpAccounted);

                        return output;
                    // The same pattern is used for each boolean flag: parse the text, store it,
                    // and echo the stored flag.
                    case "direct.bwPrinter":
                        bool bwPrinter = WebRequestArguments.ParseBool(value);
                        directQueue.BwPrinter = bwPrinter;
                        return new JObject {
                            { "value", directQueue.BwPrinter }
                        };
                    case "direct.usb2print":
                        bool usb2print = WebRequestArguments.ParseBool(value);
                        directQueue.Usb2PrintEnabled = usb2print;
                        return new JObject {
                            { "value", directQueue.Usb2PrintEnabled }
                        };
                    // Sets raw printing from the request, then makes sure an address exists, keeps
                    // raw and IPP printing exclusive, and tells the PrinterManager about the
                    // changed queue.
                    case "direct.rawPrint":
                        JObject rawPrintOutput = new JObject();

                        directQueue.RawPrint = WebRequestArguments.ParseBool(value);

                        string rawPrinterUrl = null;
                        // Raw printing needs an address. One is autodetected when allowed, and it
                        // is stored as the queue's IpAddress.
                        if (directQueue.RawPrint && string.IsNullOrEmpty(directQueue.IpAddress))
                        {
                            if (directQueue.AutoDetectIp)
                            {
                                rawPrinterUrl = GetIpFor(this.queue, true);
                            }
                            if (string.IsNullOrEmpty(rawPrinterUrl))
                            {
                                // Only plain Direct queues have RawPrint reset when no address is
                                // found. Other queue types keep the requested value, and all types
                                // get the warning.
                                if (this.queue.Type == QueueType.Direct)
                                {
                                    directQueue.RawPrint = false;
                                }
                                rawPrintOutput = WebTools.CreateWarningJson(Text.GetText("queue.rawprint.address.warning.manually"));
                            }
                            else
                            {
                                directQueue.IpAddress = rawPrinterUrl;
                            }
                        }

                        rawPrintOutput.Add("value", directQueue.RawPrint);
                        // Raw and IPP printing are exclusive here: enabling raw turns IPP off,
                        // while disabling raw leaves IPP as it was.
                        if (directQueue.RawPrint)
                            directQueue.IppPrint = false;

                        // With both print modes off, this queue can no longer print directly, so
                        // other queues stop using it as a fallback. Unlike the SNMP branches,
                        // target devices of EbxDirect queues are not touched here.
                        if (!directQueue.IppPrint && !directQueue.RawPrint && Config.AllowRedirectToDirectOrEbx)
                        {
                            var queues = DataBase.QueueFactory.GetAllForTypes(QueueType.Direct, QueueType.IppDirect, QueueType.EbxDirect)
                                .Where(q => !q.DirectOrNull.FallbackQueueID.IsNull).Where(q => q.DirectOrNull.FallbackQueueID.Equals(this.queue.Oid))
                                .ToList();
                            if (queues.Count > 0)
                            {
                                string queueNames = queues.Select(q => q.Name).ToList().Aggregate((current, next) => $"</br>{current}</br>{next}");
                                rawPrintOutput = WebTools.CreateWarningJson(string.Format(Text.GetText("printer.warning.fallback.disable"), queueNames));
                                queues.ForEach(q => q.DirectOrNull.RemoveFallbackQueue());
                            }
                        }

                        // The queue's monitor supplies the PrinterManager address and port.
                        // ChangeMonitoring is sent only this queue, so the PrinterManager picks up
                        // the new print mode.
                        var monitor = DataBase.MonitorFactory.FindByOID(this.queue.MonitorID);
                        try
                        {
                            PrinterManagerConnector PMConnector = new PrinterManagerConnector(monitor.IpAddress, monitor.Port);
                            PMConnector.ChangeMonitoring(new List<IQueue> { this.queue });
                        }
                        catch (Exception exc)
                        {
                            // A failed call is logged and answered with an error naming the
                            // monitor endpoint. The values already set on directQueue above are
                            // not undone here.
                            Logger.General("ChangeDirectQueue").Error(null, exc);
                            return WebTools.CreateErrorJson($"Couldn't update queue on PrinterManager ({monitor.IpAddress}:{monitor.Port}). {exc.Message})");
                        }

                        return rawPrintOutput;
                    case "direct.ippPrint":
                        var ippPrintOutput = new JObject();

                        // Only the exact text "true" enables IPP printing. Any other text,
                        // including "True" or an empty value, disables it.
                        directQueue.IppPrint = value == "true"; // "true" or "false"
                        ippPrintOutput.Add("value", directQueue.IppPrint);
                        // Enabling IPP turns raw printing off, and the current IPP URL is returned
                        // so the page can show it. Disabling IPP turns raw printing on.
                        if (directQueue.IppPrint == true)
                        {
                            directQueue.RawPrint = false;
                            ippPrintOutput.Add("ippPrinterUrl", directQueue.IppPrinterUrl);
                        }
                        else
                        {
                            directQueue.RawPrint = true;
                        }
                        if (this.queue.Type == QueueType.IppDirect && directQueue.IppPrint == false)
                        {
                            directQueue.RawPrint = true;
                        }

                        if (directQueue.IppPrint == false && directQueue.RawPrint == false && Config.AllowRedirectToDirectOrEbx)
                        {
                            var queues = DataBase.QueueFactory.GetAllForTypes(QueueType.Direct, QueueType.IppDirect, QueueType.EbxDirect)
                                .Where(q => !q.DirectOrNull.FallbackQueueID.IsNull).Where(q => q.DirectOrNull.FallbackQueueID.Equals(queue.Oid))
                                .ToList();
                            if (queues.Count > 0)
                            {
                                string queueNames = queues.Select(q => q.Name).ToList().Aggregate((current, next) => $"</br>{current}</br>{next}");
                                ippPrintOutput = WebTools.CreateWarningJson(string.Format(Text.GetText("printer.warning.fallback.disable"), queueNames));
                                queues.ForEach(q => q.DirectOrNull.RemoveFallbackQueue());
                            }
                        }
                        // The monitor is looked up again for this branch, and the PrinterManager
                        // is notified the same way as in the raw print branch.
                        monitor = DataBase.MonitorFactory.FindByOID(this.queue.MonitorID);
                        try
                        {
                            PrinterManagerConnector PMConnector = new PrinterManagerConnector(monitor.IpAddress, monitor.Port);
                            PMConnector.ChangeMonitoring(new List<IQueue> { this.queue });
                        }
                        catch (Exception exc)
                        {
                            Logger.General("ChangeDirectQueue").Error(null, exc);
                            return WebTools.CreateErrorJson($"Couldn't update queue on PrinterManager ({monitor.IpAddress}:{monitor.Port}). {exc.Message})");
                        }
                        return ippPrintOutput;
                    // Free-text fields are stored exactly as received, with no trimming or
                    // validation, and echoed back.
                    case "direct.location":
                        directQueue.Location = value;
                        return new JObject {
                            { "value", directQueue.Location }
                        };
                    case "direct.model":
                        directQueue.Model = value;
                        return new JObject
                            {
                                { "value", directQueue.Model }
                            };
                    case "direct.serial":
                        directQueue.Serial = value;
                        return new JObject {
                            { "value", directQueue.Serial }
                        };
                    // The print, copy, scan and duplex mode flags each follow the parse, store and
                    // echo pattern.
                    case "direct.print":
                        bool print = WebRequestArguments.ParseBool(value);
                        directQueue.PrintModeEnabled = print;
                        return new JObject
                            {
                                { "value", directQueue.PrintModeEnabled }
                            };
                    case "direct.copy":
                        var copy = WebRequestArguments.ParseBool(value);
                        directQueue.CopyModeEnabled = copy;
                        return new JObject {
                            { "value", directQueue.CopyModeEnabled }
                        };
                    case "direct.scan":
                        var scan = WebRequestArguments.ParseBool(value);
                        directQueue.ScanModeEnabled = scan;
                        return new JObject
                            {
                                { "value", directQueue.ScanModeEnabled }
                            };
                    case "direct.duplex":
                        var duplex = WebRequestArguments.ParseBool(value);
                        directQueue.DuplexEnabled = duplex;
                        return new JObject
                            {
                                { "value", directQueue.DuplexEnabled }
                            };
                    // Stores the URL without changing IppPrint, and returns the current IppPrint
                    // flag so the page can show both together.
                    case "direct.ippPrinterUrl":
                        JObject jOb = new JObject();
                        directQueue.IppPrinterUrl = value;
                        jOb.Add("ippPrinterUrl", directQueue.IppPrinterUrl);
                        jOb.Add("ippPrint", directQueue.IppPrint);
                        return jOb;
                    // Enabling accounting needs an address, like enabling SNMP. When no address
                    // can be found, accounting and SNMP are both switched off and a manual-address
                    // warning is returned.
                    case "direct.snmpAccounted":
                        bool useSnmpAccounted = WebRequestArguments.ParseBool(value, false);
                        JObject accountedOutput = new JObject();
                        string accountedAddress = null;

                        if (useSnmpAccounted && string.IsNullOrEmpty(directQueue.IpAddress))
                        {
                            if (directQueue.AutoDetectIp)
                            {
                                accountedAddress = GetIpFor(this.queue, true);
                            }
                            if (string.IsNullOrEmpty(accountedAddress))
                            {
                                directQueue.IsSnmpAccounted = false;
                                directQueue.IsSnmpEnabled = false;
                                accountedOutput = WebTools.CreateWarningJson(Text.GetText("queue.snmp.address.warning.manually"));
                            }
                            else
                            {
                                // Only the detected address is stored in this path. The accounting
                                // flag itself is not changed here, and the reported "value" shows
                                // whatever IsSnmpAccounted already holds.
                                directQueue.IpAddress = accountedAddress;
                            }
                        }
                        else if (useSnmpAccounted && Application.CSProduct == CSProduct.TALLEZO && Config.UseDalvoViaCommunicationProtocol && directQueue.SnmpTableID.IsNull)
                        {
                            // For the same product and protocol setting as in the SNMP branch, a
                            // missing SNMP table blocks the change with a warning and leaves
                            // IsSnmpAccounted unchanged.
                            accountedOutput = WebTools.CreateWarningJson(Text.GetText("queue.snmp.address.warning.snmp_table"));
                        }
                        else
                        {
                            // Turning accounting on removes this queue as a fallback for other
                            // direct queues. Turning it off skips this block.
                            if (Config.AllowRedirectToDirectOrEbx && useSnmpAccounted)
                            {
                                var queues = DataBase.QueueFactory.GetAllForTypes(QueueType.Direct, QueueType.IppDirect, QueueType.EbxDirect)
                                    .Where(q => !q.DirectOrNull.FallbackQueueID.IsNull).Where(q => q.DirectOrNull.FallbackQueueID.Equals(this.queue.Oid)).ToList();

                                if (queues.Count > 0)
                                {
                                    string queueNames = queues.Select(q => q.Name).ToList().Aggregate((current, next) => $"</br>{current}</br>{next}");
                                    accountedOutput = WebTools.CreateWarningJson(string.Format(Text.GetText("printer.warning.fallback.disable"), queueNames));
                                    foreach (var q in queues)
                                    {
                                        q.DirectOrNull.RemoveFallbackQueue();

                                        // EbxDirect queues also keep the fallback on their target
                                        // device, so that link is cleared as well. A missing
                                        // device is skipped.
                                        if (q.Type == QueueType.EbxDirect)
                                        {
                                            var device = DataBase.DeviceFactory.FindByOID(q.TargetDeviceID);
                                            if (device != null)
                                                device.FallbackQueueID = null;
                                        }
                                    }
                                }
                            }
                            directQueue.IsSnmpAccounted = useSnmpAccounted;
                        }

                        // Read back after the branches so the answer reflects the stored flag, not
                        // the requested one.
                        accountedOutput.Add("value", this.queue.DirectOrNull.IsSnmpAccounted);
                        return accountedOutput;
                    // An empty value clears the table link, and anything else must parse as an
                    // Oid. The answer holds the string form of the stored id.
                    case "direct.snmp_table_id":
                        if (!string.IsNullOrEmpty(value))
                            directQueue.SnmpTableID = DataBase.Oid.Parse(value);
                        else
                            directQueue.SnmpTableID = null;
                        return new JObject
                            {
                                { "value", directQueue.SnmpTableID.ToString() }
                            };
                    case "direct.deleteCommand":
                        JObject jsonOb = new JObject();
                        directQueue.DeleteCommand = value;
                        jsonOb.Add("value", directQueue.DeleteCommand);
                        return jsonOb;

                    // RawPrint and IsSnmpAccounted are captured before the change, so the warning
                    // below can tell whether something that needs an address was active.
                    case "direct.ipAutodetect":
                        bool ipAutodetect = WebRequestArguments.ParseBool(value, false);
                        bool rawPrint = directQueue.RawPrint;
                        bool snmpAccounted = directQueue.IsSnmpAccounted;
                        directQueue.AutoDetectIp = ipAutodetect;

                        JObject ob = new JObject();
                        if (ipAutodetect) {
                            // The return value is not used. The address is read from the queue
                            // afterwards, both for the warning check and for the "ipAddress"
                            // answer.
                            GetIpFor(this.queue, true);
                            // The warning is given only when autodetection is on, the queue still
                            // has no address, and raw printing or SNMP accounting depends on it.
                            // Turning autodetection off keeps the current address.
                            if (string.IsNullOrEmpty(this.queue.DirectOrNull.IpAddress) && (rawPrint || snmpAccounted))
                            {
                                ob = WebTools.CreateWarningJson(Text.GetText("queue.snmp.rawprint.address.warning.manually"));
                            }
                        }


                        ob.Add("ipAddress", this.queue.DirectOrNull.IpAddress);
                        ob.Add("value", directQueue.AutoDetectIp);
                        return ob;

                    case "direct.name_for_report":
                        // With Config.ReportUseNameForReportDevice on, the report name must be
                        // non-blank and unused by any device or queue. Existing records are then
                        // renamed to it.
                        if (Config.ReportUseNameForReportDevice)
                        {
                            if (string.IsNullOrWhiteSpace(value))
                            {
                                return WebTools.CreateErrorJson(Text.GetText("ebx.panel.name_for_report_not_empty"));
                            }

                            // The first match found names the conflicting device by identifier and
                            // type in the error, and the queue is left unchanged.
                            var device = DataBase.DeviceFactory.FindByNameForReport(value, true);
                            if (device != null)
                            {
                                return WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.panel.name_for_report_already_in_use.change"), device.UniqueIdentifier + " (" + device.Type + ")"));
                            }

                            // This queue lookup also checks the name against every direct queue,
                            // and the error names the queue that already uses it.
                            var queueInDb = DataBase.QueueFactory.FindByNameForReport(value);
                            if (queueInDb != null)
                            {
                                return WebTools.CreateErrorJson(string.Format(Text.GetText("ebx.panel.name_for_report_already_in_use.change"), queueInDb.Name + " (" + Text.GetText("queue.direct.printer") + ")"));
                            }

                            // The old name is kept before overwriting, because UpdateNameForReport
                            // renames existing records from the old name to the new one. A false
                            // result is answered with an error.
                            string currentName = directQueue.NameForReport;
                            directQueue.NameForReport = value;

                            if (!DataBase.RecordFactory.UpdateNameForReport(currentName, directQueue.NameForReport))
                            {
                                return WebTools.CreateErrorJson(Text.GetText("ebx.panel.name_for_report_already_running"));
                            }
                        }
                        else
                        {
                            // Without the report-name setting, any text, blank included, is stored
                            // without the uniqueness checks or record renaming.
                            directQueue.NameForReport = value;
                        }
                        directQueue.NameForReport = value;
                        return new JObject
                            {
                                { "value", directQueue.NameForReport }
                            };
                    // An empty value removes the price table, and any other value must parse as an
                    // Oid. The answer is the string form of the stored id.
                    case "direct.price_table_id":
                        if (string.IsNullOrEmpty(value))
                            directQueue.PriceTableID = null;
                        else
                            directQueue.PriceTableID = DataBase.Oid.Parse(value);

                        return new JObject
                        {
                             { "value", directQueue.PriceTableID.ToString() }
                        };
                    // Reached by a name that DoChange lets through but that has no case here. The
                    // answer is the same unknown-attribute error.
                    default:
                        return WebTools.CreateErrorJson(string.Format("unknown attribute '{0}'", type));
                }
            }
        }
    }
}
