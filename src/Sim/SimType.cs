/*
 * The kinds of value that a request handler asks the simulator for.
 */
namespace SimulationNotifier.Sim;

public enum SimType
{
    Float64,
    String256,
}
