/*
 * One simulator variable of the catalogue: its simulator name, the title shown to the user and the
 * unit it is read in unless another is chosen.
 */
namespace SimulationNotifier.Sim;

public record Variable(string? Name, string? Title, string? DefaultUnit);
