/*
 * Runs the MX communication against a separate ModbusDevice process that serves the MxSample files
 * from a fresh temporary folder, and checks what the program reads, writes and does through the
 * device's services. Each test calls StartDevice first, optionally altering the sample files
 * through its callback before the process starts, then reaches the device through FindDevice on
 * the port the process reports. ChangeProgram and DeviceFile work on the encrypted files in that
 * folder, and Dispose kills the process before deleting the folder.
 */
extern alias device;

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CommonMxCommunication.Communications;
using CommonMxCommunication.Helpers;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.ValueTypes;
using Xunit;
using MxSample = device::ModbusDevice.MxSample;

namespace CommonMxCommunication.Tests
{
    /// <summary>
    /// The sample MX device (see MxSample) served by the Modbus device stand-in, found and used as the program does.
    /// </summary>
    public class MxDeviceTests : IDisposable
    {
        /// <summary>
        /// A new random folder under the temporary path; xUnit makes a new instance for each test,
        /// so every test gets its own device files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private Process _device;
        private int _port;

        /// <summary>
        /// Setting both the default thread culture and the current one makes threads the test does
        /// not start itself use en-US as well, not only this thread.
        /// </summary>
        public MxDeviceTests()
        {
            // Node names are read in the language of the current culture.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("en-US");
        }

        public void Dispose()
        {
            // The process is stopped before the folder is deleted so the device no longer has its
            // files in use; StopDevice may already have run during the test.
            StopDevice();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Writes the sample files with filePassword, lets change alter them, and only then starts
        /// the device, so the device serves the altered files from the start.
        /// </summary>
        private void StartDevice(string filePassword = "", Action change = null)
        {
            MxSample.Write(_folder, filePassword);
            change?.Invoke();
            // Runs ModbusDevice.dll from the test output with the host named in DOTNET_HOST_PATH,
            // or with dotnet from the path; standard output is redirected so the port can be read
            // from it.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardOutput = true,
                ArgumentList = { Path.Combine(AppContext.BaseDirectory, "ModbusDevice.dll"), "tcp", "0", _folder }
            };
            _device = Process.Start(start);
            // ReadLine waits until the device prints its first line, which ends in the port it
            // listens on; the text after the last colon is parsed, so a line ending in ':50123'
            // gives 50123.
            var listening = _device.StandardOutput.ReadLine();
            _port = int.Parse(listening.Substring(listening.LastIndexOf(':') + 1));
        }

        /// <summary>
        /// Does nothing when no device runs, so both the test that stops the device early and
        /// Dispose can call it.
        /// </summary>
        private void StopDevice()
        {
            if (_device != null)
            {
                _device.Kill();
                // Waiting for the exit means the process has ended before the test continues or
                // the folder is deleted.
                _device.WaitForExit();
                _device = null;
            }
        }

        /// <summary>
        /// Each call makes a new communication and reads the whole device anew, so a second call
        /// shows what the device holds now, as the write test uses.
        /// </summary>
        private Task<Device> FindDevice(string password = "")
        {
            return new MxDeviceCommunication("127.0.0.1", _port, 1).RereadDevice(password, CancellationToken.None);
        }

        private static Parameter Parameter(Device device, string name)
        {
            // Single throws when no parameter, or more than one, has the name.
            return device.AllDeviceParameters.Single(parameter => parameter.Name == name);
        }

        private string FilePath(string name)
        {
            return Path.Combine(_folder, name);
        }

        private byte[] DeviceFile(string name, string password = "")
        {
            // Reads one of the device's files from the folder and decrypts it with password.
            return CryptoHelper.Decrypt(File.ReadAllBytes(FilePath(name)), password);
        }

        /// <summary>
        /// Sets one byte of the plain program (FFF0) and mends the CRC of what follows its 12-byte head.
        /// </summary>
        private void ChangeProgram(int offset, byte value)
        {
            var program = DeviceFile("FFF0.bin");
            program[offset] = value;
            // The CRC uses the reflected CRC-32 polynomial 0xEDB88320 with an all-ones start over
            // every byte after offset 12, and is stored at offset 8 in the machine's byte order.
            BitConverter.GetBytes(CrcGenerator.Compute(0xEDB88320u, uint.MaxValue, program.Skip(12).ToArray())).CopyTo(program, 8);
            // Written back as the current program FFF0; it only takes effect when run inside
            // StartDevice's change, before the process starts.
            File.WriteAllBytes(FilePath("FFF0.bin"), CryptoHelper.Encrypt(program, string.Empty));
        }

