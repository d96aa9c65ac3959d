/*
 * Records where a log call came from. The compiler fills in the calling member, the source file
 * path and the line number. ToString then renders them as the file name, a dot, the member, and
 * the line in square brackets. The log writers attach one instance to every message they build.
 */
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace quaravan.ToolBox.Logger
{
    /// <summary>
    ///     Supporter at logging. Stores the position from where the log was called in form [class].[method]:[line] (see
    ///     ToString)
    /// </summary>
    public sealed class CallerContext
    {
        public CallerContext([CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            this.functionName = functionName;
            // Every character that Path.GetInvalidPathChars reports is removed before the path is
            // parsed. The same loop also runs on the plain type names that LogWriterBase passes
            // in.
            foreach (var item in Path.GetInvalidPathChars())
            {
                filePath = filePath.Replace(item.ToString(), "");
            }

            fileName = Path.GetFileNameWithoutExtension(filePath);
            this.lineNumber = lineNumber;
        }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(fileName);
            stringBuilder.Append(".");
            stringBuilder.Append(functionName);

            // The line is used to determine if the context is partial/ used at creation
            if (lineNumber > 0)
            {
                stringBuilder.Append("[");
                stringBuilder.Append(lineNumber);
                stringBuilder.Append("]");
            }

            return stringBuilder.ToString();
        }

        private int lineNumber;

        private string functionName = string.Empty;

        private string fileName = string.Empty;
    }
}
