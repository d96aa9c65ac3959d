using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;
using quaravan.Core.Log;

namespace quaravan.Core.Misc
{
    /// <summary>
    /// Runs the code between Enter and Leave as another (domain) user, to write scans and record
    /// backups to a share only that user may write. On Windows this logs the user on
    /// (LOGON32_LOGON_NEW_CREDENTIALS) and impersonates it; elsewhere there is no logon to switch
    /// to, the code runs as the service user and the share must be writable by it.
    /// </summary>
    public sealed class Impersonation
    {
        private const int LOGON32_LOGON_NEW_CREDENTIALS = 9;
        private const int LOGON32_PROVIDER_WINNT50 = 3;

        private readonly string domain;
        private readonly string username;
        private readonly string password;
        private IntPtr token = IntPtr.Zero;
        private WindowsImpersonationContext context;

        public Impersonation(string domain, string username, string password)
        {
            this.domain = domain;
            this.username = username;
            this.password = password;
        }

        public void Enter()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                Logger.System().Info("Impersonation of " + domain + "\\" + username + " is not available here; running as the service user.");
                return;
            }
            if (!LogonUser(username, domain, password, LOGON32_LOGON_NEW_CREDENTIALS, LOGON32_PROVIDER_WINNT50, out token))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            context = new WindowsIdentity(token).Impersonate();
        }

        public void Leave()
        {
            if (context != null)
            {
                context.Undo();
                context.Dispose();
                context = null;
            }
            if (token != IntPtr.Zero)
            {
                CloseHandle(token);
                token = IntPtr.Zero;
            }
        }

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, out IntPtr phToken);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);
    }
}
