/*
 * Times one HTTP GET to a fixed address: the wait for response headers is printed to the console
 * as latency, then the body read yields a speed shown through Utility.ShowMessage. Errors in
 * either step only print their message.
 */
using System.Diagnostics;

namespace Wpf.Ui.Gallery.Views.Pages;

using System;
using System.Net.Http;
using System.Threading.Tasks;




public class InternetSpeedTester
{
    public static async Task TestSpeedAsync()
    {
        string url = "http://pos-vendor.example";
        using (HttpClient client = new HttpClient())
        {
            try
            {
                // Measure latency
                Stopwatch latencyWatch = new Stopwatch();
                latencyWatch.Start();
                // ResponseHeadersRead returns once headers arrive, so the body transfer is timed
                // separately below rather than counted as latency.
                HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                latencyWatch.Stop();
                Console.WriteLine($"Latency: {latencyWatch.ElapsedMilliseconds} ms");

                // Measure download speed
                Stopwatch downloadWatch = new Stopwatch();
                downloadWatch.Start();
                byte[] data = await response.Content.ReadAsByteArrayAsync();
                downloadWatch.Stop();
                double seconds = downloadWatch.Elapsed.TotalSeconds;
                double bytes = data.Length;
                // Bytes times eight gives bits, over seconds times a million; e.g. 2,500,000 bytes
                // in 2 s gives 20,000,000 / 2,000,000 = 10 Mbps.
                double speedMbps = (bytes * 8) / (seconds * 1000000); // Mbps calculation
              
               Utility.ShowMessage($"Downloaded: {bytes} bytes. Time: {seconds:F2} sec. Speed: {speedMbps:F2} Mbps ");
               

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error testing connection: " + ex.Message);
            }
        }
    }
}
