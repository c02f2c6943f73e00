/*
 * Lets the user choose where firmware comes from, a file or the content service's firmware set,
 * and then signals completion. Which of the two services are non-null decides which sources are
 * possible, and the file source starts selected whenever it is possible. SelectFirmwareCommand
 * branches on IsFromFile. The file branch opens a file dialog, checks the extension and stores the
 * full path on the file service. The content branch shows a dialog with the content selection
 * page, and its Apply command completes the operation. OperationCompleted is raised only after a
 * choice has been stored in one of the services.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.Services.FirmwareServices;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Properties;

namespace FenleLix.ViewModels.UpdateFirmwareViewModels
{
    //Выбор между обновлением из файла и из набора прошивок
    [POCOViewModel]
    public class FirmwareSelectionViewModel : BaseFirmwaveContentViewModel, ISupportParentViewModel
    {
        private readonly IFirmwareFileUpdate _fileService;
        private readonly IFirmwareContentUpdate _contentService;

        public ICommand SelectFirmwareCommand { get; }
        #region Services
        public object ParentViewModel { get; set; }

        private IServiceContainer _serviceContainer;
        public IServiceContainer ServiceContainer => _serviceContainer ?? (_serviceContainer = new ServiceContainer(this));

        public virtual IOpenFileDialogService OpenFileDialogService => ServiceContainer.GetService<IOpenFileDialogService>(ServiceSearchMode.PreferLocal);
        public virtual INotificationService NotificationService => ServiceContainer.GetService<INotificationService>(ServiceSearchMode.PreferLocal);
        public virtual IDialogService DialogService => ServiceContainer.GetService<IDialogService>(ServiceSearchMode.PreferParents);
        #endregion

        public bool IsFromFile { get; set; }
        public bool IsFromContent { get; set; }

        public bool IsFileSelectionPossible { get; }
        public bool IsContentSelectionPossible { get; }

        public FirmwareSelectionViewModel(object parentVm, IFirmwareFileUpdate fileService, IFirmwareContentUpdate contentService)
        {
            _fileService = fileService;
            _contentService = contentService;
            ParentViewModel = parentVm;

            IsFileSelectionPossible = fileService != null;
            IsContentSelectionPossible = contentService != null;

            // IsFromContent starts as the opposite of IsFromFile, so exactly one source is
            // selected when the page opens.
            IsFromFile = IsFileSelectionPossible;
            IsFromContent = !IsFromFile;

            SelectFirmwareCommand = new DelegateCommand(SelectFirmware);
        }
        #region commands realisation
        private void SelectFirmware()
        {
            // If bindings set both flags to true, the file source wins.
            if (IsFromFile)
            {
                SelectFirmwareFromFile();
                return;
            }

            SelectFirmwareFromContent();
        }

        private void SelectFirmwareFromContent()
        {
            var vm = ViewModelSource.Create(() => new FirmwareContentSelectionViewModel(_contentService));
            // Apply can run only once the content service has a selected firmware; the third
            // argument ties re-evaluation of that check to the WPF CommandManager.
            var applyCommand = new DelegateCommand(ContentFirmwareSelected, () => _contentService.SelectedFirmware != null, true);

            // Apply is the default button and Cancel the cancel button; Cancel carries no command,
            // so closing that way raises no OperationCompleted.
            DialogService.ShowDialog(new[]
            {
                new UICommand(Guid.NewGuid(), FenleLix.Localization.Properties.Resources.Apply, applyCommand, true, false, null),
                new UICommand(Guid.NewGuid(), FenleLix.Localization.Properties.Resources.Cancel, null, true, true, null)
            }, Properties.MainResources.UploadFirmwareFullTitle, vm);
        }

        private void ContentFirmwareSelected()
        {
            OnOperationCompleted();
        }

        private void SelectFirmwareFromFile()
        {
            // The filter comes from the file service and has to be set before the dialog is shown.
            OpenFileDialogService.Filter = _fileService.FileFormatFilter;
            // Returns without doing anything when the dialog is dismissed without a file.
            if (!OpenFileDialogService.ShowDialog()) return;

            // Case-insensitive compare against the extension including its dot, for example
            // ".bin"; the filter alone does not stop another file being typed in.
            if (_fileService.AllowedFileFormats.All(form => !string.Equals(form, Path.GetExtension(OpenFileDialogService.File.Name), StringComparison.OrdinalIgnoreCase)))
            {
                // The notification is not awaited; the method returns at once and no path is
                // stored.
                NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.UpdateFirmwareOpenErrorTitle, MainResources.OpenFileWrongExtensionTxt, false)).ShowAsync();
                return;
            }

            // Builds the full path from the chosen file's folder and name before completion is
            // signalled.
            _fileService.FilePath = Path.Combine(OpenFileDialogService.File.DirectoryName,OpenFileDialogService.File.Name);
            OnOperationCompleted();
        }
        #endregion
    }
}
