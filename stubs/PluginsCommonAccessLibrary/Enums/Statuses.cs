// Stand-in for the maker's plug-in library: the status of a tree node.
namespace PluginsCommonAccessLibrary.Enums
{
    public enum Statuses
    {
        /// <summary>
        /// Not yet worked out.
        /// </summary>
        N,
        Ok,
        Edited,
        Error
    }
}
