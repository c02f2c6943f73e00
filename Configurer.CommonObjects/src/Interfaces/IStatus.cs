using System.Drawing;

namespace Configurer.CommonObjects.Interfaces
{
	/// <summary>
	///     Статус параметра или устройства; меньший Priority важнее
	/// </summary>
	public interface IStatus
	{
		string Name { get; }
		string Description { get; }
		int Priority { get; }
		Bitmap Image { get; }
	}
}
