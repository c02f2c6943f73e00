using System.Windows.Input;

namespace OPCNet.ViewModel.AdditionalActions
{
    /// <summary>
    /// Предлагаемое действие: название и команда элемента с её параметром.
    /// </summary>
    public class AdditionalActionViewModel
    {
        public AdditionalActionViewModel(string title, ICommand command, object commandParameter = null)
        {
            Title = title;
            Command = command;
            CommandParameter = commandParameter;
        }

        public string Title { get; }

        public ICommand Command { get; }

        public object CommandParameter { get; }
    }
}
