/*
 * A fixed status that Parameter sets when its validator rejects a value, whether on an edit, on a
 * device update or after loading with IsValueError set. Its priority is 100.
 */
using System.Drawing;
using Configurer.CommonObjects.Interfaces;
using UIThemes;

namespace Configurer.CommonObjects.ConfigurationClasses
{
	/// <summary>
	///     Статус "ошибка игнорирования логики пакетов параметра"
	/// </summary>
	public class ErrorStatus : IStatus
	{
		public string Name
		{
			get { return "Error"; }
		}

		public string Description
		{
			get { return "Error description"; }
		}

		public int Priority
		{
			get { return 100; }
		}

		public Bitmap Image
		{
			get { return Icons16Pixel.ErrorStatus; }
		}
	}
}
