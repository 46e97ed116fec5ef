/*
 * Watches one simulator value and reports, through HasMatch, whether the value breaches an enabled
 * lower or upper limit or has stopped changing for too long. Name, Title and DefaultUnit edits
 * replace the whole variable record through `with`. Readings arrive through HandleSimData, which
 * sets CurrentValue and stamps the time of change. HasMatch is worked out from these fields on
 * every read.
 */
namespace SimulationNotifier;

using System.Text.Json.Serialization;
using Schmidt.Fundamental;
using SimulationNotifier.Config;
using SimulationNotifier.Sim;

public class WatchedVariable : BindingBase, ISimRequestHandler
{
    private Variable variable = new(null, null, null);
    private string unit;
    private double? currentValue = null;
    private bool enableLowerLimit = false;
    private double lowerLimit = 0;
    private bool enableUpperLimit = false;
    private double upperLimit = 0;
    private bool enableTimeout = false;
    private uint timeoutS = 0;
    /// <summary>
    /// Starts at MaxValue so that, before the first reading, Now minus this stamp is negative and
    /// the timeout test cannot pass.
    /// </summary>
    private DateTime valueChangedStamp = DateTime.MaxValue;
    private bool enabled = false;
    private ActionSelection onMatchDoActions = new();

    [JsonIgnore]
    public Variable Variable
    {
        get => variable;
        set
        {
            // Name, Title and DefaultUnit all route through this setter, so setting any of them
            // resets Unit to the default unit; a chosen Unit must therefore be assigned after
            // those three or it is overwritten.
            SetAndRaise(ref variable, value);

            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(Title));
            OnPropertyChanged(nameof(DefaultUnit));
            OnPropertyChanged(nameof(SimDefinition));

            // Reset current selection to default
            Unit = DefaultUnit;
        }
    }

    [JsonIgnore]
    public SimDefinition SimDefinition
    {
        get
        {
            // Built fresh on each read, always as a Float64 request for Name in the currently
            // chosen Unit.
            return new(Name, SimType.Float64, Unit);
        }
    }

    public string? Name
    {
        get
        {
            return variable?.Name;
        }
        set
        {
            Variable = variable with { Name = value };
        }
    }

    public string? Title
    {
        get
        {
            return variable?.Title;
        }
        set
        {
            Variable = variable with { Title = value };
        }
    }

    public string? DefaultUnit
    {
        get
        {
            return variable?.DefaultUnit;
        }
        set
        {
            Variable = variable with { DefaultUnit = value };
            Unit = value;
        }
    }

    public string Unit
    {
        get => unit;
        set => SetAndRaise(ref unit, value);
    }

    [JsonIgnore]
    public double? CurrentValue
    {
        get => currentValue;
        private set
        {
            // Only a real change moves the timestamp, so a value that keeps repeating the same
            // reading ages toward the timeout; null to a number also counts as a change.
            if (currentValue != value)
            {
                // Store the timestamp of changed value
                valueChangedStamp = DateTime.Now;

                currentValue = value;

                OnPropertyChanged(nameof(CurrentValue));
            }

            // Raised even for an unchanged value, because the timeout part of HasMatch depends on
            // the clock and has to be re-read with each reading.
            OnPropertyChanged(nameof(HasMatch));
        }
    }

    public bool EnableLowerLimit
    {
        get => enableLowerLimit;
        set => SetAndRaise(ref enableLowerLimit, value);
    }

    public double LowerLimit
    {
        get => lowerLimit;
        set
        {
            SetAndRaise(ref lowerLimit, value);
            OnPropertyChanged(nameof(HasMatch));
        }
    }

    public bool EnableUpperLimit
    {
        get => enableUpperLimit;
        set => SetAndRaise(ref enableUpperLimit, value);
    }

    public double UpperLimit
    {
        get => upperLimit;
        set
        {
            SetAndRaise(ref upperLimit, value);
            OnPropertyChanged(nameof(HasMatch));
        }
    }

    public bool EnableTimeout
    {
        get => enableTimeout;
        set => SetAndRaise(ref enableTimeout, value);
    }

    public uint TimeoutS
    {
        get => timeoutS;
        set => SetAndRaise(ref timeoutS, value);
    }

    public bool Enabled
    {
        get => enabled;
        set => SetAndRaise(ref enabled, value);
    }

    // Don't serialize; Figure out at runtime
    [JsonIgnore]
    public bool HasMatch
    {
        get
        {
            // Lifted comparisons with a null current value are false, so limits never match before
            // the first reading; with the lower limit on at 10, a reading of 8 matches.
            if ((enableLowerLimit && currentValue < lowerLimit) ||
                (enableUpperLimit && currentValue > upperLimit))
            {
                return true;
            }

            // A zero timeout disables the check even when enabled; with TimeoutS 30 and the last
            // change 31 seconds ago, this returns true.
            if (enableTimeout && timeoutS > 0)
            {
                return (DateTime.Now - valueChangedStamp).TotalSeconds >= timeoutS;
            }

            return false;
        }
    }

    public ActionSelection OnMatchDoActions
    {
        get => onMatchDoActions;
        set => SetAndRaise(ref onMatchDoActions, value);
    }

    public void HandleSimData(object data)
    {
        // The data is unboxed, so it must arrive as a boxed double; any other type throws
        // InvalidCastException.
        CurrentValue = (double)data;
    }

    public void SetTimeout()
    {
        valueChangedStamp = DateTime.MinValue;       // DateTime.MinValue = forced timeout
        // The forced match lasts until the next changed reading resets the stamp, and shows only
        // while EnableTimeout is on and TimeoutS is above zero.
        OnPropertyChanged(nameof(HasMatch));
    }
}
