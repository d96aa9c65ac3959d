using Newtonsoft.Json.Linq;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Misc
{
    /// <summary>
    /// The login methods enabled on an HP device (user name and password, PIN, card), for the device
    /// page, and the one it offers first.
    /// </summary>
    public static class LoginMethodHelper
    {
        public static JArray GetLoginMethodsAsJArray(IDevice device)
        {
            JArray methods = new JArray();
            if (device.HpOrNull.LoginMethodUsernamePassword)
            {
                methods.Add(EHpPanelLoginMethod.UsernamePassword.ToString());
            }
            if (device.HpOrNull.LoginMethodPin)
            {
                methods.Add(EHpPanelLoginMethod.Pin.ToString());
            }
            if (device.HpOrNull.LoginMethodCard)
            {
                methods.Add(EHpPanelLoginMethod.Card.ToString());
            }
            return methods;
        }

        public static EHpPanelLoginMethod GetDefaultLoginMethod(IDevice device)
        {
            return device.HpOrNull.LoginMethodPrio;
        }
    }
}
