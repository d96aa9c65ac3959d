/*
 * Pulls the copy count and duplex mode out of a PCL XL job file by scanning raw bytes for fixed
 * patterns, without fully parsing the file. AnalyzeLastBytesPclXl reads the file twice: it passes
 * the last 1024 bytes to AnalyzePclXlCopies and the first 131072 bytes to AnalyzePclXlDuplex. For
 * IPP jobs, both reads go through a decrypting stream. Both passes fill the same PJAnalysis
 * instance, so a field found in the first pass is kept even if the second pass throws.
 */
using System;
using quaravan.ToolBox.Common;
using System.IO;
using System.Security.Cryptography;
using quaravan.ToolBox.Misc;
using quaravan.PrinterManager.Log;
using System.Collections.Generic;
using System.Globalization;

namespace quaravan.PrinterManager.Monitor
{
    public class FastPclXlParser
    {
        /// <summary>
        /// These arrays are search patterns matched against the file's bytes. SearchFirstBytes
        /// skips zero entries without comparing them.
        /// </summary>
        static readonly byte[] copyBytesPcl = new byte[] { byte.Parse("C1", System.Globalization.NumberStyles.HexNumber), byte.Parse("00", System.Globalization.NumberStyles.HexNumber), byte.Parse("00", System.Globalization.NumberStyles.HexNumber), byte.Parse("F8", System.Globalization.NumberStyles.HexNumber), byte.Parse("31", System.Globalization.NumberStyles.HexNumber) };
        static readonly byte[] colorBytesPcl = new byte[] { byte.Parse("C1", System.Globalization.NumberStyles.HexNumber), byte.Parse("03", System.Globalization.NumberStyles.HexNumber), byte.Parse("00", System.Globalization.NumberStyles.HexNumber), byte.Parse("00", System.Globalization.NumberStyles.HexNumber), byte.Parse("00", System.Globalization.NumberStyles.HexNumber), byte.Parse("00", System.Globalization.NumberStyles.HexNumber), byte.Parse("F8", System.Globalization.NumberStyles.HexNumber), byte.Parse("0B", System.Globalization.NumberStyles.HexNumber), byte.Parse("63", System.Globalization.NumberStyles.HexNumber) };
        static readonly byte[] simplexBytes = new byte[] { byte.Parse("C0", System.Globalization.NumberStyles.HexNumber), byte.Parse("00", System.Globalization.NumberStyles.HexNumber), byte.Parse("F8", System.Globalization.NumberStyles.HexNumber), byte.Parse("34", System.Globalization.NumberStyles.HexNumber) };
        static readonly byte[] duplexBookBytes = new byte[] { byte.Parse("C0", System.Globalization.NumberStyles.HexNumber), byte.Parse("00", System.Globalization.NumberStyles.HexNumber), byte.Parse("F8", System.Globalization.NumberStyles.HexNumber), byte.Parse("35", System.Globalization.NumberStyles.HexNumber) };
        static readonly byte[] duplexCalendarBytes = new byte[] { byte.Parse("C0", System.Globalization.NumberStyles.HexNumber), byte.Parse("01", System.Globalization.NumberStyles.HexNumber), byte.Parse("F8", System.Globalization.NumberStyles.HexNumber), byte.Parse("35", System.Globalization.NumberStyles.HexNumber) };

