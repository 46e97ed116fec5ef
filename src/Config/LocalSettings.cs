/*
 * The user's settings, kept between runs in the user's configuration file: the window placements,
 * the monitors' settings, the watched variables as JSON, the notification targets and the selected
 * variables files. MainWindow saves them when it closes.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.Windows;

namespace SimulationNotifier.Config
{
    public sealed class LocalSettings : ApplicationSettingsBase
    {
        public static LocalSettings Default { get; } = (LocalSettings)Synchronized(new LocalSettings());

        [UserScopedSetting]
        [DefaultSettingValue("Normal")]
        public WindowState WindowState
        {
            get => (WindowState)this[nameof(WindowState)];
            set => this[nameof(WindowState)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double WindowTop
        {
            get => (double)this[nameof(WindowTop)];
            set => this[nameof(WindowTop)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double WindowLeft
        {
            get => (double)this[nameof(WindowLeft)];
            set => this[nameof(WindowLeft)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double WindowWidth
        {
            get => (double)this[nameof(WindowWidth)];
            set => this[nameof(WindowWidth)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double WindowHeight
        {
            get => (double)this[nameof(WindowHeight)];
            set => this[nameof(WindowHeight)] = value;
        }

        [UserScopedSetting]
        public string? VariableSelectionSelectedVehicle
        {
            get => (string?)this[nameof(VariableSelectionSelectedVehicle)];
            set => this[nameof(VariableSelectionSelectedVehicle)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("Normal")]
        public WindowState VariableSelectionWindowState
        {
            get => (WindowState)this[nameof(VariableSelectionWindowState)];
            set => this[nameof(VariableSelectionWindowState)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double VariableSelectionWindowWidth
        {
            get => (double)this[nameof(VariableSelectionWindowWidth)];
            set => this[nameof(VariableSelectionWindowWidth)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double VariableSelectionWindowHeight
        {
            get => (double)this[nameof(VariableSelectionWindowHeight)];
            set => this[nameof(VariableSelectionWindowHeight)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SimBriefId
        {
            get => (string)this[nameof(SimBriefId)];
            set => this[nameof(SimBriefId)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool DistanceMonitorEnabled
        {
            get => (bool)this[nameof(DistanceMonitorEnabled)];
            set => this[nameof(DistanceMonitorEnabled)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("10")]
        public double DistanceMonitorDistanceNm
        {
            get => (double)this[nameof(DistanceMonitorDistanceNm)];
            set => this[nameof(DistanceMonitorDistanceNm)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("<ActionSelection />")]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public ActionSelection DistanceMonitorMatchActions
        {
            get => (ActionSelection)this[nameof(DistanceMonitorMatchActions)];
            set => this[nameof(DistanceMonitorMatchActions)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("SIM ON GROUND")]
        public string FlightTimeMonitorVariableName
        {
            get => (string)this[nameof(FlightTimeMonitorVariableName)];
            set => this[nameof(FlightTimeMonitorVariableName)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FlightTimeMonitorLogFile
        {
            get => (string)this[nameof(FlightTimeMonitorLogFile)];
            set => this[nameof(FlightTimeMonitorLogFile)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool MinAltitudeMonitorEnabled
        {
            get => (bool)this[nameof(MinAltitudeMonitorEnabled)];
            set => this[nameof(MinAltitudeMonitorEnabled)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("PLANE ALT ABOVE GROUND")]
        public string MinAltitudeMonitorVariableName
        {
            get => (string)this[nameof(MinAltitudeMonitorVariableName)];
            set => this[nameof(MinAltitudeMonitorVariableName)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("feet")]
        public string MinAltitudeMonitorVariableUnit
        {
            get => (string)this[nameof(MinAltitudeMonitorVariableUnit)];
            set => this[nameof(MinAltitudeMonitorVariableUnit)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("1000")]
        public double MinAltitudeMonitorMinAltitude
        {
            get => (double)this[nameof(MinAltitudeMonitorMinAltitude)];
            set => this[nameof(MinAltitudeMonitorMinAltitude)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("[]")]
        public string WatchedVariables
        {
            get => (string)this[nameof(WatchedVariables)];
            set => this[nameof(WatchedVariables)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("<OnMatchCanDo />")]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public OnMatchCanDo OnMatchCanDo
        {
            get => (OnMatchCanDo)this[nameof(OnMatchCanDo)];
            set => this[nameof(OnMatchCanDo)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("<ArrayOfString />")]
        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public StringCollection SelectedVariablesFiles
        {
            get => (StringCollection)this[nameof(SelectedVariablesFiles)];
            set => this[nameof(SelectedVariablesFiles)] = value;
        }
    }
}
