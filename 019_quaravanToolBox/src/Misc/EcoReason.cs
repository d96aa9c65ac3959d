/*
 * Eco reasons: recycling, deletion or duplex conversion by user, policy or rule, plus Empty (7).
 */
namespace quaravan.ToolBox.Misc
{
    public enum EcoReason
    {
        Recycled = 0,
        DeletedByUser = 1,
        DeletedByPolicy = 2,
        DeletedByRule = 3,
        ConvertToDuplexByUser = 4,
        ConvertToDuplexByPolicy = 5,
        ConvertToDuplexByRule = 6,
        Empty = 7
    }
}
