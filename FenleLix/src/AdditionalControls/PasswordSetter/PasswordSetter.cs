/*
 * Builds the toolbar button that opens the password dialog. The button starts disabled, with a
 * command that can never run. Each device selection message swaps in a new command bound to that
 * message's devices. The new command opens a modal PasswordSetterView for those devices. It can
 * run only when the selection is not empty and every selected device is unlocked and offers a
 * password service. The default messenger holds this object as the recipient of the selection
 * messages.
 */
using System.Linq;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using FenleLix.Messages;
using FenleLix.Properties;
using FenleLix.ViewModels;
using UIThemes;

namespace FenleLix.AdditionalControls.PasswordSetter
{
    /// <summary>
    /// Кнопка смены пароля
    /// </summary>
    public class PasswordSetter
    {
        private readonly MenuButtonViewModel _toolbarSetPasswordButton;
        public MenuButtonViewModel ToolbarSetPasswordButton { get { return _toolbarSetPasswordButton; } }

        public PasswordSetter()
        {
            _toolbarSetPasswordButton = ViewModelSource.Create(() => new MenuButtonViewModel
            {
                Command = new DelegateCommand(null, () => false, true),
                Title = MainResources.PasswordSetTxt,
                Tooltip = string.Format("{0} \n{1}", MainResources.PasswordSetTxt, MainResources.PasswordSetTooltip),
                EnabledTooltip = string.Format("{0} \n{1}", MainResources.PasswordSetTxt, MainResources.PasswordSetTooltip),
                DisabledTooltip = MainResources.SelectDeviceTxt,
                SmallImageBitmap = Icons16Pixel.PasswordEditBackground,
                LargeImageBitmap = Icons32Pixel.PasswordEditBackground,
                IsVisible = true,
                IsEnabled = false
            });
            Messenger.Default.Register<DeviceSelectionChangedMessage>(this, OnDeviceSelectionChanged);
        }

        private void OnDeviceSelectionChanged(DeviceSelectionChangedMessage message)
        {
            // The lambdas capture this message, so the dialog always works on the selection sent
            // most recently.
            _toolbarSetPasswordButton.Command = new DelegateCommand(() =>
            {
                var passwordSetterView = new PasswordSetterView();
                // Only the underlying devices are passed on, together with the window the view
                // model works against.
                var passwordSetterViewModel = new PasswordSetterViewModel(message.Devices.Select(dev => dev.Device).ToList(), passwordSetterView);
                passwordSetterView.DataContext = passwordSetterViewModel;
                passwordSetterView.ShowDialog();
            },
            () =>
            {
                // All on an empty sequence returns true, so without this check an empty selection
                // would enable the button.
                if (!message.Devices.Any())
                {
                    return false;
                }
                return message.Devices.All(dev => dev.IsLocked == false && dev.Device.DeviceCommunication.GetService<IPasswordService>() != null);
            },
            true);
        }
    }
}
