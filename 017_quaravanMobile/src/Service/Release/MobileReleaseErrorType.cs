namespace quaravan.Mobile.Service.Release
{
    /// <summary>
    /// Kind of a failed mobile release; numeric values start at 1, so zero never names a kind.
    /// </summary>
    enum MobileReleaseErrorType
    {
        System = 1,
        UserNotFound = 2,
        ProjectMissing = 3,
        NoPermission = 4,
        NotEnoughQuota = 5,
        NotEnoughBalance = 6,
        ReservedBalance = 7,
        NotEnoughQuotaAndBalance = 8
    }
}
