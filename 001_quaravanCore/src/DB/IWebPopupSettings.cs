/*
 * Holds a user's web popup options: whether to keep credentials, the stored username and password,
 * and two nullable skip limits.
 */
namespace quaravan.Core.DB
{
    public interface IWebPopupSettings
    {
        bool WebPopupRememberCredentials { get; set; }

        string WebPopupUsername { get; set; }

        string WebPopupPassword { get; set; }

        int? WebPopupSkipJobsForMinutes { get; set; }

        int? WebPopupSkipJobsForCount { get; set; }
    }
}
