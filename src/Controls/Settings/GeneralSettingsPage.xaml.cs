/*
 * Hosts the general settings page; its content and bindings are defined in markup.
 */
using System.Windows.Controls;

namespace SimulationNotifier.Controls.Settings;

/// <summary>
/// Interaction logic for GeneralSettingsPage.xaml
/// </summary>
public partial class GeneralSettingsPage : UserControl {
	public GeneralSettingsPage() {
		InitializeComponent();
	}
}
