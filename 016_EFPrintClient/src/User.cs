using System;

namespace EF.PrintClient
{
    /// <summary>
    /// The logged-on user and the choices the pop-up keeps for the session: saved credentials, the last
    /// project, and how many jobs or for how many minutes the dialog is answered without asking.
    /// </summary>
    public class User
    {
        private DateTime saveTimeEnd = DateTime.MinValue;

        public string WindowsIdentity { get; set; } = "";
        public string MachineName { get; set; } = "";
        public string Username { get; set; } = "";
        public string Password { get; set; } = "";
        public string ProjectId { get; set; } = "";
        public string SubProject { get; set; } = "";
        public bool ChkTeamPrintPrivate { get; set; }

        /// <summary>Number of following jobs answered with the saved choices.</summary>
        public int SaveJobs { get; set; }

        /// <summary>Minutes left in which jobs are answered with the saved choices; 0 once they ran out.</summary>
        public int SaveTime
        {
            get
            {
                double left = (saveTimeEnd - DateTime.Now).TotalMinutes;
                return left > 0 ? (int)Math.Ceiling(left) : 0;
            }
            set { saveTimeEnd = DateTime.Now.AddMinutes(value); }
        }
    }
}
