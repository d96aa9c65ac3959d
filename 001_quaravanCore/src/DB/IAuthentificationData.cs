/*
 * Holds an email, a GUID kept as a string, and an expiry time, all settable.
 */
using System;

namespace quaravan.Core.DB
{
    public interface IAuthentificationData
    {
        string Email { get; set; }

        String Guid { get; set; }

        DateTime Expire { get; set; }
    }
}
