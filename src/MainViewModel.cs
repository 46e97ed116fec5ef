/*
 * What the main window shows and does: the monitors, the watched variables, the match and the
 * simulator connection that feeds them. The watched variables are kept in LocalSettings as JSON,
 * written whenever the settings are saved. An enabled watched variable that matches while there is
 * no match sets one. The variables catalogue merges the variables files that the user selected
 * from those that the server lists; Start loads it, once the licence is verified.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Schmidt.Fundamental;
using Schmidt.Fundamental.Collections;
using Schmidt.Fundamental.DialogServices;
using Schmidt.Fundamental.Wpf;
using SimulationNotifier.Config;
using SimulationNotifier.Connectivity;
using SimulationNotifier.Controls;
using SimulationNotifier.Monitors;
using SimulationNotifier.Sim;

namespace SimulationNotifier;

public class MainViewModel : BindingBase
{
    private readonly ILogger logger;
    private VariablesContainer availableVariables = new() { Categories = [] };
    private List<string> availableVariablesFiles = [];
    private AvailableActions? availableActions;

    public SimConnection SimConnection { get; }
    public MatchHandler MatchHandler { get; }
    public DistanceMonitor DistanceMonitor { get; }
    public FlightTimeMonitor FlightTimeMonitor { get; }
    public MinAltitudeMonitor MinAltitudeMonitor { get; }
    public InternalObservableCollection<WatchedVariable> WatchedVariables { get; }

    /// <summary>
    /// The names of the variables files that the server lists.
    /// </summary>
    public List<string> AvailableVariablesFiles
    {
        get => availableVariablesFiles;
        private set => SetAndRaise(ref availableVariablesFiles, value);
    }

    /// <summary>
    /// The names of the selected variables files; a change is kept in LocalSettings and reloads the
    /// catalogue.
    /// </summary>
    public ObservableCollection<string> SelectedVariablesFiles { get; }

    public AvailableActions? AvailableActions
    {
        get => availableActions;
        private set => SetAndRaise(ref availableActions, value);
    }

    public CommandHandler Command_AddVariable { get; }
    public CommandHandler<WatchedVariable> Command_RemoveVariable { get; }
    public CommandHandler<WatchedVariable> Command_SelectVariable { get; }
    public CommandHandler<WatchedVariable> Command_EditVariable { get; }
    public CommandHandler<WatchedVariable> Command_SelectActions { get; }
    public CommandHandler Command_RefreshAvailableActions { get; }

    public MainViewModel(ILoggerFactory loggerFactory)
    {
        logger = loggerFactory.CreateLogger<MainViewModel>();
        SimConnection = new SimConnection(loggerFactory);
        MatchHandler = new MatchHandler(loggerFactory, SimConnection);
        DistanceMonitor = new DistanceMonitor(loggerFactory, MatchHandler);
        FlightTimeMonitor = new FlightTimeMonitor(loggerFactory);
        MinAltitudeMonitor = new MinAltitudeMonitor();
        WatchedVariables = new(JsonSerializer.Deserialize<List<WatchedVariable>>(LocalSettings.Default.WatchedVariables) ?? []);
        SelectedVariablesFiles = [.. LocalSettings.Default.SelectedVariablesFiles.Cast<string>()];

        foreach (var handler in DistanceMonitor.SimRequests.Append(FlightTimeMonitor).Append(MinAltitudeMonitor).Concat(WatchedVariables))
        {
            SimConnection.AddHandler(handler);
        }

        WatchedVariables.CollectionChanged += WatchedVariables_CollectionChanged;
        WatchedVariables.ItemChanged += WatchedVariables_ItemChanged;
        SelectedVariablesFiles.CollectionChanged += SelectedVariablesFiles_CollectionChanged;
        LocalSettings.Default.SettingsSaving += (s, e) => LocalSettings.Default.WatchedVariables = JsonSerializer.Serialize(WatchedVariables);

        Command_AddVariable = new CommandHandler(() => WatchedVariables.Add(new WatchedVariable()));
        Command_RemoveVariable = new CommandHandler<WatchedVariable>(variable => WatchedVariables.Remove(variable));
        Command_SelectVariable = new CommandHandler<WatchedVariable>(SelectVariable);
        Command_EditVariable = new CommandHandler<WatchedVariable>(EditWatchedVariableDialog.ShowDialog);
        Command_SelectActions = new CommandHandler<WatchedVariable>(SelectActions);
        Command_RefreshAvailableActions = new CommandHandler(RefreshAvailableActions);
    }

    /// <summary>
    /// Starts the simulator requests and loads what the server holds for this device.
    /// </summary>
    public void Start()
    {
        SimConnection.Start();
        LoadVariablesFiles();
        RefreshAvailableActions();
    }

    private void WatchedVariables_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (WatchedVariable variable in e.OldItems ?? Array.Empty<WatchedVariable>())
        {
            SimConnection.RemoveHandler(variable);
        }

        foreach (WatchedVariable variable in e.NewItems ?? Array.Empty<WatchedVariable>())
        {
            SimConnection.AddHandler(variable);
        }
    }

    private void WatchedVariables_ItemChanged(object? sender, ItemChangedEventArgs e)
    {
        var variable = (WatchedVariable)e.Item;
        if (e.PropertyName == nameof(WatchedVariable.HasMatch) && variable.Enabled && !MatchHandler.Match && variable.HasMatch)
        {
            MatchHandler.SetMatch(DateTime.Now, variable.Name ?? string.Empty, variable.Title ?? string.Empty, $"{variable.CurrentValue} {variable.Unit}", variable.OnMatchDoActions);
        }
    }

    private void SelectedVariablesFiles_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        LocalSettings.Default.SelectedVariablesFiles = [.. SelectedVariablesFiles];
        LoadVariablesFiles();
    }

    private void SelectVariable(WatchedVariable watchedVariable)
    {
        var variable = VariableSelectionDialog.ShowDialog(availableVariables);
        if (variable != null)
        {
            watchedVariable.Variable = variable;
        }
    }

    private static async void SelectActions(WatchedVariable watchedVariable)
    {
        var actionSelection = await App.ShowActionSelectionDialog("Select actions", watchedVariable.OnMatchDoActions.Clone()).ConfigureAwait(true);
        if (actionSelection != null)
        {
            watchedVariable.OnMatchDoActions = actionSelection;
        }
    }

    /// <summary>
    /// A variables file that fails to load is logged and shown; the others still load.
    /// </summary>
    private async void LoadVariablesFiles()
    {
        var categories = new List<VariablesCategory>();
        try
        {
            var files = await Task.Run(Http.RequestAvailableVariablesFiles).ConfigureAwait(true);
            AvailableVariablesFiles = [.. files.Select(file => file.Name)];
            foreach (var file in files.Where(file => SelectedVariablesFiles.Contains(file.Name)))
            {
                try
                {
                    var json = await Task.Run(() => Http.AbsoluteHttpGetRequest(file.Url)).ConfigureAwait(true);
                    categories.AddRange(JsonSerializer.Deserialize<VariablesContainer>(json)!.Categories);
                }
                catch (Exception exception)
                {
                    await ShowFailure(exception, $"Failed to load the variables file {file.Name}").ConfigureAwait(true);
                }
            }
        }
        catch (Exception exception)
        {
            await ShowFailure(exception, "Failed to list the variables files").ConfigureAwait(true);
        }

        availableVariables = new VariablesContainer { Categories = categories };
    }

    private async void RefreshAvailableActions()
    {
        try
        {
            AvailableActions = await Task.Run(Http.RequestAvailableActions).ConfigureAwait(true);
        }
        catch (Exception exception)
        {
            await ShowFailure(exception, "Failed to get the available actions").ConfigureAwait(true);
        }
    }

    private Task<MessageBoxResults> ShowFailure(Exception exception, string caption)
    {
        logger.LogWarning(exception, "{Caption}", caption);
        return App.DialogServices.MessageBoxService.ShowAsync(exception.UnfoldMessages(Environment.NewLine), caption, MessageBoxButtons.Ok, MessageBoxImages.Warning);
    }
}
