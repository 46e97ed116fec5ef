/*
 * Imitates the parts of the SimConnect client used here, without a simulator. Calls made on the
 * caller's thread queue work items. A background task drains the queue and raises the events, so
 * handlers run off the calling thread. The constructor starts that task and queues the open event.
 * AddToDataDefinition records a definition, and RequestDataOnSimObjectType answers it with a
 * random value of the recorded type. The other methods only pass their arguments to
 * DebugMethodInfo, and Dispose stops the loop.
 */
namespace SimulationNotifier.Sim;

using System.Collections.Concurrent;
using System.Globalization;
using Microsoft.FlightSimulator.SimConnect;

public class DummySimConnect : IDisposable
{
    // events required when used in place of a real SimConnect instance
    public event SimConnect.RecvQuitEventHandler? OnRecvQuit;
    public event SimConnect.RecvOpenEventHandler? OnRecvOpen;
    public event SimConnect.RecvExceptionEventHandler? OnRecvException;
    public event SimConnect.RecvSimobjectDataBytypeEventHandler? OnRecvSimobjectDataBytype;

    /// <summary>
    /// Concurrent because callers enqueue work and the worker task dequeues it.
    /// </summary>
    private readonly ConcurrentQueue<Action> workQueue = new();
    /// <summary>
    /// Keyed by DefineID; adding to an existing ID replaces its entry, so each definition holds
    /// only its last datum.
    /// </summary>
    private readonly Dictionary<Enum, DataDefinition> dataDefinitions = new();
    private bool run;
    private readonly Task workTask;

    public DummySimConnect(string szName, nint hWnd, uint UserEventWin32, System.Threading.WaitHandle hEventHandle, uint ConfigIndex)
    {
        DebugMethodInfo(new { szName, hWnd, UserEventWin32, hEventHandle, ConfigIndex });

        run = true;
        workTask = Task.Run(DoWork);
        // Raised with a null sender and null data, so open handlers must not read either.
        workQueue.Enqueue(() => OnRecvOpen?.Invoke(null, null));
    }

    /// <summary>
    /// If using the event by setting dwUserEventWin32/hEventHandle in the constructor, call this to retrieve SimConnect messages. If SIMCONNECT_RECV is NULL, there are
    /// no more messages. Warning - do not access *pData after calling this function again. Obtain the data you need first, or make a duplicate copy.
    /// </summary>
    public void ReceiveMessage()
    {
        // There is nothing to pump here, because the worker task delivers the events.
        DebugMethodInfo(new { });
    }

    /// <summary>
    /// Use this to add a simulation variable to a data definition
    /// </summary>
    public void AddToDataDefinition(Enum DefineID, string DatumName, string UnitsName, SIMCONNECT_DATATYPE DatumType, float fEpsilon, uint DatumID)
    {
        dataDefinitions[DefineID] = new(DatumName, UnitsName, DatumType);
        DebugMethodInfo(new { DefineID, DatumName, UnitsName, DatumType, fEpsilon, DatumID });
    }

    /// <summary>
    /// Use this to populate the data structure for requests with the requested data
    /// </summary>
    public void RegisterDataDefineStruct<T>(Enum dwID)
    {
        DebugMethodInfo(new { dwID });
    }

    /// <summary>
    /// Requests data on a simulation object, this data is then provided in the SIMCONNECT_RECV_IDS_SIMOBJECT_DATA structure. The Object ID is not required for the 
    /// User aircraft, the Sim will revert to Object ID = SIMCONNECT_OBJECT_ID_USER
    /// </summary>
    public void RequestDataOnSimObjectType(Enum RequestID, Enum DefineID, uint dwRadiusMeters, SIMCONNECT_SIMOBJECT_TYPE type)
    {
        DebugMethodInfo(new { RequestID, DefineID, dwRadiusMeters, type });

        // Process work request
        if (dataDefinitions.TryGetValue(DefineID, out var dataDefinition))
        {
            object data;

            switch (dataDefinition.Type)
            {
                case SIMCONNECT_DATATYPE.FLOAT64:
                    // Returns a value in [0, 1), whatever unit was requested.
                    data = Random.Shared.NextDouble();
                    break;
                case SIMCONNECT_DATATYPE.STRING256:
                    // Ten characters, each picked at random from the letters and digits.
                    data = new StringStruct
                    {
                        StringValue = new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789", 10).Select(s => s[Random.Shared.Next(s.Length)]).ToArray()),
                    };
                    break;
                default:
                    // Thrown before anything is queued, so no reply is sent for other data types.
                    throw new NotSupportedException("Type not implemented");
            }

            // The value is made now but delivered later by the worker; the reply carries the
            // request ID as a number and the value as the single element of dwData.
            workQueue.Enqueue(() =>
            {
                OnRecvSimobjectDataBytype?.Invoke(null, new SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE
                {
                    dwRequestID = Convert.ToUInt32(RequestID, CultureInfo.InvariantCulture),
                    dwData = new[] { data },
                });
            });
        }
    }

    /// <summary>
    /// Sends data to a simulation object.
    /// </summary>
    public void SetDataOnSimObject(Enum DefineID, uint ObjectID, SIMCONNECT_DATA_SET_FLAG Flags, object pDataSet)
    {
        DebugMethodInfo(new { DefineID, ObjectID, Flags, pDataSet });
    }

    /// <summary>
    /// Associates a local client defined event with a Microsoft Flight Simulator event name.
    /// </summary>
    public void MapClientEventToSimEvent(Enum EventID, string EventName)
    {
        DebugMethodInfo(new { EventID, EventName });
    }

    /// <summary>
    /// Requests Microsoft Flight Simulator to raise the client event specified. The ObjectID parameter is the ID of the object to raise the event, using
    /// SIMCONNECT_OBJECT_ID_USER requests the event processing on the user's aircraft.
    /// </summary>
    public void TransmitClientEvent(uint ObjectID, Enum EventID, uint dwData, Enum GroupID, SIMCONNECT_EVENT_FLAG Flags)
    {
        DebugMethodInfo(new { ObjectID, EventID, dwData, GroupID, Flags });
    }

    #region IDisposable Support
    private bool disposed;

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }

        if (disposing)
        {
            // Stop worker task
            run = false;
            // Blocks until the loop notices the flag, which can take at least the 100 ms idle
            // delay; work still queued is never run.
            workTask.Wait();
        }

        disposed = true;
    }
    #endregion

    private void DoWork()
    {
        // Items run back to back while any are queued; the loop sleeps 100 ms only when the queue
        // is empty, so a new request may wait that long. It waits once before the first item, so
        // the caller can subscribe to the open event that the constructor queued.
        Task.Delay(100).Wait();
        while (run)
        {
            if (workQueue.TryDequeue(out var workItem))
            {
                workItem();

                continue;
            }

            // No work; IDLE
            Task.Delay(100).Wait();
        }
    }

    /// <summary>
    /// Only Type is read, to choose what kind of random value to return.
    /// </summary>
    private record class DataDefinition(string Name, string Unit, SIMCONNECT_DATATYPE Type);

    /// <summary>
    /// The empty body means that calls doing only this have no effect.
    /// </summary>
    private static void DebugMethodInfo(object? methodParameters)
    {
    }
}
