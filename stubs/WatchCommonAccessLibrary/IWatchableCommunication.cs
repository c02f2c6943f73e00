// Stand-in for the maker's watch library: the link that reads and writes a group of watched items.
using System.Collections.Generic;

namespace WatchCommonAccessLibrary
{
    public interface IWatchableCommunication
    {
        /// <summary>
        /// Refreshes the values of the items; blocks until done.
        /// </summary>
        void Read(IEnumerable<IWatchable> watchables);

        /// <summary>
        /// Writes the ValueToWrite of each item; blocks until done.
        /// </summary>
        void Write(IEnumerable<IWatchable> watchables);
    }
}
