// Stand-in for the obfuscator's runtime that the built SyreFen carries. The real runtime and its
// hidden-string table are not part of this repository and are not rebuilt: initialization does
// nothing, and the string getter returns the id's digits, decoding nothing. A caller that compares
// with a hidden string therefore finds no match. The per-class hooks do nothing.

using System.Runtime.CompilerServices;

internal static class JGHHLPOEPGKIEHFGGBENOCLKFFPKDCCLNLGO
{
    internal static class DGKPAOFAHGPANBKCELJHMGDBPFIKHLIACGPJ
    {
        /// <summary>
        /// Runtime initialization; nothing to set up here.
        /// </summary>
        internal static void BGFDDGBFGNPHPAOAOOAPAABMPBCPOONJFMAP()
        {
        }
    }
}

internal static class GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN
{
    internal static class KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ
    {
        /// <summary>
        /// The hidden string with the given id. The table is not available, so the id itself is
        /// returned as text, e.g. "18364".
        /// </summary>
        internal static string IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(int id)
        {
            return id.ToString();
        }
    }
}

namespace SyreFen.Views
{
    internal partial class KMIGBPLGJHAPFFOJNECCKPKDAFKMDJFCFDOH
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(object instance)
        {
        }
    }

    internal partial class SplashWindow
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(object instance)
        {
        }
    }
}

namespace NetCoreClient.Notifications
{
    internal partial class NotifierManager
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(object instance)
        {
        }
    }
}

namespace NetCoreClient.Web
{
    internal partial class ActiveFtpWebClient
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(object instance)
        {
        }
    }
}

namespace Ralbevel.Commandline
{
    internal partial class CommandLineParser
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void VerifyRuntime(object instance)
        {
        }
    }
}
