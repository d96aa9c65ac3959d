using System;
using System.Collections.Generic;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Misc
{
    /// <summary>
    /// Writes an entry of the event log shown on the management dashboard: a text key (e.g.
    /// "event.user.login.fail") and the values its text is formatted with. The same line goes to the
    /// system log. Never throws.
    /// </summary>
    public static class EventLogger
    {
        public static void Info(string key, params string[] values)
        {
            Write(EventType.Info, key, new List<string>(values ?? new string[0]));
        }

        public static void Info(string key, List<string> values)
        {
            Write(EventType.Info, key, values);
        }

        public static void Warning(string key, params string[] values)
        {
            Write(EventType.Warning, key, new List<string>(values ?? new string[0]));
        }

        public static void Warning(string key, List<string> values)
        {
            Write(EventType.Warning, key, values);
        }

        public static void Error(string key, params string[] values)
        {
            Write(EventType.Error, key, new List<string>(values ?? new string[0]));
        }

        public static void Error(string key, List<string> values)
        {
            Write(EventType.Error, key, values);
        }

        private static void Write(EventType type, string key, List<string> values)
        {
            values = values ?? new List<string>();
            try
            {
                string line = "Event " + type + ": " + key + (values.Count > 0 ? " [" + string.Join(", ", values) + "]" : "");
                switch (type)
                {
                    case EventType.Error:
                        Logger.System().Error(line);
                        break;
                    case EventType.Warning:
                        Logger.System().Warning(line);
                        break;
                    default:
                        Logger.System().Info(line);
                        break;
                }
            }
            catch
            {
            }
            try
            {
                IEventLogFactory factory = DataBase.EventLogFactory;
                if (factory != null)
                {
                    factory.Create(type, key, values);
                }
            }
            catch (Exception ex)
            {
                try { Logger.System().Error(ex); } catch { }
            }
        }
    }
}
