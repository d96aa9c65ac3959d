/*
 * A session tying a user OID to a terminal OID and IP. It carries project and subproject, card,
 * budget and balance figures, and access and session tokens in refreshed and unrefreshed forms. It
 * also holds expiry and digit counts, a cancellation flag and timestamps. The terminal OID, login
 * time and creation time have no setters. Login takes a project and subproject, and the Parameters
 * alias declared above is not referenced in this interface.
 */
using quaravan.Core.Auth;
using quaravan.ToolBox;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using quaravan.Core.DB.NestedBson;
using Parameters = System.Collections.Generic.Dictionary<string, string>;
using quaravan.Core.DB.Terminal;

namespace quaravan.Core.DB.TerminalSession { 
	public interface ITerminalSession {
			OID  Oid {get; }
			OID  UserId { get; set; }
			OID  TerminalId { get; }
			String TerminalIp { get; set; } 
			String Project { get; set; }
			String Subproject { get; set; }
			String Card { get; set; }
			int Budget { get; set; }
			DateTime LoginTime { get; }
			DateTime Created { get; }
			DateTime LastAlive { get; set; }
			void Login(String project, string subproject);
			bool ActiveSnmpAccounting { get;set;} 
			int OldBalance { get;set;}
			int NewBalance { get;set;}
			String AccessTokenRefreshed { get;set;}
			String AccessTokenNoRefresh { get;set;}
			String SessionTokenRefreshed { get;set;}
			String SessionTokenNoRefresh { get;set;}
			int ExpiresIn { get;set; }
			int NumDigits { get;set;}
			bool CancelledSession { get;set;}
			DateTime TimeStampEnd { get;set; }
			int AmountBooked { get;set;}
			int StartBalance { get;set;}
			int EndBalance { get;set;}					
	}

}
