/*
 * Maps a tree item to its localized title by level: server, node, device, tag group or tag. For
 * each level it accepts the configuration element, the runtime object and the view model of
 * either. Anything else gives null.
 */
using OPCNet.Localization;
using OPCNet.Model.Configuration;
using OPCNet.Model.Runtime;
using OPCNet.ViewModel.TreeElements;
using OPCNet.ViewModel.TreeObjects;

namespace OPCNet.Common
{
	public static class HelperTypeViewModelElement
	{
		public static string ToTitle(object category)
		{
			// Checks run from the top level down, and the first match returns.
			if (category is ServerElement || category is ServerObject || category is ServerObjectViewModel || category is ServerElementViewModel)
			{
				return AppResources.OPCNet_UI_TitleServerObject;
			}
			if (category is NodeElement || category is NodeObject || category is NodeObjectViewModel || category is NodeElementViewModel)
			{
				return AppResources.OPCNet_UI_TitleNodeObject;
			}
			if (category is DeviceElement || category is DeviceObject || category is DeviceObjectViewModel || category is DeviceElementViewModel)
			{
				return AppResources.OPCNet_UI_TitleDeviceObject;
			}
			if (category is GroupElement || category is GroupObject || category is GroupObjectViewModel || category is TagGroupElementViewModel)
			{
				return AppResources.OPCNet_UI_TitleTagGroupObject;
			}
			if (category is TagElement || category is TagObject || category is TagObjectViewModel|| category is TagElementViewModel)
			{
				return AppResources.OPCNet_UI_TitleTagObject;
			}
			return null;
		}
	}
}
