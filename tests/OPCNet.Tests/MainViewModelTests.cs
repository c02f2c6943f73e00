/*
 * Builds the program through the IocService kernel as App does and checks the main view model end
 * to end. One test opens a saved Modbus TCP configuration, is refused on an invalid change and
 * then starts the runtime against a device process. It reads a value, stops and checks that the
 * configuration tree comes back. The others check that the follow-up panel closes on a new
 * configuration, and that a cloud login request sent on the messenger is answered through the main
 * view model. Each test gets its own temporary folder, deleted with any started process on
 * dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using Ninject;
using OPCNet.Common;
using OPCNet.Common.TypeData;
using OPCNet.Communication.JalmenexCloud;
using OPCNet.Configuration.Configurations;
using OPCNet.Core;
using OPCNet.Model.Base;
using OPCNet.Model.Configuration;
using OPCNet.Model.Configuration.Additional;
using OPCNet.Model.Runtime;
using OPCNet.ViewModel;
using Xunit;

namespace OPCNet.Tests
{
    /// <summary>
    /// The program as App starts it: the main view model from the kernel of IocService, with everything the module binds
    /// (the tree-view plug-in, whose views are WPF, is taken only when a view is shown).
    /// </summary>
    [Collection("Messenger")]
    public class MainViewModelTests : IDisposable
    {
        /// <summary>
        /// A fresh folder per test, removed recursively on dispose together with the configuration
        /// file written into it.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
        private Process _device;

        public MainViewModelTests()
        {
            Messenger.Reset();
        }

        public void Dispose()
        {
            // Null-conditional, because only the test that saves a configuration starts a device
            // process.
            _device?.Kill();
            _device?.Dispose();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// A configuration file of one Modbus TCP device (the stand-in on a free port) with one tag.
        /// </summary>
        private string SavedConfiguration()
        {
            var port = StandIns.FreePort();
            // The device process listens on the free port and holds the value 7 in register 0; the
            // runtime test reads it back.
            _device = StandIns.StartModbusDevice("tcp", port.ToString(), "holding 0 7\n");

            var configuration = new ConfigurationServer();
            // Each element is created by its parent and then added to the parent's ChildElements.
            var node = configuration.Server.CreateNewChild<NodeElement>("");
            configuration.Server.ChildElements.Add(node);
            node.TypeProtocol = TypeCommunicationProtocol.ModbusTcp;
            var device = node.CreateNewChild<DeviceElement>("");
            node.ChildElements.Add(device);
            // The device's port is the one the process listens on, so polling reaches it.
            device.PortIp = port;
            device.PollingInterval = new TimeInterval(100, TypeTimeInterval.Millisecond);
            var tag = device.CreateNewChild<TagElement>("Word");
            device.ChildElements.Add(tag);
            // Type 2 is read as a ushort, as the value asserted after Start shows.
            tag.TypeDataValue = 2;
            var path = Path.Combine(_folder, "a.cfg");
            // The file is written through the same storage type the program uses, into the test
            // folder.
            new ConfigurationCryptoFileStorage(_folder).Save(configuration, path);
            return path;
        }

        [Fact]
        public void KernelBuildsTheMainViewModelThatRunsASavedConfigurationAndStopsIt()
        {
            var kernel = IocService.Instance.Kernel;
            var main = kernel.Get<MainViewModel>();
            var core = kernel.Get<ServerCore>();
            // Opening through the manager taken from the same kernel updates the main view model's
            // tree and title, so they share these objects.
            kernel.Get<IConfiguratorManager>().Open(SavedConfiguration());
            Assert.IsType<ConfigTreeAreaViewModel>(main.TreeArea);
            Assert.EndsWith("a.cfg", main.Title);

            // An invalid configuration is not started.
            var tree = (ConfigTreeAreaViewModel) main.TreeArea;
            var devices = tree.Server[0].ChildElements[0];
            // A second device whose name is copied from the first makes the configuration invalid.
            devices.AddNewChildCommand.Execute(null);
            devices.ChildElements[1].Element.Name = devices.ChildElements[0].Name;
            // The start is refused: the program stays out of runtime and shows a notification.
            main.StartCommand.Execute(null);
            Assert.False(main.IsRuntime);
            Assert.True(main.IsNotificationVisible);
            // Two undos reverse the rename and then the added device, leaving the valid saved
            // configuration.
            tree.UndoCommand.Execute(null);
            tree.UndoCommand.Execute(null);

            main.StartCommand.Execute(null);
            Assert.True(main.IsRuntime);
            Assert.IsType<RuntimeTreeAreaViewModel>(main.TreeArea);
            Assert.IsType<RuntimeWorkingAreaViewModel>(main.WorkingArea);
            var polled = core.Server.FindChildren<DeviceObject>().Single();
            // The device is polled every 100 ms; the loop waits up to 100 × 100 ms = 10 s for its
            // first good answer.
            for (var i = 0; i < 100 && polled.Status != TypeCommStateDevice.Ok; i++)
                Thread.Sleep(100);
            Assert.Equal((ushort) 7, core.Server.TagsList.Single().Value);
            // Start is disabled while the runtime is on.
            Assert.False(main.StartCommand.CanExecute(null));

            main.StopCommand.Execute(null);
            Assert.False(core.IsRunning);
            Assert.IsType<ConfigTreeAreaViewModel>(main.TreeArea);
            // After Stop the configuration tree is rebuilt, and its device row has the same Id as
            // the runtime device object that was polled.
            Assert.Equal(polled.Id, ((ConfigTreeAreaViewModel) main.TreeArea).Server[0].ChildElements[0].ChildElements[0].Id);
        }

        [Fact]
        public void FollowUpPanelClosesWhenTheConfigurationChanges()
        {
            var kernel = IocService.Instance.Kernel;
            var main = kernel.Get<MainViewModel>();
            ((ConfigTreeAreaViewModel) main.TreeArea).AddNewChildCommand.Execute(null);
            // Adding a node shows the follow-up panel; creating a new configuration through the
            // manager hides it.
            Assert.True(main.AdditionalActions.IsVisible);
            kernel.Get<IConfiguratorManager>().New();
            Assert.False(main.AdditionalActions.IsVisible);
        }

        [Fact]
        public void CloudLoginIsAskedThroughTheMessageAndHandedOn()
        {
            var main = IocService.Instance.Kernel.Get<MainViewModel>();
            UserAuthParam answer = null;
            // The request carries a callback; the main view model shows its prompt and later calls
            // back with the typed credentials.
            Messenger.Default.Send(new NotificationMessageAction<UserAuthParam>("GetJalmenexCloudAuth", auth => answer = auth));
            // The request reaches the prompt through the synchronization context that the view model was made in.
            StandIns.Wait(() => main.IsCloudLoginVisible);
            main.CloudLogin = "operator";
            main.CloudPassword = "secret";
            // The login command answers the callback with the login and password and hides the
            // prompt.
            main.CloudLoginCommand.Execute(null);
            Assert.Equal(("operator", "secret"), (answer.Login, answer.Pasword));
            Assert.False(main.IsCloudLoginVisible);
        }
    }
}
