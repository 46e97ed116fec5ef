/*
 * Unit tests for WatchedVariable's match rules and its JSON persistence, driven directly through
 * HandleSimData, SetTimeout and its settings with no connection. HasMatch is read again after each
 * change and goes back to false, so it follows the current settings and last value rather than
 * staying set once matched.
 */
using System.Text.Json;
using SimulationNotifier.Sim;

namespace SimulationNotifier.Tests;

public class WatchedVariableTests
{
    [Fact]
    public void LimitsMatchOnlyWhenEnabledAndStrictlyCrossed()
    {
        // Both limits are set but neither is enabled, so no value can match yet.
        var variable = new WatchedVariable { LowerLimit = 10, UpperLimit = 20 };
        Assert.False(variable.HasMatch);

        variable.HandleSimData(5.0);
        Assert.False(variable.HasMatch);

        variable.EnableLowerLimit = true;
        // Enabling the lower limit alone makes the stored 5.0 match because 5 < 10. At exactly 10
        // it stops matching, so the comparison is strict.
        Assert.True(variable.HasMatch);
        variable.HandleSimData(10.0);
        Assert.False(variable.HasMatch);

        variable.EnableUpperLimit = true;
        // 20.0 equals the upper limit and does not match, while 20.5 exceeds it and does.
        variable.HandleSimData(20.0);
        Assert.False(variable.HasMatch);
        variable.HandleSimData(20.5);
        Assert.True(variable.HasMatch);
    }

    [Fact]
    public void TimeoutMatchesAValueThatStopsChanging()
    {
        var variable = new WatchedVariable { EnableTimeout = true, TimeoutS = 1 };
        Assert.False(variable.HasMatch);

        variable.HandleSimData(5.0);
        // Sleeping 1.1 s with TimeoutS = 1 makes the unchanged 5.0 match, and the new value 6.0
        // clears the match.
        Thread.Sleep(1100);
        variable.HandleSimData(5.0);
        Assert.True(variable.HasMatch);

        variable.HandleSimData(6.0);
        Assert.False(variable.HasMatch);
    }

    [Fact]
    public void ForcedTimeoutLastsUntilTheValueChangesAndNeedsATimeout()
    {
        var variable = new WatchedVariable { EnableTimeout = true, TimeoutS = 0 };
        variable.HandleSimData(5.0);
        // With TimeoutS at zero the forced timeout gives no match. Once TimeoutS is nonzero it
        // matches even though no time has passed.
        variable.SetTimeout();
        Assert.False(variable.HasMatch);

        variable.TimeoutS = 3600;
        Assert.True(variable.HasMatch);
        // Sending the same value keeps the forced timeout, and only a different value clears it.
        variable.HandleSimData(5.0);
        Assert.True(variable.HasMatch);
        variable.HandleSimData(7.0);
        Assert.False(variable.HasMatch);
    }

    [Fact]
    public void JsonRoundTripKeepsTheChosenUnitAndSettings()
    {
        var variable = new WatchedVariable { Variable = new Variable("PLANE ALTITUDE", "Altitude", "feet"), Unit = "meters", Enabled = true, EnableUpperLimit = true, UpperLimit = 3000 };
        variable.OnMatchDoActions.Mail = true;
        // A live value is set before serializing so the test can show that CurrentValue is not
        // carried into the copy.
        variable.HandleSimData(12.0);

        var copy = JsonSerializer.Deserialize<List<WatchedVariable>>(JsonSerializer.Serialize(new[] { variable }))!.Single();

        Assert.Equal(new Variable("PLANE ALTITUDE", "Altitude", "feet"), copy.Variable);
        Assert.Equal("meters", copy.Unit);
        // The definition uses the chosen unit, meters, rather than the variable's feet, and the
        // type Float64.
        Assert.Equal(new SimDefinition("PLANE ALTITUDE", SimType.Float64, "meters"), copy.SimDefinition);
        Assert.True(copy.Enabled && copy.EnableUpperLimit && copy.OnMatchDoActions.Mail);
        Assert.Equal(3000, copy.UpperLimit);
        Assert.Null(copy.CurrentValue);
    }
}
