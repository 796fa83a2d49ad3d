// Stand-in for the client of the maker's older registration system. Like RegSys4 (see there), it
// reaches no server: its notice addresses are the ones the REGSYS_*_NOTIFIER variables name.

namespace Ralbevel.Registration.RegSys
{
    public class RegSys
    {
        public enum NotifierType
        {
            SERVICE,
            UPGRADE,
            PLUGIN
        }

        private static readonly RegSys instance = new RegSys();

        public static RegSys Instance
        {
            get { return instance; }
        }

        public string ServiceNotifierUrl
        {
            get { return RegSys4.RegSys4.Instance.GetServiceNotifier(); }
        }

        public string UpgradeNotifierUrl
        {
            get { return RegSys4.RegSys4.Instance.GetUpgradeNotifier(); }
        }

        public string PluginNotifierUrl
        {
            get { return RegSys4.RegSys4.Instance.GetPluginNotifier(); }
        }
    }
}
