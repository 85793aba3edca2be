/*
 * Sets up NLog for the whole process. CreateLogger builds one configuration with a colored console
 * target and three rolling log files, then installs it globally. Three named loggers are exposed
 * as static fields. Each file rule matches one of those names, so each logger writes to its own
 * file, while every logger also reaches the console. Without CreateLogger NLog has no
 * configuration, so it should run before any logging that is meant to reach the files.
 */
using System;
using System.IO;
using System.Text;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace MiroNex
{
    public static class MonitoringLogger
    {
        /// <summary>  /// Создание корневого логгера  /// </summary> 
        public static void CreateLogger()
        {
            // The log folder is <base dir>/Brirarel/Logs_MiroNex/<start time>, so each process
            // start gets a new folder. The time uses # and underscores instead of spaces and
            // colons, which keeps it valid as a folder name.
            var logDir = "Logs_";
            var format = "yyyy-MM-dd#HH_mm_ss";
            // Wraps the format in a composite format item, giving {0:yyyy-MM-dd#HH_mm_ss} for
            // string.Format on the next lines.
            var dateAsString = "{0:" + format + "}";
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            var parentDir = Path.Combine(baseDir, "Brirarel");
            var childDir = Path.Combine(parentDir, logDir + MonitoringGlobals.AppName);
            var dt = Path.Combine(childDir, string.Format(dateAsString, DateTime.Now));
            string logDirPath = dt;

            var config = new LoggingConfiguration();
            var consoleTarget = new ColoredConsoleTarget
            {
                Layout =
                    "[${date:format=yyyy-MM-dd HH\\:mm\\:ss.fff} ${level}] ${message}"
            };

            config.AddTarget("console", consoleTarget);

            // The * pattern matches every logger name, so all messages from Trace up also go to
            // the console.
            var consoleRule = new LoggingRule("*", LogLevel.Trace, consoleTarget);
            config.LoggingRules.Add(consoleRule);
            // Each file target rolls over daily or once it passes 1024*1024 bytes (1 MiB), and
            // keeps at most 5 archived files.
            var infoTarget = new FileTarget
            {
                FileName = logDirPath + "/InfoLog.log",
                Layout = "[${date:format=yyyy-MM-dd HH\\:mm\\:ss.fff} ${level}] ${message}",
                ArchiveEvery = FileArchivePeriod.Day,
                MaxArchiveFiles = 5,
                ArchiveAboveSize = 1024 * 1024,
                Encoding = Encoding.UTF8
            };
            config.AddTarget("info", infoTarget);
            // Only the logger named info feeds InfoLog.log, at Debug and above.
            var infoRule = new LoggingRule("info", LogLevel.Debug, infoTarget);
            config.LoggingRules.Add(infoRule);

            var errorTarget = new FileTarget
            {
                FileName = logDirPath + "/Error.log",
                Layout =
                    "[${date:format=yyyy-MM-dd HH\\:mm\\:ss.fff} ${level}] ${message}${newline}${exception:format=tostring}${newline}",
                ArchiveEvery = FileArchivePeriod.Day,
                MaxArchiveFiles = 5,
                ArchiveAboveSize = 1024 * 1024,
                Encoding = Encoding.UTF8
            };
            // The infoTarget variable is reused for the error target. The info target stays active
            // because it was already added to the config and its rule.
            infoTarget = errorTarget;
            config.AddTarget("error", infoTarget);
            // Only Error and Fatal messages from the logger named error reach Error.log, and its
            // layout appends the full exception text.
            infoRule = new LoggingRule("error", LogLevel.Error, infoTarget);
            config.LoggingRules.Add(infoRule);

            var problemsTarget = new FileTarget
            {
                FileName = logDirPath + "/Problems.log",
                Layout = "[${date:format=yyyy-MM-dd HH\\:mm\\:ss.fff} ${level}] ${message}",
                ArchiveEvery = FileArchivePeriod.Day,
                MaxArchiveFiles = 5,
                ArchiveAboveSize = 1024 * 1024,
                Encoding = Encoding.UTF8
            };
            infoTarget = problemsTarget;
            config.AddTarget("problem", infoTarget);
            // Messages from the logger named problem go to Problems.log at Debug and above.
            infoRule = new LoggingRule("problem", LogLevel.Debug, infoTarget);
            config.LoggingRules.Add(infoRule);

            // Setting Configuration applies all targets and rules at once. Loggers fetched by
            // name, including the static fields below, follow these rules.
            LogManager.Configuration = config;
        }
        
        //Информационное сообщение в лог
        public static ILogger InfoLogger = LogManager.GetLogger("info");
        //Лог который мониторит работу системы мониторинга
        public static ILogger ProblemsLogger = LogManager.GetLogger("problem");
        //Лог для сообщения об ошибках в работе программы
        public static ILogger ErrorLogger = LogManager.GetLogger("error");
    }
}
