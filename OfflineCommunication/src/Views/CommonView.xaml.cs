using System.Windows.Controls;

namespace OfflineCommunication.Views
{
	/// <summary>
	///     Interaction logic for CommonView.xaml
	/// </summary>
	public partial class CommonView : UserControl
	{
		/// <summary>
		/// The view has no logic of its own; its DataContext is set to the shared offline view
		/// model by the code that creates it.
		/// </summary>
		public CommonView()
		{
			InitializeComponent();
		}
	}
}
