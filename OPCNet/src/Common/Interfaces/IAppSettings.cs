namespace OPCNet.Common.Interfaces
{
	public interface IAppSettings
	{
		/// <summary>
		/// Адрес облачного сервиса Jalmenex Cloud.
		/// </summary>
		string JalmenexCloudUrl { get; }
	}
}
