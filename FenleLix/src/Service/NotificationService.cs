/*
 * Shows notifications as small topmost tool windows that do not take focus, placed at the bottom
 * right of the working area. Each INotification builds its window on the UI thread. It returns a
 * task completed by whichever comes first: a left click, the six-second timer or the window being
 * closed.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DevExpress.Mvvm;

namespace FenleLix.Service
{
    /// <summary>
    /// Уведомления: небольшое окно в правом нижнем углу экрана с представлением модели уведомления.
    /// A click on it activates it; it is dropped after a few seconds.
    /// </summary>
    public class NotificationService : INotificationService
    {
        private static readonly TimeSpan Duration = TimeSpan.FromSeconds(6);

        public INotification CreateCustomNotification(object viewModel)
        {
            return new Notification(viewModel);
        }

        private sealed class Notification : INotification
        {
            private readonly object _viewModel;

            public Notification(object viewModel)
            {
                _viewModel = viewModel;
            }

            public Task<NotificationResult> ShowAsync()
            {
                // Dispatcher.Invoke runs Show on the UI thread and hands back its task, so callers
                // on any thread can await the outcome.
                return Application.Current.Dispatcher.Invoke(Show);
            }

            private Task<NotificationResult> Show()
            {
                // Every handler uses TrySetResult, so the first outcome wins and later ones are
                // ignored.
                var completion = new TaskCompletionSource<NotificationResult>();
                var window = new Window
                {
                    Content = new ContentControl { Content = _viewModel },
                    WindowStyle = WindowStyle.ToolWindow,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ShowActivated = false,
                    ShowInTaskbar = false,
                    Topmost = true
                };
                var timer = new DispatcherTimer { Interval = Duration };
                timer.Tick += (sender, args) =>
                {
                    completion.TrySetResult(NotificationResult.TimedOut);
                    window.Close();
                };
                window.MouseLeftButtonUp += (sender, args) =>
                {
                    completion.TrySetResult(NotificationResult.Activated);
                    window.Close();
                };
                // Closed also runs after a timeout or a click. It stops the timer and reports
                // UserCanceled only when neither of those set a result first.
                window.Closed += (sender, args) =>
                {
                    timer.Stop();
                    completion.TrySetResult(NotificationResult.UserCanceled);
                };
                // The position is set on Loaded because ActualWidth and ActualHeight are known
                // only after layout.
                window.Loaded += (sender, args) =>
                {
                    var area = SystemParameters.WorkArea;
                    window.Left = area.Right - window.ActualWidth;
                    window.Top = area.Bottom - window.ActualHeight;
                };
                window.Show();
                // The timer starts after Show, so the six seconds count from when the window
                // appears.
                timer.Start();
                return completion.Task;
            }
        }
    }
}
