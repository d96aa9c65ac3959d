/*
 * Bit flags that combine with |, e.g. Print | Copy = 6; each flag is 1 shifted left by the
 * same-named RecordType value, so Scan = 3 gives 8.
 */
using System;

namespace quaravan.ToolBox.Misc
{
    [Flags]
    public enum ReportFilterRecordTypes
    {
        Unknown = 1,
        Print = 2,
        Copy = 4,
        Scan = 8,
        Fax = 16,
        Eco = 32
    }
}
