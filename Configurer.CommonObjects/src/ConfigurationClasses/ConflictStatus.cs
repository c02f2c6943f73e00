/*
 * A fixed status whose name, description, priority of 150 and icon are constants, so every
 * instance reports the same values.
 */
using System.Drawing;
using Configurer.CommonObjects.Interfaces;
using UIThemes;

namespace Configurer.CommonObjects.ConfigurationClasses
{
	/// <summary>
	///     Класс статус конфликта
	/// </summary>
	public class ConflictStatus : IStatus
	{
		public string Name
		{
			get { return "Warning Status"; }
		}

		public string Description
		{
			get { return "Warning"; }
		}

		public int Priority
		{
			get { return 150; }
		}

		public Bitmap Image
		{
			get { return Icons16Pixel.ConflictStatus; }
		}
	}
}
