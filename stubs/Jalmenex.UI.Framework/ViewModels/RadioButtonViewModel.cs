// Stand-in for the maker's WPF framework: the state of one radio button.
namespace Jalmenex.UI.Framework.ViewModels
{
    public class RadioButtonViewModel : ViewModelBase
    {
        private bool _isChecked;
        private bool _isEnabled;
        private string _text;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged(() => IsChecked);
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged(() => IsEnabled);
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                OnPropertyChanged(() => Text);
            }
        }
    }
}
