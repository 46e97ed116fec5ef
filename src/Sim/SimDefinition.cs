/*
 * What a request handler asks the simulator for: the variable's name, the kind of value and the
 * unit it is read in.
 */
namespace SimulationNotifier.Sim;

public record SimDefinition(string? Name, SimType SimType, string? Unit);
