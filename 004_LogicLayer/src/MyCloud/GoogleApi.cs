/*
 * Sends an image search as a GET query string to a fixed endpoint and returns the raw response
 * body as text, through one shared instance created on first use.
 */
using System;
using System.Net;
using System.IO;

namespace LogicLayer.MyCloud
{
    public class GoogleApi
    {
        private static GoogleApi _Instance;
        public static GoogleApi Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new GoogleApi();
                }
                return _Instance;
            }
        }


        private string URL = "http://ajax.googleapis.com/ajax/services/search/images";
        
        private GoogleApi() { }
        
        public string SearchImage(int start, int count, string key)
        {
            // The parameters go in without encoding, so key must already be URL-escaped. For start
            // 8 and count 4, the query holds start=8&rsz=4.
            string param = "?filter=0&safemode=active&start="+start+"&rsz="+count+"&v=1.0&q="+key;
            return GetHTML(URL, param, null, "GET");
        }
        
        private string GetHTML(string urlToRead, string param, WebProxy proxy, string requestMethod)
        {
            var urlAddress = urlToRead + param;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urlAddress);
            // The timeout is in milliseconds, so the call waits up to 5 seconds. A null proxy
            // means the system default proxy.
            request.Timeout = 5000;
            request.KeepAlive = false;
            if (proxy == null)
            {
                request.Proxy = System.Net.WebRequest.DefaultWebProxy;
            }
            else
            {
                request.Proxy = proxy;
            }
            request.Method = requestMethod;
            // GetResponse throws WebException on a timeout or an error status. Otherwise the whole
            // body is read before the reader closes.
            StreamReader reader = new StreamReader(request.GetResponse().GetResponseStream());
            String str = reader.ReadToEnd();
            reader.Close();
            return str;

        }

    }
}
