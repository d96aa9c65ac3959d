/*
 * Sends a PDF, from a file or a stream, to the Windows printer whose name equals the queue name,
 * using Aspose's PdfViewer. Printing runs with no dialog, zero margins, and automatic resize and
 * rotation. The stream overload can also apply a paper size and colour mode.
 */
using System.Drawing.Printing;
using System.IO;
using Aspose.Pdf.Facades;
using quaravan.Core.DB;
using quaravan.Core.Log;

namespace quaravan.Core.FilePrint
{
	public sealed class PrintPdf
	{
		public class PrintPageSettings
		{
			/// <summary>
			/// Page size in PDF points; null keeps the printer's default paper.
			/// </summary>
			public Aspose.Pdf.PageSize PageSize;

			/// <summary>
			/// null keeps the printer's colour default; true or false forces colour or monochrome.
			/// </summary>
			public bool? IsColor = null;
		}

		public static void Print(IQueue queue, string fileName, bool setMarginToZero)
		{
			PdfViewer pdfViewer = new PdfViewer();
			pdfViewer.BindPdf(fileName);
			pdfViewer.AutoResize = true;
			pdfViewer.AutoRotate = true;
			pdfViewer.PrintPageDialog = false;
			PrinterSettings printerSettings = new PrinterSettings();
			PageSettings pageSettings = new PageSettings();
			printerSettings.PrinterName = queue.Name;
			pageSettings.Margins = new Margins(0, 0, 0, 0);
			Logger.General().Info(queue.Name, "Printing now " + fileName);
			pdfViewer.PrintDocumentWithSettings(pageSettings, printerSettings);
			pdfViewer.Close();
		}

		/// <summary>
		/// The job name shown in the spooler is fileName.
		/// </summary>
		public static void Print(IQueue queue, Stream stream, string fileName, PrintPageSettings printPageSettings = null)
		{
			PdfViewer pdfViewer = new PdfViewer(new Aspose.Pdf.Document(stream));
			pdfViewer.PrinterJobName = fileName;
			pdfViewer.AutoResize = true;
			pdfViewer.AutoRotate = true;
			pdfViewer.PrintPageDialog = false;
			PrinterSettings printerSettings = new PrinterSettings();
			PageSettings pageSettings = new PageSettings();
			if (printPageSettings != null)
			{
				if (printPageSettings.PageSize != null)
				{
					// Points (1/72 inch) become hundredths of an inch as PaperSize expects, e.g.
					// A4 595×842 points gives 826×1169.
					PaperSize paperSize = new PaperSize(printPageSettings.PageSize.ToString(), (int)(printPageSettings.PageSize.Width / 72f * 100f), (int)(printPageSettings.PageSize.Height / 72f * 100f));
					pageSettings.PaperSize = paperSize;
				}
				if (printPageSettings.IsColor.HasValue)
				{
					pageSettings.Color = printPageSettings.IsColor.GetValueOrDefault();
				}
			}
			printerSettings.PrinterName = queue.Name;
			pageSettings.Margins = new Margins(0, 0, 0, 0);
			Logger.General().Info(queue.Name, "Printing now " + fileName);
			pdfViewer.PrintDocumentWithSettings(pageSettings, printerSettings);
			// The viewer is closed after the print call returns.
			pdfViewer.Close();
		}
	}
}
