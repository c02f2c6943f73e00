/*
 * An option with no data besides Name, which defaults to this class's type name and is serialised.
 */
using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;

namespace Configurer.CommonObjects.ConfigurationClasses
{
	[DataContract]
	public class CommunicationConfigurationOption : IOption
	{
		[DataMember]
		public string Name { get; private set; } = typeof(CommunicationConfigurationOption).Name;
	}
}
