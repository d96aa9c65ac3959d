/*
 * Holds the bridge settings as DWORD values under a per-product registry key, reading them on
 * every get with no caching. The app name depends on process bitness: an 8-byte pointer (64-bit
 * process) picks one name, a 32-bit process picks the other. As a result, the two builds read
 * separate keys.
 */
using Microsoft.Win32;
using quaravan.ToolBox.Misc;

namespace quaravan.PmBridge.Misc
{
    internal sealed class Config
    {
        private static string appName = (System.IntPtr.Size == 8) ? "DataManager" : "PrinterManager";

        /// <summary>
        /// The full path includes the hive name because the static Registry.GetValue and SetValue
        /// need it.
        /// </summary>
        public static readonly string mainKey = $"{Registry.LocalMachine.ToString()}\\SOFTWARE\\{ApplicationInfo.Product.Name}\\{appName}\\Config";

        static Config()
        {
            // Registry.GetValue returns null instead of the default when the key itself is
            // missing. Creating the key here means the int casts below receive the defaults when a
            // value is absent.
            Registry.LocalMachine.CreateSubKey($"SOFTWARE\\{ApplicationInfo.Product.Name}\\{appName}\\Config");
        }

        private Config()
        {

        }

        public static bool LogDataPrinterManagerCommunication
        {
            get
            {
                //default: Off (0)
                return ((int)Registry.GetValue(mainKey, nameof(LogDataPrinterManagerCommunication), 0) != 0);
            }
            set
            {
                Registry.SetValue(mainKey, nameof(LogDataPrinterManagerCommunication), value ? 1 : 0, RegistryValueKind.DWord);
            }
        }


        public static bool CryptDataPrinterManagerCommunication
        {
            get
            {
                //default: On (1)
                return ((int)Registry.GetValue(mainKey, nameof(CryptDataPrinterManagerCommunication), 1) != 0);
            }
            set
            {
                Registry.SetValue(mainKey, nameof(CryptDataPrinterManagerCommunication), value ? 1 : 0, RegistryValueKind.DWord);
            }
        }

        public static int PmBridgeBufferSize
        {
            get
            {
                //default: 65536
                return (int)Registry.GetValue(mainKey, nameof(PmBridgeBufferSize), 65536);
            }
            set
            {
                Registry.SetValue(mainKey, nameof(PmBridgeBufferSize), value, RegistryValueKind.DWord);
            }
        }
    }
}
