/*
 * Hosts the modules settings page; its content and bindings are defined in markup.
 */
using System.Windows.Controls;

namespace SimulationNotifier.Controls.Settings;

/// <summary>
/// Interaction logic for ModulesSettingsPage.xaml
/// </summary>
public partial class ModulesSettingsPage : UserControl {
	public ModulesSettingsPage() {
		InitializeComponent();
	}
}
