/*
 * Stand-in for the notifier server, which can't be had here: it answers the requests of the
 * program's Http class on http://localhost:5080. The licence server always refuses (an empty key,
 * no key or certificate is held here); each device gets a start figure of actions per channel,
 * and an action takes one and is recorded (on the console and in messages.log beside this file),
 * not sent. It lists and serves the variables files of its variables/ folder and the appcast.
 */
using System.Collections.Concurrent;
using System.Text.Json;

const uint StartFigure = 10;
// Action name as the program sends it -> the AvailableActions count it takes from.
var countNames = new Dictionary<string, string>
{
    ["Mail"] = "Mails",
    ["Call"] = "Calls",
    ["Sms"] = "Sms",
    ["Telegram"] = "Telegrams",
    ["Discord"] = "Discords",
    ["Pushsafer"] = "Pushsafers",
};
var counts = new ConcurrentDictionary<string, Dictionary<string, uint>>();
Dictionary<string, uint> CountsOf(string deviceId) =>
    counts.GetOrAdd(deviceId, _ => new[] { "Mails", "Calls", "Sms", "WhatsApps", "Telegrams", "Discords", "Pushsafers" }.ToDictionary(name => name, _ => StartFigure));

var builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();
var root = app.Environment.ContentRootPath;
var variablesFolder = Path.Combine(root, "variables");

app.MapPost("/requestlicense.php", (DeviceRequest request) => Results.Json(new { LicenseKey = "" }));

app.MapPost("/requestavailableactions.php", (DeviceRequest request) =>
{
    var deviceCounts = CountsOf(request.DeviceId);
    lock (deviceCounts)
    {
        return Results.Json(new Dictionary<string, uint>(deviceCounts));
    }
});

app.MapPost("/doaction.php", (ActionRequest request) =>
{
    var deviceCounts = CountsOf(request.DeviceId);
    lock (deviceCounts)
    {
        if (!countNames.TryGetValue(request.Action, out var countName) || string.IsNullOrWhiteSpace(request.Target) || deviceCounts[countName] == 0)
        {
            return Results.Json(new { Success = false });
        }

        deviceCounts[countName]--;
        var line = $"{DateTime.UtcNow:O} {request.DeviceId} {request.Action} to {request.Target}: {request.Content}";
        Console.WriteLine(line);
        File.AppendAllLines(Path.Combine(root, "messages.log"), [line]);
        return Results.Json(new { Success = true });
    }
});

app.MapGet("/requestavailablevariablesfiles.php", (HttpRequest request) =>
    Results.Json(Directory.GetFiles(variablesFolder, "*.json").Order().Select(file => new
    {
        Name = Path.GetFileNameWithoutExtension(file),
        Url = $"{request.Scheme}://{request.Host}/variables/{Path.GetFileName(file)}",
    })));

app.MapGet("/variables/{name}", (string name) =>
{
    var file = Path.Combine(variablesFolder, Path.GetFileName(name));
    return File.Exists(file) ? Results.File(file, "application/json") : Results.NotFound();
});

app.MapGet("/appcast.xml", () => Results.File(Path.Combine(root, "appcast.xml"), "application/xml"));

app.Run("http://localhost:5080");

record DeviceRequest(string DeviceId);

record ActionRequest(string DeviceId, string Action, string Target, JsonElement Content);
