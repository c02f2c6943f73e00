/*
 * Name-only option: Name starts as this type's name and is written out with the data contract.
 */
using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;

namespace Configurer.CommonObjects.ConfigurationClasses
{
	[DataContract]
	public class CommunicationOption : IOption
	{
		[DataMember]
		public string Name { get; private set; } = typeof(CommunicationOption).Name;
	}
}
