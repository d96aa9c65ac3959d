// Stand-in for the OXPd SDK's statistics translator (OXPd.Helpers.StatisticsTranslator): reads the
// statistics payloads a device sends to a statistics agent.
namespace OXPd.Helpers
{
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.Serialization;
    using OXPd.Common;
    using OXPd.Domain.Statistics;

    /// <summary>
    /// A payload holds XmlSerializer elements of the statistics namespace (prefix "jasi"): one
    /// JobStatisticsData element for a finished job, one PrintedSheet or ScannedSheet element per
    /// delivered sheet.
    /// </summary>
    public static class StatisticsTranslator
    {
        public const string JasiPrefix = "jasi";
        public const string JasiNamespace = "http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26";

        private static List<T> Read<T>(XMLElementContainer payload, string localName)
        {
            List<T> items = new List<T>();
            if (payload == null || payload.Any == null)
                return items;
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            foreach (XmlElement element in payload.Any)
            {
                if (element != null && element.LocalName == localName && element.NamespaceURI == JasiNamespace)
                {
                    using (XmlNodeReader reader = new XmlNodeReader(element))
                        items.Add((T)serializer.Deserialize(reader));
                }
            }
            return items;
        }

        /// <summary>The job's statistics, or null when the payload holds none.</summary>
        public static JobStatisticsData ToOXPdJobStatisticsData(XMLElementContainer payload)
        {
            List<JobStatisticsData> items = Read<JobStatisticsData>(payload, "JobStatisticsData");
            return items.Count == 0 ? null : items[0];
        }

        public static PrintedSheetDeliveredData ToOXPdPrintedSheetDeliveredData(XMLElementContainer payload)
        {
            return new PrintedSheetDeliveredData { printedSheets = Read<PrintedSheet>(payload, "PrintedSheet").ToArray() };
        }

        public static ScannedSheetDeliveredData ToOXPdScannedSheetDeliveredData(XMLElementContainer payload)
        {
            return new ScannedSheetDeliveredData { scannedSheets = Read<ScannedSheet>(payload, "ScannedSheet").ToArray() };
        }
    }
}
