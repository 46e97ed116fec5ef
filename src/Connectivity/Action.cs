/*
 * The remote actions that the notifier server carries out; Http.DoAction sends their names.
 */
namespace SimulationNotifier.Connectivity
{
    public enum Action
    {
        Mail,
        Call,
        Sms,
        Telegram,
        Discord,
        Pushsafer,
    }
}
