/*
 * A terminal record with an IP, device ID, card profile, and activation, dispenser, welcome,
 * card-reader and PIN flags. It also holds header and footer text, collector strings, and an
 * integer card price, maximum value and transaction ID. Oid, IP, creation time and HeaderFooter
 * have no setters.
 */
using quaravan.Core.DB.Terminal;
using quaravan.ToolBox;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;

namespace quaravan.Core.DB.Terminal {
	public interface ILoadUp {
		OID Oid{get;}
		String	IpAddress { get; }
		String DeviceId {get;set;}
		OID		CardProfileID {get;set;}
		DateTime Created { get; }
		bool IsActivated {get;set;}
		bool IsDispenserActivated {get;set;}
		bool EnableCustomWelcome {get;set;}
		bool EnableCardreader {get;set;}
		bool UsePin {get;set;}
		IHeaderFooter HeaderFooter{get;}
		List<String> Collector {get;set;}
		int		CardPrice {get;set;}
		int		MaxAllowedValue {get;set;}
		int		TransactionID { get; set; }
	}
}
