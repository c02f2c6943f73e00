namespace OPCNet.Common.TypeData
{
	/// <summary>
	/// Действие над элементом дерева, после которого могут быть предложены дополнительные действия.
	/// </summary>
	public enum TypeActionOnElement
	{
		Adding
	}
}
