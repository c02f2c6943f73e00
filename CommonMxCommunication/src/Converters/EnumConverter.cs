/*
 * Turns a raw device value into an EnumValue that holds every allowed choice plus the selected
 * one, and turns a selection back into raw bytes. The allowed range starts as 0 to size-1 from the
 * node's property and is then narrowed by the node's max and min modificators. Choice names come
 * from a shared string table when the node gives a string offset and the table is long enough;
 * otherwise each choice is named by its number. Convert rebuilds the choice list each time, while
 * Update keeps the old list and only moves the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Exceptions;
using CommonMxCommunication.ExtensionMethods;
using CommonMxCommunication.Interfaces;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ValueTypes;
using Jalmenex.Common.Tools.Logging;
using Enum = Configurer.CommonObjects.ValueTypes.Enum;

namespace CommonMxCommunication.Converters
{
	[DataContract]
	public class EnumConverter : IModbusValueConverter
	{
		[DataMember]
		private readonly long _minimumValue;
		[DataMember]
		private readonly long _maximumValue;
		[DataMember]
		private readonly int _dataLength;

		/// <summary>
		/// Display names for the values from minimum to maximum, in order. Null when the node gives
		/// no usable string offset, and then numbers are used as names.
		/// </summary>
		private readonly List<String> _strings;

		public EnumConverter(Node node, IReadOnlyList<string> strings)
		{
			long size = node.Property.EnumSize();
			_dataLength = node.Property.EnumLength();
			_minimumValue = 0;
			_maximumValue = size - 1;
			var enumMaximum = node.Modificators.FirstOrDefault(mod => mod.Header == ModificatorsValues.MaxValue);
			var enumMinimum = node.Modificators.FirstOrDefault(mod => mod.Header == ModificatorsValues.MinValue);
			if (enumMaximum.Value != null)
			{
				var unsignedConverter = new UnsignedModbusConverter(_dataLength);
				// The device maximum can only lower the range, and it is raised to at least 1. For
				// example, size 8 with a modificator value of 3 gives 0..3, and a value of 0 gives
				// 0..1.
				_maximumValue = Math.Min(_maximumValue, Math.Max(System.Convert.ToInt32(unsignedConverter.Convert(enumMaximum.Value)), 1));
			}
			if (enumMinimum.Value != null)
			{
				var unsignedConverter = new UnsignedModbusConverter(_dataLength);
				_minimumValue = System.Convert.ToUInt32(unsignedConverter.Convert(enumMinimum.Value));
			}

			var enumStringsOffset = node.Modificators.FirstOrDefault(mod => mod.Header == ModificatorsValues.StringValueNumber);
			// The offset is read with BitConverter.ToUInt16. The count check ensures the table has
			// entries up to maximum+offset before any of them is indexed.
			if ((enumStringsOffset.Value != null) && (strings.Count > (_maximumValue + BitConverter.ToUInt16(enumStringsOffset.Value, 0))))
			{
				_strings = new List<string>();
				var startIndex = BitConverter.ToUInt16(enumStringsOffset.Value, 0);
				for (long i = _minimumValue; i <= _maximumValue; i++)
				{
					// Entry i of _strings belongs to device value minimum+i. For example, minimum
					// 2 and offset 10 put table entry 12 first.
					_strings.Add(strings[(int)(i + startIndex)]);
				}
			}
		}

		public object Convert(byte[] rawValue)
		{
			var possibleEnumValues = new List<Enum>();
			// Builds max-min+1 entries, at least one, whose values are the device values from the
			// minimum on; an out-of-range device value selects the first entry.
			for (int i = 0; i < Math.Max(_maximumValue - _minimumValue + 1, 1); i++)
			{
				possibleEnumValues.Add(new Enum(_strings != null ? _strings[i] : (i + _minimumValue).ToString(), (int)(i + _minimumValue)));
			}
			var converter=new UnsignedModbusConverter(rawValue.Length);
			// The raw bytes are decoded at their own length, not at _dataLength.
			long index = System.Convert.ToInt32(converter.Convert(rawValue)) - _minimumValue;
			if (index > possibleEnumValues.Count - 1 || index < 0)
				index = 0;
			return new EnumValue(possibleEnumValues, possibleEnumValues[(int) index]);
		}

		public byte[] ConvertBack(object value)
		{
			var enumValue = (EnumValue) value;
			// A zero enum length is written as one byte.
			var converter=new UnsignedModbusConverter(_dataLength==0?1:_dataLength);
			return converter.ConvertBack((ulong) enumValue.SelectedValue.Value);
		}

		public object Update(byte[] rawValue, object oldValue)
		{
			try
			{
				var enumValue = (EnumValue) oldValue;
				var unsignedConverter = new UnsignedModbusConverter(rawValue.Length);
				// First throws InvalidOperationException when the device value is not among the
				// old choices. That exception is logged and rethrown as a conversion error.
				var newSelectedValue =
					enumValue.ElementPossibleValues.First(
						en => en.Value == System.Convert.ToInt32(unsignedConverter.Convert(rawValue)));
				return new EnumValue(enumValue.ElementPossibleValues, newSelectedValue);
			}
			catch (InvalidOperationException e)
			{
				JalmenexLogging.LogErrorException(typeof(EnumConverter), "Update", $"Device value{BitConverter.ToString(rawValue)}", e, _dataLength.ToString());
				throw new ConvertingToConfigFormatException(e);
			}
		}

		public string ValueType
		{
			// Reports the number of choices. For example, a range of 2..5 gives 4.
			get { return $"{Properties.Resources.EnumValueType} {(_maximumValue - _minimumValue + 1)}"; }
		}
	}
}
