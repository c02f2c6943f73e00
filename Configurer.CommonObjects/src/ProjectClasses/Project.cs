using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Properties;
using Jalmenex.Common.Tools.Logging;
using Jalmenex.Configuration;

namespace Configurer.CommonObjects.ProjectClasses
{
	/// <summary>
	///     Класс конфигурируемого  проекта
	/// </summary>
	[DataContract]
	public sealed class Project
	{
		/// <summary>
		///     Список устройств, добавленных в проект
		/// </summary>
		[DataMember(IsRequired = true)]
		private readonly List<Device> _devices = new List<Device>();
		/// <summary>
		///     Имя группы устройств
		/// </summary>
		[DataMember(IsRequired = true)]
		private string _deviceGroupName;
		/// <summary>
		///     Список устройства которые никогда не были онлайн
		/// </summary>
		private List<Device> _firstTimeOfflineDevices = new List<Device>();

		/// <summary>
		/// Extra contract types registered through AddKnownTypes are kept here for the whole
		/// process; the list is shared by every project.
		/// </summary>
		private static readonly List<Type> KnownTypes;

		/// <summary>
		///     Дата и время последних  изменений в проекте
		/// </summary>
		[DataMember] private DateTime _lastChagnesTime;

		/// <summary>
		///     Конструктор класса
		/// </summary>
		public Project()
		{
			// A new project is stamped with the current project version, so IsUpToDateVersion is
			// true for it until a loaded file brings in an older one.
			Version = Config.CurrentProjectVersion;
			ProjectName = CommonResources.DefaultProjectName;
		}

		/// <summary>
		///     Список устройств, добавленных в проект
		/// </summary>
		public IEnumerable<Device> Devices
		{
			get { return _devices; }
		}

		/// <summary>
		///     Имя проекта
		/// </summary>
		[DataMember]
		public string ProjectName { get; set; }

		/// <summary>
		///     Версия ПО в котором проект был создан
		/// </summary>
		[DataMember]
		public Version Version { get; private set; }

		/// <summary>
		///     Дата и время последних  изменений в проекте
		/// </summary>
		public DateTime LastChagnesTime
		{
			get { return _lastChagnesTime; }
		}

		/// <summary>
		/// Only major and minor are compared, so 2.3.0 and 2.3.7 count as up to date. A null
		/// Version gives false, because null never equals an int.
		/// </summary>
		public bool IsUpToDateVersion
		{
			get
			{
				bool equalConfigVersion = Config.CurrentProjectVersion.Major == Version?.Major;
				if (equalConfigVersion)
				{
					equalConfigVersion = Config.CurrentProjectVersion.Minor == Version?.Minor;
				}

				return equalConfigVersion;
			}
		}

		/// <summary>
		///     Возникновение события при добавлении или удалении устройств
		/// </summary>
		[field: NonSerialized]
		public event EventHandler DevicesChanged;

		/// <summary>
		///     Добавление устройства
		/// </summary>
		/// <param name="device"></param>
		public void AddDevice(Device device)
		{
			// A device whose Id is already in the project is not added again, but the change time
			// and DevicesChanged are still raised.
			if(Devices.All(x => x.Id != device.Id))
			{
				_devices.Add(device);

				// Devices that start offline are tracked so that their values can be compared once
				// they first come online.
				if(!device.IsDeviceOnline)
				{
					_firstTimeOfflineDevices.Add(device);
				}

				device.DeviceOnlineStatusChanged += OnDeviceOnlineStatusChanged;

			}

			RefreshLastChangesTime();
			OnDevicesChanged();
		}

		/// <summary>
		/// Places the device right after anchor. If anchor is not in the project nothing happens
		/// and no event is raised.
		/// </summary>
		public void InsertDevice(Device anchor, Device device)
		{
			if(!Devices.Contains(anchor)) { return;}

			var index = _devices.IndexOf(anchor);
			if(Devices.All(x => x.Id != device.Id))
			{
				_devices.Insert(index + 1, device);

				if(!device.IsDeviceOnline)
				{
					_firstTimeOfflineDevices.Add(device);
				}

				device.DeviceOnlineStatusChanged += OnDeviceOnlineStatusChanged;
				
			}

			RefreshLastChangesTime();
			OnDevicesChanged();
		}

