/*
 * Groups parameter and attribute nodes under a named catalogue in the settings tree and rolls
 * their states up into one Status. The constructor subscribes to each child's ValueChanged and
 * PropertyChanged. A value change recomputes the status and is re-raised as this node's
 * ValueChanged, so edits climb through nested catalogues. A child's Status change only refreshes
 * the aggregate. The precedence is Error over Edited over Ok.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.ProjectClasses;
using PluginsCommonAccessLibrary;
using PluginsCommonAccessLibrary.Enums;
using WatchCommonAccessLibrary;
using FenleLix.Factories;

namespace FenleLix.ViewModels.TreeViewModels
{
    public class ParameterCatalogueViewModel : BaseTreeNodeViewModel, ITreeNodeCatalog
    {
        private bool _isNodeExpanded;

        private readonly AccessRights _accessRights;
        private List<ITreeNode> _children;
        private Statuses _status;
        private readonly ObservableCollection<IContextCommand> _contextCommand = new ObservableCollection<IContextCommand>();

        public ParameterCatalogueViewModel(ParameterCatalogue catalogue, ITypableValueFactory factory, IEnumerable<ITreeNode> children = null)
        {
            // A null catalogue makes the constructor return before anything is assigned, leaving
            // Name unset and Children null.
            if (catalogue == null)
                return;

            _accessRights = catalogue.AccessRights;
            Name = catalogue.Name;
            Children = new List<ITreeNode>();
            if (children != null)
                Children.AddRange(children);

            // Each child is cast to BaseTreeNodeViewModel, so every child must derive from it or
            // the cast throws InvalidCastException.
            foreach (ITreeNode vm in Children)
            {
                ((BaseTreeNodeViewModel)vm).ValueChanged += ChildVmOnValueChanged;
                ((BaseTreeNodeViewModel)vm).PropertyChanged += ParameterVmOnPropertyChanged;
            }
        }

        public string Name { get; private set; }
        internal bool IsChanged { get; private set; }


        internal bool IsNodeExpanded
        {
            get
            {
                return _isNodeExpanded;
            }
            set
            {
                if (_isNodeExpanded == value)
                    return;

                _isNodeExpanded = value;
                OnPropertyChanged(() => IsNodeExpanded);
            }
        }

        private void ChildVmOnValueChanged(object sender, EventArgs eventArgs)
        {
            // Any Error child makes the catalogue Error. Otherwise any Edited child makes it
            // Edited. For example, children Ok, Edited and Error give Error, and Ok and Edited
            // give Edited.
            if (Children.Any(cat => cat.Status == Statuses.Error)) Status = Statuses.Error;
            else if (Children.Any(cat => cat.Status == Statuses.Edited)) Status = Statuses.Edited;
            else Status = Statuses.Ok;

            // IsChanged is announced after the status is recomputed. OnValueChanged then forwards
            // the edit to whatever is subscribed to this catalogue, such as a parent catalogue.
            OnPropertyChanged(() => IsChanged);
            OnValueChanged();
        }

        private void ParameterVmOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // The comparison is a plain string against "Status". Every other property change of a
            // child is ignored here, and no ValueChanged is forwarded.
            if (propertyChangedEventArgs.PropertyName != "Status")
                return;
            if (Children.Any(cat => cat.Status == Statuses.Error)) Status = Statuses.Error;
            else if (Children.Any(cat => cat.Status == Statuses.Edited)) Status = Statuses.Edited;
            else Status = Statuses.Ok;
        }

        private bool IsCollectionEmpty
        {
            get { return !Children.Any(); }
        }

        internal bool IsAnyParameterVisible
        {
            get { return Children.Any(par => par.IsVisible); }
        }

        public bool IsVisible
        {
            // Hidden only when the catalogue has no children or its own rights are Hidden. Unlike
            // parameters and attributes, Dependent rights do not hide a catalogue.
            get { return !IsCollectionEmpty && !(_accessRights == AccessRights.Hidden); }
        }

        public Statuses Status
        {
            get
            {
                // While the field still holds N, the getter derives the status from the children
                // and caches it. After that, only the setter changes it.
                if (_status == Statuses.N)
                {
                    if (Children.Any(cat => cat.Status == Statuses.Error)) _status = Statuses.Error;
                    else if (Children.Any(cat => cat.Status == Statuses.Edited)) _status = Statuses.Edited;
                    else _status = Statuses.Ok;
                }
                return _status;
            }
            set
            {
                // Setting the same value raises nothing, so repeated recomputation with no change
                // stays silent.
                if (_status == value)
                    return;
                _status = value;
                OnPropertyChanged(() => Status);
            }
        }

        public List<ITreeNode> Children
        {
            get { return _children; }
            private set { _children = value; }
        }

        public ObservableCollection<IContextCommand> ContextCommand
        {
            get { return _contextCommand; }
        }

        public bool IsEnabled
        {
            get { return true; }
        }
        /// <summary>
        /// Any two catalogues match, whatever their contents.
        /// </summary>
        public bool CompareType(ITreeNode node)
        {
            return node is ParameterCatalogueViewModel;
        }

        public string DataTemplate
        {
            get
            {
                return "DefaultTemplate";
            }
        }

        public override string ToString()
        {
            return string.Format("{0} -> {1}", Name, base.ToString());
        }
    }
}
