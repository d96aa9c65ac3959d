using System;
using System.Diagnostics.SymbolStore;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;

namespace quaravan.ToolBox.Common
{
    /// <summary>
    /// Class to contain all relevant information about parsed PCLXL code.
    /// </summary>
    public class PJAnalysis
    {
        /// <summary>
        /// Counts are nullable so that a value the parser did not find can be told apart from zero.
        /// </summary>
        public int? Copies;
        public int? TotalPages;
        public int? BwPages;
        public int? ColorPages;
        public EbxDuplexMode DuplexMode;
        public string Format;
        public string XpsUsername;
    }

    /// <summary>
    /// This class is used to format pages in the preview folder
    /// </summary>
    public class PreviewFileWriter : IDisposable
    {
        private FileStream fileStream;
        private StreamWriter fileStreamWriter;

        public FileStream FsCryptOut;
        public CryptoStream StreamCryptOut;

        private bool processFinished;
        
        /// <summary>
        /// The path and filename that this writer is going to write into
        /// </summary>
        public string FinalFilePath { get; set; }        
        
        public string UniqueFilePath { get; set; }
        
        public string UniqueFileName { get; set; }

        /// <summary>
        /// Initializes the output writer and starts writing
        /// </summary>
        /// <param name="filename">The filename to use for writing</param>
        /// <param name="previewDir">The folder to save the pages into</param>
        /// <param name="encrypt">if the output files should be encrypted</param>
        public PreviewFileWriter(string filename, string previewDir, bool encrypt)
        {
            int pos = filename.IndexOf('.');
            string newFilename;
            if (pos >= 0)
            {
                newFilename = filename.Substring(0, pos) + filename.Substring(pos); // by design
            }
            else
            {
                newFilename = filename;
            }
            string filenameOut = Path.Combine(previewDir, newFilename);
            UniqueFilePath = filenameOut;

            // Encrypted output gets an ".enc" suffix, and its file stream is returned through
            // FsCryptOut so that Dispose can close it too.
            if (encrypt)
            {
                UniqueFilePath += ".enc";
                StreamCryptOut = Crypter.GetCsEncrypt(UniqueFilePath, out FsCryptOut);
            }
            else
            {
                // Create truncates an existing file, so writing a shorter file over an existing one
                // leaves none of its old content in place.
                fileStream = new FileStream(UniqueFilePath, FileMode.Create);
                fileStreamWriter = new StreamWriter(fileStream, Encoding.Default);
            }
            processFinished = true;
        }

        /// <summary>
        /// Disposes the filewriter
        /// </summary>
        public void Dispose()
        {
            // Writers and crypto streams are disposed before their underlying file streams, so
            // buffered and final encrypted bytes are flushed first.
            if (fileStreamWriter != null) fileStreamWriter.Dispose();
            if (StreamCryptOut != null) StreamCryptOut.Dispose();
            
            if (fileStream != null) fileStream.Dispose();
            if (FsCryptOut != null) FsCryptOut.Dispose();

            //Muss aufgeraeumt werden
            if ( !this.processFinished )
            {
                if ( File.Exists( UniqueFilePath ) )
                {
                    File.Delete( UniqueFilePath );
                }
            }
        }
    }

    /// <summary>
    /// the useful parser class for PJL and PCLXL code
    /// </summary>
    public abstract class DeepPclXlParser
    {
        /// <summary>
        /// c-tor for overloading
        /// </summary>
        /// <param name="parsingParameters"></param>
        public DeepPclXlParser(ParsingParameters parsingParameters)
        {
            this.parsingParameters = parsingParameters;
        }

        /// <summary>
        /// Only the constructors that take a GeneralLogWriter create streamHandling; with the
        /// others it stays null.
        /// </summary>
        public DeepPclXlParser(ParsingParameters parsingParameters, GeneralLogWriter generalLogWriter)
            : this(parsingParameters)
        {
            streamHandling = new StreamHandling(this, generalLogWriter);
        }

        /// <summary>
        /// debugParse picks one mode: 1 for all, 2 for important only, 3 for end of page. Any other
        /// value turns debugging off.
        /// </summary>
        public DeepPclXlParser(string fileName, bool isIpp, long jobSize, int parseBufferSize, int debugParse, int parseTimeLimit)
        {
            parsingParameters = new ParsingParameters()
            {
                FileName = fileName,
                ParseBufferSize = parseBufferSize,
                DebugAll = debugParse == 1,
                DebugImportant = debugParse == 2,
                DebugEndPage = debugParse == 3,
                TimeLimit = parseTimeLimit,
                LogName = Path.GetFileName(fileName),
                IsIpp = isIpp,
                JobSize = jobSize
            };
        }

