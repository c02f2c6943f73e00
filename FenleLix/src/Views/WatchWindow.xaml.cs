using System.Windows;

namespace FenleLix.Views
{
    /// <summary>
    /// Окно просмотра: показывает представление, которое даёт модуль просмотра.
    /// </summary>
    public partial class WatchWindow : Window
    {
        public WatchWindow(object watchView)
        {
            InitializeComponent();
            Content = watchView;
        }
    }
}
