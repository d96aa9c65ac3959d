/*
 * Lists the printer names on this machine and reads settings and copy counts out of print job
 * files. GetAllPrinterNames starts two worker threads, one querying WMI and one reading the
 * installed-printer and spooler lists, and returns the first result that finishes.
 * AnalyzePostscript reads a window of text from the start of a job, decrypting first when the job
 * is IPP. If copies or duplex mode is missing, it reads a second window from the end. The PCL XL
 * methods use SearchBytes to find every place where copyBytesPcl matches, then read or overwrite
 * the two bytes after each match.
 */
using quaravan.PrinterManager.Log;
using quaravan.PrinterManager.Misc;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Common;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Printing;
using System.IO;
using System.Management;
using System.Security.Cryptography;
using System.Threading;
using Tools = quaravan.PrinterManager.Misc.Tools;

namespace quaravan.PrinterManager.Monitor
{
	public class PmUtils
	{
		/// <summary>
		/// Five-byte pattern for SearchBytes. A zero byte in it matches any byte, and the two bytes
		/// after a match's first byte hold a little-endian count.
		/// </summary>
		readonly static byte[] copyBytesPcl = new byte[] { Byte.Parse("C1", System.Globalization.NumberStyles.HexNumber), Byte.Parse("00", System.Globalization.NumberStyles.HexNumber),
			Byte.Parse("00", System.Globalization.NumberStyles.HexNumber), Byte.Parse("F8", System.Globalization.NumberStyles.HexNumber),
			Byte.Parse("31", System.Globalization.NumberStyles.HexNumber) };

		/// <summary>
		/// Filled by GetAllPrinterNames1 on its own thread and returned as-is by GetAllPrinterNames
		/// once wmiPrinterNamesDone is set.
		/// </summary>
		private List<string> wmiPrinterNames = new List<string>();
		private List<string> installedPrinterNames = new List<string>();
		/// <summary>
		/// Completion flags written by the worker threads and polled by GetAllPrinterNames. A
		/// thread that throws leaves its flag false.
		/// </summary>
		private bool wmiPrinterNamesDone = false;
		private bool installedPrinterNamesDone = false;

		/// <summary>
		/// Returns an empty list in cloud mode without starting any thread.
		/// </summary>
		public List<string> GetAllPrinterNames()
		{
			if (Config.CloudMode) {
				return new List<string>();
			}
			Stopwatch sw = new Stopwatch();
			sw.Start();
			new Thread(GetAllPrinterNames1) { Name = SmallBusiness.GetNameForThread("GetAllPrinterNames") }.Start();
			new Thread(GetAllPrinterNames2) { Name = SmallBusiness.GetNameForThread("GetAllPrinterNames") }.Start();
			DateTime timeoutTime = DateTime.Now.AddSeconds(30);
			// Polls every 10 ms and stops as soon as either source finishes or 30 seconds pass. A
			// slower source is not awaited, and its thread keeps running after the return.
			while (!wmiPrinterNamesDone && !installedPrinterNamesDone && DateTime.Now < timeoutTime) {
				Thread.Sleep(10);
			}
			sw.Stop();
			if (DateTime.Now >= timeoutTime) {
				Logger.General().Error(null, "GetAllPrinterNames Timeout (30s) reached.");
			}

			// When both sources finished in time, the WMI list wins.
			if (wmiPrinterNamesDone) {
				Logger.General().Info(null, "GetAllPrinterNames1 read in " + sw.ElapsedMilliseconds + "ms");
				return wmiPrinterNames;
			}
			else if (installedPrinterNamesDone) {
				Logger.General().Info(null, "GetAllPrinterNames2 read in " + sw.ElapsedMilliseconds + "ms");
				return installedPrinterNames;
			}
			else {
				Logger.General().Error(null, "GetAllPrinterNames returning empty list.");
				return new List<string>();
			}
		}

		private void GetAllPrinterNames1()
		{
			try {
				// When this flag is off, wmiPrinterNamesDone stays false, so only GetAllPrinterNames2 can
				// finish.
				if (Config.UseManagementObjectSearcher) {
					System.Management.ManagementObjectSearcher coll = new ManagementObjectSearcher(Tools.ServerNameForScope() +
						"\\root\\CIMV2", "SELECT * FROM Win32_Printer where Local=True");
					// Keeps two kinds of local printer. The first is a name starting with \\http
					// on a port starting with http. The second is a name without any backslash
					// whose port does not end in a colon.
					foreach (ManagementObject printer in coll.Get()) {
						string name = printer["Name"].ToString();
						string portName = printer["PortName"].ToString();
						if (name.StartsWith("\\\\http") && portName.StartsWith("http")) {
							wmiPrinterNames.Add(name);
						}
						else if (name.IndexOf("\\") == -1 && !portName.EndsWith(":")) {
							//no LPR ports either
							wmiPrinterNames.Add(name);
						}
					}
					wmiPrinterNames.Sort();
					wmiPrinterNamesDone = true;
				}
			}
			catch (Exception e) {
				Logger.General().Error(null, e);
			}
		}

