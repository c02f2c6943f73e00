using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;

namespace Configurer.CommonObjects.Services
{
	/// <summary>
	///     Пароль устройства
	/// </summary>
	public interface IPasswordService : IDeviceService
	{
		/// <summary>
		/// The password used for this session's exchanges with the device.
		/// </summary>
		string CurrentSessionPassword { get; set; }

		int MaxPasswordLength { get; }

		Task UpdatePassword(string newPassword, string oldPassword);
	}
}
