/*
 * Wraps a print job for rule scripts by copying its attributes from an IJob into private fields,
 * then exposing them through read-only properties and action methods. GeneratePyJob fills every
 * field and must run first; until it does, jobID is null and every log entry and action is keyed
 * on null. Every action or check method other than Log writes a log line under the job id, builds
 * a new PyJobActions from that id, and hands the call on to it, so no action state is kept between
 * calls. The overloads only add an optional ruleName and doNotification, which are passed on
 * unchanged.
 */
using System;
using System.Collections.Generic;
using quaravan.Core.DB;
using quaravan.Core.Log;

namespace quaravan.Core.Rules
{
	/// <summary>
	/// Holds a copy of one job's attributes taken when GeneratePyJob runs; later changes made
	/// through the action methods do not update these fields.
	/// </summary>
	public sealed class PyJob
    {
        /// <summary>
        /// Overwrites all fields from the given job, with two database lookups for department and
        /// queue name, and returns the same instance so that new PyJob().GeneratePyJob(job) can be
        /// used in one expression.
        /// </summary>
        public PyJob GeneratePyJob(IJob job)
        {
            // The id is stored as a string; every log call and every PyJobActions built later uses
            // this string as the job key.
            this.jobID = job.JobId.ToString();
            this.username = job.UserName;
			// The department is read from the user record found by the job's user name, not from
			// the job itself.
			this.department = DataBase.UserFactory.FindByName(username, true).DepartmentName;
			documentName = job.DocumentName;
            // The queue is looked up by the job's QueueId to get its display name.
            this.queueName = DataBase.QueueFactory.FindByOID(job.QueueId).Name;
            this.fileSize = job.Size;
            // Copies is clamped to at least 1, so a job reporting 0 or a negative count is treated
            // as one copy.
            this.copies = job.Copies < 1 ? 1 : job.Copies;
            // Pages holds the total across all copies and uses the clamped field, so this line
            // must come after the copies line; for example 5 pages with 3 copies gives 15, and 5
            // pages with 0 copies gives 5.
            this.pages = job.Pages * copies;
            this.color = job.Color;
            this.renderMode = job.RenderMode;
            // Enum values such as the paper format and duplex mode are stored as their ToString
            // names.
            this.paperFormat = job.Format.ToString();
            this.duplex = job.Duplex;
            this.duplexMode = job.DuplexMode.ToString();
            this.client = job.Client;
            this.appName = job.AppName;
            // A job with no submitted time gets DateTime.MinValue, which formats as
            // 0001-01-01T00:00:00; the format has no time zone part.
            this.submitted = job.Submitted.HasValue ? job.Submitted.Value.ToString("yyyy-MM-ddTHH:mm:ss") : DateTime.MinValue.ToString("yyyy-MM-ddTHH:mm:ss");
            this.projectName = job.ProjectName;
            this.subProjectName = job.SubprojectName;
            this.teamprintPrivate = job.TeamprintPrivate;
            this.popupType = job.PopupType.ToString();
            // The created time uses the same format as submitted but has no fallback branch.
            this.created = job.Created.ToString("yyyy-MM-ddTHH:mm:ss");
           
        return this;
        }
		#region python methods
		/// <summary>
		/// Writes script-supplied text to the general log under this job's id and takes no action
		/// on the job.
		/// </summary>
		public void Log(string logString)
        {
            Logger.General().Info(this.jobID, logString);
       }
		/// <summary>
		/// Logs the request, then leaves the deletion itself to a PyJobActions built for this job
		/// id.
		/// </summary>
		public void Delete()
		{
			Logger.General().Info(this.jobID, "Delete");
			var pyJob = new PyJobActions(this.jobID);
			pyJob.Delete();
		}

		/// <summary>
		/// Same as Delete(), with the rule name passed on to PyJobActions.
		/// </summary>
		public void Delete(string ruleName)
		{
			Logger.General().Info(this.jobID, "Delete");
			var pyJob = new PyJobActions(this.jobID);
			pyJob.Delete(ruleName);
		}

