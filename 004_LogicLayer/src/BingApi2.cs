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
            // Empty or one-character keywords yield null. A null keyword throws here, outside the
            // try.
            if (keyword.Length > 1)
            {
                try
                {
                    string AccountKey = "YOUR_ACCOUNT_KEY";
                    // Escaping keeps spaces and apostrophes in the keyword inside the quoted Query
                    // value.
                    string www = "https://api.datamarket.azure.com/Bing/Search/v1/Image?Query=%27" + Uri.EscapeDataString(keyword) + "%27&Adult=%27Strict%27&ImageFilters=%27Size%3AMedium%27";
                    Process p1 = new Process();
                    p1.StartInfo = new ProcessStartInfo()
                    {
                        FileName = "curl",
                        Arguments = "--user " + AccountKey + ":" + AccountKey + " " + www,
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        CreateNoWindow = true,
                    };
                    p1.Start();
                    
                    // Blocks until curl closes its output. Only stdout is read, so a failed curl
                    // call returns whatever it printed, possibly empty, rather than null.
                    string output = p1.StandardOutput.ReadToEnd();
                    p1.WaitForExit();
                    p1.Dispose();
                    return output;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);
                }
            }
                        
            return null;
        }
    }
}
