/*
 * Stand-in for the maker's own Schmidt.Fundamental library, which is not to be fetched: small
 * helpers for strings, exceptions, processes and dispatchers.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Threading;

namespace Schmidt.Fundamental;

public static class StringHelper
{
    /// <summary>
    /// Joins the lines that are neither null nor empty.
    /// </summary>
    public static string JoinNonEmpty(string separator, IEnumerable<string?> lines)
    {
        return string.Join(separator, lines.Where(line => !string.IsNullOrEmpty(line)));
    }
}

public static class Extensions
{
    /// <summary>
    /// The message of the exception and of each inner one, in that order.
    /// </summary>
    public static string UnfoldMessages(this Exception exception, string separator)
    {
        var messages = new List<string>();
        for (Exception? current = exception; current != null; current = current.InnerException)
        {
            messages.Add(current.Message);
        }

        return string.Join(separator, messages);
    }

    public static Stream CreateStream(this string text)
    {
        return new MemoryStream(Encoding.UTF8.GetBytes(text));
    }
}

public static class ProcessHelper
{
    /// <summary>
    /// Opens a file or URL with the handler that the shell has for it.
    /// </summary>
    public static void OpenDocument(string pathOrUrl)
    {
        Process.Start(new ProcessStartInfo(pathOrUrl) { UseShellExecute = true });
    }
}

public static class DispatcherExtensions
{
    /// <summary>
    /// Runs the function at once on the dispatcher's own thread, else through the dispatcher.
    /// </summary>
    public static Task<T> InvokeIfRequired<T>(this Dispatcher dispatcher, Func<Task<T>> function)
    {
        if (dispatcher.CheckAccess())
        {
            return function();
        }

        return dispatcher.InvokeAsync(function).Task.Unwrap();
    }
}
