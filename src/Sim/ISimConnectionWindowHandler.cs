/*
 * The simulator connection as the main window sees it: the window hands over its handle and
 * forwards the connection's own window message to it.
 */
namespace SimulationNotifier.Sim;

public interface ISimConnectionWindowHandler
{
    void SetWindowHandle(nint hWnd);

    uint GetUserSimConnectWinEvent();

    void ReceiveSimConnectMessage();
}
