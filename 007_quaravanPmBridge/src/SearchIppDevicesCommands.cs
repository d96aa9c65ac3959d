/*
 * Defines the device-search request and response. The request carries no data. The response lists
 * found devices plus the error fields that Crypter.CreateErrorResponse sets.
 */
using quaravan.PmBridge.Misc;
using quaravan.ToolBox.Misc;
using System.Collections.Generic;

public sealed class SearchIppDevicesRequest : IRequest { }

public sealed class SearchIppDevicesResponse : IResponse
{
    /// <summary>
    /// Initialized here so a response deserialized from error JSON still has an empty list rather
    /// than null.
    /// </summary>
    public List<IppDevice> Devices = new List<IppDevice>();

    private BridgeErrorCode errorCode;
    private string errorDesc = string.Empty;

    public BridgeErrorCode ErrorCode
    {
        set { errorCode = value; }
        get { return errorCode; }
    }

    public string ErrorDescription
    {
        set { errorDesc = value; }
        get { return errorDesc; }
    }

    public class IppDevice
    {
        public string Name { get; set; }
        public string Ip { get; set; }
        public string IppUrl { get; set; }
        public SnmpDeviceBrand SnmpDeviceBrand { get; set; }
    }
}