		/// <summary>
		/// Same as Delete(ruleName), with the notification flag also passed on.
		/// </summary>
		public void Delete(string ruleName, bool doNotification)
		{
			Logger.General().Info(this.jobID, "Delete");
			var pyJob = new PyJobActions(this.jobID);
			pyJob.Delete(ruleName, doNotification);
		}

		/// <summary>
		/// The QueueName property keeps reporting the queue captured by GeneratePyJob after this
		/// call.
		/// </summary>
		public void MoveTo(string queueName)
		{
			Logger.General().Info(this.jobID, "MoveTo " + queueName);
			var pyJob = new PyJobActions(this.jobID);
			pyJob.MoveTo(queueName);
		}

		public void MoveTo(string queueName, string ruleName)
		{
			Logger.General().Info(this.jobID, "MoveTo " + queueName);
			var pyJob = new PyJobActions(this.jobID);
			pyJob.MoveTo(queueName, ruleName);
		}

		public void MoveTo(string queueName, string ruleName, bool doNotification)
		{
			Logger.General().Info(this.jobID, "MoveTo " + queueName);
			var pyJob = new PyJobActions(this.jobID);
			pyJob.MoveTo(queueName, ruleName, doNotification);
		}

		/// <summary>
		/// Username and Department keep their captured values after the user is changed here.
		/// </summary>
		public void ChangeUser(string newUser)
		{
			Logger.General().Info(this.jobID, "ChangeUser " + newUser);
			var pyJob = new PyJobActions(this.jobID);
			pyJob.ChangeUser(newUser);
		}

		public void ChangeUser(string newUser, string ruleName)
		{
			Logger.General().Info(this.jobID, "ChangeUser " + newUser);
			var pyJob = new PyJobActions(this.jobID);
			pyJob.ChangeUser(newUser, ruleName);
		}

		public void ChangeUser(string newUser, string ruleName, bool doNotification)
		{
			Logger.General().Info(this.jobID, "ChangeUser " + newUser);
			var pyJob = new PyJobActions(this.jobID);
			pyJob.ChangeUser(newUser, ruleName, doNotification);
		}
		
		/// <summary>
		/// Logs and delegates the duplex conversion; the Duplex property is not refreshed.
		/// </summary>
		public void ConvertToDuplex()
		{
			Logger.General().Info(this.jobID, "ConvertToDuplex");
			var pyJob = new PyJobActions(this.jobID);
			pyJob.ConvertToDuplex();
		}

		public void ConvertToDuplex(string ruleName)
		{
			Logger.General().Info(this.jobID, "ConvertToDuplex");
			var pyJob = new PyJobActions(this.jobID);
			pyJob.ConvertToDuplex(ruleName);
		}

		public void ConvertToDuplex(string ruleName, bool doNotification)
		{
			Logger.General().Info(this.jobID, "ConvertToDuplex");
			var pyJob = new PyJobActions(this.jobID);
			pyJob.ConvertToDuplex(ruleName,doNotification);
		}

		/// <summary>
		/// Logs and delegates; the Color property keeps its captured value.
		/// </summary>
		public void ConvertToBW()
		{
			Logger.General().Info(this.jobID, "ConvertToBW");
			var pyJob = new PyJobActions(this.jobID);
			pyJob.ConvertToBW();
		}

		public void ConvertToBW(string ruleName)
		{
			Logger.General().Info(this.jobID, "ConvertToBW");
			var pyJob = new PyJobActions(this.jobID);
			pyJob.ConvertToBW(ruleName);
		}

		public void ConvertToBW(string ruleName, bool doNotification)
		{
			Logger.General().Info(this.jobID, "ConvertToBW");
			var pyJob = new PyJobActions(this.jobID);
			pyJob.ConvertToBW(ruleName, doNotification);
		}

