using System.Collections.Generic;
using quaravan.Core.InstanPrint;

namespace quaravan.Core.DB.InstantPrint
{
    /// <summary>
    /// Relations are stored per user id. The device and queue removals come as overloads taking
    /// either the entity or only its OID, so cleanup also works when just the id is at hand. Those
    /// removals return the number of users changed as an int.
    /// </summary>
    public interface IInstantPrintFactory
    {
        /// <summary>
        /// Lookup by OID and full listing return the per-user records, not single relations.
        /// </summary>
        IInstantPrint FindByOID(OID oid);
        List<IInstantPrint> GetAll();

        /// <summary>
        /// includeExpired defaults to true, so expired relations are returned unless the caller
        /// passes false.
        /// </summary>
        List<IQueueDeviceRelation> GetQueueDeviceRelationsForUser(OID userId, bool includeExpired = true);

        /// <summary>
        /// Matches on both user and queue, and includes expired relations by default just like the
        /// list lookup.
        /// </summary>
        IQueueDeviceRelation GetQueueDeviceRelationsForUserAndQueue(OID userId, OID queueId, bool includeExpired = true);


        /// <summary>
        /// checks if a queue is already in QueueDeviceRelations.
        /// if is there -> Update(queueDeviceRelation);
        /// else -> Add(queueDeviceRelation);
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="queueDeviceRelation"></param>
        /// <returns></returns>
        bool AddOrUpdateQueueDeviceRelationForUser(OID userId, IQueueDeviceRelation queueDeviceRelation);

        /// <summary>
        /// Schreibt die Ihn den Parametern angege QueueDevice relation als die Listerelation in die Datenbank
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="queueDeviceRelation"></param>
        /// <returns></returns>
        bool AddQueueDeviceRelationForUser(OID userId, IQueueDeviceRelation queueDeviceRelation);

        /// <summary>
        /// Überschribt einen Eintrag in der Listerelation eines Benutzers mit dem gegeben QueueDeviceRelation-Objekt.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="queueDeviceRelation"></param>
        /// <returns></returns>
        bool UpdateQueueDeviceRelationForUser(OID userId, IQueueDeviceRelation queueDeviceRelation);

        /// <summary>
        /// Löscht eine Queue Device Relation aus der Liste QueueDeviceRelations
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="queueDeviceRelation"></param>
        /// <returns></returns>
        bool RemoveQueueDeviceRelationForUser(OID userId, IQueueDeviceRelation queueDeviceRelation);

        /// <summary>
        /// Löscht alle QueueDeviceRelations eines Benutzers.
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        bool RemoveAllQueueDeviceRelationForUser(OID userId);

        /// <summary>
        /// Wenn ein Gerät gelöscht wird, kann, muss aber nicht, auch die Konfiguration entsprechend beim Benutzer angepasst werden
        /// </summary>
        /// <param name="device"></param>
        /// <returns>Anzahl Benutzer, bei denen der Device aus den QueueDeviceRelations entfernt wurde</returns>
        int RemoveDeviceFromAllQueueDeviceRelations(IDevice device);
        /// <summary>
        /// Wenn ein Gerät gelöscht wird, kann, muss aber nicht, auch die Konfiguration entsprechend beim Benutzer angepasst werden
        /// </summary>
        /// <param name="deviceOid"></param>
        /// <returns>Anzahl Benutzer, bei denen der Device aus den QueueDeviceRelations entfernt wurde</returns>
        int RemoveDeviceFromAllQueueDeviceRelations(OID deviceOid);

        /// <summary>
        /// Wenn eine Gerätewarteschlange gelöscht wird, kann, muss aber nicht, auch die Konfiguration entsprechend beim Benutzer angepasst werden
        /// </summary>
        /// <param name="queue"></param>
        /// <returns>Anzahl Benutzer, bei denen die Queue aus den QueueDeviceRelations entfernt wurde</returns>
        int RemoveQueueFromAllQueueDeviceRelations(IQueue queue);
        /// <summary>
        /// Wenn eine Gerätewarteschlange gelöscht wird, kann, muss aber nicht, auch die Konfiguration entsprechend beim Benutzer angepasst werden
        /// </summary>
        /// <param name="queueOid"></param>
        /// <returns>Anzahl Benutzer, bei denen die Queue aus den QueueDeviceRelations entfernt wurde</returns>
        int RemoveQueueFromAllQueueDeviceRelations(OID queueOid);

        /// <summary>
        /// Löscht alle Queue Device Relations bei allen Benutzern
        /// </summary>
        int RemoveAllQueueDeviceRelation();

        /// <summary>
        /// Überprüft das übergebene QueueDeviceRelation-Objekt als gültig
        /// </summary>
        /// <param name="queueDeviceRelation"></param>
        /// <returns></returns>
        bool IsValidQueueDeviceRelation(IQueueDeviceRelation queueDeviceRelation);

        /// <summary>
        /// Prüft ob der Auftrag ein Job vom Webbasierten Sofortdruck ist.
        /// </summary>
        /// <param name="job"></param>
        /// <returns></returns>
        bool IsInstantPrintJob(IJob job);
    }
}
