/*
 * Searches a remote image service for a keyword by running the curl tool as a child process, which
 * posts a JSON body to the address held in Settings. The JSON reply becomes a list of
 * CloudImageInfo items, each with a nested thumbnail. One lazily created instance serves all
 * callers. Errors are logged to the console and give an empty list.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace LogicLayer
{
    public class EinsApi
    {
        private static EinsApi _Instance;
        public static EinsApi Instance
        {
            get 
            {
                if (_Instance == null) 
                {
                    _Instance = new EinsApi();
                }
                return _Instance; 
            }
        }

        /// <summary>
        /// Private, so the only way to get an object is through Instance.
        /// </summary>
        private EinsApi()
        {
            
            
        }
        public List<MyCloud.CloudImageInfo> SearchImages(string keyword) 
        {
            
            // Keywords of zero or one character skip the request and fall through to the empty
            // list at the end.
            if (keyword.Length > 1) 
            {
                // Goes into the request body as the quoted string "40" in the count field.
                int count = 40;
                try 
                {
                    string url = Data.Settings.Instance.SearchAddress;
                    string response;

                    System.Diagnostics.Process p = new System.Diagnostics.Process();
                    // The keyword is percent-escaped before it is placed in the JSON, so "red car"
                    // is sent as "red%20car".
                    p.StartInfo = new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = "curl",
                        Arguments = "--header \"Content-Type: application/json\" --header \"X-VER: Linux\" --header \"X-UID: InstaMind\" " + url + " -d '{\"searchTerm\": \"" + Uri.EscapeDataString(keyword) + "\",\"app\" :\"InstaMind\",\"appID\" : \"12\",\"count\":\"" + count + "\"}'",
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        CreateNoWindow = true
                    };

                    p.Start();
                    // All output is read before waiting, so the child cannot stall on a full
                    // output pipe.
                    response = p.StandardOutput.ReadToEnd(); 
                    p.WaitForExit();
                    p.Dispose();
                    Console.WriteLine("eins seach resp:" + response);
                    // If the reply is not JSON or lacks the expected fields, an exception is
                    // thrown and handled by the catch below.
                    dynamic resp = JObject.Parse(response);

                    List<MyCloud.CloudImageInfo> lstCloudImageInfo = new List<MyCloud.CloudImageInfo>();

                    for (int i = 0; i < resp.result.Count; i++)
                    {
                        string title = (string)(resp.result[i].title);
                        string contentUrl = (string)resp.result[i].contentUrl;
                        // Values are cast to string, so a numeric height of 480 becomes "480".
                        string height = (string)resp.result[i].height;
                        string width = (string)resp.result[i].width;

                        string thumbnail_width = (string)resp.result[i].thumbnail.width;
                        string thumbnail_height = (string)resp.result[i].thumbnail.height;
                        string thumbnail_url = (string)resp.result[i].thumbnail.thumbnailUrl;

                        
                        // The thumbnail reuses CloudImageInfo, with only Width, Height and Url
                        // set.
                        lstCloudImageInfo.Add(new MyCloud.CloudImageInfo() { Title=title, Url=contentUrl, Height=height, Width=width,Thumbnail= new MyCloud.CloudImageInfo(){ Width = thumbnail_width, Height= thumbnail_height, Url = thumbnail_url } });
                        
                    }

                    

                    return lstCloudImageInfo;
                }
                catch (Exception exp) 
                {
                    Console.WriteLine(exp.Message);
                    Console.WriteLine(exp.StackTrace);
                }
            }

            return new List<MyCloud.CloudImageInfo>();
                
        }
    }
}
