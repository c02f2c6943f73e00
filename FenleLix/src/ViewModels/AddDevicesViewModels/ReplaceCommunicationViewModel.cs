/*
 * Moves a device onto another channel among the communications whose title matches its protocol
 * name. Choosing a channel finds the communication that owns it and shows that communication's
 * replacement view. ReplaceCommand rebuilds the device's communication for that channel and checks
 * whether the device is online. If a password is needed, a popup opens, and its OK button stores
 * the session password and runs the replacement again. When that retry succeeds, a hash of the
 * password is saved as the device key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using Jalmenex.Common.Tools.Crypto;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;

namespace FenleLix.ViewModels.AddDevicesViewModels
{
  [POCOViewModel]
  public class ReplaceCommunicationViewModel : ISupportParentViewModel
  {
    private readonly Device _device;
    private readonly IEnumerable<ICommunication> _communications;
    private CommunicationChannel _selectedChannel;
    private ICommunication _selectedCommunication;

    /// <summary>
    /// Flattens the channels of every matching communication into one list.
    /// </summary>
    public IEnumerable<CommunicationChannel> Channels => _communications.SelectMany(com => com.Channels);

    public virtual CommunicationChannel SelectedChannel
    {
      get { return _selectedChannel; }
      set
      {
        // Channels are compared by Title, so choosing another channel with the same title does
        // nothing; value.Title is read, so value must not be null.
        if (_selectedChannel?.Title == value.Title)
        {
          return;
        }

        _selectedChannel = value;
        // If several communications contain the channel, the first one in order is used.
        _selectedCommunication = _communications.First(com => com.Channels.Contains(_selectedChannel));
        CommunicationView = _selectedCommunication.ReplaceCommunicationView;
        this.RaisePropertyChanged(vm => vm.SelectedChannel);
      }
    }

    public ICommand ReplaceCommand { get; }

    public virtual ContentControl CommunicationView { get; set; }

    public object ParentViewModel { get; set; }
    
    public ReplaceCommunicationViewModel(Device device, IEnumerable<ICommunication> communications, object parentVm)
    {
      if (device == null || communications == null || parentVm == null)
      {
        throw new ArgumentNullException();
      }
      _device = device;
      // Where is lazy, so this filter runs again every time _communications is enumerated; an
      // empty result throws below.
      _communications = communications.Where(com => com.Title == device.DeviceCommunication.ProtocolName);
      if (!_communications.Any())
      {
		    throw new InvalidOperationException();
      }
      ReplaceCommand = new AsyncCommand(ReplaceCommunication);
      ParentViewModel = parentVm;
      // Assigning through the property also sets _selectedCommunication and CommunicationView, so
      // this must come after _communications is set.
      SelectedChannel = Channels.First();
      // OK stays disabled until a non-blank password is entered.
      PopupOkCommand = new DelegateCommand(UnlockDevice, () => !string.IsNullOrWhiteSpace(DevicePassword), true);
      // Cancel only hides the popup; the device keeps the communication already swapped in.
      PopupCancelCommand = new DelegateCommand(() => IsPasswordPopupOpen = false);
    }

    /// <summary>
    /// True only when the device was found online on the new channel.
    /// </summary>
    private async Task<bool> ReplaceCommunication()
    {
      try
      {
        var newCommunication = _selectedCommunication.UpdateCommunication(_device.DeviceCommunication, SelectedChannel);
        // The device gets the new communication before the online check, and keeps it whatever the
        // result.
        _device.DeviceCommunication = newCommunication;
        var status = await _device.DeviceCommunication.CheckIsOnline();
        // Set from this status only; the else branch below clears it again.
        _device.IsDeviceConflict = status == DeviceOnlineStatus.Conflict;
        if (status == DeviceOnlineStatus.Online)
        {
          await _device.CheckParameterValuesForDifference();
          _device.IsDeviceOnline = true;
          this.GetService<ICurrentWindowService>().Close();
          return true;
        }
        else if (status == DeviceOnlineStatus.DevicePasswordNeeded)
        {
          // The window stays open and false is returned; the popup's OK retries the whole
          // replacement.
          IsPasswordPopupOpen = true;
        }
        else
        {
          // Any other status marks the device offline without conflict and closes the window.
          _device.IsDeviceOnline = false;
          _device.IsDeviceConflict = false;
          this.GetService<ICurrentWindowService>().Close();
        }
      }
      catch (Exception)
      {
	      // Any exception shows a notification through the parent view model's service and falls
	      // through to return false.
	      DevexpressNotificationHelpers.CreateCustomJalmenexNotification(ParentViewModel.GetService<INotificationService>(), 
          Resources.ParametersNotChanged, Resources.ParametersNotChangedNotification, false).ShowAsync();
      }
      return false;
    }

    public virtual bool IsPasswordPopupOpen { get; set; }

    private async void UnlockDevice()
    {
      try
      {
        IsPasswordPopupOpen = false;
        // Set before the retry so the repeated online check uses this password.
        _device.DeviceCommunication.GetService<IPasswordService>().CurrentSessionPassword = DevicePassword;
        // The hash is stored as the key only when the repeated check found the device online
        // with this password.
        if (await ReplaceCommunication())
        {
          byte[] hashPasswordInBytes = new CryptoService().GenerateHash(DevicePassword);
          _device.Key = hashPasswordInBytes;
        }
      }
      catch (Exception e)
      {
        JalmenexLogging.LogErrorException(typeof(ReplaceCommunicationViewModel), nameof(UnlockDevice), "", e, "");
        DevexpressNotificationHelpers.CreateCustomJalmenexNotification(ParentViewModel.GetService<INotificationService>(), 
          Resources.ParametersNotChanged, Resources.ParametersNotChangedNotification, false).ShowAsync();
      }
    }

    public virtual string DevicePassword { get; set; }

    public ICommand PopupOkCommand { get; }

    public ICommand PopupCancelCommand { get; }
  }
}
