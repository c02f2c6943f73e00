/*
 * Drives the main window by switching between two trees: a configuration tree built from the
 * configurator's current configuration, and a runtime tree over the running core's server. Each
 * switch disposes the old tree and working area and builds new ones, carrying the selected Ids and
 * collapsed elements over. The working area is created lazily from the current mode and TreeArea's
 * selection, so it is reset to null whenever the trees change. File commands go through the
 * configurator manager, whose ConfigurationChanged event clears undo and copy-paste state and
 * rebuilds the editing tree. Only one notification at a time is tracked, through a
 * TaskCompletionSource. Cloud login requests from the messenger are queued on the creating thread
 * and answered one at a time by the login commands.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CommonServiceLocator;
using DevExpress.Mvvm;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using OPCNet.Common.Interfaces;
using OPCNet.Common.TypeData;
using OPCNet.Communication.JalmenexCloud;
using OPCNet.Communication.Logging.Interfaces;
using OPCNet.Configuration.Configurations;
using OPCNet.Configuration.Devices;
using OPCNet.Core;
using OPCNet.Localization;
using OPCNet.Logging;
using OPCNet.Model.Configuration;
using OPCNet.ViewModel.AdditionalActions;
using OPCNet.ViewModel.Base;
using OPCNet.ViewModel.TreeElements;
using OPCNet.ViewModel.Updater;
using PluginsCommonAccessLibrary;
using Messenger = GalaSoft.MvvmLight.Messaging.Messenger;
using ViewModelBase = GalaSoft.MvvmLight.ViewModelBase;

namespace OPCNet.ViewModel
{
    /// <summary>
    /// Главное окно: режим конфигурации (дерево конфигурации, её параметры и теги, дополнительные действия) и режим
    /// работы (сервер опрашивает устройства: дерево объектов, значения тегов, устройства, журналы); новая, открытая и
    /// сохранённая конфигурация; уведомления; вход в облако и импорт из облака; проверка обновлений.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// File-dialog filter shared by Open and Save As.
        /// </summary>
        private const string ConfigurationFilter = "OPCNet (*.cfg)|*.cfg";

        private readonly IConfiguratorManager _configuratorManager;
        private readonly ServerCore _core;
        private readonly IUndoManager _undoManager;
        private readonly ICopyPasteManager _copyPasteManager;
        private readonly IStandartDevicesManager _standartDevicesManager;
        private readonly ILoggingComm _loggingComm;
        private readonly ILoggingSys _loggingSys;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IOpenFileDialogService _openFileDialogService;
        private readonly ISaveFileDialogService _saveFileDialogService;
        private readonly IJalmenexCloudCommunicationProtocol _cloudProtocol;
        /// <summary>
        /// Captured at construction. Post marshals to the thread that created this object, or runs
        /// actions inline if that thread had no context.
        /// </summary>
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        /// <summary>
        /// Pending cloud login requests. The head is the one the login panel answers, and the panel
        /// stays visible while any remain.
        /// </summary>
        private readonly ConcurrentQueue<NotificationMessageAction<UserAuthParam>> _cloudAuth = new ConcurrentQueue<NotificationMessageAction<UserAuthParam>>();
        /// <summary>
        /// Cached working area; null means the next read of WorkingArea creates one.
        /// </summary>
        private BaseWorkingAreaViewModel _workingArea;
        /// <summary>
        /// Result source of the visible notification; null means no notification is shown.
        /// </summary>
        private TaskCompletionSource<NotificationResult> _notification;

        public MainViewModel(IConfiguratorManager configuratorManager, ServerCore core, IUndoManager undoManager, ICopyPasteManager copyPasteManager,
            IStandartDevicesManager standartDevicesManager, ILoggingComm loggingComm, ILoggingSys loggingSys,
            AdditionalActionsAreaViewModel additionalActions, IMessageBoxService messageBoxService, IOpenFileDialogService openFileDialogService,
            ISaveFileDialogService saveFileDialogService, IJalmenexCloudCommunicationProtocol cloudProtocol)
        {
            _configuratorManager = configuratorManager;
            _core = core;
            _undoManager = undoManager;
            _copyPasteManager = copyPasteManager;
            _standartDevicesManager = standartDevicesManager;
            _loggingComm = loggingComm;
            _loggingSys = loggingSys;
            _messageBoxService = messageBoxService;
            _openFileDialogService = openFileDialogService;
            _saveFileDialogService = saveFileDialogService;
            _cloudProtocol = cloudProtocol;
            AdditionalActions = additionalActions;
            Updater = new UpdaterViewModel(loggingSys, this);

            // New, Open and Start are disabled while the server runs; Save and Save As stay
            // available.
            NewCommand = new RelayCommand(_configuratorManager.New, () => !IsRuntime);
            OpenCommand = new RelayCommand(Open, () => !IsRuntime);
            // Saves under the current file name. A null name, when nothing has been saved or
            // opened yet, falls back to the Save As dialog.
            SaveCommand = new RelayCommand(() => Save(_configuratorManager.FileName));
            SaveAsCommand = new RelayCommand(() => Save(null));
            StartCommand = new RelayCommand(Start, () => !IsRuntime);
            StopCommand = new RelayCommand(Stop, () => IsRuntime);
            // Cloud import needs the editing mode and a selected node whose protocol is the cloud
            // protocol.
            ImportFromCloudCommand = new RelayCommand(ImportFromCloud, () => !IsRuntime && SelectedCloudNode != null);
            CloseNotificationCommand = new RelayCommand(() => CloseNotification(NotificationResult.UserCanceled));
            ActivateNotificationCommand = new RelayCommand(() => CloseNotification(NotificationResult.Activated));
            CloudLoginCommand = new RelayCommand(() => AnswerCloudLogin(new UserAuthParam { Login = CloudLogin, Pasword = CloudPassword }));
            CloudLoginCancelCommand = new RelayCommand(() => AnswerCloudLogin(null));

            // Any new or opened configuration discards undo history, copied objects and open
            // additional actions, then rebuilds the editing tree with no restored selection.
            _configuratorManager.ConfigurationChanged += (s, e) =>
            {
                _undoManager.Clear();
                _copyPasteManager.Clear();
                AdditionalActions.CloseCommand.Execute(null);
                ShowConfiguration(null, null);
            };
            Messenger.Default.Register<NotificationMessageAction<UserAuthParam>>(this, AskCloudLogin);
            // Starts in editing mode; with no saved selection, the tree selects its server
            // element.
            ShowConfiguration(null, null);
        }

        /// <summary>
        /// Shows the saved or opened file path, otherwise the configuration name.
        /// </summary>
        public string Title => $"{AppResources.OPCNet_CaptionApplication} - {_configuratorManager.FileName ?? _configuratorManager.Configuration.Name}";

        /// <summary>
        /// Not stored: the value reflects the core, and SetAreas raises its change notice after
        /// each mode switch.
        /// </summary>
        public bool IsRuntime => _core.IsRunning;

        public BaseTreeAreaViewModel TreeArea { get; private set; }

        /// <summary>
        /// Рабочая область режима: создаётся, когда её показывают, с выбором дерева. Модуль дерева параметров (он делает
        /// представления WPF) берётся из локатора служб, когда нужен.
        /// </summary>
        public BaseWorkingAreaViewModel WorkingArea => _workingArea ?? (_workingArea = IsRuntime
            ? (BaseWorkingAreaViewModel) new RuntimeWorkingAreaViewModel(_core, _loggingSys, true, TreeArea.SelectedElements)
            : new ConfigWorkingAreaViewModel(_loggingComm, _loggingSys, ServiceLocator.Current.GetInstance<ITreeViewModule>(), TreeArea.SelectedElements));

        public AdditionalActionsAreaViewModel AdditionalActions { get; }

        public UpdaterViewModel Updater { get; }

        public CloudImportViewModel CloudImport { get; private set; }

        public ICommand NewCommand { get; }

        public ICommand OpenCommand { get; }

        public ICommand SaveCommand { get; }

        public ICommand SaveAsCommand { get; }

        public ICommand StartCommand { get; }

        public ICommand StopCommand { get; }

        public ICommand ImportFromCloudCommand { get; }

        #region Notification

        public string NotificationTitle { get; private set; }

        public string NotificationText { get; private set; }

        public bool IsNotificationVisible => _notification != null;

        /// <summary>
        /// У уведомления есть действие (ActivateNotificationCommand).
        /// </summary>
        public bool CanActivateNotification { get; private set; }

        public ICommand ActivateNotificationCommand { get; }

        public ICommand CloseNotificationCommand { get; }

        /// <summary>
        /// Показывает уведомление; onComplete получает, чем оно закрыто (Activated - действием). Прежнее уведомление
        /// закрывается как Dropped.
        /// </summary>
        public void ShowNotification(string title, string text, bool canActivate, Action<Task<NotificationResult>> onComplete)
        {
            // Closing first settles any previous task with Dropped before its fields are
            // overwritten.
            CloseNotification(NotificationResult.Dropped);
            _notification = new TaskCompletionSource<NotificationResult>();
            if (onComplete != null)
            {
                // onComplete runs once CloseNotification sets the result; the task's Result tells
                // how the notification was closed.
                _notification.Task.ContinueWith(onComplete);
            }
            NotificationTitle = title;
            NotificationText = text;
            CanActivateNotification = canActivate;
            RaiseNotification();
        }

        private void CloseNotification(NotificationResult result)
        {
            // The field is cleared before SetResult, so closing twice settles the task only once:
            // the second call finds null and only refreshes the properties.
            var notification = _notification;
            _notification = null;
            notification?.SetResult(result);
            RaiseNotification();
        }

        private void RaiseNotification()
        {
            // These properties have plain setters without change notice, so all four are refreshed
            // together after every show or close.
            RaisePropertyChanged(nameof(NotificationTitle));
            RaisePropertyChanged(nameof(NotificationText));
            RaisePropertyChanged(nameof(CanActivateNotification));
            RaisePropertyChanged(nameof(IsNotificationVisible));
        }

        #endregion

        #region Cloud login

        public bool IsCloudLoginVisible => !_cloudAuth.IsEmpty;

        public string CloudLogin { get; set; }

        public string CloudPassword { get; set; }

        public ICommand CloudLoginCommand { get; }

        public ICommand CloudLoginCancelCommand { get; }

        /// <summary>
        /// Узел облака (при опросе) или импорт просит логин и пароль; запрос приходит и из потока опроса. Запросы
        /// ждут ответа один за другим.
        /// </summary>
        private void AskCloudLogin(NotificationMessageAction<UserAuthParam> message)
        {
            // Messages of this type with any other notification text are ignored.
            if (message.Notification != "GetJalmenexCloudAuth") return;
            // Posted so the queue and IsCloudLoginVisible change on the UI thread, even when a
            // polling thread sends the request.
            Post(() =>
            {
                _cloudAuth.Enqueue(message);
                RaisePropertyChanged(nameof(IsCloudLoginVisible));
            });
        }

        private void AnswerCloudLogin(UserAuthParam auth)
        {
            // With no pending request, for example after a repeated click, the answer is dropped.
            if (!_cloudAuth.TryDequeue(out var message)) return;
            // Visibility is refreshed before the callback: the panel hides if this was the last
            // request, and stays shown while more are queued.
            RaisePropertyChanged(nameof(IsCloudLoginVisible));
            // The requester gets the credentials, or null on cancel. CloudLogin and CloudPassword
            // are not cleared, so they prefill the next request.
            message.Execute(auth);
        }

        #endregion

        /// <summary>
        /// Null unless TreeArea's selected element is a node that uses the cloud protocol; it
        /// guards ImportFromCloudCommand and is handed to CloudImport.
        /// </summary>
        private NodeElementViewModel SelectedCloudNode => TreeArea.SelectedElement is NodeElementViewModel node
            && ((NodeElement) node.Element).TypeProtocol == TypeCommunicationProtocol.JalmenexCloud ? node : null;

        private void ImportFromCloud()
        {
            // Each import creates a new view model that replaces the previous one.
            CloudImport = new CloudImportViewModel(_cloudProtocol, SelectedCloudNode);
            RaisePropertyChanged(nameof(CloudImport));
        }

        private void Open()
        {
            _openFileDialogService.Filter = ConfigurationFilter;
            if (!_openFileDialogService.ShowDialog()) return;
            try
            {
                // Only InvalidDataException is logged and shown as an error box; other exceptions
                // propagate.
                _configuratorManager.Open(_openFileDialogService.File.FullName);
            }
            catch (InvalidDataException e)
            {
                _loggingSys.Warn("Configuration not opened", e);
                _messageBoxService.Show(AppResources.OPCNet_UI_ConfigurationOpenError, AppResources.OPCNet_CaptionApplication, MessageButton.OK, MessageIcon.Error);
            }
        }

        /// <summary>
        /// Сохраняет в файл; без файла - в выбранный в диалоге.
        /// </summary>
        private void Save(string fileName)
        {
            if (fileName == null)
            {
                _saveFileDialogService.Filter = ConfigurationFilter;
                _saveFileDialogService.DefaultFileName = _configuratorManager.Configuration.Name;
                // A cancelled dialog saves nothing and leaves the title unchanged.
                if (!_saveFileDialogService.ShowDialog()) return;
                fileName = _saveFileDialogService.File.FullName;
            }
            _configuratorManager.Save(fileName);
            // The title is refreshed because it shows the file name.
            RaisePropertyChanged(nameof(Title));
        }

        /// <summary>
        /// Сервер запускается только с верной конфигурацией.
        /// </summary>
        private void Start()
        {
            // The cast holds because Start is enabled only outside runtime, when TreeArea is built
            // by ShowConfiguration.
            if (!((ConfigTreeAreaViewModel) TreeArea).Server[0].IsValid)
            {
                ShowNotification(AppResources.OPCNet_CaptionApplication, AppResources.OPCNet_UI_ConfigurationInvalid, false, null);
                return;
            }
            // Selection and collapse state are read before CloseAreas disposes the tree they come
            // from.
            var selected = SelectedIds();
            var collapsed = TreeArea.CollapsedElements;
            CloseAreas();
            _core.Start();
            // The runtime tree is set after the core starts, so IsRuntime is true when WorkingArea
            // is next read and a runtime working area is chosen.
            SetAreas(new RuntimeTreeAreaViewModel(_configuratorManager.Configuration, _core.Server, selected, collapsed));
        }

        private void Stop()
        {
            var selected = SelectedIds();
            var collapsed = TreeArea.CollapsedElements;
            // The core stops before ShowConfiguration, so IsRuntime is false when the working area
            // is recreated.
            _core.Stop();
            ShowConfiguration(selected, collapsed);
        }

        /// <summary>
        /// Null arguments leave nothing collapsed and let the tree select its server element.
        /// </summary>
        private void ShowConfiguration(Guid[] selected, System.Collections.Generic.IEnumerable<Guid> collapsed)
        {
            CloseAreas();
            SetAreas(new ConfigTreeAreaViewModel(_configuratorManager.Configuration, _undoManager, _copyPasteManager, _standartDevicesManager, selected, collapsed));
            RaisePropertyChanged(nameof(Title));
        }

        private Guid[] SelectedIds()
        {
            return TreeArea.SelectedElements.OfType<ITreeObjectViewModel>().Select(e => e.Id).ToArray();
        }

        /// <summary>
        /// The editing tree is IDisposable and detaches from the shared undo manager there; either
        /// kind of tree then gets Cleanup. Dropping the working area makes the next read of
        /// WorkingArea build one for the new tree.
        /// </summary>
        private void CloseAreas()
        {
            (TreeArea as IDisposable)?.Dispose();
            TreeArea?.Cleanup();
            _workingArea?.Dispose();
            _workingArea = null;
        }

        private void SetAreas(BaseTreeAreaViewModel treeArea)
        {
            TreeArea = treeArea;
            RaisePropertyChanged(nameof(TreeArea));
            // This notice makes the view read WorkingArea again, which creates it for the new mode
            // and selection.
            RaisePropertyChanged(nameof(WorkingArea));
            RaisePropertyChanged(nameof(IsRuntime));
        }

        /// <summary>
        /// Runs the action asynchronously on the captured context, or immediately when there was
        /// none.
        /// </summary>
        private void Post(Action action)
        {
            if (_context == null)
            {
                action();
            }
            else
            {
                _context.Post(_ => action(), null);
            }
        }
    }
}
