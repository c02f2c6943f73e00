/*
 * Checks two update folders and offers to launch an external updater tool. StartUpdateRoutine
 * first reads the auto-check flag from a JSON file and creates that file if it is missing. It then
 * fetches and compares config.cfg from the new-release folder and from the current major.minor
 * folder in parallel. If either folder reports updates, it shows a notification listing the
 * versions. Activating the notification starts the updater process with the app's paths, its
 * process id and its version as arguments.
 */
#region Usings

using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Threading.Tasks;
using System.Linq;
using System.Threading;
using System.Diagnostics;

using Jalmenex.Updater;
using FenleLix.Classes;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using Jalmenex.Common.Tools.Logging;
using Jalmenex.Common.Tools.Serialization;
using CommandLine;
using FenleLix.Tools;
using FenleLix.Properties;
using Configurer.CommonObjects.Properties;

using Application = System.Windows.Application;

#endregion

namespace FenleLix.ViewModels
{
    /// <summary>
    /// Updater view-model.
    /// </summary>
    [POCOViewModel]
    public class UpdaterViewModel : ISupportParentViewModel
    {
        #region Fields

        /// <summary>
        /// Флаг необходимости тестового обновления
        /// </summary>
        private bool _isTestUpdate;

        /// <summary>
        /// Загрузчик обновлений
        /// </summary>
        private readonly LoaderOfUpdates _updater;
        /// <summary>
        /// Points at the folder for the running major.minor version. For example, version 3.2.1
        /// gives ".../3.2/", while _updater always points at the new-release folder.
        /// </summary>
        private readonly LoaderOfUpdates _updaterCurrentVersion;

        #endregion

        #region SuppoertServices

        
        /// <summary>
        /// Set from the constructor argument; required by ISupportParentViewModel.
        /// </summary>
        public object ParentViewModel { get; set; }
        /// <summary>
        /// Created lazily with this view-model as owner; NotificationService resolves through it.
        /// </summary>
        public IServiceContainer ServiceContainer { get { return _serviceContainer ?? (_serviceContainer = new ServiceContainer(this)); } }
        IServiceContainer _serviceContainer = null;

        #endregion

        #region Services

        /// <summary>
        /// Сервис уведомлений.
        /// </summary>
        public virtual INotificationService NotificationService { get { return ServiceContainer.GetService<INotificationService>(); } }

        #endregion

        #region Constructors

        
        public UpdaterViewModel(object parentVm)
        {
            ParentViewModel = parentVm;
            // Both loaders use the system temp directory as their second argument and differ only
            // in the folder URL.
            _updater = new LoaderOfUpdates(String.Format("{0}/{1}/{2}/", AppInformation.UpdateUrl, AppInformation.AppUpdatePath, AppInformation.NewReleasePath), Path.GetTempPath());
            _updaterCurrentVersion = new LoaderOfUpdates(String.Format("{0}/{1}/{2}.{3}/", AppInformation.UpdateUrl, AppInformation.AppUpdatePath, AppInformation.AppVersion.Major, AppInformation.AppVersion.Minor), Path.GetTempPath());
        }

        #endregion

        #region Private methods

