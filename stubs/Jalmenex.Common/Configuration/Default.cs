// Stand-in for the maker's folder settings. The data root is this machine's common application
// data folder, or the folder named by the JALMENEX_PROGRAMDATA environment variable when it is set.
using System;
using System.IO;

namespace Jalmenex.Configuration
{
    public static class Default
    {
        public const string ProgramDataVariable = "JALMENEX_PROGRAMDATA";

        public static string ProgramDataPath =>
            Environment.GetEnvironmentVariable(ProgramDataVariable) is { Length: > 0 } path
                ? path
                : Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        /// <summary>
        /// The program's own folder, relative to ProgramDataPath.
        /// </summary>
        public static string AppDataPath => Path.Combine("Jalmenex", "Configurer");

        /// <summary>
        /// One subfolder per device group, each holding device configuration files.
        /// </summary>
        public static string ModbusDevicesConfigurationPath => Path.Combine(ProgramDataPath, AppDataPath, "ModbusDevices");

        public static string JalmenexFirmwareLocalConfigsPath => Path.Combine(ProgramDataPath, AppDataPath, "Firmware", "Configs");

        public static string JalmenexFirmwareFilesPath => Path.Combine(ProgramDataPath, AppDataPath, "Firmware", "Files");
    }
}
