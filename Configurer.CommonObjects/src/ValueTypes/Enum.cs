/*
 * Enum pairs a display title with an integer and prints as its title. EnumValue holds the list of
 * allowed Enum items and the selected one. Parameter compares enum parameters by the length of
 * that list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Configurer.CommonObjects.ValueTypes
{
	[DataContract]
	public struct Enum
	{
		public Enum(string title, int value) : this()
		{
			Title = title;
			Value = value;
		}

		[DataMember]
		public string Title { get; private set; }

		[DataMember]
		public int Value { get; private set; }

		public override string ToString()
		{
			return Title;
		}
	}

	[DataContract]
	public class EnumValue
	{
		public EnumValue(IReadOnlyList<Enum> elementPossibleValues, Enum selectedValue, int deviceValueShift = 0)
		{
			ElementPossibleValues = elementPossibleValues;
			SelectedValue = selectedValue;
		}

		[DataMember]
		public IReadOnlyList<Enum> ElementPossibleValues { get; private set; }

		[DataMember]
		public Enum SelectedValue { get; set; }

		public override string ToString()
		{
			return SelectedValue.ToString();
		}

		public override bool Equals(object obj)
		{
			var item = obj as EnumValue;
			if(item == null) { return false; }

			// Equality is by content: the option lists must match item by item, with each Enum
			// compared by its Title and Value through default struct equality, and then the
			// selected items must match.
			if(ElementPossibleValues.SequenceEqual(item.ElementPossibleValues))
			{
				return SelectedValue.Equals(item.SelectedValue);
			}

			return false;
		}

		protected bool Equals(EnumValue other)
		{
			if(Equals(ElementPossibleValues, other.ElementPossibleValues))
			{
				return SelectedValue.Equals(other.SelectedValue);
			} 
			else
			{
				return false;
			}
		}

		public override int GetHashCode()
		{
			// Hashes the number of options, which instances that are equal by content share; the
			// selection, which may change, is left out.
			return (ElementPossibleValues != null ? ElementPossibleValues.Count : 0)*397;
		}
	}
}
