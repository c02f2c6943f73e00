namespace Configurer.CommonObjects.Interfaces
{
	/// <summary>
	///     Опция элемента конфигурации; опции различаются по имени
	/// </summary>
	public interface IOption
	{
		string Name { get; }
	}
}
