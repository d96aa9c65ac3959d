/*
 * Reads the start, and for larger jobs also the end, of a spooled print-job file, works out which
 * driver family wrote its PJL header by searching the text for fixed marker strings, and fills a
 * matching header object with job attributes such as user name, copies, duplex and page counts.
 * ReadPjlHeader is the entry point: it reads one buffer either through a decrypting stream (when
 * an IppJob is given) or straight from disk, and hands it to ParsePjlHeader. ParsePjlHeader picks
 * a format with GetType, runs one per-format line parser, then GetPostScriptPages and an optional
 * project-code scan. A second buffer taken from the end of the file can then replace the page
 * count and, for EBX headers, Pages and PageSize. Config supplies the buffer size, the debug
 * switch and the project-code prefix; LogPjlHeader separately writes an EBX header's fields to the
 * general log.
 */
namespace quaravan.PrinterManager.Printing
{
    using quaravan.PrinterManager.Log;
    using quaravan.PrinterManager.Misc;
    using quaravan.PrinterManager.Monitor;
    using quaravan.ToolBox.Logger;
    using quaravan.ToolBox.Misc;
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Holds no instance state; every method works only on its arguments and on Config, so one
    /// instance can be reused across jobs.
    /// </summary>
    internal class PjlHeader
    {
        /// <summary>
        /// Marker strings used by GetType. Most are matched with Contains anywhere in the decoded
        /// buffer; TYPE_PDF, TYPE_RAW_POSTSCRIPT and TYPE_XPS are only matched with StartsWith at
        /// the very beginning of the buffer.
        /// </summary>
        private const string TYPE_EBX = "@PJL COMMENT DSSC PRINT";
        /// <summary>
        /// Only checked after TYPE_EBX has matched, to pick the V4 variant over the plain EBX type.
        /// </summary>
        private const string TYPE_EBX_V4 = "DSSC PRINT VERSIONNUMBER=SOLVIMEX V4 Printer";
        /// <summary>
        /// Together with TYPE_EBX_MAC2 this selects the Mac variant; both must be present, and the
        /// test runs before the TYPE_EBX test, so a buffer holding all three markers is classed as
        /// Mac.
        /// </summary>
        private const string TYPE_EBX_MAC = "DSSC PRINT VERSIONNUMBER=SOLVIMEX";
        private const string TYPE_EBX_MAC2 = "PJL JOB NAME = ";

        private const string TYPE_SHARP = "@PJL SET USERNAMEW=";

        private const string TYPE_KM = "@PJL SET KMDRIVER";

        private const string TYPE_TOSH_GENERIC = "@PJL COMMENT SOLVIMEX Generic";

        private const string TYPE_LEXMARK = "@PJL COMMENT Lexmark";

        private const string TYPE_PDF = "%PDF";

        private const string TYPE_RAW_POSTSCRIPT = "%!PS-Adobe";

        private const string TYPE_HP1 = "HP Universal Printing";

        /// <summary>
        /// Used only together with TYPE_HP1: a line must start with this prefix and also contain
        /// TYPE_HP1.
        /// </summary>
        private const string TYPE_HP2 = "@PJL COMMENT";

        private const string TYPE_HP3 = "@PJL SET JOBATTR=\"Render Name=HP Universal Printing";

        private const string TYPE_HP4 = "Hewlett-Packard Corporation";

        /// <summary>
        /// "PK" is the start of a ZIP container, so any buffer starting with these two characters
        /// is classed as XPS.
        /// </summary>
        private const string TYPE_XPS = "PK";

        /// <summary>
        /// Two spellings are kept because this marker is compared with Contains, without the " = "
        /// normalization the line parsers apply.
        /// </summary>
        private const string TYPE_PCLXL = "@PJL ENTER LANGUAGE=PCLXL";

        private const string TYPE_PCLXL2 = "@PJL ENTER LANGUAGE = PCLXL";

        /// <summary>
        /// Writes eleven fields, one Info entry each, with an empty context string; the user name
        /// is written under the label UserLogin, and Orientation, DomainName and SubmissionLoc are
        /// not written. There is no null check on the argument.
        /// </summary>
        public static void LogPjlHeader(EbxPjlHeader ebxPjlHeader)
        {
            Logger.General().Info("", $"JobName={ebxPjlHeader.JobName}");
            Logger.General().Info("", $"RenderMode={ebxPjlHeader.RenderMode}");
            Logger.General().Info("", $"Duplex={ebxPjlHeader.Duplex}");
            Logger.General().Info("", $"SheetOrientation={ebxPjlHeader.SheetOrientation}");
            Logger.General().Info("", $"UserLogin={ebxPjlHeader.UserName}");
            Logger.General().Info("", $"Copies={ebxPjlHeader.Copies}");
            Logger.General().Info("", $"LdapName={ebxPjlHeader.LdapName}");
            Logger.General().Info("", $"Language={ebxPjlHeader.Language}");
            Logger.General().Info("", $"AppName={ebxPjlHeader.AppName}");
            Logger.General().Info("", $"Pages={ebxPjlHeader.Pages}");
            Logger.General().Info("", $"PageSize={ebxPjlHeader.PageSize}");
        }

