// Stand-in for the DevExpress MVVM/XAML surface used by the parts: the password editor of the views.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DevExpress.Xpf.Editors
{
    /// <summary>
    /// A WPF PasswordBox whose Password can be bound (two-way by default); focusing the editor
    /// focuses the box.
    /// </summary>
    public class PasswordBoxEdit : ContentControl
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register(nameof(Password), typeof(string),
            typeof(PasswordBoxEdit), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnPasswordChanged));

        private readonly PasswordBox _box = new PasswordBox();

        public PasswordBoxEdit()
        {
            IsTabStop = false;
            Content = _box;
            _box.PasswordChanged += (sender, args) => Password = _box.Password;
        }

        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this)
            {
                _box.Focus();
            }
        }

        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = ((PasswordBoxEdit)d)._box;
            var password = (string)e.NewValue ?? string.Empty;
            if (box.Password != password)
            {
                box.Password = password;
            }
        }
    }
}
