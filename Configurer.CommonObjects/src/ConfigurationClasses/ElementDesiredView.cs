namespace Configurer.CommonObjects.ConfigurationClasses
{
	/// <summary>
	///     Желаемая форма отображения значения
	/// </summary>
	public enum ElementDesiredView
	{
		/// <summary>
		/// No particular form: the value is shown as its type shows it.
		/// </summary>
		Default,
		Decimal,
		Hex,
		Binary,
		Ip,
		Text,
		Date,
		DateTime,
		Bool,
		BitMask,
		PhoneNumber
	}
}
