/*
 * A terminal reached at an IP on a plain port and an SSL port, with an SSL switch, REST API
 * credentials, a card profile, a target device, activation and license flags, and an error with
 * its time. The target device has no setter and changes only through SetTargetDevice. The error
 * can be set directly or through SetError.
 */
using quaravan.ToolBox.Misc;
using quaravan.ToolBox.Cloud;
using System;
using quaravan.Core.DB;
using quaravan.ToolBox;
using quaravan.Core.DB.Terminal;
using quaravan.Core.DB.NestedBson;

namespace quaravan.Core.DB.Terminal{
	public interface ISmartOne {
		OID		Oid { get; }
		String	IpAddress { get; }
		int		Port {  get; set; }
		int		PortSsl {  get; set; }
		bool	EnableSsl {  get; set; }
		String	Description { get; set; }
		OID		CardProfileID {get;set;}
		DateTime Created { get; }
		bool IsActivated {get;set;}
		OID		TargetDevice { get; }
		String		RestApiUser {get;set;}
		String		RestApiPassword {get;set;}
		void SetTargetDevice(IDevice device);
		String	Error { get; set; }
		void SetError(String errorMessage);
		DateTime	ErrorTime { get; set;}   
		bool	License { get; set; }
		bool IsLicensedOrTrial();

	}

}
