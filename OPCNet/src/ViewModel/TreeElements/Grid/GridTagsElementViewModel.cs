/*
 * Holds the tag view models of a tag grid, exactly as passed in.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;

namespace OPCNet.ViewModel.TreeElements.Grid
{
    /// <summary>
    /// Таблица тегов выбранных элементов конфигурации.
    /// </summary>
    public class GridTagsElementViewModel : ViewModelBase
    {
        public GridTagsElementViewModel(List<TagElementViewModel> tags)
        {
            Tags = tags;
        }

        public List<TagElementViewModel> Tags { get; }
    }
}
