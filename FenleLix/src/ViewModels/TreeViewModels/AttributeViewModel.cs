/*
 * Wraps one configuration Attribute as a leaf in the settings tree. The displayed value is an
 * ITypableValue built by the factory from the attribute. Writing Value pushes the wrapper's
 * ModelValue back into the Attribute, marks the node as changed and raises ValueChanged, which a
 * parent ParameterViewModel forwards up the tree. Visibility, editability and the data template
 * name are all read from the attribute's access rights and type.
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
    public class AttributeViewModel : BaseTreeNodeViewModel, IDataErrorInfo, ITreeNodeAttribute, ITemplateElement
    {
        private readonly ObservableCollection<IContextCommand> _contextCommand = new ObservableCollection<IContextCommand>();
        /// <summary>
        /// Attributes are leaves, so this list starts empty and nothing in this class adds to it.
        /// </summary>
        private List<ITreeNode> _children = new List<ITreeNode>();
        private ITypableValue _value;
        private bool _isChanged;

        public AttributeViewModel(Attribute attribute, ITypableValueFactory factory)
        {
            Attribute = attribute;
            // The wrapper is created once here and replaced only by the Value setter. It is not
            // rebuilt from Attribute on later reads.
            _value = factory.CreateITypableValue(attribute);
            ElementPossibleValues = new ObservableCollection<Enum>();
        }

        public Attribute Attribute { get; private set; }

        public string Name
        {
            get { return Attribute.Name; }
        }

        public ITypableValue Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Order matters here. The model is updated and IsChanged set before ValueChanged
                // fires, so handlers that recompute Status already see Edited.
                _value = value;
                Attribute.Value = value.ModelValue;
                IsChanged = true;
                OnValueChanged();

                OnPropertyChanged(() => Value);
            }
        }

        /// <summary>
        /// Only another AttributeViewModel can match. The actual comparison is left to the two
        /// typed values.
        /// </summary>
        public bool CompareType(ITreeNode node)
        {
            if (!(node is AttributeViewModel))
                return false;
            var nodeItem = (AttributeViewModel)node;
            return Value.CompareType(nodeItem.Value);
        }

        public List<ITreeNode> Children
        {
            get { return _children; }
        }

        public ObservableCollection<IContextCommand> ContextCommand
        {
            get { return _contextCommand; }
        }

        public ObservableCollection<Enum> ElementPossibleValues { get; private set; }

        public bool IsChanged
        {
            get
            {
                return _isChanged;
            }
            set
            {
                // Raises PropertyChanged only on a real change. Nothing in this class resets the
                // flag to false.
                if (IsChanged == value)
                    return;
                _isChanged = value;
                OnPropertyChanged(() => IsChanged);
            }
        }

        public bool IsVisible
        {
            get
            {
                // Dependent and Hidden rights both hide the attribute. Every other right shows it.
                switch (Attribute.AccessRights)
                {
                    case AccessRights.Dependent:
                        return false;
                    case AccessRights.Hidden:
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Editable for the rights under which a device writes a value (Device.WriteRights).
        /// </summary>
        public bool IsEnabled
        {
            get { return Device.WriteRights.Contains(Attribute.AccessRights); }
        }

        public Statuses Status
        {
            get
            {
                // Error always returns empty in this class, so the result is Ok until a value is
                // written and Edited after that.
                if (!string.IsNullOrEmpty(Error))
                    return Statuses.Error;
                
                return IsChanged ? Statuses.Edited : Statuses.Ok;
            }
        }

        /// <summary>
        /// Declared here as well as in the base class, which it hides; it is raised together with
        /// the base event, so subscribers through either type get the change.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// The base method runs first, so subscribers of the base event are told before subscribers
        /// of the event declared in this class.
        /// </summary>
        private void OnValueChanged()
        {
            base.OnValueChanged();
            if (ValueChanged == null)
                return;
            ValueChanged(this, new EventArgs());
        }

        /// <summary>
        /// Passes through the attribute's AttributeType unchanged.
        /// </summary>
        public ElementType ElementType
        {
            get { return Attribute.AttributeType; }
        }

        public ElementDesiredView DesiredView
        {
            get { return ElementDesiredView.Default; }
        }

        /// <summary>
        /// Attributes never report a column error here.
        /// </summary>
        public string this[string columnName]
        {
            get { return ""; }
        }

        public string Error
        {
            get { return ""; }
        }

        public string DataTemplate
        {
            get
            {
                // Built from the enum member's name plus "Template". The same name-based rule is
                // used by ParameterViewModel when no special view is requested.
                return ElementType + "Template";
            }
        }

        public override string ToString()
        {
            // The base class does not override ToString, so the part after the arrow is the full
            // type name.
            return string.Format("{0} -> {1}", Name, base.ToString());
        }
    }
}