        /// <summary>
        /// Returns null when nothing could be parsed: the first read returned zero bytes,
        /// decryption failed before parsing, or any exception came before the first assignment.
        /// Exceptions are logged or swallowed here and never reach the caller.
        /// </summary>
        public IPjlHeader ReadPjlHeader(string fileName, IppJob ippJob)
        {
            IPjlHeader pjlHeader = null;
            FileStream fileStream = null;
            BufferedStream bufferedStream = null;

            // Used only as the context string for log entries; if GetFileName throws, it stays
            // empty and the read still goes ahead.
            string jobName = string.Empty;
            try
            {
                jobName = Path.GetFileName(fileName);
            }
            catch (Exception)
            {
            }
            try
            {
                // A non-null IppJob selects the encrypted path, where every read goes through
                // Tools.GetCsDecrypt; without one the file is read as plain bytes.
                bool printTms = ippJob != null;

                // The same size is used for the head read, the size comparison that decides on a
                // tail read, and the tail read itself.
                int rawPrintBufferSize = Config.RawPrintBufferSize;
                byte[] buffer = new byte[rawPrintBufferSize];

                if (printTms)
                {
                    // A CryptographicException during the head read is swallowed without logging,
                    // so pjlHeader stays null and the null result travels on to the tail decision.
                    try
                    {
                        // GetCsDecrypt also returns the underlying FileStream through the out
                        // parameter; that handle is what the later Close calls and the tail Seek
                        // work on.
                        using (var cryptoStream = Tools.GetCsDecrypt(fileName, out fileStream))
                        {
                            // A single Read call may fill only part of the buffer; the unfilled
                            // rest stays zero, and ParsePjlHeader still decodes the whole buffer,
                            // zeros included.
                            var read = cryptoStream.Read(buffer, 0, buffer.Length);
                            if (read > 0)
                            {
                                pjlHeader = ParsePjlHeader(fileName, buffer);
                            }
                            else
                            {
                                Logger.General().Info(jobName, $"0 bytes read at PjlHeader for {fileName}");
                            }
                        }
                    }
                    catch (CryptographicException)
                    {
                    }
                }
                else
                {
                    using (var rawPrintFileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        bufferedStream = new BufferedStream(rawPrintFileStream);

                        // The requested count is capped by the file length, so a short file asks
                        // only for its own bytes. For example, with a buffer of 8192 bytes and a
                        // 3000-byte file, 3000 bytes are requested.
                        var read = bufferedStream.Read(buffer, 0, (int)Math.Min(new FileInfo(fileName).Length, buffer.Length));
                        if (read > 0)
                        {
                            pjlHeader = ParsePjlHeader(fileName, buffer);
                        }
                        else
                        {
                            Logger.General().Info(jobName, $"0 bytes read at PjlHeader for {fileName}");
                        }
                    }
                }

                // The head-read streams are closed before the tail read opens the file again. The
                // finally block repeats these closes, so each one sits in its own empty catch and
                // a second close or a failure cannot escape.
                try
                {
                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    if (bufferedStream != null)
                    {
                        bufferedStream.Close();
                    }
                }
                catch (Exception)
                {
                }

                if (Config.DebugPrintJobAnalysis)
                {
                    // Serializes the whole header object as XML into the log, which shows every
                    // parsed field after the head pass.
                    Logger.General().Info(jobName, "DebugPrintJobAnalysis.ParsePjlHeader " + Tools.ObjectToXml(pjlHeader));
                }

                {
                    // Decides whether to read the tail. A job smaller than the buffer is skipped,
                    // since the head read already covered all of it. An EBX header always gets the
                    // tail pass, other headers only while PostscriptPages is still 0. For example,
                    // with an 8192-byte buffer, a 20000-byte file whose head already gave
                    // PostscriptPages 12 is not read again, but the same file giving 0 is.
                    var doParse = true;

                    // For encrypted jobs the size comes from ippJob.Size rather than from the file
                    // on disk; plain files use their length on disk.
                    if ((printTms ? ippJob.Size : (int)new FileInfo(fileName).Length) < rawPrintBufferSize)
                    {
                        doParse = false;
                    }
                    else
                    if (pjlHeader is EbxPjlHeader)
                    {
                        doParse = true;
                    }
                    else if (pjlHeader.PostscriptPages == 0)
                    {
                        doParse = true;
                    }
                    else
                    {
                        doParse = false;
                    }

                    // The debug switch forces the tail pass even for small files and for headers
                    // whose page count is already known.
                    if (Config.DebugPrintJobAnalysis)
                    {
                        doParse = true;
                    }

                    if (doParse)
                    {
                        // A fresh zeroed buffer keeps bytes from the head read from being decoded
                        // again as part of the tail text.
                        rawPrintBufferSize = Config.RawPrintBufferSize;
                        buffer = new byte[rawPrintBufferSize];

                        if (printTms)
                        {
                            try
                            {
                                using (var cryptoStream = Tools.GetCsDecrypt(fileName, out fileStream))
                                {
                                    // Moves the underlying FileStream rawPrintBufferSize bytes
                                    // back from its end before reading through the decrypting
                                    // stream. If the debug switch forced this pass on a file
                                    // shorter than the buffer, the Seek fails and the outer catch
                                    // logs it, leaving the head result in place.
                                    fileStream.Seek(-rawPrintBufferSize, SeekOrigin.End);

                                    var read = cryptoStream.Read(buffer, 0, buffer.Length);
                                    if (read > 0)
                                    {
                                        // The tail is decoded with the same Encoding.Default as
                                        // the head, so the markers and prefixes compare in the
                                        // same way.
                                        var st = Encoding.Default.GetString(buffer);

                                        if (pjlHeader is EbxPjlHeader)
                                        {
                                            // The tail is parsed as a separate EBX header of the
                                            // same type, but only Pages and PageSize are copied
                                            // across, and only when non-empty, so the head values
                                            // stay when the tail lacks them.
                                            EbxPjlHeader pjlHeaderEnd = ParseEbxPjlHeader(st, pjlHeader.Type);
                                            if (!string.IsNullOrEmpty(pjlHeaderEnd.Pages))
                                            {
                                                (pjlHeader as EbxPjlHeader).Pages = pjlHeaderEnd.Pages;
                                            }
                                            if (!string.IsNullOrEmpty(pjlHeaderEnd.PageSize))
                                            {
                                                (pjlHeader as EbxPjlHeader).PageSize = pjlHeaderEnd.PageSize;
                                            }
                                            if (Config.DebugPrintJobAnalysis)
                                            {
                                                Logger.General().Info(jobName, "DebugPrintJobAnalysis.ParsePjlHeader (end) Pages=" + (pjlHeader as EbxPjlHeader).Pages
                                                    + " PageSize=" + (pjlHeader as EbxPjlHeader).PageSize);
                                            }
                                        }
                                        // A page-count line found in the tail replaces the head's
                                        // PostscriptPages; when none parses, the head value stays.
                                        pjlHeader = GetPostScriptPages(fileName, pjlHeader, st);

                                        if (Config.DebugPrintJobAnalysis)
                                        {
                                            Logger.General().Info(jobName, "DebugPrintJobAnalysis.ParsePjlHeader (end) PostScriptPages=" + pjlHeader.PostscriptPages.ToString());
                                        }
                                    }
                                }
                            }
                            catch (CryptographicException ce)
                            {
                                // Unlike the head pass, a decryption failure in the tail pass is
                                // logged; the header from the head pass is still returned.
                                Logger.General().Error(jobName, ce);
                            }
                        }
                        else
                        {
                            using (var rawPrintFileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                            {
                                // The Seek is done on the FileStream before it is wrapped, so the
                                // BufferedStream starts reading at the tail position.
                                rawPrintFileStream.Seek(-rawPrintBufferSize, SeekOrigin.End);

                                bufferedStream = new BufferedStream(rawPrintFileStream);

                                // Asks for a full buffer without the file-length cap, because this
                                // branch is normally reached only when the file is at least the
                                // buffer size.
                                var read = bufferedStream.Read(buffer, 0, rawPrintBufferSize);
                                if (read > 0)
                                {
                                    var st = Encoding.Default.GetString(buffer);

                                    if (pjlHeader is EbxPjlHeader)
                                    {
                                        EbxPjlHeader pjlHeaderEnd = ParseEbxPjlHeader(st, pjlHeader.Type);

                                        if (!string.IsNullOrEmpty(pjlHeaderEnd.Pages))
                                        {
                                            (pjlHeader as EbxPjlHeader).Pages = pjlHeaderEnd.Pages;
                                        }
                                        if (!string.IsNullOrEmpty(pjlHeaderEnd.PageSize))
                                        {
                                            (pjlHeader as EbxPjlHeader).PageSize = pjlHeaderEnd.PageSize;
                                        }
                                        if (Config.DebugPrintJobAnalysis)
                                        {
                                            Logger.General().Info(jobName, "DebugPrintJobAnalysis.ParsePjlHeader (end) Pages=" + (pjlHeader as EbxPjlHeader).Pages
                                                + " PageSize=" + (pjlHeader as EbxPjlHeader).PageSize);
                                        }
                                    }
                                    pjlHeader = GetPostScriptPages(fileName, pjlHeader, st);

                                    if (Config.DebugPrintJobAnalysis)
                                    {
                                        Logger.General().Info(jobName, "DebugPrintJobAnalysis.ParsePjlHeader (end) PostScriptPages=" + pjlHeader.PostscriptPages.ToString());
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any other failure, including one after the head was parsed, is logged here, and
                // whatever pjlHeader holds at that point is returned.
                Logger.General().Error(jobName, "Exception = " + ex);
            }
            finally
            {
                try
                {
                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    if (bufferedStream != null)
                    {
                        bufferedStream.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
            return pjlHeader;
        }

        /// <summary>
        /// Splits the text into lines and, for each line starting with the header's
        /// PjlPostscriptPages prefix, parses the rest as an int. A later matching line overwrites
        /// an earlier one, so the last valid value wins, and lines whose rest is not a number are
        /// ignored. With a null header the exception is logged and null is returned.
        /// </summary>
        private IPjlHeader GetPostScriptPages(string filename, IPjlHeader pjlHeader, string pjlHeaderString)
        {
            try
            {
                string[] tmp = pjlHeaderString.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in tmp)
                {
                    // TrimEnd drops the trailing carriage return of CRLF lines, so the text after
                    // the prefix holds only the number.
                    string line = item.TrimEnd();
                    if (line.StartsWith(pjlHeader.PjlPostscriptPages))
                    {
                        int pages = 0;
                        if (int.TryParse(line.Substring(pjlHeader.PjlPostscriptPages.Length), out pages))
                        {
                            pjlHeader.PostscriptPages = pages;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.General().Error(Path.GetFileName(filename), "Error while reading PostScriptPages. Exception: " + ex);
            }
            return pjlHeader;
        }

        private IPjlHeader ParsePjlHeader(string filename, byte[] bytes)
        {
            IPjlHeader pjlHeader = null;
            // Encoding.Default turns the raw bytes into text one character at a time, which lets
            // the marker and prefix comparisons treat the buffer as text.
            string st = Encoding.Default.GetString(bytes);
            PjlHeaderType type = GetType(st);

            // The three EBX types share one parser, which is given the type so it can choose the
            // Mac-specific job-name and copies keys.
            if (type == PjlHeaderType.SolvimexEbx || type == PjlHeaderType.SolvimexEbxV4 || type == PjlHeaderType.SolvimexEbxMac)
            {
                pjlHeader = ParseEbxPjlHeader(st, type);
            }
            else if (type == PjlHeaderType.Sharp)
            {
                pjlHeader = ParseSharpPjlHeader(st);
            }
            else if (type == PjlHeaderType.KonicaMinolta)
            {
                pjlHeader = ParseKonicaMinoltaPjlHeader(st);
            }
            else if (type == PjlHeaderType.SolvimexGeneric)
            {
                pjlHeader = ParseSolvimexGenericPjlHeader(st);
            }
            else if (type == PjlHeaderType.LexmarkUniversal)
            {
                pjlHeader = ParseLexmarkUniversalPjlHeader(st);
            }
            else if (type == PjlHeaderType.Hp)
            {
                pjlHeader = ParseHpPjlHeader(st);
            }
            else if (type == PjlHeaderType.UNKNOWN)
            {
                // Only the UNKNOWN type gets a line-by-line parse; raw PostScript, PCL XL and any
                // other type fall through to an empty UnknownPjlHeader, while PDF and XPS get
                // their own empty header types.
                pjlHeader = ParseUnknwonPjlHeader(st);
            }
            else if (type == PjlHeaderType.PDF)
            {
                pjlHeader = new PdfPjlHeader();
            }
            else if (type == PjlHeaderType.XPS)
            {
                pjlHeader = new XpsPjlHeader();
            }
            else if (type == PjlHeaderType.RawPostscript)
            {
                pjlHeader = new UnknownPjlHeader();
            }
            else if (type == PjlHeaderType.UnknownPclXl)
            {
                pjlHeader = new UnknownPjlHeader();
            }
            else
            {
                pjlHeader = new UnknownPjlHeader();
            }

            // Every format, including the empty PDF and XPS headers, gets a page-count scan of the
            // head text.
            pjlHeader = GetPostScriptPages(filename, pjlHeader, st);

            // An empty or null ProjectCodeFromPjl turns this scan off. Otherwise every line
            // starting with that prefix sets Project to the rest of the line, so the last match
            // wins; lines are not trimmed at the start, so leading spaces prevent a match.
            if (!string.IsNullOrEmpty(Config.ProjectCodeFromPjl))
            {
                var split = st.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in split)
                {
                    string line = item.TrimEnd();

                    if (line.StartsWith(Config.ProjectCodeFromPjl))
                    {
                        pjlHeader.Project = line.Substring(Config.ProjectCodeFromPjl.Length);
                    }
                }
            }

            return pjlHeader;
        }

        /// <summary>
        /// The first matching branch decides the type, so order matters: driver marker strings are
        /// tested first and the file signatures only afterwards. A buffer holding both an EBX
        /// marker and a %PDF start is classed as EBX.
        /// </summary>
        private PjlHeaderType GetType(string pjlHeader)
        {
            if (pjlHeader.Contains(TYPE_EBX_MAC) && pjlHeader.Contains(TYPE_EBX_MAC2))
            {
                return PjlHeaderType.SolvimexEbxMac;
            }
            else if (pjlHeader.Contains(TYPE_EBX))
            {
                if (pjlHeader.Contains(TYPE_EBX_V4))
                {
                    return PjlHeaderType.SolvimexEbxV4;
                }
                else
                {
                    return PjlHeaderType.SolvimexEbx;
                }
            }
            else if (pjlHeader.Contains(TYPE_TOSH_GENERIC))
            {
                return PjlHeaderType.SolvimexGeneric;
            }
            else if (pjlHeader.Contains(TYPE_LEXMARK))
            {
                return PjlHeaderType.LexmarkUniversal;
            }
            else if (pjlHeader.Contains(TYPE_SHARP))
            {
                return PjlHeaderType.Sharp;
            }
            else if (pjlHeader.Contains(TYPE_KM))
            {
                return PjlHeaderType.KonicaMinolta;
            }
            else if (pjlHeader.Contains(TYPE_HP3))
            {
                return PjlHeaderType.Hp;
            }
            else if (pjlHeader.IndexOf(TYPE_HP1) > 0)
            {
                int i = pjlHeader.IndexOf(TYPE_HP1);
                var split = pjlHeader.Substring(0, Math.Min(i + 100, pjlHeader.Length)).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in split)
                {
                    if (item.StartsWith(TYPE_HP2) && item.Contains(TYPE_HP1))
                    {
                        return PjlHeaderType.Hp;
                    }
                }
            }
            else if (pjlHeader.Contains(TYPE_HP4))
            {
                return PjlHeaderType.Hp;
            }

            // The signature tests are only reached when no marker branch returned, including the
            // case where the branch above was entered but found no qualifying line.
            if (pjlHeader.StartsWith(TYPE_PDF))
            {
                return PjlHeaderType.PDF;
            }
            else if (pjlHeader.StartsWith(TYPE_RAW_POSTSCRIPT))
            {
                return PjlHeaderType.RawPostscript;
            }
            else if (pjlHeader.StartsWith(TYPE_XPS))
            {
                return PjlHeaderType.XPS;
            }
            else if (pjlHeader.Contains(TYPE_PCLXL) || pjlHeader.Contains(TYPE_PCLXL2))
            {
                return PjlHeaderType.UnknownPclXl;
            }
            return PjlHeaderType.UNKNOWN;
        }

        /// <summary>
        /// Returns the text after the first occurrence of key up to the next ")" or, when there is
        /// none, up to the end of the trimmed line. For example, "X(KEY=abc)" with key "KEY=" gives
        /// start just after "KEY=", end at ")", and the value "abc". An absent key or an empty
        /// value gives an empty string.
        /// </summary>
        private string ParseHelperEbx(string s, string key)
        {
            string pjlAttrValue = string.Empty;

            try
            {
                s = s.TrimEnd();

                if (s.Contains(key))
                {
                    int start = s.IndexOf(key) + key.Length;
                    int end = s.IndexOf(")", start);
                    if (end == -1)
                    {
                        end = s.Length;
                    }

                    if (end - start <= 0)
                    {
                        return pjlAttrValue;
                    }

                    pjlAttrValue = s.Substring(start, end - start);
                }
            }
            catch (Exception ex)
            {
                // Logged with a null context because this helper is not given a job name.
                Logger.General().Error(null, "Can't parse string: " + s + " Key: " + key + " Exception: " + ex);
            }

            return pjlAttrValue;
        }

        /// <summary>
        /// Every line is tested against every key, and a non-empty value overwrites what an earlier
        /// line set, so the last line carrying a key wins for that field.
        /// </summary>
        private EbxPjlHeader ParseEbxPjlHeader(string pjlHeader, PjlHeaderType headerType)
        {
            string[] split = pjlHeader.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            EbxPjlHeader ebxPjlHeader = new EbxPjlHeader();
            ebxPjlHeader.Type = headerType;

            foreach (var item in split)
            {
                string pjlAttrValue = string.Empty;
                // " = " is replaced with "=" so each key, in a single spelling, matches lines
                // written with or without spaces around the equals sign.
                string st = item.Replace(" = ", "=");

                if (headerType == PjlHeaderType.SolvimexEbxMac)
                {
                    // On a single line both Mac job-name keys are tried, and the second one wins
                    // when both yield a value.
                    pjlAttrValue = ParseHelperEbx(st, EbxPjlHeader.PjlJobNameMac);
                    if (!string.IsNullOrEmpty(pjlAttrValue))
                    {
                        ebxPjlHeader.JobName = pjlAttrValue;
                    }
                    pjlAttrValue = ParseHelperEbx(st, EbxPjlHeader.PjlJobNameMac2);
                    if (!string.IsNullOrEmpty(pjlAttrValue))
                    {
                        ebxPjlHeader.JobName = pjlAttrValue;
                    }
                }
                else
                {
                    pjlAttrValue = ParseHelperEbx(st, EbxPjlHeader.PjlJobName);
                    if (!string.IsNullOrEmpty(pjlAttrValue))
                    {
                        ebxPjlHeader.JobName = pjlAttrValue;
                    }
                }

                pjlAttrValue = ParseHelperEbx(st, EbxPjlHeader.PjlRenderMode);
                if (!string.IsNullOrEmpty(pjlAttrValue))
                {
                    ebxPjlHeader.RenderMode = pjlAttrValue;
                }

                pjlAttrValue = ParseHelperEbx(st, EbxPjlHeader.PjlDuplex);
                if (!string.IsNullOrEmpty(pjlAttrValue))
                {
                    ebxPjlHeader.Duplex = pjlAttrValue;
                }

                pjlAttrValue = ParseHelperEbx(st, EbxPjlHeader.PjlSheetOrientation);
                if (!string.IsNullOrEmpty(pjlAttrValue))
                {
                    ebxPjlHeader.SheetOrientation = pjlAttrValue;
                }

                pjlAttrValue = ParseHelperEbx(st, EbxPjlHeader.PjlOrientation);
                if (!string.IsNullOrEmpty(pjlAttrValue))
                {
                    ebxPjlHeader.Orientation = pjlAttrValue;
                }

                // The fallback keys are read whenever any one of the three fields is still empty,
                // and then all three run, so they can overwrite a field already set. For example,
                // with Duplex "1" from the primary key but Orientation still empty, a later
                // fallback duplex value of "none" sets Duplex to "0".
                if (string.IsNullOrEmpty(ebxPjlHeader.Duplex) ||
                    string.IsNullOrEmpty(ebxPjlHeader.SheetOrientation) ||
                    string.IsNullOrEmpty(ebxPjlHeader.Orientation))
                {
                    pjlAttrValue = ParseHelperEbx(st, EbxPjlHeader.PjlDuplexPS);
                    if (!string.IsNullOrEmpty(pjlAttrValue))
                    {
                        // The comparison ignores case: none maps to "0", duplexnotumble to "1" and
                        // duplextumble to "2"; any other text leaves Duplex unchanged.
                        pjlAttrValue = pjlAttrValue.ToLower();
                        if (pjlAttrValue == "none")
                        {
                            ebxPjlHeader.Duplex = "0";
                        }
                        if (pjlAttrValue == "duplexnotumble")
                        {
                            ebxPjlHeader.Duplex = "1";
                        }
                        if (pjlAttrValue == "duplextumble")
                        {
                            ebxPjlHeader.Duplex = "2";
                        }
                    }

                    pjlAttrValue = ParseHelperEbx(st, EbxPjlHeader.PjlSheetOrientationPS);
                    if (!string.IsNullOrEmpty(pjlAttrValue))
                    {
                        pjlAttrValue = pjlAttrValue.ToLower();
                        // "special" maps to "1" and any other non-empty value to "0", so this
                        // fallback always sets SheetOrientation once its key yields a value.
                        if (pjlAttrValue != "special")
                        {
                            ebxPjlHeader.SheetOrientation = "0";
                        }
                        if (pjlAttrValue == "special")
                        {
                            ebxPjlHeader.SheetOrientation = "1";
                        }
                    }

                    pjlAttrValue = ParseHelperEbx(st, EbxPjlHeader.PjlOrientationPS);
                    if (!string.IsNullOrEmpty(pjlAttrValue))
                    {
                        pjlAttrValue = pjlAttrValue.ToLower();
                        // Only portrait ("0") and landscape ("1") are mapped; other values leave
                        // Orientation as it was.
                        if (pjlAttrValue == "portrait")
                        {
                            ebxPjlHeader.Orientation = "0";
                        }
                        if (pjlAttrValue == "landscape")
                        {
                            ebxPjlHeader.Orientation = "1";
                        }
                    }
                }

                pjlAttrValue = ParseHelperEbx(st, EbxPjlHeader.PjlUserName);
                if (!string.IsNullOrEmpty(pjlAttrValue))
                {
                    ebxPjlHeader.UserName = pjlAttrValue;
                }

                // The copies key differs between the Mac variant and the other EBX types, just as
                // the job-name keys do.
                if (headerType == PjlHeaderType.SolvimexEbxMac)
                {
                    pjlAttrValue = ParseHelperEbx(st, EbxPjlHeader.PjlCopiesMac);
                    if (!string.IsNullOrEmpty(pjlAttrValue))
                    {
                        ebxPjlHeader.Copies = pjlAttrValue;
                    }
                }
                else
                {
                    pjlAttrValue = ParseHelperEbx(st, EbxPjlHeader.PjlCopies);
                    if (!string.IsNullOrEmpty(pjlAttrValue))
                    {
                        ebxPjlHeader.Copies = pjlAttrValue;
                    }
                }

                pjlAttrValue = ParseHelperEbx(st, EbxPjlHeader.PjlLdapName);
                if (!string.IsNullOrEmpty(pjlAttrValue))
                {
                    ebxPjlHeader.LdapName = pjlAttrValue;
                }

                pjlAttrValue = ParseHelperEbx(st, EbxPjlHeader.PjlLanguage);
                if (!string.IsNullOrEmpty(pjlAttrValue))
                {
                    ebxPjlHeader.Language = pjlAttrValue;
                }

                pjlAttrValue = ParseHelperEbx(st, EbxPjlHeader.PjlDomainName);
                if (!string.IsNullOrEmpty(pjlAttrValue))
                {
                    ebxPjlHeader.DomainName = pjlAttrValue;
                }

                pjlAttrValue = ParseHelperEbx(st, EbxPjlHeader.PjlAppName);
                if (!string.IsNullOrEmpty(pjlAttrValue))
                {
                    ebxPjlHeader.AppName = pjlAttrValue;
                }

                pjlAttrValue = ParseHelperEbx(st, EbxPjlHeader.PjlPages);
                if (!string.IsNullOrEmpty(pjlAttrValue))
                {
                    ebxPjlHeader.Pages = pjlAttrValue;
                }

                pjlAttrValue = ParseHelperEbx(st, EbxPjlHeader.PjlPageSize);
                if (!string.IsNullOrEmpty(pjlAttrValue))
                {
                    ebxPjlHeader.PageSize = pjlAttrValue;
                }

                pjlAttrValue = ParseHelperEbx(st, EbxPjlHeader.PjlSubmissionLoc);
                if (!string.IsNullOrEmpty(pjlAttrValue))
                {
                    ebxPjlHeader.SubmissionLoc = pjlAttrValue;
                }
            }

            // take care of " at the beginning and at the end
            if (!string.IsNullOrEmpty(ebxPjlHeader.AppName))
            {
                // At most one quote is removed from each end; a value made of a single quote
                // becomes empty after the first removal.
                if (ebxPjlHeader.AppName.StartsWith("\""))
                {
                    ebxPjlHeader.AppName = ebxPjlHeader.AppName.Substring(1);
                }
                if (ebxPjlHeader.AppName.EndsWith("\""))
                {
                    ebxPjlHeader.AppName = ebxPjlHeader.AppName.Substring(0, ebxPjlHeader.AppName.Length - 1);
                }
            }

            return ebxPjlHeader;
        }

        /// <summary>
        /// Each trimmed line is matched by prefix against four keys, and the rest of the line
        /// becomes the value; a later matching line overwrites an earlier one. Unlike the generic,
        /// HP-style and unknown parsers, lines are not normalized for " = ", so the prefixes must
        /// match the spacing exactly.
        /// </summary>
        private SharpPjlHeader ParseSharpPjlHeader(string pjlHeader)
        {
            string[] split = pjlHeader.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            SharpPjlHeader sharpPjlHeader = new SharpPjlHeader();

            foreach (var item in split)
            {
                string line = item.TrimEnd();

                if (line.StartsWith(SharpPjlHeader.PjlDuplex))
                {
                    sharpPjlHeader.Duplex = line.Substring(SharpPjlHeader.PjlDuplex.Length);
                }
                if (line.StartsWith(SharpPjlHeader.PjlUserName))
                {
                    sharpPjlHeader.UserName = RemoveDoubleQuote(line.Substring(SharpPjlHeader.PjlUserName.Length));
                }
                if (line.StartsWith(SharpPjlHeader.PjlCopies))
                {
                    sharpPjlHeader.Copies = line.Substring(SharpPjlHeader.PjlCopies.Length);
                }
                if (line.StartsWith(SharpPjlHeader.PjlLanguage))
                {
                    sharpPjlHeader.Language = line.Substring(SharpPjlHeader.PjlLanguage.Length);
                }
            }

            return sharpPjlHeader;
        }

        /// <summary>
        /// Same shape as the previous parser, with this format's own prefixes and no " = "
        /// normalization, so a value is picked up only when the spacing matches the prefix exactly.
        /// </summary>
        private KonicaMinoltaPjlHeader ParseKonicaMinoltaPjlHeader(string pjlHeader)
        {
            string[] split = pjlHeader.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            KonicaMinoltaPjlHeader kmPjlHeader = new KonicaMinoltaPjlHeader();

            foreach (var item in split)
            {
                string line = item.TrimEnd();

                if (line.StartsWith(KonicaMinoltaPjlHeader.PjlDuplex))
                {
                    kmPjlHeader.Duplex = line.Substring(KonicaMinoltaPjlHeader.PjlDuplex.Length);
                }
                if (line.StartsWith(KonicaMinoltaPjlHeader.PjlUserName))
                {
                    kmPjlHeader.UserName = RemoveDoubleQuote(line.Substring(KonicaMinoltaPjlHeader.PjlUserName.Length));
                }
                if (line.StartsWith(KonicaMinoltaPjlHeader.PjlCopies))
                {
                    kmPjlHeader.Copies = line.Substring(KonicaMinoltaPjlHeader.PjlCopies.Length);
                }
                if (line.StartsWith(KonicaMinoltaPjlHeader.PjlLanguage))
                {
                    kmPjlHeader.Language = line.Substring(KonicaMinoltaPjlHeader.PjlLanguage.Length);
                }
            }

            return kmPjlHeader;
        }

        /// <summary>
        /// Lines are trimmed at the end and then normalized from " = " to "=", so the prefixes
        /// match either spelling; the last matching line wins for each field.
        /// </summary>
        private IPjlHeader ParseSolvimexGenericPjlHeader(string pjlHeader)
        {
            string[] split = pjlHeader.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            SolvimexGenericPjlHeader generic = new SolvimexGenericPjlHeader();

            foreach (var item in split)
            {
                string st = item.TrimEnd();
                st = st.Replace(" = ", "=");

                if (st.StartsWith(SolvimexGenericPjlHeader.PjlLanguage))
                {
                    generic.Language = st.Substring(SolvimexGenericPjlHeader.PjlLanguage.Length);
                }
                if (st.StartsWith(SolvimexGenericPjlHeader.PjlUserName))
                {
                    generic.UserName = RemoveDoubleQuote(st.Substring(SolvimexGenericPjlHeader.PjlUserName.Length));
                }
                if (st.StartsWith(SolvimexGenericPjlHeader.PjlRenderMode))
                {
                    generic.RenderMode = st.Substring(SolvimexGenericPjlHeader.PjlRenderMode.Length);
                }
                if (st.StartsWith(SolvimexGenericPjlHeader.PjlCopies))
                {
                    generic.Copies = st.Substring(SolvimexGenericPjlHeader.PjlCopies.Length);
                }
            }

            return generic;
        }

        /// <summary>
        /// Same steps as the generic parser above, including the " = " normalization, with this
        /// format's own prefixes for the four fields.
        /// </summary>
        private IPjlHeader ParseLexmarkUniversalPjlHeader(string pjlHeader)
        {
            string[] split = pjlHeader.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            LexmarkUniversalPjlHeader lex = new LexmarkUniversalPjlHeader();

            foreach (var item in split)
            {
                string st = item.TrimEnd();
                st = st.Replace(" = ", "=");

                if (st.StartsWith(LexmarkUniversalPjlHeader.PjlLanguage))
                {
                    lex.Language = st.Substring(LexmarkUniversalPjlHeader.PjlLanguage.Length);
                }
                if (st.StartsWith(LexmarkUniversalPjlHeader.PjlUserName))
                {
                    lex.UserName = RemoveDoubleQuote(st.Substring(LexmarkUniversalPjlHeader.PjlUserName.Length));
                }
                if (st.StartsWith(LexmarkUniversalPjlHeader.PjlRenderMode))
                {
                    lex.RenderMode = st.Substring(LexmarkUniversalPjlHeader.PjlRenderMode.Length);
                }
                if (st.StartsWith(LexmarkUniversalPjlHeader.PjlCopies))
                {
                    lex.Copies = st.Substring(LexmarkUniversalPjlHeader.PjlCopies.Length);
                }
            }

            return lex;
        }

        /// <summary>
        /// Besides the usual fields this format reads PlanesInUse, GrayScale and nine job
        /// attributes. Job-attribute values have every double quote removed, while the user name
        /// loses only an outer pair.
        /// </summary>
        private IPjlHeader ParseHpPjlHeader(string pjlHeader)
        {
            string[] split = pjlHeader.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            HpPjlHeader generic = new HpPjlHeader();

            foreach (var item in split)
            {
                string st = item.TrimEnd();
                st = st.Replace(" = ", "=");

                if (st.StartsWith(HpPjlHeader.PjlLanguage))
                {
                    generic.Language = st.Substring(HpPjlHeader.PjlLanguage.Length);
                }
                if (st.StartsWith(HpPjlHeader.PjlUserName))
                {
                    generic.UserName = RemoveDoubleQuote(st.Substring(HpPjlHeader.PjlUserName.Length));
                }
                if (st.StartsWith(HpPjlHeader.PjlCopies))
                {
                    generic.Copies = st.Substring(HpPjlHeader.PjlCopies.Length);
                }
                if (st.StartsWith(HpPjlHeader.PjlPlanesInUse))
                {
                    generic.PlanesInUse = st.Substring(HpPjlHeader.PjlPlanesInUse.Length);
                }
                if (st.StartsWith(HpPjlHeader.PjlGrayScale))
                {
                    generic.GrayScale = st.Substring(HpPjlHeader.PjlGrayScale.Length);
                }
                if (st.StartsWith(HpPjlHeader.PjlJobAttr1))
                {
                    generic.JobAttr1 = st.Substring(HpPjlHeader.PjlJobAttr1.Length).Replace("\"", "");
                }
                if (st.StartsWith(HpPjlHeader.PjlJobAttr2))
                {
                    generic.JobAttr2 = st.Substring(HpPjlHeader.PjlJobAttr2.Length).Replace("\"", "");
                }
                if (st.StartsWith(HpPjlHeader.PjlJobAttr3))
                {
                    generic.JobAttr3 = st.Substring(HpPjlHeader.PjlJobAttr3.Length).Replace("\"", "");
                }
                if (st.StartsWith(HpPjlHeader.PjlJobAttr4))
                {
                    generic.JobAttr4 = st.Substring(HpPjlHeader.PjlJobAttr4.Length).Replace("\"", "");
                }
                if (st.StartsWith(HpPjlHeader.PjlJobAttr5))
                {
                    generic.JobAttr5 = st.Substring(HpPjlHeader.PjlJobAttr5.Length).Replace("\"", "");
                }
                if (st.StartsWith(HpPjlHeader.PjlJobAttr6))
                {
                    generic.JobAttr6 = st.Substring(HpPjlHeader.PjlJobAttr6.Length).Replace("\"", "");
                }
                if (st.StartsWith(HpPjlHeader.PjlJobAttr7))
                {
                    generic.JobAttr7 = st.Substring(HpPjlHeader.PjlJobAttr7.Length).Replace("\"", "");
                }
                if (st.StartsWith(HpPjlHeader.PjlJobAttr8))
                {
                    generic.JobAttr8 = st.Substring(HpPjlHeader.PjlJobAttr8.Length).Replace("\"", "");
                }
                if (st.StartsWith(HpPjlHeader.PjlJobAttr9))
                {
                    generic.JobAttr9 = st.Substring(HpPjlHeader.PjlJobAttr9.Length).Replace("\"", "");
                }
            }

            return generic;
        }

        /// <summary>
        /// Used only for the UNKNOWN type; it normalizes " = " like the generic parser and fills
        /// duplex, user name, copies and language from the UnknownPjlHeader prefixes.
        /// </summary>
        private IPjlHeader ParseUnknwonPjlHeader(string pjlHeader)
        {
            string[] split = pjlHeader.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            UnknownPjlHeader pjlHeaderUnknwon = new UnknownPjlHeader();

            foreach (var item in split)
            {
                string line = item.TrimEnd();
                line = line.Replace(" = ", "=");

                if (line.StartsWith(UnknownPjlHeader.PjlDuplex))
                {
                    pjlHeaderUnknwon.Duplex = line.Substring(UnknownPjlHeader.PjlDuplex.Length);
                }
                if (line.StartsWith(UnknownPjlHeader.PjlUserName))
                {
                    pjlHeaderUnknwon.UserName = RemoveDoubleQuote(line.Substring(UnknownPjlHeader.PjlUserName.Length));
                }
                if (line.StartsWith(UnknownPjlHeader.PjlCopies))
                {
                    pjlHeaderUnknwon.Copies = line.Substring(UnknownPjlHeader.PjlCopies.Length);
                }
                if (line.StartsWith(UnknownPjlHeader.PjlLanguage))
                {
                    pjlHeaderUnknwon.Language = line.Substring(UnknownPjlHeader.PjlLanguage.Length);
                }
            }

            return pjlHeaderUnknwon;
        }

        /// <summary>
        /// Removes at most one leading and one trailing double quote: "\"jdoe\"" becomes jdoe, a
        /// single quote becomes empty, and quotes inside the text are kept.
        /// </summary>
        private string RemoveDoubleQuote(string s)
        {
            if (s.StartsWith("\""))
            {
                s = s.Substring(1);
            }
            if (s.EndsWith("\""))
            {
                s = s.Substring(0, s.Length - 1);
            }

            return s;
        }
    }
}
