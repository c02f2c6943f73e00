using System.Collections.Generic;
using CommonMxCommunication.Communications;
using CommonMxCommunication.DeviceStructs;
using Configurer.CommonObjects.DeviceInfoClasses;

namespace CommonMxCommunication.Interfaces
{
	/// <summary>
	/// Registers on the communication the services that the device's program shows it has.
	/// </summary>
	public interface IDeviceFunctionAnalyst
	{
		void ServiceAnalysys(MxProtocolDevice device, MxDeviceCommunication communication, List<AdditionalStatus> additionalStatuses);
	}
}
