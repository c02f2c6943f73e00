/*
 * Builds the protocol description shown for a device: a list of title and value pairs, and a table
 * mapping parameters to their Modbus registers. The constructor copies the supplied pairs, and
 * only that list is serialized. CreateCommunicationTable sets up the columns through InitColumns.
 * It then asks ParameterInfoCreation for one row per parameter and adds only the rows it returns.
 * Column names are resource strings, so the column setup and the row filling must use the same
 * resource keys.
 */
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using CommonMxCommunication.Communications;
using CommonMxCommunication.Properties;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Services;

namespace CommonMxCommunication.Services
{
    [DataContract(IsReference = true)]
    public class ProtocolInfoService : IProtocolInfoService
    {
        [DataMember]
        private List<System.Tuple<string, string>> _baseProtocolInfo;

        public string Name
        {
            get
            {
                // The name comes from the type itself, not from a resource, so it is the same in
                // every language.
                return typeof(ProtocolInfoService).Name;
            }
        }     

        public IReadOnlyList<System.Tuple<string, string>> ProtocolInformation
        {
            get
            {
                // Returns a copy so callers cannot change the stored list.
                return new List<System.Tuple<string, string>>(_baseProtocolInfo);
            }
        }

        /// <summary>
        /// Each call builds a new table, so rows from earlier calls never carry over; an empty
        /// sequence gives the eight columns and no rows.
        /// </summary>
        public DataTable CreateCommunicationTable(IEnumerable<Parameter> parameters)
        {
            var resultTable = new DataTable();

            InitColumns(resultTable);

            foreach (var parameter in parameters)
            {
                var dataRrow = ParameterInfoCreation(resultTable, parameter);
                // Parameters without Modbus communication data or register are left out of the
                // table.
                if (dataRrow != null)
                {
                    resultTable.Rows.Add(dataRrow);
                }
            }

            return resultTable;
        }

        /// <summary>
        /// The supplied list is copied into a new list, so later changes to the caller's list do
        /// not reach this service.
        /// </summary>
        internal ProtocolInfoService(IReadOnlyList<System.Tuple<string, string>> infoes)
        {
            _baseProtocolInfo = new List<System.Tuple<string, string>>();
            _baseProtocolInfo.AddRange(infoes);

            // Byte and word order entries are always appended after the supplied entries.
            _baseProtocolInfo.Add(new System.Tuple<string, string>(Resources.ProtocolByteOrderTitle, Resources.ProtocolBigEndianByteOrder));
            _baseProtocolInfo.Add(new System.Tuple<string, string>(Resources.ProtocolWordOrderTitle, Resources.ProtocolLittleEndianWordOrder));
        }

        /// <summary>
        /// Only Address and RegistryCount have a declared type (ushort); the other columns use the
        /// default column type.
        /// </summary>
        private void InitColumns(DataTable table)
        {
            table.Columns.AddRange(new DataColumn[]
                {
                    new DataColumn(Resources.Parameter),
                    new DataColumn(Resources.Group),
                    new DataColumn(Resources.Address, typeof(ushort)),
                    new DataColumn(Resources.AddressHex),
                    new DataColumn(Resources.RegistryCount, typeof(ushort)),
                    new DataColumn(Resources.ReadFunction),
                    new DataColumn(Resources.WriteFunction),
                    new DataColumn(Resources.DataType),
                });

            foreach (DataColumn column in table.Columns)
            {
                // All columns are read-only, so the table is for display and export only.
                column.ReadOnly = true;
            }
        }

        private DataRow ParameterInfoCreation(DataTable table, Parameter parameter)
        {
            // The as cast means communication data of any other type is treated like missing data,
            // and that parameter gets no row.
            var communicationInfo = parameter.CommunicationParameters as ParameterCommunication;
            if (communicationInfo == null || communicationInfo.ModbusRegistry == null)
            {
                return null;
            }

            // NewRow only creates a row with this table's columns; it is not part of the table
            // until CreateCommunicationTable adds it.
            var dataRow = table.NewRow();

            dataRow[Resources.Parameter] = parameter.Name;
            // Address keeps the numeric register while AddressHex shows the same register as text,
            // e.g. 256 becomes "0x100".
            dataRow[Resources.Address] = communicationInfo.ModbusRegistry.Value;
            // The "X" format gives uppercase hex digits with no leading zeros, so register 10
            // shows as "0xA".
            dataRow[Resources.AddressHex] = string.Format("0x{0}", communicationInfo.ModbusRegistry.Value.ToString("X"));
            dataRow[Resources.RegistryCount] = communicationInfo.WordsLength;
            // Readable parameters list function 3 and writable ones 16; "-" marks an access the
            // parameter does not allow.
            dataRow[Resources.ReadFunction] = (parameter.AccessRights == AccessRights.ReadOnly || parameter.AccessRights == AccessRights.ReadWrite || parameter.AccessRights == AccessRights.ReadWriteByPassword) ? "3" : "-";
            dataRow[Resources.WriteFunction] = (parameter.AccessRights == AccessRights.WriteOnly || parameter.AccessRights == AccessRights.ReadWrite || parameter.AccessRights == AccessRights.ReadWriteByPassword) ? "16" : "-";
            dataRow[Resources.DataType] = communicationInfo.DataType;
            // The null-conditional lets a parameter without a parent still get a row, with no
            // group name in that cell.
            dataRow[Resources.Group] = parameter.Parent?.Name;

            return dataRow;
        }
    }
}
