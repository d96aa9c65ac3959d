/*
 * Imports projects and subprojects from a delimited text file on a background thread. StartImport
 * claims the static running flag under a lock and passes its arguments to StartImportThread as an
 * object array. The thread reads the file, and if the first line is a drop marker it first deletes
 * all projects. It then turns each line into a global project, or into one added to a named user,
 * through UpdateProject, which uses GetTextAndDescription to split names from bracketed
 * descriptions. Progress, cancel and finish state live in static properties, so all instances
 * share a single running import.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using quaravan.Core.Misc;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.ToolBox.Cloud;
using static quaravan.Core.DB.DataBase;

namespace quaravan.Core.Util
{
    internal sealed class CsvImportProject
    {
        #region Properties

        /// <summary>
        /// Number of data lines to process, set once the file is read; a leading drop marker line
        /// is not counted.
        /// </summary>
        public static int TotalLines { get; private set; }

        /// <summary>
        /// Counts lines that reached the end of the loop, including lines whose user was not found;
        /// reset to zero when each run starts.
        /// </summary>
        public static int ProcessedLines { get; private set; }

        /// <summary>
        /// Set under runLock in StartImport and cleared only in the thread's finally block, so it
        /// stays true from acceptance until the thread ends.
        /// </summary>
        public static bool IsRunning { get; private set; }

        /// <summary>
        /// Stays DateTime.MinValue while running, after a cancel or when the file is missing; set
        /// to the current time when the line loop ends or an exception stops it.
        /// </summary>
        public static DateTime Finished { get; internal set; }

        /// <summary>
        /// Polled before each line; the thread resets it to false when a run starts.
        /// </summary>
        public static bool Cancel { get; internal set; }

        /// <summary>
        /// Guards only the check-and-set of IsRunning, so two concurrent StartImport calls cannot
        /// both start a thread.
        /// </summary>
        private static readonly object runLock = new object();

        #endregion

        #region Methods

        /// <summary>
        /// Returns false without starting anything if an import is already running. Otherwise it
        /// returns true at once while the work continues on a new thread, so the outcome is visible
        /// only through the static properties and the logs.
        /// </summary>
        public bool StartImport(string importFile, Separator separator, DescriptionSeparator descSeparator, string execUser, bool startedFromSchedules)
        {
            lock (runLock)
            {
                if (IsRunning)
                {
                    //Already running
                    return false;
                }
                IsRunning = true;
            }

            // The element order must match the casts at the top of StartImportThread.
            object[] param = new object[5];
            param[0] = importFile;
            param[1] = separator;
            param[2] = descSeparator;
            param[3] = execUser;
            param[4] = startedFromSchedules;

            Thread thread = new Thread(new ParameterizedThreadStart(StartImportThread));
            thread.Name = SmallBusiness.GetNameForThread("StartImport");
            thread.Start(param);

            return true;
        }

        /// <summary>
        /// The outer try ensures the finally block clears IsRunning on every exit, including the
        /// early returns for a missing file or a cancel.
        /// </summary>
        void StartImportThread(object o)
        {
            try
            {
                Cancel = false;
                IsRunning = true;
                ProcessedLines = 0;
                TotalLines = 0;
                Finished = DateTime.MinValue;

                // The tick count tags every log message of this run, so the messages of one import
                // can be grouped.
                long timestamp = DateTime.Now.Ticks;
                Logger.Management().Info("Project import started. @" + timestamp);

                object[] p = (object[])o;
                string importFile = (string)p[0];
                Separator separator = (Separator)p[1];
                DescriptionSeparator descSeparator = (DescriptionSeparator)p[2];
                string execUser = (string)p[3];
                bool startedFromSchedules = (bool)p[4];

                if (startedFromSchedules)
                {
                    EventLogger.Info("schedules.task.project_import.started");
                }

                // A missing file ends the run without setting Finished, which stays
                // DateTime.MinValue.
                if (!File.Exists(importFile))
                {
                    Logger.Management().Info("Project import skipped - import file was not found");
                    return;
                }

                try
                {
                    string[] lines = File.ReadAllLines(importFile);
                    // A first line starting with !DROP_TABLE clears the project id from users for
                    // every user project and deletes all projects before importing. The marker
                    // line is then removed, so TotalLines counts only data lines.
                    if ( lines.Length > 0 && lines[0].StartsWith( "!DROP_TABLE") )
                    {
                        foreach (IProject userProject in ProjectFactory.GetAllUserProjects())
                        {
                            UserFactory.ClearProjectId("CsvImportProject->!DROP_TABLE", userProject);
                        }

                        ProjectFactory.DeleteAll();

                        // skip first line
                        lines = lines.Skip(1).ToArray();

                        if (startedFromSchedules)
                        {
                            EventLogger.Info("schedules.task.project_import.drop_table");
                        }
                    }

                    TotalLines = lines.Length;

                    Logger.Management().Info("Project import found " + TotalLines + " lines. @" + timestamp);
                    if (startedFromSchedules)
                    {
                        EventLogger.Info("schedules.task.project_import.found_records", new string[] { TotalLines.ToString() });
                    }

                    // Any separator other than Semicolon or Tab, including Comma, falls back to a
                    // comma.
                    string delimiter;
                    switch (separator)
                    {
                        case Separator.Semicolon:
                            delimiter = ";";
                            break;
                        case Separator.Tab:
                            delimiter = "\t";
                            break;
                        default:
                            delimiter = ",";
                            break;
                    }

                    int index = 0;

                    // walk lines of import file
                    foreach (string line in lines)
                    {
                        // A cancel returns before the current line is counted, with index holding
                        // the number of lines already started. Finished is left at
                        // DateTime.MinValue and the done messages are skipped.
                        if (Cancel == true)
                        {
                            Finished = DateTime.MinValue;
                            EventLogger.Error("event.csv_project_import.canceled", new string[] { index.ToString() });
                            return;
                        }

                        index++;

                        string projectString = string.Empty;
                        string subprojectString = string.Empty;
                        string username = string.Empty;

                        // Example with a semicolon delimiter: "Web;Frontend;alice" gives three
                        // fields, so the project goes to alice. "Web;Frontend" or "Web" give fewer
                        // fields and make a global project. Fields after the third are ignored.
                        string[] splitedLine = line.Split(new string[] { delimiter }, StringSplitOptions.None);

                        bool global = true;
                        if (splitedLine.Length >= 3)
                        {
                            global = false;
                        }

                        projectString = splitedLine[0];

                        if (splitedLine.Length >= 2)
                        {
                            subprojectString = splitedLine[1];
                        }

                        if (global)
                        {
                            UpdateProject(projectString, subprojectString, descSeparator, global, execUser);
                        }
                        else
                        {
                            username = splitedLine[2];

                            // A user who is not found only produces an error; the project is not
                            // touched for that line, yet the line still counts as processed.
                            IUser user = UserFactory.FindByNameOrAliasOrUpn(username, true);
                            if (user == null)
                            {
                                Logger.Management().Error("Can't import project " + projectString + " for username " + username + " because user does not exist in DataBase");
                                if (startedFromSchedules)
                                {
                                    EventLogger.Error("schedules.task.project_import.error_user", new string[] { projectString, username });
                                }
                            }
                            else
                            {
                                // The project is created or updated as non-global before it is
                                // added to the user's project settings.
                                IProject project = UpdateProject(projectString, subprojectString, descSeparator, global, execUser);

                                user.ProjectSettings.AddProjects(new List<IProject>() { project });
                            }
                        }

                        ProcessedLines++;

                        // Log every 100 lines
                        if (ProcessedLines % 100 == 0)
                        {
                            Logger.Management().Info("Project import " + ProcessedLines + " lines processed. @" + timestamp);
                        }

                        // Scheduled runs also write an event log entry every 1000 processed lines.
                        if (ProcessedLines % 1000 == 0)
                        {
                            if (startedFromSchedules)
                            {
                                EventLogger.Info("schedules.task.project_import.processed", new string[] { ProcessedLines.ToString() });
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception inside the loop stops the remaining lines but still falls
                    // through to set Finished and to log completion with the count reached so far.
                    Logger.System().Error(e);
                    if(startedFromSchedules)
                    {
                        EventLogger.Error("schedules.task.project_import.exception", new string[] { e.ToString() });
                    }
                }

                Finished = DateTime.Now;
                Logger.Management().Info("Project import done. " + ProcessedLines + " lines processed. @" + timestamp);

                if(startedFromSchedules)
                {
                    EventLogger.Info("schedules.task.project_import.done", new string[] { ProcessedLines.ToString() });
                }
            }
            catch (Exception e)
            {
                // Catches failures outside the inner block, such as an argument array that does
                // not match the expected casts.
                EventLogger.Error("event.csv_import.exception", new string[] { e.Message });
                Logger.System().Error("e2=" + e);
            }
            finally
            {
                IsRunning = false;
            }
        }

        /// <summary>
        /// Looks up the project by name and, if it is absent, creates it with the given description
        /// and global flag. An existing project gets its description overwritten, with an empty one
        /// when the field had no brackets, and its global flag replaced.
        /// </summary>
        IProject UpdateProject(string projectString, string subprojectString, DescriptionSeparator descSeparator, bool global, string execUser)
        {
            string[] st = GetTextAndDescription(projectString, descSeparator);
            string nameProject = st[0];
            string descriptionProject = st[1];

            string[] sb = GetTextAndDescription(subprojectString, descSeparator);
            string nameSubproject = sb[0];
            string descriptionSubproject = sb[1];

            IProject project = ProjectFactory.FindByName(nameProject, true);
            if (project == null)
            {
                project = ProjectFactory.Create(nameProject, descriptionProject, global);
            }
            else
            {
                project.Description = descriptionProject;

                // When an existing non-global project becomes global, ClearProjectId is called
                // with execUser before the flag changes.
                if (global && !project.Global)
                {
                    UserFactory.ClearProjectId(execUser, project);
                }

                project.Global = global;
            }

            // An empty subproject field leaves the existing subprojects untouched.
            if (string.IsNullOrEmpty(nameSubproject) == false)
            {
                // remove existing subproject because we want to update the description if it exists
                project.RemoveSubproject(nameSubproject);

                project.AddSubproject(nameSubproject, descriptionSubproject);
            }

            return project;
        }

        /// <summary>
        /// Returns a two-element array of name and description. With RoundBrackets, "Web (Main
        /// site)" gives "Web" and "Main site". The first opening and last closing bracket are used,
        /// so "A (x) (y)" gives "A" and "x) (y".
        /// </summary>
        string[] GetTextAndDescription(string s, DescriptionSeparator descSeparator)
        {
            string text = string.Empty;
            string description = string.Empty;

            string leftSeparator = string.Empty;
            string rightSeparator = string.Empty;
            switch (descSeparator)
            {
                case DescriptionSeparator.RoundBrackets:
                    leftSeparator = "(";
                    rightSeparator = ")";
                    break;

                case DescriptionSeparator.SquareBrackets:
                    leftSeparator = "[";
                    rightSeparator = "]";
                    break;

                case DescriptionSeparator.CurlyBrackets:
                    leftSeparator = "{";
                    rightSeparator = "}";
                    break;
            }

            int start = s.IndexOf(leftSeparator);
            int end = s.LastIndexOf(rightSeparator);
            // The start < end test rejects a closing bracket placed before the opening one. In
            // that case, or when a bracket is missing, the whole string, untrimmed, becomes the
            // name and the description stays empty.
            if (start >= 0 && end >= 0 && start < end)
            {
                text = s.Substring(0, start).Trim();
                description = s.Substring(start + 1, end - (start + 1)).Trim();
            }
            else
            {
                text = s;
            }

            return new string[] { text, description };
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Bracket pair that encloses an optional description after a project or subproject name.
        /// </summary>
        public enum DescriptionSeparator
        {
            RoundBrackets,
            SquareBrackets,
            CurlyBrackets
        }

        /// <summary>
        /// Column delimiter of the import file.
        /// </summary>
        public enum Separator
        {
            Comma,
            Semicolon,
            Tab
        }

        #endregion
    }
}
