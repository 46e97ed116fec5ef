/*
 * Lets the user pick one simulator variable in a modal window that lists every category's
 * variables regrouped by vehicle. ShowDialog builds the window, restores its saved state and size,
 * shows it and returns the chosen variable, or null when it closes without a choice. The selected
 * vehicle and the window geometry live in the shared local settings, so the next dialog reopens on
 * the same vehicle at the same size.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Schmidt.Fundamental.Wpf;

namespace SimulationNotifier.Controls;

/// <summary>
/// Interaction logic for VariableSelectionDialog.xaml
/// </summary>
public partial class VariableSelectionDialog : Wpf.Ui.Controls.FluentWindow, INotifyPropertyChanged {
	/// <summary>
	/// Set only by SelectVariable just before closing; it stays null on cancel or when the window
	/// is closed directly.
	/// </summary>
	private Sim.Variable? result;

	public sealed record VariableEntry(string Category, string Vehicle, Sim.Variable Variable);

	public sealed record VehicleVariableEntry(string Vehicle, IReadOnlyList<VariableEntry> VariableEntries);
	public IReadOnlyList<VehicleVariableEntry> VehicleVariableEntries { get; }
	private VehicleVariableEntry? selectedVehicleVariableEntry;
	public VehicleVariableEntry? SelectedVehicleVariableEntry {
		get => selectedVehicleVariableEntry;
		set {
			selectedVehicleVariableEntry = value;
			// Written on every change, including the first assignment in the constructor, but
			// saved to disk only when SaveSettings runs on close.
			Config.LocalSettings.Default.VariableSelectionSelectedVehicle = selectedVehicleVariableEntry?.Vehicle;
			OnPropertyChanged();
		}
	}

	public CommandHandler<Sim.Variable> Command_SelectVariable { get; }
	public CommandHandler Command_Cancel { get; }

	private VariableSelectionDialog(VariablesContainer availableVariables) {
		this.InitializeComponent();

		var variableEntries = availableVariables.Categories.SelectMany(cat =>
			cat.Vehicles.SelectMany(veh =>
				veh.Variables.Select(variable =>
					new VariableEntry(cat.Title, veh.Title, variable))
				))
			;
		// Groups by vehicle title across all categories, so two categories that both list the same
		// vehicle title yield one group holding both sets of entries, in the order met.
		VehicleVariableEntries = [.. variableEntries.GroupBy(ve => ve.Vehicle).Select(group => new VehicleVariableEntry(group.Key, [.. group]))];
		// Null when the remembered vehicle is not among the current variables.
		SelectedVehicleVariableEntry = VehicleVariableEntries.FirstOrDefault(v => v.Vehicle == Config.LocalSettings.Default.VariableSelectionSelectedVehicle);

		Command_SelectVariable = new CommandHandler<Sim.Variable>(SelectVariable);
		Command_Cancel = new CommandHandler(Close);

		this.DataContext = this;
	}

	private void LoadSettings() {
		// A saved minimized state is restored as Normal so the dialog does not open minimized.
		WindowState = Config.LocalSettings.Default.VariableSelectionWindowState == WindowState.Minimized ? WindowState.Normal : Config.LocalSettings.Default.VariableSelectionWindowState;
		if (Config.LocalSettings.Default.VariableSelectionWindowWidth > 0) { Width = Config.LocalSettings.Default.VariableSelectionWindowWidth; }
		if (Config.LocalSettings.Default.VariableSelectionWindowHeight > 0) { Height = Config.LocalSettings.Default.VariableSelectionWindowHeight; }
		// Centering on the owner happens only when width or height was never saved, as on first
		// use when both are zero.
		if (Config.LocalSettings.Default.VariableSelectionWindowWidth > 0 && Config.LocalSettings.Default.VariableSelectionWindowHeight > 0) {
			Width = Config.LocalSettings.Default.VariableSelectionWindowWidth;
			Height = Config.LocalSettings.Default.VariableSelectionWindowHeight;
		} else {
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
		}
	}

	private void SaveSettings() {
		Config.LocalSettings.Default.VariableSelectionWindowState = this.WindowState;
		Config.LocalSettings.Default.VariableSelectionWindowWidth = ActualWidth;
		Config.LocalSettings.Default.VariableSelectionWindowHeight = ActualHeight;
		Config.LocalSettings.Default.Save();
	}

	private void SelectVariable(Sim.Variable variable) {
		this.result = variable;
		this.Close();
	}

	public static Sim.Variable? ShowDialog(VariablesContainer variables) {
		// The owner is what CenterOwner placement refers to.
		var window = new VariableSelectionDialog(variables) {  Owner = App.ActiveWindow };
		window.LoadSettings();
		window.Closed += (s, e) => {
			window.SaveSettings();
		};
		window.ShowDialog();
		return window.result;
	}

	#region PropertyChanged
	public event PropertyChangedEventHandler? PropertyChanged;
	protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "") => this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	#endregion
}
