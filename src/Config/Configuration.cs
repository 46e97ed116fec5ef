/*
 * Settings whose Server is the base URL that every relative Http call is prefixed with.
 */
using System.Xml.Serialization;

namespace SimulationNotifier.Config
{
    public class Configuration
    {
        public string Server { get; set; }
    }
}
