using quaravan.ToolBox.Misc;

namespace quaravan.Core.App
{
    /// <summary>
    /// One queued command for an EB cloud device (Config.Ewb2SpecialGetSettings,
    /// Ewb2SpecialSetSettings, Ewb2SpecialActions): the device it is for, by serial number, and
    /// the setting to read or write or the action to invoke. The device fetches and removes its
    /// entries at its next request.
    /// </summary>
    public class Ewb2Special
    {
        public string SerialNumber { get; set; }

        public string SettingName { get; set; }

        public Ewb2SettingType SettingType { get; set; }

        public string SettingValue { get; set; }

        public string ActionName { get; set; }
    }
}
