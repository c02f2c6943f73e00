using System.Windows.Controls;

namespace CommonMxCommunication.Views
{
    /// <summary>
    /// IP address of the MX device to find or to move to; its DataContext is the communication's settings view
    /// model.
    /// </summary>
    public partial class FindView : UserControl
    {
        public FindView()
        {
            InitializeComponent();
        }
    }
}
