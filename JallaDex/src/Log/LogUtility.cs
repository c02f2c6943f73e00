/*
 * Builds a debug error logger backed by its own NLog factory. That factory has one CSV file target
 * under the common application data folder, one file per day, and receives Debug and above from
 * every logger. The result is wrapped in DebugLogging.
 */
namespace JallaDex.Log
{
    using System;
    using System.IO;
    using System.Text;

    using NLog;
    using NLog.Config;
    using NLog.Layouts;
    using NLog.Targets;

    internal static class LogUtility
    {
        internal static IDebugLogging CreateLogger()
        {
            var config = new LoggingConfiguration();
            // The file name is a layout, so ${shortdate} is expanded for each entry and a new file
            // starts each day, and CreateDirs creates the folder if it is missing.
            var fileTarget = new FileTarget
            {
                Name = "fileTarget",
                CreateDirs = true,
                Encoding = Encoding.UTF8,
                FileName = Layout.FromString(
                    String.Format("{0}/LogData/${{shortdate}}.csv", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Jalmenex", "Owenio"))),
                Layout = new CsvLayout
                {
                    Delimiter = CsvColumnDelimiterMode.Auto,
                    WithHeader = true,
                    Columns =
                    {
                        new CsvColumn("Time", "${longdate}"),
                        new CsvColumn("Message", "${message}"),
                        new CsvColumn("Callsite", "${callsite:includeSourcePath=true}"),
                        new CsvColumn("Stacktrace", "${stacktrace:topFrames=10}"),
                        new CsvColumn("Exception", "${exception:format=ToString}")
                    }
                },
            };

            config.AddTarget(fileTarget);
            var rule = new LoggingRule("*", LogLevel.Debug, fileTarget);
            config.LoggingRules.Add(rule);

            // A separate LogFactory keeps this configuration apart from the global NLog setup, and
            // the Debug line written here records the logger's creation in the file.
            var debugLogger = new LogFactory(config).GetCurrentClassLogger();
            debugLogger.Debug("Логгер jallaDex создан");

            return new DebugLogging(debugLogger);
        }
    }
}
