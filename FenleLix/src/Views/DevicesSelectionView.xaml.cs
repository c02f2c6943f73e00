/*
 * Code-behind of the view that lists found devices; it forwards every grid selection change to the
 * view model's grid selection command.
 */
using System.Windows.Controls;
using FenleLix.ViewModels.AddDevicesViewModels;

namespace FenleLix.Views
{
    /// <summary>
    /// Найденные устройства (DataContext - DevicesSelectionViewModel).
    /// </summary>
    public partial class DevicesSelectionView : UserControl
    {
        public DevicesSelectionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Nothing happens when the DataContext is not a DevicesSelectionViewModel.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as DevicesSelectionViewModel)?.GridViewModel.DataGridSelectionChangedCommand.Execute(null);
        }
    }
}
