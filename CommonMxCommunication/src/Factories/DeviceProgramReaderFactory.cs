using CommonMxCommunication.Exceptions;
using CommonMxCommunication.Interfaces;
using CommonMxCommunication.Properties;
using CommonMxCommunication.Strategies;

namespace CommonMxCommunication.Factories
{
    /// <summary>
    /// Picks the program reader by the protocol version the device reports in its register. Only version 1 is
    /// accepted.
    /// </summary>
    public static class DeviceProgramReaderFactory
    {
        internal const string SupportedVersion = "1";

        public static IDeviceProgramReaderStrategy GetDevicProgramReader(string version)
        {
            if (version == SupportedVersion)
            {
                return new DeviceReaderVersion1();
            }

            throw new VersionException(Resources.DeviceVersionNotSupportedError);
        }
    }
}
