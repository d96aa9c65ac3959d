using Newtonsoft.Json;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace quaravan.Core.Client
{
#if !COMMAND_LINE_TOOL
	// This class is needed because other programs need to know the format of the config data written for the clients
	public class ConfigQueue
	{
		public string Name { get; set; }
		public string LocalPrinterName { get; set; }
		public string PrinterDriver { get; set; }
		public string PrinterProperties { get; set; }
		public int Port { get; set; }
	}

	// This class is needed because other programs need to know the format of the config data written for the clients
	public class ConfigFile
	{
		public string CloudUid { get; set; }
		public List<ConfigQueue> Queues { get; set; }
	}
#endif
}
