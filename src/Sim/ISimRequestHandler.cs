/*
 * A receiver of one simulator value: the connection requests its SimDefinition and hands each
 * reply to HandleSimData, a double for Float64 and a string for String256.
 */
namespace SimulationNotifier.Sim;

public interface ISimRequestHandler
{
    SimDefinition SimDefinition { get; }

    void HandleSimData(object data);
}
