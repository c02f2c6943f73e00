/*
 * Adds a bindable SelectedItem attached property to a WPF TreeView, whose own SelectedItem is
 * read-only. Setting the property selects the matching item in the view, and selecting in the view
 * writes the new item back through SetSelectedItem, so a two-way binding follows both directions.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace OPCNet.Common
{
	public class TreeViewSelectedItemProps
	{
		public static readonly DependencyProperty SelectedItemProperty =
		   DependencyProperty.RegisterAttached("SelectedItem", typeof(object), typeof(TreeViewSelectedItemProps),
		   new UIPropertyMetadata(null, OnSelectedItemChanged));

		/// <summary>
		/// The behaviour is created once per TreeView and kept only as long as the view lives, so a
		/// closed view can be collected.
		/// </summary>
		private static readonly ConditionalWeakTable<DependencyObject, TreeViewSelectedItemBehavior> Behaviors = new ConditionalWeakTable<DependencyObject, TreeViewSelectedItemBehavior>();

		public static object GetSelectedItem(DependencyObject obj)
		{
			return obj.GetValue(SelectedItemProperty);
		}

		public static void SetSelectedItem(DependencyObject obj, object value)
		{
			obj.SetValue(SelectedItemProperty, value);
		}

		private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
		{
			if (!(d is TreeView)) return;

			// The behaviour is created on the first change of the property for this view.
			// Selections made in the view are written back only after a value has been set once.
			if (!Behaviors.TryGetValue(d, out var behavior))
				Behaviors.Add(d, behavior = new TreeViewSelectedItemBehavior(d as TreeView));

			behavior.ChangeSelectedItem(args.NewValue);
		}

		private class TreeViewSelectedItemBehavior
		{
			private readonly TreeView view;

			public TreeViewSelectedItemBehavior(TreeView view)
			{
				this.view = view;

				view.SelectedItemChanged 
					+= (sender, e) => SetSelectedItem(view, e.NewValue);
			}

			internal void ChangeSelectedItem(object selectedItem)
			{
				// The TreeView's own generator holds containers for root items only. For a nested
				// item this gives null, and the selection stays as it is.
				var item = view.ItemContainerGenerator.ContainerFromItem(selectedItem);
				if (item is TreeViewItem)
					((TreeViewItem)item).IsSelected = true;
			}
		}
	}
}
