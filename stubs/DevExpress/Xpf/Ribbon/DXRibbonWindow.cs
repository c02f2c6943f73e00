// Stand-in for the DevExpress MVVM/XAML surface used by the parts: the ribbon namespace that the menu button view model imports.
using DevExpress.Xpf.Core;

namespace DevExpress.Xpf.Ribbon
{
    public class DXRibbonWindow : DXWindow
    {
    }
}
