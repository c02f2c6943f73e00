/*
 * Builds the follow-up actions offered after an element is added. A node gets adding a device plus
 * one entry per device template of that node, and a device or a tag group gets adding a tag group
 * or a tag. Other element types get no actions, and the list is filtered by each command's
 * CanExecute.
 */
using System.Collections.Generic;
using System.Linq;
using OPCNet.Common.TypeData;
using OPCNet.Localization;
using OPCNet.ViewModel.TreeElements;

namespace OPCNet.ViewModel.AdditionalActions.Factory
{
    /// <summary>
    /// После добавления: узлу - добавить устройство (новое или из шаблона), устройству и группе - добавить группу или тег.
    /// Предлагаются только действия, которые элемент может выполнить.
    /// </summary>
    public class FactoryAdditionalActions : IFactoryAdditionalActions
    {
        public IEnumerable<AdditionalActionViewModel> GetActions(BaseElementViewModel element, TypeActionOnElement action)
        {
            var actions = new List<AdditionalActionViewModel>();
            switch (element)
            {
                case NodeElementViewModel node:
                    actions.Add(new AdditionalActionViewModel(AppResources.OPCNet_UI_ActionAddDevice, node.AddNewChildCommand));
                    // Each template becomes its own action with the template as command parameter,
                    // e.g. two templates give three node actions in all.
                    actions.AddRange(node.DeviceTemplates.Select(t => new AdditionalActionViewModel(string.Format(AppResources.OPCNet_UI_ActionAddDeviceFromTemplate, t.Name), node.AddDeviceFromTemplateCommand, t)));
                    break;
                case DeviceElementViewModel device:
                    actions.Add(new AdditionalActionViewModel(AppResources.OPCNet_UI_ActionAddTagGroup, device.AddNewTagGroupCommand));
                    actions.Add(new AdditionalActionViewModel(AppResources.OPCNet_UI_ActionAddTag, device.AddNewTagCommand));
                    break;
                case TagGroupElementViewModel group:
                    actions.Add(new AdditionalActionViewModel(AppResources.OPCNet_UI_ActionAddTagGroup, group.AddNewTagGroupCommand));
                    actions.Add(new AdditionalActionViewModel(AppResources.OPCNet_UI_ActionAddTag, group.AddNewTagCommand));
                    break;
            }
            // CanExecute is checked with the same parameter the action will pass, so only runnable
            // actions are shown.
            return actions.Where(a => a.Command.CanExecute(a.CommandParameter)).ToList();
        }
    }
}
