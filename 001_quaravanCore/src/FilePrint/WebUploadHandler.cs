/*
 * Prints uploaded files in the background by passing each WebUploadItem's file to
 * FilePrinter.Print and deleting the file afterwards. In cloud mode every item gets its own
 * thread. Otherwise items wait in a shared queue that one worker thread drains, and the processing
 * flag tells AddToQueue whether such a worker is already running. Wherever both locks are held,
 * processingLock is taken before handlerQueueLock.
 */
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace quaravan.Core.FilePrint
{
    public class WebUploadHandler
    {
        private static WebUploadHandler singleton;

        private Queue<WebUploadItem> handlerQueue;
        private bool processing;

        private readonly object handlerQueueLock = new object();
        private readonly object processingLock = new object();

        /// <summary>
        /// Creates the instance on the first call and returns that same instance on later calls.
        /// </summary>
        public static WebUploadHandler GetInstance()
        {
            if (singleton == null)
            {
                singleton = new WebUploadHandler();
            }
            return singleton;
        }

        private WebUploadHandler()
        {
            handlerQueue = new Queue<WebUploadItem>();
        }

        public void AddToQueue(WebUploadItem item)
        {
            if (Core.App.Config.CloudMode)
            {
                new Thread(new ThreadStart(() => ProcessAsync(item))){Name = ToolBox.Cloud.SmallBusiness.GetNameForThread()}.Start();
                return;
            }

            bool proc = false;
            lock (processingLock)
            {
                lock (handlerQueueLock)
                    handlerQueue.Enqueue(item);
                // The old flag is read and the new one set under one lock, so among racing callers
                // only the one that saw false starts a worker.
                proc = processing;
                processing = true;
            }

            if (!proc)
            {
                new Thread(new ThreadStart(() => ProcessAsync())){Name = ToolBox.Cloud.SmallBusiness.GetNameForThread()}.Start();

            }
        }

        public static string WorkflowId { get; private set; } = string.Empty;

        /// <summary>
        /// Clearing processing under the same lock that AddToQueue uses means an item added at the
        /// same moment is either seen here or makes AddToQueue start a new worker.
        /// </summary>
        private bool HasQueuedItems()
        {
            lock (processingLock)
            {
                lock (handlerQueueLock)
                    if (handlerQueue.Count > 0)
                        return true;
                processing = false;
                return false;
            }
        }

        private void ProcessAsync(WebUploadItem currentItem = null)
        {
            FileStream secondfileSteam = null;
            try
            {
                if (!Core.App.Config.CloudMode)
                    lock (processingLock)
                        processing = true;
                while ((!Core.App.Config.CloudMode && HasQueuedItems()) || Core.App.Config.CloudMode)
                {
                    // WorkflowId is static, so it holds the hash of whichever item a worker most
                    // recently began.
                    if (Core.App.Config.CloudMode)
                        WorkflowId = currentItem.GetHashCode().ToString();
                    else
                        lock (handlerQueueLock)
                        {
                            currentItem = handlerQueue.Dequeue();
                            WorkflowId = currentItem.GetHashCode().ToString();
                            processing = true;
                        }
                    try
                    {
                        // A missing file ends a cloud-mode thread and skips to the next item
                        // otherwise; the finally block below still runs in both cases.
                        if (!File.Exists(currentItem.UniqueFilepath))
                        {
                            if (Core.App.Config.CloudMode)
                                return;
                            continue;
                        }
                        Stream stream;
                        // Files with the .enc extension are decrypted. Outside cloud mode the
                        // decrypted content is first read fully into memory and the crypto stream
                        // is disposed, while in cloud mode the crypto stream is printed directly.
                        if (new FileInfo(currentItem.UniqueFilepath).Extension.Equals(".enc"))
                        {
                            stream = Crypter.GetCsDecrypt(currentItem.UniqueFilepath, out secondfileSteam);
                            if (!Core.App.Config.CloudMode)
                                using (Stream cryptoStream = stream)
                                    stream = Crypter.GetDecryptedCryptoStreamAsMemoryStream(stream as System.Security.Cryptography.CryptoStream);
                            using (stream)
                                FilePrinter.Print(
                                    currentItem.Filename,
                                    stream,
                                    currentItem.User,
                                    currentItem.Queue,
                                    currentItem.CreatorType);
                        }
                        else
                        {
                            using (FileStream fs = new FileStream(currentItem.UniqueFilepath, FileMode.Open))
                                FilePrinter.Print(
                                    currentItem.Filename,
                                    fs,
                                    currentItem.User,
                                    currentItem.Queue,
                                    currentItem.CreatorType);
                        }
                    }
                    catch (Exception e)
                    {
                        // An error on one item is logged and the loop moves on, so the rest of the
                        // queue still gets drained.
                        Core.Log.Logger.System().Error(e);
                    }
                    finally
                    {
                        try
                        {
                            // The upload file is removed whether printing succeeded or failed;
                            // errors while deleting are ignored.
                            File.Delete(currentItem.UniqueFilepath);
                        }
                        catch { }
                    }
                    // A cloud-mode thread handles only the item it was started with.
                    if (Core.App.Config.CloudMode)
                        break;
                }
            }
            catch (Exception e)
            {
                Core.Log.Logger.System().Error(e);
            }
        }
    }
}
