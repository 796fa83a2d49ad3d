/*
 * Checks that ActiveFtpWebClient turns FTP addresses into active-mode requests and leaves HTTP
 * addresses as HTTP requests, reaching its protected GetWebRequest through a small subclass.
 */
using System;
using System.Net;
using NetCoreClient.Web;
using Xunit;

namespace PhotoMizer3.Tests
{
    public class ActiveFtpWebClientTests
    {
        private class Client : ActiveFtpWebClient
        {
            public WebRequest RequestFor(string address)
            {
                return GetWebRequest(new Uri(address));
            }
        }

        [Fact]
        public void GetWebRequest_FtpIsActiveModeAndHttpStaysHttp()
        {
            var client = new Client();

            var ftp = Assert.IsType<FtpWebRequest>(client.RequestFor("ftp://example.invalid/file.txt"));
            // UsePassive false means active mode, where the server opens the data connection back
            // to the client.
            Assert.False(ftp.UsePassive);
            Assert.IsType<HttpWebRequest>(client.RequestFor("http://example.invalid/file.txt"));
        }
    }
}
