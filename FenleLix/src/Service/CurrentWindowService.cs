using System.Windows;
using DevExpress.Mvvm;

namespace FenleLix.Service
{
    /// <summary>
    /// Закрывает окно, в котором показана модель вида.
    /// </summary>
    public class CurrentWindowService : ICurrentWindowService
    {
        private readonly Window _window;

        public CurrentWindowService(Window window)
        {
            _window = window;
        }

        public void Close()
        {
            _window.Close();
        }
    }
}
