/*
 * After an element is added, an AdditionalActionMessage brings that element and the action into
 * this area, which then lists follow-up actions and a parameter tree built by the two factories.
 * Show always closes the previous content first, so handlers and parameter nodes are released
 * before new ones are taken. The parameter view is built lazily on first read and dropped on
 * close, and the element's change events keep the action list current.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using OPCNet.Common;
using OPCNet.Common.TypeData;
using OPCNet.ViewModel.AdditionalActions.Factory;
using OPCNet.ViewModel.TreeElements;
using PluginsCommonAccessLibrary;

namespace OPCNet.ViewModel.AdditionalActions
{
    /// <summary>
    /// Область дополнительных действий: после добавления элемента показывает его главные параметры и что можно
    /// сделать дальше (действия следуют за элементом: у узла - шаблоны его протокола); закрывается командой или
    /// следующим сообщением.
    /// </summary>
    public class AdditionalActionsAreaViewModel : ViewModelBase
    {
        private readonly IFactoryAdditionalActions _factoryActions;
        private readonly IFactoryAdditionalActionParameters _factoryParameters;
        /// <summary>
        /// Parameter nodes owned by the area; they are disposed and replaced on every close.
        /// </summary>
        private IEnumerable<ITreeNode> _parameters = new List<ITreeNode>();
        private ITreeView _parametersView;
        private TypeActionOnElement _action;

        public AdditionalActionsAreaViewModel(IFactoryAdditionalActions factoryActions, IFactoryAdditionalActionParameters factoryParameters)
        {
            _factoryActions = factoryActions;
            _factoryParameters = factoryParameters;
            Actions = new List<AdditionalActionViewModel>();
            CloseCommand = new RelayCommand(Close);
            // The area listens for the message for its whole life, and each message replaces what
            // is shown.
            Messenger.Default.Register<AdditionalActionMessage>(this, Show);
        }

        public BaseElementViewModel Element { get; private set; }

        public string Title => Element == null ? string.Empty : $"{HelperTypeViewModelElement.ToTitle(Element)}: {Element.Name}";

        public List<AdditionalActionViewModel> Actions { get; private set; }

        public bool IsVisible => Element != null;

        /// <summary>
        /// Показ параметров элемента: создаётся, когда его запрашивают, модулем дерева из локатора служб.
        /// </summary>
        public ITreeView ParametersView
        {
            get
            {
                // Built only when it is read while an element is shown; Raise announces
                // ParametersView, so a bound view reads it and causes creation after Show.
                if (_parametersView == null && Element != null)
                {
                    _parametersView = ServiceLocator.Current.GetInstance<ITreeViewModule>().CreateView();
                    _parametersView.ViewModel.ShowRootTreeNodes(_parameters);
                }
                return _parametersView;
            }
        }

        public ICommand CloseCommand { get; }

        private void Show(AdditionalActionMessage message)
        {
            // Closing first detaches the previous element's handler and disposes its parameter
            // nodes; without it, each message would add another subscription.
            Close();
            Element = message.Element;
            _action = message.Action;
            Element.PropertyChanged += ElementPropertyChanged;
            Actions = _factoryActions.GetActions(message.Element, message.Action).ToList();
            _parameters = _factoryParameters.GetParameters(message.Element, message.Action).ToList();
            Raise();
        }

        private void Close()
        {
            if (Element != null) Element.PropertyChanged -= ElementPropertyChanged;
            // Disposing the nodes detaches their handlers from the element's own nodes; a copy of
            // the sequence is iterated.
            _parameters.ToList().ForEach(n => (n as IDisposable)?.Dispose());
            _parameters = new List<ITreeNode>();
            // Dropping the view makes the next Show build a new one over the new parameters.
            _parametersView = null;
            Element = null;
            Actions = new List<AdditionalActionViewModel>();
            Raise();
        }

        private void ElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to device templates alter the actions, because node actions are built
            // from DeviceTemplates.
            if (e.PropertyName != nameof(NodeElementViewModel.DeviceTemplates)) return;
            // Rebuilt with the action stored at Show, because the handler has no message.
            Actions = _factoryActions.GetActions(Element, _action).ToList();
            RaisePropertyChanged(nameof(Actions));
        }

        private void Raise()
        {
            RaisePropertyChanged(nameof(Element));
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(Actions));
            RaisePropertyChanged(nameof(IsVisible));
            RaisePropertyChanged(nameof(ParametersView));
        }
    }
}
