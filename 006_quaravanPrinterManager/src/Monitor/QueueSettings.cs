/*
 * Stores one queue's type, raw-print flag and cleaner flag, and registers them by queue name in
 * PrinterMonitor2.QueueSettingsDict. Because TryAdd keeps the existing entry, a second Add with
 * the same name leaves the first settings in place.
 */
using quaravan.PrinterManager.Log;
using quaravan.ToolBox.Common;
using quaravan.ToolBox.Misc;
using System.Collections.Generic;

namespace quaravan.PrinterManager.Monitor
{
    class QueueSettings
    {
        public QueueType queueType { get; set; }
        public bool rawPrint { get; set; }
        public bool cleaner { get; set; }

        public static void Add(string name, QueueType type, bool rawPrint, bool cleaner)
        {
            QueueSettings queueSettings = new QueueSettings();
            queueSettings.queueType = type;
            queueSettings.rawPrint = rawPrint;
            queueSettings.cleaner = cleaner;

            PrinterMonitor2.QueueSettingsDict.TryAdd(name, queueSettings);
        }
    }
}
