namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// Device connection types available (SNMP query uses separate class)
    /// </summary>
    public enum DeviceConnectionType
    {
        /// <summary>
        /// The numbers may be persisted; keep them stable.
        /// </summary>
        Raw = 0,
        Ipps = 1,
        Hp = 2,
        Cloud = 3
    }
}
