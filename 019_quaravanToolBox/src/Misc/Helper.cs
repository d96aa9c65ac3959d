using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;

namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// Small stream, file and host helpers.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// The text as a UTF-8 stream positioned at its start.
        /// </summary>
        public static Stream GenerateStreamFromString(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }

        /// <summary>
        /// Copies the rest of the source into the destination; a seekable destination is then rewound
        /// to its start so that it can be read at once.
        /// </summary>
        public static void CopyTo(Stream source, Stream destination)
        {
            CopyTo(source, destination, long.MaxValue);
        }

        /// <summary>
        /// Copies count bytes (or up to the end of the source) from the source into the destination;
        /// a seekable destination is then rewound to its start.
        /// </summary>
        public static void CopyTo(Stream source, Stream destination, long count)
        {
            var buffer = new byte[81920];
            while (count > 0)
            {
                var read = source.Read(buffer, 0, (int)Math.Min(buffer.Length, count));
                if (read <= 0)
                {
                    break;
                }
                destination.Write(buffer, 0, read);
                count -= read;
            }
            destination.Flush();
            if (destination.CanSeek)
            {
                destination.Position = 0;
            }
        }

        /// <summary>
        /// The size in bytes of the files in the folder, with its subfolders when recursive, that
        /// the filter accepts (every file when it is null); 0 for a missing folder.
        /// </summary>
        public static long GetDirectorySize(string path, bool recursive, Func<FileInfo, bool> filter)
        {
            var directory = new DirectoryInfo(path);
            if (!directory.Exists)
            {
                return 0;
            }
            long size = 0;
            foreach (var file in directory.GetFiles("*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
            {
                if (filter == null || filter(file))
                {
                    size += file.Length;
                }
            }
            return size;
        }

        /// <summary>
        /// The value in the largest unit of 1024 that keeps it at least 1, e.g. 1536 -> "1.50 KB";
        /// values below 1024 keep the given unit name ("12 bytes").
        /// </summary>
        public static string FormattedBytes(long value, int decimals, string unit)
        {
            string[] units = { unit, "KB", "MB", "GB", "TB", "PB" };
            decimal size = value;
            var index = 0;
            while (Math.Abs(size) >= 1024 && index < units.Length - 1)
            {
                size /= 1024;
                index++;
            }
            return (index == 0 ? size.ToString("0") : Math.Round(size, decimals).ToString("F" + decimals)) + " " + units[index];
        }

        /// <summary>
        /// The DNS domain this machine belongs to (empty when it belongs to none).
        /// </summary>
        public static string GetLocalDomainName()
        {
            return IPGlobalProperties.GetIPGlobalProperties().DomainName ?? string.Empty;
        }

        public static string ObjectToJson(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
