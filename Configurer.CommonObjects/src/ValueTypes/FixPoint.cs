/*
 * FixPoint stores an integer Value with a power-of-ten scale PointPosition, so the number is Value
 * × 10^PointPosition. It compares by magnitude, tests equality field by field and formats itself
 * with the current culture. Because it implements IComparable, it can serve as T for
 * NumericValidator.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace Configurer.CommonObjects.ValueTypes
{
	/// <summary>
	///     Число с фиксированной точкой
	/// </summary>
	[DataContract]
	public struct FixPoint : IComparable
	{
		public FixPoint(long value, int pointPosition) : this()
		{
			Value = value;
			PointPosition = pointPosition;
		}

		[DataMember]
		public long Value { get; set; }

		[DataMember]
		public int PointPosition { get; private set; }

		public override bool Equals(object obj)
		{
			if(!(obj is FixPoint)) { return false; }

			return Equals((FixPoint)obj);
		}

		public bool Equals(FixPoint other)
		{
			// Equality is field by field, so 100 at position 0 and 10 at position 1 differ even
			// though CompareTo calls them equal.
			return Value == other.Value && PointPosition == other.PointPosition;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				return (Value.GetHashCode()*397) ^ PointPosition;
			}
		}

		public int CompareTo(object obj)
		{
			// The argument must be a FixPoint. With equal positions the raw values are compared
			// directly; otherwise both are scaled to doubles.
			var other = (FixPoint)obj;
			if(PointPosition == other.PointPosition)
			{
				return Value.CompareTo(other.Value);
			}

			// For example, 12 at position 1 becomes 120.0 and 5 at position 2 becomes 500.0, so
			// the result is -1.
			var thisValue = Value * Math.Pow(10d, PointPosition);
			var otherValue = other.Value * Math.Pow(10d, other.PointPosition);
			if(thisValue < otherValue) { return -1; }
			if(thisValue > otherValue) { return 1; }

			return 0;
		}

		public override string ToString()
		{
			var culture = CultureInfo.CurrentCulture;
			var digits = Value.ToString(culture);

			// A positive position appends that many zeros: 12 at position 2 prints as "1200".
			if(PointPosition > 0)
			{
				return digits + new string('0', PointPosition);
			}

			if(PointPosition < 0)
			{
				// The sign is set aside so that only digits are counted and padded; for example -1234
				// with position -2 gives "-12.34".
				var sign = Value < 0 ? culture.NumberFormat.NegativeSign : string.Empty;
				digits = digits.Substring(sign.Length);
				var separator = culture.NumberFormat.NumberDecimalSeparator;

				if(digits.Length > Math.Abs(PointPosition))
				{
					return sign + digits.Insert(digits.Length + PointPosition, separator);
				}

				// With no more digits than decimal places, zeros are padded in front: 5 at
				// position -3 gets two zeros and prints as "0.005" with a '.' separator.
				var leadingZeros = new string('0', Math.Abs(digits.Length + PointPosition));
				return sign + "0" + separator + leadingZeros + digits;
			}

			return digits;
		}
	}
}
