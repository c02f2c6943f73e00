namespace Configurer.CommonObjects.CommunicationClasses
{
	public enum ReadWriteStatus
	{
		Success,
		/// <summary>
		/// Some parameters were read or written, others failed.
		/// </summary>
		PartialSuccess,
		Failure
	}
}
