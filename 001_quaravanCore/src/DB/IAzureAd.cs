/*
 * Holds the tenant, client and secret settings of a domain's Azure AD connection, plus a token and
 * its expiry as a DateTimeOffset.
 */
using quaravan.ToolBox.Misc;
using System;

namespace quaravan.Core.DB
{
    public interface IAzureAd
    {
        String TenantId { get; set; }

        String ClientId { get; set; }

        String ClientSecret { get; set; }

        string Addition { get; set; }

        bool SelfEnrollment { get; set; }

        String Token { get; set; }

        DateTimeOffset TokenExpiresOn { get; set; }
    }
}
