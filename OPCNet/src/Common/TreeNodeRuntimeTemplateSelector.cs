/*
 * Chooses the runtime tree grid's cell template from the runtime object view model behind the row,
 * with GroupObjectViewModel using TagGroupTemplate. Items that are not grid cells and rows of
 * unknown types get null.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using OPCNet.ViewModel.TreeObjects;

namespace OPCNet.Common
{
	public class TreeNodeRuntimeTemplateSelector : DataTemplateSelector
    {
		/// <summary>
		/// A template property left unset also yields null for its rows.
		/// </summary>
		public DataTemplate ServerTemplate { get; set; }
		public DataTemplate NodeTemplate { get; set; }
		public DataTemplate DeviceTemplate { get; set; }
		public DataTemplate TagGroupTemplate { get; set; }
		public DataTemplate TagTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			var row = (item as EditGridCellData)?.RowData.Row;

			if (row is ServerObjectViewModel)
			{
				return ServerTemplate;
			}
			if (row is NodeObjectViewModel)
			{
				return NodeTemplate;
			}
			if (row is DeviceObjectViewModel)
			{
				return DeviceTemplate;
			}
			if (row is GroupObjectViewModel)
			{
				return TagGroupTemplate;
			}
			if (row is TagObjectViewModel)
			{
				return TagTemplate;
			}

			return null;
		}

    }
}