        /// <summary>
        /// Records every reported progress value in order, for comparison with the expected steps.
        /// </summary>
        private sealed class Steps : IProgress<int>
        {
            public List<int> Values { get; } = new List<int>();

            public void Report(int value) => Values.Add(value);
        }

        [Fact]
        public async Task ReadsIdentityTreeAndValues()
        {
            StartDevice();

            var device = await FindDevice();

            var communication = (MxDeviceCommunication)device.DeviceCommunication;
            Assert.Equal("MX210", device.DeviceName);
            Assert.Empty(device.Statuses);
            Assert.Equal(("1.0.7", "1234567"), (communication.Version, communication.DeviceNumber));
            Assert.Equal(new[] { "Settings", "Clock", "Archive" }, device.RootParameterCatalogue.SubCatalogues.Select(catalogue => catalogue.Name));
            Assert.Equal(21.5m, Parameter(device, "Setpoint").Value);
            Assert.Equal(AccessRights.ReadWriteByPassword, Parameter(device, "Setpoint").AccessRights);
            Assert.Equal("°C", Parameter(device, "Setpoint").Suffix);
            // Mode comes back as the raw unsigned value, read-only and shown in hex.
            Assert.Equal(0xA5ul, Parameter(device, "Mode").Value);
            Assert.Equal((AccessRights.ReadOnly, ElementDesiredView.Hex), (Parameter(device, "Mode").AccessRights, Parameter(device, "Mode").DesiredView));
            Assert.Equal("Boiler", Parameter(device, "Name").Value);
            // Shown as an IP address, the unsigned value is one.
            Assert.Equal((ElementType.Ip, IPAddress.Parse("192.168.0.10")), (Parameter(device, "Address").ParameterType, Parameter(device, "Address").Value));
            Assert.NotNull(communication.GetService<ITimeService>());
            Assert.NotNull(communication.GetService<IArchiveService>());
            // A device just read answers the online check as online.
            Assert.Equal(DeviceOnlineStatus.Online, await communication.CheckIsOnline());
        }

        [Fact]
        public async Task EnumEntriesAreTheDeviceValues()
        {
            // Property 4 (Mode, Apply) becomes a 2-bit enum, 0..3; Mode holds 3, Apply 0.
            StartDevice(change: () =>
            {
                ChangeProgram(146, 0x24);
                // Appending 'holding 102 3' gives holding register 102, which Mode reads, the
                // value 3.
                File.AppendAllLines(FilePath("registers.txt"), new[] { "holding 102 3" });
            });

            var device = await FindDevice();

            var mode = (EnumValue)Parameter(device, "Mode").Value;
            // The entry titles are the numbers themselves, 0 to 3, the whole 2-bit range.
            Assert.Equal(new[] { "0", "1", "2", "3" }, mode.ElementPossibleValues.Select(entry => entry.Title));
            Assert.Equal(("3", 3), (mode.SelectedValue.Title, mode.SelectedValue.Value));
            var apply = Parameter(device, "Apply");
            // Converting Apply's value back gives the single byte 0, the value the device holds.
            Assert.Equal(new byte[] { 0 }, ((ParameterCommunication)apply.CommunicationParameters).Converter.ConvertBack(apply.Value));
        }

        [Fact]
        public async Task NodeWithoutDescriptorIsNamedByItsPlace()
        {
            // Mode's descriptor byte (node area at 168, Mode at 10) says it has none.
            StartDevice(change: () => ChangeProgram(180, 0xFF));

            var device = await FindDevice();

            // Mode, second in the Settings catalogue, is named '2', its one-based place; the other
            // parameters keep their names.
            Assert.Equal(new[] { "Setpoint", "2", "Name", "Address" }, device.RootParameterCatalogue.SubCatalogues[0].Parameters.Select(parameter => parameter.Name));
        }

        [Fact]
        public async Task CancelledReadIsCancelled()
        {
            StartDevice();

            // A token cancelled before the call stops the read; ThrowsAnyAsync also accepts
            // TaskCanceledException, which derives from OperationCanceledException.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => new MxDeviceCommunication("127.0.0.1", _port, 1).RereadDevice(string.Empty, new CancellationToken(true)));
        }

