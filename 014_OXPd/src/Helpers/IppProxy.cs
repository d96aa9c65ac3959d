/*
 * Builds IPP requests for printing, job queries, job cancelling and entering or leaving
 * priority-print, posts each one to the printer, and wraps the reply in an IppResponse. Each
 * public operation fills an operation attributes group with charset, language and printer-uri plus
 * its own items, optionally adds a job attributes group, and sets the operation id on a new
 * IppRequest. It then hands the request to SendRequest, which serialises it with ToArray, posts it
 * over HTTPS to the hostname and path given at construction, and reads the whole reply into
 * memory. The only state is hostname, ippPath and an admin password, all set before any request;
 * Dispose clears them, so the proxy is not meant to be used after Dispose or Close.
 */
using System;
using System.Linq;
using System.Threading;

using System.Net;
using System.IO;

namespace OXPd.Helpers
{
    /// <summary>
    /// A sample implementation of an IPP proxy using web requests/responses.
    /// </summary>
    public class IppProxy : IIppProxy
    {
        /* A HttpWebRequest instance can be used to send just one request, 
         * therefore we create a new one each time sendRequest() is called.
         */
        private string hostname;
        private string ippPath;
        /// <summary>
        /// Set only inside Dispose(true), so a second Dispose or Close does nothing.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Set and read through AdminPassword and cleared on Dispose; no request built in this
        /// class includes it.
        /// </summary>
        private string adminPassword;

        /// <summary>
        /// Neither argument is checked here; both are concatenated into printer-uri and into the
        /// POST URL on every request.
        /// </summary>
        public IppProxy(string hostname, string ippPath)
        {
            this.hostname = hostname;
            this.ippPath = ippPath;
        }

        /* Trigger priority print for an anonymous user.
         * For more detail, see IPP 2.0 Spec, 6.9 and 6.10. 
         */
        public IppResponse PriorityPrintEnter(string uiContextId)
        {
            return priorityPrint(uiContextId, IppConstants.IppOperation.IPP_PRIORITY_PRINT_ENTER);
        }

        public IppResponse PriorityPrintExit(string uiContextId)
        {
            return priorityPrint(uiContextId, IppConstants.IppOperation.IPP_PRIORITY_PRINT_EXIT);
        }

