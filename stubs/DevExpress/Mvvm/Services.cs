// Stand-in for the DevExpress MVVM/XAML surface used by the parts: service interfaces, dialog commands and results.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DevExpress.Mvvm
{
    public enum MessageButton
    {
        OK,
        YesNo,
        YesNoCancel
    }

    public enum MessageIcon
    {
        None,
        Error,
        Question
    }

    public enum MessageResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No
    }

    public enum NotificationResult
    {
        Activated,
        UserCanceled,
        TimedOut,
        ApplicationHidden,
        Dropped
    }

    public interface IMessageBoxService
    {
        MessageResult Show(string messageBoxText, string caption, MessageButton button = MessageButton.OK,
            MessageIcon icon = MessageIcon.None, MessageResult defaultResult = MessageResult.None);
    }

    public interface INotification
    {
        Task<NotificationResult> ShowAsync();
    }

    public interface INotificationService
    {
        /// <summary>
        /// Makes a notification whose content is shown from the given view model.
        /// </summary>
        INotification CreateCustomNotification(object viewModel);
    }

    public interface IOpenFileDialogService
    {
        string Filter { get; set; }

        /// <summary>
        /// The file chosen by the last ShowDialog that returned true.
        /// </summary>
        FileInfo File { get; }

        bool ShowDialog();
    }

    public interface ISaveFileDialogService
    {
        string DefaultFileName { get; set; }

        string Filter { get; set; }

        FileInfo File { get; }

        bool ShowDialog();
    }

    public interface IFolderBrowserDialogService
    {
        string ResultPath { get; }

        bool ShowDialog();
    }

    public interface IDialogService
    {
        /// <summary>
        /// Shows the view of viewModel in a modal dialog with a button per command; returns the
        /// command the dialog was closed with, or null.
        /// </summary>
        UICommand ShowDialog(IEnumerable<UICommand> dialogCommands, string title, object viewModel);
    }

    public interface ICurrentWindowService
    {
        void Close();
    }

    /// <summary>
    /// A button of a dialog shown by IDialogService.
    /// </summary>
    public class UICommand
    {
        public UICommand(object id, object caption, ICommand command, bool isDefault, bool isCancel, object tag)
        {
            Id = id;
            Caption = caption;
            Command = command;
            IsDefault = isDefault;
            IsCancel = isCancel;
            Tag = tag;
        }

        public object Id { get; }

        public object Caption { get; }

        public ICommand Command { get; }

        public bool IsDefault { get; }

        public bool IsCancel { get; }

        public object Tag { get; }
    }
}
