/*
 * Lists the concrete classes that project data holds only through interface or object members:
 * device communications, the Jalmenex parameter place with its converters and loader, options,
 * services and protocol infos. Saving and opening a project needs them named in advance, since the
 * declared member types do not say which class was stored. The list is built once and shared by
 * every caller.
 */
using System;
using System.Collections.Generic;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Communications.JalmenexConverters;
using CommonFileConfigurationCommunication.Communications.Loaders;
using CommonFileConfigurationCommunication.Options;
using CommonFileConfigurationCommunication.Services;
using CommonFileConfigurationCommunication.Services.Firmware;
using CommonFileConfigurationCommunication.Services.JalmenexProtocol;
using CommonFileConfigurationCommunication.Services.ModbusRtu;

namespace CommonFileConfigurationCommunication
{
    /// <summary>
    /// Types that a device of this library holds behind interfaces or object, needed to save and open
    /// a project.
    /// </summary>
    public static class CommonFileKnownTypes
    {
        /// <summary>
        /// The property has no setter, but the list it returns can still be added to, so a caller
        /// may register further types before a project is saved or opened.
        /// </summary>
        public static List<Type> KnownTypes { get; } = new List<Type>
        {
            typeof(DeviceModbusSerialCommunication),
            typeof(DeviceOwenCommunication),
            typeof(JalmenexParameterCommunication),
            typeof(JalmenexMasterLoader),
            typeof(JalmenexIntegerConverter),
            typeof(JalmenexFloatConverter),
            typeof(JalmenexStringConverter),
            typeof(ClkFrmConverter),
            typeof(OnlineCheckOption),
            typeof(ConflictCheckOption),
            typeof(TimeServiceOption),
            typeof(DeviceInfoOption),
            typeof(OnlineCheckService),
            typeof(ConflictCheckService),
            typeof(ReadWriteService),
            typeof(InfoService),
            typeof(ModbusProtocolInfo),
            typeof(JalmenexProtocolInfo),
            typeof(JalmenexTimeService),
            typeof(FirmwareLocalUpdateService)
        };
    }
}
