/*
 * Named ribbon page that holds the page groups passed to its constructor.
 */
using System.Collections.ObjectModel;
using DevExpress.Mvvm;

namespace FenleLix.ViewModels.RibbonViewModels
{
    public class PageViewModel: ViewModelBase
    {
        public PageViewModel(ObservableCollection<PageGroupViewModel> groups, string name="")
        {
            Name = name;
            Groups = groups;
        }

        public string Name { get; set; }

        public ObservableCollection<PageGroupViewModel> Groups { get; set; }

        /// <summary>
        /// Each group is emptied before the list is cleared, because once Groups is cleared the
        /// groups can no longer be reached from here.
        /// </summary>
        public void Clear()
        {
            foreach (var pageGroup in Groups)
            {
                pageGroup.Clear();
            }
            Groups.Clear();
        }
    }
}
