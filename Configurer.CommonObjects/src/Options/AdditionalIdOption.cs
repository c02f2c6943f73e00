using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;

namespace Configurer.CommonObjects.Options
{
	/// <summary>
	/// The element's id in the device's own numbering, by which device records (status file,
	/// archive) name it.
	/// </summary>
	[DataContract]
	public class AdditionalIdOption : IOption
	{
		public AdditionalIdOption(int id)
		{
			Id = id;
		}

		[DataMember]
		public int Id { get; private set; }

		[DataMember]
		public string Name { get; private set; } = typeof(AdditionalIdOption).Name;
	}
}
