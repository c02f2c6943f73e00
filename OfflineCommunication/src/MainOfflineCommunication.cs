using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm.POCO;
using OfflineCommunication.ViewModels;
using OfflineCommunication.Views;
using FenleLix.Localization.Properties;
using Device = Configurer.CommonObjects.ProjectClasses.Device;

namespace OfflineCommunication
{
	/// <summary>
	///     Основной класс офлайн-коммуникации
	/// </summary>
	[System.ComponentModel.Composition.Export(typeof(IOfflineCommunication))]
	public class MainOfflineCommunication : IOfflineCommunication
	{
		/// <summary>
		/// Built on first use, so the imported modules are only queried for configurations when the
		/// offline view or a read is first needed.
		/// </summary>
		private readonly Lazy<IReadOnlyDictionary<string, ICommunication>> _fileCommunications;
		private readonly Lazy<IReadOnlyDictionary<string, IReadOnlyList<IDeviceConfiguration>>> _configurations;
		private readonly Lazy<OfflineViewModel> _viewModel;

		/// <summary>
		///     Конструктор класса коммуникации
		/// </summary>
		[System.ComponentModel.Composition.ImportingConstructor]
		public MainOfflineCommunication([System.ComponentModel.Composition.ImportMany] IEnumerable<ICommunication> communications)
		{
			// Keeps only modules that have stored configurations, keyed by Title; two such modules
			// with the same Title make ToDictionary throw on first access.
			_fileCommunications = new Lazy<IReadOnlyDictionary<string, ICommunication>>(() =>
				communications.Where(com => com.DeviceConfigurations.Any()).ToDictionary(com => com.Title, com => com));

			// Derived from the filtered modules, so every key here is also a key of the module
			// dictionary that FindDeviceAsync indexes into.
			_configurations =
				new Lazy<IReadOnlyDictionary<string, IReadOnlyList<IDeviceConfiguration>>>(() => _fileCommunications.Value.Values.ToDictionary(
					com => com.Title,
					com => com.DeviceConfigurations));

			// One view model is shared by the common view and the device search, so the selection
			// made in the view is the one read back here.
			_viewModel = new Lazy<OfflineViewModel>(() =>
				ViewModelSource.Create(() =>
					new OfflineViewModel(_configurations.Value)));
		}

		/// <summary>
		///     Определяет, доступен ли поиск устройств
		/// </summary>
		public bool CanSearchDevice => _viewModel.Value.SelectedConfiguration != null;

		/// <summary>
		///     Возвращает каналы связи, поддерживаемые коммуникацией
		/// </summary>
		public IEnumerable<CommunicationChannel> Channels =>
			new[] { new CommunicationChannel(Resources.OfflineChannel, Guid.NewGuid(), 255) };

		/// <summary>
		///     Возвращает название коммуникации
		/// </summary>
		public string Title => string.Empty;

		/// <summary>
		///     Возвращает сдержимое контрола, связанного с процессом сканирования
		/// </summary>
		public ContentControl ScanContentControl => null;

		/// <summary>
		///     Возвращает сдержимое контрола, связанного с процессом поиска устройств
		/// </summary>
		public ContentControl FindDeviceContentControl => null;

		/// <summary>
		///     Возвращает представление общих настроек
		/// </summary>
		public ContentControl CommonProtocolView => new CommonView
		{
			DataContext = _viewModel.Value
		};

		/// <summary>
		///     Возвращает представление заменяющего протокола
		/// </summary>
		public ContentControl ReplaceCommunicationView => null;

		/// <summary>
		///     Возвращает признак доступности сканирования
		/// </summary>
		public bool IsNetworkScanAvailable => false;

		/// <summary>
		///     Возвращает типы объектов, используемых коммуникацией
		/// </summary>
		public List<Type> KnownTypes => new List<Type>();

		/// <summary>
		/// Flattens the lists of all modules in dictionary order; a new list is built on every
		/// access.
		/// </summary>
		public IReadOnlyList<IDeviceConfiguration> DeviceConfigurations => _configurations.Value.Values.SelectMany(conf => conf).ToList();

		/// <summary>
		/// Чтение конфигурации устройства
		/// </summary>
		/// <param name="configuration">Конфигурация</param>
		/// <returns>Устройство с конфигурацией</returns>
		public Task<Device> ReadConfiguration(IDeviceConfiguration configuration)
		{
			// Offline reading goes through FindDeviceAsync, which delegates to the owning module.
			throw new NotSupportedException();
		}

		/// <summary>
		///     Обновляет параметры коммуникации в конфигурации устройства согласно указанному каналу
		/// </summary>
		/// <param name="communication">Конфигурация с комуникацией, подлежащая обновлению</param>
		/// <param name="channel">Канал связи, согласно которому необходимо обновить комуникацию</param>
		/// <returns>Обновленная коммуникация для устройства</returns>
		public IDeviceCommunication UpdateCommunication(IDeviceCommunication communication, CommunicationChannel channel)
		{
			// The services are wrapped in a new read-only dictionary and the channel is not used,
			// so the offline communication keeps the protocol name and version of the given one.
			return new DeviceOfflineCommunication(new ReadOnlyDictionary<string, IDeviceService>(communication.GetServices()),
				communication.ProtocolName, communication.Version);
		}

		/// <summary>
		///     Возвращает канал связи для коммуникации устройств
		/// </summary>
		/// <param name="communication">Коммуникация устройства</param>
		/// <returns>Экземпляр канала связи</returns>
		public CommunicationChannel GetChannel(IDeviceCommunication communication)
		{
			// The single offline channel carries no device-specific settings to recover.
			throw new NotSupportedException();
		}

		/// <summary>
		///     Асинхронное сканирование сети модулей
		/// </summary>
		public Task<List<Device>> ScanNetworkAsync(CommunicationChannel channel, string password, IProgress<ScanNetworkAsyncProgress> progress,
			CancellationToken cancellationToken)
		{
			// IsNetworkScanAvailable is false, so scanning is never offered.
			throw new NotSupportedException();
		}

		/// <summary>
		///     Асинхронный поиск устройства через канал связи
		/// </summary>
		public async Task<Device> FindDeviceAsync(CommunicationChannel channel, string password, CancellationToken cancellationToken)
		{
			// Precondition: a configuration is selected (see CanSearchDevice); otherwise
			// SelectedConfiguration is null and this throws. Its Protocol is the module Title it
			// was grouped under, so the lookup finds the module that stored it.
			return await _fileCommunications.Value[_viewModel.Value.SelectedConfiguration.Protocol]
				.ReadConfiguration(_viewModel.Value.SelectedConfiguration.Configuration);
		}
	}
}
