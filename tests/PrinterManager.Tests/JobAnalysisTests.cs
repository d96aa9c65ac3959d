using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using quaravan.PrinterManager.Monitor;
using quaravan.ToolBox.Misc;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace PrinterManager.Tests
{
    /// <summary>Job analysis for accounting (job 6): what the PrinterManager reads from a spooled job.</summary>
    public class JobAnalysisTests
    {
        /// <summary>
        /// A PCL XL job as a Windows driver spools it: PJL, the XL stream header, a session with one
        /// grey page and one red page, simplex, 3 copies set at the last EndPage.
        /// </summary>
        internal static byte[] PclXlJob()
        {
            var b = new List<byte>();
            b.AddRange(Encoding.ASCII.GetBytes("\u001B%-12345X@PJL JOB NAME=\"test\"\r\n@PJL ENTER LANGUAGE=PCLXL\r\n) HP-PCL XL;2;0;Comment\r\n"));
            b.AddRange(new byte[] { 0xC0, 0x00, 0xF8, 0x86, 0x41 });                    // BeginSession
            b.AddRange(new byte[] { 0xC0, 0x00, 0xF8, 0x34, 0x43 });                    // SimplexPageMode, BeginPage
            b.AddRange(new byte[] { 0xC8, 0xC0, 0x03, 0x80, 0x80, 0x80, 0xF8, 0x0B, 0x63 }); // RGBColor grey, SetBrushSource
            b.AddRange(new byte[] { 0x44 });                                            // EndPage
            b.AddRange(new byte[] { 0xC0, 0x00, 0xF8, 0x34, 0x43 });                    // BeginPage
            b.AddRange(new byte[] { 0xC8, 0xC0, 0x03, 0xFF, 0x00, 0x00, 0xF8, 0x0B, 0x63 }); // RGBColor red
            b.AddRange(new byte[] { 0xC1, 0x03, 0x00, 0xF8, 0x31, 0x44 });              // PageCopies 3, EndPage
            b.AddRange(new byte[] { 0x42 });                                            // EndSession
            b.AddRange(Encoding.ASCII.GetBytes("\u001B%-12345X@PJL EOJ\r\n\u001B%-12345X"));
            return b.ToArray();
        }

        static string WriteJob(byte[] data)
        {
            string file = Path.Combine(Path.GetTempPath(), "pm-test-" + Guid.NewGuid().ToString("N") + ".SPL");
            File.WriteAllBytes(file, data);
            return file;
        }

        [Fact]
        public void PclXlJobGivesCopiesDuplexPagesAndColour()
        {
            byte[] data = PclXlJob();
            string file = WriteJob(data);
            try
            {
                var job = new PrintJobInfo { IsIpp = false, Size = data.Length, WinSpoolerID = 7 };

                var fast = FastPclXlParser.AnalyzeLastBytesPclXl(file, job);
                Assert.Equal(3, fast.Copies);
                Assert.Equal(EbxDuplexMode.Simplex, fast.DuplexMode);

                var deep = new LocalDeepPclXlParser(file, job).GetDeepAnalysisResult();
                Assert.Equal(2, deep.TotalPages);
                Assert.Equal(1, deep.ColorPages);
                Assert.Equal(1, deep.BwPages);
                Assert.Equal(3, deep.Copies);
            }
            finally
            {
                File.Delete(file);
            }
        }
    
        [Fact]
        public void PclXlJobWithSpacingArraysCountsItsOnePage()
        {
            // One page whose text spacing arrays (2- and 4-byte elements, one- and two-byte counts)
            // hold the byte of EndPage (0x44) past their first two bytes.
            var b = new List<byte>();
            b.AddRange(Encoding.ASCII.GetBytes("\u001B%-12345X@PJL JOB NAME=\"test\"\r\n@PJL ENTER LANGUAGE=PCLXL\r\n) HP-PCL XL;2;0;Comment\r\n"));
            b.AddRange(new byte[] { 0xC0, 0x00, 0xF8, 0x86, 0x41 });                    // BeginSession
            b.AddRange(new byte[] { 0xC0, 0x00, 0xF8, 0x34, 0x43 });                    // SimplexPageMode, BeginPage
            b.AddRange(new byte[] { 0xCB, 0xC0, 0x02, 0x10, 0x00, 0x44, 0x00, 0xF8, 0xAF });       // sint16 array, ubyte count
            b.AddRange(new byte[] { 0xCB, 0xC1, 0x02, 0x00, 0x10, 0x00, 0x44, 0x00, 0xF8, 0xAF }); // sint16 array, uint16 count
            b.AddRange(new byte[] { 0xCC, 0xC0, 0x01, 0x00, 0x00, 0x44, 0x00, 0xF8, 0xAF });       // sint32 array, ubyte count
            b.AddRange(new byte[] { 0xCD, 0xC1, 0x01, 0x00, 0x00, 0x00, 0x44, 0x00, 0xF8, 0xAF }); // real32 array, uint16 count
            b.AddRange(new byte[] { 0x44, 0x42 });                                      // EndPage, EndSession
            b.AddRange(Encoding.ASCII.GetBytes("\u001B%-12345X@PJL EOJ\r\n\u001B%-12345X"));
            string file = WriteJob(b.ToArray());
            try
            {
                var job = new PrintJobInfo { IsIpp = false, Size = b.Count, WinSpoolerID = 8 };
                var deep = new LocalDeepPclXlParser(file, job).GetDeepAnalysisResult();
                Assert.Equal(1, deep.TotalPages);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void PdfJobGivesPagesFormatAndColour()
        {
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            var text = builder.AddPage(PageSize.A4);
            text.AddText("black text", 12, new PdfPoint(50, 700), font);
            var colour = builder.AddPage(PageSize.A4);
            colour.SetTextAndFillColor(255, 0, 0);
            colour.DrawRectangle(new PdfPoint(50, 50), 300, 300, 1, true);

            using (var pdf = new MemoryStream(builder.Build()))
            {
                var analysis = PdfAnalyzer.GetPdfAnalysisData(pdf);

                Assert.Equal(2, analysis.TotalPages);
                Assert.Equal("A4", analysis.Format);
                Assert.Equal(1, analysis.BwPages);
                Assert.Equal(1, analysis.ColorPages);
            }
        }
    }
}
