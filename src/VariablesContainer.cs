/*
 * Holds the variable catalogue as a three-level tree: categories contain vehicles, and each
 * vehicle holds its Variable entries, all required at construction.
 */
namespace SimulationNotifier;

using SimulationNotifier.Sim;

public class VariablesContainer
{
    public required ICollection<VariablesCategory> Categories { get; set; }
}

public class VariablesCategory
{
    public required string Title { get; set; }

    public required ICollection<VariablesVehicle> Vehicles { get; set; }
}

public class VariablesVehicle
{
    public required string Title { get; set; }

    public required ICollection<Variable> Variables { get; set; }
}
