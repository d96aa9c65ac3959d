using System.Runtime.CompilerServices;
using MongoDB.Driver;

namespace quaravan.PrinterManager.DB
{
	/// <summary>
	/// A settings store kept as one database document (ConfigPMFactory: "config_pm",
	/// ConfigIppFactory: "ippserver"). DataBase holds the two registered stores.
	/// </summary>
	public interface IConfigFactory
	{
		TDataType GetValue<TDataType>(string key, TDataType defaultValue, bool isSmallBusinessHost = false, [CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0);

		bool SetValue<TDataType>(string key, TDataType value, [CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0);

		bool PullValue(string key, IMongoQuery query, [CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0);
	}
}
