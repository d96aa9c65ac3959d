using System;
using Newtonsoft.Json.Linq;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Misc
{
    /// <summary>
    /// The panel login types an HP device can be set to, for the device page.
    /// </summary>
    public static class LoginTypeHelper
    {
        public static JArray GetLoginTypesAsJArray(IDevice device)
        {
            return new JArray(Enum.GetNames(typeof(EHpPanelLoginType)));
        }

        public static EHpPanelLoginType GetDefaultLoginType(IDevice device)
        {
            return device.HpOrNull.LoginType;
        }
    }
}
