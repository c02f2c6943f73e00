namespace OPCNet.Licensing
{
	/// <summary>
	/// Служба лицензии: модуль зависимостей только связывает её, никто её не вызывает.
	/// </summary>
	public interface ILicenseService
	{
	}

	public class LicenseService : ILicenseService
	{
	}
}