		/// <summary>
		///     Добавление устройств
		/// </summary>
		/// <param name="devices"></param>
		public void AddDevices(IEnumerable<Device> devices)
		{
			// Duplicates are checked against the list as it grows, so two devices with the same Id
			// in one batch add only the first.
			foreach(Device device in devices.Where(device => Devices.All(x => x.Id != device.Id)))
			{
				_devices.Add(device);

				if(!device.IsDeviceOnline)
				{
					_firstTimeOfflineDevices.Add(device);
				}

				device.DeviceOnlineStatusChanged += OnDeviceOnlineStatusChanged;
			}

			// The time is refreshed and one event is raised even when no device was added.
			RefreshLastChangesTime();
			OnDevicesChanged();
		}

		/// <summary>
		///     Обновляет время последних изменений в проекте
		/// </summary>
		public void RefreshLastChangesTime()
		{
			_lastChagnesTime = DateTime.Now;
		}

		/// <summary>
		///     Удаление устройства
		/// </summary>
		/// <param name="device"></param>
		public void RemoveDevice(Device device)
		{
			// Removing a device that is not in the project does nothing and raises no event.
			if(!Devices.Contains(device)) { return; }

			_devices.Remove(device);

			// Unsubscribing keeps the removed device from calling back into this project.
			device.DeviceOnlineStatusChanged -= OnDeviceOnlineStatusChanged;
			if(_firstTimeOfflineDevices.Contains(device))
			{
				_firstTimeOfflineDevices.Remove(device);
			}

			RefreshLastChangesTime();
			OnDevicesChanged();
		}

		/// <summary>
		///     Имя группы устройств
		/// </summary>
		public string DeviceGroupName
		{
			get { return _deviceGroupName; }
			set
			{
				// The change time moves only when the name really changes.
				if(!Equals(value, _deviceGroupName))
				{
					_deviceGroupName = value;
					RefreshLastChangesTime();
				}
			}
		}

		private void OnDevicesChanged()
		{
			DevicesChanged?.Invoke(this, new EventArgs());
		}
		/// <summary>
		///     Действия после конфигурации исходящего канала устройства (можно установить статус соединения - "На связи")
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="isOnline"></param>
		private void OnDeviceOnlineStatusChanged(object sender, bool isOnline)
		{
			try
			{
				// Only the first switch to online matters; going offline is ignored and the
				// handler stays attached.
				if(!isOnline) { return; }

				var device = sender as Device;
				if(device == null) { return; }

				// Devices in conflict keep the subscription, so they are checked on a later online
				// switch.
				if(device.IsDeviceConflict) { return; }

				// The comparison runs on a background task so that the status event is not
				// blocked.
				Task.Factory.StartNew(device.CheckParameterValuesForDifference);

				_firstTimeOfflineDevices.Remove(device);
				// After the first successful online switch the handler detaches, so the check runs
				// once per device per load.
				device.DeviceOnlineStatusChanged -= OnDeviceOnlineStatusChanged;
			}
			catch(Exception e)
			{
				JalmenexLogging.LogErrorException(typeof(Project), nameof(OnDeviceOnlineStatusChanged), "", e);
			}
		}

		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			// The list is not serialised, so it must be rebuilt here. Every loaded device is
			// treated as never having been online in this session.
			_firstTimeOfflineDevices = new List<Device>();
			_firstTimeOfflineDevices.AddRange(Devices);

			foreach(var device in _firstTimeOfflineDevices)
			{
				device.DeviceOnlineStatusChanged += OnDeviceOnlineStatusChanged;
			}
		}

		static Project()
		{
			KnownTypes = new List<Type>
			{
				typeof(Project),
				typeof(EventHandler),
				typeof(Device),
				typeof(Parameter),
				typeof(DeviceOfflineCommunication)
			};
		}

		/// <summary>
		/// Returns a new list, so callers can change it without touching the shared one.
		/// </summary>
		public List<Type> GetKnownTypes()
		{
			var result = new List<Type>();
			result.AddRange(Device.KnownTypes);
			result.AddRange(KnownTypes);
			return result;
		}

		public static void AddKnownTypes(IEnumerable<Type> knownTypes)
		{
			foreach(var knownType in knownTypes)
			{
				// Duplicates are skipped. The list is not locked, so calls must not overlap with
				// each other or with GetKnownTypes.
				if(!KnownTypes.Contains(knownType))
				{
					KnownTypes.Add(knownType);
				}
			}
		}
	}
}
