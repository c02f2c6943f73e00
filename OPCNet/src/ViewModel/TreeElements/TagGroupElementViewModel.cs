/*
 * A tag group in the configuration tree. Its children are nested groups and tags, built from the
 * group's child elements, and two commands add either a new group or a new tag. Both commands
 * depend on CanAddNewChild, so nothing can be added under a cloud node, and the general catalog is
 * switched off there too.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using OPCNet.Common.Interfaces;
using OPCNet.Configuration.Devices;
using OPCNet.Model.Configuration;

namespace OPCNet.ViewModel.TreeElements
{
    /// <summary>
    /// Группа тегов: её дочерние элементы - группы и теги.
    /// </summary>
    public class TagGroupElementViewModel : BaseElementViewModel
    {
        private ICommand _addNewTagGroupCommand;

        public TagGroupElementViewModel(GroupElement groupConfig, IUndoManager undoManager, ICopyPasteManager copyPasteManager, IStandartDevicesManager standartDevicesManager, BaseElementViewModel parent)
            : base(groupConfig, undoManager, copyPasteManager, standartDevicesManager, parent)
        {
            TreeNodes.Add(GeneralCatalog(() => !IsUnderCloudNode));
        }

        /// <summary>
        /// Made on first read and reused after that. It runs only while CanAddNewChild allows, so
        /// never under a cloud node.
        /// </summary>
        public ICommand AddNewTagGroupCommand => _addNewTagGroupCommand ??
            (_addNewTagGroupCommand = new RelayCommand(() => AddNewElement<GroupElement>(), CanAddNewChild));

        /// <summary>
        /// The tag command is the base add command, which adds a TagElement through AddNewChild.
        /// </summary>
        public ICommand AddNewTagCommand => AddNewChildCommand;

        protected override IEnumerable<BaseElementViewModel> GetChildElements()
        {
            // A child that is not a GroupElement must be a TagElement, because the cast throws for
            // any other kind.
            return Element.ChildElements.OfType<BaseElement>().Select(c => c is GroupElement group
                ? new TagGroupElementViewModel(group, UndoManager, CopyPasteManager, StandartDevManager, this)
                : (BaseElementViewModel) new TagElementViewModel((TagElement) c, UndoManager, CopyPasteManager, StandartDevManager, this)).ToList();
        }

        protected override void AddNewChild()
        {
            AddNewElement<TagElement>();
        }

        protected override bool CanAddNewChild()
        {
            return !IsUnderCloudNode;
        }
    }
}
