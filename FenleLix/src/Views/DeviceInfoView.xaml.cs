using System.Windows;

namespace FenleLix.Views
{
    /// <summary>
    /// Окно информации об устройстве (DataContext - DeviceInfoViewModel).
    /// </summary>
    public partial class DeviceInfoView : Window
    {
        public DeviceInfoView()
        {
            InitializeComponent();
        }
    }
}
