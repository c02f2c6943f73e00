/*
 * Reads a device's archive over Modbus and turns it into an Archive of named, timestamped values.
 * ReadArchive takes the shared Modbus master and reads and decrypts an index file whose length
 * sets how many archive files follow. It then reads and decrypts each of those files and joins
 * them into one CSV byte stream that is parsed row by row. Each row is shifted by the device
 * time-zone offset when the time service allows it, mapped to a device parameter, converted and
 * grouped by timestamp. The master is released in a finally block, and InvalidOperationException
 * or IOException surface as DeviceOfflineException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Threading.Tasks;
using CommonMxCommunication.Communications;
using CommonMxCommunication.Helpers;
using Configurer.CommonObjects.ArchiveClasses;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Services;
using Modbus.Extensions.Enron;
using Jalmenex.Common.Tools.Logging;

namespace CommonMxCommunication.Services
{
    /// <summary>
    /// IsReference makes the serializer keep object identity, so a communication object shared by
    /// several services is written once and referenced by each.
    /// </summary>
    [DataContract(IsReference = true)]
    public class ArchiveService : IArchiveService, ICommunicationRequiredService
    {
        /// <summary>
        /// Maps the CSV status column to quality text. Any status not listed here is passed through
        /// unchanged, so "1" becomes "GOOD" while "7" stays "7".
        /// </summary>
        private static readonly IReadOnlyDictionary<string, string> StatusToQuality =
          new Dictionary<string, string>
          {            
              {"1", "GOOD"},
              {"0", "BAD"}
          };

        /// <summary>
        /// File-record number of the index file. Archive files are numbered upward from
        /// StartArchiveAddress, one per index entry.
        /// </summary>
        private const ushort IndexFileAddress = 0x4000;
        private const int StartArchiveAddress = 0x1000;

        /// <summary>
        /// The communication is serialized with the service, and the Communication property lets it
        /// be replaced afterwards.
        /// </summary>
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

        public ArchiveService(MxDeviceCommunication mxDeviceCommunication)
        {
            _mxDeviceCommunication = mxDeviceCommunication;
        }

        public async Task<Archive> ReadArchive(string source)
        {
            try
            {
                // The master is obtained before the inner try, so ReleaseModbusMaster in its
                // finally runs only once a master has actually been handed out.
                var modbus = await _mxDeviceCommunication.GetModbusMaster();

                try
                {
                    var indexRawData = await modbus.ReadFileRecordAsync(_mxDeviceCommunication.ModbusAddress, IndexFileAddress);
                    var indexFromBytes = CryptoHelper.Decrypt(indexRawData, _mxDeviceCommunication.Password ?? "", PaddingMode.None);

                    // Each index entry takes four bytes. A 12-byte decrypted index gives three
                    // archive files, read from StartArchiveAddress, +1 and +2; leftover bytes are
                    // dropped by integer division.
                    var archivesCount = indexFromBytes.Length / 4;
                    var resultArchive = new List<byte>();

                    for (int i = 0; i < archivesCount; i++)
                    {
                        var archiveRawData = await modbus.ReadFileRecordAsync(_mxDeviceCommunication.ModbusAddress, (ushort)(StartArchiveAddress + i));
                        var archiveFromBytes = CryptoHelper.Decrypt(archiveRawData, _mxDeviceCommunication.Password ?? "", PaddingMode.None);
                        // Decrypted files are appended in read order and parsed only after all of
                        // them have been joined into one CSV stream.
                        resultArchive.AddRange(archiveFromBytes);
                    }

                    double archiveTimeShift = 0.0;

                    // The as cast yields null for any time service that is not a TimeService, and
                    // that leaves the shift at zero.
                    var currentTimeService = _mxDeviceCommunication.GetService<ITimeService>() as TimeService;
                    if (currentTimeService != null && currentTimeService.CanSyncTimeZone)
                    {
                        var deviceTimeShift = await currentTimeService.GetTimeZoneShift(modbus, _mxDeviceCommunication.ModbusAddress);
                        // Only the base UTC offset, in seconds, is used. An offset of +02:00 adds
                        // 7200 seconds to every row time.
                        archiveTimeShift = deviceTimeShift.BaseUtcOffset.TotalSeconds;
                    }

                    // archiveSet gathers each distinct "group.parameter" name once, and
                    // archiveData groups the values by shifted timestamp.
                    var archiveSet = new HashSet<string>();
                    var archiveData = new Dictionary<DateTime, ICollection<ArchiveValue>>();

                    using (var parser = new CsvParser(new MemoryStream(resultArchive.ToArray())))
                    {
                        while (!parser.EndOfData)
                        {
                            // Rows that come back null are skipped without stopping the loop.
                            object[] parts = parser.ReadFields();
                            if (parts == null)
                            {
                                continue;
                            }

                            var time = (DateTime)parts[0];
                            time = time.AddSeconds(archiveTimeShift);

                            int parameterId;
                            // The id column is parsed as hexadecimal, so "1A" gives parameter 26.
                            // Rows with an unparsable id, or with no matching
                            // ParameterCommunication, are skipped silently.
                            if (!int.TryParse(parts[1].ToString(), NumberStyles.AllowHexSpecifier, CultureInfo.CurrentCulture, out parameterId))
                            {
                                continue;
                            }
                            var parameter = _mxDeviceCommunication.CurrentDevice.GetParameterCommunicationById(parameterId) as ParameterCommunication;
                            if (parameter == null)
                            {
                                continue;
                            }

                            string parameterValue;
                            try
                            {
                                // The value field is turned into bytes, their order is reversed,
                                // and they are passed to the parameter's converter. If that raises
                                // FormatException, the raw field text is kept instead.
                                parameterValue = parameter.Converter.Convert(parts[2].ToString().StringToByteArray().Reverse().ToArray()).ToString();
                            }
                            catch (FormatException)
                            {
                                parameterValue = parts[2].ToString();
                            }

                            var userFriendlyParameter = _mxDeviceCommunication.CurrentDevice.GetParameterByCommunication(parameter);
                            // Names take the form "ParentName.ParameterName", built from the
                            // parameter model linked to the communication parameter.
                            var userFriendlyName = string.Format("{0}.{1}", userFriendlyParameter.Parent.Name, userFriendlyParameter.Name);

                            var archiveValue = new ArchiveValue(
                                userFriendlyName,
                                parameterValue,
                                StatusToQuality.ContainsKey(parts[3].ToString()) ? StatusToQuality[parts[3].ToString()] : parts[3].ToString());
                            archiveSet.Add(userFriendlyName);

                            // Values sharing the same shifted time go into one list, kept in the
                            // order their rows appeared.
                            if (archiveData.ContainsKey(time))
                            {
                                archiveData[time].Add(archiveValue);
                            }
                            else
                            {
                                archiveData[time] = new List<ArchiveValue>() { archiveValue };
                            }
                        }
                    }

                    // source is passed unchanged into the Archive.
                    return new Archive(archiveSet.ToList(), archiveData, source);
                }
                finally
                {
                    _mxDeviceCommunication.ReleaseModbusMaster();
                }
            }
            catch (InvalidOperationException ex)
            {
                // Both connection failures are rethrown as DeviceOfflineException, carrying the
                // device address and the original exception.
                throw new DeviceOfflineException(_mxDeviceCommunication.Address, ex);
            }
            catch (IOException ex)
            {
                throw new DeviceOfflineException(_mxDeviceCommunication.Address, ex);
            }
        }

        public string Name { get { return "Archive"; } }
    }
}
