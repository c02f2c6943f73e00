/*
 * Wraps one configuration element for the tree view and mirrors its child elements as child view
 * models. The constructor subscribes to the element's property changes and child-collection
 * changes. Each collection change rebuilds ChildElements through UpdateChildElements, which keeps
 * the view models of elements that are still present. Edits such as adding, deleting, pasting or
 * renaming change Element.ChildElements or the element first, and only then record the step in
 * UndoManager. Subclasses supply the child view models and the parameter catalogs kept in
 * TreeNodes. Validity is aggregated from those catalogs and the whole child subtree, and Dispose
 * undoes the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using OPCNet.Common;
using OPCNet.Common.Interfaces;
using OPCNet.Common.TypeData;
using OPCNet.Communication.JalmenexCloud.Model;
using OPCNet.Configuration.Devices;
using OPCNet.Localization;
using OPCNet.Model.Configuration;
using OPCNet.Model.Configuration.Additional;
using OPCNet.TreeViewModule;
using OPCNet.TreeViewModule.TypableValue;
using OPCNet.TreeViewModule.ViewModel;
using OPCNet.ViewModel.AdditionalActions;
using OPCNet.ViewModel.Base;
using PluginsCommonAccessLibrary;
using PluginsCommonAccessLibrary.BaseValueTypes;
using PluginsCommonAccessLibrary.Enums;

namespace OPCNet.ViewModel.TreeElements
{
    /// <summary>
    /// Элемент дерева конфигурации: его параметры (каталоги дерева параметров), дочерние элементы, добавление, удаление,
    /// вставка из буфера обмена; каждое изменение записывается в журнал отмены. Дочерние модели представления следуют
    /// за дочерними элементами конфигурации (и при отмене).
    /// </summary>
    public abstract class BaseElementViewModel : ViewModelBase, ITreeObjectViewModel, ITreeNodeParameters, IDisposable
    {
        /// <summary>
        /// Holds a "changed" flag for each property name, shared by every parameter built for that
        /// property. A rebuilt parameter starts with the flag its predecessor left.
        /// </summary>
        private readonly Dictionary<string, bool> _changed = new Dictionary<string, bool>();
        /// <summary>
        /// Stays null until ChildElements is first read; UpdateChildElements and ResetChildElements
        /// replace it.
        /// </summary>
        private ObservableCollection<BaseElementViewModel> _childElements;
        private bool _isExpanded = true;
        private ICommand _addNewChildCommand;

        /// <summary>
        /// Only element is checked for null; the managers and parent are stored as given.
        /// </summary>
        protected BaseElementViewModel(BaseElement element, IUndoManager undoManager, ICopyPasteManager copyPasteManager,
            IStandartDevicesManager standartDevicesManager, BaseElementViewModel parent)
        {
            Element = element ?? throw new ArgumentNullException(nameof(element));
            UndoManager = undoManager;
            CopyPasteManager = copyPasteManager;
            StandartDevManager = standartDevicesManager;
            Parent = parent;
            // Both subscriptions hold this view model from the element, so each view model must be
            // disposed when it leaves the tree.
            Element.PropertyChanged += ElementPropertyChanged;
            Element.ChildElements.CollectionChanged += ElementChildrenChanged;
        }

        public BaseElement Element { get; }

        public BaseElementViewModel Parent { get; }

        protected IUndoManager UndoManager { get; }

        protected ICopyPasteManager CopyPasteManager { get; }

        protected IStandartDevicesManager StandartDevManager { get; }

        /// <summary>
        /// Subclasses fill this list; IsValid checks it, and Dispose disposes the entries that are
        /// IDisposable.
        /// </summary>
        protected List<ITreeNode> TreeNodes { get; } = new List<ITreeNode>();

        public IEnumerable<ITreeNode> TreeNodeCatalogs => TreeNodes;

        public Guid Id => Element.Id;

        public string Name => Element.Name;

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value) return;
                _isExpanded = value;
                RaisePropertyChanged(() => IsExpanded);
            }
        }

        public ObservableCollection<BaseElementViewModel> ChildElements
        {
            get
            {
                // The first read asks the subclass for child view models; later reads return the
                // same collection until it is replaced.
                if (_childElements == null)
                {
                    _childElements = new ObservableCollection<BaseElementViewModel>(GetChildElements());
                }
                return _childElements;
            }
        }

        /// <summary>
        /// Теги поддерева (тег - сам себя).
        /// </summary>
        public List<TagElementViewModel> TagsList => this is TagElementViewModel tag
            ? new List<TagElementViewModel> { tag }
            : ChildElements.SelectMany(c => c.TagsList).ToList();

        /// <summary>
        /// Верны ли все параметры элемента и его поддерева.
        /// </summary>
        public bool IsValid => TreeNodes.All(IsValidNode) && ChildElements.All(c => c.IsValid);

        /// <summary>
        /// Created once on first use, with CanAddNewChild as its enable check.
        /// </summary>
        public ICommand AddNewChildCommand => _addNewChildCommand ?? (_addNewChildCommand = new RelayCommand(AddNewChild, CanAddNewChild));

        protected abstract IEnumerable<BaseElementViewModel> GetChildElements();

        protected abstract void AddNewChild();

        protected virtual bool CanAddNewChild()
        {
            return true;
        }

        /// <summary>
        /// Группа облака становится группой тегов, параметр - тегом (для группы возвращается её модель представления).
        /// </summary>
        public virtual BaseElementViewModel AddChildFromJalmenexCloud(BaseCloudNode cloudNode)
        {
            // A group maps to a GroupElement, a parameter to a TagElement; any other node type
            // throws ArgumentException.
            var group = cloudNode as CloudGroup;
            if (group != null)
                return AddGroupFromJalmenexCloud(group);

            var parameter = cloudNode as CloudParameter;
            if (parameter != null)
                return AddTagFromJalmenexCloud(parameter);

            throw new ArgumentException($@"Invalid argument type: {cloudNode.GetType()}", nameof(cloudNode));
        }

        private BaseElementViewModel AddGroupFromJalmenexCloud(CloudGroup node)
        {
            // A null or empty cloud name becomes the first free "Group1", "Group2"..., since the
            // type name minus "Element" is "Group". The child gets the parameters of its node's
            // protocol family before it is added.
            var el = Element.CreateNewChild<GroupElement>(node.Name);
            // Adding sets the child's ParentElement and fires ElementChildrenChanged before the
            // undo step is recorded.
            Element.ChildElements.Add(el);
            UndoManager.AddElement(Element.ChildElements, el);
            UpdateChildElements();
            // The new group's view model is taken as the last TagGroupElementViewModel after the
            // rebuild, which assumes UpdateChildElements keeps ChildElements in
            // Element.ChildElements order. Cloud children are only added if that lookup finds
            // one; a null is returned otherwise.
            var childVm = ChildElements.OfType<TagGroupElementViewModel>().LastOrDefault();
            if (childVm != null)
                foreach (var childCloudNode in node.ChildNodes)
                    childVm.AddChildFromJalmenexCloud(childCloudNode);
            return childVm;
        }

        private BaseElementViewModel AddTagFromJalmenexCloud(CloudParameter node)
        {
            var el = Element.CreateNewChild<TagElement>(node.Name);
            el.AccessPermissions = node.AccessPermissions;
            el.TypeDataValue = node.TypeDataValue;
            // The cast gives null unless the protocol adaptation produced cloud parameters, in
            // which case ExtId keeps its default 0.
            var tagParams = el.TagParams as TagJalmenexCloudParams;
            if (tagParams != null)
                tagParams.ExtId = node.Id;

            Element.ChildElements.Add(el);
            UndoManager.AddElement(Element.ChildElements, el);
            // Tags have no children to fill, so callers get a view model only back for groups.
            return null;
        }

        /// <summary>
        /// Дочерние модели представления - по дочерним элементам; модели уже показанных элементов остаются.
        /// </summary>
        public void UpdateChildElements()
        {
            // Example: old view models exist for elements X and Y, and the element now has
            // children X and Z. GetChildElements gives fresh fX and fZ, the kept list becomes [old
            // X, fZ], and fX and old Y are disposed. Matching is by element reference, so expanded
            // state and parameters of X survive.
            var old = _childElements?.ToList() ?? new List<BaseElementViewModel>();
            var fresh = GetChildElements().ToList();
            var children = fresh.Select(f => old.FirstOrDefault(o => o.Element == f.Element) ?? f).ToList();
            fresh.Concat(old).Except(children).ToList().ForEach(c => c.Dispose());
            _childElements = new ObservableCollection<BaseElementViewModel>(children);
            RaisePropertyChanged(() => ChildElements);
        }

        /// <summary>
        /// Новые дочерние модели представления для всех дочерних элементов (параметры протокола сменились).
        /// </summary>
        protected void ResetChildElements()
        {
            // Unlike UpdateChildElements, nothing is kept: every child view model is disposed, and
            // the next read of ChildElements rebuilds all of them.
            _childElements?.ToList().ForEach(c => c.Dispose());
            _childElements = null;
            RaisePropertyChanged(() => ChildElements);
        }

        protected void AddChild(BaseElement child)
        {
            Element.ChildElements.Add(child);
            // The element is added before the undo step, so the child view model already exists
            // when the step is logged.
            UndoManager.AddElement(Element.ChildElements, child);
        }

        /// <summary>
        /// Удаляет элемент из родителя.
        /// </summary>
        public void Delete()
        {
            var siblings = Element.ParentElement.ChildElements;
            // The index is taken before removal so the undo step can put the element back at the
            // same position.
            var index = siblings.IndexOf(Element);
            siblings.RemoveAt(index);
            UndoManager.RemoveElement(siblings, Element, index);
        }

        public bool CanPaste()
        {
            return CopyPasteManager.CanPaste(Element);
        }

        /// <summary>
        /// Вставляет элементы из буфера: вырезанные уходят из прежнего родителя; элементы получают параметры протокола
        /// этого узла и свободное имя, если такое уже есть.
        /// </summary>
        public void Paste()
        {
            // Read once, so every object from this paste is handled the same way.
            var cutting = CopyPasteManager.IsCutting;
            var node = Element.FindParent<NodeElement>();
            // Materialized first because the loop removes objects from, and adds them to, tree
            // collections.
            foreach (var pasted in CopyPasteManager.GetObjects().Cast<BaseElement>().ToList())
            {
                var oldSiblings = pasted.ParentElement?.ChildElements;
                // A cut object is detached from its old parent with its own undo step. An object
                // without a parent, or no longer in its old collection, is only added.
                if (cutting && oldSiblings != null && oldSiblings.Contains(pasted))
                {
                    var index = oldSiblings.IndexOf(pasted);
                    oldSiblings.RemoveAt(index);
                    UndoManager.RemoveElement(oldSiblings, pasted, index);
                }
                if (node != null)
                {
                    // FindParent includes this element itself, so pasting into a node uses that
                    // node's own protocol.
                    pasted.AdaptToProtocol(node.TypeProtocol.ToFamily());
                }
                // Example: pasting "Device1" where "Device1" exists strips the digits to "Device"
                // and takes "Device2" if that name is free. The old name goes to UndoManager
                // before the add is recorded. A cut object pasted into its own parent was already
                // removed, so it does not clash with itself.
                if (Element.ChildElements.Any(c => c.Name == pasted.Name))
                {
                    var name = pasted.Name;
                    pasted.Name = Element.GetFreeChildName(name);
                    UndoManager.ChangeProperty(pasted, nameof(pasted.Name), name);
                }
                AddChild(pasted);
            }
        }

        /// <summary>
        /// Предлагает дополнительные действия с только что добавленным (и т.п.) дочерним элементом.
        /// </summary>
        protected void CheckForAdditionalAction(Guid id, TypeActionOnElement action)
        {
            // Finds the view model only because AddChild has already triggered the rebuild; if no
            // child has this id, no message is sent.
            var child = ChildElements.FirstOrDefault(c => c.Id == id);
            if (child != null)
            {
                Messenger.Default.Send(new AdditionalActionMessage(child, action));
            }
        }

        /// <summary>
        /// Выбирает элемент в дереве конфигурации.
        /// </summary>
        protected void SelectedAdditionalElement(Guid id)
        {
            Messenger.Default.Send(new GenericMessage<Guid>(id), ViewModelConst.SelectElementToken);
        }

        protected string ValidateName(string name)
        {
            if (name.IsStringMissing())
                return AppResources.OPCNet_ValidationNameMissing;
            // Siblings are compared by name, excluding the element itself; with no parent the
            // comparison yields null, so the name counts as unique. A null result means the name
            // is valid.
            if (Element.ParentElement?.ChildElements.Any(c => c != Element && c.Name == name) == true)
                return AppResources.OPCNet_ValidationNameUnique;
            return null;
        }

        protected bool GetChanged(string propertyName)
        {
            // A property with no recorded flag counts as unchanged.
            return _changed.TryGetValue(propertyName, out var changed) && changed;
        }

        protected void SetChanged(string propertyName, bool changed)
        {
            _changed[propertyName] = changed;
        }

        /// <summary>
        /// Родитель и его предки заново проверяют себя: проверка соседей (уникальность) зависит от этого элемента.
        /// </summary>
        protected void CheckValidParent()
        {
            Parent?.CheckValid();
        }

        /// <summary>
        /// Only direct children are told to re-raise IsValid; ancestors are refreshed up to the
        /// root.
        /// </summary>
        public void CheckValid()
        {
            RaisePropertyChanged(() => IsValid);
            foreach (var child in ChildElements)
            {
                child.RaisePropertyChanged(nameof(IsValid));
            }
            Parent?.CheckValid();
        }

        private static bool IsValidNode(ITreeNode node)
        {
            // Hidden parameters never make an element invalid. A visible one must not be in Error,
            // and neither may any visible descendant; null Children counts as none.
            return !node.IsVisible || (node.Status != Statuses.Error && (node.Children ?? new List<ITreeNode>()).All(IsValidNode));
        }

        private void ElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnElementPropertyChanged(e.PropertyName);
        }

        protected virtual void OnElementPropertyChanged(string propertyName)
        {
            // Forwards the element's property name unchanged, so bindings to same-named properties
            // such as Name refresh.
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Параметр дерева для свойства propertyName объекта source (элемента или его параметров протокола).
        /// </summary>
        protected TreeNodeParameterViewModel Parameter(string title, object source, string propertyName, string dataTemplate, Func<ITypableValue> getValue,
            Action<ITypableValue, ITypableValue> onChange = null, Func<bool> isVisible = null, Func<bool> isEnabled = null, Func<string> validate = null,
            Func<Action> saveReplaced = null)
        {
            // Each parameter gets a new id. Its changed flag is read from, and written back to,
            // _changed under propertyName.
            return new TreeNodeParameterViewModel(Guid.NewGuid(), title, source, propertyName, UndoManager, GetChanged(propertyName),
                (s, b) => SetChanged(propertyName, b), dataTemplate, getValue, onChange, null, isVisible, isEnabled, validate, saveReplaced);
        }

        /// <summary>
        /// Каталог общих параметров: имя, комментарий и параметры элемента.
        /// </summary>
        protected ITreeNode GeneralCatalog(Func<bool> isNameEnabled, params ITreeNode[] parameters)
        {
            // Name and Comment always come first, and null values are shown as empty strings. A
            // name edit revalidates the parent chain because sibling uniqueness depends on it.
            var nodes = new ITreeNode[]
            {
                Parameter(AppResources.OPCNet_UI_PropertyNameName, Element, nameof(Element.Name), @"StringTemplate", () => new StringValue(Element.Name ?? string.Empty),
                    (u, v) => CheckValidParent(), null, isNameEnabled, () => ValidateName(Element.Name)),
                Parameter(AppResources.OPCNet_UI_PropertyNameComment, Element, nameof(Element.Comment), @"StringTemplate", () => new StringValue(Element.Comment ?? string.Empty))
            };
            return new TreeNodeCatalogViewModel(ViewModelConst.GeneralCatalogKey, AppResources.OPCNet_UI_GropPropertyNameGeneral, nodes.Concat(parameters).ToArray(), null);
        }

        protected static EnumerationValue Enumeration<TEnum>(TEnum value) where TEnum : Enum
        {
            // The value is stored as its Int32 number together with the cached value-to-text table
            // of the enum type.
            return new EnumerationValue(Convert.ToInt32(value), EnumDictionaryContainer.GetFromCache(typeof(TEnum)));
        }

        /// <summary>
        /// Узел связи элемента работает через облако: его элементы приходят только из облака.
        /// </summary>
        protected bool IsUnderCloudNode => Element.FindParent<NodeElement>()?.TypeProtocol == TypeCommunicationProtocol.JalmenexCloud;

        /// <summary>
        /// Добавляет новый дочерний элемент, предлагает дополнительные действия с ним и выбирает его.
        /// </summary>
        protected T AddNewElement<T>(Action<T> setup = null) where T : BaseElement, new()
        {
            // An empty name gives the first free name of the type, such as "Device1".
            var newChild = Element.CreateNewChild<T>("");
            // setup runs before AddChild, so its changes are part of the new element rather than
            // separate undo steps.
            setup?.Invoke(newChild);
            AddChild(newChild);
            // This comes after AddChild: the child view model exists only once the collection
            // handler has rebuilt ChildElements.
            CheckForAdditionalAction(newChild.Id, TypeActionOnElement.Adding);
            SelectedAdditionalElement(newChild.Id);
            return newChild;
        }

        private void ElementChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every kind of change, including removal, reset and undo, leads to the same full
            // rebuild.
            UpdateChildElements();
        }

        public void Dispose()
        {
            // Detaches from the element in the reverse of the constructor, then disposes
            // parameters and child view models down the subtree.
            Element.PropertyChanged -= ElementPropertyChanged;
            Element.ChildElements.CollectionChanged -= ElementChildrenChanged;
            TreeNodes.ForEach(n => (n as IDisposable)?.Dispose());
            _childElements?.ToList().ForEach(c => c.Dispose());
            // ViewModelBase.Cleanup removes this view model's Messenger registrations.
            Cleanup();
        }
    }
}
