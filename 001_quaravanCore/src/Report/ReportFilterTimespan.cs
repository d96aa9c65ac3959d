/*
 * Converts a report period template into a concrete date range based on the local DateTime.Today.
 * Each range is built as a start and an exclusive end. The constructor turns that end into an
 * inclusive bound one millisecond before midnight. The private helpers compute month, quarter,
 * year and rolling ranges for the public entry point.
 */
using quaravan.ToolBox.Misc;
using System;

namespace quaravan.Core.Report
{
    public class ReportFilterTimespan
    {
        public DateTime From { get; private set; }
        public DateTime To { get; private set; }
        /// <summary>
        /// Both bounds are truncated to midnight, and the end is moved back 1 ms. So day 1 of a
        /// month to day 1 of the next month becomes day 1 00:00 to 23:59:59.999 on the last day.
        /// </summary>
        public ReportFilterTimespan(DateTime from, DateTime to)
        {
            From = from.Date;
            To = to.Date.AddMilliseconds(-1);
        }

        /// <summary>
        /// Unknown templates throw NotImplementedException. For Free, an end of DateTime.MaxValue
        /// makes AddDays throw ArgumentOutOfRangeException. All gives From equal to
        /// DateTime.MinValue.
        /// </summary>
        public static ReportFilterTimespan RecalculateTimespanFrom(ReportFilterTimespanTemplate timeTemplate, DateTime from, DateTime to)
        {
            DateTime today = DateTime.Today;
            switch (timeTemplate)
            {
                case ReportFilterTimespanTemplate.All:
                    return new ReportFilterTimespan(DateTime.MinValue, DateTime.MaxValue);

                case ReportFilterTimespanTemplate.Free:
                    to = to.AddDays(1);
                    return new ReportFilterTimespan(from, to);

                case ReportFilterTimespanTemplate.Today:
                    return new ReportFilterTimespan(today, today.AddDays(1));

                case ReportFilterTimespanTemplate.ThisMonth:
                    return CalculateMonthInterval(today);

                case ReportFilterTimespanTemplate.LastMonth:
                    {
                        DateTime statTime = today.AddMonths(-1);
                        return CalculateMonthInterval(statTime);
                    }

                case ReportFilterTimespanTemplate.ThisQuarter:
                    return CalculateQuarterInterval(today);

                // Going back three months always lands in the previous quarter. For example, from
                // month 2 it reaches month 11 of last year, giving that year's fourth quarter.
                case ReportFilterTimespanTemplate.LastQuarter:
                    {
                        DateTime statTime = today.AddMonths(-3);
                        return CalculateQuarterInterval(statTime);
                    }

                case ReportFilterTimespanTemplate.ThisYear:
                    return CalculateYearInterval(today);

                case ReportFilterTimespanTemplate.LastYear:
                    {
                        DateTime statTime = today.AddYears(-1);
                        return CalculateYearInterval(statTime);
                    }

                case ReportFilterTimespanTemplate.Month1:
                    {
                        const int nextMonth = 1;
                        return CalculatePreviousMonthInterval(nextMonth);
                    }

                case ReportFilterTimespanTemplate.Month3:
                    {
                        const int nextMonth = 3;
                        return CalculatePreviousMonthInterval(nextMonth);
                    }

                case ReportFilterTimespanTemplate.Month6:
                    {
                        const int nextMonth = 6;
                        return CalculatePreviousMonthInterval(nextMonth);
                    }

                case ReportFilterTimespanTemplate.Month12:
                    {
                        const int nextMonth = 12;
                        return CalculatePreviousMonthInterval(nextMonth);
                    }
            }

            throw new NotImplementedException(timeTemplate + " not supported");
        }

        public static ReportFilterTimespan RecalculateTimespanFrom(DB.IReportFilter reportFilter)
        {
            return RecalculateTimespanFrom(reportFilter.PeriodTemplate, reportFilter.PeriodDateFrom, reportFilter.PeriodDateTo);
        }

        private static ReportFilterTimespan CalculateMonthInterval(DateTime today)
        {
            DateTime from = new DateTime(today.Year, today.Month, 1);
            DateTime to = from.AddMonths(1);

            return new ReportFilterTimespan(from, to);
        }

        private static ReportFilterTimespan CalculateQuarterInterval(DateTime today)
        {
            // Rounds the month up to its quarter's last month. Month 5 gives ceil(5/3f) = 2, times
            // 3 = 6, so the range runs from day 1 of month 4 to the end of month 6.
            int lastMonthInCurrentQuarter = (int)(Math.Ceiling(today.Month / 3f) * 3);
            DateTime from = new DateTime(today.Year, lastMonthInCurrentQuarter - 2, 1);
            DateTime to = from.AddMonths(3);

            return new ReportFilterTimespan(from, to);
        }

        private static ReportFilterTimespan CalculateYearInterval(DateTime today)
        {
            DateTime from = new DateTime(today.Year, 1, 1);
            DateTime to = from.AddYears(1);

            return new ReportFilterTimespan(from, to);
        }

        /// <summary>
        /// A rolling window ending with today. For example, 3 on the 15th runs from the 15th three
        /// months earlier through the end of the current day.
        /// </summary>
        private static ReportFilterTimespan CalculatePreviousMonthInterval(int nextMonth)
        {
            DateTime todayDate = DateTime.Today;
            DateTime from = todayDate.AddMonths(-nextMonth);
            DateTime to = todayDate.AddDays(1);

            return new ReportFilterTimespan(from, to);
        }
    }
}
