/*
 * Cancels closing a DXWindow while the DataContext of the window's content is an
 * IAllowCloseViewModel whose AllowClose is false. The Closing handler is hooked on attach and
 * unhooked on detach.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core;

namespace FenleLix.Tools
{
	public class PreventClosingBehavior : Behavior<DXWindow>
	{
		private DXWindow AssociatedWindow => AssociatedObject;

		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedWindow.Closing += OnClosing;
		}

		protected override void OnDetaching()
		{
			AssociatedWindow.Closing -= OnClosing;
			base.OnDetaching();
		}

		private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			var viewModel = (AssociatedWindow.Content as System.Windows.FrameworkElement)?.DataContext as IAllowCloseViewModel;
			if (viewModel is null)
				return;

			if (!viewModel.AllowClose)
				e.Cancel = true;
		}
	}
}
