// Stand-in for the maker's watch library: the watch, polling its items through their communications.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace WatchCommonAccessLibrary
{
    /// <summary>
    /// While started, runs a cycle every PollPeriod: first the items whose ValueToWrite changed since
    /// the last cycle are written, then every readable item is read. Items are handed to their
    /// communication in groups, one call per communication (communications compare by Equals).
    /// </summary>
    [Export(typeof(IWatch))]
    public class Watch : IWatch
    {
        private static readonly TimeSpan PollPeriod = TimeSpan.FromSeconds(1);

        private readonly ObservableCollection<IWatchable> _watchables = new ObservableCollection<IWatchable>();
        // The ValueToWrite last handed to the communication, per item, so each requested value is
        // written once.
        private readonly Dictionary<IWatchable, IValue> _writtenValues = new Dictionary<IWatchable, IValue>();
        private readonly object _cycleLock = new object();
        private CancellationTokenSource _polling;
        // Typed object so the class loads where WPF is absent; the view is made only when asked for.
        private object _watchView;

        public IEnumerable<IWatchable> CurrentWatchables => _watchables;

        public object WatchView => _watchView ?? (_watchView = new WatchView { DataContext = this });

        public void AddWatchable(IWatchable watchable)
        {
            lock (_watchables)
            {
                _watchables.Add(watchable);
            }
        }

        public void AddRangeWatchables(IEnumerable<IWatchable> watchables)
        {
            lock (_watchables)
            {
                foreach (var watchable in watchables)
                {
                    _watchables.Add(watchable);
                }
            }
        }

        public void RemoveRangeWatchables(IEnumerable<Guid> ids)
        {
            var idSet = new HashSet<Guid>(ids);
            lock (_watchables)
            {
                foreach (var watchable in _watchables.Where(watch => idSet.Contains(watch.Id)).ToList())
                {
                    _watchables.Remove(watchable);
                    _writtenValues.Remove(watchable);
                }
            }
        }

        public void Clear()
        {
            lock (_watchables)
            {
                _watchables.Clear();
                _writtenValues.Clear();
            }
        }

        public void StartWatch()
        {
            if (_polling != null)
            {
                return;
            }
            _polling = new CancellationTokenSource();
            var token = _polling.Token;
            Task.Factory.StartNew(() => Poll(token), token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public void PauseWatch()
        {
            _polling?.Cancel();
            _polling = null;
        }

        private void Poll(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                RunCycle();
                token.WaitHandle.WaitOne(PollPeriod);
            }
        }

        private void RunCycle()
        {
            // A cycle left running by a paused loop finishes before the next loop's first cycle.
            lock (_cycleLock)
            {
                IWatchable[] watchables;
                List<IWatchable> toWrite;
                lock (_watchables)
                {
                    watchables = _watchables.ToArray();
                    toWrite = watchables.Where(watch => watch.CanWrite && watch.ValueToWrite != null
                                                        && !(_writtenValues.TryGetValue(watch, out var written) && ReferenceEquals(written, watch.ValueToWrite)))
                                        .ToList();
                    foreach (var watchable in toWrite)
                    {
                        _writtenValues[watchable] = watchable.ValueToWrite;
                    }
                }

                foreach (var group in toWrite.GroupBy(watch => watch.Communication))
                {
                    Run(() => group.Key.Write(group.ToList()));
                }
                foreach (var group in watchables.Where(watch => watch.CanRead).GroupBy(watch => watch.Communication))
                {
                    Run(() => group.Key.Read(group.ToList()));
                }
            }
        }

        private static void Run(Action exchange)
        {
            // One failing communication must not stop the polling of the others.
            try
            {
                exchange();
            }
            catch (Exception)
            {
            }
        }
    }
}
