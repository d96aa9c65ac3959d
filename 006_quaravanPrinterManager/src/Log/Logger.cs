/*
 * Provides the printer manager's logging entry point: one private instance implements ILogger, and
 * static factory methods wrap it, together with the caller's member name, file path and line
 * number, in a writer for one log category.
 */
using System.Runtime.CompilerServices;
using quaravan.ToolBox.Logger;

namespace quaravan.PrinterManager.Log;

internal sealed class Logger : ILogger
{
  /// <summary>
  /// Every writer made by the static methods shares this one instance, and the private constructor
  /// keeps it the only one.
  /// </summary>
  private static ILogger log = new Logger();

  public string LoggerShortName { get => "PrMg"; }

  public bool IsInDevelopmentMode { get => false; }

  public string GetLoggerInfoLine()
  {
    return
      $" {ApplicationInfo.Product.Name}.PrinterManager version 5.7.3";
  }
  private Logger()
  {
  }

  public static TestLogWriter Test([CallerMemberName] string functionName = "", [CallerFilePath] string filePath = "",
    [CallerLineNumber] int lineNumber = 0)
  {
    return new TestLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
  }

  public static GeneralLogWriter General([CallerMemberName] string functionName = "",
    [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
  {
    return new GeneralLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
  }

  public static SystemLogWriter System([CallerMemberName] string functionName = "",
    [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
  {
    return new SystemLogWriter(log, new CallerContext(functionName, filePath, lineNumber));
  }
}