        public DeepPclXlParser(string fileName, bool isIpp, long jobSize, int parseBufferSize, int debugParse, int parseTimeLimit, GeneralLogWriter generalLogWriter)
            : this(fileName, isIpp, jobSize, parseBufferSize, debugParse, parseTimeLimit)
        {
            streamHandling = new StreamHandling(this, generalLogWriter);
        }


        /// <summary>
        /// The used Params
        /// </summary>
        public ParsingParameters parsingParameters;

        /// <summary>
        /// String encoded start seqence
        /// </summary>
        protected static readonly string PJL_START = "@PJL ENTER LANGUAGE=PCLXL) HP-PCL XL;";

        /// <summary>
        /// To make things faster the protected inherited Stream Handling class is used
        /// </summary>
        protected StreamHandling streamHandling;

        public class ParsingParameters
        {
            public string FileName { get; set; }
            public bool DebugAll { get; set; }
            public bool DebugImportant { get; set; }
            public bool DebugEndPage { get; set; }
            public int TimeLimit { get; set; }
            public int ParseBufferSize { get; set; }
            public bool IsIpp { get; set; }
            public long JobSize { get; set; }
            public string LogName { get; set; }
        }

        public abstract PJAnalysis GetDeepAnalysisResult();

        /// <summary>
        /// The nested streamHandling Class 
        /// </summary>
        public class StreamHandling
        {
            /// <summary>
            /// stream for reading a file
            /// </summary>
            private BufferedStream buf;

            /// <summary>
            /// Crypted Stream, if no crypting - NULL
            /// </summary>
            private CryptoStream cryptStream;

            /// <summary>
            /// File Stream
            /// </summary>
            private FileStream fsCrypt;

            /// <summary>
            /// decreasing position at end of file
            /// </summary>
            private long bytesLeft;

            /// <summary>
            /// Clusters of the file
            /// </summary>
            private byte[] buffer;

            /// <summary>
            /// position caret in sector currently (not in file)
            /// </summary>
            private int posInBuffer;

            /// <summary>
            /// Read bytes
            /// </summary>
            private int bytesRead;

            /// <summary>
            /// the current chosen ParsingBufferSize
            /// </summary>
            private int bufferSize;


            /// <summary>
            /// If Ipp - Crypt used
            /// </summary>
            private readonly bool isIpp;

            /// <summary>
            /// if Debug
            /// </summary>
            private readonly bool debug;
            
            /// <summary>
            /// Jobsize
            /// </summary>
            private readonly long jobSize;

            /// <summary>
            /// needed look ups
            /// </summary>
            private readonly string fileName, logName;
            private readonly GeneralLogWriter generalLogWriter;


            /// <summary>
            /// The c-tor of the StreamHandling
            /// </summary>
            /// <param name="pclXlParser"></param>
            internal StreamHandling(DeepPclXlParser pclXlParser, GeneralLogWriter generalLogWriter)
            {
                
                this.generalLogWriter = generalLogWriter;
                fileName = pclXlParser.parsingParameters.FileName;
                bufferSize = pclXlParser.parsingParameters.ParseBufferSize;
                buffer = new byte[bufferSize];
                // Starting at -2 means the first GetNextByte increments to -1, which is out of
                // range, so the first buffer is loaded from the stream.
                posInBuffer = -2;
                isIpp = pclXlParser.parsingParameters.IsIpp;
                jobSize = pclXlParser.parsingParameters.JobSize;
                debug = pclXlParser.parsingParameters.DebugAll;
                logName = pclXlParser.parsingParameters.LogName;
            }

            /// <summary>
            /// Opens the connected FileStream and checks relevant information
            /// </summary>
            public void OpenStream()
            {
                // IPP jobs are stored encrypted, so the remaining length comes from jobSize rather
                // than from the size of the file on disk.
                if (isIpp)
                {
                    cryptStream = Crypter.GetCsDecrypt(fileName, out fsCrypt);
                    bytesLeft = jobSize;
                }
                else
                {
                    buf = new BufferedStream(new FileStream(fileName, FileMode.Open, FileAccess.Read));
                    bytesLeft = (new FileInfo(fileName)).Length;
                }

                // The buffer never exceeds the job length. For example a 1000-byte file with a
                // buffer size of 4096 gets a 1000-byte buffer. An empty file gives a zero-length
                // buffer, and the first read then returns null.
                if (bytesLeft < bufferSize) bufferSize = (int) bytesLeft;

                //re-inizalisize buffer
                buffer = new byte[bufferSize];
            }

