/*
 * Describes one stored event: its type, a key with a list of string values, its creation time and
 * a settable Shown flag.
 */
using System;
using System.Collections.Generic;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB
{
    public interface IEventLog
    {
        // Public
        OID Oid { get; }
        EventType Type { get; }
        string Key { get; }
        List<string> Values { get; }
        DateTime Created { get; }
        bool Shown { get; set; }
    }
}
