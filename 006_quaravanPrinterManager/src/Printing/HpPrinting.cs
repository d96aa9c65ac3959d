/*
 * Sends print work to a printer over IPP through an OXPd proxy and reads job details back from it.
 * HpPrinting binds one printer IP to one release job. Each public method asks Proxy for a new
 * IIppProxy, built from the job's Hp credentials, port and SSL flag, so releaseJob.Hp must be set
 * before any method except PrintUri and PrintJob, which check for it. PrintUri rewrites copies,
 * duplex and color mode on releaseJob.Hp in place, submits a document URI and returns the
 * printer's job id. That id can then be passed to GetGuid, LogJobAttributes or CancelJob.
 */
using System;
using System.Text;
using OXPd;
using OXPd.Helpers;
using IppAttribute = OXPd.Helpers.IppAttribute;
using System.Linq;
using System.Collections.Generic;
using OXPd.Domain.ServiceDiscovery;
using System.Collections.Concurrent;
using quaravan.ToolBox.Misc;
using System.Diagnostics;
using quaravan.PrinterManager.Misc;
using System.Threading;
using Logger = quaravan.PrinterManager.Log.Logger;
using GeneralLogWriter = quaravan.ToolBox.Logger.GeneralLogWriter;

namespace quaravan.PrinterManager.Printing
{
	public class HpPrinting
	{
		/// <summary>
		/// ip keys the Proxy discovery cache and tags most log lines; releaseJob supplies
		/// connection settings and print options, and the print methods write normalised values
		/// back into releaseJob.Hp.
		/// </summary>
		private string ip = null;
		private ReleaseJobInfo releaseJob = null;

		public HpPrinting(string ip, ReleaseJobInfo releaseJob)
		{
			this.ip = ip;
			this.releaseJob = releaseJob;
		}

		/// <summary>
		/// Writes each attribute group and attribute to the console rather than to the log.
		/// </summary>
		public void GetPrinterAttributes()
		{
			IIppProxy proxy = Proxy.GetIppProxy(ip, releaseJob.Hp.HpAdminPass,
				releaseJob.Hp.HpOxpPort, releaseJob.Hp.HpOxpSsl);

			foreach (IppAttributeGroup group in proxy.GetPrinterAttributes().AttributeGroups)
			{
				Console.WriteLine(" " + group.ToString());

				foreach (IIppAttribute attribute in group.Attributes)
				{
					IppAttribute realAttribute = (IppAttribute)attribute;
					Console.WriteLine(" " + realAttribute.ToString());
				}
			}
		}

		/// <summary>
		/// Decodes the whole value as UTF-8, for text attributes that carry no prefix.
		/// </summary>
		private string AttributeToString(IppAttribute attribute)
		{
			return Encoding.UTF8.GetString(attribute.GetValueBytes());
		}

		/// <summary>
		/// Reads the first two bytes as a big-endian 16-bit number and the rest as UTF-8, e.g. 00
		/// 05 'a' 'b' gives "5 ab"; the reverse puts the bytes into host order for BitConverter,
		/// assuming a little-endian host. Throws if the value is shorter than two bytes.
		/// </summary>
		private string AttributeToPrefixAndString(IppAttribute attribute)
		{
			byte[] bytes = attribute.GetValueBytes();
			byte[] first2bytes = new byte[2];
			Array.Copy(bytes, first2bytes, 2);

			bytes = bytes.Skip(2).ToArray();

			Array.Reverse(first2bytes);
			return BitConverter.ToInt16(first2bytes, 0) + " " + Encoding.UTF8.GetString(bytes);
		}

		/// <summary>
		/// An empty value yields 0; otherwise big-endian bytes are reversed for BitConverter, e.g.
		/// 00 00 01 2C gives 300. BitConverter.ToInt32 throws if fewer than four bytes remain.
		/// </summary>
		private int AttributeToInteger(IppAttribute attribute)
		{
			byte[] bytes = attribute.GetValueBytes();
			if (bytes.Length == 0)
			{
				return 0;
			}
			Array.Reverse(bytes);
			return BitConverter.ToInt32(bytes, 0);
		}

