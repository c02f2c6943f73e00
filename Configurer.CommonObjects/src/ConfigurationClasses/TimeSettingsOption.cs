/*
 * Name-only option whose Name equals this type's name and is kept through serialisation.
 */
using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;

namespace Configurer.CommonObjects.ConfigurationClasses
{
	[DataContract]
	public class TimeSettingsOption : IOption
	{
		[DataMember]
		public string Name { get; private set; } = typeof(TimeSettingsOption).Name;
	}
}