            /// <summary>
            /// Close Stream
            /// </summary>
            public void CloseStream()
            {
                // Each close is wrapped separately, so one failure does not keep the other streams
                // open.
                try
                {
                    if (buf != null) buf.Close();
                }
                catch (Exception)
                {
                    
                }

                try
                {
                    if (fsCrypt != null) fsCrypt.Close();
                }
                catch (Exception)
                {
                    //Dont do anything
                }

                try
                {
                    if (cryptStream != null) cryptStream.Close();
                }
                catch (Exception)
                {
                    //Dont do anything
                }
                
                
            }

            /// <summary>
            /// Get ext Character
            /// </summary>
            /// <returns></returns>
            public byte? GetNextByte()
            {
                // Returns the next byte, refilling the buffer when it runs out, and returns null
                // at end of stream.
                posInBuffer++;

                //return if valid!
                if (posInBuffer >= 0 && posInBuffer < buffer.Length)
                {
                    return buffer[posInBuffer];
                }
                //get next possition in (imaginary) buffer
                posInBuffer = -1;

                //if invalid
                if (posInBuffer == -1)
                {
                    //refresh buffer
                    if (isIpp) //Just needed if Encrypted Format
                    {
                        bytesRead = cryptStream.Read(buffer, 0, buffer.Length);
                    }
                    else
                    {
                        bytesRead = buf.Read(buffer, 0, buffer.Length);
                    }

                    if (debug) {
                        generalLogWriter.Info(logName, "bytesRead=" + bytesRead.ToString());
                    }

                    //if end 
                    if (bytesRead == 0)
                    {
                        return null;
                    }
                    //if the number of bytesRead is smaller than the buffs length
                    if (buffer.Length != bytesRead)
                    {

                        //copy elements to temporary array
                        byte[] tmp = new byte[bytesRead];
                        Array.Copy(buffer, tmp, bytesRead);

                        //refresh buffer
                        buffer = tmp;

                    }
                    //calculate the last position
                    bytesLeft -= bytesRead;


                    //get first cluster in buffer  
                    posInBuffer = 0;
                    return buffer[posInBuffer];
                }
                return null; // never here
            } // GetNextByte

        } // StreamHandling
    }

    /// <summary>
    /// class containing the sctructure of each page
    /// </summary>
    public abstract class PrintPreview
    {
        /// <summary>
        /// inherited memeber class
        /// </summary>
        public class ParsingParameters
        {
            public string DbJobId { get; set; }
            public string DbJobDocumentName { get; set; }
            public PrintJobLanguage DbJobPJL { get; set; }
            public bool IsIppJob { get; set; }
            public string LogHeader { get; set; }
        }

        /// <summary>
        /// The global parsing Parameters
        /// </summary>
        public ParsingParameters parsingParameters;

       

        /// <summary>
        /// The spoolDirectory
        /// </summary>
        protected string spoolDir;        

        /// <summary>
        /// c-tor
        /// </summary>
        /// <param name="parsingParameters"></param>
        public PrintPreview(ParsingParameters parsingParameters)
        {
            this.parsingParameters = parsingParameters;
        }

        /// <summary>
        /// LogHeader falls back to the job id. Only this constructor sets spoolDir, always with a
        /// trailing backslash; the other constructor leaves it null.
        /// </summary>
        public PrintPreview(string dbJobId, string dbDocumentName, PrintJobLanguage dbJobPJL, bool isIppJob, string logHeader)
        {
            parsingParameters = new ParsingParameters()
            {
                DbJobId = dbJobId,
                DbJobDocumentName = dbDocumentName,
                DbJobPJL = dbJobPJL,
                IsIppJob = isIppJob,
                LogHeader = logHeader ?? dbJobId
            };
            spoolDir = SpoolDir.GetVirtualSpoolDirectory() + "\\";
        }


        /// <summary>
        /// Creates a Preview of the File
        /// </summary>
        /// <param name="page">Here its absolutly necessary to have a clue of what are pages</param>
        public abstract string CreatePreview(int page, int dpi = 72);
    }

    
    public abstract class ReportGeneration
    {
        public string ReportId;
        public object Report;
        public ReportFileType Type;

        /// <summary>
        /// Generates File
        /// </summary>
        /// <param name="sortBy"></param>
        /// <param name="sort"></param>
        /// <param name="filter"></param>
        /// <param name="encryptPassword"></param>
        public abstract FileInfo Generate(string sortBy, ReportSortDirection sort, object filter, string encryptPassword, bool proVersion);      

        /// <summary>
        /// One constructor takes an existing report object and the other takes a report id; the
        /// field not given stays null.
        /// </summary>
        public ReportGeneration(object report, ReportFileType type)
        {
            this.Report = report;
            this.Type = type;
        }

        public ReportGeneration(string reportId, ReportFileType type)
        {
            this.ReportId = reportId;
            this.Type = type;
        }
    }
}
