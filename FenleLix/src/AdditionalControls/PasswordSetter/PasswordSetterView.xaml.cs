/*
 * Code-behind for the password dialog. A view model set as its data context gets a notification
 * service. On load, focus goes to the old-password box when it is shown, or else to the
 * new-password box.
 */
using System.Windows;
using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using FenleLix.Service;

namespace FenleLix.AdditionalControls.PasswordSetter
{
    public partial class PasswordSetterView
    {
        public PasswordSetterView()
        {
            InitializeComponent();
            // The view model given to this window shows its notices through this service.
            DataContextChanged += (sender, e) => (e.NewValue as ISupportServices)?.ServiceContainer.RegisterService(new NotificationService());
        }

        private void PasswordSetterView_OnLoaded(object sender, RoutedEventArgs e)
        {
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
