/*
 * Reads the MX device's status for display. GetDeviceInfo borrows the communication's Modbus
 * master, reads the status file record, decrypts it with the session password, parses it, and
 * releases the master in a finally block. Parsing makes two passes over the same decrypted bytes.
 * The first pass only learns the text encoding from an XML declaration; the second splits
 * semicolon rows into a main list of named device facts and an additional list of parameters found
 * by hex id. The communication is the only state, and setting Communication points later reads at
 * another device without building a new service.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using CommonMxCommunication.Communications;
using CommonMxCommunication.Converters;
using CommonMxCommunication.Helpers;
using CommonMxCommunication.Properties;
using Configurer.CommonObjects;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Services;
using Microsoft.VisualBasic.FileIO;
using Modbus.Extensions.Enron;
using InfoServiceDeviceInfo = Configurer.CommonObjects.Services.DeviceInfo;

namespace CommonMxCommunication.Services
{
    /// <summary>
    /// With IsReference the serializer writes an InfoService that appears twice in one object graph
    /// only once. The communication field is its only data member, so nothing read from the device
    /// is persisted.
    /// </summary>
    [DataContract(IsReference = true)]
    public class InfoService : IInfoService, ICommunicationRequiredService
    {
        /// <summary>
        /// Maps status field names to display names; only Time has a converter, so other known
        /// names keep their raw value.
        /// </summary>
        private static readonly Dictionary<string, Tuple<string, BaseSimpleTypeConverter>> DeviceInfoesToUserFriendly = new Dictionary<string, Tuple<string, BaseSimpleTypeConverter>>()
        {
            {"Device name", new Tuple<string, BaseSimpleTypeConverter>(Resources.DeviceNameInfo, null)},
            {"Software version", new Tuple<string, BaseSimpleTypeConverter>(Resources.SoftwareVersionInfo, null)},
            {"Serial number", new Tuple<string, BaseSimpleTypeConverter>(Resources.SerialNumberInfo, null)},
            {"Time", new Tuple<string, BaseSimpleTypeConverter>(Resources.TimeInfo, new DateTimeConveter(BaseSimpleTypeConverter.DesiredTypeView.ReferenseToFirstWord))}
        };

        /// <summary>
        /// File number passed to the Enron file-record read that returns the encrypted status text.
        /// </summary>
        private const ushort StatusFileAddress = 0x0001;

        /// <summary>
        /// The address, Modbus unit, password and CurrentDevice used by every read all come from
        /// this object, so replacing it through Communication changes which device and parameter
        /// table the next call uses.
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
        
        /// <summary>
        /// Inside this getter the current method is the getter itself, so the result is the name of
        /// the class that declares it, InfoService, even when called on a derived instance.
        /// </summary>
        public string Name
        {
            get
            {
                return MethodInfo.GetCurrentMethod().DeclaringType.Name;
            }
        }  

        public InfoService(MxDeviceCommunication mxDeviceCommunication)
        {
            _mxDeviceCommunication = mxDeviceCommunication;
        }

        /// <summary>
        /// Only InvalidOperationException and IOException are turned into DeviceOfflineException
        /// carrying the device address. Any other failure, such as one thrown while decrypting or
        /// parsing, reaches the caller unchanged.
        /// </summary>
        public async Task<InfoServiceDeviceInfo> GetDeviceInfo()
        {
            try
            {
                try
                {
                    // A null session password becomes an empty string before decryption, so a
                    // device without a password is still read.
                    var modbus = await _mxDeviceCommunication.GetModbusMaster();
                    return await ReadDeviceStatus(modbus, _mxDeviceCommunication.ModbusAddress, _mxDeviceCommunication.Password ?? string.Empty);
                }
                finally
                {
                    // Runs whether the read succeeded or threw, so the master taken above is
                    // handed back and later calls on the same communication can get it again.
                    _mxDeviceCommunication.ReleaseModbusMaster();
                }
            }
            catch (InvalidOperationException ex)
            {
                throw new DeviceOfflineException(_mxDeviceCommunication.Address, ex);
            }
            catch (IOException ex)
            {
                throw new DeviceOfflineException(_mxDeviceCommunication.Address, ex);
            }
        }

        /// <summary>
        /// Each result row is a tuple of display name, display value and description, where the
        /// description is the bad-quality text or null. Rows keep the order of the file within each
        /// list.
        /// </summary>
        private async Task<InfoServiceDeviceInfo> ReadDeviceStatus(Modbus.Device.ModbusMaster master, byte slaveAddress, string password)
        {
            var mainInfo = new List<Tuple<string, string, string>>();
            var additionalInfo = new List<Tuple<string, string, string>>();

            var statusRawData = await master.ReadFileRecordAsync(slaveAddress, StatusFileAddress);
            // The status file is decrypted once and then read twice: first for its encoding
            // header, then as data.
            var statusFromBytes = CryptoHelper.Decrypt(statusRawData, password, System.Security.Cryptography.PaddingMode.None);
            Encoding deviceEncoding;

            // ASCII is enough to read the declaration line, because only the encoding name written
            // in it is needed from this pass.
            using (var sr = new StreamReader(new MemoryStream(statusFromBytes), Encoding.ASCII))
            {
                // The first line is an XML declaration whose encoding attribute names the text
                // encoding; if it is missing or unreadable, code page 1251 is used.
                var header = sr.ReadLine();
                try
                {
                    var document = new XmlDocument();
                    // No resolver is set, so loading the header never fetches external resources.
                    document.XmlResolver = null;
                    // A declaration alone is no document, so an empty root follows it.
                    document.LoadXml(header + "<status/>");
                    // A missing or empty encoding attribute makes GetEncoding throw. Empty data
                    // gives a null header, so only "<status/>" is loaded, the first child is an
                    // element rather than a declaration, and the cast throws. All of these land in
                    // the fallback below.
                    deviceEncoding = Encoding.GetEncoding(((XmlDeclaration)document.FirstChild).Encoding);
                }
                catch (Exception)
                {
                    //Windows 1251
                    deviceEncoding = Encoding.GetEncoding(1251);
                }
            }

            // A fresh stream over the same decrypted bytes starts again at the declaration, which
            // ReadLine then skips in the new encoding.
            using (var reader = new TextFieldParser(new MemoryStream(statusFromBytes), deviceEncoding))
            {
                reader.TextFieldType = FieldType.Delimited;
                reader.SetDelimiters(";");
                //Skip first line
                reader.ReadLine();
                while (!reader.EndOfData)
                {
                    // Each row needs at least three fields, since parts[2] is read before any
                    // check. A shorter row throws and ends the whole status read.
                    var parts = reader.ReadFields();
                    if (parts == null)
                    {
                        continue;
                    }

                    // Any quality field other than "1" marks the row with the bad-quality
                    // description; "1" leaves it empty.
                    var description = (parts[2] != 1.ToString()) ? Resources.StatusBadQuality : null;
                    //1 - address
                    //2 - value
                    //3 - quality
                    int parameterId;
                    // Rows whose first field is a hex id of a known parameter go to the additional
                    // parameter list; all other rows, including unparsed names, go to the main
                    // info list.
                    if (int.TryParse(parts[0], NumberStyles.AllowHexSpecifier, CultureInfo.CurrentCulture, out parameterId))
                    {
                        // The hex text "1A" parses to 26 and is looked up as parameter id 26. The
                        // display settings are fetched for the same parameter, giving its
                        // DesiredView below.
                        var parameter = _mxDeviceCommunication.CurrentDevice.GetParameterCommunicationById(parameterId) as ParameterCommunication;
                        var userFriendlyParameter = _mxDeviceCommunication.CurrentDevice.GetParameterByCommunication(parameter);
                        if (parameter != null)
                        {
                            string parameterValue = null;

                            try
                            {
                                // The field's bytes are passed to the converter in reversed order,
                                // as is done for the Time field in the main list.
                                var bytes = parts[1].StringToByteArray().Reverse().ToArray();
                                // Without a converter the raw field is shown.
                                parameterValue = parameter.Converter?.Convert(bytes).ToString() ?? parts[1];

                                try
                                {
                                    // Display formatting is applied to the converted decimal text,
                                    // so 255 shown as Hex becomes "FF" and as IpAddres goes
                                    // through IPAddress from a long.
                                    switch (userFriendlyParameter.DesiredView)
                                    {
                                        case ElementDesiredView.Hex:
                                            parameterValue = uint.Parse(parameterValue).ToString("X");
                                            break;
                                        case ElementDesiredView.Ip:
                                            // IPAddress(long) takes the lowest byte as the first
                                            // octet, so the converted text 16777343 is shown as
                                            // 127.0.0.1.
                                            parameterValue = new IPAddress(long.Parse(parameterValue)).ToString();
                                            break;
                                        case ElementDesiredView.Binary:
                                            // The bit count passed is words times two.
                                            parameterValue = UlongToBinary.Convert(ulong.Parse(parameterValue), parameter.WordsLength * 2);
                                            break;
                                        case ElementDesiredView.Default:
                                        case ElementDesiredView.Decimal:
                                        case ElementDesiredView.Text:
                                        case ElementDesiredView.DateTime:
                                            break;
                                        default:
                                            // A view not listed here throws, and the catch below
                                            // logs it while keeping the converted but unformatted
                                            // text.
                                            throw new ArgumentOutOfRangeException();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Formatting parse errors end up here too. For example, a
                                    // signed value "-1" shown as Hex fails uint.Parse, is logged,
                                    // and "-1" is displayed.
                                    Jalmenex.Common.Tools.Logging.JalmenexLogging.LogErrorException(typeof(InfoService), "ReadDeviceStatus", string.Format("{0} with {1}", parameterValue, userFriendlyParameter.DesiredView), ex);
                                }
                            }
                            catch (Exception)
                            {
                            }

                            // If conversion itself failed, parameterValue stays null and the raw
                            // field is shown instead.
                            additionalInfo.Add(new Tuple<string, string, string>(_mxDeviceCommunication.CurrentDevice.GetParameterByCommunication(parameter).Name, parameterValue ?? parts[1], description));
                        }
                        else
                        {
                            // An id that parses as hex but matches no known parameter is treated
                            // like a plain name, so it goes to the main list.
                            var isContains = DeviceInfoesToUserFriendly.ContainsKey(parts[0]);
                            var userFriendlyName = isContains ? DeviceInfoesToUserFriendly[parts[0]].Item1 : parts[0];
                            // For example, "Serial number" gets its display name from the
                            // resources, but its value stays as the raw field because it has no
                            // converter; only "Time" is converted to a date and time.
                            var userFriendlyValue = isContains && DeviceInfoesToUserFriendly[parts[0]].Item2 != null
                                ? DeviceInfoesToUserFriendly[parts[0]].Item2.Convert(parts[1].StringToByteArray().Reverse().ToArray()).ToString()
                                : parts[1];

                            mainInfo.Add(new Tuple<string, string, string>(userFriendlyName, userFriendlyValue, description));
                        }
                    }
                    else
                    {
                        var isContains = DeviceInfoesToUserFriendly.ContainsKey(parts[0]);
                        var userFriendlyName = isContains ? DeviceInfoesToUserFriendly[parts[0]].Item1 : parts[0];
                        var userFriendlyValue = isContains && DeviceInfoesToUserFriendly[parts[0]].Item2 != null
                            ? DeviceInfoesToUserFriendly[parts[0]].Item2.Convert(parts[1].StringToByteArray().Reverse().ToArray()).ToString()
                            : parts[1];

                        mainInfo.Add(new Tuple<string, string, string>(userFriendlyName, userFriendlyValue, description));
                    }
                }
            }

            // Both lists are handed over as built, so an empty status file gives two empty lists
            // rather than an error.
            return new InfoServiceDeviceInfo(mainInfo, additionalInfo, Resources.Parameters);
        }
    }
}