		/// <summary>
		/// Reads a 2-byte big-endian year, then single bytes for month, day, hour, minute and
		/// second; later bytes are not read, so any time-zone offset is ignored. Out-of-range
		/// fields make the DateTime constructor throw, which LogJobAttributes catches.
		/// </summary>
		private DateTime AttributeToDateTime(IppAttribute attribute)
		{
			byte[] bytes = attribute.GetValueBytes();

			byte[] year = new byte[2];
			byte[] month = new byte[1];
			byte[] day = new byte[1];
			byte[] hour = new byte[1];
			byte[] minute = new byte[1];
			byte[] second = new byte[1];

			Array.Copy(bytes, year, 2);
			Array.Reverse(year);
			int yearIntValue = BitConverter.ToInt16(year, 0);

			byte[] fromMonth = bytes.Skip(2).ToArray();
			Array.Copy(fromMonth, month, 1);
			int monthIntValue = month[0];

			byte[] fromDay = fromMonth.Skip(1).ToArray();
			Array.Copy(fromDay, day, 1);
			int dayIntValue = day[0];

			byte[] fromHour = fromDay.Skip(1).ToArray();
			Array.Copy(fromHour, hour, 1);
			int hourIntValue = hour[0];

			byte[] fromMinute = fromHour.Skip(1).ToArray();
			Array.Copy(fromMinute, minute, 1);
			int minuteIntValue = minute[0];

			byte[] fromSecond = fromMinute.Skip(1).ToArray();
			Array.Copy(fromSecond, second, 1);
			int secondIntValue = second[0];

			return new DateTime(yearIntValue, monthIntValue, dayIntValue,
				hourIntValue, minuteIntValue, secondIntValue);
		}

		/// <summary>
		/// The log line is written only after the proxy call returns, so a failing call leaves no
		/// entry here.
		/// </summary>
		public void PriorityPrintEnter(string contextId)
		{
			IIppProxy proxy = Proxy.GetIppProxy(ip, releaseJob.Hp.HpAdminPass,
				releaseJob.Hp.HpOxpPort, releaseJob.Hp.HpOxpSsl);

			proxy.PriorityPrintEnter(contextId);
			Logger.General().Info(ip, "PriorityPrintEnter " + contextId);
		}

		public void PriorityPrintExit(string contextId)
		{
			IIppProxy proxy = Proxy.GetIppProxy(ip, releaseJob.Hp.HpAdminPass,
				releaseJob.Hp.HpOxpPort, releaseJob.Hp.HpOxpSsl);

			proxy.PriorityPrintExit(contextId);
			Logger.General().Info(ip, "PriorityPrintExit " + contextId);
		}

