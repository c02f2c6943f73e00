/*
 * Wraps a runtime tree object so the UI can bind to it. Id, Name and FullName are read straight
 * from the wrapped object, and every property-change notification it raises is forwarded under the
 * same name. Children are built lazily into view models chosen by their runtime type. Disposing a
 * view model detaches its handler and disposes the children it built, recursively.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight;
using OPCNet.Model.Runtime;
using OPCNet.ViewModel.Base;

namespace OPCNet.ViewModel.TreeObjects
{
    public class BaseObjectViewModel : ViewModelBase, IDisposable, ITreeObjectViewModel
    {
        public BaseObject Object { get; private set; }

        /// <summary>
        /// Starts true in the constructor, so every node shows expanded until the UI collapses it.
        /// </summary>
        private bool _isExpanded;

        public Guid Id { get { return Object.Id; } }

        public string Name { get { return Object.Name; } }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                // Notifies only on an actual change, so setting the same value raises nothing.
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    RaisePropertyChanged(() => IsExpanded);
                }
            }
        }

        public string FullName { get { return Object.FullName; } }

        private List<BaseObjectViewModel> _childObjects;
        public virtual List<BaseObjectViewModel> ChildObjects
        {
            get
            {
                // Built once on first read and then cached. Children added to or removed from
                // Object.ChildElements afterwards do not appear here, and only the view models in
                // this list are disposed later.
                if (_childObjects == null)
                {
                    _childObjects = new List<BaseObjectViewModel>();
                    // Elements that are not BaseObject are skipped. A BaseObject matching none of
                    // the four type checks below gets no view model.
                    foreach (var node in Object.ChildElements.OfType<BaseObject>())
                    {
                        if (node is NodeObject)
                            _childObjects.Add(new NodeObjectViewModel(node));
                        if (node is DeviceObject)
                            _childObjects.Add(new DeviceObjectViewModel(node as DeviceObject));
                        if (node is GroupObject)
                            _childObjects.Add(new GroupObjectViewModel(node));
                        if (node is TagObject)
                            _childObjects.Add(new TagObjectViewModel(node));
                    }
                }
                return _childObjects;
            }
        }

        public BaseObjectViewModel(BaseObject treeObject)
        {
            // Rejected up front because every getter dereferences Object.
            if (treeObject == null) throw new ArgumentNullException("treeObject");
            _isExpanded = true;
            Object = treeObject;
            // The model keeps this view model reachable through the handler until Disposing
            // removes it.
            treeObject.PropertyChanged+=new PropertyChangedEventHandler(ObjectPropertyChanged);
        }

        private void ObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The name is passed through unchanged, so a model raising Name refreshes bindings on
            // this Name getter.
            RaisePropertyChanged(e.PropertyName);
        }

        private bool _disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls no-ops.
            if (!_disposed)
            {
                if (disposing)
                {
                    Disposing();
                }
                _disposed = true;
            }
        }
        protected virtual void Disposing()
        { 
            // Removing a newly built delegate works because delegates for the same method and
            // target compare equal.
            if (Object != null) Object.PropertyChanged -= new PropertyChangedEventHandler(ObjectPropertyChanged);
            // Null when ChildObjects was never read; then no children were created and there is
            // nothing to dispose.
            _childObjects?.ForEach(c => c.Dispose());
        }
    }
}
