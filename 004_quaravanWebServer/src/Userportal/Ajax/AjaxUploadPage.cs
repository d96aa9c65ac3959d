/*
 * Handles the user portal's document upload and the list of queues that accept uploads.
 * UploadDoUpload receives a file already stored at unique_file_path. If uploads are disabled, or
 * the chosen queue is missing or no longer accepts uploads, it deletes the file. Otherwise it logs
 * the upload and hands the file to the WebUploadHandler singleton for that queue. UploadGetData
 * supplies the queue choices the upload form can send back as queueOid.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.FilePrint;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;

namespace quaravan.WebServer.Userportal.Ajax
{
    /// <summary>
    /// Ajax Page for uploading documents in Userportal
    /// </summary>
    internal class AjaxUploadPage
    {
        private readonly IUser user;

        public AjaxUploadPage(IUser user, Lang language)
        {
            this.user = user;
        }

        /// <summary>
        /// Creates a record in the queue of unprocessed documents.
        /// </summary>
        /// <param name="args">
        /// The arguments can contain the following values:
        /// 
        /// "queueOid"       ObjectId of a virtual queue where the document will be uploaded to.
        /// "filename"       The original filename with extension in any document format, e.g. "filename.jpg".
        /// </param>
        public JObject UploadDoUpload(WebRequestArguments args)
        {
            string originalFile = (args.GetString("filename"));
            string uniqueFilePath = (args.GetString("unique_file_path"));
            // When uploads are disabled the caller gets an empty object rather than an error.
            // Deletion failures are swallowed, so a response is always returned.
            if (!Config.UserportalAllowUpload)
            {
                // Delete, as all uploads should be discarded
                try { File.Delete(uniqueFilePath); } catch { }
                return new JObject();
            }

            OID queueOid = args.GetOID("queueOid");
            IQueue queue = DataBase.QueueFactory.FindByOID(queueOid);
            // An unknown OID and a queue that has stopped accepting uploads are handled the same
            // way: the stored file is discarded and an error message is returned.
            if (queue == null || !queue.AcceptsUploads)
            {
                // Delete, as nobody is responsible
                try { File.Delete(uniqueFilePath); } catch { }
                return WebTools.CreateErrorJson(Text.GetText("userportal.upload.error.no_queue"));
            }

            // The log shows the stored file name, not the original one, or "***" when document
            // names must not be recorded.
            string recordFilename = Config.DontRecordDocumentNames ? "***" : Path.GetFileName(uniqueFilePath);
            Logger.Management().Info("User[{0}] uploaded {1} => {2}", user.Name, recordFilename, queue.Name);
            // From this point the stored file is no longer deleted by this method; the item
            // carries both the original name and the stored path to the handler.
            WebUploadItem uploadItem = new WebUploadItem(originalFile, uniqueFilePath, this.user, queue, CreatorType.WEB_UPLOAD);
            WebUploadHandler.GetInstance().AddToQueue(uploadItem);

            // Virtual and direct queues get one success message, and every other queue type gets
            // the other.
            if (queue.Type == QueueType.Virtual || queue.Type == QueueType.Direct)
                return WebTools.CreateSuccessJson(Text.GetText("userportal.upload.success.virtual"));
            else
                return WebTools.CreateSuccessJson(Text.GetText("userportal.upload.success.direct"));
        }

        /// <summary>
        /// Returns the queues that accept uploads.
        /// </summary>
        internal JObject UploadGetData(WebRequestArguments args)
        {
            JObject jsonFrame = new JObject();

            // The type is sent as the integer value of the enum, so the client has to map the
            // numbers back to QueueType.
            var queues = DataBase.QueueFactory.GetAll()
                        .Where(queue => queue.AcceptsUploads)
                        .Select(queue => new JObject() {
                            { "oid",  queue.Oid.ToString() },
                            { "name", queue.Name },
                            { "type", (int)queue.Type }
                        });
            // The query is lazy, so the queues are read and filtered only when this JArray is
            // built.
            jsonFrame.Add("queues", new JArray(queues));

            return jsonFrame;
        }
    }
}
