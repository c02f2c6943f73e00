/*
 * Window code-behind that gives each new data context supporting services a notification service,
 * and passes the time editor's focus changes on to the view model's commands.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using FenleLix.Service;
using System.Windows;
using System.Windows.Controls;

namespace FenleLix.AdditionalControls.TimeSync
{
    public partial class TimeSyncView : DXWindow
    {
        public TimeSyncView()
        {
            InitializeComponent();
            // The view model that takes this window shows its notices through this service.
            DataContextChanged += (sender, e) => (e.NewValue as ISupportServices)?.ServiceContainer.RegisterService(new NotificationService());
        }

        /// <summary>
        /// Does nothing unless the data context is a TimeSyncViewModel, and the command is run with
        /// no parameter.
        /// </summary>
        private void OnTimeEditGotFocus(object sender, RoutedEventArgs e)
        {
            (DataContext as TimeSyncViewModel)?.TimeEditGotFocusCommand.Execute(null);
        }

        private void OnTimeEditLostFocus(object sender, RoutedEventArgs e)
        {
            (DataContext as TimeSyncViewModel)?.TimeEditLostFocusCommand.Execute(null);
        }
    }
}
