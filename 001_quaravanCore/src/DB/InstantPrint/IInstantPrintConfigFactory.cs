/*
 * Reads the duration list and adds or removes single long values, with the same members as
 * IInstantPrintConfig.
 */
using System.Collections.Generic;

namespace quaravan.Core.DB.InstantPrint
{
    /// <summary>
    /// Konfiguration des "Webbasierten SofortdruckErmöglichen"
    /// </summary>
    public interface IInstantPrintConfigFactory
    {
        List<long> GetDurations();

        bool AddDuration(long duration);

        bool RemoveDuration(long duration);
    }
}
