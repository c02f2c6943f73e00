using System.Collections.Generic;
using OPCNet.Common.TypeData;
using OPCNet.ViewModel.TreeElements;

namespace OPCNet.ViewModel.AdditionalActions.Factory
{
    public interface IFactoryAdditionalActions
    {
        /// <summary>
        /// Действия, которые можно сделать с элементом после action.
        /// </summary>
        IEnumerable<AdditionalActionViewModel> GetActions(BaseElementViewModel element, TypeActionOnElement action);
    }
}
