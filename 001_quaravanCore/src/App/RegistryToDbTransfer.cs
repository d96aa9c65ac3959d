using Microsoft.Win32;
using quaravan.Core.Log;
using System;
using quaravan.ToolBox.Misc;
using System.Collections.Generic;
using System.Linq;

namespace quaravan.Core.App
{
    public class RegistryToDbTransfer
    {
        private static readonly string REGISTRY_ROOT = $"{Registry.LocalMachine.ToString()}\\SOFTWARE\\{ApplicationInfo.Product.Name}\\DataManager\\Config";
        private static readonly string COPIED_TO_DB = "CopiedToDb";

        private static readonly List<String> START_CONFIGS_LIST = new List<String>()
        {
            nameof(Config.DevelopmentMode),
            nameof(Config.StartMongoDB),
            nameof(Config.MongoDbPort),
            nameof(Config.MongoDbLogging),
            nameof(Config.MongoDbCache),
            nameof(Config.MongoDbCustomStartParameters)
        };

        public static void CopyStartRegistryConfigsToFile()
        {
            using (RegistryKey registryParams = Registry.LocalMachine.OpenSubKey(REGISTRY_ROOT.ReplaceFirst($"{Registry.LocalMachine.ToString()}\\", ""), true))
            {
                if (registryParams == null)
                {
                    Logger.General().Info("Registry", $"There are no registry key in this folder: {REGISTRY_ROOT}");
                    return;
                }

                string[] registryKeys = registryParams.GetValueNames();
                foreach (string value in START_CONFIGS_LIST)
                {
                    if (registryKeys.Contains(value))
                    {
                        switch (value)
                        {
                            case nameof(Config.DevelopmentMode):
                                Config.DevelopmentMode = (int)registryParams.GetValue(value) == 1;
                                break;

                            case nameof(Config.StartMongoDB):
                                Config.StartMongoDB = (int)registryParams.GetValue(value) == 1;
                                break;

                            case nameof(Config.MongoDbPort):
                                Config.MongoDbPort = (int)registryParams.GetValue(value);
                                break;

                            case nameof(Config.MongoDbLogging):
                                Config.MongoDbLogging = (int)registryParams.GetValue(value) == 1;
                                break;

                            case nameof(Config.MongoDbCache):
                                Config.MongoDbCache = (int)registryParams.GetValue(value);
                                break;

                            case nameof(Config.MongoDbCustomStartParameters):
                                Config.MongoDbCustomStartParameters = (string)registryParams.GetValue(value);
                                break;
                        }
                        Logger.General().Info("Registry", "Config setting '{0}' is copied to File.", value);
                    }
                }
            }
        }

        public static bool ConfigRegistryShouldBeCopiedToDb()
        {
            using (RegistryKey registryParams = Registry.LocalMachine.OpenSubKey(REGISTRY_ROOT.ReplaceFirst($"{Registry.LocalMachine.ToString()}\\", ""), true))
            {
                if (registryParams == null)
                {
                    Logger.General().Info("Registry", $"There are no registry key in this folder: {REGISTRY_ROOT}");
                    return false;
                }

                return (int)registryParams.GetValue(COPIED_TO_DB, 0) == 1 ? false : true;
            }
        }

        public static void CopyRegistryConfigsToDb()
        {
            using (RegistryKey registryParams = Registry.LocalMachine.OpenSubKey(REGISTRY_ROOT.ReplaceFirst($"{Registry.LocalMachine.ToString()}\\", ""), true))
            {
                if (registryParams == null)
                {
                    Logger.General().Info("Registry", $"There are no registry key in this folder: {REGISTRY_ROOT}");
                    return;
                }

                string[] registryKeys = registryParams.GetValueNames();
                Array.Sort(registryKeys);
                foreach (string value in registryKeys)
                {
                    if (!START_CONFIGS_LIST.Contains(value))
                    {
                        Object regValue = registryParams.GetValue(value);
                        DB.DataBase.ConfigFactory.SetValue(value, regValue);
                        Logger.General().Info("Registry", "Config setting '{0}' is copied to database.", value);
                    }

                }
            }
        }
        public static void MarkRegistryAsCopied()
        {
            using (RegistryKey registryParams = Registry.LocalMachine.OpenSubKey(REGISTRY_ROOT.ReplaceFirst($"{Registry.LocalMachine.ToString()}\\", ""), true))
            { 
                if (registryParams != null)
                    registryParams.SetValue(COPIED_TO_DB, 1, RegistryValueKind.DWord);
            }
        }
    }
}
