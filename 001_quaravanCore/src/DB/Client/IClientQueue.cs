/*
 * Describes one queue entry of a client setting: its OID and name, plus the local printer name,
 * local port, printer driver and a flag for including a properties file.
 */
namespace quaravan.Core.DB.Client
{
    public interface IClientQueue
    {
        OID Oid { get; }
        string Name { get; }

        /// <summary>
        /// defaults to Name
        /// </summary>
        string LocalPrinterName { get; set; }

        /// <summary>
        /// Default = 9100
        /// </summary>
        int LocalPrintPort { get; set; }

        string PrinterDriver { get; set; }

        bool IncludePropertiesFile { get; set; }
    }
}
