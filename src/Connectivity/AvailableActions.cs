/*
 * Holds the number of alerts still available on each notification channel, one unsigned count per
 * channel.
 */
namespace SimulationNotifier.Connectivity;

public class AvailableActions {
	public uint Mails { get; set; }
	public uint Calls { get; set; }
	public uint Sms { get; set; }
	public uint WhatsApps { get; set; }
	public uint Telegrams { get; set; }
	public uint Discords { get; set; }
	public uint Pushsafers { get; set; }
}
