// Stand-in for the DevExpress MVVM/XAML surface used by the parts: services of a view model, looked up locally and in its parents.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Mvvm
{
    public enum ServiceSearchMode
    {
        PreferLocal,
        LocalOnly,
        PreferParents
    }

    public interface ISupportParentViewModel
    {
        object ParentViewModel { get; set; }
    }

    public interface ISupportServices
    {
        IServiceContainer ServiceContainer { get; }
    }

    public interface IServiceContainer
    {
        void RegisterService(object service, bool yieldToParent = false);

        void RegisterService(string key, object service, bool yieldToParent = false);

        object GetService(Type type, string key, ServiceSearchMode searchMode);

        T GetService<T>(ServiceSearchMode searchMode = ServiceSearchMode.PreferLocal) where T : class;

        T GetService<T>(string key, ServiceSearchMode searchMode = ServiceSearchMode.PreferLocal) where T : class;
    }

    /// <summary>
    /// Holds the services registered for one owner (a view model). A lookup that finds nothing here
    /// goes on to the container of the owner's ParentViewModel, when the owner has one.
    /// </summary>
    public class ServiceContainer : IServiceContainer
    {
        private readonly object _owner;
        private readonly List<Entry> _entries = new List<Entry>();

        public ServiceContainer(object owner)
        {
            _owner = owner;
        }

        public void RegisterService(object service, bool yieldToParent = false)
        {
            RegisterService(null, service, yieldToParent);
        }

        /// <summary>
        /// A service registered with yieldToParent is used only when no parent has one of the type.
        /// A later registration under the same key replaces the earlier one.
        /// </summary>
        public void RegisterService(string key, object service, bool yieldToParent = false)
        {
            lock (_entries)
            {
                _entries.RemoveAll(e => e.Service == service || (key != null && e.Key == key));
                _entries.Add(new Entry(key, service, yieldToParent));
            }
        }

        public T GetService<T>(ServiceSearchMode searchMode = ServiceSearchMode.PreferLocal) where T : class
        {
            return (T)GetService(typeof(T), null, searchMode);
        }

        public T GetService<T>(string key, ServiceSearchMode searchMode = ServiceSearchMode.PreferLocal) where T : class
        {
            return (T)GetService(typeof(T), key, searchMode);
        }

        /// <summary>
        /// A null key finds a service of the type, preferring one registered without a key.
        /// </summary>
        public object GetService(Type type, string key, ServiceSearchMode searchMode)
        {
            var local = FindLocal(type, key);
            if (searchMode == ServiceSearchMode.LocalOnly)
            {
                return local?.Service;
            }

            if (searchMode == ServiceSearchMode.PreferLocal && local != null && !local.YieldToParent)
            {
                return local.Service;
            }

            return GetParentContainer()?.GetService(type, key, searchMode) ?? local?.Service;
        }

        private IServiceContainer GetParentContainer()
        {
            var parent = (_owner as ISupportParentViewModel)?.ParentViewModel;
            if (parent == null || ReferenceEquals(parent, _owner))
            {
                return null;
            }

            return (parent as ISupportServices)?.ServiceContainer;
        }

        private Entry FindLocal(Type type, string key)
        {
            lock (_entries)
            {
                var matches = _entries.Where(e => type.IsInstanceOfType(e.Service)).ToList();
                return key != null
                    ? matches.LastOrDefault(e => e.Key == key)
                    : matches.LastOrDefault(e => e.Key == null) ?? matches.LastOrDefault();
            }
        }

        private sealed class Entry
        {
            public Entry(string key, object service, bool yieldToParent)
            {
                Key = key;
                Service = service;
                YieldToParent = yieldToParent;
            }

            public string Key { get; }

            public object Service { get; }

            public bool YieldToParent { get; }
        }
    }
}
