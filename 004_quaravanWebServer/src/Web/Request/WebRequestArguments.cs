/*
 * Stores request parameters as strings and offers typed getters. Every getter reads through
 * GetStringValue, which returns "" for a missing key, and then converts the text with one of the
 * static Parse helpers, most of which fall back to a default when parsing fails. Adding a single
 * key joins repeated values with "; ", while merging a whole set lets the caller choose which side
 * wins. A merge failure is logged, not thrown, and the stored map is left unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using Newtonsoft.Json.Linq;
using Map = quaravan.ToolBox.Misc.Map<string,string>;
namespace quaravan.WebServer.Web.Request
{
    internal class WebRequestArguments
    {
        /// <summary>
        /// This map is replaced rather than changed in place by the merge Add, and ToMap hands out
        /// this same instance.
        /// </summary>
        private Map rawArgs = new Map();

        public string GetString(string key)
        {
            return GetStringValue(key);
        }
        
        public string GetStringValue(string key)
        {
            if (!rawArgs.ContainsKey(key))
                return string.Empty;
            // A missing key returns "" instead of throwing.
            return rawArgs[key].ToString();
        }

        public List<string> GetStringList(string key)
        {
            // Values are not trimmed: "a, b" gives "a" and " b", and an empty entry in "a,,b" is
            // dropped.
            return ParseStringList(GetStringValue(key));
        }

        internal bool GetBool(string key, bool defaultValue = false)
        {
            // A present value counts as true only if it is "true" in any case; "1" or "yes" give
            // false, and only a missing or empty value gives defaultValue.
            return ParseBool(GetStringValue(key), defaultValue);
        }

        public int GetInteger(string key, int defaultValue = 0)
        {
            // Text that doesn't parse gives the default, e.g. "12abc", or "1; 2" left by a
            // repeated key.
            return ParseInt(GetStringValue(key), defaultValue);
        }

        public long GetLong(string key, long defaultValue = 0)
        {
            return ParseLong(GetStringValue(key), defaultValue);
        }

        public OID GetOID(string key)
        {
            return ParseOid(GetStringValue(key));
        }

        public List<OID> GetOidList(string key)
        {
            return ParseOidList(GetStringValue(key));
        }

        public static List<string> ParseStringList(string commaSeperatedValues)
        {
            return string.IsNullOrEmpty(commaSeperatedValues)
                ? new List<string>()
                : commaSeperatedValues.Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        public static bool ParseBool(string strValue, bool defaultValue = false)
        {
            return string.IsNullOrEmpty(strValue)
                ? defaultValue
                : strValue.ToLowerInvariant() == "true";
        }

        public static int ParseInt(string strValue, int defaultValue = 0)
        {
            int result;
            return int.TryParse(strValue, out result) ? result : defaultValue;
        }

        public static long ParseLong(string strValue, long defaultValue = 0)
        {
            long result;
            return long.TryParse(strValue, out result) ? result : defaultValue;
        }

        public static ushort ParseUshort(string strValue, ushort defaultValue = 0)
        {
            ushort result;
            return ushort.TryParse(strValue, out result) ? result : defaultValue;
        }

        public static OID ParseOid(string strValue)
        {
            return DataBase.Oid.Parse(strValue);
        }

        public static List<OID> ParseOidList(string commaSeperatedValues)
        {
            var valuesAsStrings = ParseStringList(commaSeperatedValues);
            // OIDs whose IsNull is true are dropped from the list.
            return DataBase.Oid.Parse(valuesAsStrings).Where(oid => !oid.IsNull).ToList();
        }

        public static JObject ParseJson(string json)
        {
            // JObject.Parse throws on text that is not a JSON object.
            return JObject.Parse(json);
        }

        //
        // Usefull internal Methods
        //
        public void Add(string key, string value)
        {
            // A null value is ignored, so the key is not created.
            if (value == null)
                return;
            if (rawArgs.ContainsKey(key))
                rawArgs[key] = rawArgs[key] + "; " + value;
            else
                rawArgs.Add(key, value);
        }

        public void Add(WebRequestArguments newParameters, bool overWriteOld)
        {
            try
            {
                if (newParameters == null || newParameters.ToMap().Count == 0)
                    return;

                if (rawArgs == null || rawArgs.Count == 0)
                {
                    // The incoming object's map is taken over directly, so from then on both
                    // objects share one map.
                    rawArgs = newParameters.ToMap();
                    return;
                }

                // With existing {a:1,b:2} and incoming {a:9}, true gives {a:9,b:2} and false keeps
                // {a:1,b:2}.
                if (overWriteOld)
                {
                    rawArgs = newParameters.ToMap().Concat(rawArgs.Where(x => !newParameters.ToMap().ContainsKey(x.Key)))
                        .ToMap(x => x.Key, x => x.Value);
                }
                else
                {
                    rawArgs = rawArgs.Concat(newParameters.ToMap().Where(x => !rawArgs.ContainsKey(x.Key)))
                        .ToMap(x => x.Key, x => x.Value);
                }
            }
            catch (System.Exception e)
            {
                // The assignment to rawArgs happens only after the merge has been fully built, so
                // a failure leaves the old map in place; both sides are dumped here just for the
                // log message.
                var oldArgs = string.Empty;
                if (rawArgs == null)
                    oldArgs = "null";
                else
                {
                    // this try catch block is necessary because ObjectToJson() might fail because
                    // of an unexpected null value somewhere
                    // in this function we handle exceptions and we always want
                    // to throw only the original exception later down the code
                    try
                    {
                        // A failed dump leaves oldArgs as "", so the original exception is the one
                        // that reaches the log.
                        oldArgs = Tools.ObjectToJson(rawArgs);    
                    }
                    catch (System.Exception)
                    {
                        
                    }
                }
                    
                var newArgs = string.Empty;
                if (newParameters == null || newParameters.ToMap() == null)
                    newArgs = "null";
                else
                {
                    try
                    {
                        newArgs = Tools.ObjectToJson(newParameters.ToMap());
                    }
                    catch (System.Exception)
                    {
                        
                    }
                }

                Logger.System().Error("Can't add parameters " + newArgs + " to " + oldArgs + " Exception=" +
                                                   e);
            }
        }

        public Map ToMap()
        {
            return rawArgs;
        }

        internal Map GetMapStartsWith(string startStr)
        {
            Map result = new Map();
            // Keys are copied whole, e.g. the prefix "f_" selects "f_name" under that same key,
            // and the match is case-sensitive.
            foreach (var p in rawArgs)
            {
                if (p.Key.StartsWith(startStr))
                {
                    result.Put(p.Key, p.Value);
                }
            }
            return result;
        }
    }
}
