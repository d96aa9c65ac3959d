/*
 * Reads an XPS spool file, plain or (for IPP jobs) decrypted on the fly, and takes page count,
 * paper format, colour, duplex, user name and copies from its zip parts into a PJAnalysis. Analyse
 * picks the stream chain and hands the opened archive to AnalyseArchive, which uses RemoveLeading
 * to drop the prefix before a colon in print-ticket values. The static ConvertAndAnalyzeXps
 * instead renames the spool file aside, writes a PDF converted from it back under the original
 * path (re-encrypted for IPP), and can analyse that PDF through AnalyzePdfStream. Failures are
 * logged or swallowed and give a default PJAnalysis, except failures of the initial rename and the
 * final delete.
 */
using quaravan.PrinterManager.Log;
using quaravan.PrinterManager.Misc;
using quaravan.ToolBox.Common;
using quaravan.ToolBox.Misc;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace quaravan.PrinterManager.Monitor
{
    public class AnalyseXps
    {
        /// <summary>
        /// Used here only through IsIpp, which decides whether the spool must be decrypted before
        /// it is read as a zip.
        /// </summary>
        private PrintJobInfo jobInfo;
        private string fileName;
        private string logName;

        public AnalyseXps(string fileName, PrintJobInfo jobInfo)
        {
            this.jobInfo = jobInfo;
            this.fileName = fileName;
            // Only the file name part is kept, so log entries are tagged without the spool
            // directory path.
            this.logName = Path.GetFileName(fileName);
        }

        /// <summary>
        /// Returns AnalyseArchive's result when the archive opens; if opening or reading fails, the
        /// error is logged and an empty PJAnalysis is returned from the end of the method.
        /// </summary>
        public PJAnalysis Analyse()
        {
            // Declared outside the try so the finally block can close them even when the archive
            // could not be opened; returning from inside the using blocks still runs that finally.
            FileStream spoolStreamDecrypted = null;
            BufferedStream bs = null;
            try
            {
                if (jobInfo.IsIpp)
                {
                    // A CryptographicException from decryption or reading is swallowed here
                    // without logging, so control falls through to the empty PJAnalysis at the
                    // end.
                    try
                    {
                        //Bei ipp ist der Spool verschlüsselt
                        using (CryptoStream csDecrypted = Tools.GetCsDecrypt(fileName, out spoolStreamDecrypted))
                        {
                            // The archive reads from the decrypting stream; GetCsDecrypt also
                            // hands back the underlying file stream, which is closed in the
                            // finally block below.
                            using (ZipArchive archive = new ZipArchive(csDecrypted, ZipArchiveMode.Read))
                            {
                                return AnalyseArchive(archive);
                            }
                        }
                    }
                    catch (CryptographicException)
                    {
                    }
                }
                else
                {
                    using (FileStream str = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        // The buffered stream is held in a local declared above so the finally
                        // block can close it as well; the FileStream itself is closed by its using
                        // block.
                        bs = new BufferedStream(str);
                        using (ZipArchive archive = new ZipArchive(bs, ZipArchiveMode.Read))
                        {
                            return AnalyseArchive(archive);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure, such as a damaged zip or an unreadable file, is logged with
                // the exception text and the method falls through to an empty analysis.
                Logger.General().Error(logName, "Exception = " + ex);
            }
            finally
            {
                // Each close has its own try, so an exception from one cannot skip the other or
                // escape from the finally block.
                try
                {
                    if (spoolStreamDecrypted != null)
                    {
                        spoolStreamDecrypted.Close();
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    if (bs != null)
                    {
                        bs.Close();
                    }
                }
                catch (Exception)
                {

                }
            }
            // Reached only when a step above threw; both branches otherwise return from inside the
            // try.
            return new PJAnalysis();
        }

        /// <summary>
        /// Analyse a Xps Archive
        /// </summary>
        private PJAnalysis AnalyseArchive(ZipArchive archive)
        {
            // isBw gathers the colour setting across all Metadata/Job parts and is applied to the
            // page counts only after every entry is read, since TotalPages may come from entries
            // later in the archive.
            PJAnalysis pjAnalysis = new PJAnalysis();
            bool isBw = false;
            // All logging in this method, caught errors included, is written only when this
            // setting is on; otherwise failures here leave no trace.
            bool debug = Config.DebugPrintJobAnalysis;
            foreach (ZipArchiveEntry entry in archive.Entries)
            {
                // Reset per entry; a failed parse leaves pjAnalysis.TotalPages as it was rather
                // than setting it to zero.
                int totalpages = 0;
                if (entry.FullName.StartsWith("Documents/1/Pages/"))
                {
                    try
                    {
                        // "Documents/1/Pages/3.fpage" gives "3.fpage", then "3", so TotalPages
                        // becomes 3. A relationship part such as
                        // "Documents/1/Pages/_rels/3.fpage.rels" turns into "_rels/3.rels" and
                        // fails the parse. Each matching entry overwrites the value, so the result
                        // is the number of the last page part in archive order, and only document
                        // 1 is counted.
                        if (int.TryParse(entry.FullName.Substring("Documents/1/Pages/".Length).Replace(".fpage", ""), out totalpages))
                        {
                            pjAnalysis.TotalPages = totalpages;
                            if (debug) Logger.General().Info(logName, "TotalPages=" + pjAnalysis.TotalPages);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (debug) Logger.General().Error(logName, "e1=" + ex);
                    }
                }
                // Each part whose name starts with Metadata/Job is parsed as XML, and every
                // element in it, at any depth, is checked.
                if (entry.FullName.StartsWith("Metadata/Job"))
                {
                    try
                    {
                        // A failure to load or walk this XML abandons the rest of this part only;
                        // the other entries are still read.
                        foreach (XElement element in XDocument.Load(entry.Open()).Descendants())
                        {
                            if (element.HasAttributes)
                            {
                                // Elements are matched on their first attribute's value with the
                                // prefix removed, so "ns:PageMediaSize" becomes "PageMediaSize";
                                // any other value falls to default.
                                switch (RemoveLeading(element.FirstAttribute.Value))
                                {
                                    case "PageMediaSize":
                                        try
                                        {
                                            // In each case the option comes from the first
                                            // descendant, which in document order is the first
                                            // child element; each case has its own try so a
                                            // malformed feature is skipped without losing the
                                            // others.
                                            if (element.HasElements && element.Descendants().First().HasAttributes)
                                            {
                                                string format = RemoveLeading(element.Descendants().First().FirstAttribute.Value);
                                                string mediaSizeOption = format;
                                                // An option "ns:ISOA4" gives "ISOA4", then "A4"; an
                                                // option that is exactly "ISO" leaves an empty
                                                // string, which does not overwrite Format.
                                                if (format.StartsWith("ISO"))
                                                    format = format.Substring("ISO".Length);
                                                if (!string.IsNullOrEmpty(format))
                                                    pjAnalysis.Format = format;
                                                if (debug) Logger.General().Info(logName, "pageMediaSize=" + mediaSizeOption + " Format=" + pjAnalysis.Format);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            if (debug) Logger.General().Error(logName, "e3=" + ex);
                                        }
                                        break;
                                    case "PageOutputColor":
                                        try
                                        {
                                            if (element.HasElements && element.Descendants().First().HasAttributes)
                                            {
                                                string colorOption = RemoveLeading(element.Descendants().First().FirstAttribute.Value);
                                                // Any option containing "grayscale" or "monochrome"
                                                // marks the job black and white. Once set, the flag
                                                // is never reset by a later colour option.
                                                if (colorOption.ToLower().Contains("grayscale") || colorOption.ToLower().Contains("monochrome"))
                                                {
                                                    isBw = true;
                                                }
                                                if (debug) Logger.General().Info(logName, "color=" + colorOption + " isBW=" + isBw);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            if (debug) Logger.General().Error(logName, "e4=" + ex);
                                        }
                                        break;
                                    case "JobDuplexAllDocumentsContiguously":
                                        try
                                        {
                                            if (element.HasElements && element.Descendants().First().HasAttributes)
                                            {
                                                string duplexOption = RemoveLeading(element.Descendants().First().FirstAttribute.Value);
                                                // Matching is case-insensitive and by substring:
                                                // "ns:TwoSidedShortEdge" lowers to
                                                // "twosidedshortedge" and maps to DuplexCalendar. An
                                                // option matching none of the three sets None
                                                // instead of keeping the earlier value.
                                                if (duplexOption.ToLower().Contains("onesided"))
                                                {
                                                    pjAnalysis.DuplexMode = EbxDuplexMode.Simplex;
                                                }
                                                else if (duplexOption.ToLower().Contains("twosidedlongedge"))
                                                {
                                                    pjAnalysis.DuplexMode = EbxDuplexMode.DuplexBook;
                                                }
                                                else if (duplexOption.ToLower().Contains("twosidedshortedge"))
                                                {
                                                    pjAnalysis.DuplexMode = EbxDuplexMode.DuplexCalendar;
                                                }
                                                else
                                                {
                                                    pjAnalysis.DuplexMode = EbxDuplexMode.None;
                                                }
                                                if (debug) Logger.General().Info(logName, "plex=" + duplexOption + " DuplexMode=" + pjAnalysis.DuplexMode);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            if (debug) Logger.General().Error(logName, "e5=" + ex);
                                        }
                                        break;
                                    case "JobAuthentication":
                                        try
                                        {
                                            // The user name is taken only when the first child's
                                            // first attribute is "UserName" after prefix removal
                                            // and that child has a first descendant that is not
                                            // empty; that descendant's text becomes XpsUsername.
                                            if (element.HasElements && element.Descendants().First().HasAttributes && RemoveLeading(element.Descendants().First().FirstAttribute.Value) == "UserName" && element.Descendants().First().HasElements && !element.Descendants().First().Descendants().First().IsEmpty)
                                            {
                                                pjAnalysis.XpsUsername = element.Descendants().First().Descendants().First().Value;
                                                if (debug) Logger.General().Info(logName, "XpsUsername=" + pjAnalysis.XpsUsername);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            if (debug) Logger.General().Error(fileName, "e6=" + ex);
                                        }
                                        break;
                                    case "JobCopiesAllDocuments":
                                        try
                                        {
                                            // Value is the element's whole text content; text that
                                            // does not parse as an int leaves Copies unchanged,
                                            // and the local starting value of 1 is never stored.
                                            if (element.HasElements && !element.Descendants().First().IsEmpty)
                                            {
                                                string copiesString = element.Descendants().First().Value;
                                                int copies = 1;
                                                if (int.TryParse(copiesString, out copies))
                                                {
                                                    pjAnalysis.Copies = copies;
                                                }
                                                if (debug) Logger.General().Info(logName, "copiesString=" + copiesString + " copies=" + pjAnalysis.Copies);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            if (debug) Logger.General().Error(logName, "e7=" + ex);
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (debug) Logger.General().Error(logName, "e2=" + ex);
                    }
                }
            }
            // Black and white moves every page into BwPages and zeroes ColorPages; otherwise both
            // keep the values PJAnalysis starts with.
            if (isBw)
            {
                pjAnalysis.BwPages = pjAnalysis.TotalPages;
                pjAnalysis.ColorPages = 0;
            }
            return pjAnalysis;
        }

        /// <summary>
        /// Returns the text after the first colon, so "ns:A4" gives "A4" and "a:b:c" gives "b:c". A
        /// string with no colon, or one only at index 0 such as ":A4", comes back unchanged; null
        /// makes IndexOf throw, which is caught, and null is returned.
        /// </summary>
        private string RemoveLeading(string s)
        {
            try
            {
                int i = s.IndexOf(":");
                if (i > 0)
                {
                    return s.Substring(i + 1);
                }
                else
                {
                    return s;
                }
            }
            catch (Exception)
            {
                return s;
            }
        }

        /// <summary>
        /// convert and analyze print jobs
        /// </summary>
        public static PJAnalysis ConvertAndAnalyzeXps(String spoolFile, bool isIpp, string jobIdentifierForLog, out long ippJobSize)
        {
            // Set only on the IPP path, to the length of the unencrypted PDF; it stays 0 for plain
            // spools and when the IPP path fails before the length is read.
            ippJobSize = 0;
            string logName = Path.GetFileName(spoolFile);
            // The XPS is moved aside so the PDF can be written under the original spool name; the
            // move is outside the try, so if it fails the exception reaches the caller and nothing
            // is deleted.
            string spoolFileXpsOrg = spoolFile + ".XPSORIG"; //original XPS file sent by client
            File.Move(spoolFile, spoolFileXpsOrg);

            // Stays the default unless conversion succeeds and Config.AnalyzePdfAfterConvert is
            // on.
            PJAnalysis pjAnalysis = new PJAnalysis(); 
            try
            {
                if (isIpp)
                {
                    FileStream spoolStreamDecrypted = null;
                    FileStream spoolStreamEncrypted = null;

                    try
                    {
                        // The encrypted original is decrypted fully into memory, the PDF is
                        // produced into a MemoryStream, and only then copied through an encrypting
                        // stream into spoolFile; the using blocks end in reverse order, so the
                        // encrypting CryptoStream is disposed, writing its final block, after the
                        // copy.
                        using (CryptoStream cryptoStreamDecrypt = Tools.GetCsDecrypt(spoolFileXpsOrg, out spoolStreamDecrypted)) //read
                        using (Stream inputDataInMemory = Crypter.GetDecryptedCryptoStreamAsMemoryStream(cryptoStreamDecrypt))
                        using (CryptoStream cryptoStreamEncrypt = Tools.GetCsEncrypt(spoolFile, out spoolStreamEncrypted)) //write
                                // for writing, we have to use a MemoryStream to avoid multiple access in XpsToPdfConverter.ConvertXpsToPdf (opening the CryptoStream)
                        using (Stream outputResultInMemory = new MemoryStream())
                        {
                            //call the conversion
                            XpsToPdfConverter.ConvertXpsToPdf(inputDataInMemory, outputResultInMemory);

                            //analyze Printjob in converted PDF data
                            if (Config.AnalyzePdfAfterConvert)
                            {
                                // Called before CopyTo. The stream is rewound before CopyTo,
                                // so the whole PDF is written whatever position analysis
                                // leaves it at.
                                pjAnalysis = AnalyzePdfStream(jobIdentifierForLog, outputResultInMemory);
                            }

                            //write out result
                            ippJobSize = outputResultInMemory.Length; //stream needs to be written and not closed until here
                            outputResultInMemory.Position = 0;
                            outputResultInMemory.CopyTo(cryptoStreamEncrypt);
                        }
                    }
                    catch (CryptographicException)
                    {
                    }
                    finally
                    {
                        // The file streams returned by GetCsDecrypt and GetCsEncrypt are closed
                        // here after the CryptoStreams, each in its own try so one failure does
                        // not stop the other.
                        try
                        {
                            if (spoolStreamDecrypted != null)
                            {
                                spoolStreamDecrypted.Close();
                            }
                        }
                        catch (Exception)
                        {
                        }
                        try
                        {
                            if (spoolStreamEncrypted != null)
                            {
                                spoolStreamEncrypted.Close();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    // After the move spoolFile normally no longer exists, so OpenOrCreate creates
                    // it; ReadWrite lets the same stream be read back by the analysis.
                    using (FileStream xpsStream = new FileStream(spoolFileXpsOrg, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    using (Stream pdfStream = new FileStream(spoolFile, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite))
                    {
                        XpsToPdfConverter.ConvertXpsToPdf(xpsStream, pdfStream);

                        if (Config.AnalyzePdfAfterConvert)
                        {
                            // The PDF stream is passed at whatever position the converter left it,
                            // with no rewind here.
                            pjAnalysis = AnalyzePdfStream(jobIdentifierForLog, pdfStream);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from conversion or analysis are logged, and the default or already
                // computed analysis is returned.
                Logger.General().Error(logName, "Exception = " + ex);
            }
            finally
            {
                // The original XPS is deleted even when conversion failed, so afterwards the spool
                // name holds only what was written before the error.
                File.Delete(spoolFileXpsOrg);
            }

            return pjAnalysis;
        }

        /// <summary>
        /// Analysis of the converted PDF stream
        /// </summary>
        private static PJAnalysis AnalyzePdfStream(string jobIdentifierForLog, Stream memOutStream)
        {
            // Only PdfAnalyzer's call is timed; the duration is logged at Warning level under the
            // job identifier, not the spool file name.
            Stopwatch sw = new Stopwatch();
            sw.Start();
            PJAnalysis pjAnalysis = PdfAnalyzer.GetPdfAnalysisData(memOutStream);
            sw.Stop();
            Logger.General().Warning(jobIdentifierForLog, "Analysis of the PDF file took " + sw.ElapsedMilliseconds + " ms");

            return pjAnalysis;
        }
    }
}