		private void GetAllPrinterNames2()
		{
			try {
				if (Config.UseManagementObjectSearcher) {
					//better try this only later. Sometimes it hangs for seconds.
					Thread.Sleep(5000);
				}
				// Same name rules as the WMI path but without any port check: either an \\http
				// prefix or no backslash at all.
				foreach (string printerName in PrinterSettings.InstalledPrinters) {
					if (printerName.StartsWith("\\\\http")) {
						installedPrinterNames.Add(printerName);
					}
					else if (printerName.IndexOf("\\") == -1) {
						installedPrinterNames.Add(printerName);
					}
				}
				// The spooler's own queue list; where neither WMI nor the installed-printer list reaches
				// the spooler (Mono), it is the only source.
				using (var server = new LocalPrintServer()) {
					foreach (var queue in server.GetPrintQueues()) {
						// The Contains check keeps names already taken from InstalledPrinters from
						// appearing twice.
						if (!installedPrinterNames.Contains(queue.Name)) {
							installedPrinterNames.Add(queue.Name);
						}
					}
				}
				// Set only after both lists are merged and sorted, so GetAllPrinterNames never
				// sees a half-built list.
				installedPrinterNames.Sort();
				installedPrinterNamesDone = true;
			}
			catch (Exception e) {
				Logger.General().Error(null, e);
			}
		}

		/// <summary>
		/// A failure anywhere is logged and the fields found so far are returned. Callers must
		/// therefore handle null Copies and a DuplexMode of None.
		/// </summary>
		public static PJAnalysis AnalyzePostscript(String fileName, PrintJobInfo jobInfo, bool readFromEnd=false)
		{
			PJAnalysis analysis = new PJAnalysis();
			try {
				// Size of the window read from the start and, if needed, from the end. It is
				// clipped to the job size, so a 3000-byte job with a 4000-byte limit gets a
				// 3000-byte window.
				int readFull = Config.AnalysePostScriptBytesRead;

				long streamLength = 0;

				// IPP job files are stored encrypted, so the length comes from jobInfo.Size rather
				// than the file.
				if (jobInfo.IsIpp) { //Encrypted
					FileStream fs = null;
					try {
						using (CryptoStream cs = Tools.GetCsDecrypt(fileName,out fs)) {
							if (jobInfo.Size < readFull) {
								readFull = (int)jobInfo.Size;
							}
							Byte[] Bytes = new Byte[readFull];
							streamLength = jobInfo.Size;
							int len = cs.Read(Bytes, 0, Bytes.Length);

							// Decoded with the system default code page so that ASCII keywords
							// such as NumCopies can be searched as text.
							String byteString = System.Text.Encoding.Default.GetString(Bytes);
							analysis = AnalyzePostscript(jobInfo.JobIdForLog, byteString);
						}
					}
					finally {
						try {
							if (fs != null) { fs.Close(); }
						}
						catch (Exception) {
						}
					}
				}
				else {
					using (FileStream fs = File.OpenRead(fileName)) {
						if (fs.Length < readFull) {
							readFull = (int)fs.Length;
						}
						streamLength = fs.Length;
						Byte[] Bytes = new Byte[readFull];
						int len = fs.Read(Bytes, 0, readFull);

						String byteString = System.Text.Encoding.Default.GetString(Bytes);
						analysis = AnalyzePostscript(jobInfo.JobIdForLog, byteString);
					}
				}
				// The end of the file is read only if something is still missing and the file is
				// longer than the window. Otherwise the second pass would just re-read the same
				// bytes.
				if (!analysis.Copies.HasValue || analysis.DuplexMode == EbxDuplexMode.None) {
					if (streamLength > readFull) {
						Logger.General().Info(jobInfo.JobIdForLog, "Could not analyse (copies=" + analysis.Copies + ", duplexMode="+analysis.DuplexMode + "). Trying again from end of file.");
						// Kept so that a value found only at the start is not lost when the end
						// pass misses it.
						PJAnalysis firstPass = analysis;
						if (jobInfo.IsIpp) { //Encrypted
							FileStream fs = null;
							try {
								using (CryptoStream cs = Tools.GetCsDecrypt(fileName, out fs)) {
									if (jobInfo.Size < readFull) {
										readFull = (int)jobInfo.Size;
									}
									Byte[] Bytes = new Byte[readFull];

									//try to read from the end
									long toSkip = jobInfo.Size - Bytes.Length;
									int got;
									// A decrypting stream cannot seek, so the bytes before the
									// tail are read and thrown away. For a 10000-byte job and a
									// 4000-byte window, 6000 bytes are skipped and the last 4000
									// are read.
									while (toSkip > 0 && (got = cs.Read(Bytes, 0, (int)Math.Min(toSkip, Bytes.Length))) > 0) {
										toSkip -= got;
									}
									int filled = 0;
									// Loops because one Read may return fewer bytes than asked.
									while (filled < Bytes.Length && (got = cs.Read(Bytes, filled, Bytes.Length - filled)) > 0) {
										filled += got;
									}

									String byteString = System.Text.Encoding.Default.GetString(Bytes);
									analysis = AnalyzePostscript(jobInfo.JobIdForLog, byteString);
								}
							}
							finally {
								try {
									if (fs != null) { fs.Close(); }
								}
								catch (Exception) {
								}
							}
						}
						else {
							using (FileStream fs = File.OpenRead(fileName)) {
								if (fs.Length < readFull) {
									readFull = (int)fs.Length;
								}
								// Plain files can seek directly to the last readFull bytes.
								Byte[] Bytes = new Byte[readFull];

								//try to read from the end
								fs.Seek(-Bytes.Length, SeekOrigin.End);
								fs.Read(Bytes, 0, readFull);

								String byteString = System.Text.Encoding.Default.GetString(Bytes);
								analysis = AnalyzePostscript(jobInfo.JobIdForLog, byteString);
							}
						}
						// Values from the end pass take priority, and the first pass only fills
						// the gaps.
						if (!analysis.Copies.HasValue) {
							analysis.Copies = firstPass.Copies;
						}
						if (analysis.DuplexMode == EbxDuplexMode.None) {
							analysis.DuplexMode = firstPass.DuplexMode;
						}
					}
				}
			}
			catch (Exception e) {
				Logger.General().Info(jobInfo.JobIdForLog, "Can't find copies in " + fileName + " Exception=" + e);
			}
			return analysis;
		}

