// Stand-in for the maker's plug-in library: a text value.
namespace PluginsCommonAccessLibrary.BaseValueTypes
{
    public class StringValue : BaseValue<string>
    {
        public StringValue(string value) : base(value)
        {
        }

        protected override BaseValue<string> Create(string value)
        {
            return new StringValue(value);
        }

        protected override string Parse(string text)
        {
            return text;
        }
    }
}
