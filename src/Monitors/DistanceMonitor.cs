/*
 * Tracks the aircraft's position from two simulator variables and reports its distance in nautical
 * miles to a destination taken from the user's online flight plan. The SimRequests handlers write
 * latitude and longitude into Position, whose change events drive DistanceChanged. DistanceChanged
 * republishes Distance and raises a match through setMatch once the configured threshold is
 * reached. Destination is set only by GetDestination, which downloads and parses the plan XML. The
 * other commands open a coordinate on a web map and edit the match actions stored in
 * LocalSettings.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.Linq;
using Schmidt.Fundamental;
using Schmidt.Fundamental.Wpf;
using SimulationNotifier.Config;
using SimulationNotifier.Connectivity;
using SimulationNotifier.DialogServices;
using SimulationNotifier.Sim;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using App = SimulationNotifier.App;
using Microsoft.Extensions.Logging;
using Schmidt.Fundamental.DialogServices;

namespace SimulationNotifier.Monitors;

public class DistanceMonitor : BindingBase
{
    private const string SimBriefApiUrl = "https://www.simbrief.com/api/xml.fetcher.php?userid=";
    
    private readonly ILogger logger;
    private readonly ISetMatch setMatch;

    private BindableGeoCoordinate position;
    private GeoCoordinatePortable.GeoCoordinate destination;
    private string destinationName;

    public CommandHandler<string> Command_GetDestination { get; }
    public CommandHandler<GeoCoordinatePortable.GeoCoordinate> Command_ShowCoordinate { get; }
    public CommandHandler Command_SelectActions { get; }

    public IReadOnlyList<ISimRequestHandler> SimRequests
    {
        get;
    }

    /// <summary>
    /// The setter moves the DistanceChanged subscription from the old coordinate to the new one, so
    /// only the current Position drives distance updates and a replaced instance stops calling
    /// back.
    /// </summary>
    public BindableGeoCoordinate Position
    {
        get => position;
        private set
        {
            if (position != null)
                position.PropertyChanged -= DistanceChanged;
            position = value;
            if (position != null)
                position.PropertyChanged += DistanceChanged;
            OnPropertyChanged();
            OnPropertyChanged(nameof(Distance));
        }
    }
    public GeoCoordinatePortable.GeoCoordinate Destination
    {
        get => destination;
        private set
        {
            destination = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(Distance));
        }
    }

    public string DestinationName
    {
        get => destinationName;
        private set
        {
            destinationName = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Runs on every Latitude or Longitude change of Position. A match is raised only while
    /// setMatch.Match is false, the monitor is enabled and Distance is at or below the configured
    /// threshold. A NaN Distance fails the &lt;= test, so nothing fires until both coordinates and
    /// a destination are known.
    /// </summary>
    private void DistanceChanged(object sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(Distance));
        
        if (!setMatch.Match && LocalSettings.Default.DistanceMonitorEnabled && Distance <= LocalSettings.Default.DistanceMonitorDistanceNm)
        {
            setMatch.SetMatch(DateTime.Now, nameof(Distance), nameof(Distance), $"{Distance:F3} nm", LocalSettings.Default.DistanceMonitorMatchActions);
        }
    }

    /// <summary>
    /// Computed on each read: GetDistanceTo gives metres, and dividing by 1852 gives nautical
    /// miles, so 18,520 m reads as 10 nm. A missing coordinate, a NaN component or an exception
    /// from the calculation yields NaN instead.
    /// </summary>
    public double Distance
    {
        get
        {
            if (Position != null && Destination != null && !(double.IsNaN(Position.Latitude) || double.IsNaN(Position.Longitude) ||
                                                              double.IsNaN(Destination.Latitude) || double.IsNaN(Destination.Longitude)))
            {
                try
                {
                    return Position.GetDistanceTo(Destination) / 1852.0;
                }
                catch (Exception)
                {
                }
            }
            return double.NaN;
        }
    }

    public DistanceMonitor(ILoggerFactory loggerFactory, ISetMatch setMatch)
    {
        logger = loggerFactory.CreateLogger<DistanceMonitor>();
        this.setMatch = setMatch;
        
        // Position must exist before the sim handlers below run, since they write into it without
        // a null check.
        Position = new BindableGeoCoordinate();
        Command_GetDestination = new CommandHandler<string>(GetDestination);
        Command_ShowCoordinate = new CommandHandler<GeoCoordinatePortable.GeoCoordinate>(ShowCoordinate);
        Command_SelectActions = new CommandHandler(SelectActions);
        // Each handler casts the Float64 value to double and writes one axis; every write raises
        // PropertyChanged and so recomputes Distance.
        SimRequests =
        [
            new BasicSimRequestHandler("PLANE LATITUDE", SimType.Float64, "degree latitude", (h, d) =>
            {
                Position.Latitude = (double) d;
            }),
            new BasicSimRequestHandler("PLANE LONGITUDE", SimType.Float64, "degree longitude", (h, d) =>
            {
                Position.Longitude = (double) d;
            }),
        ];
    }

    private async void GetDestination(string destination)
    {
        // Cleared first so Distance reads NaN while the download runs and stays NaN if it fails.
        Destination = null;
        try
        {
            // The request runs off the calling thread, and ConfigureAwait(true) returns to the
            // captured context before Destination and DestinationName are assigned.
            var responseContent = await Task.Run(() => Http.AbsoluteHttpGetRequest(SimBriefApiUrl + LocalSettings.Default.SimBriefId)).ConfigureAwait(true);
            
            using var stream = responseContent.CreateStream();
            var doc = XDocument.Load(stream);
            XElement element;
            // The command parameter must match one of these two option strings exactly; any other
            // value throws and is reported through the catch below.
            if (destination == "Destination Airport")
            {
                element = doc.Root!.Element("destination")!;
            }
            else if (destination == "Top of Decent (TOD)")
            {
                // First throws if the navlog has no fix with ident TOD, and the null-forgiving
                // accesses throw on missing elements; all of these end in the catch below and are
                // shown to the user.
                element = doc.Root!.Element("navlog")!.Elements("fix")
                    .First(f => f.Element("ident")!.Value == "TOD");
            }
            else
            {
                throw new NotImplementedException("Destination '"+destination+"' not implemented");
            }

            // Parsed with the invariant culture, so the user's locale decimal separator does not
            // change the result.
            Destination = new GeoCoordinatePortable.GeoCoordinate(
                Convert.ToDouble(element.Element("pos_lat")!.Value, CultureInfo.InvariantCulture),
                Convert.ToDouble(element.Element("pos_long")!.Value, CultureInfo.InvariantCulture));
            DestinationName = destination;
        }
        catch (Exception exception)
        {
            logger.LogWarning(exception, "Failed to get destination");
            await App.DialogServices.MessageBoxService.ShowAsync(exception.Message, "Failed to get destination", MessageBoxButtons.Ok, MessageBoxImages.Error).ConfigureAwait(false);
        }
    }
    
    /// <summary>
    /// Null or NaN coordinates are ignored. The invariant culture keeps a dot as the decimal
    /// separator in the map URL, and a failure to open it is only logged.
    /// </summary>
    private void ShowCoordinate(GeoCoordinatePortable.GeoCoordinate coordinate)
    {
        if (coordinate != null && !double.IsNaN(coordinate.Latitude) && !double.IsNaN(coordinate.Longitude))
        {
            try
            {
                ProcessHelper.OpenDocument($"https://www.google.com/maps/place/{coordinate.Latitude.ToString(CultureInfo.InvariantCulture)},{coordinate.Longitude.ToString(CultureInfo.InvariantCulture)}");
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Failed to show coordinate");
            }
        }
    }

    /// <summary>
    /// The dialog receives the Clone() of the stored actions. A null result leaves the setting
    /// unchanged; otherwise the returned selection replaces it.
    /// </summary>
    private static async void SelectActions()
    {
        var actionSelection = await App.ShowActionSelectionDialog("Select actions", LocalSettings.Default.DistanceMonitorMatchActions.Clone()).ConfigureAwait(true);
        if (actionSelection != null)
        {
            LocalSettings.Default.DistanceMonitorMatchActions = actionSelection;
        }
    }

    /// <summary>
    /// Hides the base Latitude and Longitude with new properties that raise PropertyChanged.
    /// Notifications occur only when assigning through a BindableGeoCoordinate reference; a write
    /// through a GeoCoordinate-typed reference goes to the base setter and raises nothing.
    /// </summary>
    public class BindableGeoCoordinate : GeoCoordinatePortable.GeoCoordinate, INotifyPropertyChanged
    {
        public BindableGeoCoordinate()
        {
            
        }

        public BindableGeoCoordinate(double latitude, double longitude) : base(latitude, longitude)
        {
            
        }

        public new double Latitude
        {
            get => base.Latitude;
            set
            {
                base.Latitude = value;
                OnPropertyChanged();
            }
        }

        public new double Longitude
        {
            get => base.Longitude;
            set
            {
                base.Longitude = value;
                OnPropertyChanged();
            }
        }
        
        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