		public int PrintUri(string uri)
		{
			// Returns 0 when Hp is missing, unlike the -1 returned below when the printer's reply
			// carries no job id.
			if (releaseJob.Hp == null)
			{
				Logger.General().Error(releaseJob.JobID, "Can't print job because HpPrintParameters are null");
				return 0;
			}
			// A copies value of zero counts as unset and is taken from SetCopies; int.Parse throws
			// on non-numeric text. Any result of zero or less, such as SetCopies "-2", becomes 1.
			if (releaseJob.Hp.copies == 0 && !string.IsNullOrEmpty(releaseJob.SetCopies))
			{
				releaseJob.Hp.copies = int.Parse(releaseJob.SetCopies);
			}
			if (releaseJob.Hp.copies <= 0)
			{
				releaseJob.Hp.copies = 1;
			}

			// An explicit duplex setting is kept; otherwise only DuplexBook and DuplexCalendar
			// give true and everything else false, so duplex.Value below always has a value.
			if (!releaseJob.Hp.duplex.HasValue)
			{
				if (releaseJob.SetDuplex == EbxDuplexMode.DuplexBook || releaseJob.SetDuplex == EbxDuplexMode.DuplexCalendar)
				{
					releaseJob.Hp.duplex = true;
				}
			}
			if (!releaseJob.Hp.duplex.HasValue)
			{
				releaseJob.Hp.duplex = false;
			}

			// A grayscale request maps to "monochrome" only when no HP mode was given; any mode
			// not listed in ColorModes, including a null one, falls back to "auto".
			if (string.IsNullOrEmpty(releaseJob.Hp.HpColorMode) &&
				!string.IsNullOrEmpty(releaseJob.SetColor) &&
				releaseJob.SetColor == EbxRenderModes.GRAYSCALE.ToString())
			{
				releaseJob.Hp.HpColorMode = "monochrome";
			}
			if (!IppConstants.ColorMode.ColorModes.Contains(releaseJob.Hp.HpColorMode))
			{
				releaseJob.Hp.HpColorMode = "auto";
			}

			Logger.General().Info(ip, "PrintUri start of " + releaseJob.NewJobName + " for "
				+ releaseJob.NewUserLogin + " URI: " + uri);

			Stopwatch sw = new Stopwatch();
			sw.Start();

			IIppProxy proxy = Proxy.GetIppProxy(ip, releaseJob.Hp.HpAdminPass, releaseJob.Hp.HpOxpPort,
				releaseJob.Hp.HpOxpSsl);

			IppResponse response = proxy.PrintURI(uri, "", "", "", releaseJob.Hp.uiContextId,
				releaseJob.Hp.copies, releaseJob.Hp.duplex.Value, releaseJob.Hp.HpColorMode);

			// jobId stays -1 when the reply has no readable job id; the raw reply is logged as
			// UTF-8, or the decoding error's message if that also fails.
			int jobId = -1;
			string guid = string.Empty;
			try
			{
				jobId = response.GetJobId();
			}
			catch (Exception ex)
			{
				string originalResponse = "-";
				try
				{
					originalResponse = Encoding.UTF8.GetString(response.OriginalResponse);
				}
				catch (Exception ex1)
				{
					originalResponse = ex1.Message;
				}
				Logger.General().Error(ip, "Can't get HpJobId for " + releaseJob.JobID + " (user=" + releaseJob.NewUserLogin
						+ ") OriginalResponse=" + originalResponse
						+ " Exception=" + ex);
			}

			// The UUID is optional here: failures are swallowed, the "urn:uuid:" prefix is
			// stripped, and the result is only logged, not returned.
			guid = string.Empty;
			try
			{
				guid = response.GetJobUUID();
			}
			catch (Exception)
			{
			}
			if (!string.IsNullOrEmpty(guid))
			{
				guid = guid.ReplaceFirst("urn:uuid:", "");
			}

			Logger.General().Info(ip, "Printing of " + releaseJob.NewJobName + " for " + releaseJob.NewUserLogin +
				" done in " + sw.ElapsedMilliseconds + " ms. JobId=" + jobId + " Guid=" + guid);

			return jobId;
		}

		/// <summary>
		/// Polls job attributes until a non-zero UUID appears or Config.HpGetGuidTimeout
		/// milliseconds pass, sleeping Config.HpGetGuidSleep between tries. The timeout is checked
		/// after each empty result, so at least one request is always made; e.g. timeout 5000 and
		/// sleep 1000 give about six requests. Returns an empty string on timeout, and errors from
		/// GetJobAttributes itself propagate.
		/// </summary>
		public string GetGuid(int hpJobId)
		{
			DateTime ts = DateTime.Now;
			Stopwatch sw = new Stopwatch();
			sw.Start();

			IIppProxy proxy = Proxy.GetIppProxy(ip, releaseJob.Hp.HpAdminPass, releaseJob.Hp.HpOxpPort,
				releaseJob.Hp.HpOxpSsl);

			string guid = string.Empty;
			while (guid == string.Empty)
			{
				IppResponse responseJob = proxy.GetJobAttributes(hpJobId);

				try
				{
					guid = responseJob.GetJobUUID();
				}
				catch (Exception)
				{
				}
				if (!string.IsNullOrEmpty(guid))
				{
					guid = guid.ReplaceFirst("urn:uuid:", "");

					// An all-zero UUID is treated as not yet assigned, so polling continues.
					if (guid == "00000000-0000-0000-0000-000000000000")
					{
						guid = string.Empty;
					}
				}
				if (!string.IsNullOrEmpty(guid))
				{
					Logger.General().Info(ip, "GetGuid (" + guid + ") for " + releaseJob.JobID
						+ " (hpJobId=" + hpJobId + ") done in " + sw.ElapsedMilliseconds + " ms");
					return guid;
				}
				Logger.General().Info(ip, "Guid for " + releaseJob.JobID
					+ " (hpJobId=" + hpJobId + ") was empty.");

				if (DateTime.Now >= ts.AddMilliseconds(Config.HpGetGuidTimeout))
				{
					Logger.General().Error(ip, "HpGetGuidTimeout reached for " + releaseJob.JobID + " (hpJobId=" + hpJobId + ")");
					break;
				}
				Thread.Sleep(Config.HpGetGuidSleep);
			}
			return guid;
		}

