/*
 * Stores a user's list of queue-device relations, keyed by UserId, with contain, add, remove and
 * update operations that each take one relation and return a bool.
 */
using System.Collections.Generic;
using quaravan.Core.InstanPrint;

namespace quaravan.Core.DB.InstantPrint
{
    public interface IInstantPrint
    {
        OID UserId { get; set; }

        List<IQueueDeviceRelation> QueueDeviceRelations { get; set; }

        bool ContainsQueueDeviceRelation(IQueueDeviceRelation queueDeviceRelation);

        bool AddQueueDeviceRelation(IQueueDeviceRelation queueDeviceRelation);

        bool RemoveQueueDeviceRelation(IQueueDeviceRelation queueDeviceRelation);

        bool UpdateQueueDeviceRelation(IQueueDeviceRelation queueDeviceRelation);
    }
}
