/*
 * Offers the added element's first parameter catalog for editing after it is added.
 */
using System.Collections.Generic;
using System.Linq;
using OPCNet.Common.TypeData;
using OPCNet.TreeViewModule;
using OPCNet.ViewModel.TreeElements;
using PluginsCommonAccessLibrary;

namespace OPCNet.ViewModel.AdditionalActions.Factory
{
    /// <summary>
    /// После добавления - общие параметры нового элемента (имя, адрес...).
    /// </summary>
    public class FactoryAdditionalActionParameters : IFactoryAdditionalActionParameters
    {
        public IEnumerable<ITreeNode> GetParameters(BaseElementViewModel element, TypeActionOnElement action)
        {
            // Passing one element's catalog through Combine wraps its nodes, so the area can
            // dispose the wrappers without disposing the element's own nodes.
            return TreeNodeFactory.Combine(new[] { element.TreeNodeCatalogs.Take(1) });
        }
    }
}
