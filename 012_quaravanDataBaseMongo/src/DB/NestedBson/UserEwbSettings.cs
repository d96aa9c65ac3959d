/*
 * Gives typed access to settings held in a nested BSON document. Each property reads its key with
 * a fixed default and writes it back through the base class's setters. The two workflow delete and
 * cancel flags are kept consistent by their setters and getter, and DirectlyToJoblist is left to
 * derived classes.
 */
using quaravan.ToolBox.Misc;

namespace quaravan.DataBase.Mongo.DB.NestedBson
{
    internal abstract class UserEwbSettings : DBBson.DBNestedBson, quaravan.Core.DB.IUserEwbSettings
    {
        /// <summary>
        /// These are the field names in the nested document; renaming one means values stored under
        /// the old name are no longer read.
        /// </summary>
        internal struct BaseKeys
        {
            internal const string JOBLIST_SORT              = "joblist_sort";
            internal const string WORKFLOW_DELETE_ON_LOGOUT = "workflow_delete_on_logout";
            internal const string WORKFLOW_CANCEL_RUNNING   = "workflow_cancel_running";
            internal const string WORKFLOW_DELETE_ON_ERROR  = "workflow_delete_on_error";
            internal const string WORKFLOW_ERROR_TIMEOUT    = "workflow_error_timeout";
            internal const string QUICK_PRINT               = "quick_print";
            internal const string QUICK_PRINT_NOTIFY        = "quick_print_notify";

            internal const string KEEP_JOB_AFTER_PRINTING_DEFAULT
                                                            = "keep_job_after_printing_default";
            internal const string KEEP_JOB_AFTER_PRINTING_USER_EDITABLE
                                                            = "keep_job_after_printing_user_editable";
            internal const string SHOW_PRINT_AND_KEEP_BUTTON
                                                            = "show_print_and_keep_button";
        }


        internal UserEwbSettings(DBBson parent, string bsonKey) : base(parent, bsonKey)
        {
        }

        public EwbJoblistSort JoblistSort
        {
            // DateTimeDesc is passed to EnumUtil.Parse as the default value.
            get { return EnumUtil.Parse<EwbJoblistSort>(GetAsString(BaseKeys.JOBLIST_SORT), EwbJoblistSort.DateTimeDesc); }
            set { SetString(BaseKeys.JOBLIST_SORT, value.ToString()); }
        }

        public bool WorkflowDeleteOnLogout
        {
            get { return GetAsBool(BaseKeys.WORKFLOW_DELETE_ON_LOGOUT, false); }
            // Turning delete-on-logout off first turns WorkflowCancelRunning off. That setter only
            // calls back when given true, so the two setters cannot recurse into each other.
            set
            {
                if (value == false)
                    WorkflowCancelRunning = false;
                SetBool(BaseKeys.WORKFLOW_DELETE_ON_LOGOUT, value);
            }
        }

        public bool WorkflowCancelRunning
        {
            // Cancel-running reads true only when delete-on-logout is also true; e.g. stored
            // cancel=true with delete=false reads as false.
            get { return WorkflowDeleteOnLogout && GetAsBool(BaseKeys.WORKFLOW_CANCEL_RUNNING, false); }
            // Setting true first forces WorkflowDeleteOnLogout on, and that setter does nothing
            // further for true. Setting false leaves delete-on-logout as it is.
            set { if (value == true) WorkflowDeleteOnLogout = true; SetBool(BaseKeys.WORKFLOW_CANCEL_RUNNING, value); }
        }

        public bool WorkflowDeleteOnError
        {
            get { return GetAsBool(BaseKeys.WORKFLOW_DELETE_ON_ERROR, false); }
            set { SetBool(BaseKeys.WORKFLOW_DELETE_ON_ERROR, value); }
        }

        public int WorkflowErrorTimeout
        {
            // 120 is passed to GetAsInt as the default value.
            get { return GetAsInt(BaseKeys.WORKFLOW_ERROR_TIMEOUT, 120); }
            set { SetInt(BaseKeys.WORKFLOW_ERROR_TIMEOUT, value); }
        }

        public bool QuickPrint
        {
            get { return GetAsBool(BaseKeys.QUICK_PRINT, false); }
            set { SetBool(BaseKeys.QUICK_PRINT, value); }
        }

        public bool QuickPrintNotify
        {
            get { return GetAsBool(BaseKeys.QUICK_PRINT_NOTIFY, false); }
            set { SetBool(BaseKeys.QUICK_PRINT_NOTIFY, value); }
        }

        public bool KeepJobsAfterPrintingDefault
        {
            get { return GetAsBool(BaseKeys.KEEP_JOB_AFTER_PRINTING_DEFAULT, false); }
            set { SetBool(BaseKeys.KEEP_JOB_AFTER_PRINTING_DEFAULT, value); }
        }

        public bool KeepJobsAfterPrintingUserEditable
        {
            // Unlike the other flags here, this one defaults to true.
            get { return GetAsBool(BaseKeys.KEEP_JOB_AFTER_PRINTING_USER_EDITABLE, true); }
            set { SetBool(BaseKeys.KEEP_JOB_AFTER_PRINTING_USER_EDITABLE, value); }
        }

        public bool ShowPrintAndKeepButton
        {
            get { return GetAsBool(BaseKeys.SHOW_PRINT_AND_KEEP_BUTTON, false); }
            set { SetBool(BaseKeys.SHOW_PRINT_AND_KEEP_BUTTON, value); }
        }

        /// <summary>
        /// No storage is defined here; each derived class supplies its own getter and setter.
        /// </summary>
        public abstract bool DirectlyToJoblist { get; set; }
    }
}
