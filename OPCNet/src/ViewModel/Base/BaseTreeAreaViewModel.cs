/*
 * Base for tree areas that keeps the selection as a collection and turns each change to it into a
 * SelectedElementsChanged call with the added and removed items. Derived classes supply
 * FindElements, on which collapsed-node tracking and collapsing are built. The selection reaches
 * work areas as a messenger message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace OPCNet.ViewModel.Base
{
    /// <summary>
    /// Область дерева: выбранные элементы и их рассылка рабочим областям, поиск элементов, свёрнутые узлы.
    /// </summary>
    public abstract class BaseTreeAreaViewModel : ViewModelBase
    {
        protected BaseTreeAreaViewModel()
        {
            SelectedElements = new MyObservableCollection<ViewModelBase>();
            SelectedElements.CollectionChanged += (s, e) =>
            {
                // Missing item lists become empty lists, so overrides never receive null.
                SelectedElementsChanged(e.NewItems?.Cast<ViewModelBase>().ToList() ?? new List<ViewModelBase>(),
                    e.OldItems?.Cast<ViewModelBase>().ToList() ?? new List<ViewModelBase>());
                // SelectedElement is raised on every collection change, since it is derived from
                // the first item.
                RaisePropertyChanged(nameof(SelectedElement));
            };
        }

        public MyObservableCollection<ViewModelBase> SelectedElements { get; }

        /// <summary>
        /// Выбор одного элемента (из показа дерева).
        /// </summary>
        public ViewModelBase SelectedElement
        {
            get { return SelectedElements.FirstOrDefault(); }
            set
            {
                // Null is ignored, and so is reselecting the only selected element, so no clear
                // and add notifications fire for it.
                if (value == null || (SelectedElements.Count == 1 && SelectedElements[0] == value)) return;
                // Clear and Add each raise a change, so SelectedElementsChanged runs twice: once
                // for the clear and once for the add.
                SelectedElements.Clear();
                SelectedElements.Add(value);
            }
        }

        public abstract string Name { get; set; }

        /// <summary>
        /// Идентификаторы свёрнутых узлов, чтобы другая область дерева показала их так же.
        /// </summary>
        public IEnumerable<Guid> CollapsedElements => FindElements(e => !e.IsExpanded).OfType<ITreeObjectViewModel>().Select(e => e.Id).ToList();

        /// <summary>
        /// CollapsedElements and CollaseTreeElements both depend on this search over the area's
        /// elements.
        /// </summary>
        public abstract IEnumerable<ViewModelBase> FindElements(Predicate<ITreeObjectViewModel> predicate);

        protected virtual void SelectedElementsChanged(IList<ViewModelBase> addElements, IList<ViewModelBase> removeElements)
        {
        }

        protected void CollaseTreeElements(IEnumerable<Guid> ids)
        {
            // ids is enumerated once per tested element, so a lazy query passed here is run again
            // each time.
            foreach (var element in FindElements(e => ids.Contains(e.Id)).OfType<ITreeObjectViewModel>())
            {
                element.IsExpanded = false;
            }
        }

        /// <summary>
        /// Выбранные элементы - рабочим областям (сообщение GenericMessage&lt;IEnumerable&lt;ViewModelBase&gt;&gt;).
        /// </summary>
        protected void SendMessageSelectedViewModel(IEnumerable<ViewModelBase> elements)
        {
            Messenger.Default.Send(new GenericMessage<IEnumerable<ViewModelBase>>(elements));
        }
    }
}
