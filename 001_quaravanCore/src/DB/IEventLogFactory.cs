/*
 * Declares event log creation, queries over a time window, an error check, and deletion by OID
 * list, all at once or by age in hours.
 */
using System;
using System.Collections.Generic;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB
{
    public interface IEventLogFactory
    {
        List<IEventLog> GetAllForTimeFrame(DateTime startTime, DateTime endTime);
        bool HasErrorEventLog();
        IEventLog Create(EventType type, string key, List<string> values);
        long Delete(List<OID> oids);
        long DeleteAll();
        void DeleteEventsAfterHours(int hours);
    }
}
