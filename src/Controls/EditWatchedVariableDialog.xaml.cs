/*
 * Modal editor whose text boxes write Name, Title and DefaultUnit straight into the passed
 * variable on every keystroke, so edits apply without any confirm step.
 */
using System.Windows;

namespace SimulationNotifier.Controls
{
	public partial class EditWatchedVariableDialog : Wpf.Ui.Controls.FluentWindow
	{
		private EditWatchedVariableDialog()
		{
			InitializeComponent();
		}

		public static void ShowDialog(WatchedVariable variable)
		{
			EditWatchedVariableDialog dialog = new()
			{
				Owner = App.ActiveWindow,
				DataContext = variable
			};
			App.UpdateActiveWindow(dialog);
			dialog.ShowDialog();
		}
	}
}
