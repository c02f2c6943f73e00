/*
 * Backs a window that reads one device's clock and shows it as a running digital and analogue time
 * that the user can edit. It then writes the chosen time and zone to every service in a lookup.
 * The constructor binds itself to the window and starts a one-second timer that advances the shown
 * time. It also starts an asynchronous read whose result replaces the shown time and zone. Timer
 * ticks, edits and zone changes all pass through SyncDateTime, which feeds the three analogue hand
 * values. Writes go device by device and sort each outcome into a list, which is reported as a
 * notice; some of these notices retry when clicked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using FenleLix.Messages;
using FenleLix.Properties;
using FenleLix.ViewModels;
using Jalmenex.UI.Framework.ViewModels;
using ViewModelBase = DevExpress.Mvvm.ViewModelBase;

namespace FenleLix.AdditionalControls.TimeSync
{
    public class TimeSyncViewModel : ViewModelBase
    {
        /// <summary>
        /// Each tick advances the shown time by one second. The timer is paused while the time
        /// editor has focus and stopped when the window closes.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer();

        /// <summary>
        /// Write targets grouped by a key. The key is the text listed in notices, and it is added
        /// once per service in the group.
        /// </summary>
        private readonly ILookup<string, ITimeService> _communications;

        /// <summary>
        /// The only service read from. Its CanSyncTimeZone decides IsTimeZoneAvailabe.
        /// </summary>
        private readonly ITimeService _selectedCom;

        private readonly string _selectedDeviceName;
        private readonly string _selectedDeviceAddress;

        /// <summary>
        /// The single stored value behind both SyncDateTime and SyncDate.
        /// </summary>
        private DateTime _syncDateTime;

        /// <summary>
        /// The zone in which _syncDateTime is expressed. The SelectedTimeZone setter converts from
        /// it.
        /// </summary>
        private TimeZoneInfo _selectedTimeZone;

        /// <summary>
        /// Hold the raw hour (0 to 23), minute and second. The getters rescale them to clock-face
        /// units.
        /// </summary>
        private double _analogueHours;
        private double _analogueMinutes;
        private double _analogueSeconds;

        /// <summary>
        /// The window's IsVisible gates the read notices and both retries, while IsActive gates the
        /// write notices.
        /// </summary>
        private readonly Window _mainView;

        private INotificationService NotificationService { get { return GetService<INotificationService>(); } }

        private bool _isWriteButtonEnabled = true;

        public TimeSyncViewModel()
        {
        }

        public TimeSyncViewModel(ILookup<string, ITimeService> communications, ITimeService selectedCom, Window mainView, string selectedDeviceName, string selectedDeviceAddress)
        {
            _mainView = mainView;
            mainView.Closed += OnMainViewClosed;

            // The window binds to this instance.
            mainView.DataContext = this;

            _selectedCom = selectedCom;
            _communications = communications;

            _selectedDeviceName = selectedDeviceName;
            _selectedDeviceAddress = selectedDeviceAddress;

            IsTimeZoneAvailabe = _selectedCom.CanSyncTimeZone;

            // PC local time is shown until the device read completes, and it stays if the read
            // fails.
            _syncDateTime = DateTime.Now;

            TimeZones = new ObservableCollection<TimeZoneInfo>(TimeZoneInfo.GetSystemTimeZones());

            _selectedTimeZone = TimeZoneInfo.Local;

            SyncCommand = new CommandBase(SyncWithPc);
            WriteCommand = new CommandBase(WriteToDevices);

            // Pausing while the editor has focus keeps ticks from overwriting a value being typed.
            TimeEditGotFocusCommand = new CommandBase(() => _timer.Stop());
            TimeEditLostFocusCommand = new CommandBase(() => _timer.Start());

            _timer.Tick += OnTimerTick;
            _timer.Interval = TimeSpan.FromMilliseconds(1000);
            _timer.Start();

            // Not awaited, so the constructor returns before the read ends.
            GetActualDeviceTime();
        }

        /// <summary>
        /// Async void: every exception is caught inside, because an escaping one would not reach
        /// any caller. Each failure shows a notice only while the window is visible. Started on
        /// the UI thread, it resumes there after the read, beside the tick and the window.
        /// </summary>
        private async void GetActualDeviceTime()
        {
            try
            {
                // The read runs off the UI thread so the window stays responsive while the device
                // answers.
                DeviceTimeInfo deviceDateTime = await Task.Run(() => _selectedCom.GetTimeInfo());

                SyncDateTime = deviceDateTime.DateTime;
                // Assigned to the field rather than the setter, because the setter would convert
                // the just-read device time into the new zone.
                _selectedTimeZone = deviceDateTime.TimeZone;
                RaisePropertyChanged(() => SelectedTimeZone);

                Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(_selectedDeviceAddress, true));
            }
            catch (DeviceOfflineException e)
            {
                // The status uses the exception's address rather than _selectedDeviceAddress.
                Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(e.DeviceAddress, false));

                if (_mainView.IsVisible)
                {
                    // Invoke returns the ContinueWith task, which is awaited. If the user clicks
                    // the notice, OnGetActualDeviceTime starts a new read.
                    await _mainView.Dispatcher.Invoke(
                        () => NotificationService.CreateCustomNotification(new NotificationViewModel(
                            MainResources.TimeNotificationFailReadTitle,
                            string.Format("{0}\n{1}\n{2}",
                                MainResources.TimeNotificationFailReadOffline,
                                MainResources.DeviceListColon,
                                AppendDevicesNames(new[] { _selectedDeviceName })),
                            false))
                        .ShowAsync()
                        .ContinueWith(OnGetActualDeviceTime, TaskScheduler.FromCurrentSynchronizationContext()));
                }
            }
            catch (DeviceConflictException e)
            {
                Messenger.Default.Send(new DeviceConflictStatusChangeMessage(e.DeviceAddress));
                // A device in conflict still answered, so it is also reported online.
                Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(e.DeviceAddress, true));

                if (_mainView.IsVisible)
                {
                    await _mainView.Dispatcher.Invoke(
                        () => NotificationService.CreateCustomNotification(new NotificationViewModel(
                            MainResources.TimeNotificationFailReadTitle,
                            string.Format("{0}\n{1}\n{2}",
                                MainResources.NotificationConflictMessage,
                                MainResources.DeviceListColon,
                                AppendDevicesNames(new[] { _selectedDeviceName })),
                            false))
                        .ShowAsync()
                        .ContinueWith(OnGetActualDeviceTime, TaskScheduler.FromCurrentSynchronizationContext()));
                }
            }
            catch (Exception e)
            {
                // Other errors are logged, but the device's online status is not changed.
                Jalmenex.Common.Tools.Logging.JalmenexLogging.LogErrorException(typeof(TimeSyncViewModel), "GetActualDeviceTime", "", e, "");
                if (_mainView.IsVisible)
                {
                    await _mainView.Dispatcher.Invoke(
                        () => NotificationService.CreateCustomNotification(new NotificationViewModel(
                            MainResources.TimeNotificationFailReadTitle,
                            string.Format("{0}\n{1}\n{2}",
                                MainResources.TimeNotificationFailRead,
                                MainResources.DeviceListColon,
                                AppendDevicesNames(new[] { _selectedDeviceName })),
                            false))
                        .ShowAsync()
                        .ContinueWith(OnGetActualDeviceTime, TaskScheduler.FromCurrentSynchronizationContext()));
                }
            }
        }

        private void OnGetActualDeviceTime(Task<NotificationResult> task)
        {
            try
            {
                // A closed or hidden window gets no retry.
                if (_mainView.IsVisible == false)
                {
                    return;
                }

                // task.Result throws AggregateException if showing the notice faulted; the catch
                // below drops that case.
                switch (task.Result)
                {
                    case NotificationResult.Activated:
                        GetActualDeviceTime();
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
                return;
            }
        }



        private void OnTimerTick(object sender, EventArgs eventArgs)
        {
            // Setting through the property moves all hands: 14:59:59 becomes 15:00:00.
            SyncDateTime = SyncDateTime.AddMilliseconds(1000);
        }

        private void OnMainViewClosed(object sender, EventArgs eventArgs)
        {
            _timer.Stop();
        }

        public DateTime SyncDateTime
        {
            get { return _syncDateTime; }
            set
            {
                _syncDateTime = value;
                RaisePropertyChanged(() => SyncDateTime);
                RaisePropertyChanged(() => SyncDate);
                // Seconds go first, then minutes, then hours. AnalogueMinutes reads the seconds
                // field and AnalogueHours reads the minutes field, so each change is raised only
                // after the fields it depends on are updated.
                AnalogueSeconds = _syncDateTime.Second;
                AnalogueMinutes = _syncDateTime.Minute;
                AnalogueHours = _syncDateTime.Hour;
            }
        }

        public DateTime SyncDate
        {
            get { return _syncDateTime; }
            set
            {
                // Only the date part is replaced and the time of day is kept: picking another day
                // while 14:30:05 is shown keeps 14:30:05.
                _syncDateTime = value.Date.AddMilliseconds(_syncDateTime.TimeOfDay.TotalMilliseconds);
                RaisePropertyChanged(() => SyncDate);
            }
        }

        public ICommand SyncCommand { get; private set; }

        private void SyncWithPc()
        {
            // The PC's current moment is shown in the selected zone: 10:00 UTC with a UTC+3 zone
            // gives 13:00.
            SyncDateTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, SelectedTimeZone);
            RaisePropertyChanged(() => SyncDate);
        }

        public ICommand WriteCommand { get; private set; }

        public bool IsWriteButtonEnabled
        {
            get { return _isWriteButtonEnabled; }
            set
            {
                // No change event is raised when the value is the same.
                if (_isWriteButtonEnabled == value)
                {
                    return;
                }
                _isWriteButtonEnabled = value;
                RaisePropertyChanged(() => IsWriteButtonEnabled);
            }
        }

        private async void WriteToDevices()
        {
            // Disabled so a second click can't start an overlapping write pass during the awaits.
            IsWriteButtonEnabled = false;

            var success = new List<string>();
            var failed = new List<string>();
            var failedOffline = new List<string>();
            var failedNotSupported = new List<string>();

            // Each service is awaited in turn. The time and zone are read at each write, so while
            // the timer ticks, later devices can get a later second.
            foreach (var group in _communications)
            {
                foreach (var device in group)
                {
                    try
                    {
                        await device.SetTime(new DeviceTimeInfo(SyncDateTime, SelectedTimeZone));
                        // The key is added once per service, so a group with two services lists
                        // its key twice.
                        success.Add(group.Key);
                    }
                    catch (DeviceOfflineException e)
                    {
                        failedOffline.Add(group.Key);
                        Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(e.DeviceAddress, false));
                    }
                    catch (DeviceConflictException e)
                    {
                        failed.Add(group.Key);
                        Messenger.Default.Send(new DeviceConflictStatusChangeMessage(e.DeviceAddress));
                    }
                    catch (NotSupportedException)
                    {
                        failedNotSupported.Add(group.Key);
                    }
                    catch (Exception)
                    {
                        failed.Add(group.Key);
                    }
                }
            }

            // Notices appear only while the window has focus; otherwise the lists are not shown.
            if (failed.Any() && _mainView.IsActive)
            {
                Dispatcher.CurrentDispatcher.Invoke(() => NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.TimeNotificationFailTitle,
                    string.Format("{0}\n{1}\n{2}", MainResources.TimeNotificationFailUnknown, MainResources.DeviceListColon, AppendDevicesNames(failed)), false)).ShowAsync());
            }

            if (failedOffline.Any() && _mainView.IsActive)
            {
                // Clicking the offline or not-supported notice reruns the whole write pass for
                // every device, including those that succeeded.
                _mainView.Dispatcher.Invoke(
                    () => NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.TimeNotificationFailTitle,
                    string.Format("{0}\n{1}\n{2}", MainResources.TimeNotificationFailOffline, MainResources.DeviceListColon, AppendDevicesNames(failedOffline)), false)).ShowAsync()
                    .ContinueWith(OnWriteToDevices, TaskScheduler.FromCurrentSynchronizationContext()));
            }

            if (failedNotSupported.Any() && _mainView.IsActive)
            {
                _mainView.Dispatcher.Invoke(
                    () => NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.TimeNotificationFailTitle,
                    string.Format("{0}\n{1}\n{2}", MainResources.TimeNotificationFailNotSupported, MainResources.DeviceListColon, AppendDevicesNames(failedNotSupported)), false)).ShowAsync()
                    .ContinueWith(OnWriteToDevices, TaskScheduler.FromCurrentSynchronizationContext()));
            }

            if (success.Any() && _mainView.IsActive)
            {
                _mainView.Dispatcher.Invoke(
                    () => NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.TimeNotificationSuccessTitle,
                    string.Format("{0}\n{1}", MainResources.TimeNotificationSuccess, AppendDevicesNames(success)), true)).ShowAsync());
            }

            // ShowAsync is not awaited, and every write's exceptions are caught in the loop. So
            // the button returns once all devices are tried, without waiting for the notices to
            // close.
            IsWriteButtonEnabled = true;
        }

        private void OnWriteToDevices(Task<NotificationResult> task)
        {
            try
            {
                if (_mainView.IsVisible == false)
                {
                    return;
                }

                switch (task.Result)
                {
                    case NotificationResult.Activated:
                        // Starts a full new write pass.
                        WriteToDevices();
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
                return;
            }
        }


        public ICommand TimeEditGotFocusCommand { get; private set; }

        public ICommand TimeEditLostFocusCommand { get; private set; }

        public bool IsTimeZoneAvailabe { get; private set; }

        public ObservableCollection<TimeZoneInfo> TimeZones { get; private set; }

        public TimeZoneInfo SelectedTimeZone
        {
            get { return _selectedTimeZone; }
            set
            {
                // The time is converted before the new zone is stored, since ConvertTime needs the
                // old zone as its source: 12:00 at UTC+3 becomes 09:00 at UTC+0.
                SyncDateTime = TimeZoneInfo.ConvertTime(SyncDateTime, _selectedTimeZone, value);
                _selectedTimeZone = value;
                RaisePropertyChanged(() => SelectedTimeZone);
            }
        }

        public double AnalogueHours
        {
            // Uses 12 units per turn, with the minutes moving the hand between hours: 14:30 gives
            // 2 + 0.5 = 2.5.
            get { return (_analogueHours % 12) + (_analogueMinutes / 60); }
            set
            {
                _analogueHours = value;
                RaisePropertyChanged(() => AnalogueHours);
            }
        }

        public double AnalogueMinutes
        {
            // On the same 12-unit face: 30 minutes 0 seconds gives 30 / 60 × 12 = 6.
            get { return ((_analogueMinutes + (_analogueSeconds / 60)) / 60) * 12; }
            set
            {
                _analogueMinutes = value;
                RaisePropertyChanged(() => AnalogueMinutes);
            }
        }

        public double AnalogueSeconds
        {
            // 15 seconds gives 15 / 60 × 12 = 3.
            get { return ((_analogueSeconds) / 60) * 12; }
            set
            {
                _analogueSeconds = value;
                RaisePropertyChanged(() => AnalogueSeconds);
            }
        }

        private string AppendDevicesNames(IEnumerable<string> devices)
        {
            var sb = new StringBuilder();
            foreach (string deviceName in devices)
            {
                // Each name gets its own line with a line break after it, so ["A","B"] gives "- A"
                // then "- B". Empty input yields an empty string.
                sb.AppendLine(string.Format("- {0}", deviceName));
            }
            return sb.ToString();
        }

        public string WindowTitle
        {
            get { return MainResources.TimeSettingTitle; }
        }
    }
}
