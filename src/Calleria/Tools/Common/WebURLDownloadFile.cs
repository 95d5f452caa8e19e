/*
 * Checks that a URL answers an HTTP request and, if it does, starts an asynchronous download of it
 * to a file path; otherwise it throws. The constructor does all of this. It calls weburl.Exists
 * with a connection limit of 500 and a 50000 ms timeout, then attaches progress and completion
 * handlers to a new WebClient and returns while the download continues.
 */
using System;
using System.ComponentModel;
using System.Net;

namespace Calleria.Tools.Common
{
    class WebURLDownloadFile
    {
        public string getURLOnly(string downloadFileURL)
        {
            string urlOnly = "";


            string[] urlParts = downloadFileURL.Split('/');

            for (int i = 0; i < urlParts.Length - 1; i++)
            {
                if (urlOnly.Trim().Length > 0)
                {
                    urlOnly = urlOnly + "/";
                }
                urlOnly = urlOnly + urlParts[i];
            }
            return urlOnly;
        }

        public WebURLDownloadFile(string downloadFileURL, string saveLocationWithFileName)
        {
            string DownloadWebUrl = getURLOnly(downloadFileURL);

            if (weburl.Exists(downloadFileURL, 500, 50000))
            {
                WebClient client = new WebClient();
                client.DownloadProgressChanged += this.client_DownloadProgressChanged;
                client.DownloadFileCompleted += this.client_DownloadFileCompleted;

                client.DownloadFileAsync(new Uri(downloadFileURL), saveLocationWithFileName);
            }
            else
            {
                throw new Exception("Invalid URL " + downloadFileURL);
            }
        }
        /// <summary>
        /// Turns the byte counts into a whole percentage. For example, 512 of 2048 bytes gives 25.
        /// </summary>
        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            double bytesIn = double.Parse(e.BytesReceived.ToString());
            double totalBytes = double.Parse(e.TotalBytesToReceive.ToString());
            double percentage = bytesIn / totalBytes * 100;
            int DownloadFilePercentComplete = int.Parse(Math.Truncate(percentage).ToString());
        }
        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
        }
    }

    public static class weburl
    {
        /// <summary>
        /// Returns false only on a WebException, which GetResponse raises for failed connections,
        /// timeouts and error status codes. Other exceptions, such as a malformed URL rejected by
        /// WebRequest.Create, reach the caller. A RequestTimeOut of 0 means no timeout.
        /// </summary>
        public static bool Exists(string url, int connectionLimit, int RequestTimeOut)
        {
            bool exists = true;

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.KeepAlive = false;
                request.ProtocolVersion = HttpVersion.Version10;
                request.ServicePoint.ConnectionLimit = connectionLimit;
                request.Headers.Add("UserAgent", "Pentia; MSI");
                request.Timeout = RequestTimeOut.Equals(0) ? System.Threading.Timeout.Infinite : RequestTimeOut;
                request.ReadWriteTimeout = RequestTimeOut.Equals(0) ? System.Threading.Timeout.Infinite : RequestTimeOut;
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                response.Close();
            }
            catch (WebException)
            {
                exists = false;
            }
            return exists;
        }
    }
}
