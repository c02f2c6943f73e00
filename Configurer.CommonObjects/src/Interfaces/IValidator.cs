namespace Configurer.CommonObjects.Interfaces
{
	/// <summary>
	///     Проверка значения параметра
	/// </summary>
	public interface IValidator
	{
		/// <summary>
		/// True when the value is valid; otherwise LastErrorMessage tells why.
		/// </summary>
		bool Validate(object value);

		string LastErrorMessage { get; }
	}
}
