using System.Windows;

namespace FenleLix.Views
{
    /// <summary>
    /// Окно "О программе": название и версия.
    /// </summary>
    public partial class AboutBoxWindow : Window
    {
        public AboutBoxWindow()
        {
            InitializeComponent();
        }
    }
}
