namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// Queue kinds with explicit values; Direct is zero and so is the default.
    /// </summary>
    public enum QueueType
    {
        Direct = 0,
        Virtual = 1,
        EbxDirect = 2,
        IppVirtual = 3,
        IppDirect = 4,
        WinSpool = 5,
        VirtualWinSpool = 6,
        Spool = 7,
        LocalDirect = 8,
        LocalVirtual = 9,
        Raw = 10,
        DirectLr = 11,
        DirectNoTs = 12,
        OneWayWithOxPdOrDefault = 13,
    }
}
