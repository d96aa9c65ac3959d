/*
 * A terminal record with an IP, version, serial, MAC and identity strings, a card profile, a
 * target queue, virtual queues, activation and license flags, function and accounting settings,
 * and a price object. The IP, target queue, virtual queue list and creation time have no setters.
 * Target and virtual queues change only through SetTargetQueue and UpdateVirtualQueues.
 */
using quaravan.ToolBox.Misc;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.DB;
using System;
using System.Collections.Generic;
using quaravan.ToolBox;
namespace quaravan.Core.DB.Terminal {
	public interface IDalvoVia {
		OID Oid { get; }
		String	TerminalIp { get; }
		String	SoftwareVersion { get;set;}
		String	HardwareVersion { get;set;}
		String	OsVersion { get;set;}
		String	CoproVersion { get;set;}
		String	SerialNumber { get;set;}
		String	MacAddress { get;set;}
		String	TerminalName { get;set;}
		String	TerminalId { get; set; }
		String	Description { get; set; }
		OID		CardProfileID {get;set;}
		List<OID>		Virtualqueues{get;}
		OID		 TargetQueue { get; }
		DateTime	Created { get; }
		void SetTargetQueue(IQueue queue);
		void UpdateVirtualQueues(List<OID> virtualqueuesOids);
		bool IsActivated {get;set;}
		DalvoViaFunctions CopyPrint {get;set;}
		AccountingType CopyAccountingType {get;set;}
		AccountingType PrintAccountingType {get;set;}
		/// <summary>
		/// TalleZoPrices has no setter; edit the object it returns.
		/// </summary>
		ITallezoPrices TalleZoPrices { get; }
		bool License {get;set;}
		bool IsLicensedOrTrial();

	}
}
