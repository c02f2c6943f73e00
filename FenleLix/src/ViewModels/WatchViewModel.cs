/*
 * Puts device parameters on a watch display and keeps one WatchCommunication per device id.
 * AddParameter and AddParameters create that object the first time a device appears. They label
 * each parameter with the device name plus a description and hand the resulting Watchables to the
 * injected watch. RemoveDeviceParameters drops the device's communication and removes all of its
 * parameter ids from the watch. Clear empties the watch but keeps the dictionary.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm.POCO;
using FenleLix.Classes;
using FenleLix.Factories;
using WatchCommonAccessLibrary;
using Device = Configurer.CommonObjects.ProjectClasses.Device;
using IWatch = WatchCommonAccessLibrary.IWatch;
using IWatchable = WatchCommonAccessLibrary.IWatchable;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;

#endregion

namespace FenleLix.ViewModels
{
    /// <summary>
    /// Watch view-model.
    /// </summary>
    [POCOViewModel]
    public class WatchViewModel
    {
        #region SuppoertServices

        public IServiceContainer ServiceContainer { get { return _serviceContainer ?? (_serviceContainer = new ServiceContainer(this)); } }
        IServiceContainer _serviceContainer = null;

        #endregion

        #region Services

        /// <summary>
        /// Сервис уведомлений.
        /// </summary>
        public virtual INotificationService NotificationService { get { return ServiceContainer.GetService<INotificationService>(); } }
        
        #endregion

        #region Fields

        /// <summary>
        /// Интерфейс просмотра
        /// </summary>
        private readonly IWatch _watch;
        /// <summary>
        /// Invoked only through AddParameterAction, after a single parameter is added; the public
        /// add methods do not call it.
        /// </summary>
        private readonly Action _showWatch; 
        /// <summary>
        /// Список, хранящий устройства, наблюдаемые данным модулем.
        /// </summary>
        private readonly Dictionary<Guid, WatchCommunication> _deviceToWatch = new Dictionary<Guid, WatchCommunication>();

        #endregion

        #region Public properties

        /// <summary>
        /// Action добавления параметра на просмотр.
        /// </summary>
        public Action<Parameter, Device> AddParameterAction => new Action<Parameter, Device>((parameter, device)=> { AddParameter(parameter,device); _showWatch.Invoke();});

        #endregion

        #region Constructors and destructor

        /// <summary>
        /// Both arguments are stored unchecked; _showWatch must be non-null before
        /// AddParameterAction is used.
        /// </summary>
        public WatchViewModel(IWatch watch, Action showWatch) { 
            _watch = watch;
            _showWatch = showWatch;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Метод добавления параметра на просмотр.
        /// </summary>
        /// <param name="parameter">Параметр.</param>
        /// <param name="device">Устройство.</param>
        public void AddParameter(Parameter parameter, Device device)
        {
            // Later calls for the same device id reuse this object, so all of a device's
            // watchables share one communication. The notification service is resolved at creation
            // time.
            if(!_deviceToWatch.ContainsKey(device.Id))
            {
                _deviceToWatch.Add(device.Id, new WatchCommunication(device,NotificationService));
            }

            // A blank AdditionalInfo falls back to "<AddressTxt>: <Address>". For example, device
            // "Pump" at address 5 becomes "Pump <AddressTxt>: 5".
            var deviceAdditionalName = string.IsNullOrWhiteSpace(device.DeviceCommunication.AdditionalInfo) ? String.Format("{0}: {1}", FenleLix.Properties.MainResources.AddressTxt, device.DeviceCommunication.Address) : device.DeviceCommunication.AdditionalInfo;
            // Each watchable gets its own WatchTypeValueFactory.
            _watch.AddWatchable(new Watchable(parameter, String.Format("{0} {1}", device.DeviceName, deviceAdditionalName), _deviceToWatch[device.Id],new WatchTypeValueFactory()));
        }

        public void AddParameters(IEnumerable<Parameter> parameters, Device device)
        {
            // The communication is created even when parameters is empty.
            if (!_deviceToWatch.ContainsKey(device.Id))
            {
                _deviceToWatch.Add(device.Id, new WatchCommunication(device, NotificationService));
            }
            var deviceAdditionalName = string.IsNullOrWhiteSpace(device.DeviceCommunication.AdditionalInfo) ? String.Format("{0}: {1}", FenleLix.Properties.MainResources.AddressTxt, device.DeviceCommunication.Address) : device.DeviceCommunication.AdditionalInfo;
            // Select is lazy, so the watchables are built only when AddRangeWatchables enumerates
            // them.
            _watch.AddRangeWatchables(parameters.Select(parameter => new Watchable(parameter, String.Format("{0} {1}", device.DeviceName, deviceAdditionalName), _deviceToWatch[device.Id], new WatchTypeValueFactory())));
        }

        /// <summary>
        /// Метод удаления параметров устройств с просмотра.
        /// </summary>
        /// <param name="device">Устройство.</param>
        public void RemoveDeviceParameters(Device device)
        {
            // Devices never added are ignored and nothing is removed from the watch for them.
            if (!_deviceToWatch.ContainsKey(device.Id))
            {
                return;
            }

            _deviceToWatch.Remove(device.Id);
            // Removes every parameter id the device has, including ones never placed on the watch.
            _watch.RemoveRangeWatchables(device.AllDeviceParameters.Select(par => par.Id));
        }

        /// <summary>
        /// Метод очистки(удаления) всех Параметров с просмотра.
        /// </summary>
        public void Clear()
        {
            // Dictionary entries survive, so a later add for a known device reuses its existing
            // communication.
            _watch.Clear();
        }

        #endregion
    }
}
