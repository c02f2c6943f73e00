// Stand-in for the maker's WPF framework: reports the closing of the application's window.
using System.ComponentModel;
using System.Windows;

namespace Jalmenex.UI.Framework.AttachedProperties.EventsAttached
{
    /// <summary>
    /// The application's main window sets EventsAttached.ApplicationClosingSource="True"; its
    /// Closing then raises ApplicationClosing, whose handlers may cancel it.
    /// </summary>
    public static class EventsAttached
    {
        public static event CancelEventHandler ApplicationClosing;

        public static readonly DependencyProperty ApplicationClosingSourceProperty =
            DependencyProperty.RegisterAttached("ApplicationClosingSource", typeof(bool), typeof(EventsAttached),
                new PropertyMetadata(false, OnApplicationClosingSourceChanged));

        public static bool GetApplicationClosingSource(DependencyObject element)
        {
            return (bool)element.GetValue(ApplicationClosingSourceProperty);
        }

        public static void SetApplicationClosingSource(DependencyObject element, bool value)
        {
            element.SetValue(ApplicationClosingSourceProperty, value);
        }

        private static void OnApplicationClosingSourceChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var window = element as Window;
            if (window == null)
            {
                return;
            }
            window.Closing -= OnWindowClosing;
            if ((bool)e.NewValue)
            {
                window.Closing += OnWindowClosing;
            }
        }

        private static void OnWindowClosing(object sender, CancelEventArgs e)
        {
            ApplicationClosing?.Invoke(sender, e);
        }
    }
}
