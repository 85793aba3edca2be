/*
 * Builds the NLog configuration in code and exposes three named loggers, each routed to its own
 * file. Every message also reaches the colored console, because the console rule matches all
 * logger names from Trace up. Each start writes into a new timestamped folder under a brand folder
 * and a Logs_ folder for the app. CreateLogger must run before messages are expected in the files.
 */
using NLog;
using NLog.Layouts;
using NLog.Targets;
using NLog.Config;
using System.Text;

namespace MiroNex;

public static class MonitoringLogger
{
    public static void CreateLogger()
    {
        var logsFolderPrefix = "Logs_";
        const string dateFormat = "yyyy-MM-dd#HH_mm_ss";
        // Doubled braces in the interpolated string give the literal format item
        // {0:yyyy-MM-dd#HH_mm_ss}, which string.Format then fills with the current time.
        var dateFormatLayout = $"{{0:{dateFormat}}}";
        // On Linux the logs sit beside the executable; elsewhere they go under the common
        // application data folder.
        var programDataRoot = OperatingSystem.IsLinux() ? AppDomain.CurrentDomain.BaseDirectory
            : Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        var brandPath = Path.Combine(programDataRoot, MonitoringGlobals.Brand);
        var appLogsPath = Path.Combine(brandPath, logsFolderPrefix + MonitoringGlobals.AppName);
        var logDir = Path.Combine(appLogsPath, string.Format(dateFormatLayout, DateTime.Now));
        const string layout = "[${date:format=yyyy-MM-dd HH\\:mm\\:ss.fff} ${level}] ${message}";

        var config = new LoggingConfiguration();

        var consoleLog = new ColoredConsoleTarget { Layout = layout };
        config.AddTarget("console", consoleLog);
        var ruleConsole = new LoggingRule("*", LogLevel.Trace, consoleLog);
        config.LoggingRules.Add(ruleConsole);

        const string infoLog = "InfoLog.log";
        var fullInfoPath = Path.Combine(logDir, infoLog);
        var fileInfolog = new FileTarget { FileName = fullInfoPath, Layout = layout };
        // The file is archived daily, or once it passes 1048576 bytes (1 MiB), and at most 5
        // archives are kept; the other two file targets use the same policy.
        fileInfolog.ArchiveEvery = FileArchivePeriod.Day;
        fileInfolog.MaxArchiveFiles = 5;
        fileInfolog.ArchiveAboveSize = 1048576;
        fileInfolog.Encoding = Encoding.UTF8;

        config.AddTarget("info", fileInfolog);
        var ruleInfo = new LoggingRule("info", LogLevel.Debug, fileInfolog);
        config.LoggingRules.Add(ruleInfo);

        const string errorLog = "Error.log";
        var fullErrorPath = Path.Combine(logDir, errorLog);
        // Only this target appends the full exception text after each message.
        var fileErrorlog = new FileTarget { FileName = fullErrorPath, Layout = layout + "${newline}${exception:format=tostring}${newline}" };
        fileErrorlog.ArchiveEvery = FileArchivePeriod.Day;
        fileErrorlog.MaxArchiveFiles = 5;
        fileErrorlog.ArchiveAboveSize = 1048576;
        fileErrorlog.Encoding = Encoding.UTF8;

        config.AddTarget("error", fileErrorlog);
        // The rule pattern equals ErrorLogger's name, so only that logger writes here, and only at
        // Error or above.
        var ruleError = new LoggingRule("error", LogLevel.Error, fileErrorlog);
        config.LoggingRules.Add(ruleError);

        const string problemLog = "Problems.log";
        var fullProblemPath = Path.Combine(logDir, problemLog);
        var fileProblemsLog = new FileTarget { FileName = fullProblemPath, Layout = layout };
        fileProblemsLog.ArchiveEvery = FileArchivePeriod.Day;
        fileProblemsLog.MaxArchiveFiles = 5;
        fileProblemsLog.ArchiveAboveSize = 1048576;
        fileProblemsLog.Encoding = Encoding.UTF8;

        config.AddTarget("problem", fileProblemsLog);
        var ruleProblems = new LoggingRule("problem", LogLevel.Debug, fileProblemsLog);
        config.LoggingRules.Add(ruleProblems);

        LogManager.Configuration = config;
    }
    /// <summary>
    /// These names match the rule patterns in CreateLogger, so each logger writes to its own file
    /// as well as to the console.
    /// </summary>
    public static ILogger InfoLogger = LogManager.GetLogger("info");
    public static ILogger ProblemsLogger = LogManager.GetLogger("problem");
    public static ILogger ErrorLogger = LogManager.GetLogger("error");
}
