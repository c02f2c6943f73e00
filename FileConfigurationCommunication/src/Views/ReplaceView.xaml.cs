using System.Windows.Controls;

namespace FileConfigurationCommunication.Views
{
    /// <summary>
    /// Логика взаимодействия для ReplaceView.xaml
    /// </summary>
    public partial class ReplaceView : UserControl
    {
        /// <summary>
        /// Connection-settings view shown when a device's communication is replaced; its
        /// DataContext is set by the owner.
        /// </summary>
        public ReplaceView()
        {
            InitializeComponent();
        }
    }
}
