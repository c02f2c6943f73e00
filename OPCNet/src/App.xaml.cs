using System.Threading.Tasks;
using System.Windows;
using Ninject;
using OPCNet.Common;
using OPCNet.View;
using OPCNet.ViewModel;

namespace OPCNet
{
    /// <summary>
    /// Главная модель представления - из ядра зависимостей (IocService); окно показывается, проверка обновлений идёт в фоне.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var mainViewModel = IocService.Instance.Kernel.Get<MainViewModel>();
            MainWindow = new MainWindow { DataContext = mainViewModel };
            MainWindow.Show();
            Task.Run(() => mainViewModel.Updater.StartAutoUpdate());
        }
    }
}
