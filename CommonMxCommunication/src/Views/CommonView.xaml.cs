using System.Windows.Controls;

namespace CommonMxCommunication.Views
{
    /// <summary>
    /// Port and unit identifier of MX devices; its DataContext is the communication's settings view model.
    /// </summary>
    public partial class CommonView : UserControl
    {
        public CommonView()
        {
            InitializeComponent();
        }
    }
}
