/*
 * Fetches image search results by running the external curl program against a web search endpoint
 * and returning its raw standard output as a string. One lazily created instance is reached
 * through Instance, and SearchImages blocks until curl exits.
 */
using System;
using System.Diagnostics;

namespace LogicLayer
{
    public class BingApi2
    {
        private static BingApi2 _Instance = null;
        public static BingApi2 Instance
        {
            get 
            {
                // Created on first access; later reads return the same object.
                if (_Instance == null)
                {
                    _Instance = new BingApi2();
                }
                return _Instance; 
            }
        }

        private BingApi2()
        {

        }
        public string SearchImages(string keyword)
        {
            // Keywords of zero or one character skip the request and return null; a null keyword
            // throws here, outside the try.
            if (keyword.Length > 1)
            {
                try
                {
                    string accountKey = "YOUR_ACCOUNT_KEY";
                    // The keyword is percent-escaped so spaces or quotes cannot break the quoted
                    // Query value.
                    string url = "https://api.datamarket.azure.com/Bing/Search/v1/Image?Query=%27" + Uri.EscapeDataString(keyword) + "%27&Adult=%27Strict%27&ImageFilters=%27Size%3AMedium%27";
                    Process curl = new Process();
                    curl.StartInfo = new ProcessStartInfo()
                    {
                        FileName = "curl",
                        Arguments = "--user " + accountKey + ":" + accountKey + " " + url,
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        CreateNoWindow = true,
                    };
                    curl.Start();
                    
                    // Reading all output before waiting keeps a full pipe buffer from stalling
                    // curl before it exits.
                    string output = curl.StandardOutput.ReadToEnd();
                    curl.WaitForExit();
                    curl.Dispose();
                    return output;
                }
                catch (Exception ex)
                {
                    // Failures, such as curl not starting, are written to the console and fall
                    // through to the null return.
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);
                }
            }
                        
            return null;
        }
    }
}
