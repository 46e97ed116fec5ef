/*
 * Gates the application on a server-issued licence. It asks the server for a key bound to this
 * device and a UTC timestamp, then checks that key as an RSA signature against a certificate
 * embedded in the assembly. Every failing path shows a message and kills the process, so code
 * after VerifyLicense only runs for a valid licence. Dialog tasks are awaited synchronously, so
 * the calling thread blocks until the user answers.
 */
using Microsoft.Extensions.Logging;
using Schmidt.Fundamental.DialogServices;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows;

namespace SimulationNotifier.Connectivity
{
    public static class LicenseManager
    {
        private const string CertPem = "SimulationNotifier.Connectivity.cert.pem";
        /// <summary>
        /// Total attempts rather than extra retries: attempts 0, 1 and 2 give three requests.
        /// </summary>
        private const int MaxRetries = 3; // Number of retries
        private static readonly ILogger logger = App.ApplicationBase.LoggerFactory.CreateLogger(nameof(LicenseManager));


        public static void VerifyLicense()
        {
            logger.LogDebug("Starting license verification");

            // Uses the invariant culture so the string sent to the server and the string verified
            // below are byte-for-byte identical.
            var dateTime = DateTime.UtcNow.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            // Stays null unless a request succeeds, which distinguishes "server unreachable" from
            // a blank key.
            string licenseKey = null;

            for (var attempt = 0; attempt < MaxRetries; attempt++)
            {
                try
                {
                    licenseKey = Http.RequestLicense(dateTime);
                    logger.LogInformation("Got license key: {LicenseKey}", licenseKey);
                    break;
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, "Failed to request, retrying");
                    // Fixed 100 ms pause between attempts; it also runs after the third failure,
                    // just before the loop ends.
                    System.Threading.Tasks.Task.Delay(100).Wait();
                }
            }

            if (licenseKey == null)
            {
                App.DialogServices.MessageBoxService.ShowAsync(
                    $"Failed to access license server",
                    $"Failed to access license server", MessageBoxButtons.Ok, MessageBoxImages.Error).GetAwaiter().GetResult();
                Process.GetCurrentProcess().Kill();
                return;
            }

            // A reachable server that returns a blank key means this device has no licence, so the
            // user is offered a copy of the device id.
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                if (App.DialogServices.MessageBoxService.ShowAsync(
                        $"Product not licensed. Would you like to copy your key\n{App.DeviceId}\nto the clipboard?",
                        $"Product not licensed", MessageBoxButtons.YesNo, MessageBoxImages.Information)
                        .GetAwaiter().GetResult() == MessageBoxResults.Yes)
                {
                    Clipboard.SetText(App.DeviceId);
                }

                Process.GetCurrentProcess().Kill();
                return;
            }

            byte[] certificateFileBytes;

            // The name must match the embedded resource's manifest name exactly.
            using (var certificateFileStream = typeof(LicenseManager).Assembly.GetManifestResourceStream(CertPem))
            {
                certificateFileBytes = new byte[certificateFileStream.Length];
                certificateFileStream.Read(certificateFileBytes, 0, (int)certificateFileStream.Length);
            }

            // The signed message is DeviceId immediately followed by the timestamp, with no
            // separator.
            if (Verify(licenseKey, App.DeviceId + dateTime, certificateFileBytes) == false)
            {
                App.DialogServices.MessageBoxService.ShowAsync(
                    $"License can't be verified",
                    $"License can't be verified", MessageBoxButtons.Ok, MessageBoxImages.Error).GetAwaiter().GetResult();
                Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// Base64-decodes the key into signature bytes and checks them with the certificate's RSA
        /// public key, using SHA-256 with PKCS#1 v1.5 padding over the UTF-8 bytes of the message.
        /// A key that is not valid Base64 throws instead of returning false.
        /// </summary>
        private static bool Verify(string licenseKey, string licenseStringToVerify, byte[] certificateFile)
        {
            if (String.IsNullOrEmpty(licenseKey))
            {
                return false;
            }

            var dataBytes = Encoding.UTF8.GetBytes(licenseStringToVerify);
            var signatureBytes = Convert.FromBase64String(licenseKey);

            using (var certificate = new X509Certificate2(certificateFile))
            {
                return certificate.GetRSAPublicKey().VerifyData(dataBytes, signatureBytes, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }
    }
}
