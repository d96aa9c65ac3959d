/*
 * Turns a string into Base64 text made of a 4-byte length prefix followed by gzip data, and back
 * again. The prefix stores the UTF-8 byte count of the original, so DecompressString can size its
 * buffer before inflating.
 */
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
            // leaveOpen keeps memoryStream usable after the GZipStream is disposed. Disposing it
            // writes the remaining compressed bytes, so the read below must come after this block.
            using (var gzipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
            {
                gzipStream.Write(bytes, 0, bytes.Length);
            }

            memoryStream.Position = 0L;
            var compressed = new byte[memoryStream.Length];
            memoryStream.Read(compressed, 0, compressed.Length);
            var lengthAndCompressed = new byte[compressed.Length + 4];
            Buffer.BlockCopy(compressed, 0, lengthAndCompressed, 4, compressed.Length);
            // The length prefix is in BitConverter byte order, so both ends must share endianness.
            // Example: 5-byte text and 25 gzip bytes give 29 bytes before Base64.
            Buffer.BlockCopy(BitConverter.GetBytes(bytes.Length), 0, lengthAndCompressed, 0, 4);
            return Convert.ToBase64String(lengthAndCompressed);
        }

        public static string DecompressString(string compressedText)
        {
            var lengthAndCompressed = Convert.FromBase64String(compressedText);
            using (var memoryStream = new MemoryStream())
            {
                var length = BitConverter.ToInt32(lengthAndCompressed, 0);
                memoryStream.Write(lengthAndCompressed, 4, lengthAndCompressed.Length - 4);
                var bytes = new byte[length];
                memoryStream.Position = 0L;
                using (var gzipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
                {
                    var offset = 0;
                    int read;
                    // Read may return fewer bytes than asked, so the loop continues until the
                    // prefix length is filled or the stream ends. Any unfilled tail stays as zero
                    // bytes.
                    while (offset < bytes.Length && (read = gzipStream.Read(bytes, offset, bytes.Length - offset)) > 0)
                    {
                        offset += read;
                    }
                }

                return Encoding.UTF8.GetString(bytes);
            }
        }
    }
}
