/*
 * Picks the cell template for the configuration tree grid by the kind of view model behind the
 * cell's row: server, node, device, tag group or tag. Anything that is not a grid cell, or a row
 * of another type, gets null, as from the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using OPCNet.ViewModel.TreeElements;

namespace OPCNet.Common
{
	public class TreeNodeConfigTemplateSelector : DataTemplateSelector
	{
		public DataTemplate ServerTemplate { get; set; }
		public DataTemplate NodeTemplate { get; set; }
		public DataTemplate DeviceTemplate { get; set; }
		public DataTemplate TagGroupTemplate { get; set; }
		public DataTemplate TagTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			var row = (item as EditGridCellData)?.RowData.Row;

			if (row is ServerElementViewModel)
			{				
				return ServerTemplate;
			}
			if (row is NodeElementViewModel)
			{
				return NodeTemplate;
			}
			if (row is DeviceElementViewModel)
			{				
				return DeviceTemplate;
			}
			if (row is TagGroupElementViewModel)
			{				
				return TagGroupTemplate;
			}
			if (row is TagElementViewModel)
			{				
				return TagTemplate;
			}

			return null;
		}
	}
}
