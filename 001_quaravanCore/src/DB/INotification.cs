/*
 * Describes a notification for a user and/or a client, with a head, a body, an OK button flag and
 * a creation time.
 */
using System;

namespace quaravan.Core.DB
{
    public interface INotification
    {
        // Public
        OID Oid { get; }
        OID UserId { get; set; }
        string Client { get; set; }
        string MessageHead { get; set; }
        string Message { get; set; }
        bool OkButton { get; set; }
        DateTime Created { get; }
    }
}
