namespace Configurer.CommonObjects.ConfigurationClasses
{
	/// <summary>
	///     Тип значения параметра или атрибута
	/// </summary>
	public enum ElementType
	{
		Integer,
		Signed,
		Unsigned,
		Float,
		Fixpoint,
		String,
		Enum,
		DateTime,
		DateTimeCodesys,
		Time,
		Ip,
		Status,
		Raw
	}
}