		/// <summary>
		/// Applies the same option normalisation as PrintUri but sends the document bytes; a reply
		/// without a job id makes GetJobId throw out of this method instead of returning -1.
		/// </summary>
		[Obsolete("PrintJob is deprecated, please use PrintUri.")]
		public int PrintJob(List<byte> bytes)
		{
			if (releaseJob.Hp == null)
			{
				Logger.General().Error(releaseJob.JobID, "Can't print job because HpPrintParameters are null");
				return 0;
			}
			if (releaseJob.Hp.copies == 0 && !string.IsNullOrEmpty(releaseJob.SetCopies))
			{
				releaseJob.Hp.copies = int.Parse(releaseJob.SetCopies);
			}
			if (releaseJob.Hp.copies <= 0)
			{
				releaseJob.Hp.copies = 1;
			}

			if (!releaseJob.Hp.duplex.HasValue)
			{
				if (releaseJob.SetDuplex == EbxDuplexMode.DuplexBook || releaseJob.SetDuplex == EbxDuplexMode.DuplexCalendar)
				{
					releaseJob.Hp.duplex = true;
				}
			}
			if (!releaseJob.Hp.duplex.HasValue)
			{
				releaseJob.Hp.duplex = false;
			}

			if (string.IsNullOrEmpty(releaseJob.Hp.HpColorMode) &&
				!string.IsNullOrEmpty(releaseJob.SetColor) &&
				releaseJob.SetColor == EbxRenderModes.GRAYSCALE.ToString())
			{
				releaseJob.Hp.HpColorMode = "monochrome";
			}
			if (!IppConstants.ColorMode.ColorModes.Contains(releaseJob.Hp.HpColorMode))
			{
				releaseJob.Hp.HpColorMode = "auto";
			}

			Logger.General().Info(ip, "Printing start of " + releaseJob.NewJobName + " for "
				+ releaseJob.NewUserLogin);

			Stopwatch sw = new Stopwatch();
			sw.Start();

			IIppProxy proxy = Proxy.GetIppProxy(ip, releaseJob.Hp.HpAdminPass, releaseJob.Hp.HpOxpPort,
				releaseJob.Hp.HpOxpSsl);

			IppResponse response = proxy.PrintJob(releaseJob.Hp.uiContextId, bytes.ToArray(), releaseJob.Hp.copies,
				releaseJob.Hp.duplex.Value, releaseJob.Hp.HpColorMode);

			int jobId = response.GetJobId();

			string guid = string.Empty;
			try
			{
				guid = response.GetJobUUID();
			}
			catch (Exception)
			{
			}
			if (!string.IsNullOrEmpty(guid))
			{
				guid = guid.ReplaceFirst("urn:uuid:", "");
			}

			Logger.General().Info(ip, "Printing of " + releaseJob.NewJobName + " for " + releaseJob.NewUserLogin +
				" done in " + sw.ElapsedMilliseconds + " ms. JobId=" + jobId + " Guid=" + guid);

			return jobId;
		}