        public void StartUpdateRoutine()       {
            // This try block covers only the synchronous work: the flag check and starting the
            // tasks. Exceptions raised inside the task chain do not reach these catch blocks.
            try
            {
                if (!CheckIfUpdateEnabled())
                {
                    return;
                }
                // OnlyOnRanToCompletion skips the continuation when the combined task faults or is
                // cancelled, so no notification appears in that case.
                CheckUpdates().ContinueWith(t =>
                {
                    // Result holds [new-release, current-version]. [false, false] ends here.
                    // [false, true] goes on and lists only the current-version entry.
                    if (t.Result.All(res => !res )) 
                    {
                        return;
                    }

                    // The continuation may run off the UI thread, so the notification is created
                    // through the application dispatcher.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var sb = new StringBuilder();
                        sb.AppendLine(String.Format("{0} {1}:",MainResources.UpdateVersionsAvailableTxt,CommonResources.AppName));
                        // The FirstOrDefault check guards the First() call below. Only the first
                        // executable entry's version is listed, and only if that folder reported
                        // updates.
                        if (_updater.GetExecutableParameters().FirstOrDefault() != null && t.Result[0])
                        {
                            
                            sb.AppendLine(String.Format("- {0}",_updater.GetExecutableParameters().First().Version));
                        }
                        if (_updaterCurrentVersion.GetExecutableParameters().FirstOrDefault() != null && t.Result[1])
                        {

                            sb.AppendLine(String.Format("- {0}", _updaterCurrentVersion.GetExecutableParameters().First().Version));
                        }
                        // Activating this notification goes to OnUpdateCheckComplete, which starts
                        // the updater.
                        NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.UpdateAvailableTitle, sb.ToString(), true)).ShowAsync()
                            .ContinueWith(OnUpdateCheckComplete);
                    });
                }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Current);
            }
            catch (UpdaterException)
            {
                return;
            }
            catch (Exception e)
            {
                JalmenexLogging.LogErrorException(typeof(UpdaterViewModel), "StartUpdateRoutine", "", e);
            }
        }

        private bool CheckIfUpdateEnabled() {
            // When the flag file is missing, a default UpdateInfo is written and true is returned
            // without reading its flag, so the first run always checks.
            if (!File.Exists(AppInformation.IsUpdateChackeEnabledFilePath))
            {
                var updateInfo = new UpdateInfo();
                File.WriteAllText(AppInformation.IsUpdateChackeEnabledFilePath, Serialization.SerializeJson(updateInfo, typeof(UpdateInfo)));
                
                return true;
            }
            
            var info = (UpdateInfo)Serialization.DeserializeJson(File.ReadAllText(AppInformation.IsUpdateChackeEnabledFilePath), typeof(UpdateInfo), typeof(UpdateInfo));
            
            return info.IsAutoCheckEnabled;
        }

        private Task<bool[]> CheckUpdates()
        {
            // Each chain downloads config.cfg, parses it, then compares it with the install
            // folder; a failed download or parse gives no updates from that folder, so an earlier
            // check's list is not compared again.
            var t1 = Task.Factory.FromAsync<string, Stream>(_updater.BeginOpenFile, _updater.EndOpenFile, "config.cfg", null).ContinueWith(t => _updater.AnalyzeConfigFile(t.Result)).ContinueWith(t => !t.IsFaulted && _updater.ExistUpdates(AppDomain.CurrentDomain.BaseDirectory));
            var t2 = Task.Factory.FromAsync<string, Stream>(_updaterCurrentVersion.BeginOpenFile, _updaterCurrentVersion.EndOpenFile, "config.cfg", null).ContinueWith(t => _updaterCurrentVersion.AnalyzeConfigFile(t.Result)).ContinueWith(t => !t.IsFaulted && _updaterCurrentVersion.ExistUpdates(AppDomain.CurrentDomain.BaseDirectory));
            // WhenAll keeps argument order, so index 0 is the new-release folder and index 1 is
            // the current-version folder, matching the checks in StartUpdateRoutine.
            return Task.WhenAll(t1, t2);
        }
        
        private void OnUpdateCheckComplete(Task<NotificationResult> task)
        {
            try
            {
                // Result rethrows a faulted notification task as an AggregateException, which the
                // catch below swallows.
                var result = task.Result;

                switch (result)
                {
                    // Only activation starts the updater; the other listed outcomes do nothing.
                    case NotificationResult.Activated:
                        StartUpdater();
                        break;
                    case NotificationResult.UserCanceled:
                    case NotificationResult.TimedOut:
                    case NotificationResult.ApplicationHidden:
                    case NotificationResult.Dropped:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (AggregateException)
            {
            }
        }

        /// <summary>
        /// Метод запуска программы обновления.
        /// </summary>
        public void StartUpdater()
        {
            try
            {
                var args = Environment.GetCommandLineArgs();
                // The application's own command line is parsed; if parsing reports errors,
                // _isTestUpdate keeps its previous value.
                var result = Parser.Default.ParseArguments<ConsoleOptions>(args);
                if (!result.Errors.Any())
                {
                    _isTestUpdate = result.Value.IsStestUpdate;
                }
                // The argument string is built in a fixed order: -a URL, -p path, -i current
                // process id, -v version, -n name, -h info URL, -c flag file. The values are
                // quoted except the id and the info URL.
                var parametrs = String.Format("-a \"{0}\" ", AppInformation.UpdateUrl) +
                                String.Format("-p \"{0}\" ", AppInformation.AppUpdatePath) +
                          
                                String.Format("-i {0} ", Process.GetCurrentProcess().Id) +
                                
                                String.Format("-v \"{0}\" ", AppInformation.AppVersion) +
                                String.Format("-n \"{0}\" ", CommonResources.AppName) +
                                String.Format("-h {0} ", AppInformation.AppUpdateInfoUrl) +
                                String.Format("-c \"{0}\"", AppInformation.IsUpdateChackeEnabledFilePath);
                if (_isTestUpdate)
                {
                    // The test switch is appended last, for example "... -c \"<path>\" -t".
                    parametrs = String.Format("{0} -t", parametrs);
                }
                var processInfo = new ProcessStartInfo(AppInformation.UpdaterToolName, parametrs);
                // The Process object is disposed right away; disposing it releases the handle
                // without waiting for or stopping the updater.
                using (Process.Start(processInfo)) { }
            }
            catch (Exception)
            {
                // Activating this error notification runs OnUpdateCheckComplete, which calls
                // StartUpdater again.
                Application.Current.Dispatcher.Invoke(() => NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.UpdateLaunchError, string.Empty, false)).ShowAsync().ContinueWith(OnUpdateCheckComplete));
                return;
            }
        }
        #endregion
    }
}
