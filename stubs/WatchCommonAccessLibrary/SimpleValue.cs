// Stand-in for the maker's watch library: a watched value with no special form, shown as its text.
namespace WatchCommonAccessLibrary
{
    public class SimpleValue : IValue
    {
        public SimpleValue(object modelValue)
        {
            ModelValue = modelValue;
        }

        public object ModelValue { get; set; }

        public override string ToString()
        {
            return ModelValue?.ToString() ?? string.Empty;
        }
    }
}
