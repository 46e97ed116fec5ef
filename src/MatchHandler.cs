/*
 * Takes the matches of the watchers. A match is kept, with its time, name, title and value, until
 * the user resets it. SetMatch carries out each action that the selection enables: Kill ends the
 * simulator's process, Pause pauses it through the connection, and the remote actions go out
 * through the notifier server to the targets of OnMatchCanDo. Each runs off the UI thread; one that
 * fails is logged and shown, and the others still run.
 */
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using Schmidt.Fundamental;
using Schmidt.Fundamental.DialogServices;
using Schmidt.Fundamental.Wpf;
using SimulationNotifier.Config;
using SimulationNotifier.Connectivity;
using SimulationNotifier.Sim;
using RemoteAction = SimulationNotifier.Connectivity.Action;

namespace SimulationNotifier;

public class MatchHandler : BindingBase, ISetMatch
{
    private static readonly string[] SimulatorProcessNames = ["FlightSimulator", "FlightSimulator2024"];

    private readonly ILogger logger;
    private readonly SimConnection simConnection;
    private bool match;
    private DateTime? time;
    private string? name;
    private string? title;
    private string? value;

    public CommandHandler Command_Reset { get; }

    public bool Match
    {
        get => match;
        private set => SetAndRaise(ref match, value);
    }

    public DateTime? Time
    {
        get => time;
        private set => SetAndRaise(ref time, value);
    }

    public string? Name
    {
        get => name;
        private set => SetAndRaise(ref name, value);
    }

    public string? Title
    {
        get => title;
        private set => SetAndRaise(ref title, value);
    }

    public string? Value
    {
        get => value;
        private set => SetAndRaise(ref this.value, value);
    }

    public MatchHandler(ILoggerFactory loggerFactory, SimConnection simConnection)
    {
        logger = loggerFactory.CreateLogger<MatchHandler>();
        this.simConnection = simConnection;
        Command_Reset = new CommandHandler(Reset);
    }

    public void SetMatch(DateTime time, string name, string title, string value, ActionSelection actions)
    {
        Time = time;
        Name = name;
        Title = title;
        Value = value;
        Match = true;
        logger.LogInformation("Match of {Name}: {Value}", name, value);

        if (actions.Kill)
        {
            CarryOut("Kill", KillSimulator);
        }

        if (actions.Pause)
        {
            CarryOut("Pause", simConnection.Pause);
        }

        var targets = LocalSettings.Default.OnMatchCanDo;
        var content = new { Time = time, Title = title, Value = value };
        var remoteActions = new (bool Enabled, RemoteAction Action, string Target)[]
        {
            (actions.Mail, RemoteAction.Mail, targets.Mail),
            (actions.Call, RemoteAction.Call, targets.Number),
            (actions.Sms, RemoteAction.Sms, targets.Number),
            (actions.Telegram, RemoteAction.Telegram, targets.Telegram),
            (actions.Discord, RemoteAction.Discord, targets.Discord),
            (actions.Pushsafer, RemoteAction.Pushsafer, targets.Pushsafer),
        };
        foreach (var remoteAction in remoteActions.Where(a => a.Enabled))
        {
            CarryOut(remoteAction.Action.ToString(), () => Http.DoAction(remoteAction.Action, remoteAction.Target, content));
        }
    }

    private void Reset()
    {
        Match = false;
        Time = null;
        Name = null;
        Title = null;
        Value = null;
    }

    private static bool KillSimulator()
    {
        var processes = SimulatorProcessNames.SelectMany(Process.GetProcessesByName).ToList();
        foreach (var process in processes)
        {
            process.Kill();
        }

        return processes.Count > 0;
    }

    private void CarryOut(string action, Func<bool> carryOut)
    {
        _ = Task.Run(async () =>
        {
            string error;
            try
            {
                if (carryOut())
                {
                    return;
                }

                error = $"{action} was not carried out";
            }
            catch (Exception exception)
            {
                error = exception.UnfoldMessages(Environment.NewLine);
            }

            logger.LogWarning("Action {Action} failed: {Error}", action, error);
            await App.DialogServices.MessageBoxService.ShowAsync(error, $"Action {action} failed", MessageBoxButtons.Ok, MessageBoxImages.Error).ConfigureAwait(false);
        });
    }
}
