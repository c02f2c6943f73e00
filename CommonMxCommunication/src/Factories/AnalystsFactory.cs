/*
 * Hands out the version 1 function analyst and tree-option analyst when the device's version text
 * equals DeviceProgramReaderFactory.SupportedVersion, and throws VersionException for any other
 * version.
 */
using CommonMxCommunication.Exceptions;
using CommonMxCommunication.Interfaces;
using CommonMxCommunication.Properties;
using CommonMxCommunication.Strategies;

namespace CommonMxCommunication.Factories
{
    /// <summary>
    /// Picks the analysts by the device's protocol version. Only version 1 is accepted.
    /// </summary>
    public static class AnalystsFactory
    {
        public static IDeviceFunctionAnalyst GetDeviceFunctionAnalyst(string version)
        {
            // The text must match exactly, case included.
            if (version == DeviceProgramReaderFactory.SupportedVersion)
            {
                return new DeviceFunctionAnalystVersion1();
            }

            throw new VersionException(Resources.DeviceVersionNotSupportedError);
        }

        public static ITreeOptionAnalist GetTreeOptionAnalist(string version)
        {
            if (version == DeviceProgramReaderFactory.SupportedVersion)
            {
                return new TreeOptionAnalistVersion1();
            }

            throw new VersionException(Resources.DeviceVersionNotSupportedError);
        }
    }
}
