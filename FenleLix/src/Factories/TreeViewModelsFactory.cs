/*
 * Builds the view-model tree for a device's parameter catalogue and attaches "add to watch"
 * context commands to its nodes. ConstructTree walks the catalogue recursively, wrapping each
 * sub-catalogue and each parameter, and each command hands its parameters to the add action passed
 * in at construction. The commands are only enabled while the device is not using offline
 * communication. A separate table of Action-to-Type registrations can be filled at construction or
 * later and changed at any time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm;
using Jalmenex.UI.Framework.Converters;
using FenleLix.Classes;
using FenleLix.Properties;
using FenleLix.ViewModels.TreeViewModels;
using PluginsCommonAccessLibrary;
using UIThemes;

namespace FenleLix.Factories
{
    public class TreeViewModelsFactory
    {
        private readonly ITypableValueFactory _typableFactory;
        private readonly Action<Parameter, Device> _addParameterAction;
        /// <summary>
        /// Keyed by the action itself. Registering the same action again replaces its type rather
        /// than adding a second entry.
        /// </summary>
        private Dictionary<Action, Type> _commands = new Dictionary<Action, Type>();

        public TreeViewModelsFactory(ITypableValueFactory typableFactory, Action<Parameter, Device> addParameterAction, IEnumerable<Tuple<Action, Type>> commands)
        {
            _typableFactory = typableFactory;
            _addParameterAction = addParameterAction;
            // A null or empty sequence leaves the dictionary empty. With duplicate actions, the
            // last tuple wins.
            if (commands == null || !commands.Any())
            {
                return;
            }
            foreach (var cmd in commands)
            {
                _commands[cmd.Item1] = cmd.Item2;
            }
        }

        public ParameterCatalogueViewModel ConstructTree(ParameterCatalogue rootCatalog, Device device, ITypableValueFactory typableFactory = null)
        {
            // A factory passed to this call takes precedence for this tree only. Otherwise the
            // factory given at construction is used.
            return RecursiveCatalogCreation(rootCatalog, typableFactory ?? _typableFactory, device);
        }

        public void RegisterCommand(Action command, Type type)
        {
            _commands[command] = type;
        }

        public void UnregisterCommand(Action command)
        {
            if (_commands.ContainsKey(command))
            {
                _commands.Remove(command);
            }
        }

        public void ClearCommands()
        {
            // Swaps in a fresh dictionary instead of clearing the old one.
            _commands = new Dictionary<Action, Type>();
        }

        /// <summary>
        /// Children are added with all sub-catalogues first, each fully built by recursion, and
        /// then the catalogue's own parameters. Each catalogue node gets its bulk watch command
        /// after its children exist.
        /// </summary>
        private ParameterCatalogueViewModel RecursiveCatalogCreation(ParameterCatalogue catalog, ITypableValueFactory factory, Device device)
        {
            var children = new ObservableCollection<ITreeNode>();

            foreach (var childCatalog in catalog.SubCatalogues)
            {
                children.Add(RecursiveCatalogCreation(childCatalog, factory, device));
            }

            foreach (var parameter in catalog.Parameters)
            {
                var item = new ParameterViewModel(parameter, factory);
                children.Add(item);
                var icon = (ImageSource)new BitmapToImageSourceConverter().Convert(Icons16Pixel.AddToMonitoringBackground, typeof(ImageSource), null, CultureInfo.CurrentCulture);
                // The lambdas capture the current parameter and the device. The command can
                // execute only when the parameter has communication parameters and the device's
                // communication is not DeviceOfflineCommunication, so offline devices or
                // parameters without communication data leave it disabled.
                item.ContextCommand.Add(new TreeContextCommand(MainResources.AddParameterToWatchTxt, string.Empty, new DelegateCommand(() =>
                {
                    _addParameterAction(parameter, device);
                }, () => parameter.CommunicationParameters != null && !(device.DeviceCommunication is DeviceOfflineCommunication)), icon));
            }

            var result = new ParameterCatalogueViewModel(catalog, factory, children);

            AddChildrenParametersToWatch(result, device);
            return result;
        }

        private void AddChildrenParametersToWatch(ParameterCatalogueViewModel result, Device device)
        {
            // The CanExecute test only checks that the node has any children. It does not check
            // that any of them would pass the GetLocalParameters filter, so running it can add
            // nothing.
            result.ContextCommand.Add(new TreeContextCommand(MainResources.AddParametersFromCatalogToWatchTxt, string.Empty,
                    new DelegateCommand(() =>
                    {
                        // A new list is passed on each execution, so repeated clicks do not reuse
                        // parameters collected earlier.
                        var locals = new List<Parameter>();
                        foreach (var parameter in GetLocalParameters(result, locals))
                        {
                            _addParameterAction.Invoke(parameter, device);
                        }
                    },
                    () => result.Children.Any() && !(device.DeviceCommunication is DeviceOfflineCommunication)),
                    (ImageSource)new BitmapToImageSourceConverter().Convert(Icons16Pixel.AddToMonitoringBackground, typeof(ImageSource), null, CultureInfo.CurrentCulture)));
        }

        /// <summary>
        /// Collects this node's visible parameters that have communication parameters, then
        /// recurses depth-first into child catalogues, appending to the same list. The list passed
        /// in is also returned. For example, a catalogue with one visible parameter and a
        /// sub-catalogue holding two more yields three entries, this node's first.
        /// </summary>
        internal static List<Parameter> GetLocalParameters(ParameterCatalogueViewModel catalog, List<Parameter> localParameters)
        {
            localParameters.AddRange(catalog.Children.OfType<ParameterViewModel>().Where(paramVm => paramVm.IsVisible)
                .Select(paramVm => paramVm.Parameter).Where(parameter => parameter.CommunicationParameters != null));
            foreach (var localCatalog in catalog.Children.OfType<ParameterCatalogueViewModel>())
            {
                GetLocalParameters(localCatalog, localParameters);
            }
            return localParameters;
        }
    }
}