        public static PJAnalysis AnalyzeLastBytesPclXl(string fileName, PrintJobInfo jobInfo)
        {
            PJAnalysis pjAnalysis = new PJAnalysis();
            try
            {
                FileStream encryptedFile = null;
                // IPP job files are read through Crypter.GetCsDecrypt. The underlying encrypted
                // FileStream is returned through encryptedFile so the code can seek it and close
                // it.
                if (jobInfo.IsIpp)
                {
                    try
                    {
                        using (CryptoStream decryptStream = Crypter.GetCsDecrypt(fileName, out encryptedFile))
                        {
                            // The read length is capped at the job size. For example, a 500-byte
                            // job gives n = 500, so the seek from the end lands at offset 0 and
                            // the whole file is read.
                            int n = 1024;
                            if (jobInfo.Size < n)
                                n = (Int32)jobInfo.Size;
                            // The seek is applied to the encrypted file underneath, and the bytes
                            // are then read through the decrypting stream on top of it.
                            encryptedFile.Seek(-n, SeekOrigin.End);
                            byte[] lastBytes = new byte[n];
                            decryptStream.Read(lastBytes, 0, lastBytes.Length);
                            pjAnalysis = AnalyzePclXlCopies(lastBytes, jobInfo.JobIdForLog, pjAnalysis);
                        }
                    }
                    finally
                    {
                        // Errors while closing the file are swallowed so they cannot replace an
                        // exception raised in the try block.
                        try
                        {
                            if (encryptedFile != null)
                                encryptedFile.Close();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    using (FileStream fileStream = File.OpenRead(fileName))
                    {
                        // For plain files, the cap comes from the actual file length rather than
                        // jobInfo.Size.
                        int n = 1024;
                        if (fileStream.Length < n)
                            n = (Int32)fileStream.Length;
                        fileStream.Seek(-n, SeekOrigin.End);
                        byte[] lastBytes = new byte[n];
                        fileStream.Read(lastBytes, 0, n);
                        pjAnalysis = AnalyzePclXlCopies(lastBytes, jobInfo.JobIdForLog, pjAnalysis);
                    }
                }

                // The second pass opens the file again and reads from the beginning for the duplex
                // search.
                if (jobInfo.IsIpp)
                {
                    try
                    {
                        using (CryptoStream decryptStream = Crypter.GetCsDecrypt(fileName, out encryptedFile))
                        {
                            // The duplex patterns are looked for only in the first 131072 bytes
                            // (128 KiB) or in the whole job if it is smaller.
                            int n = 131072;
                            if (jobInfo.Size < n)
                                n = (Int32)jobInfo.Size;
                            encryptedFile.Seek(0, SeekOrigin.Begin);
                            byte[] bytes = new byte[n];
                            decryptStream.Read(bytes, 0, bytes.Length);
                            pjAnalysis = AnalyzePclXlDuplex(bytes, jobInfo.JobIdForLog, pjAnalysis);
                        }
                    }
                    finally
                    {
                        try
                        {
                            if (encryptedFile != null)
                                encryptedFile.Close();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    using (FileStream fileStreamDuplex = File.OpenRead(fileName))
                    {
                        int n = 131072;
                        if (fileStreamDuplex.Length < n)
                            n = (Int32)fileStreamDuplex.Length;
                        fileStreamDuplex.Seek(0, SeekOrigin.Begin);
                        byte[] bytes = new byte[n];
                        fileStreamDuplex.Read(bytes, 0, n);
                        pjAnalysis = AnalyzePclXlDuplex(bytes, jobInfo.JobIdForLog, pjAnalysis);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is logged at Info level, and the analysis is returned with
                // whatever was filled before the failure.
                Logger.General(nameof(AnalyzeLastBytesPclXl)).Info(jobInfo.JobIdForLog, String.Concat("Error at print job analyze in ", fileName, " Exception=", e.Message));
            }

            return pjAnalysis;
        }

        private static PJAnalysis AnalyzePclXlCopies(byte[] bytes, string jobIdForLog, PJAnalysis pjAnalysis)
        {
            // A null list from PmUtils.SearchBytes means no match, and Copies is left unchanged.
            List<int> list = PmUtils.SearchBytes(bytes, copyBytesPcl);
            if (list != null)
            {
                // The last match in the tail bytes is used, so a later occurrence wins over an
                // earlier one.
                int index = list[list.Count - 1];
                // The bytes at offsets 1 and 2 from the match index are read as a little-endian
                // 16-bit value. For example, 0x02 then 0x01 become "02" and "01", are joined as
                // "0102", and parse to 258.
                var numberOfCopiesByte1 = bytes[index + 1].ToString("X");
                var numberOfCopiesByte2 = bytes[index + 2].ToString("X");

                // Padding to two hex digits keeps the low byte in place; without it, 0x01 then
                // 0x0A would join as "A1" (161) instead of "0A01" (2561).
                if (numberOfCopiesByte1.Length == 1)
                {
                    numberOfCopiesByte1 = "0" + numberOfCopiesByte1;
                }
                if (numberOfCopiesByte2.Length == 1)
                {
                    numberOfCopiesByte2 = "0" + numberOfCopiesByte2;
                }

                var numberOfCopies = Int32.Parse(numberOfCopiesByte2 + numberOfCopiesByte1, NumberStyles.HexNumber);

                pjAnalysis.Copies = numberOfCopies;

                Logger.General(nameof(AnalyzePclXlCopies)).Info(jobIdForLog, "AnalyzePclXlCopies--> Copies =" + numberOfCopies);
            }

            return pjAnalysis;
        }

        private static PJAnalysis AnalyzePclXlDuplex(byte[] bytes, string jobIdForLog, PJAnalysis pjAnalysis)
        {
            // The checks run in a fixed order: simplex wins over the others, book is chosen only
            // when no calendar pattern appears, and calendar comes last. If none match, DuplexMode
            // is left unchanged.
            if (SearchFirstBytes(bytes, simplexBytes) != null)
            {
                pjAnalysis.DuplexMode = EbxDuplexMode.Simplex;
                Logger.General(nameof(AnalyzePclXlDuplex)).Info(jobIdForLog, "AnalyzePclXlDuplex-->DuplexMode=" + pjAnalysis.DuplexMode);
            }
            else if (SearchFirstBytes(bytes, duplexBookBytes) != null && SearchFirstBytes(bytes, duplexCalendarBytes) == null)
            {
                pjAnalysis.DuplexMode = EbxDuplexMode.DuplexBook;
                Logger.General(nameof(AnalyzePclXlDuplex)).Info(jobIdForLog, "AnalyzePclXlDuplex-->DuplexMode=" + pjAnalysis.DuplexMode);
            }
            else if (SearchFirstBytes(bytes, duplexCalendarBytes) != null)
            {
                pjAnalysis.DuplexMode = EbxDuplexMode.DuplexCalendar;
                Logger.General(nameof(AnalyzePclXlDuplex)).Info(jobIdForLog, "AnalyzePclXlDuplex-->DuplexMode=" + pjAnalysis.DuplexMode);
            }

            return pjAnalysis;
        }

        private static int? SearchFirstBytes(byte[] bytes, byte[] search)
        {
            // The last start position is the buffer length minus the pattern length. For a 10-byte
            // buffer and a 4-byte pattern, i runs from 0 to 6; a buffer shorter than the pattern
            // returns null.
            for (int i = 0; i < bytes.Length - (search.Length - 1); i++)
            {
                for (int x = 0; x < search.Length; x++)
                {
                    // A match is returned only when the last pattern byte is reached and matches,
                    // so a zero in the final position could never produce a match.
                    if (search[x] != 0)
                    {
                        if (bytes[i + x] != search[x])
                            break;
                        if (x == search.Length - 1)
                            return i;
                    }
                }
            }

            return null;
        }
    }
}
