/*
 * Wraps blocking HTTP calls to the notifier server and turns their JSON replies into values. Every
 * helper except AbsoluteHttpGetRequest prefixes the resource with App.Configuration.Server, so the
 * configuration must be loaded before any call. The POST helpers send anonymous objects that
 * always carry App.DeviceId. Timeouts, error statuses and malformed JSON are not caught here and
 * reach the caller as exceptions.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;

namespace SimulationNotifier.Connectivity
{
    public static class Http
    {
        /// <summary>
        /// Shared default for every helper; the value is in milliseconds and applies to each single
        /// request.
        /// </summary>
        private const int Timeout = 5000; // ms

        /// <summary>
        /// Synchronous GET to a full URL, returning the whole response body as one string.
        /// </summary>
        public static string AbsoluteHttpGetRequest(string resource, int timeout = Timeout)
        {
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(resource);
            httpWebRequest.Timeout = timeout; // ms
            httpWebRequest.Method = "GET";

            using (var streamReader = new StreamReader(((HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream()))
            {
                return streamReader.ReadToEnd();
            }
        }

        /// <summary>
        /// Relative variant: "x.php" becomes "{Server}/x.php", so Server should have no trailing
        /// slash.
        /// </summary>
        private static string HttpGetRequest(string resource, int timeout = Timeout)
        {
            return AbsoluteHttpGetRequest($"{App.Configuration.Server}/{resource}", timeout);
        }

        public static string HttpJsonPostRequest(string resource, string requestJson, int timeout = Timeout)
        {
            var request = (HttpWebRequest)WebRequest.Create($"{App.Configuration.Server}/{resource}");
            request.Timeout = timeout; // ms
            request.ContentType = "application/json";
            request.Method = "POST";

            // Disposing the writer closes the request stream, which must happen before GetResponse
            // so the body is sent complete.
            using (var streamWriter = new StreamWriter(request.GetRequestStream()))
            {
                streamWriter.Write(requestJson);
            }

            using (var streamReader = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream()))
            {
                return streamReader.ReadToEnd();
            }
        }

        /// <summary>
        /// The dateTime string is echoed to the server and must be the exact text that
        /// VerifyLicense later checks the signature against.
        /// </summary>
        public static string RequestLicense(string dateTime)
        {
            var requestLicenseJson = JsonConvert.SerializeObject(new
            {
                DeviceId = App.DeviceId,
                Software = App.ApplicationBase.AssemblyInformation.InformationStringTitleVersion,
                DateTime = dateTime,
            });

            dynamic jObject = JObject.Parse(HttpJsonPostRequest("requestlicense.php", requestLicenseJson, Timeout));
            return jObject.LicenseKey;
        }

        public static AvailableActions RequestAvailableActions()
        {
            var requestActionsJson = JsonConvert.SerializeObject(new
            {
                DeviceId = App.DeviceId,
            });

            return JsonConvert.DeserializeObject<AvailableActions>(HttpJsonPostRequest("requestavailableactions.php", requestActionsJson, Timeout));
        }

        public static System.Collections.Generic.List<VariablesFile> RequestAvailableVariablesFiles()
        {
            return JsonConvert.DeserializeObject<System.Collections.Generic.List<VariablesFile>>(HttpGetRequest("requestavailablevariablesfiles.php", Timeout));
        }

        /// <summary>
        /// The action goes out as its ToString() text, and Content is serialised as its runtime
        /// type; the result is the reply's Success flag.
        /// </summary>
        public static bool DoAction(Action action, string target, object content)
        {
            var doActionJson = JsonConvert.SerializeObject(new
            {
                DeviceId = App.DeviceId,
                Action = action.ToString(),
                Target = target,
                Content = content,
            });

            dynamic jObject = JObject.Parse(HttpJsonPostRequest("doaction.php", doActionJson, Timeout));
            return jObject.Success;
        }
    }
}
