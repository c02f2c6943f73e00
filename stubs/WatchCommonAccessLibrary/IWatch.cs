// Stand-in for the maker's watch library: the watch that holds watched items and polls them.
using System;
using System.Collections.Generic;

namespace WatchCommonAccessLibrary
{
    public interface IWatch
    {
        IEnumerable<IWatchable> CurrentWatchables { get; }

        /// <summary>
        /// The WPF control that lists the watched items, made on first use (on the UI thread).
        /// </summary>
        object WatchView { get; }

        void AddWatchable(IWatchable watchable);

        void AddRangeWatchables(IEnumerable<IWatchable> watchables);

        void RemoveRangeWatchables(IEnumerable<Guid> ids);

        void Clear();

        void StartWatch();

        void PauseWatch();
    }
}
