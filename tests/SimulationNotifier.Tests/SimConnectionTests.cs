/*
 * Integration tests that open a SimConnection with the given request handlers and wait for values
 * to come back through handler callbacks or property-change events. Each wait is bounded by
 * WaitAsync, so a value that never arrives fails the test with a TimeoutException instead of
 * hanging it.
 */
using System.ComponentModel;
using Microsoft.Extensions.Logging.Abstractions;
using SimulationNotifier.Sim;

namespace SimulationNotifier.Tests;

public class SimConnectionTests
{
    /// <summary>
    /// Registers every handler first, then sets a window handle of zero, then calls Start, in that
    /// order.
    /// </summary>
    private static SimConnection OpenConnection(params ISimRequestHandler[] handlers)
    {
        var connection = new SimConnection(NullLoggerFactory.Instance);
        foreach (var handler in handlers)
        {
            connection.AddHandler(handler);
        }

        connection.SetWindowHandle(0);
        connection.Start();
        return connection;
    }

    [Fact]
    public async Task AVariableChosenLaterIsDefinedAndItsValueDelivered()
    {
        var variable = new WatchedVariable();
        var received = new TaskCompletionSource();
        variable.PropertyChanged += (s, e) =>
        {
            if (e.PropertyName == nameof(WatchedVariable.CurrentValue))
            {
                received.TrySetResult();
            }
        };
        OpenConnection(variable);
        // The 1.5 s pause checks that a watcher with no variable chosen receives no value.
        await Task.Delay(1500);
        Assert.Null(variable.CurrentValue);

        variable.Variable = new Variable("PLANE ALTITUDE", "Altitude", "feet");

        // Passes once a CurrentValue change is raised, or throws TimeoutException after 5 s.
        await received.Task.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.InRange(variable.CurrentValue!.Value, 0, 1);
    }

    [Fact]
    public async Task AStringValueArrivesAsItsText()
    {
        var received = new TaskCompletionSource<object>();
        // The third argument is passed null-forgiven, and the callback completes the task with the
        // raw data so its runtime type can be checked.
        var handler = new BasicSimRequestHandler("ATC ID", SimType.String256, null!, (h, data) => received.TrySetResult(data));
        OpenConnection(handler);

        var data = await received.Task.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Equal(10, Assert.IsType<string>(data).Length);
    }
}