		public void LogJobAttributes(int jobId)
		{
			IIppProxy proxy = Proxy.GetIppProxy(ip, releaseJob.Hp.HpAdminPass, releaseJob.Hp.HpOxpPort,
				releaseJob.Hp.HpOxpSsl);

			IppResponse response = proxy.GetJobAttributes(jobId);

			foreach (IppAttributeGroup group in response.AttributeGroups)
			{
				foreach (IIppAttribute attribute in group.Attributes)
				{
					IppAttribute realAttribute = (IppAttribute)attribute;

					string attributeName = realAttribute.GetName();

					// Names are padded with spaces to 40 characters so logged values line up;
					// longer names are left as they are.
					string attributeName40 = attributeName;
					while (attributeName40.Length < 40)
					{
						attributeName40 += " ";
					}

					// The decoder is chosen by attribute name; only the date-time cases are
					// wrapped in try, so a malformed value in any other case throws and ends the
					// loop. Names not listed are logged as unknown without their value.
					switch (attributeName)
					{
						case "attributes-natural-language":
						case "attributes-charset":
						case "job-printer-uri":
						case "job-state-reasons":
						case "job-state-message":
						case "job-uri":
						case "job-uuid":
						case "document-format-supplied":
						case "multiple-document-handling":
							Logger.General().Info(ip, "jobId=" + jobId + " " + attributeName40
								+ AttributeToString(realAttribute));
							break;
						case "job-name":
						case "job-originating-user-name":
							Logger.General().Info(ip, "jobId=" + jobId + " " + attributeName40
								+ AttributeToPrefixAndString(realAttribute));
							break;
						case "job-id":
						case "job-state":
						case "copies":
						case "job-impressions":
						case "job-media-sheets-completed":
						case "job-impressions-completed":
						case "time-at-processing":
						case "time-at-creation":
						case "time-at-completed":
						case "job-printer-up-time":
							Logger.General().Info(ip, "jobId=" + jobId + " " + attributeName40
								+ AttributeToInteger(realAttribute));
							break;
						case "date-time-at-creation":
						case "date-time-at-processing":
						case "date-time-at-completed":
							try
							{
								Logger.General().Info(ip, "jobId=" + jobId + " " + attributeName40
									+ AttributeToDateTime(realAttribute));
							}
							catch (Exception ex)
							{
								Logger.General().Info(ip, "jobId=" + jobId + " " + attributeName40
									+ ex.Message);
							}
							break;
						default:
							Logger.General().Info(ip, "jobId=" + jobId + " " + attributeName40 + " --> is unknown.");
							break;
					}
				}
			}
		}

		/// <summary>
		/// Cancellation goes through the same proxy path; if the call fails, the "done" line is not
		/// logged.
		/// </summary>
		public void CancelJob(int jobId)
		{
			Logger.General().Info(ip, "CancelJob start. JobId=" + jobId);

			IIppProxy proxy = Proxy.GetIppProxy(ip, releaseJob.Hp.HpAdminPass, releaseJob.Hp.HpOxpPort,
				releaseJob.Hp.HpOxpSsl);

			proxy.CancelJob(jobId);

			Logger.General().Info(ip, "CancelJob done. JobId=" + jobId);
		}
	}

	/// <summary>
	/// Caches one discovery tree per IP for the life of the process, shared by all HpPrinting
	/// instances. Port and SSL flag are used only when the tree is first fetched, so later calls
	/// for the same IP with other settings reuse the first tree; the password is not part of the
	/// key and goes into each new proxy.
	/// </summary>
	class Proxy
	{
		static ConcurrentDictionary<string, OXPdDiscoveryTree> trees =
			new ConcurrentDictionary<string, OXPdDiscoveryTree>();

		static private OXPdDiscoveryTree GetNewTree(string ip, short HpOxpPort, bool HpOxpSsl)
		{
			Logger.General().Info(ip, "GetOXPdDiscoveryTree start");

			Stopwatch sw = new Stopwatch();
			sw.Start();

			OXPdDiscoveryTree tree = DiscoveryTreeTranslator.GetOXPdDiscoveryTree(ip, HpOxpPort, HpOxpSsl);
			// If two threads fetch the same IP at once, TryAdd keeps the first tree stored; the
			// other thread still uses its own tree for this call.
			trees.TryAdd(ip, tree);

			Logger.General().Info(ip, "GetOXPdDiscoveryTree done in " + sw.ElapsedMilliseconds + " ms");

			return tree;
		}

		static public IIppProxy GetIppProxy(string ip, string HpAdminPass, short HpOxpPort, bool HpOxpSsl)
		{
			OXPdDiscoveryTree tree = null;
			if (trees.ContainsKey(ip))
			{
				tree = trees[ip];
			}
			else
			{
				tree = GetNewTree(ip, HpOxpPort, HpOxpSsl);
			}
			// Only the tree is cached; a new factory and proxy are created on every call.
			return new IppProxyFactory().CreateProxy(tree, ip, HpAdminPass);
		}
	}
}
