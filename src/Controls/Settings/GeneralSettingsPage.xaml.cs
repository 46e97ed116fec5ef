/*
 * Hosts the general settings page; its content and bindings are defined in markup, and its button
 * picks the flight-time log file through the save-file dialog.
 */
using System.Windows;
using System.Windows.Controls;
using SimulationNotifier.Config;
using SimulationNotifier.Monitors;

namespace SimulationNotifier.Controls.Settings;

/// <summary>
/// Interaction logic for GeneralSettingsPage.xaml
/// </summary>
public partial class GeneralSettingsPage : UserControl {
	public GeneralSettingsPage() {
		InitializeComponent();
	}

	private void Button_SelectLogFile_Click(object sender, RoutedEventArgs e) {
		if (App.DialogServices.ShowSaveFileDialog(FlightTimeMonitor.LogFileExtensions, LocalSettings.Default.FlightTimeMonitorLogFile) is string logFile) {
			LocalSettings.Default.FlightTimeMonitorLogFile = logFile;
		}
	}
}
