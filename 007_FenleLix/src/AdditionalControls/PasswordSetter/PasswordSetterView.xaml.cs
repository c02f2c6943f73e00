using System.Windows;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;

namespace FenleLix.AdditionalControls.PasswordSetter
{
    public partial class PasswordSetterView
    {
        public PasswordSetterView()
        {
            InitializeComponent();
        }

        private void PasswordSetterView_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Focuses the old-password box when the dialog shows it; otherwise focus goes straight
            // to the new-password box.
            if (OldPasswordBox.Visibility == Visibility.Visible)
            {
                OldPasswordBox.Focus();
            }
            else
            {
                NewPasswordBox.Focus();
            }
        }
    }
}
