/*
 * Makes WebClient use active-mode FTP by turning off passive mode on every FTP request it builds,
 * while still allowing HTTP addresses.
 */
using System.Net;
using System.Runtime.CompilerServices;

namespace NetCoreClient.Web
{
	internal partial class ActiveFtpWebClient : WebClient
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override WebRequest GetWebRequest(System.Uri address)
		{
			try
			{
				// The base request type depends on the URI scheme, so this cast succeeds only for
				// ftp addresses.
				FtpWebRequest ftpWebRequest = (FtpWebRequest)CreateBaseRequest(address);
				SetUsePassive(ftpWebRequest, false);
				return ftpWebRequest;
			}
			catch
			{
				// Builds a second request, since the first one is discarded. Schemes that are
				// neither FTP nor HTTP fail this cast too, and the exception leaves the method.
				return (HttpWebRequest)CreateBaseRequest(address);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ActiveFtpWebClient()
		{
			InitializeRuntime();
			AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal object CreateBaseRequest(object address)
		{
			return base.GetWebRequest((System.Uri)address);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetUsePassive(object request, bool usePassive)
		{
			((FtpWebRequest)request).UsePassive = usePassive;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeRuntime()
		{
			JGHHLPOEPGKIEHFGGBENOCLKFFPKDCCLNLGO.DGKPAOFAHGPANBKCELJHMGDBPFIKHLIACGPJ.BGFDDGBFGNPHPAOAOOAPAABMPBCPOONJFMAP();
		}
	}
}