		/// <summary>
		/// Pure text parse of one window. Copies stays null and DuplexMode stays None when the
		/// matching keyword is absent.
		/// </summary>
		private static PJAnalysis AnalyzePostscript(String jobIdForLog, String byteString)
		{
			PJAnalysis analysis = new PJAnalysis();
			string targetString = "NumCopies";
			int index = byteString.IndexOf(targetString, StringComparison.OrdinalIgnoreCase);
			if (index > 0) {
				index += targetString.Length;
				int endOfLine = byteString.IndexOf("\n", index);
				int endOfNum = byteString.IndexOf(">", index);
				// Two candidates for the number: text up to the line end, or text up to the next
				// '>'. For "/NumCopies 2>> setpagedevice\n" the first is "2>> setpagedevice" and
				// fails, so the second, "2", gives 2.
				String numAsString = endOfLine >= 0 ? byteString.Substring(index, endOfLine - index).Trim() : "";
				String numAsStringIgnoreLineEnd = endOfNum >= 0 ? byteString.Substring(index, endOfNum - index).Trim() : "";
				int copies = 0;

				if (int.TryParse(numAsString, out copies)) {
					analysis.Copies = copies;
				}
				else if (int.TryParse(numAsStringIgnoreLineEnd, out copies)) {
					analysis.Copies = copies;
				}
				if (analysis.Copies != 0) { //noone knows if we really could determine copies from stream but we want to know that :-)
					Logger.General().Info(jobIdForLog, "AnalyzePostscript-->Copies=" + copies);
				}
			}
			// The trailing spaces make these keywords match only when followed by a space, as in
			// "/Duplex true".
			targetString = "Duplex ";
			string targetString2 = "Tumble ";

			index = byteString.IndexOf(targetString, StringComparison.OrdinalIgnoreCase);
			if (index > 0) {
				index += targetString.Length;
				int endOfLine = byteString.IndexOf("\n", index);
				if (endOfLine < 0) { endOfLine = byteString.Length; }
				String operatorValue = byteString.Substring(index, endOfLine - index).Trim();
				bool duplexOn = operatorValue.StartsWith("true", StringComparison.OrdinalIgnoreCase);
				// The Tumble search is case-sensitive and looks anywhere in the window, not only
				// after Duplex.
				index = byteString.IndexOf(targetString2);
				// An explicit false wins over any Tumble setting. With "/Duplex true" and "/Tumble
				// true" the result is DuplexCalendar, and with "/Tumble false" it is DuplexBook.
				if (operatorValue.StartsWith("false", StringComparison.OrdinalIgnoreCase)) {
					analysis.DuplexMode = EbxDuplexMode.Simplex;
				}
				else if (index > 0) {
					index += targetString2.Length;

					endOfLine = byteString.IndexOf("\n", index);
					if (endOfLine < 0) { endOfLine = byteString.Length; }
					operatorValue = byteString.Substring(index, endOfLine - index).Trim();

					if (operatorValue.Contains("true", StringComparison.OrdinalIgnoreCase)) {
						analysis.DuplexMode = EbxDuplexMode.DuplexCalendar;
						Logger.General().Info(jobIdForLog, "AnalyzePostscript-->DuplexMode=" + analysis.DuplexMode);
					}
					else if (operatorValue.Contains("false", StringComparison.OrdinalIgnoreCase)) {
						analysis.DuplexMode = EbxDuplexMode.DuplexBook;
						Logger.General().Info(jobIdForLog, "AnalyzePostscript-->DuplexMode=" + analysis.DuplexMode);
					}
				}
				else { //if no "Tumble" set was found then Duplex true binds on the long edge, otherwise the print is simplex
					analysis.DuplexMode = duplexOn ? EbxDuplexMode.DuplexBook : EbxDuplexMode.Simplex;
				}
			}
			return analysis;
		}

