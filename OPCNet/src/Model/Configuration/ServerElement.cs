namespace OPCNet.Model.Configuration
{
	/// <summary>
	/// Корень конфигурации: сервер, его дочерние элементы - узлы связи.
	/// </summary>
	public class ServerElement : BaseElement
	{
	}
}
