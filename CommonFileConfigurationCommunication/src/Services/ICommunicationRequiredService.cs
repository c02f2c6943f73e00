using CommonFileConfigurationCommunication.Communications.Loaders;

namespace CommonFileConfigurationCommunication.Services
{
    /// <summary>
    /// A service that reaches the device itself, through its own loader; a new connection is given to
    /// it by setting the loader's settings.
    /// </summary>
    public interface ICommunicationRequiredService
    {
        ILoader Loader { get; }
    }
}
