/*
 * Holds the header, message and positive flag for a custom notification, all set once in the
 * constructor. The extension method builds one and passes it to the notification service's
 * custom-notification factory.
 */
#region Usings

using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;

#endregion

namespace FenleLix.ViewModels
{
    /// <summary>
    /// Notification view-model.
    /// </summary>
    public class NotificationViewModel
    {
        private readonly bool _isPositive;
        public bool IsPositive => _isPositive;

        /// <summary>
        /// isPositive defaults to true; the error paths in these view-models pass false.
        /// </summary>
        public NotificationViewModel(string header, string message, bool isPositive = true)
        {
            Message = message;
            Header = header;
            _isPositive = isPositive;
        }

        public string Message
        {
            get;
            private set;
        }

        public string Header
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Класс-помощник с расширениями для создания уведомлений Методами.
    /// </summary>
    public static class DevexpressNotificationHelpers
    {
        public static INotification CreateCustomJalmenexNotification(this INotificationService service, string header, string message, bool isPositive = true)
        {
            return service.CreateCustomNotification(new NotificationViewModel( header,message,isPositive));
        }
    }
}
