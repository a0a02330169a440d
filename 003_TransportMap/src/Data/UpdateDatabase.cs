/*
 * Fetches the map database file and its version number over HTTP from an update server. Both
 * requests add an id parameter to one base address. The download also adds a seed from GetSeed
 * and, in debug mode, a debug flag. GetRemoteDatabaseVersion returns the body parsed as an int.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace TransportMap.Data
{
    public static class UpdateDatabase
    {
        /// <summary>
        /// The server address comes from TRANSPORTMAP_UPDATE_URL when it is set, so runs and tests can
        /// point it at this machine.
        /// </summary>
        static readonly string VERSION_CHECK_URL = (Environment.GetEnvironmentVariable("TRANSPORTMAP_UPDATE_URL") ?? "https://transportmap.example/api/tr_update.php") + "?id={0}";
        /// <summary>
        /// In the format strings, {0} is the app id and {1} the seed. GetRemoteDatabaseVersion
        /// passes an empty second argument, which its format string ignores.
        /// </summary>
        static readonly string UPDATE_URL = VERSION_CHECK_URL + "&seed={1}";
        static readonly string UPDATE_URL_DEBUG = UPDATE_URL + "&debug=1";

        /// <summary>
        /// Download a new version of the map from the server
        /// </summary>
        public static async Task<bool> DownloadNewDatabaseFileAsync(string destinationFile, int appid, bool debug = false)
        {
            var seed = GetSeed();
            HttpResponseMessage response = await myHttpClient.GetAsync(new Uri(string.Format(debug ? UPDATE_URL_DEBUG : UPDATE_URL,appid,seed)));
            bool success = false;

            // A response is checked at most twice. A Content-Length of zero waits 500 ms and
            // requests again with the same seed. An unknown (null) length counts as success.
            for (int i = 0; i < 2; i++)
            {
                if (!response.IsSuccessStatusCode) {
                    
                    Console.WriteLine(
                        $"DownloadNewDatabaseFileAsync Exception: attempt : {i}. StatusCode: {response.StatusCode}");
                }
                else if (response.Content.Headers.ContentLength == 0)
                {
                    Console.WriteLine($"DownloadNewDatabaseFileAsync Exception: attempt : {i}. response.Content.Headers.ContentLength = 0");
                    await Task.Delay(500).ContinueWith(async p => {
                             response = await myHttpClient.GetAsync(new Uri(string.Format(debug ? UPDATE_URL_DEBUG : UPDATE_URL, appid, seed)));
                     }).Unwrap();

                }
                else
                {
                    success = true;
                    break;
                }
            }

            if (success)
            { 
                try
                {
                    // An exception while reading, seeking or writing is logged and the method
                    // returns false, even if File.Create has already made the destination file.
                    using (var downloadStream = await response.Content.ReadAsStreamAsync())
                    {
                        downloadStream.Seek(0, SeekOrigin.Begin);

                        using (var fileStream = File.Create(destinationFile))
                        {
                            downloadStream.CopyTo(fileStream);
                        }
                    }
                    return true;
                }
                catch (Exception ex)
                {

                    Console.WriteLine($"DownloadNewDatabaseFileAsync Exception: {ex}");
                }
            }
            return false;
        }

        public static string GetSeed()
        {
            var checksum = "";
            var millisecondSinceEpoch = DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString();
            // Scans the millisecond timestamp from its last digit backwards and keeps the even
            // digits, up to ten of them. A timestamp ending in ...4812 contributes 2, 8 and 4 in
            // that order. The character codes of '0' to '9' have the same parity as the digits, so
            // the % 2 test works on chars.
            for (var i = millisecondSinceEpoch.Length - 1; i >= 0; i--)
            {
                var currentDigit = millisecondSinceEpoch[i];
                if ((currentDigit % 2) == 0)
                {
                    checksum += currentDigit;
                    if (checksum.Length == 10)
                    {
                        break;
                    }
                }
            }
            return Crypt.Encode(checksum);
        }

        public static async Task<int> GetRemoteDatabaseVersion(int appid)
        {
            using (HttpResponseMessage response = await myHttpClient.GetAsync(new Uri(string.Format(VERSION_CHECK_URL,appid,""))))
            {
                if(response.IsSuccessStatusCode)
                {
                    int version = -1;
                    try
                    {
                        // A body that is not an integer returns 0, because TryParse sets its out
                        // value to 0 on failure. The method returns -1 only for a failed status or
                        // an exception while reading.
                        int.TryParse(await response.Content.ReadAsStringAsync(), out version);
                    }
                    catch
                    {
                        return -1;
                    }
                    return version;
                }
                return -1; // Failed to download file
            }
        }

        static HttpClient myHttpClient
        {       
            // Each access builds a new client that buffers at most 100,000,000 bytes and does not
            // follow redirects, so a redirect status counts as unsuccessful.
            get
            {
                // Very big buffer because we receive a file
                var client = new HttpClient(
                
                    new HttpClientHandler
                    {
                        AllowAutoRedirect = false
                    })
                { MaxResponseContentBufferSize = 100000000 };

                return client;
            }
        }
    }
}
