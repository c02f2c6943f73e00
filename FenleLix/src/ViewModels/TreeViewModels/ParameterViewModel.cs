/*
 * Wraps one configuration Parameter as a tree node whose children are the Parameter's attributes.
 * It listens to the model's StatusChanged and ValueChanged events and turns them into
 * PropertyChanged for Status and Value plus its own ValueChanged. Attribute edits are forwarded
 * upward through AttributeVmOnValueChanged, so a catalogue above sees them. Change tracking and
 * error text live on the Parameter model itself, and this class only reads or writes them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using PluginsCommonAccessLibrary;
using PluginsCommonAccessLibrary.Enums;
using WatchCommonAccessLibrary;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;
using FenleLix.Factories;
using FenleLix.TemplateSelectors;
using ElementType = Configurer.CommonObjects.ConfigurationClasses.ElementType;

namespace FenleLix.ViewModels.TreeViewModels
{
    public sealed class ParameterViewModel : BaseTreeNodeViewModel, IDataErrorInfo, ITreeNodeParameter, ITemplateElement
    {
        private readonly ObservableCollection<IContextCommand> _contextCommand = new ObservableCollection<IContextCommand>();
        private bool _isAttributeVisible;
        private List<ITreeNode> _children;
        private ITypableValueFactory _factory;

        public ParameterViewModel(Parameter parameter, ITypableValueFactory factory)
        {
            Parameter = parameter;
            // These handlers tie this object to the model's events. Nothing in this class
            // unsubscribes them.
            parameter.StatusChanged += OnParameterStatusChanged;
            parameter.ValueChanged += OnParameterValueChanged;
            _factory = factory;
            _children = new List<ITreeNode>();
            foreach (Attribute atr in Parameter.Attributes)
            {
                // Every attribute view model is built with the same factory and hooked so its
                // edits surface as this parameter's ValueChanged.
                var vm = new AttributeViewModel(atr, factory);
                vm.ValueChanged += AttributeVmOnValueChanged;
                _children.Add(vm);
            }
        }

        public Parameter Parameter { get; private set; }


        public string Name
        {
            get { return Parameter.Name; }
        }

        public ITypableValue Value
        {
            get 
            {
                // No wrapper is cached here. Each read asks the factory again, so the value always
                // reflects the current Parameter.
                return _factory.CreateITypableValue(Parameter); 
            }

            set
            {
                // The setter raises PropertyChanged for IsValueError but not for Value. Value's
                // notification comes from OnParameterValueChanged when the Parameter raises
                // ValueChanged.
                IsChanged = true;
                Parameter.Value = value.ModelValue;
                OnValueChanged();
                OnPropertyChanged(()=> IsValueError);
            }
        }
        
        public bool IsChanged
        {
            // Stored on the Parameter model, so the flag survives when this view model is
            // replaced. Only the Value setter sets it here.
            get { return Parameter.IsChanged; }
            private set
            {
                if (Parameter.IsChanged == value)
                    return;

                Parameter.IsChanged = value;
                OnPropertyChanged(() => IsChanged);
            }
        }

        public bool IsValueError
        {
            get { return Parameter.IsValueError; }
        }

        internal bool IsAttributeVisible
        {
            get
            {
                return _isAttributeVisible;
            }
            set
            {
                if (IsAttributeVisible == value)
                    return;
                
                _isAttributeVisible = value;
                OnPropertyChanged(() => IsAttributeVisible);

                // AttributeExpanded is raised only on the switch to true, never when the
                // attributes are collapsed.
                if (value)
                {
                    OnAttributeExpanded();
                }
            }
        }

        public bool IsVisible
        {
            get
            {
                // Hidden and Dependent rights hide the parameter. Every other right shows it.
                switch (Parameter.AccessRights)
                {
                    case AccessRights.Hidden:
                        return false;
                    case AccessRights.Dependent:
                        return false;
                }
                return true;
            }
        }

        public bool IsEnabled
        {
            // Editable only when the parameter's rights are among those listed in
            // Device.WriteRights.
            get { return Device.WriteRights.Contains(Parameter.AccessRights); }
        }

        public bool CompareType(ITreeNode node)
        {
            if (!(node is ParameterViewModel))
                return false;
            var nodeItem = (ParameterViewModel)node;
            // Both Value reads go through the factory. A null Value on this node means no match.
            return Value != null && Value.CompareType(nodeItem.Value);
        }

        public Statuses Status
        {
            get
            {
                // Mapped from the runtime type of the model status. ErrorStatus wins over
                // EditedStatus, and any other status is shown as Ok.
                if (Parameter.Status is ErrorStatus)
                    return Statuses.Error;
                
                if (Parameter.Status is EditedStatus)
                    return Statuses.Edited;

                return Statuses.Ok;
            }
        }

        private void OnParameterStatusChanged(object sender, EventArgs eventArgs)
        {
            OnPropertyChanged(() => Status);
        }

        private void OnParameterValueChanged(object sender, EventArgs e)
        {
            // Raises PropertyChanged for Value before ValueChanged, so bindings update before
            // parent catalogues recompute their status.
            OnPropertyChanged(()=> Value);
            OnValueChanged();
        }

        private void AttributeVmOnValueChanged(object sender, EventArgs eventArgs)
        {
            OnValueChanged();
        }

        public event EventHandler AttributeExpanded;

        private void OnAttributeExpanded()
        {
            if (AttributeExpanded == null)
                return;
            AttributeExpanded(this, new EventArgs());
        }



        public string this[string columnName]
        {
            get 
            { 
                // The "Attributes" column never shows an error. Every other column shows the
                // Parameter's ErrorText.
                if (columnName == "Attributes")
                return ""; 
                return Parameter.ErrorText; }
        }

        public string Error
        {
            get { return Parameter.ErrorText; }
        }

        public ElementType ElementType
        {
            get { return Parameter.ParameterType; }
        }

        internal string Suffix
        {
            get { return Parameter.Suffix; }
        }

        public ElementDesiredView DesiredView
        {
            get { return Parameter.DesiredView; }
        }

        public List<ITreeNode> Children
        {
            get { return _children; }
            // Replacing the list keeps no handlers. Only the attribute view models built in the
            // constructor forward their edits.
            set { _children = value; }
        }

        public ObservableCollection<IContextCommand> ContextCommand
        {
            get { return _contextCommand; }
        }

        public string DataTemplate
        {
            get
            {
                // The BitMask, PhoneNumber and Hex views get fixed templates, checked in that
                // order. Any other view falls back to the element type's name plus "Template", as
                // in AttributeViewModel.
                if (DesiredView == ElementDesiredView.BitMask)
                    return "BitMaskTemplate";

                if (DesiredView == ElementDesiredView.PhoneNumber)
                    return "PhoneTemplate";

                if (DesiredView == ElementDesiredView.Hex)
                    return "HexTemplate";

                return ElementType + "Template";
            }
        }



        public override string ToString()
        {
            return string.Format("{0} -> {1}", Name, base.ToString());
        }
    }
}
