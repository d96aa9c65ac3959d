/*
 * Defines the JSON message shapes for asking a cloud service to convert a stored file or a
 * mailbox's mails, and for reporting the results back. Each request and response derives from
 * CloudHeader, so it is sent with Serialize and read back with CloudHeader.Deserialize<T> for the
 * expected type. Mail requests embed an AsposeMailProtocol that carries connection settings for
 * POP3, IMAP, Exchange or Exchange Online. Conversion responses list the produced previews and
 * documents by file id and byte length, and each document can carry page analysis data.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace quaravan.ToolBox.Cloud
{
    public class AsposeCloudProtocol
    {
        public class AsposeConvertFileRequest : CloudHeader
        {
            public string EndCustomerId;
            public Misc.CloudHeaderType Type;
            public string Method;
            public string FileId;
            public string ConvertFormat;
        }

        /// <summary>
        /// All four protocol fields are public and are serialized together. The ones left unset are
        /// written as null with the default Newtonsoft settings.
        /// </summary>
        public class AsposeMailProtocol
        {
            public Misc.MailPrintProtocol Protocol;

            public Pop3 Pop3Protocol;
            public Imap ImapProtocol;
            public Exchange ExchangeProtocol;
            public ExchangeOnline ExchangeOnlineProtocol;

            public abstract class IProtocol
            {
                public int ClientTimeout;
            }

            /// <summary>
            /// Adds the username and password shared by POP3, IMAP and Exchange. ExchangeOnline
            /// derives from IProtocol directly and authenticates with an access token instead.
            /// </summary>
            public abstract class UserProtocol : IProtocol
            {
                public string Username;
                public string Password;
            }

            public class Pop3 : UserProtocol
            {
                public string Hostname;
                public int Port;
                public bool Ssl;
            }

            public class Imap : UserProtocol
            {
                public string Hostname;
                public int Port;
                public bool Ssl;
            }

            public class Exchange : UserProtocol
            {
                public string Domain;
                public string Url;
            }

            public class ExchangeOnline : IProtocol
            {
                public string AccessToken;
                public string MailboxUri;
            }
        }

        public class AsposeMailPrintRequest : CloudHeader
        {
            public string EndCustomerId;
            public string MailPrintName;
            public Misc.CloudHeaderType Type;

            public AsposeMailProtocol AsposeMailProtocol;
        }

        public class AsposeGetNewMailsResponse : CloudHeader
        {
            public string AsposeModuleLogIdentifier;

            public List<MailInfo> MailInfoList;

            public bool ErrorOccured;
            public string ErrorMessage;

            /// <summary>
            /// One entry per mail found, identified by Id and summarized by subject, sender and
            /// size.
            /// </summary>
            public class MailInfo
            {
                public string Id;

                public string Subject;
                public long Size;
                public string From;
            }

        }

        public class AsposeGetTestMailsResponse : CloudHeader
        {
            public string AsposeModuleLogIdentifier;

            public int MailsCount;

            public string ExceptionMessage;
        }

        public class AsposeConvertMailsRequest : CloudHeader
        {
            public string EndCustomerId;
            public string MailPrintName;
            public Misc.CloudHeaderType Type;
            public string ConvertFormat;

            public long MinImageSize;
            public bool PrintBody;
            public bool MailPrintDeleteMail;
            public AsposeMailProtocol AsposeMailProtocol;
            /// <summary>
            /// Each entry pairs a mail's UniqueId with whether it is printed and the
            /// FileIdBeginning for its output files.
            /// </summary>
            public List<MailDecision> MailDecisionList;


            public class MailDecision
            {
                public string UniqueId;
                public bool IsMailPrinting;

                public string FileIdBeginning;
            }

        }

        public class AsposeConvertResponse : CloudHeader
        {
            public string AsposeModuleLogIdentifier;

            public List<Preview> Previews;
            public List<Document> Documents;

            public class Preview
            {
                public string FileId;
                public long Length;
            }

            public class Document
            {
                public string FileId;
                public long Length;
                public long ConvertionTime;

                /// <summary>
                /// Written with the outer class name because DocumentAnalyzeData is a sibling type
                /// nested in AsposeCloudProtocol.
                /// </summary>
                public AsposeCloudProtocol.DocumentAnalyzeData DocumentAnalyzeData;
            }

        }

        /// <summary>
        /// Page totals for one converted document, split into black-and-white and colour counts,
        /// plus the page size and paper format.
        /// </summary>
        public class DocumentAnalyzeData
        {
            public int PagesCount;

            public int PagesPaperWidth;
            public int PagesPaperLength;

            public int BwPageCount;
            public int ColorPageCount;

            public Misc.PaperFormat PaperFormat;
        }


    }

}
