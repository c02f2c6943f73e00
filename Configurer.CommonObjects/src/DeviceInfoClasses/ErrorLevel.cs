namespace Configurer.CommonObjects.DeviceInfoClasses
{
	/// <summary>
	/// Severity of an additional device status, from the mildest.
	/// </summary>
	public enum ErrorLevel
	{
		Info,
		Warning,
		Error,
		Critical
	}
}
