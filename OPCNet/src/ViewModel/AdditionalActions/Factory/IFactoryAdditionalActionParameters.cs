using System.Collections.Generic;
using OPCNet.Common.TypeData;
using OPCNet.ViewModel.TreeElements;
using PluginsCommonAccessLibrary;

namespace OPCNet.ViewModel.AdditionalActions.Factory
{
    public interface IFactoryAdditionalActionParameters
    {
        /// <summary>
        /// Параметры элемента, которые стоит задать сразу после action; показ освобождает (Dispose) эти узлы.
        /// </summary>
        IEnumerable<ITreeNode> GetParameters(BaseElementViewModel element, TypeActionOnElement action);
    }
}
