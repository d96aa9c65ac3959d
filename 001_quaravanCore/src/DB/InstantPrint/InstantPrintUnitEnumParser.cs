using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;

namespace quaravan.Core.DB.InstantPrint
{
    internal static class InstantPrintUnitEnumParser
    {

        /// <summary>
        /// returns all possible values stored in EInstantPrintUnit
        /// </summary>
        /// <returns></returns>
        public static List<EInstantPrintUnit> GetUnitValues()
        {
            // This builds a new list on each call, in enum order sorted by underlying value.
            var values = new List<EInstantPrintUnit>();
            foreach (EInstantPrintUnit item in Enum.GetValues(typeof(EInstantPrintUnit)))
            {
                values.Add(item);
            }
            return values;
        }

        /// <summary>
        /// returns a unit name string associated by given unit item e.g. for hour and preceding count
        /// </summary>
        /// <param name="duration"></param>
        /// <param name="unit"></param>
        /// <param name="shortUnit">returns short form unit instead of long</param>
        /// <returns></returns>
        public static string GetStringFromUnit(long duration, EInstantPrintUnit unit, bool shortUnit = false)
        {
            // Any value other than minutes or hours, including a cast from an undefined number,
            // falls back to the minutes texts.
            switch (unit)
            {
                case EInstantPrintUnit.Minutes:
                    return shortUnit ? Text.GetText("general.time.minutes.short") : Text.GetText("general.time.minute");
                case EInstantPrintUnit.Hours:
                    return shortUnit ? Text.GetText("general.time.hours.short") : Text.GetText("general.time.hour");
                default:
                    return shortUnit ? Text.GetText("general.time.minutes.short") : Text.GetText("general.time.minutes");
            }
        }

        /// <summary>
        /// checks if EInstantPrintUnit contains value e.g. for validation
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool ContainsValue(EInstantPrintUnit value)
        {
            // A value cast from an undefined number is not among the enum values, so it returns
            // false.
            return GetUnitValues().Contains(value);
        }
    }
}
