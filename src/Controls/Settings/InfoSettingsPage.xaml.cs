/*
 * Code-behind for the about page: it opens hyperlinks, spins the page's images and briefly swaps a
 * message in when the software information text is clicked, and copies the device id to the
 * clipboard.
 */
using Schmidt.Fundamental;
using Schmidt.Fundamental.Wpf;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

namespace SimulationNotifier.Controls.Settings;

/// <summary>
/// Interaction logic for InfoSettingsPage.xaml
/// </summary>
public partial class InfoSettingsPage : UserControl {
	public InfoSettingsPage() {
		InitializeComponent();
	}

	private void NavigateHyperlink(object sender, RequestNavigateEventArgs e) {
		// Relative link targets are resolved against the application's assembly directory, and
		// shell execute opens the result with its default handler.
		Process.Start(new ProcessStartInfo((e.Uri.IsAbsoluteUri ? e.Uri.AbsoluteUri : Path.Combine(App.ApplicationBase.AssemblyInformation.Directory, e.Uri.OriginalString))) { UseShellExecute = true });
		e.Handled = true;
	}

	private async void Run_SoftwareInformation_MouseDown(object sender, MouseButtonEventArgs e) {
		var rt = new RotateTransform();
		foreach (var child in this.FindAllChildren<Image>()) {
			child.Item1.RenderTransform = rt;
			child.Item1.RenderTransformOrigin = new Point(.5, .5);
		}

		// Every image spins from 980 degrees back to 0 over three seconds, since they all share
		// one transform.
		var animation = new DoubleAnimation(980, 0, TimeSpan.FromSeconds(3));
		rt.BeginAnimation(RotateTransform.AngleProperty, animation);

		var textBlock = (TextBlock)sender;
		var oldText = textBlock.Text;
		// Continuing on the UI thread is needed to set the text; the message shows from second
		// three to six, then the old text returns.
		await Task.Delay(3000).ConfigureAwait(true);
		textBlock.Text = "Cheers! (J.D.)";
		await Task.Delay(3000).ConfigureAwait(true);
		textBlock.Text = oldText;
	}

	private void Button_CopyDeviceId_Click(object sender, RoutedEventArgs e) {
		Clipboard.SetText(App.DeviceId);
	}
}
