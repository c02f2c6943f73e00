/*
 * Presents a device's communication parameters and protocol details and saves them to a file the
 * user picks. The constructor reads everything from the device's IProtocolInfoService up front: a
 * table built from parameters that carry communication data, and name/value pairs.
 * SaveCommunications serializes these into the path chosen in a save dialog and reports any
 * failure through the notification service.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using Jalmenex.Common.Tools.Extensions;
using FenleLix.Classes;
using FenleLix.Properties;

namespace FenleLix.ViewModels
{
    [POCOViewModel]
    public class DeviceCommunicationViewModel
    {
        private readonly List<Tuple<string,string>> _deviceProtocolInformation;
        private IServiceContainer _serviceContainer;

        public IServiceContainer ServiceContainer
        {
            // Created lazily on first access and then reused.
            get { return _serviceContainer ?? (_serviceContainer = new ServiceContainer(this)); }
        }

        /// <summary>
        /// Resolved from the container on every access instead of being cached.
        /// </summary>
        public virtual ISaveFileDialogService SaveFileDialogService => ServiceContainer.GetService<ISaveFileDialogService>();

        public INotificationService NotificationService { get; private set; }
        
        public string DeviceName { get; }

        public DataTable ParamatersCommunications { get; }

        public IReadOnlyList<Tuple<string, string>> DeviceProtocolInformation => _deviceProtocolInformation;

        /// <summary>
        /// Dialog setup, the dialog itself, serialization and writing all sit in one try. Any
        /// exception from them, including a cancelled or failed write, only shows the file-save
        /// error notification.
        /// </summary>
        public void SaveCommunications()
        {
            try
            {
                var serializer = new DeviceCommunicationSerializer(DeviceName, DeviceProtocolInformation, ParamatersCommunications);
                // Characters invalid in a file name, the colon among them, are replaced, so a
                // device name containing one does not give a bad default file name.
                var charList = Path.GetInvalidFileNameChars().ToList();
                charList.Add(':');
                SaveFileDialogService.DefaultFileName = $"{MainResources.DeviceCommunicationDefaultFileName} {DeviceName.ReplaceAll(charList.ToArray(), " ")}";
                SaveFileDialogService.Filter = serializer.Filter;
                if (SaveFileDialogService.ShowDialog())
                {
                    // The target path is rebuilt from the chosen file's directory and name. Bytes
                    // are written only when the dialog returns true.
                    File.WriteAllBytes(Path.Combine(SaveFileDialogService.File.DirectoryName, SaveFileDialogService.File.Name), serializer.Serialize());
                }
            }
            catch (Exception)
            {
                NotificationService.CreateCustomNotification(new NotificationViewModel(MainResources.ApplicationUnknownError, MainResources.NotificationFileSaveError, false)).ShowAsync();
            }
        }

        public DeviceCommunicationViewModel(Device device, INotificationService notificationService)
        {
            NotificationService = notificationService;
            // Without a protocol info service the view model cannot be built, so construction
            // fails with ArgumentException.
            var protocolService = device.DeviceCommunication.GetService<IProtocolInfoService>();
            if (protocolService == null)
            {
                throw new ArgumentException("protocolService");
            }

            // Only parameters with communication parameters go into the table.
            ParamatersCommunications = protocolService.CreateCommunicationTable(device.AllDeviceParameters.Where(par => par.CommunicationParameters != null));
            // Appends the communication's additional info to the device name. The result also
            // seeds the default file name.
            DeviceName = $"{device.DeviceName} {device.DeviceCommunication.AdditionalInfo}";
            _deviceProtocolInformation = new List<Tuple<string, string>>();
            // Device parameters marked with a CommunicationOption come first as name/value pairs,
            // followed by the service's own protocol information. A parameter with a null Value
            // would throw here.
            _deviceProtocolInformation.AddRange(device.AllDeviceParameters.Where(par => par.Options.OfType<CommunicationOption>().Any()).Select(par => new Tuple<string, string>(par.Name,par.Value.ToString())));
            _deviceProtocolInformation.AddRange(protocolService.ProtocolInformation);
        }
    }
}
