using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace quaravan.ToolBox.Misc
{
    public static class StringCompressor
    {
        public static string CompressString(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            var memoryStream = new MemoryStream();
            using (var gzipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
            {
                gzipStream.Write(bytes, 0, bytes.Length);
            }

            memoryStream.Position = 0L;
            var array = new byte[memoryStream.Length];
            memoryStream.Read(array, 0, array.Length);
            var array2 = new byte[array.Length + 4];
            Buffer.BlockCopy(array, 0, array2, 4, array.Length);
            Buffer.BlockCopy(BitConverter.GetBytes(bytes.Length), 0, array2, 0, 4);
            return Convert.ToBase64String(array2);
        }

        public static string DecompressString(string compressedText)
        {
            var array = Convert.FromBase64String(compressedText);
            using (var memoryStream = new MemoryStream())
            {
                var num = global::System.BitConverter.ToInt32(array, 0);
                memoryStream.Write(array, 4, array.Length - 4);
                var array2 = new byte[num];
                memoryStream.Position = 0L;
                using (var gzipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
                {
                    var offset = 0;
                    int read;
                    while (offset < array2.Length && (read = gzipStream.Read(array2, offset, array2.Length - offset)) > 0)
                    {
                        offset += read;
                    }
                }

                return Encoding.UTF8.GetString(array2);
            }
        }
    }
}
