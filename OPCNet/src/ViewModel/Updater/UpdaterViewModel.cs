/*
 * Checks two update feeds for newer builds, tells the user through the owner's notification, and
 * starts an external updater process. StartAutoUpdate first reads the auto-check setting, then
 * runs the new-release feed and the current major.minor feed in parallel. Each check downloads
 * config.cfg, analyzes it and asks whether updates exist relative to the application folder. If
 * either feed reports one, a message listing the versions is shown on the UI thread, and
 * activating it calls StartUpdate. StartUpdate probes the server, builds the updater's command
 * line and launches it elevated, logging failures and reporting them as notifications.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommandLine;
using DevExpress.Mvvm;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using OPCNet.Common;
using OPCNet.Localization;
using OPCNet.Logging;
using Jalmenex.Updater;
using ViewModelBase = GalaSoft.MvvmLight.ViewModelBase;

namespace OPCNet.ViewModel.Updater
{
    public class UpdaterViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only in StartUpdate from the parsed command line; when true the updater gets an
        /// extra -t flag.
        /// </summary>
        private bool _isTestUpdate;
        private readonly LoaderOfUpdates _updater;

        /// <summary>
        /// Reads the folder named by the running version's major and minor numbers, e.g. version
        /// 2.5.x reads "2.5/"; both loaders use the temp path as their local folder.
        /// </summary>
        private readonly LoaderOfUpdates _updaterCurrentVersion;

        private readonly ILoggingSys _logging;

        public MainViewModel Owner { get; }

        public UpdaterViewModel(ILoggingSys loggingSys, ViewModelBase ownerViewModel)
        {
            if (ownerViewModel == null) throw new ArgumentNullException("ownerViewModel");
            if (loggingSys == null) throw new ArgumentNullException("loggingSys");

            _logging = loggingSys;
            // The cast yields null for any other owner type; every notification call goes through
            // Owner.
            Owner = ownerViewModel as MainViewModel;

            _updater = new LoaderOfUpdates(String.Format("{0}/{1}/{2}/",
                "http://updates.example",
                "JalmenexOPCServer/Updates",
                "NewRelease"), Path.GetTempPath());

            _updaterCurrentVersion = new LoaderOfUpdates(String.Format("{0}/{1}/{2}.{3}/",
                "http://updates.example",
                "JalmenexOPCServer/Updates",
                AppEnviroment.ApplicationVersionStruct.Major,
                AppEnviroment.ApplicationVersionStruct.Minor), Path.GetTempPath());
        }

    
        /// <summary>
        /// A missing settings file counts as enabled: the app data folder is created, a default
        /// UpdateInfo is written and true is returned, so the first run checks. Otherwise the
        /// stored IsAutoCheckEnabled flag decides.
        /// </summary>
        private bool CheckIfUpdateEnabled()
        {
            if (!File.Exists(OpcNetConstants.Updater.AutoUpdateSettingFilePath))
            {
                Directory.CreateDirectory(OpcNetConstants.AppDataPath);
                File.WriteAllText(OpcNetConstants.Updater.AutoUpdateSettingFilePath, JsonConvert.SerializeObject(new UpdateInfo()));
                return true;
            }

            return JsonConvert.DeserializeObject<UpdateInfo>(File.ReadAllText(OpcNetConstants.Updater.AutoUpdateSettingFilePath)).IsAutoCheckEnabled;
        }

        public void StartAutoUpdate()
        {
            try
            {
                if (!CheckIfUpdateEnabled())
                {
                    return;
                }

                _logging.Info("Starting auto update");
                // FromAsync wraps the Begin/End pair that opens config.cfg. The first continuation
                // logs and returns on failure, but the second runs regardless, so ExistUpdates is
                // called even after a failed download and its bool becomes the task's Result.
                var newReleaseCheck = Task.Factory.FromAsync<String, Stream>(_updater.BeginOpenFile, _updater.EndOpenFile, "config.cfg", null)
                    .ContinueWith(t =>
                    {
                        if (t.IsFaulted)
                        {
                            // t.Exception is an AggregateException; its InnerException is the
                            // first underlying error.
                            _logging.Warn("Ошибка в момент проверки нового релиза", t.Exception.InnerException);
                            return;
                        }

                        _updater.AnalyzeConfigFile(t.Result);
                    }).ContinueWith(t => _updater.ExistUpdates(AppDomain.CurrentDomain.BaseDirectory));



                // Same chain for the current-version feed; both chains run concurrently.
                var currentVersionCheck = Task.Factory.FromAsync<string, Stream>(_updaterCurrentVersion.BeginOpenFile, _updaterCurrentVersion.EndOpenFile, "config.cfg", null)
                    .ContinueWith(t =>
                    {
                        if (t.IsFaulted)
                        {
                            _logging.Warn("Ошибка в момент проверки обновления текущей версии", t.Exception.InnerException);
                            return;
                        }

                        _updaterCurrentVersion.AnalyzeConfigFile(t.Result);
                    }).ContinueWith(t => _updaterCurrentVersion.ExistUpdates(AppDomain.CurrentDomain.BaseDirectory));

                // Blocks until both chains finish; an exception thrown by either ExistUpdates
                // surfaces here as an AggregateException, handled by the catch below.
                Task.WaitAll(newReleaseCheck, currentVersionCheck);

                if (!(newReleaseCheck.Result || currentVersionCheck.Result))
                {
                    return;
                }

                // Marshals to the UI dispatcher to build and show the notification.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _logging.Trace("Check update info showing.");
                    var builder = new System.Text.StringBuilder();
                    builder.AppendLine(String.Format("{0} {1}:", AppResources.OPCNet_UpdaterVersionAvailable, AppResources.OPCNet_CaptionApplication));

                    // A version line is added per feed only if that feed reported updates and has
                    // at least one executable entry; with both feeds reporting, the message gets
                    // two "- version" lines.
                    if (newReleaseCheck.Result && _updater.GetExecutableParameters().FirstOrDefault() != null)
                    {
                        builder.AppendLine(String.Format("- {0}", _updater.GetExecutableParameters().First().Version));
                    }

                    if (currentVersionCheck.Result && _updaterCurrentVersion.GetExecutableParameters().FirstOrDefault() != null)
                    {
                        builder.AppendLine(String.Format("- {0}", _updaterCurrentVersion.GetExecutableParameters().First().Version));
                    }

                    // OnUpdateCheckComplete receives the user's response to this notification.
                    Owner.ShowNotification(AppResources.OPCNet_UpdaterUpdateAvailableTitle, builder.ToString(), true, OnUpdateCheckComplete);
                });
            }
            catch (AggregateException ex)
            {
                // Logs only the first inner exception; an UpdaterException is swallowed without
                // logging.
                _logging.Error("Ошибка в момент выполнения автообнолвения StartAutoUpdate", ex.InnerException);
            }
            catch (UpdaterException)
            {
            }
            catch (Exception e)
            {
                _logging.Error("Ошибка в момент выполнения автообнолвения StartAutoUpdate", e);
            }
        }

        private void OnUpdateCheckComplete(Task<NotificationResult> task)
        {
            try
            {
                _logging.Trace("Check update complete");
                // Only Activated starts the update; the other listed results do nothing, and an
                // unlisted value throws ArgumentOutOfRangeException past this method, since only
                // AggregateException from a faulted task is caught.
                switch (task.Result)
                {
                    case NotificationResult.Activated:
                        {
                            StartUpdate();
                            break;
                        }
                    case NotificationResult.UserCanceled:
                    case NotificationResult.TimedOut:
                    case NotificationResult.ApplicationHidden:
                    case NotificationResult.Dropped:
                        {
                            break;
                        }
                    default:
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                }
            }
            catch (AggregateException)
            {
            }
        }

        public void StartUpdate()
        {
            try
            {
                _logging.Info("Starting manual update");
                // A failed probe throws WebException before any updater process starts, which
                // selects the server-access message below; the downloaded content is not used.
                CheckServerConnect();
                _logging.Trace("Execute process of updater prepare arg line");

                // Parses this application's own arguments; on parse errors _isTestUpdate keeps its
                // previous value.
                var argParse = Parser.Default.ParseArguments<ConsoleOptions>(Environment.GetCommandLineArgs());
                if (!argParse.Errors.Any())
                {
                    _isTestUpdate = argParse.Value.IsTestUpdate;
                }

                // Flags passed to the updater: -a server, -p feed path, -i this process id, -v
                // full version, -n caption, -h info URL, -c settings file path. Values that may
                // contain spaces are quoted.
                var arg = String.Format("-a \"{0}\" ", "http://updates.example")
                          + String.Format("-p \"{0}\" ", "JalmenexOPCServer/Updates")
                          + String.Format("-i {0} ", System.Diagnostics.Process.GetCurrentProcess().Id)
                          + String.Format("-v \"{0}\" ", AppEnviroment.ApplicationVersionStruct)
                          + String.Format("-n \"{0}\" ", AppResources.OPCNet_CaptionApplication)
                          + String.Format("-h {0} ", OpcNetConstants.Updater.AppInfoUrl)
                          + String.Format("-c \"{0}\"", OpcNetConstants.Updater.AutoUpdateSettingFilePath);
                if (_isTestUpdate)
                {
                    arg = String.Format("{0} -t", arg);
                }

                _logging.Trace("Execute process of updater");

                var psi = new System.Diagnostics.ProcessStartInfo("Updater.exe", arg);
                psi.UseShellExecute = true;
                // With UseShellExecute, the "runas" verb asks Windows to start the updater
                // elevated.
                psi.Verb = "runas";
                try
                {
                    System.Diagnostics.Process.Start(psi);
                }
                catch (System.ComponentModel.Win32Exception ex)
                {
                    // A Win32Exception with native code 1223 is ignored, so the method goes on to
                    // log success; any other code is rethrown to the general handler below.
                    if (ex.NativeErrorCode != 1223)
                    {
                        throw;
                    }
                }

                _logging.Trace("Execute process of updater success");
            }
            catch (System.Net.WebException ex)
            {
                _logging.Error("Ошибка доступа к серверу обновлений", ex);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Server unreachable: the title is shown with localized error text.
                    Owner.ShowNotification(AppResources.OPCNet_UpdateLaunchErrorTitle,
                        AppResources.OPCNet_UpdateLaunchError, false, null);
                });
            }
            catch (Exception ex)
            {
                _logging.Error("Ошибка запуска системы обновления", ex);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Any other failure shows the same title with empty text.
                    Owner.ShowNotification(AppResources.OPCNet_UpdateLaunchErrorTitle,
                        string.Empty, false, null);
                });
            }
        }

        private void CheckServerConnect()
        {
            var client = new System.Net.WebClient();
            client.DownloadString("http://updates.example");
        }
    }
}
