/*
 * Talks to one MX device over Modbus TCP and lets its services use one connection at a time. A
 * SemaphoreSlim allows only one holder of the TCP client: GetModbusMaster takes it and
 * ReleaseModbusMaster gives it back, and each exchange below pairs the two in a finally block.
 * Reads and writes first check the device's identity over that same connection. The first check
 * records the factory number, and a later answer from a different device is reported as a
 * conflict. Address, port, unit id, number, version and services are serialized; the lock is
 * rebuilt after loading.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using CommonMxCommunication.Properties;
using CommonMxCommunication.Services;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using Jalmenex.Common.Tools.Logging;
using Modbus.Device;

namespace CommonMxCommunication.Communications
{
    /// <summary>
    /// Link to one MX device over Modbus TCP. Its services take the connection in turn: GetModbusMaster opens it and
    /// ReleaseModbusMaster closes it for the next one. A failed GetModbusMaster holds nothing, so releasing after it
    /// does nothing.
    /// </summary>
    [DataContract(IsReference = true)]
    public class MxDeviceCommunication : IDeviceCommunication
    {
        /// <summary>
        /// The standard Modbus TCP port.
        /// </summary>
        public const int DefaultPort = 502;

        [DataMember]
        private string _ipAddress;

        [DataMember]
        private int _port;

        /// <summary>
        /// Not serialized, so it is created again after deserialization as well as in the
        /// constructor.
        /// </summary>
        private SemaphoreSlim _masterLock;
        /// <summary>
        /// Open only between a successful GetModbusMaster and its release.
        /// </summary>
        private TcpClient _client;
        /// <summary>
        /// Set only after a connect succeeds; it tells ReleaseModbusMaster whether there is
        /// anything to give back.
        /// </summary>
        private bool _isMasterTaken;

        /// <summary>
        /// Without services the device gets those every MX device has; the others come from its program.
        /// </summary>
        public MxDeviceCommunication(string ipAddress, int port, byte modbusAddress, IEnumerable<KeyValuePair<string, IDeviceService>> services = null)
        {
            _ipAddress = ipAddress;
            _port = port;
            ModbusAddress = modbusAddress;
            // Given services are copied into a new dictionary, so later changes to the caller's
            // sequence do not reach this device. The defaults are keyed by the short interface
            // name that GetService looks up.
            AvailableServices = services != null
                ? new Dictionary<string, IDeviceService>(services)
                : new Dictionary<string, IDeviceService>
                {
                    { typeof(IReadWriteService).Name, new ReadWriteService(this) },
                    { typeof(IInfoService).Name, new InfoService(this) },
                    { typeof(IPasswordService).Name, new PasswordService(this) },
                    { typeof(IFirmwareUpdateService).Name, new FirmwareUpdateService(this) }
                };
            // This covers the services passed in as well, so every service that needs a link uses
            // this one.
            foreach (var service in AvailableServices.Values.OfType<ICommunicationRequiredService>())
            {
                service.Communication = this;
            }

            // A count of 1 with a maximum of 1 lets only one holder in at a time.
            _masterLock = new SemaphoreSlim(1, 1);
        }

        /// <summary>
        /// Unit identifier of the device.
        /// </summary>
        [DataMember]
        public byte ModbusAddress { get; private set; }

        /// <summary>
        /// Factory number of the device this communication was made for.
        /// </summary>
        [DataMember]
        public string DeviceNumber { get; set; }

        [DataMember]
        public string Version { get; set; }

        /// <summary>
        /// Services by the name of their interface.
        /// </summary>
        [DataMember]
        public Dictionary<string, IDeviceService> AvailableServices { get; private set; }

        public int Port => _port;

        /// <summary>
        /// The password of this session, with which the device's files are encrypted.
        /// </summary>
        public string Password => GetService<IPasswordService>()?.CurrentSessionPassword;

        public string ProtocolName => Resources.ProtocolName;

        public string Address => _ipAddress;

        public string AdditionalInfo => $"{Resources.DeviceNumber} {DeviceNumber}";

        /// <summary>
        /// Set by each identity check to the device name and factory number joined by a space; null
        /// until the first check.
        /// </summary>
        public string IdentityHash { get; private set; }

        public Device CurrentDevice { get; set; }

        public Bitmap OnlineImage => Resources.Mx200Online;

        public Bitmap OfflineImage => Resources.Mx200Offline;

        /// <summary>
        /// Each successful call must be followed by exactly one ReleaseModbusMaster, or every later
        /// caller waits at the semaphore with no timeout.
        /// </summary>
        public async Task<ModbusMaster> GetModbusMaster()
        {
            await _masterLock.WaitAsync();
            // A new client is made for each session, since a disposed TcpClient cannot connect
            // again.
            _client = new TcpClient();
            try
            {
                // The connect is bounded by the read timeout; when it expires, the token is
                // cancelled and the catch below receives an OperationCanceledException.
                using (var timeout = new CancellationTokenSource(DeviceModbusConnection.ModbusReadTimeout))
                {
                    await _client.ConnectAsync(_ipAddress, _port, timeout.Token);
                }
            }
            catch (Exception ex)
            {
                // The client is dropped and the lock given back here, because _isMasterTaken is
                // still false and ReleaseModbusMaster would do nothing.
                _client.Dispose();
                _masterLock.Release();
                // Socket errors and timeouts become an IOException naming the address and port,
                // which callers treat as the device being offline; other exceptions pass
                // unchanged.
                if (ex is SocketException || ex is OperationCanceledException)
                {
                    throw new IOException($"{_ipAddress}:{_port}", ex);
                }

                throw;
            }

            _isMasterTaken = true;
            // The master works over the open client, and its timeouts come from the same constants
            // as the connect.
            var master = ModbusIpMaster.CreateIp(_client);
            master.Transport.ReadTimeout = DeviceModbusConnection.ModbusReadTimeout;
            master.Transport.WriteTimeout = DeviceModbusConnection.ModbusWriteTimeout;
            return master;
        }

        public void ReleaseModbusMaster()
        {
            // The flag is cleared before the client is disposed, so a second release in a row also
            // does nothing.
            if (!_isMasterTaken)
            {
                return;
            }

            _isMasterTaken = false;
            _client.Dispose();
            _masterLock.Release();
        }

        /// <summary>
        /// Online when the device answers with its identity; another factory number than the known one is a
        /// conflict. A protected device is online only once the session password matches its key.
        /// </summary>
        public async Task<DeviceOnlineStatus> CheckIsOnline()
        {
            // Any failure, from a refused connection to a device that stays silent, counts as
            // Offline and is only logged.
            try
            {
                return await CheckIsOnline(await GetModbusMaster());
            }
            catch (Exception ex)
            {
                JalmenexLogging.LogInfoException(typeof(MxDeviceCommunication), nameof(CheckIsOnline), Address, ex);
                return DeviceOnlineStatus.Offline;
            }
            finally
            {
                // Runs even when GetModbusMaster failed; the flag then keeps the release away from
                // the lock.
                ReleaseModbusMaster();
            }
        }

        /// <summary>
        /// The check over a connection already taken; a device that does not answer throws.
        /// </summary>
        private async Task<DeviceOnlineStatus> CheckIsOnline(ModbusMaster master)
        {
            // The name and the factory number are each read as text from their fixed registers,
            // with 16 passed as the length.
            var deviceName = await DeviceModbusConnection.GetStringFromRegister(master, ModbusAddress, DeviceModbusConnection.DeviceNameRegistry, 16);
            var deviceNumber = await DeviceModbusConnection.GetStringFromRegister(master, ModbusAddress, DeviceModbusConnection.DeviceFactoryNumberRegistry, 16);
            IdentityHash = $"{deviceName} {deviceNumber}";
            // The first successful check fixes DeviceNumber. After that, a device with another
            // number at this address is a conflict: known 1001 and answer 1002 give Conflict.
            // IdentityHash is still updated to the device that answered.
            if (DeviceNumber != null && DeviceNumber != deviceNumber)
            {
                return DeviceOnlineStatus.Conflict;
            }

            DeviceNumber = deviceNumber;
            // With no session password, empty text is checked instead.
            if (CurrentDevice != null && CurrentDevice.IsPasswordProtected && !CurrentDevice.VerifyPassword(Password ?? string.Empty))
            {
                return DeviceOnlineStatus.DevicePasswordNeeded;
            }

            return DeviceOnlineStatus.Online;
        }

        /// <summary>
        /// The current value is passed to the read, and the answer is given to the parameter as
        /// coming from the device.
        /// </summary>
        public async Task<ReadWriteResult> ReadParameters(IEnumerable<Parameter> parameters)
        {
            return await Exchange(parameters, async (master, parameter, communication) =>
                parameter.UpdateValueFromDevice(await communication.ReadRegistry(master, ModbusAddress, parameter.Value)));
        }

        /// <summary>
        /// Updating is the same as reading for this device.
        /// </summary>
        public Task<ReadWriteResult> UpdateParameters(IEnumerable<Parameter> parameters)
        {
            return ReadParameters(parameters);
        }

        public async Task<ReadWriteResult> WriteParameters(IEnumerable<Parameter> parameters)
        {
            return await Exchange(parameters, async (master, parameter, communication) =>
            {
                await communication.WriteRegistry(master, ModbusAddress, parameter.Value);
                // Cleared only after the write has returned, so a failed write leaves the
                // parameter marked as changed.
                parameter.IsChanged = false;
            });
        }

        /// <summary>
        /// Values the device answers for; a parameter it does not answer for is left out.
        /// </summary>
        public async Task<Dictionary<Parameter, object>> ReadParametersValues(IEnumerable<Parameter> parameters)
        {
            // Parameters that failed or have no register are missing from the result. The
            // exchange's own status is dropped, but a lost link still throws.
            var values = new Dictionary<Parameter, object>();
            await Exchange(parameters, async (master, parameter, communication) =>
                values[parameter] = await communication.ReadRegistry(master, ModbusAddress, parameter.Value));
            return values;
        }

        /// <summary>
        /// Reads the device at this address anew into a new Device, or null when it gives no identity.
        /// </summary>
        public async Task<Device> RereadDevice(string password, CancellationToken cancellationToken)
        {
            try
            {
                // Only an IOException becomes DeviceOfflineException; other failures pass
                // unchanged, and the connection is released in every case.
                var master = await GetModbusMaster();
                return await new DeviceModbusConnection(master, ModbusAddress).ReadConfigurationAsync(this, password, new List<AdditionalStatus>(), cancellationToken);
            }
            catch (IOException ex)
            {
                throw new DeviceOfflineException(Address, ex);
            }
            finally
            {
                ReleaseModbusMaster();
            }
        }

        public T GetService<T>() where T : class
        {
            // The lookup uses the short interface name, so T must be the interface the service was
            // registered under. A missing key, or a service of another type, gives null.
            return AvailableServices.TryGetValue(typeof(T).Name, out var service) ? service as T : null;
        }

        public IDictionary<string, IDeviceService> GetServices()
        {
            // The dictionary itself is returned, so changes made through it change this device's
            // services.
            return AvailableServices;
        }

        /// <summary>
        /// Checks the link first, then exchanges each parameter that has a register. A parameter that fails
        /// fails alone; a lost link fails the whole exchange as DeviceOfflineException.
        /// </summary>
        private async Task<ReadWriteResult> Exchange(IEnumerable<Parameter> parameters, Func<ModbusMaster, Parameter, ParameterCommunication, Task> exchange)
        {
            // done and failed collect only parameters that have a Modbus register; skipped ones
            // appear in neither list.
            var done = new List<Parameter>();
            var failed = new List<Parameter>();
            var message = string.Empty;
            try
            {
                ModbusMaster master;
                DeviceOnlineStatus status;
                try
                {
                    // The parameters below use the same connection that the identity check used.
                    // Any failure in connecting or checking is reported as offline.
                    master = await GetModbusMaster();
                    status = await CheckIsOnline(master);
                }
                catch (Exception ex)
                {
                    throw new DeviceOfflineException(Address, ex);
                }

                // Of the statuses, only Conflict stops the exchange here.
                if (status == DeviceOnlineStatus.Conflict)
                {
                    throw new DeviceConflictException(Address);
                }

                foreach (var parameter in parameters)
                {
                    // Skips parameters this device cannot address: those with another kind of
                    // communication or with no register.
                    if (!(parameter.CommunicationParameters is ParameterCommunication communication) || communication.ModbusRegistry == null)
                    {
                        continue;
                    }

                    try
                    {
                        // IOException and InvalidOperationException are not caught per parameter.
                        // They mean the link is gone, so they reach the outer catch and the
                        // results so far are dropped.
                        await exchange(master, parameter, communication);
                        done.Add(parameter);
                    }
                    catch (Exception ex) when (!(ex is IOException || ex is InvalidOperationException))
                    {
                        JalmenexLogging.LogErrorException(typeof(MxDeviceCommunication), nameof(Exchange), parameter.Name, ex, communication.ToString());
                        failed.Add(parameter);
                        // Only the last failure's message is kept for the result.
                        message = ex.Message;
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is InvalidOperationException)
            {
                throw new DeviceOfflineException(Address, ex);
            }
            finally
            {
                // Runs on every path, including conflict and offline.
                ReleaseModbusMaster();
            }

            // No failures gives plain success, even when nothing was exchanged.
            if (!failed.Any())
            {
                return new ReadWriteResult(done);
            }

            // 3 done and 1 failed give PartialSuccess; 0 done and 2 failed give Failure.
            return new ReadWriteResult(done, failed, done.Any() ? ReadWriteStatus.PartialSuccess : ReadWriteStatus.Failure, message);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // DataContractSerializer does not run constructors, so without this the lock would be
            // null after a project is opened.
            _masterLock = new SemaphoreSlim(1, 1);
        }
    }
}
