using System;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Interfaces;
using FenleLix.Factories;
using FenleLix.ViewModels.TreeViewModels;
using Xunit;
using ConfigurationAttribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;

namespace FenleLix.Tests
{
	/// <summary>
	/// The view models of FenleLix's jobs that run without WPF, joined as the program joins them.
	/// </summary>
	public class ViewModelTests
	{
		[Fact]
		public void TreeEditorsOpenForTheRightsThatTheDeviceWrites()
		{
			// The rights the plug-ins give writable parameters (and attributes), and a read-only one.
			foreach (var rights in new[] { AccessRights.ReadWrite, AccessRights.WriteOnly, AccessRights.ReadWriteByPassword, AccessRights.ReadOnly })
			{
				var parameter = new Parameter("Setpoint", rights, ElementType.Unsigned,
					new[] { new ConfigurationAttribute("Max", 100ul, rights, ElementType.Unsigned) }, new IOption[0], null, 5ul, null);

				var node = new ParameterViewModel(parameter, new TypableValueFactory());

				Assert.Equal(rights != AccessRights.ReadOnly, node.IsEnabled);
				Assert.Equal(rights != AccessRights.ReadOnly, ((AttributeViewModel)Assert.Single(node.Children)).IsEnabled);
			}
		}
	}
}
