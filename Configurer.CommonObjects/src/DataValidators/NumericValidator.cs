/*
 * Range check for values of one comparable type T, with inclusive bounds set at construction and
 * stored as data members. Validate records why it failed in LastErrorMessage, which Parameter
 * copies into ErrorText. Equality and the hash code use only the two bounds.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Configurer.CommonObjects.Properties;

namespace Configurer.CommonObjects.DataValidators
{
	/// <summary>
	///     Validator class for number value
	/// </summary>
	/// <typeparam name="T"></typeparam>
	[DataContract]
	public class NumericValidator<T> : BaseNumericValidator where T : IComparable
	{
		[DataMember]
		private readonly T _minValue;

		[DataMember]
		private readonly T _maxValue;


		public override object MinValue
		{
			get { return _minValue; }
		}

		public override object MaxValue
		{
			get { return _maxValue; }
		}


		public NumericValidator(T minValue, T maxValue)
		{
			_minValue = minValue;
			_maxValue = maxValue;
		}


		/// <summary>
		///     Validate value
		/// </summary>
		/// <param name="value"> Value to validate </param>
		/// <returns> Return true if success </returns>
		public override bool Validate(object value)
		{
			// The type test is exact for value types: with T = int, a boxed long or short fails as
			// a wrong format rather than being converted.
			if(!(value is T))
			{
				LastErrorMessage = CommonResources.ParamValueWrongFormatError;
				return false;
			}

			var item = (T)value;
			// The bounds are inclusive: with limits 0 and 100, both 0 and 100 pass, -1 fails the
			// minimum check and 101 fails the maximum check.
			if(item.CompareTo(_minValue) < 0)
			{
				LastErrorMessage = string.Format(CommonResources.ParamValueMinRangeError, _minValue);
				return false;
			} 

			if(item.CompareTo(_maxValue) > 0)
			{
				LastErrorMessage = string.Format(CommonResources.ParamValueMaxRangeError, _maxValue);
				return false;
			}

			LastErrorMessage = string.Empty;
			return true;
		}

		/// <summary>
		///     Last error message
		/// </summary>
		public override string LastErrorMessage
		{
			get;
			protected set;
		}

		public override bool Equals(object obj)
		{
			var item = obj as NumericValidator<T>;
			if(item == null) { return false; }

			return Equals(item);
		}

		protected bool Equals(NumericValidator<T> other)
		{
			return EqualityComparer<T>.Default.Equals(_minValue, other._minValue) && 
				   EqualityComparer<T>.Default.Equals(_maxValue, other._maxValue);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Combines the hashes of the two bounds; for example, int bounds 1 and 2 give
				// 1*397 ^ 2 = 399.
				return (EqualityComparer<T>.Default.GetHashCode(_minValue)*397) ^ 
					    EqualityComparer<T>.Default.GetHashCode(_maxValue);
			}
		}
	}
}
