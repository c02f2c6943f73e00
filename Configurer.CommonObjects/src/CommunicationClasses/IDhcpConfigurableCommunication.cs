/*
 * Declares a communication whose devices can be given IP addresses over DHCP. Per channel it
 * supplies a default address, mask, router and DNS, and it can look up the device at an address
 * with a password, asynchronously and cancellably.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Configurer.CommonObjects.ProjectClasses;

namespace Configurer.CommonObjects.CommunicationClasses
{
	/// <summary>
	///     Протокол, устройствам которого можно раздать IP-адреса по DHCP
	/// </summary>
	public interface IDhcpConfigurableCommunication : ICommunication
	{
		IPAddress GetDefaultIp(CommunicationChannel channel);
		IPAddress GetDefaultMask(CommunicationChannel channel);
		IPAddress GetDefaultRouter(CommunicationChannel channel);
		IPAddress GetDefaultDns(CommunicationChannel channel);

		Task<Device> FindDeviceAsync(IPAddress address, string password, CancellationToken cancellationToken);
	}
}
