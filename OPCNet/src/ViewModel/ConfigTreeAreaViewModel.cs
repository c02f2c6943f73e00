/*
 * Builds the editing tree from a configuration's server. It restores collapsed elements and then
 * selected elements by Id, and routes add, delete, copy, cut, paste and undo either to the
 * selected element view models or to the shared undo and copy-paste managers. Selection lives in
 * the inherited SelectedElements list, and every search walks the tree depth-first from Server[0].
 * Besides the user, two sources change the selection: a messenger token carrying an element Id,
 * and the undo manager's Changed event, which moves selection off elements an undo removed.
 * Dispose must be called to detach from the undo manager, dispose the root element and run
 * Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DevExpress.Xpf.CodeView;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using OPCNet.Common.Interfaces;
using OPCNet.Configuration.Devices;
using OPCNet.Model.Configuration;
using OPCNet.ViewModel.Base;
using OPCNet.ViewModel.TreeElements;

namespace OPCNet.ViewModel
{
    /// <summary>
    /// Дерево редактируемой конфигурации: сервер и его элементы; над выбранными элементами - добавление, удаление,
    /// копирование, вырезание, вставка и отмена.
    /// </summary>
    public class ConfigTreeAreaViewModel : BaseTreeAreaViewModel, IDisposable
    {
        /// <summary>
        /// The configuration being edited; Name reads and writes its Name directly.
        /// </summary>
        private readonly ConfigurationServer _config;
        private readonly IUndoManager _undoManager;
        private readonly ICopyPasteManager _copyPasteManager;

        /// <summary>
        /// Collapsing runs before selection is restored. If no saved Id matches an element, the
        /// server element is selected, so there is always at least one selected item.
        /// </summary>
        public ConfigTreeAreaViewModel(ConfigurationServer config, IUndoManager undoManager, ICopyPasteManager copyPasteManager,
            IStandartDevicesManager standartDevicesManager, IEnumerable<Guid> initSelectedElements = null, IEnumerable<Guid> initCollapsedElements = null)
        {
            _config = config ?? throw new ArgumentNullException(nameof(config));
            _undoManager = undoManager;
            _copyPasteManager = copyPasteManager;
            // Server holds a single root element; searches, command guards and Dispose all use
            // Server[0].
            Server = new List<BaseElementViewModel> { new ServerElementViewModel(config.Server, undoManager, copyPasteManager, standartDevicesManager) };
            if (initCollapsedElements != null)
            {
                CollaseTreeElements(initCollapsedElements);
            }
            if (initSelectedElements != null)
            {
                // Ids that no longer exist are skipped silently.
                SelectedElements.AddRange(FindElements(e => initSelectedElements.Contains(e.Id)));
            }
            if (SelectedElements.Count == 0)
            {
                SelectedElements.Add(Server[0]);
            }
            // Adding a child needs exactly one selected element, and that element's own command
            // decides whether it can add one.
            AddNewChildCommand = new RelayCommand(() => Selected.Single().AddNewChildCommand.Execute(null),
                () => Selected.Count() == 1 && Selected.Single().AddNewChildCommand.CanExecute(null));
            // Delete, copy and cut are disabled for an empty selection or one that includes the
            // root, so Delete never reads the Parent of the server.
            DeleteCommand = new RelayCommand(Delete, () => Selected.Any() && !Selected.Contains(Server[0]));
            CopyCommand = new RelayCommand(() => _copyPasteManager.CopyObjects(Selected.Select(e => e.Element).ToList()), () => Selected.Any() && !Selected.Contains(Server[0]));
            CutCommand = new RelayCommand(() => _copyPasteManager.CutObjects(Selected.Select(e => e.Element).ToList()), () => Selected.Any() && !Selected.Contains(Server[0]));
            // Paste goes to the single selected element, which reports through CanPaste whether
            // pasting there is possible.
            PasteCommand = new RelayCommand(() => Selected.Single().Paste(), () => Selected.Count() == 1 && Selected.Single().CanPaste());
            UndoCommand = new RelayCommand(_undoManager.Undo, () => _undoManager.CanUndo);
            // Other view models select an element by sending its Guid with this token; an unknown
            // Id leaves the selection as it is.
            Messenger.Default.Register<GenericMessage<Guid>>(this, ViewModelConst.SelectElementToken, m => Select(m.Content));
            _undoManager.Changed += UndoManagerChanged;
        }

        public List<BaseElementViewModel> Server { get; }

        public override string Name
        {
            get { return _config.Name; }
            set
            {
                _config.Name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public ICommand AddNewChildCommand { get; }

        public ICommand DeleteCommand { get; }

        public ICommand CopyCommand { get; }

        public ICommand CutCommand { get; }

        public ICommand PasteCommand { get; }

        public ICommand UndoCommand { get; }

        /// <summary>
        /// SelectedElements may hold other ViewModelBase items; the commands see only tree
        /// elements.
        /// </summary>
        private IEnumerable<BaseElementViewModel> Selected => SelectedElements.OfType<BaseElementViewModel>();

        protected override void SelectedElementsChanged(IList<ViewModelBase> addElements, IList<ViewModelBase> removeElements)
        {
            // The selection is broadcast only when something was added and every selected item is
            // a tree element, so pure removals and mixed selections send nothing.
            if (addElements.Any() && SelectedElements.All(e => e is BaseElementViewModel))
            {
                SendMessageSelectedViewModel(SelectedElements.ToList());
            }
        }

        public override IEnumerable<ViewModelBase> FindElements(Predicate<ITreeObjectViewModel> predicate)
        {
            return FindHierarchical(Server[0], predicate);
        }

        /// <summary>
        /// Pre-order and lazy: the element first, then each child's subtree in order. For a server
        /// with node A (device A1) and node B, the order is server, A, A1, B. The
        /// ITreeObjectViewModel predicate is accepted here through delegate contravariance.
        /// </summary>
        private static IEnumerable<BaseElementViewModel> FindHierarchical(BaseElementViewModel element, Predicate<BaseElementViewModel> predicate)
        {
            var result = predicate(element) ? new List<BaseElementViewModel> { element } : new List<BaseElementViewModel>();
            return result.Concat(element.ChildElements.SelectMany(c => FindHierarchical(c, predicate)));
        }

        /// <summary>
        /// Удаляет выбранные элементы; выбранным становится родитель первого из них.
        /// </summary>
        private void Delete()
        {
            var selected = Selected.ToList();
            // Only the first selected element's parent is remembered; after deletion it is looked
            // up again by Id and selected.
            var parentId = selected[0].Parent.Id;
            selected.ForEach(e => e.Delete());
            Select(parentId);
        }

        private void Select(Guid id)
        {
            // All matches replace the selection; when nothing has the Id, the current selection is
            // kept.
            var found = FindElements(e => e.Id == id).ToList();
            if (found.Count == 0) return;
            SelectedElements.Clear();
            SelectedElements.AddRange(found);
        }

        /// <summary>
        /// Выбранные элементы, которых после изменения (например, отмены добавления) нет в дереве, уступают выбор
        /// ближайшему оставшемуся предку.
        /// </summary>
        private void UndoManagerChanged(object sender, EventArgs e)
        {
            // A snapshot of every element now reachable from the server, used to test which
            // selected ones survived.
            var shown = FindElements(element => true).ToList();
            // ToList is needed because the loop edits SelectedElements.
            foreach (var removed in Selected.Where(s => !shown.Contains(s)).ToList())
            {
                var parent = removed.Parent;
                while (!shown.Contains(parent)) parent = parent.Parent;
                SelectedElements.Remove(removed);
                // This avoids a duplicate when several removed elements share the same surviving
                // ancestor.
                if (!SelectedElements.Contains(parent)) SelectedElements.Add(parent);
            }
        }

        public void Dispose()
        {
            // The undo manager is shared with the trees built after this one, so the handler must
            // be removed here.
            _undoManager.Changed -= UndoManagerChanged;
            Server[0].Dispose();
            Cleanup();
        }
    }
}
