using System;

namespace OPCNet.ViewModel.Base
{
    /// <summary>
    /// Узел дерева в области дерева: по идентификатору находятся выбранные и свёрнутые узлы.
    /// </summary>
    public interface ITreeObjectViewModel
    {
        Guid Id { get; }

        bool IsExpanded { get; set; }
    }
}