        [Fact]
        public async Task WrittenValueReachesTheDevice()
        {
            StartDevice();
            var device = await FindDevice();
            Parameter(device, "Setpoint").Value = 42.5m;

            var result = await device.WriteAllParameters();

            Assert.Equal(ReadWriteStatus.Success, result.Status);
            // The device records the write in registers.txt in the same form as 'holding 102 3':
            // register 100, then the two words of 42.5 as a 32-bit float (0x422A0000), 0 and
            // 16938, which is 0x422A.
            Assert.Contains("holding 100 0 16938", File.ReadAllLines(FilePath("registers.txt")));
            // A fresh read confirms the device keeps the new value.
            Assert.Equal(42.5m, Parameter(await FindDevice(), "Setpoint").Value);
        }

        [Fact]
        public async Task DeviceInfoShowsTheStatusFile()
        {
            StartDevice();
            var device = await FindDevice();

            var info = await device.DeviceCommunication.GetService<IInfoService>().GetDeviceInfo();

            // The status file declares UTF-8.
            Assert.Contains(Tuple.Create("Device name", "MX210 Котельная", (string)null), info.MainInfo);
            // Values appear as the parameters show them: Setpoint in decimal, Mode in hex as A5,
            // with its quality as the third item.
            Assert.Contains(Tuple.Create("Setpoint", "21.5", (string)null), info.AdditionalInfo);
            Assert.Contains(Tuple.Create("Mode", "A5", "Bad quality"), info.AdditionalInfo);
        }

