namespace Configurer.CommonObjects.CommunicationClasses
{
	/// <summary>
	///     Коммуникационные параметры параметра: где и как его значение лежит в устройстве.
	///     Each protocol has its own implementation; two are equal when they address the same data.
	/// </summary>
	public interface IParametersCommunication
	{
	}
}
