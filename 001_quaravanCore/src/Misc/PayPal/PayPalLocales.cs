using quaravan.ToolBox.Misc;

namespace quaravan.Core.Misc.PayPal
{
    /// <summary>
    /// The locale the PayPal button is shown in, from the user's language ("de" gives "de_DE"); an
    /// automatic language takes the server's (Config.Language). English or no language gives "en_US".
    /// </summary>
    public static class PayPalLocales
    {
        public static string GetLocale(Lang language)
        {
            if (language == Languages.Auto)
            {
                language = App.Config.Language;
            }
            string code = language == null ? string.Empty : language.ToString().ToLowerInvariant();
            if (code.Length != 2 || code == "en")
            {
                return "en_US";
            }
            return code + "_" + code.ToUpperInvariant();
        }
    }
}