        /// <summary>
        /// Sends only an operation group. Unlike the print methods, it always adds
        /// priority-print-auth-cookie, whatever uiContextId holds.
        /// </summary>
        private IppResponse priorityPrint(string uiContextId, IppConstants.IppOperation operationId)
        {
            // Operation attributes
            IppAttributeGroup attributeGroup = new IppAttributeGroup(IppConstants.IppTag.IPP_TAG_OPERATION);
            // Charset and then natural language must open every operation group in IPP, so each
            // request built in this class starts with these two, in this order.
            attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_CHARSET, IppConstants.AttributeNameCharSet, "utf-8");
            attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_LANGUAGE, IppConstants.AttributeNameNaturalLanguage, "en-us");
            // printer-uri uses the http scheme, while SendRequest builds its own https URL from
            // the same hostname and ippPath.
            attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_URI, IppConstants.AttributeNamePrinterUri, "http://" + this.hostname + this.ippPath);

            attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_TEXT, IppConstants.AttributeNamePriorityPrintAuthCookie, uiContextId);

            // Create request
            IppRequest request = new IppRequest();
            request.SetOperationId(operationId);
            request.AddAttributeGroup(attributeGroup);

            // Send
            return this.SendRequest(request);
        }

        /* Send Print-Job request.
         */
        public IppResponse PrintJob(string uiContextId, byte[] printJobData, int copies, bool duplex, string colorMode)
        {
            // Passes null finishingOptions, so the finishings loop is skipped and no finishings
            // attribute is sent.
            return this.PrintJobWithFinishing(uiContextId, printJobData, copies, duplex, colorMode, null);
        }

        /* Send Print-Job request with finishing options.
         */
        public IppResponse PrintJobWithFinishing(string uiContextId, byte[] printJobData, int copies, bool duplex, string colorMode, int[] finishingOptions)
        {
            // Create request
            IppRequest request = new IppRequest();
            request.SetOperationId(IppConstants.IppOperation.IPP_PRINT_JOB);
            // Data carries the document bytes; this method neither inspects them nor sends a
            // document-format attribute.
            request.Data = printJobData;

            // Operation attributes
            IppAttributeGroup attributeGroup = new IppAttributeGroup(IppConstants.IppTag.IPP_TAG_OPERATION);
            attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_CHARSET, IppConstants.AttributeNameCharSet, "utf-8");
            attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_LANGUAGE, IppConstants.AttributeNameNaturalLanguage, "en-us");
            attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_URI, IppConstants.AttributeNamePrinterUri, "http://" + this.hostname + this.ippPath);
            // When uiContextId is null, the job goes out with no priority-print-auth-cookie.
            if (uiContextId != null)
            {
                attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_TEXT, IppConstants.AttributeNamePriorityPrintAuthCookie, uiContextId);
            }
            request.AddAttributeGroup(attributeGroup);

            // Job attributes
            IppAttributeGroup jobAttributeGroup = new IppAttributeGroup(IppConstants.IppTag.IPP_TAG_JOB);
            // copies is sent as given, and zero or negative counts are not rejected here.
            jobAttributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_INTEGER, "copies", copies);
            // Every job asks for collated copies of separate documents, with no parameter to
            // change it.
            jobAttributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_KEYWORD, "multiple-document-handling", "separate-documents-collated-copies");

            if (duplex)
            {
                // Only long-edge duplex can be requested; with duplex false no sides attribute is
                // sent at all.
                jobAttributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_KEYWORD, "sides", "two-sided-long-edge");
            }

            // IsNullOrEmpty runs before the list lookup, and a value not in ColorModes is dropped
            // without any error.
            if (!String.IsNullOrEmpty(colorMode) && IppConstants.ColorMode.ColorModes.Contains(colorMode))
            {
                jobAttributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_KEYWORD, "print-color-mode", colorMode);
            }

            // finishings
            if (finishingOptions != null)
            {
                // Element 0 is added under the name finishings and each later element under the
                // name "0000", as written; for example {4, 20} gives finishings=4, then 0000=20.
                // An empty array adds nothing, though the job group is still sent.
                for (int i = 0; i < finishingOptions.Length; i++)
                {
                    if (i == 0)
                    {
                        jobAttributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_ENUM, "finishings", finishingOptions[i]);
                    }
                    else
                    {
                        jobAttributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_ENUM, "0000", finishingOptions[i]);
                    }
                }
            }

            // The job group is added after the operation group, which IPP requires to come first
            // in a request.
            request.AddAttributeGroup(jobAttributeGroup);

            // Send
            return this.SendRequest(request);
        }

        /* Send Print-URI request.
         */
        public IppResponse PrintURI(string documentUri, string userName, string password, string cookie, string uiContextId, int copies, bool duplex, string colorMode)
        {
            // Delegates with null finishingOptions; Print-URI sends no document bytes, only
            // documentUri for the printer to fetch.
            return this.PrintURIWithFinishing(documentUri, userName, password, cookie, uiContextId, copies, duplex, colorMode, null);
        }

        /* Send Print-URI request with finishing options.
         */
        public IppResponse PrintURIWithFinishing(string documentUri, string userName, string password, string cookie, string uiContextId, int copies, bool duplex, string colorMode, int[] finishingOptions)
        {
            // Create request
            IppRequest request = new IppRequest();
            request.SetOperationId(IppConstants.IppOperation.IPP_PRINT_URI);

            // Operation attributes
            IppAttributeGroup attributeGroup = new IppAttributeGroup(IppConstants.IppTag.IPP_TAG_OPERATION);
            attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_CHARSET, IppConstants.AttributeNameCharSet, "utf-8");
            attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_LANGUAGE, IppConstants.AttributeNameNaturalLanguage, "en-us");
            attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_URI, IppConstants.AttributeNamePrinterUri, "http://" + this.hostname + this.ippPath);
            // documentUri is added with a URI tag and is not validated here.
            attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_URI, IppConstants.AttributeNameDocumentUri, documentUri);
            
            // userName and password are each added only when non-null; an empty string is still
            // sent.
            if (userName != null)
            {
                attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_TEXT, IppConstants.AttributeNamePrintUriUserName, userName);
            }

            if (password != null)
            {
                attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_TEXT, IppConstants.AttributeNamePrintUriPassword, password);
            }

            // Null or empty cookies are skipped. Longer ones are cut into pieces of at most 1023
            // characters; the first piece is named print-uri-cookie, and each later one is built
            // by the two-argument CreateIppAttribute, which takes no name.
            if (cookie != null && cookie.Length > 0)
            {
                // MAX = 1023
                if (cookie.Length <= 1023)
                {
                    IIppAttribute cookieAttribute = IppAttributeFactory.CreateIppAttribute(IppConstants.IppTag.IPP_TAG_TEXT, IppConstants.AttributeNamePrintUriCookie, cookie);
                    attributeGroup.AddAttribute(cookieAttribute);
                }
                else
                {
                    // For a 2500-character cookie, the pieces are 0 to 1022 (1023 chars), then
                    // 1023 to 2045 (1023 chars, since 2500 > 2046), then 2046 to 2499 (454 chars,
                    // since 2500 <= 3069).
                    String cookiePiece = cookie.Substring(0, 1023);
                    IIppAttribute cookieAttribute = IppAttributeFactory.CreateIppAttribute(IppConstants.IppTag.IPP_TAG_TEXT, IppConstants.AttributeNamePrintUriCookie, cookiePiece);
                    attributeGroup.AddAttribute(cookieAttribute);

                    if (cookie.Length <= 1023+1023)
                    {
                        String cookiePiece2 = cookie.Substring(1023, cookie.Length - 1023);
                        IIppAttribute cookieAttribute2 = IppAttributeFactory.CreateIppAttribute(IppConstants.IppTag.IPP_TAG_TEXT, cookiePiece2);
                        attributeGroup.AddAttribute(cookieAttribute2);
                    }
                    else
                    {
                        String cookiePiece2 = cookie.Substring(1023, 1023);
                        IIppAttribute cookieAttribute2 = IppAttributeFactory.CreateIppAttribute(IppConstants.IppTag.IPP_TAG_TEXT, cookiePiece2);
                        attributeGroup.AddAttribute(cookieAttribute2);
                        if (cookie.Length <= 1023+1023+1023)
                        {
                            String cookiePiece3 = cookie.Substring(1023 + 1023, cookie.Length - 1023 - 1023);
                            IIppAttribute cookieAttribute3 = IppAttributeFactory.CreateIppAttribute(IppConstants.IppTag.IPP_TAG_TEXT, cookiePiece3);
                            attributeGroup.AddAttribute(cookieAttribute3);
                        }
                        else
                        {
                            String cookiePiece3 = cookie.Substring(1023 + 1023, 1023);
                            IIppAttribute cookieAttribute3 = IppAttributeFactory.CreateIppAttribute(IppConstants.IppTag.IPP_TAG_TEXT, cookiePiece3);
                            attributeGroup.AddAttribute(cookieAttribute3);

                            if (cookie.Length <= 1023 + 1023 + 1023 + 1023)
                            {
                                String cookiePiece4 = cookie.Substring(1023 + 1023 + 1023, cookie.Length - 1023 - 1023 - 1023);
                                IIppAttribute cookieAttribute4 = IppAttributeFactory.CreateIppAttribute(IppConstants.IppTag.IPP_TAG_TEXT, cookiePiece4);
                                attributeGroup.AddAttribute(cookieAttribute4);
                            }
                            else
                            {
                                // No more than four pieces are made, so characters past index 4091
                                // (4 x 1023) are not sent; a 5000-character cookie loses its last
                                // 908.
                                String cookiePiece4 = cookie.Substring(1023 + 1023 + 1023, 1023);
                                IIppAttribute cookieAttribute4 = IppAttributeFactory.CreateIppAttribute(IppConstants.IppTag.IPP_TAG_TEXT, cookiePiece4);
                                attributeGroup.AddAttribute(cookieAttribute4);
                            }
                        }
                    }
                }
            }

            // The priority-print cookie follows the print-URI credentials in the operation group
            // and is left out when uiContextId is null.
            if (uiContextId != null)
            {
                attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_TEXT, IppConstants.AttributeNamePriorityPrintAuthCookie, uiContextId);
            }
            request.AddAttributeGroup(attributeGroup);

            // Job attributes
            IppAttributeGroup jobAttributeGroup = new IppAttributeGroup(IppConstants.IppTag.IPP_TAG_JOB);
            jobAttributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_INTEGER, "copies", copies);
            jobAttributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_KEYWORD, "multiple-document-handling", "separate-documents-collated-copies");

            if (duplex)
            {
                jobAttributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_KEYWORD, "sides", "two-sided-long-edge");
            }
            if (!String.IsNullOrEmpty(colorMode) && IppConstants.ColorMode.ColorModes.Contains(colorMode))
            {
                jobAttributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_KEYWORD, "print-color-mode", colorMode);
            }

            // finishings
            if (finishingOptions != null)
            {
                // Finishings are encoded the same way as in PrintJobWithFinishing; this copy also
                // writes the first value and the job group's ToString output to the console.
                for (int i=0; i<finishingOptions.Length; i++)
                {
                    if (i == 0)
                    {
                        jobAttributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_ENUM, "finishings", finishingOptions[i]);
                        System.Console.WriteLine(finishingOptions[i]);
                    }
                    else
                    {
                        jobAttributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_ENUM, "0000", finishingOptions[i]);
                    }
                }

                System.Console.Write(jobAttributeGroup.ToString());
            }

            request.AddAttributeGroup(jobAttributeGroup);

            return this.SendRequest(request);
        }

        /* Send a Get-Job-Attributes request for the specified job-id
         */
        public IppResponse GetJobAttributes(int jobId)
        {
            // The job is selected by job-id together with printer-uri, and no requested-attributes
            // list is sent.
            IppAttributeGroup attributeGroup = new IppAttributeGroup(IppConstants.IppTag.IPP_TAG_OPERATION);
            attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_CHARSET, IppConstants.AttributeNameCharSet, "utf-8");
            attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_LANGUAGE, IppConstants.AttributeNameNaturalLanguage, "en-us");
            attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_URI, IppConstants.AttributeNamePrinterUri, "http://" + this.hostname + this.ippPath);
            attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_INTEGER, IppConstants.AttributeNameJobId, jobId);

            IppRequest request = new IppRequest();
            request.SetOperationId(IppConstants.IppOperation.IPP_GET_JOB_ATTRIBUTES);
            request.AddAttributeGroup(attributeGroup);

            return this.SendRequest(request);
        }

        /* Send a Get-Printer-Attributes request.
         */
        public IppResponse GetPrinterAttributes()
        {
            // Delegates with null, which the IsNullOrEmpty check below treats as no format.
            return this.GetPrinterAttributes(null);
        }

        /* Send a Get-Printer-Attributes request.
         */
        public IppResponse GetPrinterAttributes(string format)
        {
            IppAttributeGroup attributeGroup = new IppAttributeGroup(IppConstants.IppTag.IPP_TAG_OPERATION);
            attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_CHARSET, IppConstants.AttributeNameCharSet, "utf-8");
            attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_LANGUAGE, IppConstants.AttributeNameNaturalLanguage, "en-us");
            attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_URI, IppConstants.AttributeNamePrinterUri, "http://" + this.hostname + this.ippPath);

            // Null and empty formats are treated alike: no document-format is sent.
            if (!String.IsNullOrEmpty(format))
            {
                attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_MIMETYPE, IppConstants.AttributeNameDocumentFormat, format);
            }

            IppRequest request = new IppRequest();
            request.SetOperationId(IppConstants.IppOperation.IPP_GET_PRINTER_ATTRIBUTES);
            request.AddAttributeGroup(attributeGroup);

            return this.SendRequest(request);
        }

        /* Send a Cancel-Job request for the specified job-id
         */
        public IppResponse CancelJob(int jobId)
        {
            // Builds the same operation group as GetJobAttributes; only the operation id differs.
            IppAttributeGroup attributeGroup = new IppAttributeGroup(IppConstants.IppTag.IPP_TAG_OPERATION);
            attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_CHARSET, IppConstants.AttributeNameCharSet, "utf-8");
            attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_LANGUAGE, IppConstants.AttributeNameNaturalLanguage, "en-us");
            attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_URI, IppConstants.AttributeNamePrinterUri, "http://" + this.hostname + this.ippPath);
            attributeGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_INTEGER, IppConstants.AttributeNameJobId, jobId);

            IppRequest request = new IppRequest();
            request.SetOperationId(IppConstants.IppOperation.IPP_CANCEL_JOB);
            request.AddAttributeGroup(attributeGroup);

            return this.SendRequest(request);
        }

        /* Send an IPP request
         *
         * request - An IPP request to send
         * 
         * Returns the response to the IPP request as an IppResponse object
         */
        public IppResponse SendRequest(IppRequest request)
        {
            // A null request throws before any network work. HTTP error statuses and connection
            // failures come out as WebException from GetRequestStream or GetResponse, not as an
            // IppResponse.
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            // Convert the IPP request into a byte array
            byte[] requestPostData = request.ToArray();

            // Use HTTP to send the ipp request to the printer
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create("https://" + this.hostname + this.ippPath);
            webRequest.Method = "POST";
            // Chunked transfer sends the body without a Content-Length header.
            webRequest.SendChunked = true;
            webRequest.ContentType = "application/ipp";
            // With both limits disabled, this call blocks until the printer replies or the
            // connection fails, and no timer cuts off a large upload or a slow job.
            webRequest.Timeout = Timeout.Infinite;  // never timeout
            webRequest.ReadWriteTimeout = Timeout.Infinite; // never timeout

            // Write the request parameters to the HTTP POST data
            using (Stream dataStream = webRequest.GetRequestStream())
            {
                // The using block closes the request stream, which finishes the upload before
                // GetResponse is called; GetResponse cannot be reached while the stream is still
                // open.
                dataStream.Write(requestPostData, 0, requestPostData.Length);
            }

            // Retrieve response
            IppResponse response;
            using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse())
            {
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (Stream respStream = webResponse.GetResponseStream())
                    {
                        byte[] buffer = new byte[2048];

                        // Read from the stream
                        int bytesRead;
                        // The reply is copied in 2048-byte reads until Read returns 0, so the
                        // whole body, whatever its length, is held in memory before IppResponse
                        // parses it.
                        while ((bytesRead = respStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            mStream.Write(buffer, 0, bytesRead);
                        }
                    }

                    // Use the contents written to the memory stream as the response data
                    response = new IppResponse(mStream.ToArray());
                }
            }

            return response;
        } // end function, SendRequest

        #region IProxy Members

        /// <summary>
        /// Plain storage over adminPassword; after Dispose the getter returns null.
        /// </summary>
        public string AdminPassword
        {
            get
            {
                return this.adminPassword;
            }
            set
            {
                this.adminPassword = value;
            }
        }

        /// <summary>
        /// Shows the connection fields only, never the admin password.
        /// </summary>
        public override string ToString()
        {
            return "[IPP Proxy,hostname=" + this.hostname + ",ippPath=" + this.ippPath + "]";
        }

        /// <summary>
        /// Close and Dispose have the same effect: both clear the fields and mark the proxy
        /// disposed.
        /// </summary>
        public void Close()
        {
            this.Dispose();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {   // Implementation of IDisposable
            //
            // Do not make changes to this method.  Put cleanup code in Dispose(bool disposing)
            // below.
            //
            this.Dispose(true);
            // This class declares no finalizer, so the call only matters for a subclass that adds
            // one.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// All the work is on the disposing path. A call with false leaves disposed unset, so a
        /// later Dispose(true) still clears the fields.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            //
            // Class specific implementation of Dispose
            //
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.disposed = true;
                    // Free all Managed objects that this object owns here.
                    this.adminPassword = null;
                    this.hostname = null;
                    this.ippPath = null;
                } // end if
                // No unmanaged code to free.
            } // end if, if not already disposed
        } // end function, IDisposable.Dispose

        #endregion

        /// <summary>
        /// Returns null once the proxy has been disposed.
        /// </summary>
        public string Hostname
        {
            get
            {
                return this.hostname;
            }
        }
    }
}
