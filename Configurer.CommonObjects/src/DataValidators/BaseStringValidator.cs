/*
 * Checks that a value is a string no longer than a maximum length set at construction, and records
 * the reason for a failure in LastErrorMessage. Equality and hashing use only that length, so
 * validators with equal limits are treated as equal by Parameter.ParameterTypeEquality.
 */
using System.Runtime.Serialization;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.Properties;

namespace Configurer.CommonObjects.DataValidators
{
	[DataContract]
	public class BaseStringValidator : IValidator
	{
		[DataMember]
		private readonly int _stringMaxSize;

		public BaseStringValidator(int valueSize)
		{
			_stringMaxSize = valueSize;
		}

		/// <summary>
		///     Validate value
		/// </summary>
		/// <param name="value">Value to validate</param>
		/// <returns>Return true if success</returns>
		public bool Validate(object value)
		{
			var stringValue = value as string;

			// Null and non-string values both fail with the format message.
			if(stringValue == null)
			{
				LastErrorMessage = CommonResources.ParamValueWrongFormatError;
				return false;
			} 
			else if(stringValue.Length > _stringMaxSize)
			{
				// The limit is inclusive: with a limit of 10, a 10-character string passes and an
				// 11-character one fails.
				LastErrorMessage = string.Format("{0} {1}", CommonResources.StringMaxLengthError, _stringMaxSize);
				return false;
			}

			LastErrorMessage = string.Empty;
			return true;
		}

		/// <summary>
		///     Last error message
		/// </summary>
		public string LastErrorMessage { get; private set; }

		public override bool Equals(object obj)
		{
			var item = obj as BaseStringValidator;
			if(item == null) { return false; }

			return Equals(item);
		}

		protected bool Equals(BaseStringValidator other)
		{
			return _stringMaxSize == other._stringMaxSize;
		}

		public override int GetHashCode()
		{
			return _stringMaxSize;
		}
	}
}
