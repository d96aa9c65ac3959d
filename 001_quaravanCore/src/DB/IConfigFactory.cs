using System.Runtime.CompilerServices;

namespace quaravan.Core.DB
{
    /// <summary>
    /// The compiler fills the Caller* parameters at each call site. Callers should leave them out,
    /// or the recorded function, file and line will be wrong. isSmallBusinessHost defaults to
    /// false.
    /// </summary>
    public interface IConfigFactory
    {
        /// <summary>
        /// Get Value for Key
        /// </summary>
        /// <returns>Value found or default Value</returns>
        TDataType GetValue<TDataType>(string key, TDataType defaultValue, bool isSmallBusinessHost = false,
            [CallerMemberName]string functionName = "",
            [CallerFilePath]string filePath = "",
            [CallerLineNumber]int lineNumber = 0);

        /// <summary>
        /// Set Value for Key
        /// </summary>
        /// <returns>result -> only true if Value was NOT persisted</returns>
        bool SetValue<TDataType>(string key, TDataType value,
            [CallerMemberName]string functionName = "",
            [CallerFilePath]string filePath = "",
            [CallerLineNumber]int lineNumber = 0);

        /// <summary>
        /// Remove/Unset Key and Value
        /// </summary>
        /// <returns>result -> only true if Value was NOT persisted</returns>
        bool UnsetValue(string key,
            [CallerMemberName]string functionName = "",
            [CallerFilePath]string filePath = "",
            [CallerLineNumber]int lineNumber = 0);
    }
}
