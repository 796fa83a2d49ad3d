// Stand-in for the client of the maker's licence server (registration system, version 4). The
// real client asks the licence server; this one reaches no server and always refuses: no named
// licence is available, no licence condition holds and every licence key is refused. What the
// server would tell comes from what environment variables name:
//   REGSYS_SERVICE_NOTIFIER, REGSYS_UPGRADE_NOTIFIER, REGSYS_PLUGIN_NOTIFIER: the file or URL of
//     the service, upgrade and plugin notice page; unset means no notice.
//   REGSYS_LICENSE_INFO: the file or URL of the licence catalogue XML; unset or unreadable throws
//     RegSys4Exception.

using System;
using System.Net;
using System.Text;

namespace Ralbevel.Registration.RegSys4
{
    public class RegSys4
    {
        public enum NotifierType
        {
            SERVICE,
            UPGRADE,
            PLUGIN
        }

        private static readonly RegSys4 instance = new RegSys4();

        public static RegSys4 Instance
        {
            get { return instance; }
        }

        public string GetServiceNotifier()
        {
            return GetNotifier("REGSYS_SERVICE_NOTIFIER");
        }

        public string GetUpgradeNotifier()
        {
            return GetNotifier("REGSYS_UPGRADE_NOTIFIER");
        }

        public string GetPluginNotifier()
        {
            return GetNotifier("REGSYS_PLUGIN_NOTIFIER");
        }

        /// <summary>
        /// The catalogue of licences and apps the customer can buy, as XML.
        /// </summary>
        public string GetAvailableLicenseInfoXML()
        {
            string location = Environment.GetEnvironmentVariable("REGSYS_LICENSE_INFO");
            if (string.IsNullOrEmpty(location))
                throw new RegSys4Exception("No licence catalogue is available.");
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    return client.DownloadString(location);
                }
            }
            catch (WebException ex)
            {
                throw new RegSys4Exception(ex.Message, ex);
            }
        }

        public bool IsNamedLicenseAvailable(string name)
        {
            return false;
        }

        /// <summary>
        /// How many more runs of the feature the licences allow.
        /// </summary>
        public int GetFeatureRunsAvailable(string feature)
        {
            return 0;
        }

        /// <summary>
        /// Registers the licence key; false when it is refused.
        /// </summary>
        public bool RegisterLicenseKey(string key)
        {
            return false;
        }

        /// <summary>
        /// Whether the licences the condition lists are all available.
        /// </summary>
        public bool EvaluateCondition(string condition)
        {
            return false;
        }

        private static string GetNotifier(string variable)
        {
            return Environment.GetEnvironmentVariable(variable) ?? "";
        }
    }

    public class RegSys4Exception : Exception
    {
        public RegSys4Exception(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
