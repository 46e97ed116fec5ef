/*
 * Stand-in for the flight simulator SDK's managed SimConnect library, which no registry serves. It
 * holds only the types that Sim/DummySimConnect.cs and the simulator connection name: the event
 * delegates, the constants and the received data classes and flags. The simulator itself is not
 * rebuilt; DummySimConnect plays its part.
 */
namespace Microsoft.FlightSimulator.SimConnect;

public class SimConnect
{
    public const uint SIMCONNECT_OBJECT_ID_USER = 0;
    public const uint SIMCONNECT_UNUSED = uint.MaxValue;

    public delegate void RecvOpenEventHandler(SimConnect? sender, SIMCONNECT_RECV_OPEN? data);
    public delegate void RecvQuitEventHandler(SimConnect? sender, SIMCONNECT_RECV? data);
    public delegate void RecvExceptionEventHandler(SimConnect? sender, SIMCONNECT_RECV_EXCEPTION? data);
    public delegate void RecvSimobjectDataBytypeEventHandler(SimConnect? sender, SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE data);
}

public class SIMCONNECT_RECV
{
}

public class SIMCONNECT_RECV_OPEN : SIMCONNECT_RECV
{
}

public class SIMCONNECT_RECV_EXCEPTION : SIMCONNECT_RECV
{
    public uint dwException;
}

public class SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE : SIMCONNECT_RECV
{
    public uint dwRequestID;
    public object[] dwData = [];
}

public enum SIMCONNECT_DATATYPE
{
    FLOAT64,
    STRING256,
}

public enum SIMCONNECT_SIMOBJECT_TYPE
{
    USER,
}

public enum SIMCONNECT_DATA_SET_FLAG
{
    DEFAULT,
}

public enum SIMCONNECT_EVENT_FLAG
{
    GROUPID_IS_PRIORITY,
}
