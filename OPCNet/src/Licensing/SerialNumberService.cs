namespace OPCNet.Licensing.SerialNumberService
{
	/// <summary>
	/// Служба серийного номера: модуль зависимостей только связывает её, никто её не вызывает.
	/// </summary>
	public interface ISerialNumberService
	{
	}

	public class SerialNumberService : ISerialNumberService
	{
	}
}
