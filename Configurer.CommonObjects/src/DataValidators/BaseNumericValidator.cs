/*
 * Abstract base for validators that also expose their bounds as object MinValue and MaxValue;
 * NumericValidator supplies typed limits and the range check.
 */
using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;

namespace Configurer.CommonObjects.DataValidators
{
	/// <summary>
	///     Base class for number validator
	/// </summary>
	[DataContract]
	public abstract class BaseNumericValidator : IValidator
	{
		public abstract bool Validate(object value);
		public abstract string LastErrorMessage { get; protected set; }
		public abstract object MinValue { get; }
		public abstract object MaxValue { get; }
	}
}
