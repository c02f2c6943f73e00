/*
 * Holds what is known about one configuration file so it need not be read again: the identity hash
 * a device answers with, its group, model and version, and its path. Every value is fixed at
 * construction.
 */
using Configurer.CommonObjects.Interfaces;

namespace CommonFileConfigurationCommunication
{
    /// <summary>
    /// A configuration file found in the configuration folder; Bundle is its path.
    /// </summary>
    public class FileDeviceConfiguration : IDeviceConfiguration
    {
        public FileDeviceConfiguration(string identityHash, string group, string model, string version, string filePath)
        {
            IdentityHash = identityHash;
            Group = group;
            Model = model;
            Version = version;
            FilePath = filePath;
        }

        public string IdentityHash { get; }

        public string Group { get; }

        public string Model { get; }

        public string Version { get; }

        public string FilePath { get; }

        public object Bundle => FilePath;
    }
}
