/*
 * Code-behind of the main window that only loads its XAML layout.
 */
using System.Windows;

namespace OPCNet.View
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
