/*
 * Hosts the simulation and flight phases settings page, whose content and bindings are defined in
 * markup.
 */
using System.Windows.Controls;

namespace SimulationNotifier.Controls.Settings;

/// <summary>
/// Interaction logic for SimulationAndFlightPhasesSettingsPage.xaml
/// </summary>
public partial class SimulationAndFlightPhasesSettingsPage : UserControl {
	public SimulationAndFlightPhasesSettingsPage() {
		InitializeComponent();
	}
}
