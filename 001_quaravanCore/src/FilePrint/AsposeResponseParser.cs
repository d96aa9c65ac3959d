/*
 * Splits one binary conversion response into an eight-byte length, a JSON header of that length,
 * and then a preview block and a document block for each header entry. ParseConvertResponse reads
 * these strictly in stream order, saves each preview as a file and returns the documents as memory
 * streams indexed in step with its out lists.
 */
using quaravan.Core.App;
using quaravan.Core.Log;
using quaravan.ToolBox.Cloud;
using static quaravan.ToolBox.Cloud.AsposeCloudProtocol;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.IO;

namespace quaravan.Core.FilePrint
{
    internal class AsposeResponseParser
    {
        public static List<Stream> ParseConvertResponse(Stream outputStream, out List<string> documentFileId, out List<long> convertionTime
            , string identifier, out string podIdentifier, out List<DocumentAnalyzeData> analyzeData)
        {
            // The out values are set first so every early return hands back empty lists and an
            // empty pod identifier.
            documentFileId = new List<string>();
            convertionTime = new List<long>();
            podIdentifier = string.Empty;
            analyzeData = new List<DocumentAnalyzeData>();

            if (outputStream == null || outputStream.Length == 0)
            {
                return new List<Stream>();
            }

            int longSize = sizeof(long);
            byte[] buffer = new byte[longSize];
            outputStream.Read(buffer, 0, longSize);

            // The length is read in the machine's byte order; on a little-endian host the bytes 10
            // 00 00 00 00 00 00 00 give 16.
            long jsonSize = BitConverter.ToInt64(buffer, 0);
            Stream configStream = new MemoryStream();
            Helper.CopyTo(outputStream, configStream, jsonSize);
            configStream.Position = 0;
            StreamReader sbJson = new StreamReader(configStream);
            string responseObject = sbJson.ReadToEnd();
            sbJson.Close();

            AsposeConvertResponse response = CloudHeader.Deserialize<AsposeConvertResponse>(responseObject);
            podIdentifier = response?.AsposeModuleLogIdentifier ?? string.Empty;
            Logger.General(nameof(ParseConvertResponse)).Info(identifier + "_" + podIdentifier, "Json string length in response: " + responseObject.Length + " bytes");

            if (response == null)
            {
                return new List<Stream>();
            }

            List<Stream> streams = new List<Stream>();
            if (!Directory.Exists(Application.PrintPreviewAbsoluteDir))
            {
                Directory.CreateDirectory(Application.PrintPreviewAbsoluteDir);
            }

            // Zip pairs previews and documents by index and stops at the shorter list; each
            // preview block must be read before its document block because that is their order in
            // the stream.
            foreach (var (preview, document) in response.Previews.Zip(response.Documents))
            { 
                Logger.General(nameof(ParseConvertResponse)).Info(identifier + "_" + podIdentifier, $"Preview '{preview.FileId}' stream length: {preview.Length:n0} bytes");

                // No separator is inserted between the directory and the name, and FileMode.Create
                // overwrites an existing preview with the same id.
                using (var stream = new FileStream(Application.PrintPreviewAbsoluteDir + GetPreviewFileName(preview.FileId) + ".enc", FileMode.Create, FileAccess.ReadWrite))
                {
                    Helper.CopyTo(outputStream, stream, preview.Length);
                }

                Logger.General(nameof(ParseConvertResponse)).Info(identifier + "_" + podIdentifier, $"Document '{preview.FileId}' stream length: {document.Length:n0} bytes");

                Stream stream2 = new MemoryStream();
                Helper.CopyTo(outputStream, stream2, document.Length);
                // Rewound so the caller can read the document from its first byte.
                stream2.Position = 0;
                streams.Add(stream2);
                documentFileId.Add(document.FileId);
                convertionTime.Add(document.ConvertionTime);
                analyzeData.Add(document.DocumentAnalyzeData);
            }

            return streams;
        }

        /// <summary>
        /// Ids containing characters invalid in file names, such as '/', throw out of the parse
        /// loop after earlier previews were already written; a null id passes and yields a file
        /// named only ".enc".
        /// </summary>
        private static string GetPreviewFileName(string fileId)
        {
            if (fileId != null && fileId.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                throw new InvalidDataException("Invalid preview file id: " + fileId);
            }

            return fileId;
        }
    }
}
