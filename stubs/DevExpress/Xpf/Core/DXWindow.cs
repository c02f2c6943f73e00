// Stand-in for the DevExpress MVVM/XAML surface used by the parts: the window class the views derive from.
using System.Windows;

namespace DevExpress.Xpf.Core
{
    public class DXWindow : Window
    {
    }
}
