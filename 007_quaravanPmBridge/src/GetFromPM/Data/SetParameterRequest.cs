/*
 * Name and value request. The string or one of the nullable typed values carries the new value,
 * and a null typed value means that type was not supplied.
 */
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromPM.Data
{
    /// <summary>
    /// In some cases, requests are send to pm-bridge. For doing some changes, the
    /// request parameters hold the new values
    /// </summary>
    public sealed class SetParameterRequest : IRequest
    {
        public string Name { get; set; }
        public string StringValue { get; set; }
        public int? IntValue { get; set; }
        public long? LongValue { get; set; }
        public bool? BoolValue { get; set; }
    }
}