		/// <summary>
		/// Despite its name, this checks the whole array for the pattern. Arrays shorter than 8
		/// bytes are rejected before searching.
		/// </summary>
		public static Boolean CheckLast8BytesForCopiesPclXl(Byte[] bytes)
		{

			if (bytes.Length < 8) {
				return false;
			}
			if (SearchBytes(bytes, copyBytesPcl) != null) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Changes the array in place and returns it. When no match exists, the array is returned
		/// unchanged.
		/// </summary>
		public static Byte[] SetCopiesPclXl(Byte[] bytes, int copies)
		{

			List<int> copyLocations = SearchBytes(bytes, copyBytesPcl);
			if (copyLocations == null) {
				return bytes;
			}

			Byte[] copiesBytes = IntToLittleEndian(copies);
			// Only the low two bytes of the count are written. For example, 300 becomes 0x2C and
			// 0x01.
			foreach (int copyLoc in copyLocations) {
				bytes[copyLoc + 1] = copiesBytes[0];
				bytes[copyLoc + 2] = copiesBytes[1];

			}
			return bytes;
		}

		/// <summary>
		/// The error flag makes any call a compile error.
		/// </summary>
		[Obsolete("This method is obsolete. Call ParsePclXl instead.", true)]
		public static int GetPagesPclXL(String fileName, PrintJobInfo jobInfo)
		{
			int allcopies = 0;

			// The file is scanned in 128 KB chunks so that large jobs are never loaded whole.
			int bytesToRead = 131072;
			int tempsize = 0;
			Byte[] onlast4 = new byte[4];
			Byte[] onlast4b = new byte[4];
			BufferedStream bs = null;
			CryptoStream cs = null;
			FileStream fsd = null;
			try {

				Stopwatch w = new Stopwatch(); w.Start();

				long remainingLength = 0;

				if (jobInfo.IsIpp) {
					remainingLength = jobInfo.Size;
				}
				else {
					remainingLength = new FileInfo(fileName).Length;
				}

				Byte[] bytes = new Byte[bytesToRead];

				if (remainingLength < bytesToRead) {
					bytesToRead = (int)remainingLength;
				}

				if (jobInfo.IsIpp) {
					cs = Tools.GetCsDecrypt(fileName, out fsd);
					tempsize = cs.Read(bytes, 0, bytes.Length);
				}
				else {
					bs = new BufferedStream(new FileStream(fileName, FileMode.Open, FileAccess.Read));
					tempsize = bs.Read(bytes, 0, bytes.Length);
				}

				if (tempsize == 0) {
					return 0;
				}
				while (true) {
					if (bytes.Length != tempsize) {
						Byte[] newb = new Byte[tempsize];
						Array.Copy(bytes, newb, tempsize);
						bytes = newb;
					}

					// Counts are summed per chunk, and the total is logged as the page count.
					allcopies += GetAllCopies(bytes);

					remainingLength -= tempsize;
					if (remainingLength <= 0) {
						break;
					}
					// The last 4 bytes of this chunk are joined with the first 4 of the next into
					// an 8-byte buffer, so a pattern split across the boundary is still found.
					Buffer.BlockCopy(bytes, bytes.Length - 4, onlast4, 0, 4);

					if (jobInfo.IsIpp) {
						tempsize = cs.Read(bytes, 0, (int)(Math.Min(remainingLength, bytes.Length)));
					}
					else {
						tempsize = bs.Read(bytes, 0, (int)(Math.Min(remainingLength, bytes.Length)));
					}
					if (tempsize == 0) {
						break;
					}
					Buffer.BlockCopy(bytes, 0, onlast4b, 0, 4);

					Byte[] onlast8 = new byte[8];
					onlast4.CopyTo(onlast8, 0);
					onlast4b.CopyTo(onlast8, 4);

					allcopies += GetAllCopies(onlast8);
				}
				if (w.ElapsedMilliseconds > 5000) {
					Logger.General().Warning(jobInfo.JobIdForLog, "Getting pages for " + fileName + " took " + w.ElapsedMilliseconds + " ms.");
				}
				Logger.General().Info(jobInfo.JobIdForLog, "fileName=" + fileName + " Pages=" + allcopies);
			}
			catch (Exception e) {
				Logger.General().Info(jobInfo.JobIdForLog, "Can't find copies in " + fileName + " Exception=" + e.Message);
			}
			finally {
				try {
					if (bs != null) { bs.Close(); }
				}
				catch (Exception) {
				}
				try {
					if (fsd != null) { fsd.Close(); }
				}
				catch (Exception) {
				}
				try {
					if (cs != null) { cs.Close(); }
				}
				catch (Exception) {
				}
			}
			return allcopies;
		}

		/// <summary>
		/// Formats bytes as spaced hex, so {0x0A, 0xFF} gives "0A FF".
		/// </summary>
		private static string ByteArrayToString(Byte[] b)
		{
			return BitConverter.ToString(b).Replace("-", " ");
		}

		/// <summary>
		/// Sums the 16-bit little-endian value after every match. Any exception yields the sum
		/// found so far.
		/// </summary>
		private static int GetAllCopies(Byte[] bytes)
		{
			int cp = 0;
			try {
				List<int> copyLocations = SearchBytes(bytes, copyBytesPcl);
				List<Tuple<int, int>> replesHex = new List<Tuple<int, int>>();
				if (copyLocations != null) {
					foreach (int loc in copyLocations) {
						String first = bytes[loc + 1].ToString("X");
						String second = bytes[loc + 2].ToString("X");
						Tuple<int, int> replaceHexTuple = new Tuple<int, int>(loc + 1, loc + 2);
						replesHex.Add(replaceHexTuple);
						if (first.Length == 1) {
							first = "0" + first;
						}
						if (second.Length == 1) {
							second = "0" + second;
						}
						//add all copies because there could be more then one "NumCopies" key in postscript
						int add = Int32.Parse(second + first, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
						// The two bytes are joined high byte first. For 0x03 then 0x00 that gives
						// "0003", which is 3. Values above 9999 are skipped as implausible counts.
						if (add <= 9999) {
							cp += add;
						}
					}
				}
			}
			catch (Exception) {
			}
			return cp;
		}

		/// <summary>
		/// Returns null rather than an empty list when nothing matches. Matches may overlap, and
		/// the loop stops where the pattern would run past the end.
		/// </summary>
		internal static List<int> SearchBytes(Byte[] bytes, Byte[] search)
		{
			List<int> searched = null;
			for (int c = 0; c < bytes.Length - (search.Length - 1); c++) {
				for (int i = 0; i < search.Length; i++) {
					if (search[i] == (byte)0) {
						continue; // 00 is always ok...don't know why
					}
					if (bytes[c + i] != search[i]) {
						break;
					}
					if (i == search.Length - 1) {
						if (searched == null) {
							searched = new List<int>();
						}
						searched.Add(c);
					}
				}
			}
			return searched;
		}

		/// <summary>
		/// Least significant byte first, so 300 gives {0x2C, 0x01, 0x00, 0x00}.
		/// </summary>
		private static Byte[] IntToLittleEndian(int data)
		{
			return new Byte[] { (byte)data, (byte)((data >> 8) & 0xFF), (byte)((data >> 16) & 0xFF), (byte)((data >> 24) & 0xFF) };
		}
	}
}
