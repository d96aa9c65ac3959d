/*
 * Declares notification lookups by OID, user or client, creation, and deletion by OID list or by
 * age in hours.
 */
using System.Collections.Generic;

namespace quaravan.Core.DB
{
    public interface INotificationFactory
    {
        INotification FindByOID(OID oid);
        INotification FindByUser(IUser user);
        INotification FindByClient(string client);
        List<INotification> GetAll();
        /// <summary>
        /// The three Create overloads address a user, a client, or both.
        /// </summary>
        INotification Create(IUser user, string messageHead, string message, bool okButton);
        INotification Create(string client, string messageHead, string message, bool okButton);
        INotification Create(IUser user, string client, string messageHead, string message, bool okButton);
        void DeleteNotificationsAfterHours(int hours);
        long Delete(List<OID> oids);
    }
}
