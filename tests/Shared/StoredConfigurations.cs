using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonFileConfigurationCommunication;
using CommonFileConfigurationCommunication.Properties;

/// <summary>
/// The configuration folder listed as FileConfigurationCommunication's MainCommunication.FindDevices lists it
/// (a folder per group, named by its resource); that part builds WPF views when made, so tests can't make it.
/// </summary>
internal static class StoredConfigurations
{
    public static List<FileDeviceConfiguration> List()
    {
        return Directory.GetDirectories(Jalmenex.Configuration.Default.ModbusDevicesConfigurationPath).SelectMany(folder =>
            Directory.GetFiles(folder).Select(file =>
            {
                ConfigurationReader.ReadMetaData(file, out var profileId, out var model, out var version);
                var group = Resources.ResourceManager.GetString("GroupName" + Path.GetFileName(folder)) ?? Path.GetFileName(folder);
                return new FileDeviceConfiguration(profileId, group, model, version, file);
            })).ToList();
    }
}
