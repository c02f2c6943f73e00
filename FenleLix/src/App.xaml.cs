using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using DevExpress.Mvvm.POCO;
using FenleLix.Models;
using FenleLix.ViewModels;
using FenleLix.Views;

namespace FenleLix
{
    /// <summary>
    /// Запуск программы: модули находит MEF, главное окно получает модель вида с моделью приложения.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var container = new CompositionContainer(PluginsCatalog.Create(AppDomain.CurrentDomain.BaseDirectory));
            // Made by ViewModelSource, so its bindable properties notify; MEF then sets its Model.
            var viewModel = ViewModelSource.Create<MainWindowViewModel>();
            container.SatisfyImportsOnce(viewModel);

            MainWindow = new MainWindow(viewModel);
            MainWindow.Show();
            viewModel.StartUpdateRoutine();
        }
    }
}
