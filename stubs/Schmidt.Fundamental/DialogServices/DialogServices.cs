/*
 * Stand-in for the maker's own Schmidt.Fundamental library, which is not to be fetched: the dialogs
 * that the program asks its user through, as interfaces and their plain values.
 */
namespace Schmidt.Fundamental.DialogServices;

public enum MessageBoxButtons
{
    Ok,
    OkCancel,
    YesNo,
}

public enum MessageBoxImages
{
    None,
    Information,
    Question,
    Warning,
    Error,
}

public enum MessageBoxResults
{
    Ok,
    Cancel,
    Yes,
    No,
}

/// <summary>
/// A file type that a file dialog offers, e.g. ("Text file", "txt").
/// </summary>
public record FileExtension(string Description, string Extension);

public interface IMessageBoxService
{
    Task<MessageBoxResults> ShowAsync(string text);

    Task<MessageBoxResults> ShowAsync(string text, string caption);

    Task<MessageBoxResults> ShowAsync(string text, string caption, MessageBoxButtons buttons);

    Task<MessageBoxResults> ShowAsync(string text, string caption, MessageBoxButtons buttons, MessageBoxImages image);
}

public interface IDialogServices
{
    IMessageBoxService MessageBoxService { get; }

    /// <summary>
    /// The path that the user chose to save to, or null when the dialog was cancelled.
    /// </summary>
    string? ShowSaveFileDialog(IEnumerable<FileExtension> fileExtensions, string? fileName);
}
