/*
 * Flattens a protocol-keyed map of device configurations into one selectable list for the offline
 * view, tagging each entry with its key and its bundle text. The offline device search later looks
 * up the chosen entry's protocol key, so the selection must be made first.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using CommunicationsUiControls.ViewModels;
using Configurer.CommonObjects.Interfaces;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;

namespace OfflineCommunication.ViewModels
{
	[POCOViewModel]
	public class OfflineViewModel
	{
		private readonly IReadOnlyDictionary<string, IReadOnlyList<IDeviceConfiguration>> _configurations;
		private readonly IEnumerable<DeviceConfigurationViewModel> _configurationViewModels;
		public virtual ObservableCollection<DeviceConfigurationViewModel> DeviceConfigs { get; protected set; }
		/// <summary>
		/// Stays null until the view sets it; virtual so the POCO proxy can raise change
		/// notifications.
		/// </summary>
		public virtual DeviceConfigurationViewModel SelectedConfiguration { get; set; }

		public Visibility IsProtocolVisible => Visibility.Collapsed;

		public virtual IEnumerable<string> Protocols { get; }

		public OfflineViewModel(IReadOnlyDictionary<string, IReadOnlyList<IDeviceConfiguration>> configurations)
		{
			_configurations = configurations;
			var configurationViewModels = new List<DeviceConfigurationViewModel>();

			foreach (var configurationsKey in configurations.Keys)
			{
				// Adds one entry per configuration, grouped in key enumeration order; a key with
				// an empty list adds nothing.
				configurationViewModels.AddRange(configurations[configurationsKey].Select(c =>
					new DeviceConfigurationViewModel(c, configurationsKey, c.Bundle.ToString())));
			}

			_configurationViewModels = configurationViewModels;
			Protocols = new List<string>(configurations.Keys);
			DeviceConfigs = new ObservableCollection<DeviceConfigurationViewModel>(_configurationViewModels);
		}
	}
}
