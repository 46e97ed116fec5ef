/*
 * The connection to the simulator. SetWindowHandle opens it through DummySimConnect, which stands in
 * for the SDK's SimConnect with the same members. Each request handler gets a data definition
 * under its own id once the connection is open and again whenever it raises PropertyChanged for
 * SimDefinition; after Start its data is requested once a second and each reply goes by its
 * request id to the handler. The connection raises its events on its own thread, so the handler
 * list and every call into it are guarded by one lock.
 */
using System.ComponentModel;
using Microsoft.Extensions.Logging;
using Microsoft.FlightSimulator.SimConnect;

namespace SimulationNotifier.Sim;

public class SimConnection : ISimConnectionWindowHandler
{
    private const uint WM_USER_SIMCONNECT = 0x0402;

    private enum HandlerId : uint { }

    private enum ClientEvent { Pause }

    private enum EventGroup { PriorityHighest = 1 }

    private readonly ILogger logger;
    private readonly object sync = new();
    private readonly Dictionary<uint, ISimRequestHandler> handlers = [];
    private readonly System.Timers.Timer requestTimer = new(1000);
    private uint nextHandlerId;
    private DummySimConnect? simConnect;
    private bool open;

    public SimConnection(ILoggerFactory loggerFactory)
    {
        logger = loggerFactory.CreateLogger<SimConnection>();
        requestTimer.Elapsed += (s, e) => RequestData();
    }

    /// <summary>
    /// Begins the requests; the program calls it once the licence is verified.
    /// </summary>
    public void Start()
    {
        requestTimer.Start();
    }

    public void AddHandler(ISimRequestHandler handler)
    {
        lock (sync)
        {
            var id = nextHandlerId++;
            handlers[id] = handler;
            if (handler is INotifyPropertyChanged notifier)
            {
                notifier.PropertyChanged += Handler_PropertyChanged;
            }

            Define(id, handler);
        }
    }

    public void RemoveHandler(ISimRequestHandler handler)
    {
        lock (sync)
        {
            foreach (var id in handlers.Where(entry => entry.Value == handler).Select(entry => entry.Key).ToList())
            {
                handlers.Remove(id);
            }

            if (handler is INotifyPropertyChanged notifier)
            {
                notifier.PropertyChanged -= Handler_PropertyChanged;
            }
        }
    }

    /// <summary>
    /// Pauses the simulator; false while the connection is not open.
    /// </summary>
    public bool Pause()
    {
        lock (sync)
        {
            if (!open)
            {
                return false;
            }

            simConnect!.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, ClientEvent.Pause, 0, EventGroup.PriorityHighest, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            return true;
        }
    }

    public void SetWindowHandle(nint hWnd)
    {
        lock (sync)
        {
            simConnect = new DummySimConnect("SimulationNotifier", hWnd, GetUserSimConnectWinEvent(), null!, 0);
            simConnect.OnRecvOpen += SimConnect_OnRecvOpen;
            simConnect.OnRecvQuit += SimConnect_OnRecvQuit;
            simConnect.OnRecvException += SimConnect_OnRecvException;
            simConnect.OnRecvSimobjectDataBytype += SimConnect_OnRecvSimobjectDataBytype;
        }
    }

    public uint GetUserSimConnectWinEvent()
    {
        return WM_USER_SIMCONNECT;
    }

    public void ReceiveSimConnectMessage()
    {
        lock (sync)
        {
            simConnect?.ReceiveMessage();
        }
    }

    private void SimConnect_OnRecvOpen(SimConnect? sender, SIMCONNECT_RECV_OPEN? data)
    {
        logger.LogInformation("Connected to the simulator");
        lock (sync)
        {
            open = true;
            simConnect!.MapClientEventToSimEvent(ClientEvent.Pause, "PAUSE_ON");
            foreach (var (id, handler) in handlers)
            {
                Define(id, handler);
            }
        }
    }

    /// <summary>
    /// A simulator that quits forces the timeout match of every watched variable.
    /// </summary>
    private void SimConnect_OnRecvQuit(SimConnect? sender, SIMCONNECT_RECV? data)
    {
        logger.LogWarning("The simulator quit");
        List<WatchedVariable> watchedVariables;
        lock (sync)
        {
            open = false;
            watchedVariables = [.. handlers.Values.OfType<WatchedVariable>()];
        }

        foreach (var watchedVariable in watchedVariables)
        {
            watchedVariable.SetTimeout();
        }
    }

    private void SimConnect_OnRecvException(SimConnect? sender, SIMCONNECT_RECV_EXCEPTION? data)
    {
        logger.LogWarning("The simulator reported exception {Exception}", data?.dwException);
    }

    private void SimConnect_OnRecvSimobjectDataBytype(SimConnect? sender, SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE data)
    {
        ISimRequestHandler? handler;
        lock (sync)
        {
            handlers.TryGetValue(data.dwRequestID, out handler);
        }

        try
        {
            handler?.HandleSimData(data.dwData[0] is StringStruct text ? text.StringValue : data.dwData[0]);
        }
        catch (Exception exception)
        {
            logger.LogWarning(exception, "Failed to handle {Name}", handler?.SimDefinition.Name);
        }
    }

    private void Handler_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ISimRequestHandler.SimDefinition))
        {
            lock (sync)
            {
                foreach (var (id, handler) in handlers.Where(entry => entry.Value == sender))
                {
                    Define(id, handler);
                }
            }
        }
    }

    /// <summary>
    /// Called under the lock; a definition without a variable name is left out until it has one.
    /// </summary>
    private void Define(uint id, ISimRequestHandler handler)
    {
        var definition = handler.SimDefinition;
        if (!open || string.IsNullOrEmpty(definition.Name))
        {
            return;
        }

        var isString = definition.SimType == SimType.String256;
        simConnect!.AddToDataDefinition((HandlerId)id, definition.Name, definition.Unit!, isString ? SIMCONNECT_DATATYPE.STRING256 : SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
        if (isString)
        {
            simConnect.RegisterDataDefineStruct<StringStruct>((HandlerId)id);
        }
        else
        {
            simConnect.RegisterDataDefineStruct<double>((HandlerId)id);
        }
    }

    private void RequestData()
    {
        lock (sync)
        {
            if (!open)
            {
                return;
            }

            foreach (var (id, handler) in handlers.Where(entry => !string.IsNullOrEmpty(entry.Value.SimDefinition.Name)))
            {
                simConnect!.RequestDataOnSimObjectType((HandlerId)id, (HandlerId)id, 0, SIMCONNECT_SIMOBJECT_TYPE.USER);
            }
        }
    }
}
