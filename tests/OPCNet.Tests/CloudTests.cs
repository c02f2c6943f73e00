/*
 * Runs JalmenexCloud.dll in its own process on a free loopback port, with the account
 * operator/secret and the devices from cloud-devices.json. The tests cover three things: the cloud
 * protocol's login prompting, import, reading and writing; importing a cloud device into a node's
 * view model; and the runtime asking for the login once per cloud node. Tests in the "Messenger"
 * collection do not run in parallel, and each instance resets the MvvmLight messenger before
 * starting the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using Ninject;
using OPCNet.Common;
using OPCNet.Common.Concrete;
using OPCNet.Common.Interfaces;
using OPCNet.Common.TypeData;
using OPCNet.Communication;
using OPCNet.Communication.JalmenexCloud;
using OPCNet.Communication.JalmenexCloud.Model;
using OPCNet.Communication.Logging;
using OPCNet.Configuration.AppSettings;
using OPCNet.Configuration.Configurations;
using OPCNet.Core;
using OPCNet.Model.Base;
using OPCNet.Model.Configuration;
using OPCNet.Model.Configuration.Additional;
using OPCNet.Model.Runtime;
using OPCNet.ViewModel;
using OPCNet.ViewModel.TreeElements;
using Xunit;

namespace OPCNet.Tests
{
    /// <summary>
    /// The cloud protocol, made with the arguments FactoryCommunicationProtocol gives it, against the cloud stand-in
    /// serving its sample file (cloud-devices.json) for the account operator/secret.
    /// </summary>
    [Collection("Messenger")]
    public class CloudTests : IDisposable
    {
        private readonly Process _cloud;
        private readonly string _url;

        public CloudTests()
        {
            // Clears registrations that earlier tests left on the shared default messenger.
            Messenger.Reset();
            var port = StandIns.FreePort();
            _cloud = Process.Start(new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardOutput = true,
                ArgumentList = { Path.Combine(AppContext.BaseDirectory, "JalmenexCloud.dll"), port.ToString(), "operator", "secret", Path.Combine(AppContext.BaseDirectory, "cloud-devices.json") }
            });
            // Blocks until the process prints its "listening" line, so no request is sent before
            // it serves.
            Assert.StartsWith("listening", _cloud.StandardOutput.ReadLine());
            _url = $"http://127.0.0.1:{port}/";
        }

        public void Dispose()
        {
            // The process is killed and awaited before its handle is released.
            _cloud.Kill();
            _cloud.WaitForExit();
            _cloud.Dispose();
        }

        /// <summary>
        /// Builds the smallest tag that addresses a cloud parameter: its data type plus its Id as
        /// ExtId.
        /// </summary>
        private static TagObject Tag(CloudParameter parameter)
        {
            return new TagObject(new TagElement { TypeDataValue = parameter.TypeDataValue, TagParams = new TagJalmenexCloudParams { ExtId = parameter.Id } });
        }

        /// <summary>
        /// The protocol starts with a wrong password. The first read fails with 401 and raises
        /// NeedUserAuth once. A second bad login raises it again, and the right login allows
        /// import, reads and writes. A 403 on a read-only parameter raises no further prompt.
        /// </summary>
        [Fact]
        public void AsksForTheLoginOnceThenImportsReadsAndWrites()
        {
            var log = new LoggingComm();
            using var protocol = new JalmenexCloudCommunicationProtocol(new PackageLogging(log), _url, "operator", "wrong");
            var asked = 0;
            protocol.NeedUserAuth += (sender, e) => asked++;
            // ExtId 1 matches the Id of the "Boiler room" device in the account.
            var device = new DeviceObject(new DeviceElement { DeviceParams = new DeviceJalmenexCloudParams { ExtId = 1 } });

            protocol.Open();
            // The failed read must give code 401, one NeedUserAuth event and an alert message in
            // the log that contains "401".
            Assert.Equal(401, Assert.Throws<CommunicationException>(() => protocol.Read(device, Tag(new CloudParameter { Id = 12 }))).Code);
            Assert.Equal(1, asked);
            Assert.Contains(log.Messages, message => message.IsAlert && message.Text.Contains("401"));
            protocol.Authentication("operator", "bad");
            Assert.Equal(2, asked);
            protocol.Authentication("operator", "secret");

            var boiler = Assert.Single(protocol.GetDevices());
            Assert.Equal((1, "Boiler room"), (boiler.Id, boiler.Name));
            var setPoint = boiler.ChildNodes.OfType<CloudParameter>().Single(parameter => parameter.Name == "Set point");
            var pump = boiler.ChildNodes.OfType<CloudGroup>().Single();
            // Group children keep the account's order, so index 1 below is "Starts".
            Assert.Equal(new[] { "Running", "Starts", "Model" }, pump.ChildNodes.Select(node => node.Name));
            var starts = (CloudParameter) pump.ChildNodes[1];
            Assert.Equal((TypeAccessPermissions.Read, 1), (starts.AccessPermissions, starts.TypeDataValue));

            Assert.Equal(42, protocol.Read(device, Tag(starts)));
            Assert.Equal(70f, protocol.Read(device, Tag(setPoint)));
            // The value is written as a double, 65.5, and reads back as the float 65.5f.
            protocol.Write(device, Tag(setPoint), 65.5);
            Assert.Equal(65.5f, protocol.Read(device, Tag(setPoint)));
            Assert.Equal(403, Assert.Throws<CommunicationException>(() => protocol.Write(device, Tag(starts), 1)).Code);
            // Still 2: the 403 from writing a read-only parameter is not treated as a login
            // failure.
            Assert.Equal(2, asked);
        }
    
        [Fact]
        public void CloudDeviceIsImportedIntoACloudNodeWithItsGroupsAndTags()
        {
            using var protocol = new JalmenexCloudCommunicationProtocol(new PackageLogging(new LoggingComm()), new AppSettings { JalmenexCloudUrl = _url });
            // The handler logs in as soon as NeedUserAuth is raised, so GetDevices succeeds
            // without a prompt in the test.
            protocol.NeedUserAuth += (sender, e) => protocol.Authentication("operator", "secret");
            protocol.Open();
            var node = new NodeElement { Name = "Cloud" };
            new ServerElement().ChildElements.Add(node);
            node.TypeProtocol = TypeCommunicationProtocol.JalmenexCloud;
            var nodeViewModel = new NodeElementViewModel(node, new UndoManager(), new CopyPasteManager(), null, null);

            // The device, its "Pump" group and all five parameters become elements under the node,
            // keeping the cloud Ids as ExtId.
            var device = (DeviceElementViewModel) nodeViewModel.AddChildFromJalmenexCloud(protocol.GetDevices().Single());

            Assert.Equal(1, ((DeviceJalmenexCloudParams) ((DeviceElement) device.Element).DeviceParams).ExtId);
            var tags = device.Element.FindChildren<TagElement>();
            // Tags come out depth-first: the device's own parameters first, then the group's. Full
            // names start at the node, "Cloud".
            Assert.Equal(new[] { "Cloud.Boiler room.Supply temperature", "Cloud.Boiler room.Set point", "Cloud.Boiler room.Pump.Running", "Cloud.Boiler room.Pump.Starts", "Cloud.Boiler room.Pump.Model" },
                tags.Select(t => t.FullName));
            Assert.Equal(new[] { 11, 12, 21, 22, 23 }, tags.Select(t => ((TagJalmenexCloudParams) t.TagParams).ExtId));
            // tags[3] is "Starts", which keeps its read-only access and data type 1.
            Assert.Equal((TypeAccessPermissions.Read, 1), (tags[3].AccessPermissions, tags[3].TypeDataValue));
            // A cloud node's devices, groups and tags come only from the cloud.
            Assert.False(nodeViewModel.AddNewChildCommand.CanExecute(null));
            Assert.False(device.AddNewTagCommand.CanExecute(null));
        }

        [Fact]
        public void CloudNodesWithNoStoredLoginAskForItAtRuntimeOneAfterTheOther()
        {
            // The kernel is a shared singleton, so the cloud URL is set on its settings before
            // MainViewModel and the runtime are resolved.
            var kernel = IocService.Instance.Kernel;
            ((AppSettings) kernel.Get<IAppSettings>()).JalmenexCloudUrl = _url;
            var main = kernel.Get<MainViewModel>();
            var manager = kernel.Get<IConfiguratorManager>();
            manager.New();
            // Builds two cloud nodes with no stored login. Each holds device ExtId 1 polled every
            // 100 ms and tag ExtId 12, the set point the account holds at 70.
            foreach (var name in new[] { "Cloud1", "Cloud2" })
            {
                var node = manager.Configuration.Server.CreateNewChild<NodeElement>(name);
                manager.Configuration.Server.ChildElements.Add(node);
                node.TypeProtocol = TypeCommunicationProtocol.JalmenexCloud;
                var device = node.CreateNewChild<DeviceElement>("Boiler room");
                node.ChildElements.Add(device);
                ((DeviceJalmenexCloudParams) device.DeviceParams).ExtId = 1;
                device.PollingInterval = new TimeInterval(100, TypeTimeInterval.Millisecond);
                var tag = device.CreateNewChild<TagElement>("Set point");
                device.ChildElements.Add(tag);
                ((TagJalmenexCloudParams) tag.TagParams).ExtId = 12;
            }

            // Stopped in finally, so the runtime ends even when an assertion fails.
            main.StartCommand.Execute(null);
            try
            {
                StandIns.Wait(() => main.IsCloudLoginVisible);
                // Both nodes ask before the first answer; each gets its own.
                Thread.Sleep(500);
                // The prompt must still be visible after the first answer, because the second node
                // is waiting. Each pass answers one node.
                for (var i = 0; i < 2; i++)
                {
                    Assert.True(main.IsCloudLoginVisible);
                    main.CloudLogin = "operator";
                    main.CloudPassword = "secret";
                    main.CloudLoginCommand.Execute(null);
                }
                Assert.False(main.IsCloudLoginVisible);
                var server = kernel.Get<ServerCore>().Server;
                // Every device must reach Ok after logging in, and every tag must then hold the
                // set point 70f.
                StandIns.Wait(() => server.FindChildren<DeviceObject>().All(d => d.Status == TypeCommStateDevice.Ok));
                Assert.All(server.TagsList, tag => Assert.Equal(70f, tag.Value));
            }
            finally
            {
                main.StopCommand.Execute(null);
            }
        }
    }
}
