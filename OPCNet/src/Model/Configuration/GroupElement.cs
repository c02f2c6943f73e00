namespace OPCNet.Model.Configuration
{
	/// <summary>
	/// Группа тегов устройства; может содержать теги и другие группы.
	/// </summary>
	public class GroupElement : BaseElement
	{
	}
}
