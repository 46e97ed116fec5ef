/*
 * Server-listed variables file entry with a name and a URL.
 */
namespace SimulationNotifier.Connectivity
{
    public class VariablesFile
    {
        public string Name { get; set; }

        public string Url { get; set; }
    }
}
