// Stand-in for the maker's shared communication UI controls: one stored device configuration in a list.
using System.IO;
using Configurer.CommonObjects.Interfaces;

namespace CommunicationsUiControls.ViewModels
{
	public class DeviceConfigurationViewModel
	{
		/// <summary>
		/// protocol is the title of the communication the configuration belongs to; configurationPath
		/// is where it is stored, and its file name is the name shown.
		/// </summary>
		public DeviceConfigurationViewModel(IDeviceConfiguration configuration, string protocol, string configurationPath)
		{
			Configuration = configuration;
			Protocol = protocol;
			ConfigurationPath = configurationPath;
		}

		public IDeviceConfiguration Configuration { get; }

		public string Protocol { get; }

		public string ConfigurationPath { get; }

		public string Name => Path.GetFileNameWithoutExtension(ConfigurationPath);

		public override string ToString()
		{
			return Name;
		}
	}
}
