using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Services;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Properties;
using CommonFileConfigurationCommunication.Services.ModbusRtu;

namespace CommonFileConfigurationCommunication.Services.JalmenexProtocol
{
    /// <summary>
    /// Информационный сервис протокола Jalmenex
    /// </summary>
    [DataContract(IsReference = true)]
    public class JalmenexProtocolInfo : IProtocolInfoService, IDeviceService
    {
        /// <summary>
        /// Создание сервиса
        /// </summary>
        /// <param name="jalmenexProtocol">Название протокола</param>
        public JalmenexProtocolInfo(string jalmenexProtocol)
        {
            // The name is shown to the user as the protocol name in ProtocolInformation.
            Name = jalmenexProtocol;
        }

        /// <summary>
        /// Название сервиса
        /// </summary>
        [DataMember]
        public string Name { get; private set; }

        /// <summary>
        /// Информация о протоколе
        /// </summary>
        public IReadOnlyList<Tuple<string, string>> ProtocolInformation
        {
            // A new single-entry list is built on every read, so callers cannot change the shared
            // state through it.
            get { return new System.Collections.Generic.List<Tuple<string, string>>() {new Tuple<string, string>(Resources.Protocol, Name)}; }
        }

        /// <summary>
        /// Создать таблицу с информацией о коммуникации
        /// </summary>
        /// <param name="parameters">Параметры, относящиеся к устройству</param>
        /// <returns>Информация о коммуникации проекта</returns>
        public DataTable CreateCommunicationTable(IEnumerable<Parameter> parameters)
        {
            var table = new DataTable();
            // Columns must exist before rows are created, because NewRow takes its schema from the
            // table at that moment.
            InitColumns(table);

            // Parameters with other communication settings yield no row, so an empty or
            // foreign-only input gives a table with columns and no rows.
            foreach (var parameter in parameters)
            {
                var row = ParameterInfoCreation(table, parameter);
                if (row != null)
                {
                    table.Rows.Add(row);
                }
            }

            return table;
        }

        /// <summary>
        /// Инициализация колонок таблицы
        /// </summary>
        /// <param name="table">Таблица для инициализации</param>
        private void InitColumns(DataTable table)
        {
            table.Columns.AddRange(new DataColumn[] {
                    new DataColumn(Resources.Parameter),
                    new DataColumn(Resources.Group),
                    new DataColumn(Resources.Name),
                    new DataColumn(Resources.IndexChanel, typeof(int)),
                    new DataColumn(Resources.IndexParameter, typeof(int)),
                    new DataColumn(Resources.DataType),
                    new DataColumn(Resources.SizeByte, typeof(int))
                    });

            // Every column is read-only, so the table can be shown but cells cannot be edited.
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
            // Only parameters carrying Jalmenex communication settings are described here; the rest
            // are skipped by returning null.
            var communicationInfo = parameter.CommunicationParameters as JalmenexParameterCommunication;
            if (communicationInfo == null)
            {
                return null;
            }

            var row = table.NewRow();
            row[Resources.Parameter] = parameter.Name;
            // Parent is dereferenced without a null check, so a parameter without a parent throws
            // here.
            row[Resources.Group] = parameter.Parent.Name;
            row[Resources.Name] = communicationInfo.Hash;
            row[Resources.IndexChanel] = communicationInfo.ChannelIndex;
            // A null index leaves the cell as DBNull rather than writing a null into an int
            // column.
            if (communicationInfo.Index != null)
            {
                row[Resources.IndexParameter] = communicationInfo.Index;
            }

            row[Resources.DataType] = communicationInfo.Converter.JalmenexType;

            // A length of -1 leaves the size cell empty.
            if (communicationInfo.Converter.DataLength != -1)
            {
                row[Resources.SizeByte] = communicationInfo.Converter.DataLength;
            }

            return row;
        }
    }
}
