/*
 * Checks whether a printer is ready by querying its status over SNMP, and turns device and printer
 * status values into localized messages. IsPrinterReady is static and needs only an IP address;
 * GenerateMessage uses the instance language field.
 */
using quaravan.Core.Misc;
using quaravan.Core.Util.Snmp;
using quaravan.ToolBox.Misc;
using System.Linq;

namespace quaravan.Core.Util.Checker
{
    internal sealed class DeviceChecker
    {
        /// <summary>
        /// Read from Config.Language when the checker is constructed. The static IsPrinterReady
        /// cannot reach this field and calls GetText without a language.
        /// </summary>
        private Lang lang = quaravan.Core.App.Config.Language;

        /// <summary>
        /// Returns true with an empty message only when the SNMP query succeeds and reports no
        /// status errors. Reported errors are joined with "&lt;br&gt;" into the message. An
        /// exception is logged with its full text, and only its Message goes into the localized
        /// text. Both failure cases return false.
        /// </summary>
        public static bool IsPrinterReady(string ipAddress, out string message)
        {
            message = string.Empty;

            try
            {
                TestSnmpData ot = new Snmp.Snmp(ipAddress).GetDirectQueueStatusSnmpData();
                if (ot.StatusErrors.Count > 0)
                {
                    message = string.Join("<br>", ot.StatusErrors);
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                Core.Log.Logger.General(nameof(IsPrinterReady)).Error(ipAddress, "Can not fetch device status per SNMP "+ ex.ToString());
                message = string.Format(Text.GetText("queue.failed.jobs.snmp.error"), ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// A device part formatted with the IP address comes first, and a printer part formatted
        /// with no arguments is appended after it. Example: an Offline device and a Printing
        /// printer give the offline text followed by the printing text. Statuses that are not
        /// listed add nothing, so two unlisted statuses give an empty string.
        /// </summary>
        private string GenerateMessage(string ipAddress, DeviceStatus deviceStatus, PrinterStatus printerStatus)
        {
            string message = string.Empty;
            switch (deviceStatus)
            {
                case DeviceStatus.Warning:
                    message = string.Format(Text.GetText("device_checker.error", lang), ipAddress);
                    break;
                case DeviceStatus.Exception:
                    message = string.Format(Text.GetText("device_checker.exception", lang), ipAddress);
                    break;
                case DeviceStatus.NoPaper:
                    message = string.Format(Text.GetText("device_checker.no_paper", lang), ipAddress);
                    break;
                case DeviceStatus.Offline:
                    message = string.Format(Text.GetText("device_checker.offline", lang), ipAddress);
                    break;
                case DeviceStatus.PaperJam:
                    message = string.Format(Text.GetText("device_checker.paperjam", lang), ipAddress);
                    break;
                default:
                    break;
            }
            switch (printerStatus)
            {
                case PrinterStatus.Unknown:
                    message = message + string.Format(Text.GetText("printer_checker.unknown", lang));
                    break;
                case PrinterStatus.Exception:
                    message = message + string.Format(Text.GetText("printer_checker.exception", lang));
                    break;
                case PrinterStatus.Offline:
                    message = message + string.Format(Text.GetText("printer_checker.offline", lang));
                    break;
                case PrinterStatus.Warmup:
                    message = message + string.Format(Text.GetText("printer_checker.warm_up", lang));
                    break;
                case PrinterStatus.Printing:
                    message = message + string.Format(Text.GetText("printer_checker.printing", lang));
                    break;
                default:
                    break;
            }
            return message;
        }
    }
}
