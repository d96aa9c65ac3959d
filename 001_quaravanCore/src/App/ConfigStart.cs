/*
 * Reads and writes key=value lines in the file at Application.StartConfigPath, keeping a static
 * copy of its lines for reads. GetFileValue reads the file again only after the cached copy is
 * older than configCacheLifeTime. It returns the text after the first '=' of the first line that
 * starts with "key=", converted to the requested type. SetFileValue replaces or appends such a
 * line and expires the cache, so the next read goes back to disk. Both methods catch every
 * exception and fall back to the default value or false.
 */
using System;
using System.Linq;

using quaravan.Core.App;

using quaravan.ToolBox.Misc;
using quaravan.Core.Log;

#region Documentation
/**
 * Klasse to read and write configurations of the Client from Datafiles.
 * **/
#endregion //Documentation

namespace quaravan.Core.App
{
    internal class ConfigStart
    {
        #region Variables
        /// <summary>
        /// Lines of the file as last read; used only while their age is under configCacheLifeTime.
        /// </summary>
        private static string[] configCache;
        /// <summary>
        /// MinValue makes the first GetFileValue read the file; SetFileValue sets it back to
        /// MinValue after each write.
        /// </summary>
        private static DateTime configCacheLastRead = DateTime.MinValue;
        private static int configCacheLifeTime = 5000; //(5 Seconds cachelifetime)
        #endregion //Variables

        #region Functions
        public static TDataType GetFileValue<TDataType>(string key, TDataType defaultValue)
        {
            try
            {
                string[] configData = null;

                // While the file is missing nothing is cached and the time stays expired, so every
                // call checks the disk again and returns the default.
                if (DateTime.Now >= configCacheLastRead.AddMilliseconds(configCacheLifeTime)) //Check if cache is (still) valid
                {
                    if (System.IO.File.Exists(Application.StartConfigPath))
                    {
                        configData = System.IO.File.ReadAllLines(Application.StartConfigPath);
                        configCache = configData;
                        configCacheLastRead = DateTime.Now;
                    }
                }
                else
                {
                    configData = configCache;
                }

                if (configData != null)
                {
                    foreach (string line in configData)
                    {
                        // The first matching line wins. The "=" in the prefix keeps key "Port"
                        // from matching a line "PortRange=...". Example: line "Port=8080" with
                        // GetFileValue<int>("Port", 0) yields 8080.
                        if (line.StartsWith(key + "="))
                        {
                            int i = line.IndexOf('=');
                            // A value that Convert.ChangeType cannot turn into TDataType throws,
                            // and the catch below returns the default.
                            return (TDataType)Convert.ChangeType(line.Substring(i + 1), typeof(TDataType));
                        }
                    }
                }

                //Default values
                return defaultValue;
            }

            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Returns true only when an existing line was replaced. Appending a new key, or any
        /// failure, returns false. The value is written using its default string form.
        /// </summary>
        public static bool SetFileValue<TDataType>(string key, TDataType value)
        {
            bool value_found = false;

            try
            {
                if (!System.IO.Directory.Exists(quaravan.Core.App.Application.StartConfigSettingsDirectory))
                {
                    System.IO.Directory.CreateDirectory(quaravan.Core.App.Application.StartConfigSettingsDirectory);
                }

                if (!System.IO.File.Exists(quaravan.Core.App.Application.StartConfigPath))
                {
                    System.IO.File.Create(quaravan.Core.App.Application.StartConfigPath).Close();
                }

                string[] configData = System.IO.File.ReadAllLines(quaravan.Core.App.Application.StartConfigPath);
                for (int i = 0; i < configData.Length; i++)
                {
                    if (configData[i].StartsWith(key + "="))
                    {
                        configData[i] = string.Format("{0}={1}", key, value);
                        value_found = true;
                        break;
                    }
                }

                if (value_found)
                {
                    // The file is written back with a trailing newline, so a later append starts
                    // on its own line.
                    System.IO.File.WriteAllText(quaravan.Core.App.Application.StartConfigPath, string.Join(Environment.NewLine, configData) + Environment.NewLine);
                }
                else
                {
                    System.IO.File.AppendAllText(quaravan.Core.App.Application.StartConfigPath, string.Format("{0}={1}", key, value) + Environment.NewLine);
                }

                // Expires the read cache so the next GetFileValue sees the value just written.
                configCacheLastRead = DateTime.MinValue;

                return value_found;

            }

            catch
            {
                return value_found;
            }
        }
        #endregion //Functions
    }
}