		/// <summary>
		/// Asks PyJobActions for the combined duplex and BW conversion in a single call.
		/// </summary>
		public void ConvertToDuplexBW()
		{
			Logger.General().Info(this.jobID, "ConvertToDuplexBW ");
			var pyJob = new PyJobActions(this.jobID);
			pyJob.ConvertToDuplexBW();
		}

		public void ConvertToDuplexBW(string ruleName)
		{
			Logger.General().Info(this.jobID, "ConvertToDuplexBW ");
			var pyJob = new PyJobActions(this.jobID);
			pyJob.ConvertToDuplexBW(ruleName);
		}

		public void ConvertToDuplexBW(string ruleName, bool doNotification)
		{
			Logger.General().Info(this.jobID, "ConvertToDuplexBW ");
			var pyJob = new PyJobActions(this.jobID);
			pyJob.ConvertToDuplexBW(ruleName, doNotification);
		}

		/// <summary>
		/// Logs and delegates the EB conversion to PyJobActions.
		/// </summary>
		public void ConvertToEB()
		{
			Logger.General().Info(this.jobID, "ConvertToEB ");
			var pyJob = new PyJobActions(this.jobID);
			pyJob.ConvertToEB();
		}

		public void ConvertToEB(string ruleName)
		{
			Logger.General().Info(this.jobID, "ConvertToEB ");
			var pyJob = new PyJobActions(this.jobID);
			pyJob.ConvertToEB(ruleName);
		}

		public void ConvertToEB(string ruleName, bool doNotification)
		{
			Logger.General().Info(this.jobID, "ConvertToEB ");
			var pyJob = new PyJobActions(this.jobID);
			pyJob.ConvertToEB(ruleName, doNotification);
		}

		/// <summary>
		/// Combined duplex and EB conversion, delegated the same way.
		/// </summary>
		public void ConvertToDuplexEB()
		{
			Logger.General().Info(this.jobID, "ConvertToDuplexEB ");
			var pyJob = new PyJobActions(this.jobID);
			pyJob.ConvertToDuplexEB();
		}

		public void ConvertToDuplexEB(string ruleName)
		{
			Logger.General().Info(this.jobID, "ConvertToDuplexEB ");
			var pyJob = new PyJobActions(this.jobID);
			pyJob.ConvertToDuplexEB(ruleName);
		}

		public void ConvertToDuplexEB(string ruleName, bool doNotification)
		{
			Logger.General().Info(this.jobID, "ConvertToDuplexEB ");
			var pyJob = new PyJobActions(this.jobID);
			pyJob.ConvertToDuplexEB(ruleName, doNotification);
		}
		#endregion
		#region TeamPrint setter
		/// <summary>
		/// Sets the project through PyJobActions; ProjectName still returns the captured value.
		/// </summary>
		public void SetProject(string value)
		{
			Logger.General().Info(this.jobID, "SetProject " + value);
			var pyJob = new PyJobActions(this.jobID);
			pyJob.SetProject(value);
		}

		public void SetProject(string value, string ruleName)
		{
			Logger.General().Info(this.jobID, "SetProject " + value);
			var pyJob = new PyJobActions(this.jobID);
			pyJob.SetProject(value, ruleName);
		}

		public void SetProject(string value, string ruleName, bool doNotification)
		{
			Logger.General().Info(this.jobID, "SetProject " + value);
			var pyJob = new PyJobActions(this.jobID);
			pyJob.SetProject(value, ruleName, doNotification);
		}
		/// <summary>
		/// Sets the subproject the same way; SubProjectName is not refreshed.
		/// </summary>
		public void SetSubproject(string value)
		{
			Logger.General().Info(this.jobID, "SetSubproject " + value);
			var pyJob = new PyJobActions(this.jobID);
			pyJob.SetSubproject(value);
		}

		public void SetSubproject(string value, string ruleName)
		{
			Logger.General().Info(this.jobID, "SetSubproject " + value);
			var pyJob = new PyJobActions(this.jobID);
			pyJob.SetSubproject(value, ruleName);
		}

