/*
 * Builds a read-only DataTable that describes how each device parameter is reached over Modbus
 * RTU. Parameters whose communication settings are not ModbusParameterCommunication are left out.
 * CreateCommunicationTable first defines the columns, then asks ParameterInfoCreation for one row
 * per parameter. Each row is filled while still detached and added afterwards. Column names come
 * from localized resource strings, so the same strings index both the columns and the cells.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Services;
using CommonFileConfigurationCommunication.Properties;
using Jalmenex.Common.ModbusConfigurations.Communications;

namespace CommonFileConfigurationCommunication.Services.ModbusRtu
{
    /// <summary>
    /// Информационный сервис Modbus Rtu
    /// </summary>
    [DataContract(IsReference = true)]
    public class ModbusProtocolInfo : IProtocolInfoService, IDeviceService
    {
        /// <summary>
        /// Создание сервиса по информации о Modbus Rtu
        /// </summary>
        /// <param name="modbusRtu">Название протокола</param>
        public ModbusProtocolInfo(string modbusRtu)
        {
            // Name is the only data member, so it is the only state that survives serialization.
            Name = modbusRtu;
        }

        /// <summary>
        /// Наименование сервиса
        /// </summary>
        [DataMember]
        public string Name { get; private set; }

        /// <summary>
        /// Информация о протоколе
        /// </summary>
        public IReadOnlyList<Tuple<string, string>> ProtocolInformation
        {
            // A new single-entry list is built on every read, pairing the localized protocol label
            // with Name.
            get { return new System.Collections.Generic.List<Tuple<string, string>>() { new Tuple<string, string>(Resources.Protocol, Name) }; }
        }

        /// <summary>
        /// Создать сведения о коммуникации с устройствами
        /// </summary>
        /// <param name="parameters">Параметр</param>
        /// <returns>Информацию о коммуникации проекта</returns>
        public DataTable CreateCommunicationTable(IEnumerable<Parameter> parameters)
        {
            var table = new DataTable();
            // Columns must exist before NewRow is called, because NewRow takes the table's schema
            // at that moment.
            InitColumns(table);

            foreach (var parameter in parameters)
            {
                var row = ParameterInfoCreation(table, parameter);
                // A null row means the parameter is not Modbus-based, so it is skipped rather than
                // added as an empty row.
                if (row != null)
                {
                    table.Rows.Add(row);
                }
            }

            // An empty parameter sequence yields a table with all columns and no rows.
            return table;                      
        }

        /// <summary>
        /// Инициализация колонок таблицы
        /// </summary>
        /// <param name="table">Таблица для инициализации</param>
        private void InitColumns(DataTable table)
        {
            // Address and CellCount are typed as ushort so they sort numerically; the other
            // columns default to string, which includes the hex form of the address.
            table.Columns.AddRange(new DataColumn[] {
                    new DataColumn(Resources.Parameter),
                    new DataColumn(Resources.Group),
                    new DataColumn(Resources.Address, typeof(ushort)),
                    new DataColumn(Resources.AddressHex),
                    new DataColumn(Resources.CellCount, typeof(ushort)),
                    new DataColumn(Resources.ReadFunction),
                    new DataColumn(Resources.WriteFunction),
                    new DataColumn(Resources.ByteOrder),
                    new DataColumn(Resources.WordOrder),
                    new DataColumn(Resources.DataType)
                    });

            // ReadOnly rejects edits to rows already in the table. Detached rows from NewRow can
            // still be written, which is why ParameterInfoCreation fills cells before Rows.Add.
            foreach (var column in table.Columns)
            {
                ((DataColumn)column).ReadOnly = true;
            }
        }

        /// <summary>
        /// Создание строк таблицы
        /// </summary>
        /// <param name="table">Таблица</param>
        /// <param name="parameter">Параметр, по которому будет создаваться информация</param>
        /// <returns>Сроку с информацией о параметре</returns>
        private DataRow ParameterInfoCreation(DataTable table, Parameter parameter)
        {
            // The cast filters by communication type: settings of any other class give null, and
            // the caller drops the parameter.
            var communicationInfo = parameter.CommunicationParameters as ModbusParameterCommunication;
            if (communicationInfo == null)
            {
                return null;
            }
            
            var row = table.NewRow();
            row[Resources.Parameter] = parameter.Name;
            row[Resources.Address] = communicationInfo.ModbusAddress.Value;
            // Uppercase hex without padding: an address of 300 is shown as "0x12C".
            row[Resources.AddressHex] = $"0x{communicationInfo.ModbusAddress.Value:X}";
            row[Resources.CellCount] = communicationInfo.DataLength;
            row[Resources.ReadFunction] = communicationInfo.ReadFunctionName;
            row[Resources.WriteFunction] = communicationInfo.WriteFunctionName;
            row[Resources.DataType] = communicationInfo.DataType;
            // The two endianness flags only choose which localized label appears. True selects the
            // little-endian text for bytes or words, false selects the big-endian text.
            row[Resources.ByteOrder] = communicationInfo.IsLittleEndian? Resources.LittleEndianByte : Resources.BigEndianByte;
            row[Resources.WordOrder] = communicationInfo.IsLittleEndianWords ? Resources.LittleEndianWord : Resources.BigEndianWord;
            // Unlike the Jalmenex table, a missing parent leaves the group cell empty instead of
            // throwing.
            row[Resources.Group] = parameter.Parent?.Name;

            return row;
        }
    }
}
