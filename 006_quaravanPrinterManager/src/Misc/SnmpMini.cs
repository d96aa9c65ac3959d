/*
 * Identifies a device's brand over SNMP by reading one identifier from it and matching its prefix
 * against two fixed OID prefixes.
 */
using quaravan.ToolBox.Misc;
using quaravan.ToolBox.Misc.Snmp;

namespace quaravan.PrinterManager.Misc
{
	public sealed class SnmpMini
	{
		readonly SnmpCommunication snmp;

		// IP
		string ip;
		public string IP
		{
			get { return ip; } private set { }
		}

		// Name
		string SYSTEM_MIB = "1.3.6.1.2.1.1.2.0";
		string SYSTEM_SOLVIMEX = "1.3.6.1.4.1.1129.2.3.";
		string SYSTEM_SOLVIMEX_ESF = "1.3.6.1.4.1.641.";

		// Constructor
		public SnmpMini(string ip)
		{
			this.ip = ip;
			snmp = new SnmpCommunication(ip, 161, Config.SnmpTimeout, "public");
		}

		/// <summary>
		/// Prefixes are tested in order; a value matching neither yields Unknown.
		/// </summary>
		public SnmpDeviceBrand GetSolvimexOrEsf()
		{
			string name = snmp.GetAsString(SYSTEM_MIB);

			if (name.StartsWith(SYSTEM_SOLVIMEX))
			{
				return SnmpDeviceBrand.SOLVIMEX;
			}
			else if (name.StartsWith(SYSTEM_SOLVIMEX_ESF))
			{
				return SnmpDeviceBrand.SOLVIMEX_ESF;
			}

			return SnmpDeviceBrand.Unknown;
		}
	}
}
