/*
 * Checks how a Parameter validates assigned values, in what order it raises ValueChanged and
 * StatusChanged, how an edit stays marked until a device value replaces it, and how FixPoint turns
 * a scaled integer into text.
 */
using System.Collections.Generic;
using System.Globalization;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DataValidators;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ValueTypes;
using Xunit;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;

namespace Configurer.CommonObjects.Tests
{
	public class ParameterTests
	{
		/// <summary>
		/// Event names in the order the parameter raised them.
		/// </summary>
		private readonly List<string> _events = new List<string>();

		private Parameter Address()
		{
			// Unsigned, default 16, allowed range 1 to 247.
			var parameter = new Parameter("Address", AccessRights.ReadWrite, ElementType.Unsigned, new Attribute[0], new IOption[0], null, 16ul, null,
				new NumericValidator<ulong>(1, 247));
			parameter.ValueChanged += (sender, args) => _events.Add("value");
			parameter.StatusChanged += (sender, args) => _events.Add("status");
			return parameter;
		}

		[Fact]
		public void ValueOutOfRangeOrOfWrongTypeIsAnError()
		{
			var parameter = Address();

			// An out-of-range value is kept but flagged: the error text names the broken bound and
			// the parameter does not count as changed.
			parameter.Value = 300ul;
			Assert.True(parameter.IsValueError);
			Assert.Contains("247", parameter.ErrorText);
			Assert.IsType<ErrorStatus>(parameter.Status);
			Assert.False(parameter.IsChanged);

			parameter.Value = 0ul;
			Assert.Contains("1", parameter.ErrorText);

			// An int, not a ulong, is an error even though 20 lies in range; each assignment
			// raised value, then status.
			parameter.Value = 20;
			Assert.True(parameter.IsValueError);
			Assert.Equal(new[] { "value", "status", "value", "status", "value", "status" }, _events);
		}

		[Fact]
		public void ValidEditIsMarkedAndDeviceValueClearsIt()
		{
			var parameter = Address();

			parameter.Value = 300ul;
			parameter.Value = 32ul;
			Assert.False(parameter.IsValueError);
			Assert.Equal(string.Empty, parameter.ErrorText);
			Assert.IsType<EditedStatus>(parameter.Status);
			Assert.True(parameter.IsChanged);

			// Assigning the same value again raises nothing, so the count stays at the four from
			// the two earlier edits.
			parameter.Value = 32ul;
			Assert.Equal(4, _events.Count);

			// A value from the device replaces the edit, clears the changed mark and removes the
			// status.
			parameter.UpdateValueFromDevice(40ul);
			Assert.Equal(40ul, parameter.Value);
			Assert.False(parameter.IsChanged);
			Assert.Null(parameter.Status);
		}

		/// <summary>
		/// The text is value times ten to pointPosition: 1234 with -2 gives 12.34, -5 with -3 gives
		/// -0.005, -12 with 2 gives -1200, and zero keeps two decimals.
		/// </summary>
		[Theory]
		[InlineData(-1234, -2, "-12.34")]
		[InlineData(-5, -3, "-0.005")]
		[InlineData(-12, -2, "-0.12")]
		[InlineData(1234, -2, "12.34")]
		[InlineData(0, -2, "0.00")]
		[InlineData(-12, 2, "-1200")]
		public void FixPointText(long value, int pointPosition, string text)
		{
			var culture = CultureInfo.CurrentCulture;
			// The invariant culture makes the decimal separator a point; finally restores the
			// caller's culture even when the assertion fails.
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			try
			{
				Assert.Equal(text, new FixPoint(value, pointPosition).ToString());
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}
	}
}
