/*
 * Runtime working area that follows the selection of runtime tree objects, received through the
 * constructor, the setter or a broadcast message. It exposes the tags of the selected objects as a
 * grid built over the core's Wrapper. The grid, device list and both log view models are rebuilt
 * on each read, each rebuild disposing the one before, and Disposing releases the last ones.
 * Unlike the configuration area, it does not subscribe to the selected elements' property changes.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using OPCNet.Common;
using OPCNet.Core;
using OPCNet.Logging;
using OPCNet.ViewModel.TreeObjects;
using OPCNet.ViewModel.TreeObjects.Grid;

namespace OPCNet.ViewModel
{
    public class RuntimeWorkingAreaViewModel : BaseWorkingAreaViewModel
    {
        private readonly ServerCore _core;
        private readonly ILoggingSys _loggingSys;
        /// <summary>
        /// Passed to every tag grid built here.
        /// </summary>
        private readonly bool _canModifyTags;
        private IList<ViewModelBase> _selectedElements;
        /// <summary>
        /// The grid handed out by the last read of SelectedElementTagsGrid, owned here until the
        /// next read or Disposing.
        /// </summary>
        private GridTagsViewModel _selectedElementTagsGrid;
        private RuntimeDeviceListViewModel _devices;
        private MessageLogViewModel _logMessages;
        private MessageLogViewModel _logMessagesAlert;

        public RuntimeWorkingAreaViewModel(ServerCore core, ILoggingSys loggingSys, bool canModifyTags, IEnumerable<ViewModelBase> initSelectedElements = null)
        {
            _core = core;
            _loggingSys = loggingSys;
            // The list is copied so the caller's collection is not shared.
            if (initSelectedElements != null)
            {
                SelectedElements = new List<ViewModelBase>(initSelectedElements);
            }
            else
            {
                SelectedElements = new List<ViewModelBase>();
            }
            _canModifyTags = canModifyTags;
            // Any message of this type on the default messenger replaces the selection with a copy
            // of its content.
            Messenger.Default.Register<GenericMessage<IEnumerable<ViewModelBase>>>(
                this, (x) => { SelectedElements = new List<ViewModelBase>(x.Content); });
        }

        public override IList<ViewModelBase> SelectedElements
        {
            get { return _selectedElements; }
            set
            {
                // Only notifies; the grid itself is built when a binding reads
                // SelectedElementTagsGrid.
                _selectedElements = value;
                RaisePropertyChanged(() => SelectedElementTagsGrid);
                RaisePropertyChanged(() => SelectedElements);
                RaisePropertyChanged(() => CurrentObjectTitle);
            }
        }

        public GridTagsViewModel SelectedElementTagsGrid
        {
            get
            {
                // An empty selection passes All, so it yields a grid over an empty tag list rather
                // than null. Two device objects with 4 and 1 tags give a grid of 5 tags in
                // selection order.
                if ((SelectedElements != null) && SelectedElements.All(e => e is BaseObjectViewModel))
                {
                    var tags = SelectedElements.SelectMany(e => (e as BaseObjectViewModel)?.Object.TagsList).ToList();
                    // The grid built by the previous read is disposed, as the view shows the new one.
                    _selectedElementTagsGrid?.Dispose();
                    _selectedElementTagsGrid = new GridTagsViewModel(_core.Wrapper, tags, _canModifyTags);
                    return _selectedElementTagsGrid;
                }
                else
                {
                    // A selection containing any other view model type drops the grid.
                    _selectedElementTagsGrid?.Dispose();
                    _selectedElementTagsGrid = null;
                }
                return null;
            }
        }

        public override string CurrentObjectTitle
        {
            get
            {
                // Several elements give the title alone, and one BaseObjectViewModel gives the
                // title, a colon and its name. Anything else, or a null title, gives an empty
                // string.
                var title = HelperTypeViewModelElement.ToTitle(SelectedElements.FirstOrDefault());
                if (title != null)
                {
                    if (SelectedElements.Count > 1)
                    {
                        return $"{title}";
                    }
                    if (SelectedElements.Count == 1)
                    {
                        if (SelectedElements.First() is BaseObjectViewModel)
                        {
                            return $"{title}: {(SelectedElements.First() as BaseObjectViewModel)?.Name}";
                        }
                    }
                }
                return string.Empty;
            }
        }

        public RuntimeDeviceListViewModel Devices
        {
            get
            {
                // Each read creates a new device list over the core and disposes the previous one,
                // and with it the previous device view models.
                _devices?.Dispose();
                _devices = new RuntimeDeviceListViewModel(_core);
                return _devices;
            }
        }

        public MessageLogViewModel LogMessages
        {
            get
            {
                // Each read replaces and disposes the previous log view model; the alert variant
                // passes true as the last argument.
                _logMessages?.Dispose();
                _logMessages = new MessageLogViewModel(_core.LogComm, _loggingSys, false);
                return _logMessages;
            }
        }

        public MessageLogViewModel LogMessagesAlert
        {
            get
            {
                _logMessagesAlert?.Dispose();
                _logMessagesAlert = new MessageLogViewModel(_core.LogComm, _loggingSys, true);
                return _logMessagesAlert;
            }
        }

        /// <summary>
        /// The last device list, logs and tag grid are disposed here.
        /// </summary>
        protected override void Disposing()
        {
            _devices?.Dispose();
            _logMessages?.Dispose();
            _logMessagesAlert?.Dispose();
            _selectedElementTagsGrid?.Dispose();
            base.Disposing();
        }
    }
}
