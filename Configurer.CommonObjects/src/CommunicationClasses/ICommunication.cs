using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;

namespace Configurer.CommonObjects.CommunicationClasses
{
	/// <summary>
	///     Протокол (плагин MEF): находит устройства на каналах связи и даёт свои представления
	/// </summary>
	public interface ICommunication
	{
		string Title { get; }
		IEnumerable<CommunicationChannel> Channels { get; }
		bool CanSearchDevice { get; }
		bool IsNetworkScanAvailable { get; }

		ContentControl ScanContentControl { get; }
		ContentControl FindDeviceContentControl { get; }
		ContentControl CommonProtocolView { get; }
		ContentControl ReplaceCommunicationView { get; }

		/// <summary>
		/// Types that devices of this protocol put into a saved project.
		/// </summary>
		List<Type> KnownTypes { get; }

		/// <summary>
		/// Stored configurations that ReadConfiguration can turn into devices.
		/// </summary>
		IReadOnlyList<IDeviceConfiguration> DeviceConfigurations { get; }

		Task<Device> FindDeviceAsync(CommunicationChannel channel, string password, CancellationToken cancellationToken);

		/// <summary>
		/// Each device found is also reported through progress.
		/// </summary>
		Task<List<Device>> ScanNetworkAsync(CommunicationChannel channel, string password, IProgress<ScanNetworkAsyncProgress> progress, CancellationToken cancellationToken);

		Task<Device> ReadConfiguration(IDeviceConfiguration configuration);

		/// <summary>
		/// A communication of this protocol on the channel, carrying over what the given one holds.
		/// </summary>
		IDeviceCommunication UpdateCommunication(IDeviceCommunication communication, CommunicationChannel channel);

		CommunicationChannel GetChannel(IDeviceCommunication communication);
	}
}
