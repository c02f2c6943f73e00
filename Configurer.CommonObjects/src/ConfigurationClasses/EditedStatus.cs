/*
 * A fixed status that Parameter.Value assigns after a change that passes validation. All four
 * members return constants, including priority 200 and the edited icon.
 */
using System.Drawing;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.Properties;
using UIThemes;

namespace Configurer.CommonObjects.ConfigurationClasses
{
	/// <summary>
	///     Статус "параметр изменён"
	/// </summary>
	public class EditedStatus : IStatus
	{
		public string Name
		{
			get { return "Changed"; }
		}

		public string Description
		{
			get { return "Changed description"; }
		}
		
		public int Priority
		{
			get { return 200; }
		}

		public Bitmap Image
		{
			get { return Icons16Pixel.EditedStatus; }
		}
	}
}
