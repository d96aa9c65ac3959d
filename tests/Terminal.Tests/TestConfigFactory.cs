using System.Collections.Generic;
using System.Runtime.CompilerServices;
using quaravan.Core.DB;

namespace Terminal.Tests
{
    /// <summary>
    /// The settings store the tests register in place of the database one: one value per key, as
    /// the Mongo factory keeps them in its config document.
    /// </summary>
    internal sealed class TestConfigFactory : IConfigFactory
    {
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public TDataType GetValue<TDataType>(string key, TDataType defaultValue, bool isSmallBusinessHost = false,
            [CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            object value;
            return Values.TryGetValue(key, out value) ? (TDataType)value : defaultValue;
        }

        public bool SetValue<TDataType>(string key, TDataType value,
            [CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            Values[key] = value;
            return false;
        }

        public bool UnsetValue(string key,
            [CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            Values.Remove(key);
            return false;
        }

        /// <summary>
        /// Registers a fresh store; the tests that use Config run one after another (one collection).
        /// </summary>
        public static TestConfigFactory Register()
        {
            TestConfigFactory factory = new TestConfigFactory();
            DataBase.RegisterConfigFactory(factory);
            return factory;
        }
    }
}
