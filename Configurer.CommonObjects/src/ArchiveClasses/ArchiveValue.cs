namespace Configurer.CommonObjects.ArchiveClasses
{
	/// <summary>
	///     Значение параметра в архиве, с его качеством
	/// </summary>
	public class ArchiveValue
	{
		public ArchiveValue(string name, string value, string quality)
		{
			Name = name;
			Value = value;
			Quality = quality;
		}

		public string Name { get; }
		public string Value { get; }
		public string Quality { get; }
	}
}
