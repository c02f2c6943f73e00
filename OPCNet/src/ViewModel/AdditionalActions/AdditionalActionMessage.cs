using OPCNet.Common.TypeData;
using OPCNet.ViewModel.TreeElements;

namespace OPCNet.ViewModel.AdditionalActions
{
    /// <summary>
    /// С элементом что-то сделано (например, он добавлен): область дополнительных действий предлагает, что делать дальше.
    /// </summary>
    public class AdditionalActionMessage
    {
        public AdditionalActionMessage(BaseElementViewModel element, TypeActionOnElement action)
        {
            Element = element;
            Action = action;
        }

        public BaseElementViewModel Element { get; }

        public TypeActionOnElement Action { get; }
    }
}
