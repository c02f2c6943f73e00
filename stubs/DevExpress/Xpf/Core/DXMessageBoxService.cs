// Stand-in for the DevExpress MVVM/XAML surface used by the parts: the message box service, a WPF message box over the main window.
using System.Windows;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.Core
{
    public class DXMessageBoxService : IMessageBoxService
    {
        public MessageResult Show(string messageBoxText, string caption, MessageButton button = MessageButton.OK,
            MessageIcon icon = MessageIcon.None, MessageResult defaultResult = MessageResult.None)
        {
            var result = MessageBox.Show(Application.Current.MainWindow, messageBoxText, caption, ToButton(button), ToImage(icon), ToResult(defaultResult));
            switch (result)
            {
                case MessageBoxResult.OK:
                    return MessageResult.OK;
                case MessageBoxResult.Yes:
                    return MessageResult.Yes;
                case MessageBoxResult.No:
                    return MessageResult.No;
                case MessageBoxResult.Cancel:
                    return MessageResult.Cancel;
                default:
                    return MessageResult.None;
            }
        }

        private static MessageBoxButton ToButton(MessageButton button)
        {
            // MessageButton.OKCancel shows only an OK button in this stub, while DevExpress shows
            // OK and Cancel.
            return button == MessageButton.YesNo ? MessageBoxButton.YesNo
                : button == MessageButton.YesNoCancel ? MessageBoxButton.YesNoCancel
                : MessageBoxButton.OK;
        }

        private static MessageBoxImage ToImage(MessageIcon icon)
        {
            // Warning and Information icons are dropped here, while DevExpress shows them.
            return icon == MessageIcon.Error ? MessageBoxImage.Error
                : icon == MessageIcon.Question ? MessageBoxImage.Question
                : MessageBoxImage.None;
        }

        private static MessageBoxResult ToResult(MessageResult result)
        {
            return result == MessageResult.OK ? MessageBoxResult.OK
                : result == MessageResult.Yes ? MessageBoxResult.Yes
                : result == MessageResult.No ? MessageBoxResult.No
                : result == MessageResult.Cancel ? MessageBoxResult.Cancel
                : MessageBoxResult.None;
        }
    }
}
