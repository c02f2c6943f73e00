// Stand-in for the maker's plug-in library: a number, date or time span value.
using System.ComponentModel;

namespace PluginsCommonAccessLibrary.BaseValueTypes
{
    public class NumericValue<T> : BaseValue<T> where T : struct
    {
        public NumericValue(T value) : base(value)
        {
        }

        protected override BaseValue<T> Create(T value)
        {
            return new NumericValue<T>(value);
        }

        protected override T Parse(string text)
        {
            // Current culture, as the value is shown.
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(text);
        }
    }
}
