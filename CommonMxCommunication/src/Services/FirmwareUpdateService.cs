/*
 * Offers the update wizard a file-based firmware update and a device restart command.
 * UpdateFirmware validates FileFirmwareUpdate.FilePath and hands it to a lazily built
 * FirmwareFileUpdate that shares this service's communication; no content-based updater is
 * offered. SendRestartMessage encrypts a fixed ASCII text with the device password, writes it to
 * its own file address, and is exposed through AdditionalCommands. Initialize rebuilds the
 * non-serialized command list and the lazy updater, both on construction and after
 * deserialization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using CommonMxCommunication.Communications;
using CommonMxCommunication.Helpers;
using CommonMxCommunication.Properties;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.Services.FirmwareServices;
using Modbus.Extensions.Enron;

namespace CommonMxCommunication.Services
{
    [DataContract(IsReference = true)]
    public class FirmwareUpdateService : IFirmwareUpdateService, ICommunicationRequiredService
    {
        /// <summary>
        /// Sent as ASCII bytes, encrypted with the device password, to RestartMessageAddress.
        /// </summary>
        private const string RestartMessage = "I will restart the device now!";
        private const ushort RestartMessageAddress = 0xdead;

        [DataMember]
        private MxDeviceCommunication _mxDeviceCommunication;

        public MxDeviceCommunication Communication
        {
            get
            {
                return _mxDeviceCommunication;
            }
            set
            {
                _mxDeviceCommunication = value;
            }
        }

        /// <summary>
        /// Not a data member, so Initialize rebuilds it after deserialization rather than restoring
        /// it.
        /// </summary>
        private Lazy<FirmwareFileUpdate> _firmwareFileUpdate;

        public string UpdateInfoMessage
        {
            get
            {
                return Resources.FirmwareUpdateConfirmationInfo;
            }
        }

        public IEnumerable<AdditionalUpdateServiceCommand> AdditionalCommands { get; private set; }

        /// <summary>
        /// Returns the same FirmwareFileUpdate on every call once it is created, so a FilePath set
        /// through this property is the one UpdateFirmware later reads.
        /// </summary>
        public IFirmwareFileUpdate FileFirmwareUpdate
        {
            get
            {
                return _firmwareFileUpdate.Value;
            }
        }

        public IFirmwareContentUpdate ContentFirmwareUpdate
        {
            get
            {
                // Always null, since this service offers only the file-based updater.
                return null;
            }
        }

        public bool IsUpdateProgressReportable
        {
            get
            {
                // Progress flows through the IProgress passed to UpdateFirmware down to the file
                // write.
                return true;
            }
        }

        public async Task<bool> UpdateFirmware(IProgress<int> progress = null)
        {
            // A blank path or a missing file throws a bare ArgumentException before any device
            // contact. FirmwareFileUpdate checks existence again when it reads the file.
            if (string.IsNullOrWhiteSpace(FileFirmwareUpdate.FilePath) || !File.Exists(FileFirmwareUpdate.FilePath))
            {
                throw new ArgumentException();
            }

            // The result is false when the file updater logged a failure other than a connection
            // failure.
            return await _firmwareFileUpdate.Value.UpdateFirmware(FileFirmwareUpdate.FilePath, progress);
        }

        public string Name { get; } = "Update";

        /// <summary>
        /// Settable, and defaults to the resource text.
        /// </summary>
        public string UpdateFinalMessage { get; set; } = Resources.FirmwareUpdateFinalMessage;

        public FirmwareUpdateService(MxDeviceCommunication communication)
        {
            _mxDeviceCommunication = communication;
            Initialize();
        }

        private async Task SendRestartMessage()
        {
            try
            {
                var modbus = await _mxDeviceCommunication.GetModbusMaster();

                var dataMessage = Encoding.ASCII.GetBytes(RestartMessage);
                var encryptedMessage = CryptoHelper.Encrypt(dataMessage, _mxDeviceCommunication.Password ?? "", PaddingMode.None);

                // Written without progress reporting. The master is released in finally even when
                // the write fails.
                await modbus.WriteCryptedFileAsync(_mxDeviceCommunication.ModbusAddress, RestartMessageAddress, encryptedMessage);
            }
            finally
            {
                _mxDeviceCommunication.ReleaseModbusMaster();
            }
        }

        /// <summary>
        /// Called from the constructor and after deserialization so AdditionalCommands (the restart
        /// that the wizard's final page offers) and the lazy updater are never null.
        /// </summary>
        private void Initialize()
        {
            AdditionalCommands = new List<AdditionalUpdateServiceCommand>
            {
                new AdditionalUpdateServiceCommand(SendRestartMessage, Resources.RestartDevice, Resources.RestartDeviceError, Resources.RestartDeviceErrorTitle)
            };
            // The factory reads _mxDeviceCommunication only on the first access to Value. A
            // Communication assigned before that is the one the updater uses; later assignments do
            // not reach an updater that already exists.
            _firmwareFileUpdate = new Lazy<FirmwareFileUpdate>(() => new FirmwareFileUpdate(_mxDeviceCommunication));
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // DataContract deserialization runs no constructor, so for deserialized instances this
            // hook is the only place Initialize runs.
            Initialize();
        }
    }
}
