/*
 * Declares a user's login data: login type, password, domain binding, an SMB scan password that
 * can be remembered or cleared, and the state of a password reset request.
 */
using System;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB
{
    public interface ILogin
    {
        LoginType Type { get; set; }
        string Password { get; set; }
        string SmbScanPassword { get; set; }
        bool SmbScanPasswordRemember { get; set; }
        void ClearSmbScanPassword();
        OID DomainId { get; set; }
        string DomainName { get; set; }
        string Guid { get; set; }

        DateTime LastTimeResetPasswordRequest { get; set; }
        string CurrentResetPasswordRequestToken { get; set; }
        /// <summary>
        /// This read-only check goes with the reset request time and token above it.
        /// </summary>
        bool IsValidResetPasswordRequestToken { get; }
    }
}
