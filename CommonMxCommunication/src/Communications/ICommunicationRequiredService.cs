namespace CommonMxCommunication.Communications
{
    /// <summary>
    /// A service that talks to the device through its communication; a new communication of the device takes the
    /// service over by being set here.
    /// </summary>
    public interface ICommunicationRequiredService
    {
        MxDeviceCommunication Communication { get; set; }
    }
}
