using quaravan.ToolBox.Misc;
namespace quaravan.Core.DB
{
    /// <summary>
    /// Holds details for a print job (<see cref="IRecord"/>)
    /// </summary>
    public interface IRecordPrint
    {
        /// <summary>
        /// All members are get-only; a record print cannot be changed through this interface.
        /// </summary>
        int Pages { get; }
        string Format { get; }
        RecordColorMode ColorMode { get; }
        bool Duplex { get; }
    }
}
