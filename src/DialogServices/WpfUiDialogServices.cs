/*
 * Supplies a message box service that shows WPF-UI styled dialogs owned by a given window.
 * WpfUiDialogServices keeps the base WindowsDialogServices behaviour but replaces its
 * MessageBoxService. The shorter ShowAsync overloads fill in Ok and no image. The full overload
 * builds an icon-and-text layout, maps the requested buttons to primary and secondary buttons, and
 * translates the clicked button back into MessageBoxResults.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Controls;
using Schmidt.Fundamental.DialogServices;
using Schmidt.Fundamental.DialogServices.Windows;
using System.Windows;
using Schmidt.Fundamental;
using BooleanToVisibilityConverter = Wpf.Ui.Converters.BooleanToVisibilityConverter;
using Path = System.IO.Path;
using Window = System.Windows.Window;
using Wpf.Ui.Controls;
using MessageBoxResult = Wpf.Ui.Controls.MessageBoxResult;
using TextBlock = System.Windows.Controls.TextBlock;

namespace SimulationNotifier.DialogServices;

public class WpfUiDialogServices : WindowsDialogServices
{
    public override IMessageBoxService MessageBoxService { get; }

    /// <summary>
    /// The base is built without an owner; only the message box service receives the window.
    /// </summary>
    public WpfUiDialogServices(Window owner) : base(owner: null, defaultStartFolder: null)
    {
        MessageBoxService = new WpfUiMessageBoxService(owner);
    }
}

public class WpfUiMessageBoxService : IMessageBoxService
{
    private readonly Window owner;
    
    public WpfUiMessageBoxService(Window owner)
    {
        this.owner = owner;
    }

    /// <summary>
    /// Caption defaults to null, buttons to Ok and the image to none.
    /// </summary>
    public Task<MessageBoxResults> ShowAsync(string text)
    {
        return ShowAsync(text, null, MessageBoxButtons.Ok, MessageBoxImages.None);
    }

    public Task<MessageBoxResults> ShowAsync(string text, string caption)
    {
        return ShowAsync(text, caption, MessageBoxButtons.Ok, MessageBoxImages.None);
    }

    public Task<MessageBoxResults> ShowAsync(string text, string caption, MessageBoxButtons buttons)
    {
        return ShowAsync(text, caption, buttons, MessageBoxImages.None);
    }

    public async Task<MessageBoxResults> ShowAsync(string text, string caption, MessageBoxButtons buttons, MessageBoxImages image)
    {
        // Controls are created inside the delegate passed to owner.Dispatcher.InvokeIfRequired,
        // because WPF elements belong to the thread of their dispatcher.
        return await owner.Dispatcher.InvokeIfRequired(async () =>
        {
            DockPanel dp = new DockPanel();

            SymbolIcon icon = new SymbolIcon();
            TextBlock textBlock = new TextBlock { Text = text, Margin = new(10, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center};
            // MessageBoxImages.None and any unlisted value leave the icon without a symbol.
            switch (image)
            {
                case MessageBoxImages.Information:
                    icon.Symbol = SymbolRegular.Info24;
                    break;
                case MessageBoxImages.Question:
                    icon.Symbol = SymbolRegular.Question24;
                    break;
                case MessageBoxImages.Warning:
                    icon.Symbol = SymbolRegular.Warning24;
                    break;
                case MessageBoxImages.Error:
                    icon.Symbol = SymbolRegular.ErrorCircle24;
                    break;
            }

            DockPanel.SetDock(icon, Dock.Left);
            dp.Children.Add(icon);

            DockPanel.SetDock(textBlock, Dock.Right);
            dp.Children.Add(textBlock);
            
            // The close button is disabled, so the only choices are the primary button and, where
            // enabled, the secondary one.
            Wpf.Ui.Controls.MessageBox box = new()
            {
                Title = caption,
                Content = dp,
                IsPrimaryButtonEnabled = true,
                IsCloseButtonEnabled = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = owner,
                MinWidth = 200
            };

            MessageBoxResults primaryResult;
            MessageBoxResults secondaryResult;
            // Each case fixes the button labels and the MessageBoxResults each button returns; for
            // Ok only the primary button is enabled. Any other MessageBoxButtons value throws
            // NotImplementedException.
            switch (buttons)
            {
                case MessageBoxButtons.Ok:
                    box.IsSecondaryButtonEnabled = false;
                    box.PrimaryButtonText = "Ok";
                    box.SecondaryButtonText = null;
                    primaryResult = MessageBoxResults.Ok;
                    secondaryResult = MessageBoxResults.Cancel;
                    break;
                case MessageBoxButtons.OkCancel:
                    box.IsSecondaryButtonEnabled = true;
                    box.PrimaryButtonText = "Ok";
                    box.SecondaryButtonText = "Cancel";
                    primaryResult = MessageBoxResults.Ok;
                    secondaryResult = MessageBoxResults.Cancel;
                    break;
                case MessageBoxButtons.YesNo:
                    box.IsSecondaryButtonEnabled = true;
                    box.PrimaryButtonText = "Yes";
                    box.SecondaryButtonText = "No";
                    primaryResult = MessageBoxResults.Yes;
                    secondaryResult = MessageBoxResults.No;
                    break;
                default:
                    throw new NotImplementedException("Not implemented");
            }
            
            var result = await box.ShowDialogAsync(showDialog: true).ConfigureAwait(false);
            // With YesNo, clicking No gives Secondary and so MessageBoxResults.No. Any result
            // other than Primary or Secondary maps to Cancel.
            switch (result)
            {
                case MessageBoxResult.Primary:
                    return primaryResult;
                case MessageBoxResult.Secondary:
                    return secondaryResult;
                default:
                    return MessageBoxResults.Cancel;
            }
        }).ConfigureAwait(false);
    }
}
