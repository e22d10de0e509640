/*
 * Searches images for a keyword by running curl as a child process against an HTTP endpoint,
 * parsing its JSON reply with Newtonsoft.Json, and mapping up to 40 entries of its "result" array
 * into CloudImageInfo objects, each with a nested thumbnail object. One lazily created instance
 * serves all callers. Errors inside the request are written to the console and yield an empty
 * list.
 */
using ComponentLayer;
using System;
using System.Collections.Generic;
namespace LogicLayer
{
    public class QwantApi
    {
        static QwantApi _Instance;
        public static QwantApi Instance
        {
            get
            {
                // Created on first access; the private constructor keeps other code from making
                // more instances.
                if (_Instance == null)
                    _Instance = new QwantApi();
                return _Instance;
            }
        }
        private QwantApi() { }

       public List<MyCloud.CloudImageInfo> SearchImages(string keyword)
        {
            // Keywords of zero or one character skip the request entirely.
            if (keyword.Length > 1)
            {
                try
                {
               
                    var amount = 40;
                    var url = "http://imagesearch.example/mycloud/?q=" + Uri.EscapeDataString(keyword)+"&count="+amount;
                    var pInfo = new System.Diagnostics.ProcessStartInfo();
                    pInfo.FileName = "curl";
                    pInfo.Arguments = "--header \"X-VER: Linux\" --header \"X-UID: APP_ID_PLACEHOLDER\" " + url;
                    pInfo.UseShellExecute = false;
                    pInfo.RedirectStandardOutput = true;
                    pInfo.CreateNoWindow = true;
                    var proc = new System.Diagnostics.Process();
                    proc.StartInfo = pInfo;
                    proc.Start();
                    // Output is read to the end before WaitForExit, so a full output pipe cannot
                    // leave the child waiting on this process.
                    var result = proc.StandardOutput.ReadToEnd();
                    proc.WaitForExit();
                    proc.Dispose();
                    dynamic json = Newtonsoft.Json.Linq.JObject.Parse(result);

                    var results = new List<MyCloud.CloudImageInfo>();
                    // Stops at the smaller of amount and the array length: 25 results give 25
                    // items, 60 give 40.
                    for (int i=0;i<amount && i<(int)json["result"].Count;i++)
                    {
                        string title = json["result"][i].title;
                        string fullUrl = json["result"][i].media; 
                        string height = json["result"][i].height;
                        string width = json["result"][i].width;

                        string thumbUrl = json["result"][i].thumbnail;
                        string thumbHeight = json["result"][i].thumb_height;
                        string thumbWidth = json["result"][i].thumb_width;
                        results.Add(new MyCloud.CloudImageInfo { Title = title, Url = fullUrl, Height = height, Width = width, Thumbnail =new MyCloud.CloudImageInfo { Width= thumbWidth, Height= thumbHeight, Url= "https:"+thumbUrl} });
                    }
                    return results;
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); Console.WriteLine(ex.StackTrace); }
            }
            return new List<MyCloud.CloudImageInfo>();
        }

    }
}
