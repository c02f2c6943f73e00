/*
 * Top level of a three-level ribbon model: a named category holds pages, each page holds groups,
 * and each group holds command buttons.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace FenleLix.ViewModels.RibbonViewModels
{
    public class CategoryViewModel
    {
        public string Name { get; set; }

        public ObservableCollection<PageViewModel> Pages { get; set; }

        public CategoryViewModel(ObservableCollection<PageViewModel> pages, string name = "")
        {
            Pages = pages;
            Name = name;
        }

        /// <summary>
        /// Each page is emptied first, while it is still reachable through Pages, and only then is
        /// the page list itself cleared.
        /// </summary>
        public void Clear()
        {
            foreach (var page in Pages)
            {
                page.Clear();
            }
            Pages.Clear();
        }
    }
}
