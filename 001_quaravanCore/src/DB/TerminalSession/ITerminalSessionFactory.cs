using quaravan.Core.DB.NestedBson;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using quaravan.Core.DB.Terminal;
namespace quaravan.Core.DB.TerminalSession { 
	public interface ITerminalSessionFactory {
			ITerminalSession FindByOID(OID oid);
			ITerminalSession FindSession(IDalvoVia dalvoVia, IUser user);
			ITerminalSession FindSession(IDalvoVia dalvoVia);
			ITerminalSession FindSession(ISmartOne smartOne);
			ITerminalSession GetSession(IDalvoVia dalvoVia);
			ITerminalSession FindSessionByIp(String ip);
			ITerminalSession FindSessionBySmartOne(ISmartOne smartOne);
			/// <summary>
			/// Sessions with and without a user come from different Create overloads, for both
			/// DalvoVia and SmartOne.
			/// </summary>
			ITerminalSession Create(IDalvoVia dalvoVia,IUser user);
			ITerminalSession Create(ISmartOne smartOne, IUser user);
			ITerminalSession Create(IDalvoVia dalvoVia);
			ITerminalSession Create(ISmartOne smartOne);
			/// <summary>
			/// The reserved budget is per user, and the second overload narrows it to one DalvoVia.
			/// </summary>
			int GetReservedBudget(IUser user);
			int GetReservedBudget(IUser user, IDalvoVia dalvoVia);
			List<IDalvoVia> GetDalvoViasWithReservedBudget(IUser user);
			List<ITerminalSession> GetSessionsWithReservedBudget();
			List<ITerminalSession> GetSessionsWithReservedBudget(IUser user);
			List<ITerminalSession> GetAll();
			/// <summary>
			/// Removes the sessions whose budget is zero.
			/// </summary>
			long ClearSessionsWithBudgetZero();
			/// <summary>
			/// Unlike the other factories, Delete takes a single OID.
			/// </summary>
			long Delete(OID oid);
	}
}
