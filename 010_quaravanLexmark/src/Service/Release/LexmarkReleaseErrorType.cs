
/*
 * Names eleven failure kinds for the release service, with fixed numeric codes 1 through 11.
 */
namespace quaravan.Lexmark.Service.Release
{
    enum LexmarkReleaseErrorType
    {
        System = 1,
        UserNotFound = 2,
        ProjectMissing = 3,
        NoPermission = 4,
        NotEnoughQuota = 5,
        NotEnoughBalance = 6,
        ReservedBalance = 7,
        NotEnoughQuotaAndBalance = 8,
        JobNotFound = 9,
        LexmarkReleaseException = 10,
        ClientServiceException = 11
    }
}
