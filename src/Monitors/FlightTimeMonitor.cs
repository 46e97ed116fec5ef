/*
 * Records takeoff and landing times from a configured on-ground simulator variable and keeps the
 * elapsed flight time live. HandleSimData compares each sample with the previous IsOnGround value
 * to detect the first lift-off (Atd) and the following touchdown (Ata), appending a log entry at
 * each. A timer repeatedly raises change notifications for Utc and Eet, which have no backing
 * fields. Reset returns to the on-ground state with no times, and the log commands open or empty
 * the configured file.
 */
using System;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Timers;
using Microsoft.Extensions.Logging;
using Schmidt.Fundamental;
using Schmidt.Fundamental.DialogServices;
using Schmidt.Fundamental.Wpf;
using SimulationNotifier.Config;
using SimulationNotifier.Sim;
using static Schmidt.Fundamental.DispatcherExtensions;

namespace SimulationNotifier.Monitors;

public class FlightTimeMonitor : BindingBase, ISimRequestHandler
{
    public static ImmutableArray<FileExtension> LogFileExtensions => [ new FileExtension("Text file", "txt") ];
    
    private readonly ILogger logger;
    
    private readonly System.Timers.Timer updateTimer;

    private bool isOnGround;
    private DateTime? atd;
    private DateTime? ata;

    public CommandHandler Command_Reset { get; }
    public CommandHandler Command_OpenLog { get; }
    public CommandHandler Command_ClearLog { get; }

    /// <summary>
    /// Built fresh from settings on each read; SettingsChanged raises a notification when the
    /// variable name changes, so consumers fetch the new definition.
    /// </summary>
    public SimDefinition SimDefinition => new SimDefinition(LocalSettings.Default.FlightTimeMonitorVariableName, SimType.Float64, "BOOL");
    public bool IsOnGround
    {
        get => isOnGround;
        private set
        {
            isOnGround = value;
            OnPropertyChanged();
        }
    }
    public DateTime Utc => DateTime.UtcNow;

    public DateTime? Atd
    {
        get => atd;
        private set
        {
            atd = value;
            OnPropertyChanged();
        }
    }
    public DateTime? Ata
    {
        get => ata;
        private set
        {
            ata = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Null until takeoff, then runs from Atd to Ata, or to now while airborne. With Atd at 10:00
    /// and no Ata it reads 1:30 at 11:30, and it stays at 2:00 once Ata is 12:00.
    /// </summary>
    public TimeSpan? Eet => Atd == null ? null : (Ata ?? DateTime.UtcNow) - Atd;

    public FlightTimeMonitor(ILoggerFactory loggerFactory)
    {
        logger = loggerFactory.CreateLogger<FlightTimeMonitor>();
        
        Command_Reset = new CommandHandler(Reset);
        Command_OpenLog = new CommandHandler(OpenLog);
        Command_ClearLog = new CommandHandler(ClearLog);
        Reset();
        
        LocalSettings.Default.PropertyChanged += SettingsChanged;

        updateTimer = new System.Timers.Timer(1);
        updateTimer.Elapsed += Update;
        updateTimer.Start();
    }

    private void SettingsChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(LocalSettings.Default.FlightTimeMonitorVariableName))
        {
            OnPropertyChanged(nameof(SimDefinition));
        }
    }

    private void Reset()
    {
        // Starting on the ground means that if the first sample after a reset reports airborne, it
        // is recorded as a takeoff at that moment.
        IsOnGround = true;
        Atd = null;
        Ata = null;

        Update(null, null);
    }

    private void OpenLog()
    {
        if (File.Exists(LocalSettings.Default.FlightTimeMonitorLogFile))
        {
            _ = Task.Run(() =>
            {
                try
                {
                    ProcessHelper.OpenDocument(LocalSettings.Default.FlightTimeMonitorLogFile);
                }
                catch (Exception exception)
                {
                    logger.LogWarning(exception, "Failed to open file");
                }
            });
        }
    }

    /// <summary>
    /// Truncates the file to empty rather than deleting it; nothing happens if the file does not
    /// exist.
    /// </summary>
    private static void ClearLog()
    {
        if (File.Exists(LocalSettings.Default.FlightTimeMonitorLogFile))
        {
            File.WriteAllText(LocalSettings.Default.FlightTimeMonitorLogFile, string.Empty);
        }
    }

    /// <summary>
    /// Writes the whole current state, so at takeoff Landing Time is blank and Flight Time is about
    /// zero. The hh specifier is the hours component of the TimeSpan, so whole days are not shown.
    /// An empty file setting skips logging, and write errors are only logged.
    /// </summary>
    private void WriteLog(DateTime stamp)
    {
        if (!string.IsNullOrEmpty(LocalSettings.Default.FlightTimeMonitorLogFile))
        {
            try
            {
                File.AppendAllLines(LocalSettings.Default.FlightTimeMonitorLogFile,
                    [
                        $"Date: {stamp:yyyy-MM-dd}",
                        "    Takeoff Time: " + Atd?.ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture),
                        "    Landing Time: " + Ata?.ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture),
                        "    Flight Time: " + Eet?.ToString("hh\\-mm\\-ss", CultureInfo.InvariantCulture),
                        string.Empty
                    ]);
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Failed to log to file");
            }
        }
    }
    
    private void Update(object sender, ElapsedEventArgs e)
    {
        OnPropertyChanged(nameof(Utc));
        OnPropertyChanged(nameof(Eet));
    }

    public void HandleSimData(object data)
    {
        // The BOOL value arrives as a double, and 0.5 or more counts as on ground.
        var onGround = (double) data >= 0.5;
        var now = DateTime.UtcNow;
        // Only one takeoff and one landing are recorded per reset: Atd is set once, Ata only after
        // Atd, and later transitions change IsOnGround only.
        if (IsOnGround)
        {
            if (!onGround)
            {
                if (Atd == null)
                {
                    Atd = now;
                    WriteLog(now);
                }
            }
        }
        else
        {
            if (onGround)
            {
                if (Atd != null && Ata == null)
                {
                    Ata = now;
                    WriteLog(now);
                }
            }
        }
        // Updated after the checks, because they need the previous sample's state to detect a
        // transition.
        IsOnGround = onGround;
    }
}
