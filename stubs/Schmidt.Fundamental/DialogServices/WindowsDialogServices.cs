/*
 * Stand-in for the maker's own Schmidt.Fundamental library, which is not to be fetched: the file
 * dialogs of plain WPF, owned by the given window; the message boxes come from a derived class.
 */
using System.IO;
using System.Windows;
using Microsoft.Win32;

namespace Schmidt.Fundamental.DialogServices.Windows;

public abstract class WindowsDialogServices(Window? owner, string? defaultStartFolder) : IDialogServices
{
    public abstract IMessageBoxService MessageBoxService { get; }

    public string? ShowSaveFileDialog(IEnumerable<FileExtension> fileExtensions, string? fileName)
    {
        var dialog = new SaveFileDialog
        {
            Filter = string.Join("|", fileExtensions.Select(e => $"{e.Description} (*.{e.Extension})|*.{e.Extension}")),
            InitialDirectory = string.IsNullOrEmpty(fileName) ? defaultStartFolder : Path.GetDirectoryName(fileName),
            FileName = Path.GetFileName(fileName) ?? string.Empty,
        };
        return (owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner)) == true ? dialog.FileName : null;
    }
}
