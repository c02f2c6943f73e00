/*
 * Code-behind that bridges the main window and its view model. The constructor registers dialogs
 * and notifications in the view model's service container and turns toolbar key gestures into
 * window key bindings. Selection flows both ways: list changes replace SelectedDevices, and
 * view-model changes are pushed back to the list later through the dispatcher. _isSelectionSync
 * keeps that push from echoing back. Mouse clicks and popup closings are forwarded to view-model
 * commands.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;
using FenleLix.Service;
using FenleLix.ViewModels;

namespace FenleLix.Views
{
    /// <summary>
    /// Главное окно. It registers the services its view model asks for, keeps the device list's
    /// selection and SelectedDevices the same, and builds a device's context menu from its groups.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly MainWindowViewModel _viewModel;
        /// <summary>
        /// True while ShowSelectedDevices edits the list, so OnDevicesSelectionChanged ignores the
        /// events that the editing raises.
        /// </summary>
        private bool _isSelectionSync;

        public MainWindow(MainWindowViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;

            var services = viewModel.ServiceContainer;
            services.RegisterService(new DXMessageBoxService());
            services.RegisterService(new NotificationService());
            services.RegisterService(new OpenFileDialogService());
            services.RegisterService(new SaveFileDialogService());
            services.RegisterService(new FolderBrowserDialogService());
            // Keyed services are found by view-model code that asks for them by name; this one
            // opens its dialogs at 900 by 600.
            services.RegisterService("AddDevicesDialogService", new DialogService(this) { Size = new Size(900, 600) });
            services.RegisterService("ReplaceComDialogService", new DialogService(this));
            // Registered last: a dialog service asked for without a key is this one.
            services.RegisterService("AutoSizeDialogService",
                new DialogService(this) { TemplateSelector = (DataTemplateSelector)FindResource("DialogTemplateSelector") });

            var buttons = viewModel.ToolbarFileItems.Concat(viewModel.ToolbarDeviceItems).Concat(viewModel.ToolbarCommunicationItems);
            // Only buttons that have a gesture get a binding, and Distinct binds each button once
            // even if it appears in several toolbars.
            foreach (var button in buttons.Where(b => !string.IsNullOrEmpty(b.KeyGesture)).Distinct())
            {
                // A gesture string the converter cannot parse throws here and stops the window's
                // construction.
                var gesture = (KeyGesture)new KeyGestureConverter().ConvertFromString(button.KeyGesture);
                InputBindings.Add(new KeyBinding(button.Command, gesture));
            }

            ((INotifyPropertyChanged)viewModel).PropertyChanged += OnViewModelPropertyChanged;
            // Deferred so the list already has its items when the initial selection is applied.
            Dispatcher.BeginInvoke(new Action(ShowSelectedDevices));
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MainWindowViewModel.SelectedDevices) || e.PropertyName == nameof(MainWindowViewModel.DevicesWithoutGroup))
            {
                // After the bindings, so the list already shows the new devices.
                Dispatcher.BeginInvoke(new Action(ShowSelectedDevices));
            }
        }

        private void ShowSelectedDevices()
        {
            // A selection the list made itself comes back here unchanged.
            if (DevicesList.SelectedItems.Cast<DeviceViewModel>().SequenceEqual(_viewModel.SelectedDevices))
            {
                return;
            }
            _isSelectionSync = true;
            DevicesList.SelectedItems.Clear();
            // Devices the list does not contain are skipped, so the two selections may still
            // differ afterwards, and the next call copies again.
            foreach (var device in _viewModel.SelectedDevices.Where(DevicesList.Items.Contains))
            {
                DevicesList.SelectedItems.Add(device);
            }
            _isSelectionSync = false;
        }

        private void OnDevicesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isSelectionSync)
            {
                return;
            }
            // A new collection each time makes the view model see a replaced property. Its
            // PropertyChanged schedules ShowSelectedDevices, which finds both selections equal and
            // returns.
            _viewModel.SelectedDevices = new ObservableCollection<DeviceViewModel>(DevicesList.SelectedItems.Cast<DeviceViewModel>());
        }

        private void OnDevicesMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The clicked element's DataContext gives the device; a click on empty space yields no
            // device and does nothing.
            var device = (e.OriginalSource as FrameworkElement)?.DataContext as DeviceViewModel;
            device?.MousePressCommand.Execute(null);
        }

        /// <summary>
        /// The groups of the device's menu, parted by separators.
        /// </summary>
        private void OnDevicesContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var device = (e.OriginalSource as FrameworkElement)?.DataContext as DeviceViewModel;
            var menu = DevicesList.ContextMenu;
            menu.Items.Clear();
            if (device == null)
            {
                // Marking the event handled cancels the opening, so no empty menu appears over
                // empty space.
                e.Handled = true;
                return;
            }
            // Empty groups are skipped so they add no separator; groups [A, B], [], [C] give A, B,
            // separator, C.
            foreach (var group in device.DeviceContextMenu.Where(g => g.Any()))
            {
                // A separator goes only between groups, never before the first one.
                if (menu.Items.Count > 0)
                {
                    menu.Items.Add(new Separator());
                }
                foreach (var button in group.Where(b => b.IsVisible))
                {
                    menu.Items.Add(new MenuItem
                    {
                        Header = button.Title,
                        Command = button.Command,
                        CommandParameter = button.CommandParameter,
                        Icon = new Image { Source = button.SmallImageSource, Width = 16, Height = 16 }
                    });
                }
            }
        }

        private void OnPasswordPopupClosed(object sender, EventArgs e)
        {
            _viewModel.PopupClosedCommand.Execute(null);
        }

        private void OnConflictPopupClosed(object sender, EventArgs e)
        {
            _viewModel.ConflictPopupClosedCommand.Execute(null);
        }
    }
}
