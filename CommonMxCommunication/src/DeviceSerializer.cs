/*
 * Turns an encrypted device program into an MxProtocolDevice. ReadConfiguration decrypts the bytes
 * with the password and rejects them if the embedded CRC does not match. It then picks a program
 * reader for the program version, which cuts out the raw device and its storage container. A
 * second reader, chosen by the version stored inside that container, builds the node tree. The
 * additional-status list goes to that container reader, so warnings it records reach the caller
 * through the list passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Exceptions;
using CommonMxCommunication.Factories;
using CommonMxCommunication.Helpers;
using Configurer.CommonObjects.DeviceInfoClasses;
using Jalmenex.Common.Tools.Logging;

namespace CommonMxCommunication
{
    public class DeviceSerializer
    {
        private readonly byte[] _deviceProgram;
        private readonly string _version;
        private readonly List<AdditionalStatus> _additionalStatuses;

        public DeviceSerializer(byte[] deviceProgram, string version, List<AdditionalStatus> additionalStatuses)
        {
            _deviceProgram = deviceProgram;
            _version = version;
            _additionalStatuses = additionalStatuses;
        }

        public MxProtocolDevice ReadConfiguration(string password)
        {
            var devicProgramReader = DeviceProgramReaderFactory.GetDevicProgramReader(_version);

            // The CRC covers the decrypted bytes, so decryption has to come before the check.
            var plainDeviceProgram = CryptoHelper.Decrypt(_deviceProgram, password, PaddingMode.None);

            if (!CheckFileCrc(plainDeviceProgram))
            {
                var ex = new TreeConstructingException(Properties.Resources.CrcCheckError);
                JalmenexLogging.LogErrorException(typeof (DeviceSerializer), "ctor", $"Version {_version}", ex);
                throw ex;
            }

            // Only a program that passed the CRC check reaches the version-specific parser.
            var rawDevice = devicProgramReader.GetMxRawDevice(plainDeviceProgram);

            var storageContainerReader = StorageContainerReaderFacotory.GetStorageContainerReader(
                devicProgramReader.ReadStorageContainerVersion(rawDevice.StorageContainer), _additionalStatuses);

            var nodes = storageContainerReader.ReadStorageContainerTree(rawDevice.StorageContainer).ToList();

            // The first parsed node is passed on its own and the rest as a list; First throws if
            // the tree came back empty.
            return new MxProtocolDevice(nodes.First(), nodes.Skip(1).ToList(), rawDevice, _version);
        }

        /// <summary>
        /// Bytes 8–11 hold the expected CRC, read in platform byte order, and the check covers
        /// everything from byte 12 on. Bytes 0–7 are not covered. Null or shorter than 12 bytes
        /// fails at once; exactly 12 bytes checks the CRC of an empty sequence against the stored
        /// value.
        /// </summary>
        private bool CheckFileCrc(byte[] plainDeviceProgram)
        {
            if (plainDeviceProgram == null || plainDeviceProgram.Length < 12)
                return false;

            // 0xEDB88320 is the reflected CRC-32 polynomial, and the register starts as all ones.
            var calculatedCrc = CrcGenerator.Compute(0xEDB88320u, uint.MaxValue,
                plainDeviceProgram.Skip(12).ToArray());

            var expectedCrc = BitConverter.ToUInt32(plainDeviceProgram.Skip(8).Take(4).ToArray(), 0);

            return calculatedCrc == expectedCrc;
        }
    }
}
