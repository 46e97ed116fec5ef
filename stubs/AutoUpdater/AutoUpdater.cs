/*
 * Stand-in for the AutoUpdater.NET library, which no registry serves. Start downloads the appcast
 * (<item><version/><url/><mandatory/></item>) with the basic authentication, compares its version
 * with the running program's and raises CheckForUpdateEvent, on the owner window's thread once one
 * is set; DownloadUpdate fetches the file that the appcast names into the temp folder and starts it.
 * It shows no windows of its own: the program's handler does.
 */
using System.Diagnostics;
using System.Net;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Xml.Linq;

namespace AutoUpdaterDotNET;

public class BasicAuthentication(string username, string password)
{
    public AuthenticationHeaderValue ToHeader() =>
        new("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{username}:{password}")));
}

public class Mandatory
{
    public bool Value { get; set; }
}

public class UpdateInfoEventArgs : EventArgs
{
    public Exception? Error { get; set; }
    public bool IsUpdateAvailable { get; set; }
    public string? CurrentVersion { get; set; }
    public Version? InstalledVersion { get; set; }
    public Mandatory Mandatory { get; set; } = new();
    public string? DownloadURL { get; set; }
}

public static class AutoUpdater
{
    private static Window? owner;

    public delegate void CheckForUpdateEventHandler(UpdateInfoEventArgs args);

    public static event CheckForUpdateEventHandler? CheckForUpdateEvent;

    public static bool TopMost { get; set; }

    public static bool ReportErrors { get; set; }

    public static BasicAuthentication? BasicAuthDownload { get; set; }

    public static void SetOwner(Window window) => owner = window;

    public static void Start(string appcastUrl)
    {
        var args = new UpdateInfoEventArgs { InstalledVersion = (Assembly.GetEntryAssembly() ?? typeof(AutoUpdater).Assembly).GetName().Version };
        try
        {
            var item = XDocument.Parse(Download(appcastUrl).ReadAsStringAsync().GetAwaiter().GetResult()).Root!;
            args.CurrentVersion = item.Element("version")!.Value.Trim();
            args.DownloadURL = item.Element("url")!.Value.Trim();
            args.Mandatory.Value = bool.TryParse(item.Element("mandatory")?.Value, out var mandatory) && mandatory;
            args.IsUpdateAvailable = Version.Parse(args.CurrentVersion) > args.InstalledVersion;
        }
        catch (Exception exception)
        {
            args.Error = exception;
        }

        if (owner != null)
        {
            owner.Dispatcher.Invoke(() => CheckForUpdateEvent?.Invoke(args));
        }
        else
        {
            CheckForUpdateEvent?.Invoke(args);
        }
    }

    public static void DownloadUpdate(UpdateInfoEventArgs args)
    {
        var path = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(args.DownloadURL!).LocalPath));
        using (var file = File.Create(path))
        {
            Download(args.DownloadURL!).CopyToAsync(file).GetAwaiter().GetResult();
        }

        Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
    }

    /// <summary>
    /// A server that can't be reached or answers with an error status is reported as WebException.
    /// </summary>
    private static HttpContent Download(string url)
    {
        using var client = new HttpClient();
        using var request = new HttpRequestMessage(HttpMethod.Get, url);
        request.Headers.Authorization = BasicAuthDownload?.ToHeader();
        try
        {
            var response = client.Send(request);
            response.EnsureSuccessStatusCode();
            return response.Content;
        }
        catch (HttpRequestException exception)
        {
            throw new WebException(exception.Message, exception);
        }
    }
}
