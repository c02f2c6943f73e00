/*
 * Dialog model that lists the devices of a cloud account and imports the chosen one into a node.
 * Devices are loaded at construction. When the protocol raises NeedUserAuth, a messenger request
 * asks for credentials, and an answer authenticates and loads again. Close detaches from the
 * protocol and hides the dialog.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using OPCNet.Communication;
using OPCNet.Communication.JalmenexCloud;
using OPCNet.Communication.JalmenexCloud.Model;
using OPCNet.ViewModel.TreeElements;

namespace OPCNet.ViewModel
{
    /// <summary>
    /// Импорт устройства облака в узел облака: устройства учётной записи (вход спрашивается сообщением
    /// "GetJalmenexCloudAuth", как при опросе) и выбранное - в узел, с его группами и тегами.
    /// </summary>
    public class CloudImportViewModel : ViewModelBase
    {
        private readonly IJalmenexCloudCommunicationProtocol _protocol;
        private readonly NodeElementViewModel _node;

        public CloudImportViewModel(IJalmenexCloudCommunicationProtocol protocol, NodeElementViewModel node)
        {
            _protocol = protocol;
            _node = node;
            _protocol.NeedUserAuth += NeedUserAuth;
            // The import command is enabled only while a device is selected.
            ImportCommand = new RelayCommand(Import, () => SelectedDevice != null);
            CloseCommand = new RelayCommand(Close);
            Load();
        }

        public List<CloudGroup> Devices { get; private set; } = new List<CloudGroup>();

        public CloudGroup SelectedDevice { get; set; }

        public bool IsVisible { get; private set; } = true;

        public ICommand ImportCommand { get; }

        public ICommand CloseCommand { get; }

        private void Load()
        {
            try
            {
                Devices = _protocol.GetDevices().ToList();
                RaisePropertyChanged(nameof(Devices));
            }
            catch (CommunicationException)
            {
                // Без входа устройств нет: их загрузит ответ на запрос входа.
            }
        }

        private void NeedUserAuth(object sender, System.EventArgs e)
        {
            // The reply arrives through the callback of the notification message; null means no
            // credentials were given, and nothing happens.
            Messenger.Default.Send(new NotificationMessageAction<UserAuthParam>("GetJalmenexCloudAuth", auth =>
            {
                if (auth == null) return;
                _protocol.Authentication(auth.Login, auth.Pasword);
                // Loads again after signing in; a further CommunicationException is again
                // swallowed by Load.
                Load();
            }));
        }

        private void Import()
        {
            // Imports the selected device with its groups and tags, then closes the dialog.
            _node.AddChildFromJalmenexCloud(SelectedDevice);
            Close();
        }

        private void Close()
        {
            // Unsubscribing stops this dialog from asking for sign-in after it closes.
            _protocol.NeedUserAuth -= NeedUserAuth;
            IsVisible = false;
            RaisePropertyChanged(nameof(IsVisible));
        }
    }
}
