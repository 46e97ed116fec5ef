/*
 * Wraps a SimDefinition and a callback as an ISimRequestHandler; each delivered data item is
 * forwarded to that callback.
 */
namespace SimulationNotifier.Sim;

public class BasicSimRequestHandler : ISimRequestHandler
{
    private readonly Action<BasicSimRequestHandler, object> handleSimData;
    public SimDefinition SimDefinition { get; }

    public BasicSimRequestHandler(SimDefinition simDefinition, Action<BasicSimRequestHandler, object> handleSimData)
    {
        this.SimDefinition = simDefinition;
        this.handleSimData = handleSimData;
    }

    public BasicSimRequestHandler(string simName, SimType simType, string simUnit, Action<BasicSimRequestHandler, object> handleSimData)
    {
        this.SimDefinition = new(simName, simType, simUnit);
        this.handleSimData = handleSimData;
    }

    public void HandleSimData(object data)
    {
        // The handler passes itself, so one callback shared by several handlers can tell which
        // definition the data belongs to.
        handleSimData.Invoke(this, data);
    }
}
