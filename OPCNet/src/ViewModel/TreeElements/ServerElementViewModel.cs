/*
 * Root of the configuration tree view. It shows only the general catalog and passes it no
 * condition, unlike tag groups and tags. Its children are view models for the server's NodeElement
 * children, and a new child is always a NodeElement.
 */
using System.Collections.Generic;
using System.Linq;
using OPCNet.Common.Interfaces;
using OPCNet.Configuration.Devices;
using OPCNet.Model.Configuration;

namespace OPCNet.ViewModel.TreeElements
{
    /// <summary>
    /// Сервер - корень дерева конфигурации; его дочерние элементы - узлы связи.
    /// </summary>
    public class ServerElementViewModel : BaseElementViewModel
    {
        public ServerElementViewModel(ServerElement serverConfig, IUndoManager undoManager, ICopyPasteManager copyPasteManager, IStandartDevicesManager standartDevicesManager)
            : base(serverConfig, undoManager, copyPasteManager, standartDevicesManager, null)
        {
            TreeNodes.Add(GeneralCatalog(null));
        }

        protected override IEnumerable<BaseElementViewModel> GetChildElements()
        {
            // Children of other types are skipped, and ToList makes the view models once per call.
            return Element.ChildElements.OfType<NodeElement>()
                .Select(n => new NodeElementViewModel(n, UndoManager, CopyPasteManager, StandartDevManager, this)).ToList();
        }

        protected override void AddNewChild()
        {
            AddNewElement<NodeElement>();
        }
    }
}
