/*
 * Keeps a list of long durations, which AddDuration and RemoveDuration edit one value at a time.
 */
using System.Collections.Generic;

namespace quaravan.Core.DB.InstantPrint
{
    /// <summary>
    /// Konfiguration des "Webbasierten SofortdruckErmöglichen"
    /// </summary>
    public interface IInstantPrintConfig
    {
        List<long> Durations { get; set; }

        bool AddDuration(long duration);

        bool RemoveDuration(long duration);
    }
}
