using System.Windows;
using System.Windows.Controls;
using FenleLix.ViewModels.AddDevicesViewModels;

namespace FenleLix.Views
{
    /// <summary>
    /// Диалог добавления устройств (DataContext - AddDeviceMainViewModel).
    /// </summary>
    public partial class AddDevicesView : UserControl
    {
        public AddDevicesView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view goes when its dialog closes: a search still running is cancelled.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            (DataContext as AddDeviceMainViewModel)?.ClosingCommand.Execute(null);
        }
    }
}
