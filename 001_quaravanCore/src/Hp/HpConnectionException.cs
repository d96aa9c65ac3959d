/*
 * Serializable exception for failed HP device connections; callers inspect its message text to
 * decide how to react.
 */
using System;

namespace quaravan.Core.Hp
{
    [Serializable]
    public class HpConnectionException : Exception
    {
        public HpConnectionException()
        { }

        public HpConnectionException(string message)
            : base(message)
        { }

        public HpConnectionException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
