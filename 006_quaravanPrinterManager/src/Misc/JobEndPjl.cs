/*
 * Reads and edits two binary registry values under a print queue's PrinterDriverData key, treating
 * their bytes as ASCII XML text. EnableJobEndPjl rewrites both so the JobEndPjl item reads True
 * and the ModelSelection item holds Weisshorn, CheckJobEndPjl reports those two items as nullable
 * flags, ShowJobEndPjl pretty-prints both values, and GetQueues lists queues that carry the first
 * value. Every path comes from GetRegistryKey, which formats the queue name into one LocalMachine
 * key path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.Win32;

namespace quaravan.PrinterManager.Misc {
	/// <summary>
	/// Results of CheckJobEndPjl per registry value: true when the item holds the wanted setting,
	/// false when it holds another recognised value, null when no matching item text is found.
	/// </summary>
	public class JobEndPjlCheck {
		public bool? DefaultsPSettingsJobEndPjl { get; set; }
		public bool? DefaultsPSettingsModelSelection { get; set; }
		public bool? InstallDefaultsPSettingsJobEndPjl { get; set; }
		public bool? InstallDefaultsPSettingsModelSelection { get; set; }
	}


	public class JobEndPjl {
		/// <summary>
		/// Registry.LocalMachine converts to its name, HKEY_LOCAL_MACHINE, giving the full path
		/// form that Registry.GetValue and SetValue take; {0} receives the queue name.
		/// </summary>
		static string TOSH_PRINTER_REG_KEY = Registry.LocalMachine + "\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Print\\Printers\\{0}\\PrinterDriverData";
		static string PRINTER_REG_KEY = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Print\\Printers";
		private const string TOSH_REG_VALUE_1 = "TOSHPrinterDefaultsPSettings";
		private const string TOSH_REG_VALUE_2 = "TOSHPrinterInstallDefaultsPSettings";
		const string jobEndPjlString = "<Item id=\"JobEndPjl\" value=\"";
		const string modelSelectionString = "<Item id=\"ModelSelection\" value=\"";

		/// <summary>
		/// The first value is rewritten before the second is read, so a missing or malformed second
		/// value leaves the first already changed; failures are printed to the console and not
		/// rethrown.
		/// </summary>
		public static void EnableJobEndPjl(string queueName) {
			try {
				var defaultsPSettings = ReadBinaryFromRegistryAsString(GetRegistryKey(queueName), TOSH_REG_VALUE_1);
				if (defaultsPSettings == null) {
					throw new Exception("Registry Value " + GetRegistryKey(queueName) + "\\" + TOSH_REG_VALUE_1 + " not found.");
				}
				defaultsPSettings = ReplaceJobEndPjlStrings(defaultsPSettings);
				WriteStringToRegistryAsBinary(GetRegistryKey(queueName), TOSH_REG_VALUE_1, defaultsPSettings);
				var installDefaultsPSettings = ReadBinaryFromRegistryAsString(GetRegistryKey(queueName), TOSH_REG_VALUE_2);
				if (installDefaultsPSettings == null) {
					throw new Exception("Registry Value " + GetRegistryKey(queueName) + "\\" + TOSH_REG_VALUE_2 + " not found.");
				}
				installDefaultsPSettings = ReplaceJobEndPjlStrings(installDefaultsPSettings);
				WriteStringToRegistryAsBinary(GetRegistryKey(queueName), TOSH_REG_VALUE_2, installDefaultsPSettings);
			} catch (Exception e) {
				Console.WriteLine("Can't enabled JobEndPjl. Exception: " + e);
			}
		}

		/// <summary>
		/// Builds one block per value: the full key path and value name, a blank line, then the
		/// indented XML, with extra blank lines between the blocks; PrintXML yields an empty string
		/// for text that is not well-formed XML.
		/// </summary>
		public static string ShowJobEndPjl(string queueName) {
			var output = string.Empty;
			output += GetRegistryKey(queueName) + "\\" + TOSH_REG_VALUE_1 + Environment.NewLine + Environment.NewLine;
			output += PrintXML(ReadBinaryFromRegistryAsString(GetRegistryKey(queueName), TOSH_REG_VALUE_1));
			output += Environment.NewLine + Environment.NewLine + Environment.NewLine;
			output += GetRegistryKey(queueName) + "\\" + TOSH_REG_VALUE_2 + Environment.NewLine + Environment.NewLine;
			output += PrintXML(ReadBinaryFromRegistryAsString(GetRegistryKey(queueName), TOSH_REG_VALUE_2));
			return output;
		}

		/// <summary>
		/// Every subkey name under Printers is echoed to the console; a queue is kept when its
		/// first value exists and decodes to non-empty text, and an error for one queue is printed
		/// and that queue skipped.
		/// </summary>
		public static List<string> GetQueues() {
			var queueNameList = new List<string>();
			var registryKey = Registry.LocalMachine.OpenSubKey(PRINTER_REG_KEY);
			foreach (var queueName in registryKey.GetSubKeyNames()) {
				Console.WriteLine(queueName);
			    try {
					if (!string.IsNullOrEmpty(ReadBinaryFromRegistryAsString(GetRegistryKey(queueName), TOSH_REG_VALUE_1))) {
						queueNameList.Add(queueName);
					}
				} catch (Exception exception) {
					Console.WriteLine(exception.Message);
				}
			}
			return queueNameList;
		}

		/// <summary>
		/// Both values must exist, because Contains is called on each read result without a null
		/// check. Matching uses exact item texts, so JobEndPjl is null unless value="True"/&gt; or
		/// value="False"/&gt; appears verbatim, while ModelSelection is true only for Weisshorn and
		/// false for any other value.
		/// </summary>
		public static JobEndPjlCheck CheckJobEndPjl(string queueName) {
			var returnValue = new JobEndPjlCheck();
			var vs = ReadBinaryFromRegistryAsString(GetRegistryKey(queueName), TOSH_REG_VALUE_1);
			if (vs.Contains("<Item id=\"JobEndPjl\" value=\"True\"/>")) {
				returnValue.DefaultsPSettingsJobEndPjl = true;
			} else if (vs.Contains("<Item id=\"JobEndPjl\" value=\"False\"/>")) {
				returnValue.DefaultsPSettingsJobEndPjl = false;
			} else {
				returnValue.DefaultsPSettingsJobEndPjl = null;
			}

			if (vs.Contains("<Item id=\"ModelSelection\" value=\"Weisshorn\"/>")) {
				returnValue.DefaultsPSettingsModelSelection = true;
			} else if (vs.Contains(modelSelectionString)) {
				returnValue.DefaultsPSettingsModelSelection = false;
			} else {
				returnValue.DefaultsPSettingsModelSelection = null;
			}

			vs = ReadBinaryFromRegistryAsString(GetRegistryKey(queueName), TOSH_REG_VALUE_2);
			if (vs.Contains("<Item id=\"JobEndPjl\" value=\"True\"/>")) {
				returnValue.InstallDefaultsPSettingsJobEndPjl = true;
			} else if (vs.Contains("<Item id=\"JobEndPjl\" value=\"False\"/>")) {
				returnValue.InstallDefaultsPSettingsJobEndPjl = false;
			} else {
				returnValue.InstallDefaultsPSettingsJobEndPjl = null;
			}

			if (vs.Contains("<Item id=\"ModelSelection\" value=\"Weisshorn\"/>")) {
				returnValue.InstallDefaultsPSettingsModelSelection = true;
			} else if (vs.Contains(modelSelectionString)) {
				returnValue.InstallDefaultsPSettingsModelSelection = false;
			} else {
				returnValue.InstallDefaultsPSettingsModelSelection = null;
			}

			return returnValue;
		}

		/// <summary>
		/// Both item prefixes must be present or it throws. Every exact JobEndPjl False item
		/// becomes True, but only the first ModelSelection item changes: the text between value="
		/// and the next "/&gt; is replaced, e.g. value="Other"/&gt; becomes value="Weisshorn"/&gt;.
		/// </summary>
		private static string ReplaceJobEndPjlStrings(string s) {
			if (s.Contains(jobEndPjlString) == false) {
				throw new Exception("Can't find string to replace: " + jobEndPjlString);
			}
			if (s.Contains(modelSelectionString) == false) {
				throw new Exception("Can't find string to replace: " + modelSelectionString);
			}
			s = s.Replace("<Item id=\"JobEndPjl\" value=\"False\"/>", "<Item id=\"JobEndPjl\" value=\"True\"/>");
			var pos = s.IndexOf(modelSelectionString) + modelSelectionString.Length;
			var sPart1 = s.Substring(0, pos);
			var pos2 = s.IndexOf("\"/>", pos);
			var sPart2 = s.Substring(pos2, s.Length - pos2);
			return sPart1 + "Weisshorn" + sPart2;
		}

		private static string GetRegistryKey(string queueName) {
			return string.Format(TOSH_PRINTER_REG_KEY, queueName);
		}

		/// <summary>
		/// GetValue returns the given default null when the value is missing, and the cast expects
		/// binary data; each byte becomes one character, with bytes above 127 decoding to '?'.
		/// </summary>
		private static string ReadBinaryFromRegistryAsString(string keyName, string valueName) {
			var rawValue = (byte[]) Registry.GetValue(keyName, valueName, null);
			if (rawValue == null) {
				return null;
			}
			return System.Text.Encoding.ASCII.GetString(rawValue);
		}

		/// <summary>
		/// Each character goes to a two-digit hex code and each pair is parsed back, one byte per
		/// character; "&lt;I" gives "3c49" and then bytes 0x3C, 0x49. Text read through
		/// ReadBinaryFromRegistryAsString is ASCII, so every code fits two digits.
		/// </summary>
		private static void WriteStringToRegistryAsBinary(string keyName, string valueName, string value) {
			var hex = "";
			foreach (var c in value) {
				int i = c;
				hex += string.Format("{0:x2}", Convert.ToUInt32(i.ToString()));
			}
			var arr = Enumerable.Range(0, hex.Length)
				.Where(x => x % 2 == 0)
				.Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
				.ToArray();
			Registry.SetValue(keyName, valueName, arr, RegistryValueKind.Binary);
		}

		/// <summary>
		/// Writes the parsed document through an indented XmlTextWriter into a UTF-16 memory stream
		/// and reads it back as text; on malformed XML the exception is printed and an empty string
		/// returned.
		/// </summary>
		private static String PrintXML(String xml) {
			var formattedXml = "";

			var mStream = new MemoryStream();
			var writer = new XmlTextWriter(mStream, System.Text.Encoding.Unicode);
			var document = new XmlDocument();

			try {
				// Load the XmlDocument with the XML.
				document.LoadXml(xml);

				writer.Formatting = Formatting.Indented;

				// Write the XML into a formatting XmlTextWriter
				document.WriteContentTo(writer);
				writer.Flush();
				mStream.Flush();

				// Have to rewind the MemoryStream in order to read
				// its contents.
				mStream.Position = 0;

				// Read MemoryStream contents into a StreamReader.
				var sReader = new StreamReader(mStream);

				// Extract the text from the StreamReader.
				formattedXml = sReader.ReadToEnd();
			} catch (XmlException e) {
				Console.WriteLine(e);
			}

			mStream.Close();
			writer.Close();

			return formattedXml;
		}
	}
}
