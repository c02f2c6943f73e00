/*
 * Named group of ribbon command buttons with an optional glyph image; Clear empties the Commands
 * list it was given.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;
using DevExpress.Mvvm;

namespace FenleLix.ViewModels.RibbonViewModels
{
    public class PageGroupViewModel: ViewModelBase
    {

        public PageGroupViewModel(ObservableCollection<MenuButtonViewModel> buttons, string name="")
        {
            Commands = buttons;
            Name = name;
        }

        public string Name { get; set; }

        public ObservableCollection<MenuButtonViewModel> Commands { get; set; }
        public ImageSource Glyph { get; set; }

        /// <summary>
        /// Freezing makes the image read-only and usable from other threads; Glyph must already be
        /// set, because a null glyph throws here.
        /// </summary>
        protected internal void OnGlyphChanged()
        {
            Glyph.Freeze();
        }

        public void Clear()
        {
            Commands.Clear();
        }
    }
}
