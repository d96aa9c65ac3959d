/*
 * Status values are explicit, 0 to 11, so Tested = 10 and Warning = 11 keep their numbers even
 * though they are declared after Error = 5.
 */
namespace quaravan.ToolBox.Misc
{
    public enum PrintJobStatus
    {
        Queued = 0,
        Ready = 1,
        PrinterManager = 2,
        Transfer = 3,
        Printed = 4,
        Error = 5,
        CountingRunning = 6,
        CountingJobCalculation = 7,
        OutputManagerFinished = 8,
        LocalJobApi = 9,
        Tested = 10,
        Warning = 11
    }
}
