/*
 * Notification settings page; on construction it pushes the match-number box's current text
 * through its binding, so validation runs at once and parent controls see errors before any edit.
 */
using System.Windows.Controls;
using System.Windows.Data;

namespace SimulationNotifier.Controls.Settings;

/// <summary>
/// Interaction logic for NotificationSettingsPage.xaml
/// </summary>
public partial class NotificationSettingsPage : UserControl {
	public NotificationSettingsPage() {
		InitializeComponent();

		// https://stackoverflow.com/questions/5013966/how-to-trigger-hasvalidationerror-on-usercontrol
		// Trigger Validation in parent controls using binding
		BindingOperations.GetBindingExpression(TextBox_OnMatchNumber, TextBox.TextProperty).UpdateSource();

	}
}
