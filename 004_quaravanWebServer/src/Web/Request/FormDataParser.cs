/*
 * Parses a multipart/form-data request body line by line into a WebRequestArguments map, and
 * streams file parts to disk through one of three writer classes instead of keeping them in
 * memory. Parse drives a state machine over the lines. ReadLine and SaveCurrentValue share its
 * state fields, so one parser instance serves exactly one request. The request source decides
 * which writer is used: panel scans go to the scan directory encrypted, user portal files go to
 * the upload directory encrypted, and other uploads go to a query-specific or upload directory
 * unencrypted. After parsing, panel uploads are handed to ScanUploadHandler according to the job
 * type found in the database.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Hp;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace quaravan.WebServer.Web.Request {
    /// <seealso cref="http://www.w3.org/TR/html401/interact/forms.html#form-content-type" />
    class FormDataParser {
        //
        // Constants
        //

        private const String CONTENT_DISPOSITION = "Content-Disposition: form-data; ";
        /// <summary>
        /// Any part header starting with this prefix (for example Content-Type) is skipped while
        /// looking for the start of a part's value.
        /// </summary>
        private const String CONTENT_PREFIX = "Content-";
        /// <summary>
        /// Matched with IndexOf, so ParseKey returns the first quoted value that follows this text
        /// on the disposition line.
        /// </summary>
        private const String PARAMETER_KEY_NAME = "name=\"";
        private const String PARAMETER_KEY_FILENAME = "filename=\"";
        /// <summary>
        /// A part with this name is always streamed to a writer, even without a filename, and
        /// SaveCurrentValue never stores it as a form value.
        /// </summary>
        private const String PARAM_KEY_FILE = "file";
        private const String PARAM_KEY_SCAN_JOB_ID = "ScanJobId";
        /// <summary>
        /// A field name ending in this suffix has it removed, and its value is re-decoded as UTF-8
        /// in SaveCurrentValue.
        /// </summary>
        private const String ENCODING_CARE_SUFFIX = "-enc-care";

        //
        // Variables
        //

        private String boundaryMarker;
        /// <summary>
        /// Must be tested before boundaryMarker in Parse, because every end marker also starts with
        /// the plain boundary.
        /// </summary>
        private String formEndMarker;

        /// <summary>
        /// Starts at FindBoundary, the enum's default value. It also decides how ReadLine reads the
        /// next line.
        /// </summary>
        private ParsingState state;
        /// <summary>
        /// Collects the lines of a text value. ReadLine strips their line breaks in text mode, so a
        /// multi-line value is joined without separators.
        /// </summary>
        private StringBuilder currentValueBuilder;
        private String currentKey;

        /// <summary>
        /// Set only while the current part is the ScanJobId field. Every boundary clears it, so
        /// only that part's non-empty lines set CurrentScanJobId.
        /// </summary>
        private Boolean WaitForScanJobId;
        private String CurrentScanJobId;
        private String CurrentFileName;
        /// <summary>
        /// Collects the paths of encrypted panel scans written during this request.
        /// ScanJobPostProcessing forwards them to ScanUploadHandler.
        /// </summary>
        private List<String> encFileNames;

        /// <summary>
        /// Set by a field name ending in ENCODING_CARE_SUFFIX. SaveCurrentValue clears it again
        /// after it has converted that field's value.
        /// </summary>
        private Boolean encodingCare;

        /// <summary>
        /// The result of the parse. It also serves as input during parsing: the filename and query
        /// fields read from it must arrive in earlier parts than the file.
        /// </summary>
        private WebRequestArguments webArgs;

        //
        // Static members
        //

        public static WebRequestArguments Parse(StreamReader reader, WebRequestHeaders headers, WebRequestSource sourceType, String deviceAddress, String remoteAddress) {
            // A fresh parser per call keeps the state fields per request. The constructor throws
            // ArgumentException when the header carries no boundary.
            return new FormDataParser(headers.FormDataBoundary).Parse(reader, sourceType, deviceAddress, remoteAddress);
        }

        /// <summary>
        /// Registers the lock objects used for file numbering on small-business hosts, in both
        /// writer classes. With a uid only that uid is added; otherwise every uid from the cloud
        /// startup info is added. TryAdd leaves entries that already exist untouched.
        /// </summary>
        public static void InitSmallBusiness(string uid = null)
        {
            UploadFileWriter.InitSmallBusiness1(uid);
            UserportalUploadFileWriter.InitSmallBusiness2(uid);
        }


        //
        // Constructor
        //

        private FormDataParser(String boundary) {
            // A missing boundary makes the body unparseable, so construction fails early rather
            // than producing an empty result.
            if (String.IsNullOrEmpty(boundary))
            {
                throw new ArgumentException("Formdata boundary missing");
            }

            boundaryMarker = boundary;
            // For the boundary "xyz" the end marker becomes "xyz--".
            formEndMarker = boundaryMarker + "--";

            currentValueBuilder = new StringBuilder();
            currentKey = null;

            webArgs = new WebRequestArguments();
        }

        //
        // Parsing
        //

        enum ParsingState {
            /// <summary>
            /// States in order: skip text until the first boundary, read part headers, then read
            /// either a text value or file data until the next boundary.
            /// </summary>
            FindBoundary,
            FindMetaData,
            ReadContent,
            ReadFileData,
        }

        /// <remarks>
        /// E.g. 
        /// 
        /// POST /fcgi-bin/test.exe HTTP/1.1
        /// Host: domain.local
        /// Cache-Control: no-cache
        /// Content-Type: multipart/form-data; boundary=dkfljsdkj234213kljdsklf232132
        /// 
        /// --dkfljsdkj234213kljdsklf232132
        /// Content-Disposition: form-data; name="ScanJobId"
        /// 
        /// 321
        /// --dkfljsdkj234213kljdsklf232132
        /// Content-Disposition: form-data; name="action"
        /// 
        /// scanupload
        /// --dkfljsdkj234213kljdsklf232132
        /// Content-Disposition: form-data; name="file"; filename="Scan.tif"
        /// Content-Type: application/octet-stream
        /// 
        /// abcdefghijklmnopqrstuvwxyzCVEIJVOSFVOIH
        /// some binary content
        /// --dkfljsdkj234213kljdsklf232132
        /// Content-Disposition: form-data; name="send"
        /// 
        /// save
        /// --dkfljsdkj234213kljdsklf232132--
        /// </remarks>
        private WebRequestArguments Parse(StreamReader reader, WebRequestSource sourceType, String deviceAddress, String remoteAddress) {
            // The extra-logging flag is read once per request, so a change to it takes effect on
            // the next request.
            var logEx = Config.WebServerUploadExtraLogging;

            UploadFileWriter writer = null;
            // Reset on every call so that post-processing only sees the files of this request.
            encFileNames = new List<string>();

            try {
                String line;
                Int64 total = 0;
                Int64 last = 0;
                while ((line = ReadLine(reader)) != null) {
                    // The end marker saves the last text value and stops reading, so anything
                    // after it is ignored.
                    if (line.StartsWith(formEndMarker)) {
                        SaveCurrentValue();
                        break;
                    }

                    switch (state) {
                        case ParsingState.FindBoundary:
                            // Text before the first boundary, the preamble, is discarded.
                            // SaveCurrentValue here only resets the empty key and builder.
                            if (line.StartsWith(boundaryMarker)) {
                                SaveCurrentValue();

                                state = ParsingState.FindMetaData;
                                WaitForScanJobId = false;
                            }
                            break;
                        case ParsingState.FindMetaData:
                            // A disposition line sets the current key and the filename. The lines
                            // that follow are then handled by the else branch.
                            if (line.StartsWith(CONTENT_DISPOSITION)) { // form field
                                currentKey = ParseKey(line, PARAMETER_KEY_NAME);
                                // Example: the name "comment-enc-care" becomes the key "comment",
                                // and encodingCare is set for its value.
                                if (currentKey.EndsWith(ENCODING_CARE_SUFFIX)) {
                                    encodingCare = true;
                                    currentKey = currentKey.Replace(ENCODING_CARE_SUFFIX, "");
                                }
                                if (currentKey == PARAM_KEY_SCAN_JOB_ID) {
                                    WaitForScanJobId = true;
                                }

                                // An empty string when the part has no filename parameter. That
                                // empty string is what routes a plain field to ReadContent below.
                                CurrentFileName = ParseKey(line, PARAMETER_KEY_FILENAME);
                                if (logEx) {
                                    Logger.General().Info(CurrentFileName, "WebServerUploadExtraLogging");
                                }
                            }
                            else if (!line.StartsWith(CONTENT_PREFIX) && (!String.IsNullOrEmpty(currentKey) || !String.IsNullOrEmpty(CurrentFileName))) { // form value
                                // The first non-Content- line after a named part, normally the
                                // blank line after the headers, switches to the value state. The
                                // blank line itself is not stored. The next ReadLine already runs
                                // in raw mode when file data follows.
                                state = (currentKey == PARAM_KEY_FILE || !String.IsNullOrEmpty(CurrentFileName)) ? ParsingState.ReadFileData : ParsingState.ReadContent;
                            }
                            break;
                        case ParsingState.ReadContent:
                        case ParsingState.ReadFileData:
                            // A boundary closes the current part. The text value is saved, the
                            // writer is closed and dropped, and the filename is cleared. The
                            // boundary line itself is not written, because the state is
                            // FindMetaData when the checks below run.
                            if (line.StartsWith(boundaryMarker)) {
                                SaveCurrentValue();

                                state = ParsingState.FindMetaData;
                                WaitForScanJobId = false;
                                if (writer != null) {
                                    writer.Dispose();
                                    writer = null;
                                    CurrentFileName = null;
                                }
                            }

                            // In the example above, the value line "321" of the ScanJobId part
                            // becomes CurrentScanJobId. The same line is also collected as that
                            // field's text value.
                            if (WaitForScanJobId && !String.IsNullOrEmpty(line)) {
                                CurrentScanJobId = line.Replace(Environment.NewLine, String.Empty);
                                if (logEx) {
                                    Logger.General().Info(CurrentFileName, "WebServerExtraLogging Upload CurrentScanJobId=" + CurrentScanJobId);
                                }
                            }

                            // The state is tested again here, not the switch value. A boundary
                            // line that just changed the state to FindMetaData is therefore
                            // neither appended nor written.
                            if (state == ParsingState.ReadContent) {
                                currentValueBuilder.Append(line);
                            }
                            else if (state == ParsingState.ReadFileData) {
                                // The writer is created lazily on the first data line of a file
                                // part, after the earlier fields that the branches below read.
                                if (writer == null) {
                                    if (logEx) {
                                        Logger.General().Info(CurrentFileName, "WebServerUploadExtraLogging Start sourceType=" + sourceType.ToString() + " CurrentFileName=" + CurrentFileName + " CurrentScanJobId=" + CurrentScanJobId);
                                    }

                                    // A panel scan is written encrypted under its filename, tagged
                                    // with the remote address and the scan job id. Its path is
                                    // kept for post-processing rather than returned in the
                                    // arguments.
                                    if (sourceType == WebRequestSource.HpPanel) {
                                        writer = new ScanUploadFileWriter(CurrentFileName, true, remoteAddress, CurrentScanJobId);
                                        encFileNames.Add(writer.UniqueFilePath);
                                    }
                                    else if (sourceType == WebRequestSource.Userportal) {
                                        // User portal and other uploads take their name from an
                                        // earlier form field called filename, not from the
                                        // disposition header, and report the stored path as
                                        // unique_file_path.
                                        writer = new UserportalUploadFileWriter(webArgs.GetString("filename"), true, remoteAddress);
                                        webArgs.Add("unique_file_path", writer.UniqueFilePath);
                                    }
                                    else {
                                        // The query field selects the target directory inside
                                        // UploadFileWriter. Any other value, or none, stores the
                                        // file in the upload directory under a numbered name.
                                        string query = webArgs.GetString("query");
                                        writer = new UploadFileWriter(webArgs.GetString("filename"), false, query);
                                        webArgs.Add("unique_file_path", writer.UniqueFilePath);
                                    }

                                    if (logEx) {
                                        Logger.General().Info(CurrentFileName, "WebServerUploadExtraLogging sourceType=" + sourceType.ToString() + " CurrentFileName=" + CurrentFileName + " CurrentScanJobId=" + CurrentScanJobId + " UniqueFilePath=" + writer.UniqueFilePath);
                                    }
                                }

                                // Each raw line keeps its line break. The writer holds that break
                                // back until the next line arrives, so the line break right before
                                // the closing boundary is never written.
                                writer.Write(line);

                                if (logEx) {
                                    total += line.Length;
                                    // Progress is logged only when the running character count
                                    // exceeds the last logged count by more than 100,000. For
                                    // example, a count of 100,001 triggers a log and becomes the
                                    // new mark.
                                    if (total > last + 100 * 1000) {
                                        Logger.General().Info(CurrentFileName, "WebServerUploadExtraLogging wrote " + total + " bytes)");
                                        last = total;
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            finally { // Close opened streams (e.g. file upload)
                // Closes a writer still open when the stream ended or an exception left the loop,
                // for example when the end marker came straight after file data.
                if (writer != null) {
                    writer.Dispose();
                }

                // Runs even when parsing threw, so the files already collected in encFileNames are
                // still forwarded.
                ScanJobPostProcessing(sourceType, deviceAddress, remoteAddress);
            }
            return webArgs;
        }

        /// <summary>
        /// Only panel uploads are post-processed. The job is found by device address, the device's
        /// OK session and a job whose HpGuid equals CurrentScanJobId. Mail scans go out by mail and
        /// copy jobs by SMB; any other or unknown job type sends nothing.
        /// </summary>
        private void ScanJobPostProcessing(WebRequestSource sourceType, String deviceAddress, String remoteAddress) {
            if (sourceType == WebRequestSource.HpPanel) {
                HpJobType? jobType = null;
                try {
                    IDevice device = DataBase.DeviceFactory.FindByIpOrResolvedIp(deviceAddress);
                    if (device != null) {
                        var EbxSession = DataBase.EbxSessionFactory.FindHpOkSession(device);
                        if (EbxSession != null) {
                            // When no ScanJobId field was sent, CurrentScanJobId is null, and only
                            // a job whose HpGuid is also null would match.
                            var hpJob = DataBase.HpJobFactory.FindBySession(EbxSession).Find(job => job.HpGuid == CurrentScanJobId);
                            if (hpJob != null) {
                                jobType = hpJob.Type;
                            }
                        }
                    }
                }
                catch {
                    Logger.General().Error(deviceAddress, "Error while determining job type from IHpJob for HpGuid [" + CurrentScanJobId + "]");
                }

                // A failed lookup is only logged, leaves jobType null and skips sending, so one
                // database error never fails the whole request.
                if ((jobType != null) && (jobType is HpJobType typ)) {
                    switch (typ) {
                        case HpJobType.SCAN_4_MAIL:
                            ScanUploadHandler.Send(encFileNames, HpScanMethod.Mail, remoteAddress, CurrentScanJobId);
                            break;
                        case HpJobType.COPY:
                            ScanUploadHandler.Send(encFileNames, HpScanMethod.Smb, remoteAddress, CurrentScanJobId);
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Outside file data, StreamReader.ReadLine strips the line break. In file data, characters
        /// are read one at a time up to and including the line break, so the writer can reproduce
        /// the original line endings.
        /// </summary>
        private String ReadLine(StreamReader reader) {
            if (state != ParsingState.ReadFileData) {
                return reader.ReadLine();
            }
            else {
                // A one-character buffer avoids reading past the line break into the boundary,
                // which must be seen as a separate line.
                char[] buffer = new char[1];
                int bytesLeft = 0;
                StringBuilder sb = new StringBuilder();

                while ((bytesLeft = reader.ReadBlock(buffer, 0, buffer.Length)) > 0) {
                    String part = new string(buffer, 0, bytesLeft);
                    sb.Append(part);

                    // After a \r or \n, a directly following \r or \n is consumed into the same
                    // line. "\r\n" thus ends one line, and so do "\n\n" and "\r\r".
                    int lastChar = part[bytesLeft - 1];
                    if (lastChar == '\n' || lastChar == '\r') {
                        // Peek returns -1 at end of stream, which is neither character, so the
                        // loop ends with the line break read so far.
                        int nextChar = reader.Peek();
                        if (nextChar != '\n' && nextChar != '\r') {
                            break;
                        }
                        sb.Append((char)nextChar);
                        reader.Read(); // consume character
                        break;
                    }
                }
                // Returns null only when nothing could be read, which ends the parse loop just as
                // ReadLine does in text mode.
                return sb.Length == 0 ? null : sb.ToString();
            }
        }

        /// <summary>
        /// Combines the name with the base directory and throws when the resolved full path does
        /// not lie below the base directory. The comparison ignores case, and a separator is
        /// appended to the base so that a sibling such as "uploads2" does not pass for "uploads". A
        /// name such as "..\x" therefore throws. The combined, not the resolved, path is returned.
        /// </summary>
        private static String CombineInDirectory(String baseDirectory, String fileName) {
            var combinedPath = Path.Combine(baseDirectory, fileName);
            var basePath = Path.GetFullPath(String.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                basePath += Path.DirectorySeparatorChar;
            }
            var fullPath = Path.GetFullPath(combinedPath);
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase)) {
                throw new Exception("Invalid file name (" + fileName + ")");
            }
            return combinedPath;
        }

        /// <summary>
        /// Returns the text between the parameter key and the next quote, or an empty string when
        /// either is missing. For the key name=" and the line form-data; name="ScanJobId", the
        /// result is ScanJobId.
        /// </summary>
        private static String ParseKey(String dispositionLine, String parameterKey) {
            var startIndex = dispositionLine.IndexOf(parameterKey);
            if (startIndex < 0) {
                return String.Empty;
            }

            startIndex += parameterKey.Length;
            var endIndex = dispositionLine.IndexOf("\"", startIndex);
            if (endIndex < 0) {
                return String.Empty;
            }

            return dispositionLine.Substring(startIndex, endIndex - startIndex);
        }

        /// <summary>
        /// Stores the collected text under the current key, then always resets the key and the
        /// builder, so calling it twice in a row stores nothing the second time.
        /// </summary>
        private void SaveCurrentValue() {
            // Skip the file field so uploaded file content is not stored as a form value
            if (!String.IsNullOrEmpty(currentKey) && currentKey != PARAM_KEY_FILE) {
                // Trim removes surrounding whitespace, including any leading or trailing space the
                // value itself had.
                var newValue = currentValueBuilder.ToString().Trim();
                if (encodingCare) {
                    // The value is turned back into bytes with the environment's default encoding
                    // and those bytes are read as UTF-8.
                    newValue = Encoding.UTF8.GetString(Config.EnvironmentDefaultEncoding.GetBytes(newValue));
                    encodingCare = false;
                }
                webArgs.Add(currentKey, newValue);
            }
            currentKey = null;
            currentValueBuilder.Clear();
        }

        /// <summary>
        /// Creates a target file, then writes raw file lines to it, either through a StreamWriter
        /// or, when encrypting, through a CryptoStream opened on a ".enc" path. Dispose must be
        /// called to flush and close the streams.
        /// </summary>
        private class UploadFileWriter : IDisposable {
            /// <summary>
            /// Maps a small-business uid to the lock object used for numbering on that host. The
            /// constructor's indexer throws KeyNotFoundException for a uid that InitSmallBusiness
            /// never registered.
            /// </summary>
            static ConcurrentDictionary<String, Object> nextIDLockSmallBusiness = new ConcurrentDictionary<String, Object>();

            public static void InitSmallBusiness1(string uid = null)
            {
                if (uid != null) {
                    nextIDLockSmallBusiness.TryAdd(uid, new Object());
                    return;
                }

                foreach (var one in CloudManager.StartupInfo.SmallBusinessDatas) {
                    nextIDLockSmallBusiness.TryAdd(one.Uid, new Object());
                }
            }

            /// <summary>
            /// A counter from 0 to 99999, shared by every instance of this class. After 99999 it
            /// wraps back to 0.
            /// </summary>
            static Int32 nextID = 0;
            static Object nextIDLock = new Object();

            public Boolean encrypt;

            public FileStream fileStream;
            public StreamWriter fileStreamWriter;

            public FileStream FsCryptOut;
            public CryptoStream StreamCryptOut;

            public String FinalFilePath { get; set; }
            public String UniqueFilePath { get; set; }
            public String UniqueFileName { get; set; }

            /// <summary>
            /// The query picks the target. CSV import, project import and language uploads replace
            /// a fixed-name file in their own directory. Every other upload gets a new numbered
            /// name in the upload directory.
            /// </summary>
            public UploadFileWriter(String filename, Boolean encrypt, String query) {
                var logEx = Config.WebServerUploadExtraLogging;
                if (logEx) {
                    Logger.General().Info(filename, "WebServerUploadExtraLogging encrypt=" + encrypt + " query=" + query);
                }

                this.encrypt = encrypt;

                // The upload directory is created for every query, even when the file goes to
                // another directory.
                if (!Directory.Exists(Application.UploadDirectory)) {
                    Directory.CreateDirectory(Application.UploadDirectory);
                }

                String absoluteFilePath = null;

                // The target and the configured import file are deleted first. File.Delete does
                // not throw for a missing file, and CreateNew below would fail if the target still
                // existed.
                if (query == "UserCsvImportUpload") {
                    if (!Directory.Exists(Application.CsvImportFileDirectory)) {
                        Directory.CreateDirectory(Application.CsvImportFileDirectory);
                    }
                    absoluteFilePath = CombineInDirectory(Application.CsvImportFileDirectory, filename);

                    if (logEx) {
                        Logger.General().Info(filename, "WebServerUploadExtraLogging absoluteFilePath=" + absoluteFilePath);
                    }
                    File.Delete(absoluteFilePath);

                    if (!String.IsNullOrEmpty(Config.CsvImportUserFile)) {
                        File.Delete(Config.CsvImportUserFile);
                    }
                }
                else if (query == "ProjectImportUpload") {
                    if (!Directory.Exists(Application.ProjectImportDirectory)) {
                        Directory.CreateDirectory(Application.ProjectImportDirectory);
                    }
                    absoluteFilePath = CombineInDirectory(Application.ProjectImportDirectory, filename);

                    if (logEx) {
                        Logger.General().Info(filename, "WebServerUploadExtraLogging absoluteFilePath=" + absoluteFilePath);
                    }
                    File.Delete(absoluteFilePath);

                    if (!String.IsNullOrEmpty(Config.ProjectImportFile)) {
                        File.Delete(Config.ProjectImportFile);
                    }
                }
                else if (query == "SettingLanguageFileUpload") {
                    if (!Directory.Exists(Application.LanguageDirectory)) {
                        Directory.CreateDirectory(Application.LanguageDirectory);
                    }

                    // A browser-renamed copy such as lang_en(69fasdfasdf).txt is cut to its first
                    // seven characters plus ".txt", giving lang_en.txt.
                    if (filename.EndsWith(").txt") && filename.Length > 9 && filename[7] == '(') { // e.g. lang_en(69fasdfasdf).txt
                        filename = filename.Substring(0, "lang_xx".Length);
                        filename += ".txt";
                    }

					// The shortest accepted name is 11 characters, for example lang_en.txt. Any
					// other name is rejected before a file is touched.
					if (filename.Length < 11 || !filename.StartsWith("lang_") || !filename.EndsWith(".txt")) {
						throw new Exception("Wrong filename for language file (" + filename + ")");
					}
                    absoluteFilePath = CombineInDirectory(Application.LanguageDirectory, filename);

                    if (logEx) {
                        Logger.General().Info(filename, "WebServerUploadExtraLogging absoluteFilePath=" + absoluteFilePath);
                    }
                    File.Delete(absoluteFilePath);
                }
                else {
                    Int32 nextFileID;
                    String tempFileName;
                    String finalFileName;
                    Int32 dotPosition;
                    String idDash;
                    do {
                        // Numbers are handed out under a lock so that concurrent uploads get
                        // different ids. On small-business hosts the lock is the one registered
                        // for the current uid.
                        if (CloudManager.StartupInfo.IsSmallBusinessHost) {
                            Object nextIDLock1 = nextIDLockSmallBusiness[SmallBusiness.StaticUid];
                            lock (nextIDLock1) {
                                nextFileID = nextID;
                                nextID = nextID + 1;
                                if (nextID > 99999) {
                                    nextID = 0;
                                }
                            }
                        }
                        else {
                            lock (nextIDLock) {
                                nextFileID = nextID;
                                nextID = nextID + 1;
                                if (nextID > 99999) {
                                    nextID = 0;
                                }
                            }
                        }

                        finalFileName = null;
                        // The id is zero-padded to five digits and inserted before the first dot.
                        // Example: id 7 turns report.tar.gz into report_00007.tar.gz, and a name
                        // without a dot into name_00007.
                        idDash = "_" + String.Format("{0:00000}", nextFileID);
                        dotPosition = filename.IndexOf('.');
                        if (dotPosition >= 0) {
                            finalFileName = filename.Substring(0, dotPosition) + idDash + filename.Substring(dotPosition);
                        }
                        else {
                            finalFileName = filename + idDash;
                        }

                        tempFileName = CombineInDirectory(Application.UploadDirectory, finalFileName);

                        absoluteFilePath = tempFileName;

                        if (logEx) {
                            Logger.General().Info(filename, "WebServerUploadExtraLogging absoluteFilePath=" + absoluteFilePath);
                        }
                    }
                    while (File.Exists(absoluteFilePath));
                }

                UniqueFilePath = absoluteFilePath;
                // CreateNew throws IOException when the file already exists. Another request could
                // create the file between the existence check and this call.
                fileStream = new FileStream(UniqueFilePath, FileMode.CreateNew);
                if (logEx) {
                    Logger.General().Info(filename, "WebServerUploadExtraLogging FileStream created (" + UniqueFilePath + ")");
                }

                // In encrypting mode the encrypted stream goes to the same path plus ".enc", and
                // that path is the one reported as UniqueFilePath.
                if (encrypt) {
                    UniqueFilePath += ".enc";
                    StreamCryptOut = Crypter.GetCsEncrypt(UniqueFilePath, out FsCryptOut);
                }
                else {
                    fileStreamWriter = new StreamWriter(fileStream, Config.EnvironmentDefaultEncoding);
                }
            }

            /// <summary>
            /// The line break held back from the previous Write. It is written in front of the next
            /// line, so a trailing break before a boundary is dropped.
            /// </summary>
            private String previousLineBreakChars = String.Empty;

            /// <summary>
            /// Used by the derived writers, which choose their own paths and open their own
            /// streams.
            /// </summary>
            public UploadFileWriter() {
            }

            /// <summary>
            /// Clears any held-back line break, so it is never written.
            /// </summary>
            public void Dispose() {
                var logEx = Config.WebServerUploadExtraLogging;
                if (logEx) {
                    Logger.System().Info("WebServerUploadExtraLogging Dispose start");
                }

                previousLineBreakChars = String.Empty;

                // Writers are closed before the streams below them. Disposing the StreamWriter
                // flushes its buffer, and disposing the CryptoStream writes its final block before
                // FsCryptOut is closed.
                if (fileStreamWriter != null) {
                    fileStreamWriter.Dispose();
                }

                if (StreamCryptOut != null) {
                    StreamCryptOut.Dispose();
                }

                if (fileStream != null) {
                    fileStream.Dispose();
                }

                if (FsCryptOut != null) {
                    FsCryptOut.Dispose();
                }

                if (logEx) {
                    Logger.System().Info("WebServerUploadExtraLogging Dispose done");
                }
            }

            /// <summary>
            /// Example: the lines "abc\r\n" and "def\r\n" write "abc" and then "\r\ndef". The last
            /// "\r\n" is kept pending and is lost if a boundary follows.
            /// </summary>
            public void Write(String line) {
                if (String.IsNullOrEmpty(line)) {
                    return;
                }

                // Both branches strip the trailing break and prepend the previous one. They differ
                // only in the output stream; the encrypting branch encodes the text itself with
                // the environment's default encoding.
                if (encrypt) {
                    var lineBreakChars = GetNewLineChars(line);
                    line = line.Substring(0, line.Length - lineBreakChars.Length);

                    byte[] bytes = Config.EnvironmentDefaultEncoding.GetBytes(previousLineBreakChars + line);
                    StreamCryptOut.Write(bytes, 0, bytes.Length);
                    previousLineBreakChars = lineBreakChars;
                }
                else {
                    var lineBreakChars = GetNewLineChars(line);
                    line = line.Substring(0, line.Length - lineBreakChars.Length);
                    fileStreamWriter.Write(previousLineBreakChars + line);
                    previousLineBreakChars = lineBreakChars;
                }
            }

            /// <summary>
            /// Returns the trailing line break: one or two characters, each \r or \n, or an empty
            /// string when the line does not end in one.
            /// </summary>
            private static String GetNewLineChars(String line) {
                if (String.IsNullOrEmpty(line)) {
                    return String.Empty;
                }

                var lastChar = line[line.Length - 1];
                if (lastChar != '\n' && lastChar != '\r') {
                    return String.Empty;
                }
                // A line consisting only of one line-break character returns that character.
                if (line.Length == 1) {
                    return lastChar.ToString();
                }

                // Two trailing break characters, such as "\r\n", are returned together, matching
                // how ReadLine groups them.
                var prevChar = line[line.Length - 2];
                switch (prevChar) {
                    case '\n':
                    case '\r':
                        return prevChar.ToString() + lastChar.ToString();
                    default:
                        return lastChar.ToString();
                }
            }
        }

        /// <summary>
        /// Writes a panel scan into the scan directory under its own filename, with the identifiers
        /// appended after "§". Unlike the other writers it draws no number and does not check
        /// whether the file exists.
        /// </summary>
        private class ScanUploadFileWriter : UploadFileWriter {
            public ScanUploadFileWriter(String filename, Boolean encrypt, params String[] uniqueFileIdentifiers) {
                var logEx = Config.WebServerUploadExtraLogging;
                if (logEx) {
                    Logger.General().Info(filename, "WebServerUploadExtraLogging encrypt=" + encrypt);
                }

                this.encrypt = encrypt;

                if (!Directory.Exists(Application.ScanDirectory)) {
                    Directory.CreateDirectory(Application.ScanDirectory);
                }

                // The plain target path without identifiers is only stored in FinalFilePath. This
                // writer writes to UniqueFilePath.
                FinalFilePath = CombineInDirectory(Application.ScanDirectory, filename);
                if (logEx) {
                    Logger.General().Info(filename, "WebServerUploadExtraLogging FinalFilePath=" + FinalFilePath);
                }

                // Example: Scan.tif with the identifiers {remote} and 321 becomes
                // Scan.tif§{remote}§321, plus ".enc" when encrypting.
                if (uniqueFileIdentifiers != null) {
                    foreach (String part in uniqueFileIdentifiers) {
                        filename += "§" + part;
                    }
                }
                // The combined name is checked again, so identifiers containing path characters
                // cannot move the file out of the scan directory.
                UniqueFilePath = CombineInDirectory(Application.ScanDirectory, filename);
                if (logEx) {
                    Logger.General().Info(filename, "WebServerUploadExtraLogging UniqueFilePath=" + UniqueFilePath);
                }

                if (encrypt) {
                    UniqueFilePath += ".enc";
                    StreamCryptOut = Crypter.GetCsEncrypt(UniqueFilePath, out FsCryptOut);
                    if (logEx) {
                        Logger.General().Info(filename, "WebServerUploadExtraLogging StreamCryptOut created");
                    }
                }
                else {
                    // Only the unencrypted branch opens a plain FileStream. In encrypting mode all
                    // output goes through the CryptoStream and its FsCryptOut.
                    fileStream = new FileStream(UniqueFilePath, FileMode.CreateNew);
                    if (logEx) {
                        Logger.General().Info(filename, "WebServerUploadExtraLogging FileStream created");
                    }
                    fileStreamWriter = new StreamWriter(fileStream, Config.EnvironmentDefaultEncoding);
                }
            }
        }

        /// <summary>
        /// Writes user portal uploads to the upload directory under a numbered name followed by the
        /// identifiers. Its static counter and lock objects are separate from those of
        /// UploadFileWriter.
        /// </summary>
        private class UserportalUploadFileWriter : UploadFileWriter {
            static ConcurrentDictionary<String, Object> nextIDLockSmallBusiness = new ConcurrentDictionary<String, Object>();

            public static void InitSmallBusiness2(string uid = null)
            {
                if (uid != null) {
                    nextIDLockSmallBusiness.TryAdd(uid, new Object());
                    return;
                }

                foreach (var one in CloudManager.StartupInfo.SmallBusinessDatas) {
                    nextIDLockSmallBusiness.TryAdd(one.Uid, new Object());
                }
            }

            /// <summary>
            /// These statics hide the base class fields of the same name, so user portal numbering
            /// runs independently from 0 to 99999.
            /// </summary>
            static Int32 nextID = 0;
            static Object nextIDLock = new Object();

            public UserportalUploadFileWriter(String filename, Boolean encrypt, params String[] uniqueFileIdentifiers) {
                var logEx = Config.WebServerUploadExtraLogging;
                if (logEx) {
                    Logger.General().Info(filename, "WebServerUploadExtraLogging encrypt=" + encrypt);
                }

                this.encrypt = encrypt;

                if (!Directory.Exists(Application.UploadDirectory)) {
                    Directory.CreateDirectory(Application.UploadDirectory);
                }

                Int32 nextFileID;
                String tempFileName;
                String finalFileName;
                Int32 dotPosition;
                String idDash;
                // Draws numbers until a free name is found. Example: doc.pdf with id 42 and
                // identifier R becomes doc_00042.pdf§R.
                do {
                    if (CloudManager.StartupInfo.IsSmallBusinessHost) {
                        Object nextIDLock1 = nextIDLockSmallBusiness[SmallBusiness.StaticUid];
                        lock (nextIDLock1) {
                            nextFileID = nextID;
                            nextID = nextID + 1;
                            if (nextID > 99999) {
                                nextID = 0;
                            }
                        }
                    }
                    else {
                        lock (nextIDLock) {
                            nextFileID = nextID;
                            nextID = nextID + 1;
                            if (nextID > 99999) {
                                nextID = 0;
                            }
                        }
                    }

                    finalFileName = null;
                    idDash = "_" + String.Format("{0:00000}", nextFileID);
                    dotPosition = filename.IndexOf('.');
                    if (dotPosition >= 0) {
                        finalFileName = filename.Substring(0, dotPosition) + idDash + filename.Substring(dotPosition);
                    }
                    else {
                        finalFileName = filename + idDash;
                    }

                    // The identifiers come after the numbered name, including its extension, so
                    // the file no longer ends with its original extension.
                    if (uniqueFileIdentifiers != null) {
                        foreach (String part in uniqueFileIdentifiers) {
                            finalFileName += "§" + part;
                        }
                    }

                    UniqueFilePath = CombineInDirectory(Application.UploadDirectory, finalFileName);
                    if (logEx) {
                        Logger.General().Info(filename, "WebServerUploadExtraLogging UniqueFilePath=" + UniqueFilePath);
                    }
                }
                while (File.Exists(UniqueFilePath));

                // The existence check above tested the path without ".enc". In encrypting mode the
                // suffix is appended only after that check.
                if (encrypt) {
                    UniqueFilePath += ".enc";
                    StreamCryptOut = Crypter.GetCsEncrypt(UniqueFilePath, out FsCryptOut);
                    if (logEx) {
                        Logger.General().Info(filename, "WebServerUploadExtraLogging StreamCryptOut created (" + UniqueFilePath + ")");
                    }
                }
                else {
                    fileStream = new FileStream(UniqueFilePath, FileMode.CreateNew);
                    if (logEx) {
                        Logger.General().Info(filename, "WebServerUploadExtraLogging FileStream created (" + UniqueFilePath + ")");
                    }
                    fileStreamWriter = new StreamWriter(fileStream, Config.EnvironmentDefaultEncoding);
                }
            }
        }
    }
}
