/*
 * Turns instant-print durations in minutes into readable text, and checks a value against the
 * configured list of durations. AsUnitString gets its unit words from InstantPrintUnitEnumParser,
 * which reads them from text keys, so the output depends on the loaded texts.
 */
using static quaravan.Core.DB.DataBase;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB.InstantPrint
{

    public static class InstantPrintDurationHelper
    {
        private const long MINUTES_PER_HOUR = 60;

        /// <summary>
        /// checks if durations contain value e.g. for validation
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool ContainsValue(long value)
        {
            // The value is valid only if it appears exactly in the list that
            // InstantPrintConfigFactory returns at call time.
            return InstantPrintConfigFactory.GetDurations().Contains(value);
        }

        /// <summary>
        /// converts an duration in minutes into a string representation e.g. 60 -> "1 h"
        /// </summary>
        /// <param name="durationMinutes"></param>
        /// <param name="shortUnit"></param>
        /// <returns></returns>
        public static string AsUnitString(long durationMinutes, bool shortUnit = false)
        {
            string result;
            // Values under one hour, including zero and negatives, print as plain minutes, e.g. 45
            // gives "45" followed by the minute unit.
            if (durationMinutes < MINUTES_PER_HOUR)
            {
                var unit = InstantPrintUnitEnumParser.GetStringFromUnit(durationMinutes, EInstantPrintUnit.Minutes, shortUnit);
                result = $"{durationMinutes} {unit}";
                return result;
            }
            else
            {
                // Integer division and remainder split the total, e.g. 90 gives 1 hour and 30
                // minutes, and 120 gives 2 hours and 0 minutes.
                var duration_hours = durationMinutes / MINUTES_PER_HOUR;
                var duration_minutes = durationMinutes % MINUTES_PER_HOUR;
                var hourUnit = InstantPrintUnitEnumParser.GetStringFromUnit(duration_hours, EInstantPrintUnit.Hours, shortUnit);
                var minuteUnit = InstantPrintUnitEnumParser.GetStringFromUnit(duration_minutes, EInstantPrintUnit.Minutes, shortUnit);
                var durationHoursText = "";
                var durationMinutesText = "";
                var glue = "";
                if (duration_hours > 0)
                {
                    durationHoursText = $"{duration_hours} {hourUnit}";
                }
                if (duration_minutes > 0)
                {
                    durationMinutesText = $"{duration_minutes} {minuteUnit}";
                }
                // The space is added only when both parts are present, so 120 gives just the hour
                // part with no trailing space.
                if (duration_hours > 0 && duration_minutes > 0)
                {
                    glue = " ";
                }
                result = $"{durationHoursText}{glue}{durationMinutesText}";
                return result;
            }
        }
    }
}
