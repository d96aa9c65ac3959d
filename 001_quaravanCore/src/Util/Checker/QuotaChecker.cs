/*
 * Checks and deducts page-based quotas for printing, copying, scanning and faxing at three levels:
 * the user, the device and the user's department. The pre-release checks first turn a job list or
 * a single job into weighted page counts using SumUpCosts or the same pages × weight × copies
 * formula. They then compare those counts with each level's configured limit and return which
 * level ran out, with a localized message. HasUserEnoughQuota, HasUserEnoughTotalQuota and
 * CheckQuota ignore job size and only ask whether a remaining limit has already reached zero or
 * below. GetEsfQuota merges the three levels into one effective limit per category, and
 * ReduceQuota subtracts finished work from every level that applies through ReduceHelper. The
 * class keeps no state of its own: each call reads App.Config and looks the department up again in
 * the database factory.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace quaravan.Core.Util.Checker
{
    /// <summary>
    /// Every method works only on its arguments, App.Config and the department found by the user's
    /// DepartmentId, so one instance can serve any number of calls.
    /// </summary>
    internal sealed class QuotaChecker
    {
        /// <summary>
        /// Weighted page counts for a set of jobs, filled by SumUpCosts; a new instance starts with
        /// all three counts at zero, which is also the result for an empty job list.
        /// </summary>
        internal class PreSum
        {
            public int Total;
            /// <summary>
            /// SumUpCosts adds the same weighted count to Print as to Total for every job, so after
            /// that method the two are always equal.
            /// </summary>
            public int Print;
            /// <summary>
            /// Only jobs judged to be color add to this, so it is never larger than Total when
            /// filled by SumUpCosts.
            /// </summary>
            public int Color;
        }

        /// <summary>
        /// Tells the caller which level rejected the request; the checks stop at or report the
        /// first level that fails, so only one cause is ever returned.
        /// </summary>
        internal enum QuotaCheckerResult
        {
            OK,
            NoUserQuota,
            NoDepartmentQuota,
            NoDeviceQuota
        }
        
        /// <summary>
        /// Checks a batch of jobs for release on a device against user, device and department
        /// limits, in that order, and returns on the first limit exceeded with message set and an
        /// info log line written; message stays empty when the result is OK.
        /// </summary>
        public QuotaCheckerResult PreEbxPrintReleaseCheck(IUser user,
                                                          IDevice device,
                                                          List<IJob> jobs,
                                                          out string message)
        {
            message = string.Empty;

            // isEbxJob is true, so a job counts as color only when its print settings carry a
            // non-empty SetColor and the job itself is marked color.
            var presum = SumUpCosts(jobs, true);

            var lang = App.Config.Language;

            // Quota-accounted users are checked on all three categories, total first, then color,
            // then print; a limit without a value means no limit for that category.
            if (user.AccountingType == UserAccType.Quota)
            {
                // The nullable comparison is lifted, so with a limit of 40 and a presum of 45 this
                // fails and reports NoUserQuota, while 40 against 40 passes.
                if (user.Quota.Total.HasValue && (presum.Total > user.Quota.Total))
                {
                    message = string.Format(Misc.Text.GetText("quota_checker.no_total_user", lang),
                                            user.Name,
                                            user.Quota.Total,
                                            presum.Total);

                    Logger.General().Info(message: "user '" + user.Name + "' " + message);
                    return QuotaCheckerResult.NoUserQuota;
                }

                // The color check uses only the color part of the sum, so a batch of 30 pages with
                // 5 in color passes a color limit of 10.
                if (user.Quota.Color.HasValue && (presum.Color > user.Quota.Color))
                {
                    message = string.Format(Misc.Text.GetText("quota_checker.no_color_user", lang),
                                            user.Name,
                                            user.Quota.Color,
                                            presum.Color);

                    Logger.General().Info(message: "user '" + user.Name + "' " + message);
                    return QuotaCheckerResult.NoUserQuota;
                }

                if (user.Quota.Print.HasValue && (presum.Print > user.Quota.Print))
                {
                    message = string.Format(Misc.Text.GetText("quota_checker.no_print_user", lang),
                                            user.Name,
                                            user.Quota.Print,
                                            presum.Print);

                    Logger.General().Info(message: "user '" + user.Name + "' " + message);
                    return QuotaCheckerResult.NoUserQuota;
                }
            }
            else if (user.AccountingType == UserAccType.Balance)
            {
                // Balance-accounted users are held only to their total limit here; their color and
                // print limits are not looked at.
                if (user.Quota.Total.HasValue && (presum.Total > user.Quota.Total))
                {
                    message = string.Format(Misc.Text.GetText("quota_checker.no_total_user", lang),
                                            user.Name,
                                            user.Quota.Total,
                                            presum.Total);

                    Logger.General().Info(message: "user '" + user.Name + "' " + message);
                    return QuotaCheckerResult.NoUserQuota;
                }
            }

            // Device limits apply only when a device was given and it has UseQuota set; a null
            // device skips this block without failing.
            if (device != null && device.UseQuota)
            {
                if (device.Quota.Total.HasValue && (presum.Total > device.Quota.Total))
                {
                    // The device is named by its identifier, with its description in parentheses
                    // added when the description is non-empty.
                    message = string.Format(Misc.Text.GetText("quota_checker.no_total_device", lang),
                                            (device.UniqueIdentifier
                                             + (String.IsNullOrEmpty(device.Description) ? "" : " ({0}) ".FormatString(device.Description))),
                                            device.Quota.Total,
                                            presum.Total);

                    Logger.General().Info(message: "device '" + device.UniqueIdentifier + "' " + message);
                    return QuotaCheckerResult.NoDeviceQuota;
                }

                if (device.Quota.Color.HasValue && (presum.Color > device.Quota.Color))
                {
                    message = string.Format(Misc.Text.GetText("quota_checker.no_color_device", lang),
                                            (device.UniqueIdentifier
                                             + (String.IsNullOrEmpty(device.Description) ? "" : " ({0}) ".FormatString(device.Description))),
                                            device.Quota.Color,
                                            presum.Color);

                    Logger.General().Info(message: "device '" + device.UniqueIdentifier + "' " + message);
                    return QuotaCheckerResult.NoDeviceQuota;
                }

                if (device.Quota.Print.HasValue && (presum.Print > device.Quota.Print))
                {
                    message = string.Format(Misc.Text.GetText("quota_checker.no_print_device", lang),
                                            (device.UniqueIdentifier
                                             + (String.IsNullOrEmpty(device.Description) ? "" : " ({0}) ".FormatString(device.Description))),
                                            device.Quota.Print,
                                            presum.Print);

                    Logger.General().Info(message: "device '" + device.UniqueIdentifier + "' " + message);
                    return QuotaCheckerResult.NoDeviceQuota;
                }
            }

            // The department is fetched by the user's DepartmentId on each call; when none is
            // found, or UseQuota is off, the department level is skipped and the batch passes that
            // level.
            IDepartment department = DataBase.DepartmentFactory.FindByOID(user.DepartmentId);
            if (department != null && department.UseQuota)
            {
                if (department.Quota.Total.HasValue && (presum.Total > department.Quota.Total))
                {
                    message = string.Format(Misc.Text.GetText("quota_checker.no_total_department", lang),
                                            department.Name,
                                            department.Quota.Total,
                                            presum.Total);

                    Logger.General().Info(message: "department '" + department.Name + "' " + message);
                    return QuotaCheckerResult.NoDepartmentQuota;
                }

                if (department.Quota.Color.HasValue && (presum.Color > department.Quota.Color))
                {
                    message = string.Format(Misc.Text.GetText("quota_checker.no_color_department", lang),
                                            department.Name,
                                            department.Quota.Color,
                                            presum.Color);

                    Logger.General().Info(message: "department '" + department.Name + "' " + message);
                    return QuotaCheckerResult.NoDepartmentQuota;
                }

                if (department.Quota.Print.HasValue && (presum.Print > department.Quota.Print))
                {
                    message = string.Format(Misc.Text.GetText("quota_checker.no_print_department", lang),
                                            department.Name,
                                            department.Quota.Print,
                                            presum.Print);

                    Logger.General().Info(message: "department '" + department.Name + "' " + message);
                    return QuotaCheckerResult.NoDepartmentQuota;
                }
            }

            // Reached only when no level had a limit below the presum in any checked category.
            return QuotaCheckerResult.OK;
        }

        /// <summary>
        /// Like PreEbxPrintReleaseCheck but only the Total category is compared, at user, device
        /// and department level, in that order, returning on the first limit exceeded.
        /// </summary>
        public QuotaCheckerResult PreTotalCheck(IUser user,
                                                IDevice device,
                                                List<IJob> jobs,
                                                out string message)
        {
            message = string.Empty;

            // The sum is built with isEbxJob true, the same color rule as the release check,
            // although only Total is compared below.
            var presum = SumUpCosts(jobs, true);

            var lang = App.Config.Language;

            // Only balance-accounted users are checked at user level; a quota-accounted user with
            // a low total still passes here and can only be stopped by the device or department.
            if (user.AccountingType == UserAccType.Balance
               && (user.Quota.Total.HasValue && (presum.Total > user.Quota.Total)))
            {
                message = string.Format(Misc.Text.GetText("quota_checker.no_total_user", lang),
                                        user.Name,
                                        user.Quota.Total,
                                        presum.Total);

                Logger.General().Info(message: "user '" + user.Name + "' " + message);
                return QuotaCheckerResult.NoUserQuota;
            }

            // A null device, a device without UseQuota or a device without a total limit all skip
            // this test.
            if (device != null && device.UseQuota && (device.Quota.Total.HasValue && (presum.Total > device.Quota.Total)))
            {
                message = string.Format(Misc.Text.GetText("quota_checker.no_total_device", lang),
                                        (device.UniqueIdentifier
                                         + (String.IsNullOrEmpty(device.Description) ? "" : " ({0}) ".FormatString(device.Description))),
                                        device.Quota.Total,
                                        presum.Total);

                Logger.General().Info(message: "device '" + device.UniqueIdentifier + "' " + message);
                return QuotaCheckerResult.NoDeviceQuota;
            }

            IDepartment department = DataBase.DepartmentFactory.FindByOID(user.DepartmentId);
            // The department total is the last test; its message names the department instead of
            // the user.
            if (department != null && department.UseQuota && (department.Quota.Total.HasValue && (presum.Total > department.Quota.Total)))
            {
                message = string.Format(Misc.Text.GetText("quota_checker.no_total_department", lang),
                                        department.Name,
                                        department.Quota.Total,
                                        presum.Total);

                Logger.General().Info(message: "department '" + department.Name + "' " + message);
                return QuotaCheckerResult.NoDepartmentQuota;
            }

            return QuotaCheckerResult.OK;
        }


        /// <summary>
        /// Builds one effective limit per category from the user, device and department: each field
        /// ends up as the smallest value any applicable level sets, and stays null only when no
        /// level sets it.
        /// </summary>
        public IQuota GetEsfQuota(IUser user, IDevice device)
        {
            // A fresh Quota object is filled, and its fields are nullable ints copied by value, so
            // later changes to the result do not touch the user, device or department limits.
            IQuota res = new QuotaChecker.Quota();

            // Users with any other accounting type contribute nothing, so their result starts with
            // all six fields null.
            if (user.AccountingType == UserAccType.Quota || user.AccountingType == UserAccType.Balance)
            {
                // Each field is copied only when set; an unset user field leaves room for the
                // device or department to supply it.
                if (user.Quota.Total.HasValue) res.Total = user.Quota.Total;
                if (user.Quota.Color.HasValue) res.Color = user.Quota.Color;
                if (user.Quota.Print.HasValue) res.Print = user.Quota.Print;
                if (user.Quota.Scan.HasValue) res.Scan = user.Quota.Scan;
                if (user.Quota.Copy.HasValue) res.Copy = user.Quota.Copy;
                if (user.Quota.Fax.HasValue) res.Fax = user.Quota.Fax;
            }

            if (device != null && device.UseQuota)
            {
                // Lower-wins merge: with a user Total of 50 and a device Total of 30 the result is
                // 30; with no user Total and a device Total of 30 it is also 30; with a user Total
                // of 20 and a device Total of 30 it stays 20.
                if (res.Total.HasValue && device.Quota.Total.HasValue && res.Total > device.Quota.Total) res.Total = device.Quota.Total;
                else if (!res.Total.HasValue && device.Quota.Total.HasValue) res.Total = device.Quota.Total;

                if (res.Color.HasValue && device.Quota.Color.HasValue && res.Color > device.Quota.Color) res.Color = device.Quota.Color;
                else if (!res.Color.HasValue && device.Quota.Color.HasValue) res.Color = device.Quota.Color;

                if (res.Print.HasValue && device.Quota.Print.HasValue && res.Print > device.Quota.Print) res.Print = device.Quota.Print;
                else if (!res.Print.HasValue && device.Quota.Print.HasValue) res.Print = device.Quota.Print;

                if (res.Scan.HasValue && device.Quota.Scan.HasValue && res.Scan > device.Quota.Scan) res.Scan = device.Quota.Scan;
                else if (!res.Scan.HasValue && device.Quota.Scan.HasValue) res.Scan = device.Quota.Scan;

                if (res.Copy.HasValue && device.Quota.Copy.HasValue && res.Copy > device.Quota.Copy) res.Copy = device.Quota.Copy;
                else if (!res.Copy.HasValue && device.Quota.Copy.HasValue) res.Copy = device.Quota.Copy;

                if (res.Fax.HasValue && device.Quota.Fax.HasValue && res.Fax > device.Quota.Fax) res.Fax = device.Quota.Fax;
                else if (!res.Fax.HasValue && device.Quota.Fax.HasValue) res.Fax = device.Quota.Fax;
            }

            // The department merges with the same rule after the device, so with user 50, device
            // 30 and department 25 the final Total is 25.
            IDepartment department = DataBase.DepartmentFactory.FindByOID(user.DepartmentId);
            if (department != null && department.UseQuota)
            {
                if (res.Total.HasValue && department.Quota.Total.HasValue && res.Total > department.Quota.Total) res.Total = department.Quota.Total;
                else if (!res.Total.HasValue && department.Quota.Total.HasValue) res.Total = department.Quota.Total;

                if (res.Color.HasValue && department.Quota.Color.HasValue && res.Color > department.Quota.Color) res.Color = department.Quota.Color;
                else if (!res.Color.HasValue && department.Quota.Color.HasValue) res.Color = department.Quota.Color;

                if (res.Print.HasValue && department.Quota.Print.HasValue && res.Print > department.Quota.Print) res.Print = department.Quota.Print;
                else if (!res.Print.HasValue && department.Quota.Print.HasValue) res.Print = department.Quota.Print;

                if (res.Scan.HasValue && department.Quota.Scan.HasValue && res.Scan > department.Quota.Scan) res.Scan = department.Quota.Scan;
                else if (!res.Scan.HasValue && department.Quota.Scan.HasValue) res.Scan = department.Quota.Scan;

                if (res.Copy.HasValue && department.Quota.Copy.HasValue && res.Copy > department.Quota.Copy) res.Copy = department.Quota.Copy;
                else if (!res.Copy.HasValue && department.Quota.Copy.HasValue) res.Copy = department.Quota.Copy;

                if (res.Fax.HasValue && department.Quota.Fax.HasValue && res.Fax > department.Quota.Fax) res.Fax = department.Quota.Fax;
                else if (!res.Fax.HasValue && department.Quota.Fax.HasValue) res.Fax = department.Quota.Fax;
            }

            // The caller receives the merged limits; CheckQuota reads only Total and Print from
            // them.
            return res;
        }

        /// <summary>
        /// Plain holder for the six nullable limits, used as the merged result of GetEsfQuota.
        /// </summary>
        public sealed class Quota : IQuota
        {
            /// <summary>
            /// A null value in any of these properties means that category has no limit.
            /// </summary>
            public int? Total
            {
                get;
                set;
            }

            public int? Color
            {
                get;
                set;
            }

            public int? Print
            {
                get;
                set;
            }

            public int? Copy
            {
                get;
                set;
            }

            public int? Scan
            {
                get;
                set;
            }

            public int? Fax
            {
                get;
                set;
            }

            /// <summary>
            /// Calling this through IQuota on a merged result throws NotSupportedException, so
            /// callers needing the full map must use the source quota objects instead.
            /// </summary>
            public ToolBox.Misc.Map<string, int?> GetAllQuotas()
            {
                throw new NotSupportedException();
            }
        }



        /// <summary>
        /// Turns a list of jobs into weighted page counts: each job adds pages × format weight ×
        /// copies to Total and Print, and to Color as well when the job counts as color.
        /// </summary>
        public PreSum SumUpCosts(List<IJob> jobs, bool isEbxJob)
        {
            PreSum sum = new PreSum();

            // The loop reads each job once and does not change the jobs; an empty list returns a
            // PreSum with all counts zero.
            foreach (var job in jobs)
            {
                bool color = job.Color;
                // A copy count below 1 (zero or negative) is treated as one copy, so a job of 10
                // pages with 0 copies weighs 10.
                int copies = job.Copies < 1 ? 1 : job.Copies;
                if (job.PrintOrNull != null)
                {
                    // A non-zero SetCopies from the print settings replaces the value chosen
                    // above, and it replaces it as given, without the below-1 rule.
                    if (job.PrintOrNull.SetCopies != 0) copies = job.PrintOrNull.SetCopies;
                    // For EBX jobs the job's own color flag only counts when SetColor is filled;
                    // an empty or null SetColor makes the job count as black and white. For other
                    // jobs the job's flag is used as is.
                    if (isEbxJob) color = !string.IsNullOrEmpty(job.PrintOrNull.SetColor) ? job.Color : false;
                }

                // Example: 12 pages, weight 1 and SetCopies 3 give 36; the int product can
                // overflow for extremely large page or copy counts.
                int page_weight = job.Pages * GetQuotaWeight(job.Format) * copies;

                // Total and Print always grow together, so a later check of Print against a print
                // limit sees the same number as the total check.
                sum.Total += page_weight;
                sum.Print += page_weight;
                // Only jobs judged color above add to the color count; with two jobs of 10 and 5
                // weighted pages where only the second is color, the result is Total 15, Print 15,
                // Color 5.
                if (color)
                {
                    sum.Color += page_weight;
                }
            }

            return sum;
        }

        /// <summary>
        /// Checks jobs sent for direct printing against user and department limits only (no device
        /// level) and returns a bool instead of a result code; every check at a level runs, so
        /// message ends up holding the last limit that failed.
        /// </summary>
        public bool PreDirectPrintReleaseCheck(IUser user,
                                               List<IJob> jobs,
                                               out string message)
        {
            var lang = App.Config.Language;
            message = string.Empty;

            // isEbxJob is false, so a job's color flag alone decides whether its pages count as
            // color.
            var presum = SumUpCosts(jobs, false);

            // Starts true and is only ever set to false; once false it stays false for the rest of
            // the method.
            bool anyIsOk = true;
            if (user.AccountingType == UserAccType.Quota)
            {
                // Besides exceeding the limit, a total limit of exactly zero fails by itself, even
                // if the jobs add up to zero pages; a null limit never fails.
                if ((user.Quota.Total.HasValue && (presum.Total > user.Quota.Total)) || (user.Quota.Total == 0))
                {
                    anyIsOk = false;
                    message = string.Format(Misc.Text.GetText("quota_checker.no_total_user", lang),
                                            user.Name,
                                            user.Quota.Total,
                                            presum.Total);
                }
                // Print is checked second; if both total and print fail, the print message
                // overwrites the total message.
                if ((user.Quota.Print.HasValue && (presum.Print > user.Quota.Print)) || (user.Quota.Print == 0))
                {
                    anyIsOk = false;
                    message = string.Format(Misc.Text.GetText("quota_checker.no_print_user", lang),
                                            user.Name,
                                            user.Quota.Print,
                                            presum.Print);
                }
                // An over-limit color failure also needs at least one color page, but a color
                // limit of exactly zero fails even a pure black-and-white batch.
                if ((user.Quota.Color.HasValue && (presum.Color > user.Quota.Color) && (presum.Color > 0)) || (user.Quota.Color == 0))
                {
                    anyIsOk = false;
                    message = string.Format(Misc.Text.GetText("quota_checker.no_color_user", lang),
                                            user.Name,
                                            user.Quota.Color,
                                            presum.Color);
                }

                // The log line names only the user and not the failing category; the detailed text
                // is in message.
                if (!anyIsOk)
                {
                    Logger.General().Info(message: string.Format("not enough quota for direct print for user '{0}'", user.Name));
                }
            }
            else if (user.AccountingType == UserAccType.Balance)
            {
                // Balance-accounted users are held only to their total limit, with the same rule
                // that a limit of exactly zero always fails.
                if ((user.Quota.Total.HasValue && (presum.Total > user.Quota.Total)) || (user.Quota.Total == 0))
                {
                    anyIsOk = false;
                    message = string.Format(Misc.Text.GetText("quota_checker.no_total_user", lang),
                                            user.Name,
                                            user.Quota.Total,
                                            presum.Total);
                }

                if (!anyIsOk)
                {
                    Logger.General().Info(message: string.Format("not enough quota for direct print for user '{0}'", user.Name));
                }
            }

            // The department is looked at only when the user level passed, so a user failure is
            // never hidden by a department message.
            if (anyIsOk)
            {
                IDepartment department = DataBase.DepartmentFactory.FindByOID(user.DepartmentId);
                if (department != null && department.UseQuota)
                {
                    // At department level only exceeding a limit fails; a department limit of zero
                    // with a zero-page batch still passes, unlike the user-level checks above.
                    if ((department.Quota.Total.HasValue && (presum.Total > department.Quota.Total)))
                    {
                        anyIsOk = false;
                        message = string.Format(Misc.Text.GetText("quota_checker.no_total_department", lang),
                                                department.Name,
                                                department.Quota.Total,
                                                presum.Total);
                    }
                    if ((department.Quota.Print.HasValue && (presum.Print > department.Quota.Print)))
                    {
                        anyIsOk = false;
                        message = string.Format(Misc.Text.GetText("quota_checker.no_print_department", lang),
                                                department.Name,
                                                department.Quota.Print,
                                                presum.Print);
                    }
                    // As at user level, the color test only fails when the batch has color pages
                    // and their count is above the department limit.
                    if ((department.Quota.Color.HasValue && (presum.Color > department.Quota.Color) && (presum.Color > 0)))
                    {
                        anyIsOk = false;
                        message = string.Format(Misc.Text.GetText("quota_checker.no_color_department", lang),
                                                department.Name,
                                                department.Quota.Color,
                                                presum.Color);
                    }
                }
                // This runs only inside the user-passed branch, so anyIsOk can only be false here
                // because a department test failed, and department is then known to be non-null.
                if (!anyIsOk)
                {
                    Logger.General().Info(message: string.Format("not enough quota for direct print for department '{0}'", department.Name));
                }
            }

            // True means the user level and, where it applies, the department level had room for
            // the whole batch.
            return anyIsOk;
        }

        /// <summary>
        /// Forwards a single job's pages, copies, color flag and format to the detailed overload;
        /// print-setting overrides such as SetCopies and SetColor are not applied on this path.
        /// </summary>
        public QuotaCheckerResult HasUserEnoughPrintQuota(IUser user, IDevice device, IJob job, out string message)
        {
            message = string.Empty;
            return HasUserEnoughPrintQuota(user, device, job.Pages, job.Copies, job.Color, job.Format, out message);
        }

        /// <summary>
        /// Checks one job of given size against user, device and department limits in that order
        /// and returns on the first limit exceeded, setting message and writing an info log line.
        /// </summary>
        public QuotaCheckerResult HasUserEnoughPrintQuota(IUser user,
                                                          IDevice device,
                                                          int pages,
                                                          int copies,
                                                          bool color,
                                                          PaperFormat format,
                                                          out string message)
        {
            message = string.Empty;
            // The pages argument is replaced by the weighted count, so every comparison and
            // message below uses pages × weight × copies; with 8 pages and 0 copies it becomes 8.
            pages = pages * GetQuotaWeight(format) * (copies < 1 ? 1 : copies);

            var lang = App.Config.Language;

            if (user.AccountingType == UserAccType.Quota)
            {
                // A null limit means no total limit; only a weighted count strictly above the
                // limit fails.
                if (user.Quota.Total != null
                    && pages > user.Quota.Total)
                {
                    message = String.Format(Misc.Text.GetText("quota_checker.no_total_user", lang),
                                            user.Name,
                                            user.Quota.Total,
                                            pages);

                    Logger.General().Info(message: "user '" + user.Name + "' " + message);
                    return QuotaCheckerResult.NoUserQuota;
                }

                // The color limit is compared with the full weighted count, and only when the job
                // is color; a black-and-white job never fails on color.
                if ((user.Quota.Color != null && color) && pages > user.Quota.Color)
                {
                    message = String.Format(Misc.Text.GetText("quota_checker.no_color_user", lang),
                                            user.Name,
                                            user.Quota.Color,
                                            pages);

                    Logger.General().Info(message: "user '" + user.Name + "' " + message);
                    return QuotaCheckerResult.NoUserQuota;
                }

                // For quota-accounted users the print limit is checked after color, so a job over
                // both reports the color failure.
                if (user.Quota.Print != null && pages > user.Quota.Print)
                {
                    message = String.Format(Misc.Text.GetText("quota_checker.no_print_user", lang),
                                            user.Name,
                                            user.Quota.Print,
                                            pages);

                    Logger.General().Info(message: "user '" + user.Name + "' " + message);
                    return QuotaCheckerResult.NoUserQuota;
                }
            }
            else if (user.AccountingType == UserAccType.Balance)
            {
                // Balance-accounted users are checked on total only, as in the batch checks.
                if (user.Quota.Total != null
                    && pages > user.Quota.Total)
                {
                    message = String.Format(Misc.Text.GetText("quota_checker.no_total_user", lang),
                                            user.Name,
                                            user.Quota.Total,
                                            pages);

                    Logger.General().Info(message: "user '" + user.Name + "' " + message);
                    return QuotaCheckerResult.NoUserQuota;
                }
            }

            // Device limits apply only with a non-null device that has UseQuota set, in the order
            // total, color, print.
            if (device != null && device.UseQuota)
            {
                if (device.Quota.Total != null && pages > device.Quota.Total)
                {
                    message = String.Format(Misc.Text.GetText("quota_checker.no_total_device", lang),
                                            (device.UniqueIdentifier
                                             + (String.IsNullOrEmpty(device.Description) ? "" : " ({0}) ".FormatString(device.Description))),
                                            device.Quota.Total,
                                            pages);

                    Logger.General().Info(message: "device '" + device.UniqueIdentifier + "' " + message);
                    return QuotaCheckerResult.NoDeviceQuota;
                }

                if ((device.Quota.Color != null && color) && pages > device.Quota.Color)
                {
                    message = String.Format(Misc.Text.GetText("quota_checker.no_color_device", lang),
                                            (device.UniqueIdentifier
                                             + (String.IsNullOrEmpty(device.Description) ? "" : " ({0}) ".FormatString(device.Description))),
                                            device.Quota.Color,
                                            pages);

                    Logger.General().Info(message: "device '" + device.UniqueIdentifier + "' " + message);
                    return QuotaCheckerResult.NoDeviceQuota;
                }

                if (device.Quota.Print != null && pages > device.Quota.Print)
                {
                    message = String.Format(Misc.Text.GetText("quota_checker.no_print_device", lang),
                                            (device.UniqueIdentifier
                                             + (String.IsNullOrEmpty(device.Description) ? "" : " ({0}) ".FormatString(device.Description))),
                                            device.Quota.Print,
                                            pages);

                    Logger.General().Info(message: "device '" + device.UniqueIdentifier + "' " + message);
                    return QuotaCheckerResult.NoDeviceQuota;
                }
            }

            // The department is looked up last; a missing department or one without UseQuota lets
            // the job pass this level.
            IDepartment department = DataBase.DepartmentFactory.FindByOID(user.DepartmentId);
            if (department != null && department.UseQuota)
            {
                if (department.Quota.Total != null && pages > department.Quota.Total)
                {
                    message = String.Format(Misc.Text.GetText("quota_checker.no_total_department", lang),
                                            department.Name,
                                            department.Quota.Total,
                                            pages);

                    Logger.General().Info(message: "department '" + department.Name + "' " + message);
                    return QuotaCheckerResult.NoDepartmentQuota;
                }

                if ((department.Quota.Color != null && color) && pages > department.Quota.Color)
                {
                    message = String.Format(Misc.Text.GetText("quota_checker.no_color_department", lang),
                                            department.Name,
                                            department.Quota.Color,
                                            pages);

                    Logger.General().Info(message: "department '" + department.Name + "' " + message);
                    return QuotaCheckerResult.NoDepartmentQuota;
                }

                if (department.Quota.Print != null && pages > department.Quota.Print)
                {
                    message = String.Format(Misc.Text.GetText("quota_checker.no_print_department", lang),
                                            department.Name,
                                            department.Quota.Print,
                                            pages);

                    Logger.General().Info(message: "department '" + department.Name + "' " + message);
                    return QuotaCheckerResult.NoDepartmentQuota;
                }

            }

            // OK means no applicable limit was below the weighted count of this job.
            return QuotaCheckerResult.OK;
        }
        
        /// <summary>
        /// Asks whether a category has already been used up, without regard to job size: a level
        /// fails when its limit for the given type is set and at zero or below. User comes first,
        /// then department, then device, and each later level is checked only when all earlier ones
        /// passed.
        /// </summary>
        public QuotaCheckerResult HasUserEnoughQuota(IUser user, IDevice device, QuotaTypes type)
        {
            QuotaCheckerResult ret = QuotaCheckerResult.OK;

            // For quota-accounted users the switch picks the limit matching the requested type; a
            // type with no case leaves the user level passing.
            if (user.AccountingType == UserAccType.Quota)
            {
                switch (type)
                {
                    case QuotaTypes.Total:
                        if (CheckQuotaHelper(user.Quota.Total))
                        {
                            ret = QuotaCheckerResult.NoUserQuota;
                        }
                        break;
                    case QuotaTypes.Color:
                        if (CheckQuotaHelper(user.Quota.Color))
                        {
                            ret = QuotaCheckerResult.NoUserQuota;
                        }
                        break;
                    case QuotaTypes.Print:
                        if (CheckQuotaHelper(user.Quota.Print))
                        {
                            ret = QuotaCheckerResult.NoUserQuota;
                        }
                        break;
                    case QuotaTypes.Copy:
                        if (CheckQuotaHelper(user.Quota.Copy))
                        {
                            ret = QuotaCheckerResult.NoUserQuota;
                        }
                        break;
                    case QuotaTypes.Scan:
                        if (CheckQuotaHelper(user.Quota.Scan))
                        {
                            ret = QuotaCheckerResult.NoUserQuota;
                        }
                        break;
                    case QuotaTypes.Fax:
                        if (CheckQuotaHelper(user.Quota.Fax))
                        {
                            ret = QuotaCheckerResult.NoUserQuota;
                        }
                        break;
                }
                // The log entry is tagged with the device identifier when a device was given, and
                // with null otherwise.
                if (ret != QuotaCheckerResult.OK)
                {
                    Logger.General().Info(id: device?.UniqueIdentifier,
                                          line: string.Format("not enough '{0}' quota for user '{1}'",
                                                                 type.ToString(),
                                                                 user.Name));
                }
            }
            else if (user.AccountingType == UserAccType.Balance)
            {
                // A balance-accounted user fails only when both the total limit is used up and the
                // balance is zero or below; the balance is only read once the total check is true,
                // because of the short-circuit &&.
                if (CheckQuotaHelper(user.Quota.Total) && user.Balance.Value <= 0)
                {
                    ret = QuotaCheckerResult.NoUserQuota;
                }
                if (ret != QuotaCheckerResult.OK)
                {
                    Logger.General().Info(id: device?.UniqueIdentifier,
                                          line: string.Format("not enough '{0}' quota for user '{1}'",
                                                                 type.ToString(),
                                                                 user.Name));
                }
            }

            // The department is only consulted when the user passed, so at most one level is
            // logged as failing per call.
            if (ret == QuotaCheckerResult.OK)
            {
                IDepartment department = DataBase.DepartmentFactory.FindByOID(user.DepartmentId);
                if (department != null && department.UseQuota)
                {
                    switch (type)
                    {
                        case QuotaTypes.Total:
                            if (CheckQuotaHelper(department.Quota.Total))
                            {
                                ret = QuotaCheckerResult.NoDepartmentQuota;
                            }
                            break;
                        case QuotaTypes.Color:
                            if (CheckQuotaHelper(department.Quota.Color))
                            {
                                ret = QuotaCheckerResult.NoDepartmentQuota;
                            }
                            break;
                        case QuotaTypes.Print:
                            if (CheckQuotaHelper(department.Quota.Print))
                            {
                                ret = QuotaCheckerResult.NoDepartmentQuota;
                            }
                            break;
                        case QuotaTypes.Copy:
                            if (CheckQuotaHelper(department.Quota.Copy))
                            {
                                ret = QuotaCheckerResult.NoDepartmentQuota;
                            }
                            break;
                        case QuotaTypes.Scan:
                            if (CheckQuotaHelper(department.Quota.Scan))
                            {
                                ret = QuotaCheckerResult.NoDepartmentQuota;
                            }
                            break;
                        case QuotaTypes.Fax:
                            if (CheckQuotaHelper(department.Quota.Fax))
                            {
                                ret = QuotaCheckerResult.NoDepartmentQuota;
                            }
                            break;
                    }
                    if (ret != QuotaCheckerResult.OK)
                    {
                        Logger.General().Info(id: device?.UniqueIdentifier,
                                              line: string.Format("not enough '{0}' quota for department '{1}'",
                                                                     type.ToString(),
                                                                     department.Name));
                    }
                }
            }

            // The device is checked last and only if both earlier levels passed and the device
            // uses quotas.
            if (ret == QuotaCheckerResult.OK && device != null && device.UseQuota)
            {
                switch (type)
                {
                    case QuotaTypes.Total:
                        if (CheckQuotaHelper(device.Quota.Total))
                        {
                            ret = QuotaCheckerResult.NoDeviceQuota;
                        }
                        break;
                    case QuotaTypes.Color:
                        if (CheckQuotaHelper(device.Quota.Color))
                        {
                            ret = QuotaCheckerResult.NoDeviceQuota;
                        }
                        break;
                    case QuotaTypes.Print:
                        if (CheckQuotaHelper(device.Quota.Print))
                        {
                            ret = QuotaCheckerResult.NoDeviceQuota;
                        }
                        break;
                    case QuotaTypes.Copy:
                        if (CheckQuotaHelper(device.Quota.Copy))
                        {
                            ret = QuotaCheckerResult.NoDeviceQuota;
                        }
                        break;
                    case QuotaTypes.Scan:
                        if (CheckQuotaHelper(device.Quota.Scan))
                        {
                            ret = QuotaCheckerResult.NoDeviceQuota;
                        }
                        break;
                    case QuotaTypes.Fax:
                        if (CheckQuotaHelper(device.Quota.Fax))
                        {
                            ret = QuotaCheckerResult.NoDeviceQuota;
                        }
                        break;
                }
                if (ret != QuotaCheckerResult.OK)
                {
                    Logger.General().Info(id: device.UniqueIdentifier,
                                          line: string.Format("not enough '{0}' quota for device '{1}'",
                                                                 type.ToString(),
                                                                 device.UniqueIdentifier));
                }
            }

            return ret;
        }

        /// <summary>
        /// Total-only variant of HasUserEnoughQuota: it fails on a used-up total at user,
        /// department or device level, in that order. Only balance-accounted users are checked at
        /// user level, and their balance value is not read here.
        /// </summary>
        public QuotaCheckerResult HasUserEnoughTotalQuota(IUser user, IDevice device)
        {
            QuotaCheckerResult ret = QuotaCheckerResult.OK;

            if (user.AccountingType == UserAccType.Balance)
            {
                if (CheckQuotaHelper(user.Quota.Total))
                {
                    ret = QuotaCheckerResult.NoUserQuota;
                }
                if (ret != QuotaCheckerResult.OK)
                {
                    Logger.General().Info(id: device?.UniqueIdentifier,
                                          line: string.Format("not enough Total quota for user '{0}'",
                                                                 user.Name));
                }
            }
            // Quota-accounted users reach this point with ret still OK, so for them only the
            // department and device totals decide the result.
            if (ret == QuotaCheckerResult.OK)
            {
                IDepartment department = DataBase.DepartmentFactory.FindByOID(user.DepartmentId);
                if (department != null && department.UseQuota)
                {
                    if (CheckQuotaHelper(department.Quota.Total))
                    {
                        ret = QuotaCheckerResult.NoDepartmentQuota;
                    }
                    if (ret != QuotaCheckerResult.OK)
                    {
                        Logger.General().Info(id: device?.UniqueIdentifier,
                                              line: string.Format("not enough Total quota for department '{0}'",
                                                                     department.Name));
                    }
                }
            }

            if (ret == QuotaCheckerResult.OK && device != null && device.UseQuota)
            {
                if (CheckQuotaHelper(device.Quota.Total))
                {
                    ret = QuotaCheckerResult.NoDeviceQuota;
                }
                if (ret != QuotaCheckerResult.OK)
                {
                    Logger.General().Info(id: device.UniqueIdentifier,
                                          line: string.Format("not enough Total quota for device '{0}'",
                                                                 device.UniqueIdentifier));
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns true when a limit is set and has reached zero or below, for example 0 or -3;
        /// null (no limit) and any positive value such as 5 return false.
        /// </summary>
        private bool CheckQuotaHelper(int? value)
        {
            if (value != null)
            {
                return value <= 0;
            }
            return false;
        }

        /// <summary>
        /// Single-job direct-print check against user and department limits (no device level): all
        /// tests at a level run, message keeps the last failing one, and the department is checked
        /// only if the user passed.
        /// </summary>
        public bool HasUserEnoughDirectPrintQuota(IUser user,
                                                  int pages,
                                                  int copies,
                                                  bool color,
                                                  PaperFormat format,
                                                  out string message)
        {
            var lang = App.Config.Language;

            message = string.Empty;

            // The pages argument is replaced by the weighted count, so 6 pages with 2 copies is
            // compared and reported as 12.
            pages = pages * GetQuotaWeight(format) * (copies < 1 ? 1 : copies);

            bool enough = true;
            if (user.AccountingType == UserAccType.Quota)
            {
                if (user.Quota.Total != null
                    && pages > user.Quota.Total)
                {
                    enough = false;
                    message = String.Format(Misc.Text.GetText("quota_checker.no_total_user", lang),
                                            user.Name,
                                            user.Quota.Total,
                                            pages);
                }

                if (user.Quota.Print != null
                    && pages > user.Quota.Print)
                {
                    enough = false;
                    message = String.Format(Misc.Text.GetText("quota_checker.no_print_user", lang),
                                            user.Name,
                                            user.Quota.Print,
                                            pages);
                }

                // The color limit is compared with the full weighted count, and only for color
                // jobs.
                if (user.Quota.Color != null && color && pages > user.Quota.Color
                    && color)
                {
                    enough = false;
                    message = String.Format(Misc.Text.GetText("quota_checker.no_color_user", lang),
                                            user.Name,
                                            user.Quota.Color,
                                            pages);
                }

                if (!enough)
                {
                    Logger.General().Info(message: "user '" + user.Name + "' " + message);
                }
            }
            else if (user.AccountingType == UserAccType.Balance)
            {
                // Balance-accounted users are checked on their total only.
                if (user.Quota.Total != null
                    && pages > user.Quota.Total)
                {
                    enough = false;
                    message = String.Format(Misc.Text.GetText("quota_checker.no_total_user", lang),
                                            user.Name,
                                            user.Quota.Total,
                                            pages);
                }

                if (!enough)
                {
                    Logger.General().Info(message: "user '" + user.Name + "' " + message);
                }
            }

            // With a user failure the department is skipped, so message keeps the user-level text.
            if (enough)
            {
                var department = DataBase.DepartmentFactory.FindByOID(user.DepartmentId);
                if (department != null && department.UseQuota)
                {
                    if (department.Quota.Total != null
                        && pages > department.Quota.Total)
                    {
                        enough = false;
                        message = String.Format(Misc.Text.GetText("quota_checker.no_total_department", lang),
                                                department.Name,
                                                department.Quota.Total,
                                                pages);
                    }

                    if (department.Quota.Print != null
                        && pages > department.Quota.Print)
                    {
                        enough = false;
                        message = String.Format(Misc.Text.GetText("quota_checker.no_print_department", lang),
                                                department.Name,
                                                department.Quota.Print,
                                                pages);
                    }

                    // The department color limit, like the user one, only matters for color jobs.
                    if (department.Quota.Color != null
                        && pages > department.Quota.Color
                        && color)
                    {
                        enough = false;
                        message = String.Format(Misc.Text.GetText("quota_checker.no_color_department", lang),
                                                department.Name,
                                                department.Quota.Color,
                                                pages);
                    }

                    if (!enough)
                    {
                        Logger.General().Info(message: "department '" + department.Name + "' " + message);
                    }
                }
            }

            // True means every applicable user and department limit was at least the weighted page
            // count of this job.
            return enough;
        }


        /// <summary>
        /// Deducts finished work from the quotas that apply to it: it computes the page count for
        /// the given type, then subtracts it through ReduceHelper from the user, device and
        /// department quotas, logging what changed at each level.
        /// </summary>
        public void ReduceQuota(IUser user,
            IDevice device,
                                RecordData data,
                                QuotaTypes type)
        {
            // devid stays null without a device and is only used to tag log entries.
            string devid = null;
            if (device != null) devid = device.UniqueIdentifier;

            // Each count starts at zero, so a type not handled below (such as Total) leaves pages
            // at zero and the method changes nothing.
            int pages = 0;
            int color = 0;
            bool duplex = false;
            // Copy work is measured from the same print entries as Print work.
            if (type == QuotaTypes.Print || type == QuotaTypes.Copy)
            {
                foreach (var p in data.Prints)
                {
                    // Each print entry is weighted with the record-wide copy count, clamped to at
                    // least 1; 5 pages with 3 copies add 15 to pages.
                    var weightedPages = p.Pages * GetQuotaWeight(p.Format) * (data.Copies < 1 ? 1 : data.Copies);
                    pages += weightedPages;
                    // Color pages are counted with the same weighting, but only for entries
                    // flagged as color.
                    if (p.Color) color += weightedPages;
                    // A single duplex entry marks the whole record as duplex.
                    if (p.Duplex)
                    {
                        duplex = true;
                    }
                }
            }
            else if (type == QuotaTypes.Scan)
            {
                // Scan and fax pages are taken as recorded, with no weighting, no copies and no
                // color count.
                pages = data.ScanPages;
            }
            else if (type == QuotaTypes.Fax)
            {
                pages = data.FaxPages;
            }

            // Zero or negative counts skip every deduction and every log line.
            if (pages > 0)
            {
                if (duplex && App.Config.QuotaReduceIfDuplexDevidePageNumberByTwo)
                {
                    // When any print entry was duplex and the setting is on, pages is halved and
                    // rounded up (7 becomes 4); the color count is not halved.
                    pages = (int)Math.Ceiling(pages / (decimal)2);
                }

                // Quota-accounted users have every category matching the type reduced.
                if (user != null && user.AccountingType == UserAccType.Quota)
                {
                    var reducedQuotas = ReduceHelper(user.Quota, type, pages, color);
                    if (reducedQuotas.Count > 0)
                    {
                        Logger.General().Info(id: devid,
                                              line: string.Format("user '{0}': reduce quotas '{1}' by {2} pages",
                                                                     user.Name,
                                                                     String.Join("', '", reducedQuotas.ToArray()),
                                                                     pages));
                    }
                    else
                    {
                        Logger.General().Info(id: devid,
                                              line: string.Format("user '{0}': no quotas reduced",
                                                                     user.Name));
                    }
                }
                else if (user != null && user.AccountingType == UserAccType.Balance && user.ReducingBalanceType == ReduceBalanceType.Quota)
                {
                    // Balance users who reduce their balance through quota lose only from their
                    // total: passing Total makes ReduceHelper skip color and every type-specific
                    // limit. Any other balance setting leaves the user's quotas untouched.
                    var reducedQuotas = ReduceHelper(user.Quota, QuotaTypes.Total, pages, color);
                    if (reducedQuotas.Count > 0)
                    {
                        Logger.General().Info(id: devid,
                                              line: string.Format("user '{0}': reduce quotas '{1}' by {2} pages",
                                                                     user.Name,
                                                                     String.Join("', '", reducedQuotas.ToArray()),
                                                                     pages));
                    }
                    else
                    {
                        Logger.General().Info(id: devid,
                                              line: string.Format("user '{0}': no quotas reduced",
                                                                     user.Name));
                    }
                }

                // The device quota is reduced with the same type, pages and color count as the
                // user.
                if (device != null && device.UseQuota)
                {
                    var reducedQuotas = ReduceHelper(device.Quota, type, pages, color);
                    if (reducedQuotas.Count > 0)
                    {
                        Logger.General().Info(id: device.UniqueIdentifier,
                                              line: string.Format("reduce device quotas '{0}' by {1} pages",
                                                                     String.Join("', '", reducedQuotas.ToArray()),
                                                                     pages));
                    }
                    else
                    {
                        Logger.General().Info(id: device.UniqueIdentifier,
                                              line: "no device quotas reduced");
                    }
                }

                // Without a user there is no department lookup, so only the device quota can
                // change.
                var department = (user == null ? null : DataBase.DepartmentFactory.FindByOID(user.DepartmentId));
                // The department is reduced regardless of the user's accounting type, as long as
                // it uses quotas.
                if (department != null && department.UseQuota)
                {
                    var reducedQuotas = ReduceHelper(department.Quota, type, pages, color);
                    if (reducedQuotas.Count > 0)
                    {
                        Logger.General().Info(id: devid,
                                              line: string.Format("department '{0}': reduce quotas '{1}' by {2} pages",
                                                                     department.Name,
                                                                     String.Join("', '", reducedQuotas.ToArray()),
                                                                     pages));
                    }
                    else
                    {
                        Logger.General().Info(id: devid,
                                              line: string.Format("department '{0}': no quotas reduced",
                                                                     department.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Subtracts usage from the given quota object in place and returns the names of the
        /// categories it changed. Limits can go below zero; nothing here clamps them, and
        /// CheckQuotaHelper then treats such values as used up.
        /// </summary>
        private List<string> ReduceHelper(IQuota quota, QuotaTypes type, int pages, int color)
        {
            // An empty returned list means no category had a limit to reduce; callers log that
            // case separately.
            List<string> modified = new List<string>();

            if (quota.Total != null)
            {
                // Scan and fax work lowers the total limit only when ReduceTotalQuotaScanFax is
                // set; every other type always lowers it.
                if (type == QuotaTypes.Scan || type == QuotaTypes.Fax)
                {
                    if (App.Config.ReduceTotalQuotaScanFax)
                    {
                        quota.Total = quota.Total - pages;
                        modified.Add(QuotaTypes.Total.ToString());
                    }
                }
                else
                {
                    quota.Total = quota.Total - pages;
                    modified.Add(QuotaTypes.Total.ToString());
                }
            }

            // color quota
            if (type != QuotaTypes.Total)
            {
                // The color count is non-zero only for print or copy work with color entries, so
                // in practice this reduces Color for those types alone.
                if (quota.Color != null && color > 0)
                {
                    quota.Color = quota.Color - color;
                    modified.Add(QuotaTypes.Color.ToString());
                }
            }

            // print quota
            if (type == QuotaTypes.Print)
            {
                if (quota.Print != null)
                {
                    // Example: type Print, 20 pages, 8 color, with Total 100, Color 30 and Print
                    // 50 leaves Total 80, Color 22 and Print 30 and returns Total, Color, Print.
                    quota.Print = quota.Print - pages;
                    modified.Add(type.ToString());
                }
            }

            // copy quota
            if (type == QuotaTypes.Copy)
            {
                if (quota.Copy != null)
                {
                    quota.Copy = quota.Copy - pages;
                    modified.Add(type.ToString());
                }
            }

            // scan quota
            if (type == QuotaTypes.Scan)
            {
                if (quota.Scan != null)
                {
                    quota.Scan = quota.Scan - pages;
                    modified.Add(type.ToString());
                }
            }

            // fax quota
            if (type == QuotaTypes.Fax)
            {
                if (quota.Fax != null)
                {
                    quota.Fax = quota.Fax - pages;
                    modified.Add(type.ToString());
                }
            }

            // Entries follow the order of the steps above: Total first, then Color, then the
            // type's own category.
            return modified;
        }

        /// <summary>
        /// Every paper format weighs 1, so all weighted counts in this class equal pages × copies.
        /// </summary>
        public int GetQuotaWeight(PaperFormat format)
        {
            return 1;
        }

        /// <summary>
        /// Reports whether the merged limits from GetEsfQuota still leave room: it returns false if
        /// the effective Total or Print is set and at zero or below, and true otherwise. outMessage
        /// is always set to an empty string.
        /// </summary>
        public bool CheckQuota(IUser user, IDevice device, List<IJob> jobs, out string outMessage)
        {
            bool ret = false;
            string outMessageNotUsed = string.Empty;

            outMessage = outMessageNotUsed;

            var esf_quota = GetEsfQuota(user, device);
            // Limits without a value never block, so a user, device and department with no Total
            // or Print limits always pass.
            if (!CheckQuotaHelper(esf_quota.Total) && !CheckQuotaHelper(esf_quota.Print))
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Returns true only when PreTotalCheck finds no user, device or department total exceeded
        /// by the jobs; the explanatory message is dropped.
        /// </summary>
        public bool CheckTotalQuota(IUser user, IDevice device, List<IJob> jobs)
        {
            string outMessageNotUsed = string.Empty;
            var checker = new QuotaChecker();
            return (checker.PreTotalCheck(user, device, jobs, out outMessageNotUsed) == QuotaCheckerResult.OK);
        }
    }
}
