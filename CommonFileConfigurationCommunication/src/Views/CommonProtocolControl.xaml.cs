using System.Windows.Controls;

namespace CommonFileConfigurationCommunication.Views
{
    /// <summary>
    /// The configurations to choose from and the line settings; its DataContext is a
    /// CommonProtocolViewModel.
    /// </summary>
    public partial class CommonProtocolControl : UserControl
    {
        public CommonProtocolControl()
        {
            InitializeComponent();
        }
    }
}
