/*
 * Maps template tokens of the form "::name" between an enum, literal key strings and localized
 * help texts, and fills some of them with values in a text. EPlaceholder and SPlaceholder are two
 * parallel catalogues. The switches in GetPlaceholderStringFromPlaceholder and
 * GetPlaceholderFromString keep them in step. ReplaceDefaultPlaceholder scans a text with
 * FindAllPlaceholder, turns each token back into an enum value and fills only the four general
 * ones itself; every other token stays in the text until a caller fills it through Replace.
 * GetPlaceholderDescriptionFromPlaceholder builds a help line for a placeholder by formatting a
 * localized text with its key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace quaravan.Core.Misc
{
    /// <summary>
    /// Holds no mutable state: each method works only on its arguments and on constants, apart from
    /// CurrentDate and CurrentTime, which read the clock on each access.
    /// </summary>
    public static class PlaceholderReplacer
    {
        /// <summary>
        /// Every member needs a matching key in SPlaceholder and a case in
        /// GetPlaceholderStringFromPlaceholder, GetPlaceholderFromString and
        /// GetPlaceholderDescriptionFromPlaceholder; a member left out of those switches maps to
        /// null in each of them.
        /// </summary>
        public enum EPlaceholder
        {
            // General
            ProductName,
            ProductVersion,
            /// <summary>
            /// CurrentDate and CurrentTime are the only members whose keys sit in nested structs
            /// that also compute the value to insert.
            /// </summary>
            CurrentDate,
            CurrentTime,
            // User
            UsernameDefault,
            UsernameOld,
            UsernameNew,
            Aliases,
            FullnameDefault,
            Department,
            MailFrom,
            MailTo,
            MailSize,
            MailMaxSize,
            HomeDir,
            Balance,
            Limit,
            Reserved,
            Warnlimit,
            Pin,
            PasswordResetUrl,
            // Job
            JobnameDefault,
            FilenameDefault,
            DateSubmitted,
            TimeSubmitted,
            QueuenameDefault,
            QueuenameOld,
            QueuenameNew,
            QueueType,
            DevicenameDefault,
            ProjectNameDefault,
            SubProjectNameDefault,
            PopupTypeDefault,
            Pages,
            Cost,
            CurrentQuota,
            RequiredQuota,
            // Other
            MaintenanceEnd,
            InternalLink,
            ExternalLink,
            Subject,
            RuleName
        }

        /// <summary>
        /// Each key is "::" followed only by lowercase letters and underscores, which is what
        /// FindAllPlaceholder can capture after lowercasing; a key with an uppercase letter, a
        /// hyphen or a dot would never be recognized by ReplaceDefaultPlaceholder.
        /// </summary>
        public static class SPlaceholder
        {
            // System
            public const string ProductName = "::product_name";
            /// <summary>
            /// ReplaceDefaultPlaceholder inserts a literal version string for this key, not a value
            /// read at run time.
            /// </summary>
            public const string ProductVersion = "::product_version";

            // Datetime
            public struct CurrentDate
            {
                /// <summary>
                /// Declared const so it can serve as a case label in GetPlaceholderFromString,
                /// which a static property could not.
                /// </summary>
                public const string Key = "::current_date";
                /// <summary>
                /// Read from the local clock on every access, so two reads can differ; the pattern
                /// gives a two-digit day, a dot, the full month name in the current culture and a
                /// four-digit year.
                /// </summary>
                public static string Value => DateTime.Now.ToString("dd. MMMM yyyy");
            }
            public struct CurrentTime
            {
                public const string Key = "::current_time";
                /// <summary>
                /// "T" is the long time pattern of the current culture, so whether the result uses
                /// 12- or 24-hour form depends on the thread's culture.
                /// </summary>
                public static string Value => DateTime.Now.ToString("T");
            }

            // User
            public const string UsernameDefault = "::username_default";
            public const string UsernameOld = "::username_old";
            public const string UsernameNew = "::username_new";
            public const string Aliases = "::aliases";
            public const string FullnameDefault = "::fullname_default";
            public const string Department = "::department";
            public const string MailFrom = "::mail_from";
            public const string MailTo = "::mail_to";
            public const string MailSize = "::mail_size";
            public const string MailMaxSize = "::mail_max_size";
            public const string HomeDir = "::homedir";
            public const string Balance = "::balance";
            public const string Limit = "::limit";
            public const string Reserved = "::reserved";
            public const string Warnlimit = "::warnlimit";
            public const string Pin = "::pin";
            public const string PasswordResetUrl = "::password_reset_url";

            // Job
            public const string JobnameDefault = "::jobname_default";
            public const string FilenameDefault = "::filename_default";
            public const string DateSubmitted = "::date_submitted";
            public const string TimeSubmitted = "::time_submitted";
            public const string QueuenameDefault = "::queuename_default";
            public const string QueuenameOld = "::queuename_old";
            public const string QueuenameNew = "::queuename_new";
            public const string QueueType = "::queue_type";
            public const string DevicenameDefault = "::devicename_default";
            public const string ProjectNameDefault = "::projectname_default";
            public const string SubProjectNameDefault = "::subprojectname_default";
            public const string PopupTypeDefault = "::popup_type_default";
            public const string Pages = "::pages";
            public const string Cost = "::cost";
            public const string CurrentQuota = "::current_quota";
            public const string RequiredQuota = "::required_quota";

            // Other
            public const string MaintenanceEnd = "::maintenance_end";
            public const string InternalLink = "::internal_link";
            public const string ExternalLink = "::external_link";
            public const string Subject = "::subject";
            public const string RuleName = "::rule_name";
        }

        /// <summary>
        /// Lists exactly the four placeholders that ReplaceDefaultPlaceholder fills itself. A new
        /// array is built on each call, so a caller may change it without affecting later calls.
        /// </summary>
        public static EPlaceholder[] GetAllGeneralEPlaceholders()
        {
            return new EPlaceholder[] {
                EPlaceholder.ProductName,
                EPlaceholder.ProductVersion,
                EPlaceholder.CurrentDate,
                EPlaceholder.CurrentTime
            };
        }

        /// <summary>
        /// Works on its own copy of text and replaces every occurrence of a recognized general
        /// token. Example: "By ::product_name at ::current_time, ::pin" yields the matches
        /// ::product_name, ::current_time and ::pin. The first two are replaced; ::pin maps to
        /// EPlaceholder.Pin, hits no case and stays in the text for a later Replace call.
        /// </summary>
        public static string ReplaceDefaultPlaceholder(string text)
        {
            // Matches come from a lowercased copy, while the Replace calls below run on text as
            // given and are case-sensitive. So "::Product_Name" is found but left in place, and
            // only the lowercase spelling is substituted.
            FindAllPlaceholder(text).ForEach(placeholderString =>
            {
                // Tokens that are not keys, such as "::foo" or "::product_name2", give null here
                // and are skipped.
                EPlaceholder? placeholder = GetPlaceholderFromString(placeholderString);

                if (placeholder != null && placeholder.HasValue)
                {
                    // Only the four general members have cases; any other value passes through the
                    // switch without changing text.
                    switch (placeholder.Value)
                    {
                        // A token listed twice in the matches is fully replaced on its first pass,
                        // so the second Replace finds nothing and leaves text as it is.
                        case EPlaceholder.ProductName:
                            {
                                text = text.Replace(placeholderString, ApplicationInfo.Product.DisplayName);
                                break;
                            }
                        case EPlaceholder.ProductVersion:
                            {
                                text = text.Replace(placeholderString, "5.7.3");
                                break;
                            }
                        case EPlaceholder.CurrentDate:
                            {
                                // Each token reads the clock separately, so ::current_date and
                                // ::current_time in one text can come from slightly different
                                // instants.
                                text = text.Replace(placeholderString, SPlaceholder.CurrentDate.Value);
                                break;
                            }
                        case EPlaceholder.CurrentTime:
                            {
                                text = text.Replace(placeholderString, SPlaceholder.CurrentTime.Value);
                                break;
                            }
                    }
                }
            });

            // A text without any "::" token comes back unchanged. A null text makes ToLower in
            // FindAllPlaceholder throw NullReferenceException before anything is replaced.
            return text;
        }

        /// <summary>
        /// Plain ordinal, case-sensitive replacement of every occurrence of the key, with no check
        /// of token boundaries. For example, Replace(text, EPlaceholder.Pages, "3") turns
        /// "::pages_total" into "3_total". A null replacer removes the key, and an undeclared enum
        /// value gives a null key, which string.Replace rejects with ArgumentNullException.
        /// </summary>
        public static string Replace(string text, EPlaceholder placeholder, string replacer)
        {
            return text.Replace(GetPlaceholderStringFromPlaceholder(placeholder), replacer);
        }

        /// <summary>
        /// \w already covers digits, so the pattern means "::" followed by one or more letters,
        /// digits or underscores. Matching stops at the first other character, so "::pages." yields
        /// ::pages, and a bare "::" is not matched. The list is lowercase, keeps text order and may
        /// hold repeats.
        /// </summary>
        private static List<string> FindAllPlaceholder(string text)
        {
            return Regex.Matches(text.ToLower(), "::[\\d\\w]+").Cast<Match>().Select(match => match.Value).ToList();
        }

        /// <summary>
        /// Inverse of GetPlaceholderFromString; the two switches must stay in step or a key would
        /// not round-trip from enum to string and back.
        /// </summary>
        public static string GetPlaceholderStringFromPlaceholder(EPlaceholder placeholder)
        {
            switch (placeholder)
            {
                case EPlaceholder.ProductName:
                    return SPlaceholder.ProductName;
                case EPlaceholder.ProductVersion:
                    return SPlaceholder.ProductVersion;
                case EPlaceholder.CurrentDate:
                    // The date and time keys come from the Key constants of the nested structs,
                    // not from plain string fields.
                    return SPlaceholder.CurrentDate.Key;
                case EPlaceholder.CurrentTime:
                    return SPlaceholder.CurrentTime.Key;
                case EPlaceholder.UsernameDefault:
                    return SPlaceholder.UsernameDefault;
                case EPlaceholder.UsernameOld:
                    return SPlaceholder.UsernameOld;
                case EPlaceholder.UsernameNew:
                    return SPlaceholder.UsernameNew;
                case EPlaceholder.Aliases:
                    return SPlaceholder.Aliases;
                case EPlaceholder.FullnameDefault:
                    return SPlaceholder.FullnameDefault;
                case EPlaceholder.Department:
                    return SPlaceholder.Department;
                case EPlaceholder.MailFrom:
                    return SPlaceholder.MailFrom;
                case EPlaceholder.MailTo:
                    return SPlaceholder.MailTo;
                case EPlaceholder.MailSize:
                    return SPlaceholder.MailSize;
                case EPlaceholder.MailMaxSize:
                    return SPlaceholder.MailMaxSize;
                case EPlaceholder.HomeDir:
                    return SPlaceholder.HomeDir;
                case EPlaceholder.Balance:
                    return SPlaceholder.Balance;
                case EPlaceholder.Limit:
                    return SPlaceholder.Limit;
                case EPlaceholder.Reserved:
                    return SPlaceholder.Reserved;
                case EPlaceholder.Warnlimit:
                    return SPlaceholder.Warnlimit;
                case EPlaceholder.Pin:
                    return SPlaceholder.Pin;
                case EPlaceholder.PasswordResetUrl:
                    return SPlaceholder.PasswordResetUrl;
                case EPlaceholder.JobnameDefault:
                    return SPlaceholder.JobnameDefault;
                case EPlaceholder.FilenameDefault:
                    return SPlaceholder.FilenameDefault;
                case EPlaceholder.DateSubmitted:
                    return SPlaceholder.DateSubmitted;
                case EPlaceholder.TimeSubmitted:
                    return SPlaceholder.TimeSubmitted;
                case EPlaceholder.QueuenameDefault:
                    return SPlaceholder.QueuenameDefault;
                case EPlaceholder.QueuenameOld:
                    return SPlaceholder.QueuenameOld;
                case EPlaceholder.QueuenameNew:
                    return SPlaceholder.QueuenameNew;
                case EPlaceholder.QueueType:
                    return SPlaceholder.QueueType;
                case EPlaceholder.DevicenameDefault:
                    return SPlaceholder.DevicenameDefault;
                case EPlaceholder.ProjectNameDefault:
                    return SPlaceholder.ProjectNameDefault;
                case EPlaceholder.SubProjectNameDefault:
                    return SPlaceholder.SubProjectNameDefault;
                case EPlaceholder.PopupTypeDefault:
                    return SPlaceholder.PopupTypeDefault;
                case EPlaceholder.Pages:
                    return SPlaceholder.Pages;
                case EPlaceholder.Cost:
                    return SPlaceholder.Cost;
                case EPlaceholder.CurrentQuota:
                    return SPlaceholder.CurrentQuota;
                case EPlaceholder.RequiredQuota:
                    return SPlaceholder.RequiredQuota;
                case EPlaceholder.MaintenanceEnd:
                    return SPlaceholder.MaintenanceEnd;
                case EPlaceholder.InternalLink:
                    return SPlaceholder.InternalLink;
                case EPlaceholder.ExternalLink:
                    return SPlaceholder.ExternalLink;
                case EPlaceholder.Subject:
                    return SPlaceholder.Subject;
                case EPlaceholder.RuleName:
                    return SPlaceholder.RuleName;
                default:
                    // Reached only by a value not declared in EPlaceholder, for example one cast
                    // from an integer; callers passing the result to string.Replace then get
                    // ArgumentNullException.
                    return null;
            }
        }

        /// <summary>
        /// A switch on a string compares ordinally and case-sensitively, so only the exact
        /// lowercase key matches. An uppercase variant, or a longer token such as "::pages_total",
        /// gives null.
        /// </summary>
        private static EPlaceholder? GetPlaceholderFromString(string placeholderString)
        {
            switch (placeholderString)
            {
                case SPlaceholder.ProductName:
                    return EPlaceholder.ProductName;
                case SPlaceholder.ProductVersion:
                    return EPlaceholder.ProductVersion;
                case SPlaceholder.CurrentDate.Key:
                    return EPlaceholder.CurrentDate;
                case SPlaceholder.CurrentTime.Key:
                    return EPlaceholder.CurrentTime;
                case SPlaceholder.UsernameDefault:
                    return EPlaceholder.UsernameDefault;
                case SPlaceholder.UsernameOld:
                    return EPlaceholder.UsernameOld;
                case SPlaceholder.UsernameNew:
                    return EPlaceholder.UsernameNew;
                case SPlaceholder.Aliases:
                    return EPlaceholder.Aliases;
                case SPlaceholder.FullnameDefault:
                    return EPlaceholder.FullnameDefault;
                case SPlaceholder.Department:
                    return EPlaceholder.Department;
                case SPlaceholder.MailFrom:
                    return EPlaceholder.MailFrom;
                case SPlaceholder.MailTo:
                    return EPlaceholder.MailTo;
                case SPlaceholder.MailSize:
                    return EPlaceholder.MailSize;
                case SPlaceholder.MailMaxSize:
                    return EPlaceholder.MailMaxSize;
                case SPlaceholder.HomeDir:
                    return EPlaceholder.HomeDir;
                case SPlaceholder.Balance:
                    return EPlaceholder.Balance;
                case SPlaceholder.Limit:
                    return EPlaceholder.Limit;
                case SPlaceholder.Reserved:
                    return EPlaceholder.Reserved;
                case SPlaceholder.Warnlimit:
                    return EPlaceholder.Warnlimit;
                case SPlaceholder.Pin:
                    return EPlaceholder.Pin;
                case SPlaceholder.PasswordResetUrl:
                    return EPlaceholder.PasswordResetUrl;
                case SPlaceholder.JobnameDefault:
                    return EPlaceholder.JobnameDefault;
                case SPlaceholder.FilenameDefault:
                    return EPlaceholder.FilenameDefault;
                case SPlaceholder.DateSubmitted:
                    return EPlaceholder.DateSubmitted;
                case SPlaceholder.TimeSubmitted:
                    return EPlaceholder.TimeSubmitted;
                case SPlaceholder.QueuenameDefault:
                    return EPlaceholder.QueuenameDefault;
                case SPlaceholder.QueuenameOld:
                    return EPlaceholder.QueuenameOld;
                case SPlaceholder.QueuenameNew:
                    return EPlaceholder.QueuenameNew;
                case SPlaceholder.QueueType:
                    return EPlaceholder.QueueType;
                case SPlaceholder.DevicenameDefault:
                    return EPlaceholder.DevicenameDefault;
                case SPlaceholder.ProjectNameDefault:
                    return EPlaceholder.ProjectNameDefault;
                case SPlaceholder.SubProjectNameDefault:
                    return EPlaceholder.SubProjectNameDefault;
                case SPlaceholder.PopupTypeDefault:
                    return EPlaceholder.PopupTypeDefault;
                case SPlaceholder.Pages:
                    return EPlaceholder.Pages;
                case SPlaceholder.Cost:
                    return EPlaceholder.Cost;
                case SPlaceholder.CurrentQuota:
                    return EPlaceholder.CurrentQuota;
                case SPlaceholder.RequiredQuota:
                    return EPlaceholder.RequiredQuota;
                case SPlaceholder.MaintenanceEnd:
                    return EPlaceholder.MaintenanceEnd;
                case SPlaceholder.InternalLink:
                    return EPlaceholder.InternalLink;
                case SPlaceholder.ExternalLink:
                    return EPlaceholder.ExternalLink;
                case SPlaceholder.Subject:
                    return EPlaceholder.Subject;
                case SPlaceholder.RuleName:
                    return EPlaceholder.RuleName;
                default:
                    // A null result tells ReplaceDefaultPlaceholder to leave the token in the text
                    // untouched.
                    return null;
            }
        }

        /// <summary>
        /// Uses the localized text as a composite format string, with the placeholder key as
        /// argument {0}. A text such as "{0} is the product name" comes out as "::product_name is
        /// the product name". A text with any format item other than {0}, or with unbalanced
        /// braces, makes string.Format throw FormatException.
        /// </summary>
        public static string GetPlaceholderDescriptionFromPlaceholder(EPlaceholder placeholder)
        {
            // Resource keys do not always spell the enum name: HomeDir uses home_dir, Warnlimit
            // uses warn_limit, DateSubmitted and TimeSubmitted use submission_date and
            // submission_time, QueueType uses queuename_type and PopupTypeDefault uses
            // popuptype_default. A renamed key must therefore be checked against the texts
            // Text.GetText reads, not derived from the enum.
            switch (placeholder)
            {
                case EPlaceholder.ProductName:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.general.product_name"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.ProductVersion:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.general.product_version"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.CurrentDate:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.general.current_date"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.CurrentTime:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.general.current_time"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.UsernameDefault:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.user.username_default"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.UsernameOld:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.user.username_old"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.UsernameNew:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.user.username_new"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.Aliases:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.user.aliases"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.FullnameDefault:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.user.fullname_default"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.Department:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.user.department"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.MailFrom:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.user.mail_from"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.MailTo:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.user.mail_to"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.MailSize:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.user.mail_size"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.MailMaxSize:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.user.mail_max_size"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.HomeDir:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.user.home_dir"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.Balance:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.user.balance"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.Limit:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.user.limit"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.Reserved:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.user.reserved"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.Warnlimit:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.user.warn_limit"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.Pin:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.user.pin"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.PasswordResetUrl:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.user.password_reset_url"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.JobnameDefault:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.job.jobname_default"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.FilenameDefault:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.job.filename_default"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.DateSubmitted:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.job.submission_date"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.TimeSubmitted:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.job.submission_time"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.QueuenameDefault:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.job.queuename_default"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.QueuenameOld:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.job.queuename_old"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.QueuenameNew:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.job.queuename_new"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.QueueType:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.job.queuename_type"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.DevicenameDefault:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.job.devicename_default"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.ProjectNameDefault:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.job.projectname_default"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.SubProjectNameDefault:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.job.subprojectname_default"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.PopupTypeDefault:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.job.popuptype_default"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.Pages:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.job.pages"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.Cost:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.job.cost"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.CurrentQuota:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.job.current_quota"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.RequiredQuota:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.job.required_quota"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.MaintenanceEnd:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.other.maintenance_end"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.InternalLink:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.other.internal_link"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.ExternalLink:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.other.external_link"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.Subject:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.other.subject"), GetPlaceholderStringFromPlaceholder(placeholder));
                case EPlaceholder.RuleName:
                    return string.Format(quaravan.Core.Misc.Text.GetText("placeholder.description.other.rule_name"), GetPlaceholderStringFromPlaceholder(placeholder));
                default:
                    // Like the key lookup, this is reached only by an undeclared enum value, and
                    // the caller then receives null instead of a text.
                    return null;
            }
        }
    }
}
