/*
 * Takes a match from a watcher: Match stays true until the user resets it, and SetMatch records the
 * match and carries out the actions that the selection enables.
 */
using SimulationNotifier.Config;

namespace SimulationNotifier.Sim;

public interface ISetMatch
{
    bool Match { get; }

    void SetMatch(DateTime time, string name, string title, string value, ActionSelection actions);
}
