/*
 * Creates or updates users from a delimited text file on a background thread. StartImport claims
 * the static running flag under a lock and passes its arguments as an object array to
 * StartImportThread. The thread reads each line into up to ten positional columns and applies
 * every non-empty column to the user found by name, or to a newly created internal-login user.
 * When check is true, a PIN, alias, card number or mail address already held by another user is
 * reported and not assigned; otherwise it is assigned anyway. Progress, cancel and finish state
 * are static and shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using quaravan.Core.Misc;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.ToolBox.Cloud;
using static quaravan.Core.DB.DataBase;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Util
{
    internal sealed class CsvImportUser
    {
        #region Properties

        public static int TotalLines { get; private set; }

        /// <summary>
        /// Counts lines that reached the end of the loop; lines skipped for an empty name are not
        /// counted, so it can end below TotalLines.
        /// </summary>
        public static int ProcessedLines { get; private set; }

        /// <summary>
        /// Set under runLock by StartImport and cleared only in the finally block of
        /// StartImportThread.
        /// </summary>
        public static bool IsRunning { get; private set; }

        /// <summary>
        /// Stays DateTime.MinValue after a cancel or a missing file; otherwise it is set when the
        /// loop ends or an exception stops it.
        /// </summary>
        public static DateTime Finished { get; internal set; }

        /// <summary>
        /// Checked before each line and reset to false when a run starts.
        /// </summary>
        public static bool Cancel { get; internal set; }

        /// <summary>
        /// Guards only the check-and-set of IsRunning, so concurrent calls cannot start two
        /// threads.
        /// </summary>
        private static readonly object runLock = new object();

        #endregion

        #region Methods

        /// <summary>
        /// The check argument selects whether identifiers already owned by another user are
        /// rejected. Returns false if an import is running, otherwise true once the thread is
        /// started; the results are visible only through the static properties and the event log.
        /// </summary>
        public bool StartImport(string importFile, Separator separator, bool check, string execUser)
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

            // The element order must match the casts in StartImportThread.
            object[] param = new object[4];
            param[0] = importFile;
            param[1] = separator;
            param[2] = check;
            param[3] = execUser;

            Thread thread = new Thread(new ParameterizedThreadStart(StartImportThread));
            thread.Name = SmallBusiness.GetNameForThread("StartImport");
            thread.Start(param);

            return true;
        }

        /// <summary>
        /// The outer finally clears IsRunning on every exit, including the returns for a missing
        /// file or a cancel.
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

                long timestamp = DateTime.Now.Ticks;
                Logger.Management().Info("User import started. @" + timestamp);

                object[] p = (object[])o;
                string importFile = (string)p[0];
                Separator separator = (Separator)p[1];
                bool check = (bool)p[2];
                string execUser = (string)p[3];

                // A missing file ends the run without setting Finished.
                if (!File.Exists(importFile))
                {
                    Logger.Management().Info("User import skipped - import file was not found");
                    return;
                }

                try
                {
                    // Every line, including the first, is treated as a data line.
                    string[] lines = File.ReadAllLines(importFile);
                    TotalLines = lines.Length;

                    Logger.Management().Info("User import found " + TotalLines + " lines. @" + timestamp);

                    // Any separator other than Semicolon or Tab falls back to a comma.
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
                        // A cancel returns before the current line is processed, with index
                        // holding the number of lines already started. Finished stays
                        // DateTime.MinValue and the done message is skipped.
                        if (Cancel == true)
                        {
                            Finished = DateTime.MinValue;
                            EventLogger.Error("event.csv_import.canceled", new string[] { index.ToString() });
                            return;
                        }

                        index++;

                        // Columns missing from a short line stay null, and present but empty
                        // columns are empty strings. Both are skipped below, so they leave the
                        // user's existing values unchanged.
                        string name = null, fullname = null, password = null, pin = null, alias = null, cardNumber = null, mail = null;
                        string department = null, homeDirectory = null, accType = null;

                        // Example with a semicolon delimiter: "bob;Bob Smith;;1234" sets name and
                        // full name, leaves the password empty and gives pin "1234". Columns after
                        // the tenth are ignored.
                        string[] splitedLine = line.Split(new string[] { delimiter }, StringSplitOptions.None);
                        if (splitedLine.Length >= 1)
                            name = splitedLine[0];
                        if (splitedLine.Length >= 2)
                            fullname = splitedLine[1];
                        if (splitedLine.Length >= 3)
                            password = splitedLine[2];
                        if (splitedLine.Length >= 4)
                            pin = splitedLine[3];
                        if (splitedLine.Length >= 5)
                            alias = splitedLine[4];
                        if (splitedLine.Length >= 6)
                            cardNumber = splitedLine[5];
                        if (splitedLine.Length >= 7)
                            mail = splitedLine[6];
                        if (splitedLine.Length >= 8)
                            department = splitedLine[7];
                        if (splitedLine.Length >= 9)
                            homeDirectory = splitedLine[8];
                        if (splitedLine.Length >= 10)
                            accType = splitedLine[9];

                        // the password column is never written to the event log
                        string logLine = line;
                        // Example: "bob;Bob;secret;1234" appears in error messages as
                        // "bob;Bob;***;1234". Masking a clone leaves splitedLine unchanged.
                        if (string.IsNullOrEmpty(password) == false)
                        {
                            string[] maskedLine = (string[])splitedLine.Clone();
                            maskedLine[2] = "***";
                            logLine = string.Join(delimiter, maskedLine);
                        }

                        // A line without a name is reported and skipped before ProcessedLines is
                        // incremented.
                        if (string.IsNullOrEmpty(name))
                        {
                            EventLogger.Error("event.csv_import.no_username", new string[] { index + " (" + logLine + ")" });
                            continue;
                        }

                        // A user who is not found is created with the import creator type and
                        // internal login, so the password column below can apply to it.
                        IUser user = UserFactory.FindByName(name, true);
                        if (user == null)
                        {
                            user = UserFactory.Create(name, UserCreatorType.IMPORT);
                            user.Login.Type = LoginType.Internal;
                        }

                        if (string.IsNullOrEmpty(fullname) == false)
                        {
                            user.Fullname = fullname;
                        }

                        if (string.IsNullOrEmpty(password) == false)
                        {
                            // Passwords are set only for internal logins; an existing user with
                            // any other login type gets an error logged instead, and the login
                            // stays as it was.
                            if (user.Login.Type == LoginType.Internal)
                            {
                                user.Login.Password = password;
                            }
                            else
                            {
                                EventLogger.Error("event.csv_import.error_password", new string[] { index + " (" + logLine + ")" });
                            }
                        }

                        int i;
                        if (string.IsNullOrEmpty(pin) == false)
                        {
                            // The PIN must parse as an int. "0042" passes and is stored as the
                            // original text, while "12a" or a value beyond the int range is
                            // reported as not numeric.
                            if (int.TryParse(pin, out i))
                            {
                                // Check whether the PIN already belongs to this user
                                bool isOwn = false;
                                IUser checker = UserFactory.FindByPin(pin);
                                // Ownership is decided by comparing object ids as strings; if the
                                // PIN already belongs to this user, nothing changes.
                                if (checker != null && checker.Oid.ToString() == user.Oid.ToString())
                                {
                                    isOwn = true;
                                }

                                if (isOwn == false)
                                {
                                    // With check set, a PIN held by another user is reported with
                                    // that user's name and not assigned; without check, it is
                                    // assigned even if another user holds it.
                                    if (check == true)
                                    {
                                        if (checker != null)
                                        {
                                            EventLogger.Error("event.csv_import.pin_already_used",
                                                    new string[] { pin, checker.Name, index + " (" + logLine + ")" });
                                        }
                                        else
                                        {
                                            user.Pin = pin;
                                        }
                                    }
                                    else
                                    {
                                        user.Pin = pin;
                                    }
                                }
                            }
                            else
                            {
                                EventLogger.Error("event.csv_import.pin_not_numeric", new string[] { pin, index + " (" + logLine + ")" });
                            }
                        }

                        if (string.IsNullOrEmpty(alias) == false)
                        {
                            // Check whether the Alias already belongs to this user
                            IUser checker = UserFactory.FindByAlias(alias, true);
                            bool isOwn = false;
                            if (checker != null && checker.Oid.ToString() == user.Oid.ToString())
                            {
                                isOwn = true;
                            }

                            if (isOwn == false)
                            {
                                // Same rule as for the PIN: with check set, an alias found on
                                // another user is reported and not added; otherwise it is added.
                                if (check == true)
                                {
                                    if (checker != null)
                                    {
                                        EventLogger.Error("event.csv_import.alias_already_used",
                                                new string[] { alias, checker.Name, index + " (" + logLine + ")" });
                                    }
                                    else
                                    {
                                        user.AddAlias(alias);
                                    }
                                }
                                else
                                {
                                    user.AddAlias(alias);
                                }
                            }
                        }

                        if (string.IsNullOrEmpty(cardNumber) == false)
                        {
                            // Check whether the Card already belongs to this user
                            IUser checker = UserFactory.FindByCardNumber(cardNumber);
                            bool isOwn = false;
                            if (checker != null && checker.Oid.ToString() == user.Oid.ToString())
                            {
                                isOwn = true;
                            }

                            if (isOwn == false)
                            {
                                // With check set, a card number held by another user is reported
                                // and not added; without check, it is added regardless.
                                if (check == true)
                                {
                                    if (checker != null)
                                    {
                                        EventLogger.Error("event.csv_import.card_already_used",
                                                new string[] { cardNumber, checker.Name, index + " (" + logLine + ")" });
                                    }
                                    else
                                    {
                                        user.AddCardNumber(cardNumber);
                                    }
                                }
                                else
                                {
                                    user.AddCardNumber(cardNumber);
                                }
                            }
                        }

                        if (string.IsNullOrEmpty(mail) == false)
                        {
                            // Check whether the mail already belongs to this user
                            IUser checker = UserFactory.FindByMailAddress(mail);
                            bool isOwn = false;
                            if (checker != null && checker.Oid.ToString() == user.Oid.ToString())
                            {
                                isOwn = true;
                            }

                            if (isOwn == false)
                            {
                                // With check set, a mail address found on another user is reported
                                // and not added; without check, it is added regardless.
                                if (check == true)
                                {
                                    if (checker != null)
                                    {
                                        EventLogger.Error("event.csv_import.mail_already_used",
                                                new string[] { mail, checker.Name, index + " (" + logLine + ")" });
                                    }
                                    else
                                    {
                                        user.AddEmails(new List<string>() { mail });
                                    }
                                }
                                else
                                {
                                    user.AddEmails(new List<string>() { mail });
                                }
                            }
                        }

                        if (string.IsNullOrEmpty(department) == false)
                        {
                            IDepartment departmentObject = DepartmentFactory.FindByName(department, true);
                            if (departmentObject == null)
                            {
                                // If department doesn't exist then create it
                                departmentObject = DepartmentFactory.Create(department, DepartmentType.Internal, "CSV Import");
                            }

                            // The user is assigned to the department that was found or just
                            // created.
                            user.SetDepartment(departmentObject);
                        }

                        if (string.IsNullOrEmpty(homeDirectory) == false)
                        {
                            // A non-empty home directory column replaces the user's current value.
                            user.HomeDirectory = homeDirectory;
                        }

                        if (string.IsNullOrEmpty(accType) == false)
                        {
                            // UserAccType.None is the fallback passed for text that does not
                            // parse.
                            user.AccountingType = EnumUtil.Parse<UserAccType>(accType, UserAccType.None);
                        }

                        // Only lines with a name reach this point, after each non-empty column has
                        // been applied or reported.
                        ProcessedLines++;

                        // Log every 100 lines
                        if (ProcessedLines % 100 == 0)
                        {
                                Logger.Management().Info("User import " + ProcessedLines + " lines processed. @" + timestamp);
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception stops the remaining lines; the message goes to the event log
                    // and Finished is still set below.
                    EventLogger.Error("event.csv_import.exception", new string[] { e.Message });
                    Logger.System().Error(e);
                }

                Finished = DateTime.Now;
                Logger.Management().Info("User import done. " + ProcessedLines + " lines processed. @" + timestamp);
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

        #endregion

        #region Nested Types

        /// <summary>
        /// Column delimiter of the import file, kept separate from the project import's enum of the
        /// same name.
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
