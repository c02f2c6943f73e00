using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using OPCNet.ViewModel.TreeObjects;

namespace OPCNet.Common
{
	public class TreeNodeRuntimeTemplateSelector : DataTemplateSelector
    {
		public DataTemplate ServerTemplate { get; set; }
		public DataTemplate NodeTemplate { get; set; }
		public DataTemplate DeviceTemplate { get; set; }
		public DataTemplate TagGroupTemplate { get; set; }
		public DataTemplate TagTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			// The selector expects grid cell data. Other items yield no template.
			var t = (item as EditGridCellData)?.RowData.Row;

			// Only runtime object view models match. Configuration element view models fall
			// through to null.
			if (t is ServerObjectViewModel)
			{
				return ServerTemplate;
			}
			if (t is NodeObjectViewModel)
			{
				return NodeTemplate;
			}
			if (t is DeviceObjectViewModel)
			{
				return DeviceTemplate;
			}
			if (t is GroupObjectViewModel)
			{
				return TagGroupTemplate;
			}
			if (t is TagObjectViewModel)
			{
				return TagTemplate;
			}

			return null;
		}

    }
}
