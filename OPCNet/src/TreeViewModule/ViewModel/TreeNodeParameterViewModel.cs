/*
 * Editable tree parameter bound by reflection to one property of a source object. Reads go through
 * the getValue callback. A write converts the typable value's model value to the property type,
 * sets the property, records the old value in the undo journal, marks the node changed and
 * notifies listeners. The node listens to the source's change events for that property, so Dispose
 * must be called to detach it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using GalaSoft.MvvmLight;
using OPCNet.Common.Interfaces;
using PluginsCommonAccessLibrary;
using PluginsCommonAccessLibrary.Enums;

namespace OPCNet.TreeViewModule.ViewModel
{
    /// <summary>
    /// Параметр дерева, который показывает и меняет свойство propertyName объекта source. Новое значение записывается
    /// в свойство (значение модели приводится к типу свойства), изменение - в журнал отмены; затем вызывается onChange
    /// (старое и новое значения). Что запись свойства заменит сверх него, запоминает saveReplaced: отмена возвращает и это.
    /// Статус: Error, если validate вернула текст ошибки, Edited - если параметр изменён.
    /// </summary>
    public class TreeNodeParameterViewModel : ViewModelBase, ITreeNodeParameter, IDisposable
    {
        private readonly object _source;
        private readonly PropertyInfo _property;
        private readonly IUndoManager _undoManager;
        /// <summary>
        /// Callback told when this node becomes changed, with the node as sender.
        /// </summary>
        private readonly Action<object, bool> _setChanged;
        /// <summary>
        /// Value reads only this callback and never _property, so what is shown can differ in form
        /// from what is written.
        /// </summary>
        private readonly Func<ITypableValue> _getValue;
        private readonly Action<ITypableValue, ITypableValue> _onChange;
        private readonly Func<bool> _isVisible;
        private readonly Func<bool> _isEnabled;
        private readonly Func<string> _validate;
        /// <summary>
        /// Called before the write to capture the state the write will replace; the action it
        /// returns goes to the undo journal.
        /// </summary>
        private readonly Func<Action> _saveReplaced;
        private bool _isChanged;

        public TreeNodeParameterViewModel(Guid id, string name, object source, string propertyName, IUndoManager undoManager,
            bool isChanged, Action<object, bool> setChanged, string dataTemplate, Func<ITypableValue> getValue,
            Action<ITypableValue, ITypableValue> onChange = null, IEnumerable<IContextCommand> contextCommands = null,
            Func<bool> isVisible = null, Func<bool> isEnabled = null, Func<string> validate = null, Func<Action> saveReplaced = null)
        {
            Id = id;
            Name = name;
            _source = source;
            // Looked up once by name on the source's runtime type, so the name must be a public
            // property there.
            _property = source.GetType().GetProperty(propertyName);
            _undoManager = undoManager;
            _isChanged = isChanged;
            _setChanged = setChanged;
            DataTemplate = dataTemplate;
            _getValue = getValue;
            _onChange = onChange;
            ContextCommand = new ObservableCollection<IContextCommand>(contextCommands ?? new IContextCommand[0]);
            _isVisible = isVisible;
            _isEnabled = isEnabled;
            _validate = validate;
            _saveReplaced = saveReplaced;
            // Only sources that raise change events are watched; other sources refresh this node
            // only through its own writes or an explicit Refresh.
            if (_source is INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged += SourcePropertyChanged;
            }
        }

        public Guid Id { get; }

        public string Name { get; }

        public string DataTemplate { get; }

        public List<ITreeNode> Children => null;

        public ObservableCollection<IContextCommand> ContextCommand { get; }

        public bool IsVisible => _isVisible?.Invoke() ?? true;

        public bool IsEnabled => _isEnabled?.Invoke() ?? true;

        /// <summary>
        /// Текст ошибки проверки значения; null - значение верно.
        /// </summary>
        public string Error => _validate?.Invoke();

        /// <summary>
        /// A validation error outranks the edited mark.
        /// </summary>
        public Statuses Status => Error != null ? Statuses.Error : _isChanged ? Statuses.Edited : Statuses.Ok;

        public ITypableValue Value
        {
            get { return _getValue(); }
            set
            {
                // The old values are read before anything changes, for onChange and for the undo
                // journal.
                var oldValue = _getValue();
                var oldModelValue = _property.GetValue(_source);
                // Must run before the property is set, while the state to be replaced still
                // exists.
                var restoreReplaced = _saveReplaced?.Invoke();
                var modelValue = value.ModelValue;
                var type = _property.PropertyType;
                // Enumerations carry an int key, which becomes the enum member with that value,
                // e.g. key 2 becomes the member whose value is 2.
                if (type.IsEnum)
                {
                    modelValue = Enum.ToObject(type, modelValue);
                }
                else if (modelValue is IConvertible && !type.IsInstanceOfType(modelValue))
                {
                    modelValue = Convert.ChangeType(modelValue, type);
                }
                _property.SetValue(_source, modelValue);
                // The journal gets the model value read before the write, not the typable value,
                // together with the restore action for the replaced state.
                _undoManager.ChangeProperty(_source, _property.Name, oldModelValue, restoreReplaced);
                // Only this write sets the changed mark; nothing in this class clears it.
                _isChanged = true;
                _setChanged(this, true);
                // onChange gets typable values: the one read before the write and the one passed
                // in.
                _onChange?.Invoke(oldValue, value);
                // Refresh also runs through SourcePropertyChanged when the source reports the
                // change itself.
                Refresh();
            }
        }

        public bool CompareType(ITreeNode node)
        {
            // Parameters match across elements by name and template, which is how Combine finds
            // the shared ones.
            return node is TreeNodeParameterViewModel other && other.Name == Name && other.DataTemplate == DataTemplate;
        }

        /// <summary>
        /// Сообщает показу новое значение и статус (например, когда проверка зависит от других параметров).
        /// </summary>
        public void Refresh()
        {
            RaisePropertyChanged(nameof(Value));
            RaisePropertyChanged(nameof(Status));
            RaisePropertyChanged(nameof(Error));
            RaisePropertyChanged(nameof(IsVisible));
            RaisePropertyChanged(nameof(IsEnabled));
        }

        private void SourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the bound property refresh the node; other properties of the source
            // are ignored.
            if (e.PropertyName == _property.Name)
            {
                Refresh();
            }
        }

        public void Dispose()
        {
            if (_source is INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged -= SourcePropertyChanged;
            }
        }
    }
}
