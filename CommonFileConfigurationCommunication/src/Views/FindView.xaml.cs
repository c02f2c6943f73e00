using System.Windows.Controls;

namespace CommonFileConfigurationCommunication.Views
{
    /// <summary>
    /// Address and line settings of the device to find; its DataContext is a CommonProtocolViewModel.
    /// </summary>
    public partial class FindView : UserControl
    {
        public FindView()
        {
            InitializeComponent();
        }
    }
}
