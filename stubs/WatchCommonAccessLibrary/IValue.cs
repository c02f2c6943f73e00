// Stand-in for the maker's watch library: a watched value as the model holds it.
namespace WatchCommonAccessLibrary
{
    public interface IValue
    {
        object ModelValue { get; set; }
    }
}
