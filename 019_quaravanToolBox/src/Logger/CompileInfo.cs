/*
 * Exposes one fixed absolute directory string, returned unchanged on every read, named as the
 * solution root.
 */
namespace quaravan.ToolBox.Logger
{
    public static class CompileInfo
    {
        /// <summary>
        ///     The absolute path for the root directory of the project.
        /// </summary>
        public static string SolutionDir => "C:\\workspace_vs\\Projects\\bririTo\\";
    }
}
