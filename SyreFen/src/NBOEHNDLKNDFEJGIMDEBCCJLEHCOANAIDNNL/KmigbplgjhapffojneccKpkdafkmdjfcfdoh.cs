using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace NBOEHNDLKNDFEJGIMDEBCCJLEHCOANAIDNNL
{
    internal partial class KMIGBPLGJHAPFFOJNECCKPKDAFKMDJFCFDOH : Window
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public KMIGBPLGJHAPFFOJNECCKPKDAFKMDJFCFDOH(string c)
        {
            Match e = default(Match);
            // The runtime is started first, before the window sets itself up.
            InitializeRuntime();
            this.AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL((object)this);
            // IsEnabled always returns true, so the match always runs.
            if (IsEnabled())
            {
                // Regex.Match throws ArgumentNullException when c is null, so a null input fails
                // here, before any number is read.
                e = (Match)MatchPattern(c, GetString(18364));
                if (IsSuccess(e))
                {
                    // If the pattern has no group 1, the indexer returns an unmatched group whose
                    // Value is empty, and int.Parse then throws FormatException.
                    ParseNumber(GetValue(GetGroup(GetGroups(e), 1)));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeRuntime()
        {
            JGHHLPOEPGKIEHFGGBENOCLKFFPKDCCLNLGO.DGKPAOFAHGPANBKCELJHMGDBPFIKHLIACGPJ.BGFDDGBFGNPHPAOAOOAPAABMPBCPOONJFMAP();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetString(int c)
        {
            return GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object MatchPattern(object c, object e)
        {
            return Regex.Match((string)c, (string)e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsSuccess(object c)
        {
            // A Match can be passed here because Match derives from Group.
            return ((Group)c).Success;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetGroups(object c)
        {
            return ((Match)c).Groups;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetGroup(object c, int e)
        {
            return ((GroupCollection)c)[e];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetValue(object c)
        {
            // A Group can be passed here because Group derives from Capture.
            return ((Capture)c).Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ParseNumber(object c)
        {
            // Digits outside the Int32 range throw OverflowException, which leaves the
            // constructor.
            return int.Parse((string)c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsEnabled()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsDisabled()
        {
            return false;
        }
    }
}
