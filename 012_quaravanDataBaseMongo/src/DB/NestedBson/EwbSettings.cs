/*
 * Exposes a nested BSON document of settings as typed properties. Each property is stored under
 * one BaseKeys name and has a fallback for when the key is missing. The sort order is stored as
 * its enum member name and parsed back with DateTimeDesc as the default. WorkflowDeleteOnLogout
 * and WorkflowCancelRunning are coupled: cancelling running workflows requires deletion on logout,
 * and their setters keep the two stored flags consistent. DirectlyToJoblist is left to subclasses.
 */
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;

namespace quaravan.DataBase.Mongo.DB.NestedBson
{

    internal abstract class EwbSettings : DBBson.DBNestedBson, IEwbSettings
    {
        internal struct BaseKeys
        {
            internal const string JOBLIST_SORT = "joblist_sort";
            internal const string WORKFLOW_DELETE_ON_LOGOUT = "workflow_delete_on_logout";
            internal const string WORKFLOW_CANCEL_RUNNING = "workflow_cancel_running";
            internal const string WORKFLOW_DELETE_ON_ERROR = "workflow_delete_on_error";
            internal const string WORKFLOW_ERROR_TIMEOUT = "workflow_error_timeout";
            internal const string QUICK_PRINT = "quick_print";
            internal const string QUICK_PRINT_NOTIFY = "quick_print_notify";
            internal const string KEEP_JOB_AFTER_PRINTING_DEFAULT = "keep_job_after_printing_default";
            internal const string KEEP_JOB_AFTER_PRINTING_USER_EDITABLE = "keep_job_after_printing_user_editable";
            internal const string SHOW_PRINT_AND_KEEP_BUTTON = "show_print_and_keep_button";
        }

        internal EwbSettings(DBBson parent, string bsonKey) : base(parent, bsonKey) { }

        /// <summary>
        /// Stored as the enum member name. The parse default DateTimeDesc is what a document
        /// without this key reports.
        /// </summary>
        public EwbJoblistSort JoblistSort { get { return EnumUtil.Parse<EwbJoblistSort>(this.GetAsString(BaseKeys.JOBLIST_SORT), EwbJoblistSort.DateTimeDesc); } set { this.SetString(BaseKeys.JOBLIST_SORT, value.ToString()); } }
        /// <summary>
        /// Turning deletion on logout off first clears WorkflowCancelRunning, because that option
        /// depends on it. Turning it on leaves the cancel flag as stored.
        /// </summary>
        public bool WorkflowDeleteOnLogout { get { return this.GetAsBool(BaseKeys.WORKFLOW_DELETE_ON_LOGOUT, false); } set { if (!value) WorkflowCancelRunning = false; this.SetBool(BaseKeys.WORKFLOW_DELETE_ON_LOGOUT, value); } }
        /// <summary>
        /// The getter is true only when both flags are set, so a stored cancel flag is ignored
        /// while deletion on logout is off. Example: setting this to true first calls the other
        /// setter with true, then stores true here. Setting WorkflowDeleteOnLogout to false
        /// afterwards stores false here first and then false for itself.
        /// </summary>
        public bool WorkflowCancelRunning { get { return WorkflowDeleteOnLogout && this.GetAsBool(BaseKeys.WORKFLOW_CANCEL_RUNNING, false); } set { if (value) WorkflowDeleteOnLogout = true; this.SetBool(BaseKeys.WORKFLOW_CANCEL_RUNNING, value); } }
        public bool WorkflowDeleteOnError { get { return this.GetAsBool(BaseKeys.WORKFLOW_DELETE_ON_ERROR, false); } set { this.SetBool(BaseKeys.WORKFLOW_DELETE_ON_ERROR, value); } }
        /// <summary>
        /// Reads 120 when the key is absent.
        /// </summary>
        public int WorkflowErrorTimeout { get { return this.GetAsInt(BaseKeys.WORKFLOW_ERROR_TIMEOUT, 120); } set { this.SetInt(BaseKeys.WORKFLOW_ERROR_TIMEOUT, value); } }
        public bool QuickPrint { get { return this.GetAsBool(BaseKeys.QUICK_PRINT, false); } set { this.SetBool(BaseKeys.QUICK_PRINT, value); } }
        public bool QuickPrintNotify { get { return this.GetAsBool(BaseKeys.QUICK_PRINT_NOTIFY, false); } set { this.SetBool(BaseKeys.QUICK_PRINT_NOTIFY, value); } }
        public bool KeepJobsAfterPrintingDefault { get { return this.GetAsBool(BaseKeys.KEEP_JOB_AFTER_PRINTING_DEFAULT, false); } set { this.SetBool(BaseKeys.KEEP_JOB_AFTER_PRINTING_DEFAULT, value); } }
        /// <summary>
        /// Unlike the other flags here, this one defaults to true when the key is absent.
        /// </summary>
        public bool KeepJobsAfterPrintingUserEditable { get { return this.GetAsBool(BaseKeys.KEEP_JOB_AFTER_PRINTING_USER_EDITABLE, true); } set { this.SetBool(BaseKeys.KEEP_JOB_AFTER_PRINTING_USER_EDITABLE, value); } }
        public bool ShowPrintAndKeepButton { get { return this.GetAsBool(BaseKeys.SHOW_PRINT_AND_KEEP_BUTTON, false); } set { this.SetBool(BaseKeys.SHOW_PRINT_AND_KEEP_BUTTON, value); } }
        public abstract bool DirectlyToJoblist { get; set; }
    }
}
