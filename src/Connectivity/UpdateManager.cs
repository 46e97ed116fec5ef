/*
 * Drives update checks through the static AutoUpdater. The constructor configures it and
 * subscribes CheckForUpdate to its result event. StartCheckForUpdates begins a check on a
 * thread-pool thread, and CheckForUpdate turns the outcome into dialogs, a download or a shutdown.
 * The shared startedInBackground flag, set for each check, decides whether "no update" and errors
 * are shown to the user or silently retried through a ten-minute timer. Because AutoUpdater is
 * static, a second instance would subscribe the handler a second time.
 */
using AutoUpdaterDotNET;
using Microsoft.Extensions.Logging;
using Schmidt.Fundamental;
using Schmidt.Fundamental.DialogServices;
using System;
using System.Globalization;
using System.Net;
using System.Threading;
using System.Timers;
using System.Windows;
using Application = System.Windows.Application;

namespace SimulationNotifier.Connectivity
{
    public class UpdateManager
    {
        /// <summary>
        /// Within this class it is only started after a failed background check, and each tick
        /// starts another background check.
        /// </summary>
        private readonly System.Timers.Timer backgroundCheckUpdateTimer = new(10 * 60 * 1000); // 10 minutes in milliseconds
        private readonly ILogger logger;
        private readonly string appcastUrl;
        /// <summary>
        /// Written by StartCheckForUpdates and read by CheckForUpdate; a check started before the
        /// previous result arrives overwrites it.
        /// </summary>
        private bool startedInBackground;

        public UpdateManager(ILoggerFactory loggerFactory, string appcastUrl, string deviceId)
        {
            this.logger = loggerFactory.CreateLogger<UpdateManager>();
            this.appcastUrl = appcastUrl;

            backgroundCheckUpdateTimer.Elapsed += (s, e) => StartCheckForUpdates(true);
            AutoUpdater.TopMost = true;
            // Download requests authenticate with the device id as both user name and password.
            AutoUpdater.BasicAuthDownload = new BasicAuthentication(deviceId, deviceId);
            AutoUpdater.CheckForUpdateEvent += CheckForUpdate;
        }

        public void SetOwner(Window owner)
        {
            AutoUpdater.SetOwner(owner);
        }

        /// <summary>
        /// The handler is async void because it is an event handler, so no caller can observe
        /// exceptions thrown after an await.
        /// </summary>
        private async void CheckForUpdate(UpdateInfoEventArgs args)
        {
            // Stops the timer first so no tick starts a new check while this result is being
            // handled.
            backgroundCheckUpdateTimer.Stop();

            if (args.Error == null)
            {
                if (args.IsUpdateAvailable)
                {
                    logger.LogInformation("Update available: {CurrentVersion}", args.CurrentVersion);

                    var mandatory = args.Mandatory.Value; // Since AutoUpdate always sets Mandatory to a non-null value.

                    // Only a mandatory update fills the middle entry; otherwise that slot is null.
                    var lines = new string[]
                    {
                        $"A new version {args.CurrentVersion} is available, you have {args.InstalledVersion} installed.",
                        mandatory ? "This update is mandatory, declining it will close the application." : null,
                        "Do you want to download and install the update?",
                    };

                    // Resumes on the captured context, so the download and the shutdown below run
                    // where the dialog was awaited.
                    if (await App.DialogServices.MessageBoxService.ShowAsync(
                        StringHelper.JoinNonEmpty(Environment.NewLine, lines),
                        "Update available",
                        MessageBoxButtons.YesNo,
                        MessageBoxImages.Question).ConfigureAwait(true) == MessageBoxResults.Yes)
                    {
                        try
                        {
                            AutoUpdater.DownloadUpdate(args);
                        }
                        catch (Exception exception)
                        {
                            await App.DialogServices.MessageBoxService.ShowAsync(
                                exception.UnfoldMessages(Environment.NewLine),
                                $"Update failed",
                                MessageBoxButtons.Ok,
                                MessageBoxImages.Error).ConfigureAwait(false);
                        }
                    }
                    else if (mandatory)
                    {
                        Application.Current.Shutdown();
                    }
                }
                else
                {
                    logger.LogInformation("No updates available");

                    // A background check with nothing new stays silent; only a user-started check
                    // confirms that no update exists.
                    if (!startedInBackground)
                    {
                        await App.DialogServices.MessageBoxService.ShowAsync(
                            $"No new version is available",
                            $"No updates available",
                            MessageBoxButtons.Ok,
                            MessageBoxImages.Information).ConfigureAwait(false);
                    }
                }
            }
            else
            {
                logger.LogWarning(args.Error, "Failed to check for updates");

                // A failed background check retries after ten minutes without telling the user; a
                // foreground failure shows a dialog and does not re-arm the timer.
                if (startedInBackground)
                {
                    backgroundCheckUpdateTimer.Start();
                }
                else if (args.Error is WebException)
                {
                    await App.DialogServices.MessageBoxService.ShowAsync(
                        $"Checking for a new version failed since the update server is not reachable, please check your internet connection and try again later",
                        $"Update server not reachable",
                        MessageBoxButtons.Ok,
                        MessageBoxImages.Warning).ConfigureAwait(false);
                }
                else
                {
                    await App.DialogServices.MessageBoxService.ShowAsync(
                        args.Error.UnfoldMessages(Environment.NewLine),
                        $"Failed to check for updates",
                        MessageBoxButtons.Ok,
                        MessageBoxImages.Warning).ConfigureAwait(false);
                }
            }
        }

        public void StartCheckForUpdates(bool background)
        {
            // Set before AutoUpdater.Start so the event handler sees the mode of this check.
            startedInBackground = background;
            logger.LogInformation("Start checking for updates at {AppcastUrl} in {ForegroundBackground}", appcastUrl, background ? "background" : "foreground");

            // Background checks suppress AutoUpdater's own error reporting and rely on the
            // handler's retry instead.
            AutoUpdater.ReportErrors = !background;

            System.Threading.Tasks.Task.Run(() =>
            {
                // Runs the check under the invariant culture, independent of the user's regional
                // settings.
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                AutoUpdater.Start(appcastUrl);
            });
        }
    }
}