        [Fact]
        public async Task ArchiveJoinsItsParts()
        {
            StartDevice();
            var device = await FindDevice();

            var archive = await device.DeviceCommunication.GetService<IArchiveService>().ReadArchive("MX210");

            // The columns are the time, each parameter by catalogue and name, and its quality; the
            // bytes are UTF-8, a leading byte order mark is trimmed, and empty lines from the
            // closing new line are dropped.
            Assert.Equal(
                new[] { "Time;Settings.Setpoint;Settings.Setpoint quality", "2024-01-15 08:30:00;21.5;GOOD", "2024-01-15 08:31:00;22;BAD" },
                Encoding.UTF8.GetString(archive.SerializeArchive()).TrimStart('\uFEFF').Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public async Task PasswordChangesOnlyFromTheSessionPassword()
        {
            StartDevice();
            var passwordService = (await FindDevice()).DeviceCommunication.GetService<IPasswordService>();

            // A current password that is not the session password fails and leaves no password
            // file 0010 on the device.
            await Assert.ThrowsAsync<ArgumentException>(() => passwordService.UpdatePassword("secret", "wrong"));
            Assert.False(File.Exists(FilePath("0010.bin")));

            // With the password the device was read with, the new one is stored in 0010 and
            // becomes the session password.
            await passwordService.UpdatePassword("secret", string.Empty);
            Assert.Equal("secret", Encoding.ASCII.GetString(DeviceFile("0010.bin")));
            Assert.Equal("secret", passwordService.CurrentSessionPassword);
        }

        [Fact]
        public async Task TimeIsReadAndSet()
        {
            StartDevice();
            var timeService = (await FindDevice()).DeviceCommunication.GetService<ITimeService>();

            // The first read gives the time the sample starts with.
            Assert.Equal(MxSample.Time, (await timeService.GetTimeInfo()).DateTime);

            await timeService.SetTime(new DeviceTimeInfo(new DateTime(2025, 2, 3, 4, 5, 6), TimeZoneInfo.Utc));

            var time = await timeService.GetTimeInfo();
            // The device is set three seconds ahead, for the time the setting takes.
            Assert.Equal((new DateTime(2025, 2, 3, 4, 5, 9), TimeSpan.Zero), (time.DateTime, time.TimeZone.BaseUtcOffset));
        }

        [Fact]
        public async Task FirmwareUploadReachesTheDeviceWithProgressAndTheDeviceRestarts()
        {
            StartDevice();
            var update = (await FindDevice()).DeviceCommunication.GetService<IFirmwareUpdateService>();
            // 1000 bytes counting 0 to 255 over and over, as the byte cast wraps.
            var firmware = Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray();
            update.FileFirmwareUpdate.FilePath = FilePath("firmware.img");
            File.WriteAllBytes(update.FileFirmwareUpdate.FilePath, firmware);
            var progress = new Steps();

            Assert.True(await update.UpdateFirmware(progress));

            Assert.Equal(firmware, DeviceFile("0090.bin"));
            // The progress reports must arrive exactly in this order and end at 100.
            Assert.Equal(new[] { 24, 48, 72, 96, 100 }, progress.Values);

            // The wizard's final page then offers the restart.
            await update.AdditionalCommands.Single().Command();
            // The restart command leaves its message in DEAD.bin on the device.
            Assert.Equal("I will restart the device now!", Encoding.ASCII.GetString(DeviceFile("DEAD.bin")));
        }

        [Fact]
        public async Task ProtocolTableListsRegistersAndFunctions()
        {
            StartDevice();
            var device = await FindDevice();
            var protocol = device.DeviceCommunication.GetService<IProtocolInfoService>();

            // Only parameters with communication data take part; each row is keyed by its first
            // column, the parameter name.
            var rows = protocol.CreateCommunicationTable(device.AllDeviceParameters.Where(parameter => parameter.CommunicationParameters != null))
                .Rows.Cast<DataRow>().ToDictionary(row => (string)row[0], row => row.ItemArray);

            // Columns are name, catalogue, register address in decimal and hex, register count,
            // read and write function codes and data type; the float takes two registers, read
            // with Modbus function 3 and written with 16.
            Assert.Equal(new object[] { "Setpoint", "Settings", (ushort)100, "0x64", (ushort)2, "3", "16", "Float 32" }, rows["Setpoint"]);
            // Mode, being read-only, shows '-' for the write function and takes one register.
            Assert.Equal(new object[] { "Mode", "Settings", (ushort)102, "0x66", (ushort)1, "3", "-", "Unsigned 16" }, rows["Mode"]);
            Assert.Contains(Tuple.Create("Protocol", "Modbus TCP"), protocol.ProtocolInformation);
        }

        [Fact]
        public async Task DeviceGoneOfflineFailsItsJobs()
        {
            StartDevice();
            var device = await FindDevice();
            // Stopped after the read, so the communication already holds the device but can no
            // longer reach it.
            StopDevice();

            Assert.Equal(DeviceOnlineStatus.Offline, await device.DeviceCommunication.CheckIsOnline());
            await Assert.ThrowsAsync<DeviceOfflineException>(() => device.ReadAllParameters());
            await Assert.ThrowsAsync<DeviceOfflineException>(() => device.DeviceCommunication.GetService<IInfoService>().GetDeviceInfo());
            // Even a fresh read fails as offline instead of yielding a device with a critical
            // status.
            await Assert.ThrowsAsync<DeviceOfflineException>(() => device.DeviceCommunication.RereadDevice(string.Empty, CancellationToken.None));
        }

        [Fact]
        public async Task ExceptionRepliesFallBackToTheSavedProgramAndFailOnlyTheirParameter()
        {
            // No current program, and no register for Mode.
            StartDevice(change: () =>
            {
                // Renaming FFF0 to FFE0 leaves only the saved program, which the read falls back
                // to.
                File.Move(FilePath("FFF0.bin"), FilePath("FFE0.bin"));
                // Without that register, reading Mode gets an exception reply from the device.
                File.WriteAllLines(FilePath("registers.txt"), File.ReadAllLines(FilePath("registers.txt")).Where(line => !line.StartsWith("holding 102 ")));
            });

            var device = await FindDevice();

            Assert.Equal(21.5m, Parameter(device, "Setpoint").Value);
            // Only Mode fails: it gets an error status and the device a single warning, while
            // Setpoint reads normally.
            Assert.IsType<ErrorStatus>(Parameter(device, "Mode").Status);
            Assert.Equal(new[] { ErrorLevel.Warning }, device.Statuses.Select(status => status.ErrorLevel));
            var result = await device.ReadAllParameters();
            // A later full read reports partial success with Mode as the only failed parameter.
            Assert.Equal((ReadWriteStatus.PartialSuccess, "Mode"), (result.Status, result.FailedParameters.Single().Name));
        }

        [Fact]
        public async Task EncryptedProgramNeedsItsPassword()
        {
            // The sample files are written encrypted with 'secret'.
            StartDevice("secret");

            var locked = await FindDevice();

            // Without the password the device is found but has no parameter tree, only a critical
            // status.
            Assert.Null(locked.RootParameterCatalogue);
            Assert.Equal(new[] { ErrorLevel.Critical }, locked.Statuses.Select(status => status.ErrorLevel));

            // Rereading through the locked device's communication with the password yields a full
            // device.
            var device = await locked.DeviceCommunication.RereadDevice("secret", CancellationToken.None);

            Assert.Equal(21.5m, Parameter(device, "Setpoint").Value);
            Assert.True(device.VerifyPassword("secret"));
            // The services decrypt the device's files with the session password.
            Assert.NotEmpty((await device.DeviceCommunication.GetService<IInfoService>().GetDeviceInfo()).AdditionalInfo);
        }
    }
}
