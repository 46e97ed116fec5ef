/*
 * Settings window with side navigation that opens the General page once loaded and passes its own
 * DataContext to every page it navigates to.
 */
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;

namespace SimulationNotifier.Controls
{
	public partial class SettingsWindow : Wpf.Ui.Controls.FluentWindow
	{
		public SettingsWindow()
		{
			InitializeComponent();
			NavigationView.Loaded += (s, e) => NavigationView.Navigate(typeof(Settings.GeneralSettingsPage));
		}

		private void Navigating(NavigationView sender, NavigatingCancelEventArgs args)
		{
			((FrameworkElement)args.Page).DataContext = DataContext;
		}
	}
}
