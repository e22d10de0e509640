using System.IO;
using System.Net;
using System.Text;

namespace TELVAREN.Tools
{
    public static class WebHelper
    {
        /// <summary>
        /// Posts postData as a form to url (a GET when postData is null) and returns the reply text.
        /// A null proxy uses the system default.
        /// </summary>
        public static string getHTML(string url, string postData, WebProxy proxy)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            if (proxy != null)
            {
                request.Proxy = proxy;
            }
            if (postData != null)
            {
                byte[] body = Encoding.UTF8.GetBytes(postData);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
