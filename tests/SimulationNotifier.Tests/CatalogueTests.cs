using System.Text.Json;
using SimulationNotifier.Config;
using SimulationNotifier.Sim;

namespace SimulationNotifier.Tests;

public class CatalogueTests
{
    [Fact]
    public void AVariablesFileIsReadIntoTheContainer()
    {
        var container = JsonSerializer.Deserialize<VariablesContainer>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Basic.json")))!;

        var variables = container.Categories.SelectMany(category => category.Vehicles).SelectMany(vehicle => vehicle.Variables).ToList();
        Assert.Contains(new Variable("PLANE ALTITUDE", "Altitude", "feet"), variables);
        Assert.All(variables, variable => Assert.False(string.IsNullOrEmpty(variable.Name)));
        Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<VariablesContainer>("""{"Categories":[{"Title":"Fuel"}]}"""));
    }

    [Fact]
    public void AvailableUnitsAreTheGroupOfTheDefaultUnit()
    {
        Assert.Contains("meters", Variables.GetAvailableUnits("feet"));
        Assert.Contains("feet", Variables.GetAvailableUnits("Feet"));
        Assert.DoesNotContain("knots", Variables.GetAvailableUnits("feet"));
        Assert.Equal(["bool"], Variables.GetAvailableUnits("bool"));
        Assert.Empty(Variables.GetAvailableUnits(null));
    }

    [Theory]
    [InlineData("+491701234567", true)]
    [InlineData("+12345678", true)]
    [InlineData("+123456789012345", true)]
    [InlineData("+1234567", false)]
    [InlineData("+1234567890123456", false)]
    [InlineData("+0491701234567", false)]
    [InlineData("491701234567", false)]
    [InlineData("+49 170 1234567", false)]
    [InlineData("+491701234567\n", false)]
    public void PhoneNumbersMustBeInInternationalForm(string number, bool valid)
    {
        Assert.Equal(valid, OnMatchCanDo.IsValidPhoneNumber(number));
    }
}
