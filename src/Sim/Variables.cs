/*
 * The simulator units that a value can be read in: every unit of the group (length, speed, angle,
 * …) that holds the variable's default unit, the default unit alone where no group holds it, and
 * nothing without one.
 */
namespace SimulationNotifier.Sim;

public static class Variables
{
    private static readonly string[][] UnitGroups =
    [
        ["feet", "meters", "kilometers", "nautical miles", "miles", "inches", "centimeters", "millimeters"],
        ["knots", "meters per second", "kilometers per hour", "miles per hour", "feet per second", "feet per minute", "meters per minute"],
        ["degrees", "radians"],
        ["degrees per second", "radians per second", "rpm"],
        ["gallons", "liters", "quarts", "cubic feet", "cubic meters"],
        ["pounds", "kilograms"],
        ["celsius", "fahrenheit", "kelvin", "rankine"],
        ["inches of mercury", "millibars", "hectopascals", "pascals", "psi"],
        ["seconds", "minutes", "hours"],
        ["percent", "percent over 100"],
    ];

    public static IReadOnlyList<string> GetAvailableUnits(string? defaultUnit)
    {
        if (defaultUnit == null)
        {
            return [];
        }

        return UnitGroups.FirstOrDefault(group => group.Contains(defaultUnit, StringComparer.OrdinalIgnoreCase)) ?? [defaultUnit];
    }
}
