/*
 * A WPF window whose constructor runs a runtime setup step, passes the new window to a helper,
 * then matches the given text against a pattern fetched by numeric id and parses the first capture
 * group as an int. Each static wrapper makes one cast and one framework call, so values travel
 * between the constructor's steps as object and rely on those casts matching the real types.
 */
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace SyreFen.Views
{
    internal partial class KMIGBPLGJHAPFFOJNECCKPKDAFKMDJFCFDOH : Window
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public KMIGBPLGJHAPFFOJNECCKPKDAFKMDJFCFDOH(string text)
        {
            InitializeRuntime();
            AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(this);
            // IsEnabled always returns true, so the matching branch always runs.
            if (IsEnabled())
            {
                // Regex.Match throws ArgumentNullException when text is null, so a null input fails
                // here, before any number is read.
                Match match = (Match)MatchPattern(text, GetString(18364));
                // Match derives from Group, so the cast inside IsSuccess accepts it; a failed
                // match skips parsing.
                if (IsSuccess(match))
                {
                    ParseNumber(GetValue(GetGroup(GetGroups(match), 1)));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeRuntime()
        {
            JGHHLPOEPGKIEHFGGBENOCLKFFPKDCCLNLGO.DGKPAOFAHGPANBKCELJHMGDBPFIKHLIACGPJ.BGFDDGBFGNPHPAOAOOAPAABMPBCPOONJFMAP();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetString(int id)
        {
            return GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object MatchPattern(object input, object pattern)
        {
            return Regex.Match((string)input, (string)pattern);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsSuccess(object group)
        {
            return ((Group)group).Success;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetGroups(object match)
        {
            return ((Match)match).Groups;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetGroup(object groups, int index)
        {
            // An index beyond the pattern's groups returns a group whose Success is false instead
            // of throwing.
            return ((GroupCollection)groups)[index];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetValue(object capture)
        {
            return ((Capture)capture).Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ParseNumber(object text)
        {
            // int.Parse throws FormatException for non-numeric text and OverflowException for
            // values outside the Int32 range, and either exception leaves the constructor.
            return int.Parse((string)text);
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
