/*
 * Runs ServerCore against device processes and serial line pairs, one node per protocol, each
 * device polled every 100 ms. The main test checks the values read, writes typed into the runtime
 * tag grid, the device list and the error state after a device dies. The last test checks that a
 * tag grid read again for the view leaves the earlier grid without events. Dispose kills the
 * processes, then closes the ports and line pairs, then deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using JallaDex.Types;
using OPCNet.Common;
using OPCNet.Common.TypeData;
using OPCNet.Communication.Logging;
using OPCNet.Configuration.AppSettings;
using OPCNet.Configuration.Configurations;
using OPCNet.Core;
using OPCNet.Logging;
using OPCNet.Model.Base;
using OPCNet.Model.Configuration;
using OPCNet.Model.Configuration.Additional;
using OPCNet.Model.Runtime;
using OPCNet.ViewModel;
using OPCNet.ViewModel.TreeObjects;
using Xunit;

namespace OPCNet.Tests
{
    /// <summary>
    /// The server core polling a Modbus TCP, a Modbus RTU, a Modbus ASCII and a Jalmenex node, against the device
    /// stand-ins (serial lines are socat pairs: COM&lt;n&gt; links in the working folder).
    /// </summary>
    [Collection("Messenger")]
    public class RuntimeTests : IDisposable
    {
        /// <summary>
        /// Static, so it is shared by every test in the process; Interlocked.Increment hands out
        /// 41, 42 and so on, one per pair.
        /// </summary>
        private static int _nextPort = 40;
        private readonly List<Process> _processes = new List<Process>();
        private readonly List<IDisposable> _ports = new List<IDisposable>();
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        public RuntimeTests()
        {
            Messenger.Reset();
        }

        public void Dispose()
        {
            _processes.ForEach(process => { process.Kill(); process.Dispose(); });
            _ports.ForEach(port => port.Dispose());
            Directory.Delete(_folder, true);
        }

        private string Pair(out string portName)
        {
            // Each pair gets its own number and is registered for disposal. The server side uses
            // PortName and the device side uses DeviceEnd.
            var pair = new SerialPair(Interlocked.Increment(ref _nextPort), _folder);
            _ports.Add(pair);
            portName = pair.PortName;
            return pair.DeviceEnd;
        }

        private Process StartModbusDevice(string mode, string line, string registers)
        {
            var device = StandIns.StartModbusDevice(mode, line, registers);
            _processes.Add(device);
            return device;
        }

        private void StartJalmenexDevice(string deviceEnd, params string[] parameters)
        {
            // The parameters are written to a file beside the device end and loaded as the
            // device's parameter table.
            File.WriteAllLines(deviceEnd + ".txt", parameters);
            var port = new SerialPort(deviceEnd);
            port.Open();
            _ports.Add(port);
            // The device answers at address 16 with 8-bit addresses; the Jalmenex node in the test
            // sets the same address.
            var device = new JalmenexDevice.Device(16, AddressLengthType.Bits8, JalmenexDevice.ParameterTable.Load(deviceEnd + ".txt"));
            // Serving runs on a background thread so it never keeps the process alive. Any
            // exception, such as the one raised when the port is closed on dispose, ends the
            // thread silently.
            new Thread(() => { try { device.Serve(port.BaseStream); } catch (Exception) { } }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Builds one node of the given protocol with one device polled every 100 ms. The line
        /// callback sets the node's interface params. Each tag gives its name, its type code and a
        /// callback that fills its protocol's tag params.
        /// </summary>
        private static DeviceElement Device(ServerElement server, TypeCommunicationProtocol protocol, Action<NodeElement> line, params (string Name, int Type, Action<TagParams> Place)[] tags)
        {
            var node = server.CreateNewChild<NodeElement>(protocol.ToString());
            server.ChildElements.Add(node);
            node.TypeProtocol = protocol;
            line(node);
            var device = node.CreateNewChild<DeviceElement>("");
            node.ChildElements.Add(device);
            device.PollingInterval = new TimeInterval(100, TypeTimeInterval.Millisecond);
            foreach (var (name, type, place) in tags)
            {
                var tag = device.CreateNewChild<TagElement>(name);
                device.ChildElements.Add(tag);
                tag.TypeDataValue = type;
                place(tag.TagParams);
            }
            return device;
        }

        private static Action<NodeElement> Serial(string portName)
        {
            // The cast only holds for serial protocols; a Modbus TCP node would throw
            // InvalidCastException here.
            return node => ((NodeInterfaceSerialParams) node.InterfaceParams).Port = portName;
        }

        private static Action<TagParams> Modbus(TypeModbusRegister register, int address)
        {
            return p => { ((TagModbusParams) p).Register = register; ((TagModbusParams) p).Address = address; };
        }

        [Fact]
        public void ServerPollsEveryProtocolAndWritesThroughTheQueue()
        {
            var tcpPort = StandIns.FreePort();
            // Register 0 holds the Word value 7; registers 1 and 2 hold the value that the Real
            // tag (type 5) reads as 25.
            var tcpDevice = StartModbusDevice("tcp", tcpPort.ToString(), "holding 0 7 0x41C8 0\n");
            var rtuEnd = Pair(out var rtuPort);
            StartModbusDevice("serial", rtuEnd, "input 0 4001\n");
            var asciiEnd = Pair(out var asciiPort);
            StartModbusDevice("ascii", asciiEnd, "holding 1 0xFFFE\n");
            var jalmenexEnd = Pair(out var jalmenexPort);
            // The device serves two parameters whose names the Jalmenex tags below ask for.
            StartJalmenexDevice(jalmenexEnd, "SP 41C80000", "dev 54522D31");

            // The configuration is built in memory through the manager, and ServerCore reads it
            // from the manager on Start.
            var manager = new ConfiguratorManager(new ConfigurationCryptoFileStorage(_folder));
            var server = manager.Configuration.Server;
            var tcp = Device(server, TypeCommunicationProtocol.ModbusTcp, node => { }, ("Word", 2, Modbus(TypeModbusRegister.HoldingRegister, 0)), ("Real", 5, Modbus(TypeModbusRegister.HoldingRegister, 1)));
            tcp.PortIp = tcpPort;
            Device(server, TypeCommunicationProtocol.ModbusRtu, Serial(rtuPort), ("Code", 2, Modbus(TypeModbusRegister.InputRegister, 0)));
            Device(server, TypeCommunicationProtocol.ModbusAscii, Serial(asciiPort), ("Signed", 1, Modbus(TypeModbusRegister.HoldingRegister, 1)));
            // The Jalmenex node is the fourth node added, which is why it is found at index 3
            // below.
            Device(server, TypeCommunicationProtocol.Jalmenex, Serial(jalmenexPort), ("SetPoint", 0, p => ((TagJalmenexParams) p).ParameterName = "SP"), ("Name", 3, p => ((TagJalmenexParams) p).ParameterName = "dev")).Address = 16;

            var core = new ServerCore(manager, new FactoryCommunicationProtocol(new AppSettings()), new FactoryDevicesPollingManager(), new LoggingComm(), LoggingSysFactory.GetInstance());
            core.Start();
            // Stop runs in finally so that polling ends even when an assertion fails.
            try
            {
                Func<string, object> value = name => core.Server.TagsList.Single(t => t.Name == name).Value;
                // Reading starts only once every device has answered, so none of the values is
                // still unread.
                StandIns.Wait(() => core.Server.FindChildren<DeviceObject>().All(d => d.Status == TypeCommStateDevice.Ok));
                Assert.Equal(new object[] { (ushort) 7, 25f, (ushort) 4001, (short) -2, 25f, "TR-1" }, new[] { "Word", "Real", "Code", "Signed", "SetPoint", "Name" }.Select(value));

                // The runtime tree sends its selection to the working area, whose tag grid takes values typed in
                // and queues them as the tag's type; the device list shows each device's state.
                var area = new RuntimeWorkingAreaViewModel(core, LoggingSysFactory.GetInstance(), true);
                // Built with the ids of the TCP and the Jalmenex device; the grid then lists the
                // tags of both.
                var tree = new RuntimeTreeAreaViewModel(manager.Configuration, core.Server, new[] { tcp.Id, server.FindChildren<DeviceElement>()[3].Id }, null);
                Assert.Equal("Устройство", area.CurrentObjectTitle);
                var grid = area.SelectedElementTagsGrid;
                Assert.Equal(new[] { "Word", "Real", "SetPoint", "Name" }, grid.Tags.Select(t => t.Name));
                // Values are typed as text; the decimal is formatted in the current culture so the
                // grid parses it back to the same number.
                grid.Tags[0].Value = "1234";
                grid.Tags[2].Value = 30.5.ToString(CultureInfo.CurrentCulture);
                Assert.Equal(new[] { "OK", "OK", "OK", "OK" }, area.Devices.Devices.Select(d => d.Status));
                // The writes are queued and then read back by polling, so the test waits for both
                // values.
                StandIns.Wait(() => Equals(value("Word"), (ushort) 1234) && Equals(value("SetPoint"), 30.5f));

                // A device that stops answering counts its errors and shows its error status.
                tcpDevice.Kill();
                var polled = core.Server.FindChildren<DeviceObject>().Single(d => d.Config == tcp);
                StandIns.Wait(() => polled.ErrorCounter > 0 && polled.Status == TypeCommStateDevice.Error && !core.Server.TagsList.Single(t => t.Name == "Word").IsValid);
                // The device list shows the error state with the code -1.
                Assert.Equal("Ошибка (-1)", area.Devices.Devices.First().Status);
            }
            finally
            {
                core.Stop();
            }
        }

        [Fact]
        public void ATagGridReadAgainForTheViewReleasesTheOneBefore()
        {
            var config = Device(new ConfigurationServer().Server, TypeCommunicationProtocol.ModbusTcp, node => { }, ("Word", 2, Modbus(TypeModbusRegister.HoldingRegister, 0)));
            var tag = new TagObject((TagElement) config.ChildElements[0]);
            // The core is built with nulls except for the logger and is never started; the area
            // only needs it to exist.
            var area = new RuntimeWorkingAreaViewModel(new ServerCore(null, null, null, new LoggingComm(), null), LoggingSysFactory.GetInstance(), true, new[] { new TagObjectViewModel(tag) });
            var before = area.SelectedElementTagsGrid.Tags[0];
            // The grid is read twice, as a view re-reading the binding would. After the change
            // below, only the second read's row may raise PropertyChanged.
            var shown = area.SelectedElementTagsGrid.Tags[0];
            var raised = new List<object>();
            before.PropertyChanged += (s, e) => raised.Add(s);
            shown.PropertyChanged += (s, e) => raised.Add(s);
            tag.Value = (ushort) 5;
            Assert.Equal(new object[] { shown }, raised);
            area.Dispose();
        }
    }
}
