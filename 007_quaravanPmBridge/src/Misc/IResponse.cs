/*
 * Error state every response exposes: a BridgeErrorCode and a description text.
 */
namespace quaravan.PmBridge.Misc
{
    public interface IResponse
    {
        BridgeErrorCode ErrorCode { get; set; }

        string ErrorDescription { get; set; }
    }
}
