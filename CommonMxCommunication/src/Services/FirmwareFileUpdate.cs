/*
 * Writes a firmware image file to the device. The internal UpdateFirmware checks the path, reads
 * the whole file and passes the bytes to the private overload. That overload takes the shared
 * Modbus master, raises its transport timeouts, encrypts the image with the device password and
 * writes it as an encrypted file, reporting progress along the way. Connection failures become
 * DeviceOfflineException, while any other failure is logged and reported as false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using CommonMxCommunication.Communications;
using CommonMxCommunication.Helpers;
using CommonMxCommunication.Properties;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Services.FirmwareServices;
using Modbus.Device;
using Modbus.Extensions.Enron;
using Jalmenex.Common.Tools.Logging;

namespace CommonMxCommunication.Services
{
    /// <summary>
    /// Implements file update.
    /// </summary>
    public class FirmwareFileUpdate : IFirmwareFileUpdate
    {
        /// <summary>
        /// Supplied by the constructor and never replaced.
        /// </summary>
        private readonly MxDeviceCommunication _mxDeviceCommunication;

        /// <summary>
        /// Applied to both the read and write timeouts of the master's transport before the upload.
        /// </summary>
        private const int Timeout = 20000; //for firmware update
        private const ushort FirmWareFileAddress = 0x0090;

        /// <summary>
        /// Gets filter files.
        /// </summary>
        public string FileFormatFilter { get { return Resources.FirmwareFileFilter; } }
        
        /// <summary>
        /// Gets allowed file formats.
        /// </summary>
        public IReadOnlyList<string> AllowedFileFormats { get { return new List<string>() { Resources.FirmwareFileExtension }; } }

        /// <summary>
        /// Gets or sets path of file.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Update firmware from path to file.
        /// </summary>
        /// <param name="filePath">Path to the firmware file on disk.</param>
        /// <param name="progress">Progress reporter.</param>
        /// <returns>
        /// True if success, otherwise false.
        /// </returns>
        internal async Task<bool> UpdateFirmware(string filePath, IProgress<int> progress = null)
        {
            // A missing file throws FileNotFoundException before any device contact. Its message
            // is the class name and its FileName is the path.
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException(nameof(FirmwareFileUpdate), filePath);
            }

            // The entire image is held in memory and encrypted in one piece.
            var firmwareData = File.ReadAllBytes(filePath);

            try
            {
                await UpdateFirmware(firmwareData, progress);
                return true;
            }
            catch (InvalidOperationException ex)
            {
                throw new DeviceOfflineException(_mxDeviceCommunication.Address, ex);
            }
            catch (IOException ex)
            {
                throw new DeviceOfflineException(_mxDeviceCommunication.Address, ex);
            }
            catch (Exception exception)
            {
                // Any other exception is logged with the path and swallowed, so callers see false
                // rather than an exception.
                JalmenexLogging.LogErrorException(typeof(FirmwareFileUpdate), "UpdateFirmware", filePath, exception);
                return false;
            }
        }

        private async Task UpdateFirmware(byte[] data, IProgress<int> progress = null)
        {
            try
            {
                var modbusMaster = await _mxDeviceCommunication.GetModbusMaster();
                modbusMaster.Transport.WriteTimeout = Timeout;
                modbusMaster.Transport.ReadTimeout = Timeout;

                Action<int> progressAction = null;
                if (progress != null)
                {
                    // WriteCryptedFileAsync takes an Action<int>, so the IProgress is wrapped.
                    // With no progress reporter, the null action is passed on.
                    progressAction = (value) => progress.Report(value);
                }

                var bytesToWrite = CryptoHelper.Encrypt(data, _mxDeviceCommunication.Password ?? "", PaddingMode.None);

                await modbusMaster.WriteCryptedFileAsync(_mxDeviceCommunication.ModbusAddress, FirmWareFileAddress, bytesToWrite, progress: progressAction);
            }
            finally
            {
                // Released even when the write throws, so the exception still reaches the catch
                // blocks of the public overload.
                _mxDeviceCommunication.ReleaseModbusMaster();
            }
        }

        public FirmwareFileUpdate(MxDeviceCommunication mxDeviceCommunication)
        {
            _mxDeviceCommunication = mxDeviceCommunication;
        }
    }
}
