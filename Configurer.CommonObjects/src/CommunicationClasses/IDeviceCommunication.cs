using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;

namespace Configurer.CommonObjects.CommunicationClasses
{
	/// <summary>
	///     Связь с одним устройством по его протоколу. Reading and writing first check the link and
	///     throw DeviceOfflineException or DeviceConflictException when the device cannot be used.
	/// </summary>
	public interface IDeviceCommunication
	{
		string ProtocolName { get; }

		/// <summary>
		/// Address as shown to the user; empty when the device has none.
		/// </summary>
		string Address { get; }

		string Version { get; }
		string AdditionalInfo { get; }

		/// <summary>
		/// Fingerprint of the device that answered the last online check.
		/// </summary>
		string IdentityHash { get; }

		/// <summary>
		/// The device this communication serves; Device sets it.
		/// </summary>
		Device CurrentDevice { get; set; }

		Bitmap OnlineImage { get; }
		Bitmap OfflineImage { get; }

		Task<DeviceOnlineStatus> CheckIsOnline();

		/// <summary>
		/// Reads the parameters from the device into their values.
		/// </summary>
		Task<ReadWriteResult> ReadParameters(IEnumerable<Parameter> parameters);

		/// <summary>
		/// Same as ReadParameters, for the regular polling of values.
		/// </summary>
		Task<ReadWriteResult> UpdateParameters(IEnumerable<Parameter> parameters);

		Task<ReadWriteResult> WriteParameters(IEnumerable<Parameter> parameters);

		/// <summary>
		/// Reads the device's values without changing the parameters.
		/// </summary>
		Task<Dictionary<Parameter, object>> ReadParametersValues(IEnumerable<Parameter> parameters);

		/// <summary>
		/// Reads the whole device again, e.g. once its password is known.
		/// </summary>
		Task<Device> RereadDevice(string password, CancellationToken cancellationToken);

		/// <summary>
		/// The service registered under the name of T, or null.
		/// </summary>
		T GetService<T>() where T : class;

		IDictionary<string, IDeviceService> GetServices();
	}
}