		public void SetSubproject(string value, string ruleName, bool doNotification)
		{
			Logger.General().Info(this.jobID, "SetSubproject " + value);
			var pyJob = new PyJobActions(this.jobID);
			pyJob.SetSubproject(value, ruleName, doNotification);
		}

		/// <summary>
		/// The bool is logged as True or False, then passed to PyJobActions.SetTeamprintPrivate.
		/// </summary>
		public void SetTeamPrintPrivate(bool value){
			Logger.General().Info(this.jobID, "SetTeamPrintPrivate " + value.ToString());
			var pyJob = new PyJobActions(this.jobID);
			pyJob.SetTeamprintPrivate(value);
		}

		public void SetTeamPrintPrivate(bool value, string ruleName)
		{
			Logger.General().Info(this.jobID, "SetTeamPrintPrivate " + value.ToString());
			var pyJob = new PyJobActions(this.jobID);
			pyJob.SetTeamprintPrivate(value, ruleName);
		}

		public void SetTeamPrintPrivate(bool value, string ruleName, bool doNotification)
		{
			Logger.General().Info(this.jobID, "SetTeamPrintPrivate " + value.ToString());
			var pyJob = new PyJobActions(this.jobID);
			pyJob.SetTeamprintPrivate(value, ruleName,doNotification);
		}
		#endregion
		#region PoPup Tasks
		/// <summary>
		/// Takes the popup type as a string, while the stored PopupType is the ToString form of the
		/// job's enum value.
		/// </summary>
		public void SetPopupType(string value)
		{
			Logger.General().Info(this.jobID, "SetPopupType " + value);
			var pyJob = new PyJobActions(this.jobID);
			pyJob.SetPopupType(value);
		}

		public void SetPopupType(string value, string ruleName)
		{
			Logger.General().Info(this.jobID, "SetPopupType " + value);
			var pyJob = new PyJobActions(this.jobID);
			pyJob.SetPopupType(value, ruleName);
		}

		public void SetPopupType(string value, string ruleName, bool doNotification)
		{
			Logger.General().Info(this.jobID, "SetPopupType " + value);
			var pyJob = new PyJobActions(this.jobID);
			pyJob.SetPopupType(value, ruleName, doNotification);
		}
		#endregion
		#region rule check
		/// <summary>
		/// The log shows whatever ToString returns for the passed list, which may not list its
		/// items; a null list logs only the label. The boolean result comes directly from
		/// PyJobActions.
		/// </summary>
		public bool CheckSecurityGroups(IList<string> pyCheckGroups)
		{
			Logger.General().Info(this.jobID, "CheckSecurityGroups " + (pyCheckGroups == null? null : pyCheckGroups.ToString()));
			var pyJob = new PyJobActions(this.jobID);
			return pyJob.CheckSecurityGroups(pyCheckGroups);
		}
		/// <summary>
		/// Same logging and delegation as CheckSecurityGroups, against a different group check in
		/// PyJobActions.
		/// </summary>
		public bool CheckGroupsEntraId(IList<string> pyCheckGroups)
		{
			Logger.General().Info(this.jobID, "CheckGroupsEntraId " + (pyCheckGroups == null ? null : pyCheckGroups.ToString()));
			var pyJob = new PyJobActions(this.jobID);
			return pyJob.CheckGroupsEntraId(pyCheckGroups);
		}
		#endregion
		#region Properties for python
		/// <summary>
		/// Each getter writes a name=value log line on every read, so a script that reads a
		/// property repeatedly writes one line per read.
		/// </summary>
		public string JobID
		{
			get
			{
				Logger.General().Info(this.jobID, "JobID=" + this.jobID);
				return this.jobID;
			}
		}
		public string Username
		{
			get
			{
				Logger.General().Info(this.jobID, "Username=" + this.username);
				return this.username;
			}
		}

