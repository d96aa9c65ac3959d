namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// Render modes of a job as written into the PJL RENDERMODE and kept in the job's RenderMode.
    /// </summary>
    public static class EbxRenderModes
    {
        public const string AUTO = "AUTO";
        public const string COLOR = "COLOR";
        public const string GRAYSCALE = "GRAYSCALE";
        public const string TWINCOLOR = "TWINCOLOR";
        public const string ERASABLEBLUE = "ERASABLEBLUE";
    }
}
