// Stand-in for the maker's watch library: one watched item, read and written through its communication.
using System;

namespace WatchCommonAccessLibrary
{
    public interface IWatchable
    {
        Guid Id { get; }

        string Name { get; }

        string FullName { get; }

        /// <summary>
        /// Where the item comes from (e.g. the device), shown beside its name.
        /// </summary>
        string Source { get; }

        /// <summary>
        /// Reading gives the current value; setting asks for that value to be written (see ValueToWrite).
        /// </summary>
        IValue Value { get; set; }

        IValue ValueToWrite { get; }

        bool CanRead { get; }

        bool CanWrite { get; }

        string ErrorMessage { get; set; }

        /// <summary>
        /// Resource key of the data template that shows the value.
        /// </summary>
        string DataTemplate { get; }

        IWatchableCommunication Communication { get; }
    }
}