		public string Department
		{
			get
			{
				Logger.General().Info(this.jobID, "Department=" + this.department);
				return this.department;
			}
		}
		public string DocumentName
		{
			get
			{
				Logger.General().Info(this.jobID, "DocumentName=" + this.documentName);
				return this.documentName;
			}
		}
		public string QueueName
		{
			get
			{
				Logger.General().Info(this.jobID, "QueueName=" + this.queueName);
				return this.queueName;
			}
		}
		public long FileSize
		{
			get
			{
				Logger.General().Info(this.jobID, "FileSize=" + this.fileSize);
				return this.fileSize;
			}
		}
		/// <summary>
		/// Total pages already multiplied by the clamped copy count.
		/// </summary>
		public int Pages
		{
			get
			{
				Logger.General().Info(this.jobID, "Pages=" + this.pages);
				return this.pages;
			}
		}
		/// <summary>
		/// Never below 1 once GeneratePyJob has run.
		/// </summary>
		public int Copies
		{
			get
			{
				Logger.General().Info(this.jobID, "Copies=" + this.copies);
				return this.copies;
			}
		}
		public bool Color
		{
			get
			{
				Logger.General().Info(this.jobID, "Color=" + this.color);
				return this.color;
			}
		}
		public string RenderMode
		{
			get
			{
				Logger.General().Info(this.jobID, "RenderMode=" + this.renderMode);
				return this.renderMode;
			}
		}
		public string PaperFormat
		{
			get
			{
				Logger.General().Info(this.jobID, "PaperFormat=" + this.paperFormat);
				return this.paperFormat;
			}
		}
		public bool Duplex
		{
			get
			{
				Logger.General().Info(this.jobID, "Duplex=" + this.duplex);
				return this.duplex;
			}
		}
		public string DuplexMode
		{
			get
			{
				Logger.General().Info(this.jobID, "DuplexMode=" + this.duplexMode);
				return this.duplexMode;
			}
		}
		public string Client
		{
			get
			{
				Logger.General().Info(this.jobID, "Client=" + this.client);
				return this.client;
			}
		}
		public string AppName
		{
			get
			{
				Logger.General().Info(this.jobID, "AppName=" + this.appName);
				return this.appName;
			}
		}

		/// <summary>
		/// A formatted string, not a DateTime; a missing submit time reads as 0001-01-01T00:00:00.
		/// </summary>
		public string Submitted
		{
			get
			{
				Logger.General().Info(this.jobID, "Submitted=" + this.submitted);
				return this.submitted;
			}
		}

		public string ProjectName
		{
			get
			{
				Logger.General().Info(this.jobID, "ProjectName=" + this.projectName);
				return this.projectName;
			}
		}

		public string SubProjectName
		{
			get
			{
				Logger.General().Info(this.jobID, "SubProjectName=" + this.subProjectName);
				return this.subProjectName;
			}
		}

		public bool TeamprintPrivate
		{
			get
			{
				Logger.General().Info(this.jobID, "TeamprintPrivate=" + this.teamprintPrivate);
				return this.teamprintPrivate;
			}
		}
		public string PopupType
		{
			get
			{
				Logger.General().Info(this.jobID, "PopupType=" + this.popupType);
				return this.popupType;
			}
		}
		/// <summary>
		/// Formatted string in the same pattern as Submitted.
		/// </summary>
		public string Created
		{
			get
			{
				Logger.General().Info(this.jobID, "Created=" + this.created);
				return this.created;
			}
		}

		#endregion
		#region private vars
		/// <summary>
		/// These fields are assigned only in GeneratePyJob; before it runs they hold null, zero or
		/// false.
		/// </summary>
		private string jobID;
        private string username;
        private string department;
        private string documentName;
        private string queueName;
        private long fileSize;
        private int pages;
        private int copies;
        private bool color;
        private string renderMode;
        private string paperFormat;
        private bool duplex;
        private string duplexMode;
        private string client;
        private string appName;
        /// <summary>
        /// Both timestamps are stored already formatted, so scripts compare or parse them as text.
        /// </summary>
        private string submitted;
        private string projectName;
        private string subProjectName;
        private bool teamprintPrivate;
        private string popupType;
        private string created;
		#endregion
	}
}
