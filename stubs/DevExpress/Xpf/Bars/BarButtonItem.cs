// Stand-in for the DevExpress MVVM/XAML surface used by the parts: a toolbar button; its key gesture runs its command in the window.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace DevExpress.Xpf.Bars
{
    public class BarButtonItem : Button
    {
        public BarButtonItem()
        {
            Loaded += (s, e) =>
            {
                var window = Window.GetWindow(this);
                if (KeyGesture == null || window == null)
                {
                    return;
                }
                // The key runs whatever command the button has at the time.
                var keyBinding = new KeyBinding { Gesture = KeyGesture };
                BindingOperations.SetBinding(keyBinding, InputBinding.CommandProperty, new Binding(nameof(Command)) { Source = this });
                window.InputBindings.Add(keyBinding);
            };
        }

        public KeyGesture KeyGesture { get; set; }
    }
}
