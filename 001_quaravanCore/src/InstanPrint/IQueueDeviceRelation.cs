/*
 * Links a queue OID to a device OID with a long duration and an end time, all settable.
 */
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;
using System;
using System.Security.Authentication;
using System.Net.Mail;

namespace quaravan.Core.InstanPrint { 
	public interface IQueueDeviceRelation {
		OID QueueId {get;set;}			
		OID	DeviceId {get;set;}			
		long	Duration {get;set;}			
		DateTime	EndTime {get;set;}			
	}

}
