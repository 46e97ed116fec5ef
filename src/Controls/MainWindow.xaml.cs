/*
 * Main window that persists its placement between runs and carries the simulator connection's
 * window messages. Once the native handle exists it is handed to the connection and a message hook
 * is installed, so simulator traffic is processed on the UI thread. A top-right button opens a
 * right-aligned menu with the settings and the update check, and double-clicking either read-only
 * text box copies its text.
 */
using SimulationNotifier.Config;
using SimulationNotifier.Sim;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;

namespace SimulationNotifier.Controls
{
	public partial class MainWindow : Wpf.Ui.Controls.FluentWindow
	{
		private readonly ISimConnectionWindowHandler simConnection;

		public MainWindow(ISimConnectionWindowHandler simConnection)
		{
			this.simConnection = simConnection;
			InitializeComponent();
			Closing += OnClosing;
		}

		public void LoadSettings()
		{
			// A window saved while minimized is restored as Normal so it never starts hidden.
			WindowState = LocalSettings.Default.WindowState == WindowState.Minimized ? WindowState.Normal : LocalSettings.Default.WindowState;
			// A saved position at or beyond the virtual screen size falls back to the setting's
			// declared default, keeping the window reachable after a monitor is removed.
			Top = LocalSettings.Default.WindowTop < SystemParameters.VirtualScreenHeight ? LocalSettings.Default.WindowTop : Convert.ToDouble(LocalSettings.Default.Properties["WindowTop"].DefaultValue, CultureInfo.InvariantCulture);	// Dirty fix #67
			Left = LocalSettings.Default.WindowLeft < SystemParameters.VirtualScreenWidth ? LocalSettings.Default.WindowLeft : Convert.ToDouble(LocalSettings.Default.Properties["WindowLeft"].DefaultValue, CultureInfo.InvariantCulture);	// Dirty fix #67
			// Zero or negative saved sizes are ignored, leaving the XAML size in place.
			if (LocalSettings.Default.WindowWidth > 0) { Width = LocalSettings.Default.WindowWidth; }
			if (LocalSettings.Default.WindowHeight > 0) { Height = LocalSettings.Default.WindowHeight; }
		}

		private void OnClosing(object? sender, CancelEventArgs e)
		{
			LocalSettings.Default.WindowState = WindowState;
			LocalSettings.Default.WindowTop = Top;
			LocalSettings.Default.WindowLeft = Left;
			// Actual sizes are stored, so LoadSettings' positive-size check passes on the next
			// run.
			LocalSettings.Default.WindowWidth = ActualWidth;
			LocalSettings.Default.WindowHeight = ActualHeight;
			LocalSettings.Default.Save();
		}

		private void Button_Menu_PreviewMouseDown(object sender, RoutedEventArgs e)
		{
			FrameworkElement element = (FrameworkElement)sender;
			ContextMenu menu = element.ContextMenu;
			menu.PlacementTarget = element;
			menu.Placement = PlacementMode.Bottom;
			element.ContextMenu.IsOpen = true;
			// Handling the press keeps the button from processing the click once the menu is open.
			e.Handled = true;
		}

		private void ContextMenu_Menu_Opened(object sender, RoutedEventArgs e)
		{
			ContextMenu menu = (ContextMenu)sender;
			FrameworkElement target = (FrameworkElement)menu.PlacementTarget;
			// Right-aligns the menu with the button: a 40-wide button and a 200-wide menu give an
			// offset of -160.
			menu.HorizontalOffset = target.ActualWidth - menu.ActualWidth;
		}

		private HwndSource? GetHWinSource()
		{
			return PresentationSource.FromVisual(this) as HwndSource;
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			// The native handle exists only from this point, so both the hook and the connection's
			// handle are set here.
			GetHWinSource()!.AddHook(WndProc);
			simConnection.SetWindowHandle(GetHWinSource()!.Handle);
		}

		private nint WndProc(nint hWnd, int iMsg, nint hWParam, nint hLParam, ref bool bHandled)
		{
			// Only the connection's own registered message triggers processing; every other
			// message is left alone.
			if (iMsg == (int)simConnection.GetUserSimConnectWinEvent())
			{
				simConnection.ReceiveSimConnectMessage();
			}
			// bHandled stays false, so all messages still reach the window's default handling.
			return IntPtr.Zero;
		}

		private void MenuItem_Settings_Click(object sender, RoutedEventArgs e)
		{
			SettingsWindow settingsWindow = new() { Owner = App.ActiveWindow, DataContext = DataContext };
			App.UpdateActiveWindow(settingsWindow);
			settingsWindow.ShowDialog();
		}

		private void MenuItem_CheckForUpdates_Click(object sender, RoutedEventArgs e)
		{
			App.UpdateManager.StartCheckForUpdates(false);
		}

		private void TextBox_TextToClipboard_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if ((sender as TextBox)?.Text is string text)
			{
				Clipboard.SetText(text);
			}
		}
	}
}
