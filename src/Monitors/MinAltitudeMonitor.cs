/*
 * Flags when a configured simulator altitude variable, read in its configured unit, drops below
 * the minimum set in LocalSettings. SimDefinition is republished whenever the variable or unit
 * setting changes.
 */
using System.ComponentModel;
using SimulationNotifier.Config;
using SimulationNotifier.Sim;
using Schmidt.Fundamental;

namespace SimulationNotifier.Monitors;

public class MinAltitudeMonitor : BindingBase, ISimRequestHandler
{
    private bool isBelowMinAltitude;

    public SimDefinition SimDefinition => new SimDefinition(LocalSettings.Default.MinAltitudeMonitorVariableName, SimType.Float64, LocalSettings.Default.MinAltitudeMonitorVariableUnit);
    
    public bool IsBelowMinAltitude
    {
        get => isBelowMinAltitude;
        private set
        {
            // Notifies only on an actual change, so repeated samples on the same side of the
            // threshold raise nothing.
            if (value != isBelowMinAltitude)
            {
                isBelowMinAltitude = value;
                OnPropertyChanged();
            }
        }
    }

    public MinAltitudeMonitor()
    {
        LocalSettings.Default.PropertyChanged += SettingsChanged;
    }

    private void SettingsChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(LocalSettings.Default.MinAltitudeMonitorVariableName) ||
            e.PropertyName == nameof(LocalSettings.Default.MinAltitudeMonitorVariableUnit))
        {
            OnPropertyChanged(nameof(SimDefinition));
        }
    }

    public void HandleSimData(object data)
    {
        var altitude = (double) data;
        // Strictly below: with a minimum of 1000, a value of 999.9 sets the flag and 1000 clears
        // it. Disabling the monitor clears the flag on the next sample.
        if (LocalSettings.Default.MinAltitudeMonitorEnabled && altitude < LocalSettings.Default.MinAltitudeMonitorMinAltitude)
        {
            IsBelowMinAltitude = true;
        }
        else
        {
            IsBelowMinAltitude = false;
        }
    }
}
