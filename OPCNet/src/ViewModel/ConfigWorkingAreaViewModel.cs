/*
 * Keeps the configuration working area in step with the current selection of tree elements. The
 * selection arrives through the constructor, the setter or a broadcast message carrying a list of
 * view models. Each new selection is subscribed to for property changes, and a fresh plugin tree
 * view is built over the combined node catalogs of the selected elements. The tag grid, title and
 * tab visibility are then re-announced, and the tags tab falls back to the property tab whenever
 * the selection has no tags to show. Tree nodes are disposed when they are rebuilt, log view
 * models on each read, and both again in Disposing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using OPCNet.Communication.Logging.Interfaces;
using OPCNet.Common;
using OPCNet.Logging;
using OPCNet.Model.Configuration;
using OPCNet.ViewModel.Base;
using OPCNet.ViewModel.TreeElements;
using OPCNet.ViewModel.TreeElements.Grid;
using PluginsCommonAccessLibrary;
using OPCNet.TreeViewModule;

namespace OPCNet.ViewModel
{
    public class ConfigWorkingAreaViewModel : BaseWorkingAreaViewModel
    {
        private readonly ILoggingComm _loggingComm;
        private readonly ILoggingSys _loggingSys;
        private IEnumerable<ITreeNode> _treeNodes;
        private readonly ITreeViewModule _treePlugin;
        /// <summary>
        /// Elements currently subscribed to through SelectedElementPropertyChanged; the setter
        /// unsubscribes from the old list before replacing it.
        /// </summary>
        private IList<ViewModelBase> _selectedElements;
        /// <summary>
        /// Index 1 is the tags tab: the setter and SelectedElementTagsGrid move it back to 0 when
        /// there are no tags to show.
        /// </summary>
        private int _tabSelectedIndex;
        /// <summary>
        /// The last log view models handed out, kept so that the next read and Disposing can
        /// dispose them.
        /// </summary>
        private MessageLogViewModel _logMessages;
        private MessageLogViewModel _logMessagesAlert;

        public ConfigWorkingAreaViewModel(ILoggingComm loggingComm, ILoggingSys loggingSys, ITreeViewModule treePlugin, IEnumerable<ViewModelBase> initSelectedElements = null)
        {
            _loggingComm = loggingComm;
            _loggingSys = loggingSys;
            _treePlugin = treePlugin;
            // The list is copied, so later changes to the caller's collection do not alter the
            // selection. Assignment goes through the setter so that the elements get subscribed
            // and the view gets built.
            if (initSelectedElements != null)
            {
                SelectedElements = new List<ViewModelBase>(initSelectedElements);
            }
            else
            {
                SelectedElements = new List<ViewModelBase>();
            }
            // Any message of this exact type sent through the default messenger replaces the whole
            // selection with a copy of its content.
            Messenger.Default.Register<GenericMessage<IEnumerable<ViewModelBase>>>(
                this, (x) => { SelectedElements = new List<ViewModelBase>(x.Content); });
        }

        public ITreeView SelectedElementView { get; private set; }

        public override IList<ViewModelBase> SelectedElements
        {
            get { return _selectedElements; }
            set
            {
                if (_selectedElements != null)
                {
                    // This still reads the old list, because the field is replaced only below;
                    // without this loop the old elements would keep this view model referenced
                    // through their handlers.
                    foreach (var o in SelectedElements)
                    {
                        o.PropertyChanged -= SelectedElementPropertyChanged;
                    }
                }
                _selectedElements = value;
                foreach (var o in SelectedElements)
                {
                    o.PropertyChanged += SelectedElementPropertyChanged;
                }
                CreateSelectedElementView();
                RaisePropertyChanged(() => SelectedElementTagsGrid);
                RaisePropertyChanged(() => CurrentObjectTitle);
                RaisePropertyChanged(() => TabPropertyVisible);
                RaisePropertyChanged(() => TabTagsVisible);
                // Keeps the tags tab only when it has something to show. One selected device whose
                // element has no TagElement children gives a count of 0, so the index goes to 0. A
                // selection containing anything other than a BaseElementViewModel also goes to 0.
                // An empty selection passes All and counts 0, so it goes to 0 too.
                if (TabSelectedIndex == 1)
                {
                    if (SelectedElements.All(e => e is BaseElementViewModel))
                    {
                        if (SelectedElements.SelectMany(e => ((BaseElementViewModel) e).Element.FindChildren<TagElement>()).Count() == 0)
                        {
                            TabSelectedIndex = 0;
                        }
                    }
                    else
                    {
                        TabSelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Disposes each node that implements IDisposable and then recurses into its children, so
        /// the whole subtree is released. Nodes with null children end the recursion.
        /// </summary>
        private void DisposeTreeNodes(IEnumerable<ITreeNode> trees)
        {
            foreach (var tree in trees)
            {
                (tree as IDisposable)?.Dispose();
                if (tree.Children != null)
                {
                    DisposeTreeNodes(tree.Children);
                }
            }
        }

        private void SelectedElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only three property names are acted on; any other change from a selected element is
            // ignored.
            if (e.PropertyName == "DeviceCategories")
            {
                RaisePropertyChanged("DeviceCategories");
            }
            if (e.PropertyName == "ChildElements")
            {
                // Only the first selected element decides. The same two properties are
                // re-announced for each of the three types, and any other type raises nothing.
                switch (SelectedElements.FirstOrDefault())
                {
                    case TagGroupElementViewModel tagGroupElement:
                        RaisePropertyChanged(() => TabTagsVisible);
                        RaisePropertyChanged(() => SelectedElementTagsGrid);
                        break;
                    case TagElementViewModel tagElement:
                        RaisePropertyChanged(() => TabTagsVisible);
                        RaisePropertyChanged(() => SelectedElementTagsGrid);
                        break;
                    case DeviceElementViewModel deviceElement:
                        RaisePropertyChanged(() => TabTagsVisible);
                        RaisePropertyChanged(() => SelectedElementTagsGrid);
                        break;
                }
            }
            if (e.PropertyName == "TreeNodeCatalogs")
            {
                // The catalogs feed the plugin view, so a change to them needs a new view.
                CreateSelectedElementView();
            }
        }

        private void CreateSelectedElementView()
        {
            // Old nodes are disposed before the field is overwritten, since no other reference to
            // them is kept here.
            if (_treeNodes != null && _treeNodes.Any())
            {
                DisposeTreeNodes(_treeNodes);
            }
            // Elements that do not implement ITreeNodeParameters contribute null to the sequence
            // handed to TreeNodeFactory.Combine.
            _treeNodes = SelectedElements != null
                ? TreeNodeFactory.Combine(SelectedElements.Select(e => (e as ITreeNodeParameters)?.TreeNodeCatalogs))
                : new List<ITreeNode>();
            // A new view is created on every call, and the change is announced so that the bound
            // view switches to it.
            SelectedElementView = _treePlugin.CreateView();
            SelectedElementView.ViewModel.ShowRootTreeNodes(_treeNodes);
            RaisePropertyChanged(() => SelectedElementView);
        }

        /// <summary>
        /// Returns a grid only when three things hold: the first element is a tag group, tag or
        /// device view model; every selected element is a BaseElementViewModel; and their tag lists
        /// together hold at least one tag. Otherwise it returns null. Two tag groups with 3 and 2
        /// tags give one grid of 5 tags. An empty selection gives null because the first element is
        /// null.
        /// </summary>
        private GridTagsElementViewModel CreateElementTagsGrid(IList<ViewModelBase> selectedElements)
        {
            ViewModelBase element = selectedElements.FirstOrDefault();
            switch (element)
            {
                case TagGroupElementViewModel tagGroupElement:
                    if ((SelectedElements != null) && SelectedElements.All(e => e is BaseElementViewModel))
                    {
                        var tags = SelectedElements
                            .SelectMany(e => (e as BaseElementViewModel)?.TagsList)
                            .ToList();
                        if (tags.Any())
                        {
                            return new GridTagsElementViewModel(tags);
                        }
                    }
                    break;
                case TagElementViewModel tagElement:
                    if ((SelectedElements != null) && SelectedElements.All(e => e is BaseElementViewModel))
                    {
                        var tags = SelectedElements
                            .SelectMany(e => (e as BaseElementViewModel)?.TagsList)
                            .ToList();
                        if (tags.Any())
                        {
                            return new GridTagsElementViewModel(tags);
                        }
                    }
                    break;
                case DeviceElementViewModel deviceElement:
                    if ((SelectedElements != null) && SelectedElements.All(e => e is BaseElementViewModel))
                    {
                        var tags = SelectedElements
                            .SelectMany(e => (e as BaseElementViewModel)?.TagsList)
                            .ToList();
                        if (tags.Any())
                        {
                            return new GridTagsElementViewModel(tags);
                        }
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Builds a new grid on each read. As a side effect it moves the tags tab back to 0 when
        /// there is nothing to show; TabTagsVisible reads it as well.
        /// </summary>
        public GridTagsElementViewModel SelectedElementTagsGrid
        {
            get
            {
                var grid = CreateElementTagsGrid(SelectedElements);
                if (grid == null && TabSelectedIndex == 1)
                {
                    TabSelectedIndex = 0;
                }
                return grid;
            }
        }

        public int TabSelectedIndex
        {
            get { return _tabSelectedIndex; }
            set
            {
                // Notifies only on a real change, so resetting to 0 when the index is already 0
                // raises nothing.
                if (_tabSelectedIndex != value)
                {
                    _tabSelectedIndex = value;
                    RaisePropertyChanged(() => TabSelectedIndex);
                }
            }
        }

        public override string CurrentObjectTitle
        {
            get
            {
                // With one selected element named Line1, the result is the helper's title, a colon
                // and Line1. With several elements it is the title alone. A single element that is
                // not a BaseElementViewModel, or a null title, gives an empty string.
                var title = HelperTypeViewModelElement.ToTitle(SelectedElements.FirstOrDefault());
                if (title != null)
                {
                    if (SelectedElements.Count > 1)
                    {
                        return $"{title}";
                    }
                    if (SelectedElements.Count == 1)
                    {
                        if (SelectedElements.First() is BaseElementViewModel)
                        {
                            return $"{title}: {(SelectedElements.First() as BaseElementViewModel)?.Name}";
                        }
                    }
                }
                return string.Empty;
            }
        }

        public bool TabTagsVisible
        {
            get { return SelectedElementTagsGrid != null; }
        }

        public bool TabPropertyVisible
        {
            // A null list makes the comparison false rather than throwing.
            get { return SelectedElements?.Count() > 0; }
        }

        public MessageLogViewModel LogMessages
        {
            // Every read disposes the previous log view model and creates a new one over both
            // loggers; LogMessagesAlert differs only in passing true as the last argument.
            get
            {
                _logMessages?.Dispose();
                _logMessages = new MessageLogViewModel(_loggingComm, _loggingSys, false);
                return _logMessages;
            }
        }

        public MessageLogViewModel LogMessagesAlert
        {
            get
            {
                _logMessagesAlert?.Dispose();
                _logMessagesAlert = new MessageLogViewModel(_loggingComm, _loggingSys, true);
                return _logMessagesAlert;
            }
        }

        /// <summary>
        /// Detaches from the selected elements so they do not keep this view model alive; the nodes
        /// of the plugin view and the logs are disposed here.
        /// </summary>
        protected override void Disposing()
        {
            foreach (var o in SelectedElements)
            {
                o.PropertyChanged -= SelectedElementPropertyChanged;
            }
            if (_treeNodes != null) DisposeTreeNodes(_treeNodes);
            _logMessages?.Dispose();
            _logMessagesAlert?.Dispose();
            base.Disposing();
        }

    }
}
