namespace quaravan.Core.App
{
    /// <summary>
    /// Text keys named in code, for Misc.Text.GetText.
    /// </summary>
    public static class TextID
    {
        public const string Unknown = "general.unknown";
    }
}
