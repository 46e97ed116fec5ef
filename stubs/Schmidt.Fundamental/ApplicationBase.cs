/*
 * Stand-in for the maker's own Schmidt.Fundamental library, which is not to be fetched: what the
 * program knows of itself, its logger factory and the information of its assembly.
 */
using System.IO;
using System.Reflection;
using Microsoft.Extensions.Logging;

namespace Schmidt.Fundamental;

public class ApplicationBase(ILoggerFactory loggerFactory, Assembly assembly)
{
    public ILoggerFactory LoggerFactory { get; } = loggerFactory;

    public AssemblyInformation AssemblyInformation { get; } = new(assembly);
}

public class AssemblyInformation(Assembly assembly)
{
    /// <summary>
    /// The product's title and version, e.g. "SimulationNotifier 1.0.0".
    /// </summary>
    public string InformationStringTitleVersion { get; } =
        $"{assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? assembly.GetName().Name} {assembly.GetName().Version?.ToString(3)}";

    public string Directory { get; } = Path.GetDirectoryName(assembly.Location) ?? AppContext.BaseDirectory;
}
