/*
 * Exposes fixed values for the update process: the running assembly's version as a Version and as
 * a string, the update server address and paths under it, the updater executable and release
 * folder names, and a local file path.
 */
using System.IO;
using System.Reflection;
using Jalmenex.Configuration;

namespace FenleLix.Tools
{
    public static class AppInformation
    {
        public static string AppVersionString => Assembly.GetExecutingAssembly().GetName().Version.ToString();
        public static System.Version AppVersion => Assembly.GetExecutingAssembly().GetName().Version;
        /// <summary>
        /// Joins UpdateUrl and AppUpdatePath with slashes, so the history page sits under the
        /// updates path.
        /// </summary>
        public static string AppUpdateInfoUrl => $"{UpdateUrl}/{AppUpdatePath}/FullUpdateHistory.html";
        public static string AppUpdatePath => @"UniversalConfigurer/Updates";
        public static string UpdateUrl => $@"http://updates.vendor.example";
        public static string UpdaterToolName => @"Updater.exe";
        public static string NewReleasePath => @"NewRelease";
        public static string IsUpdateChackeEnabledFilePath => Path.Combine(Default.ProgramDataPath,
                                                              Default.AppDataPath,
                                                              @"UpdateInfo");
    }
}
