/*
 * Pages through image search results for a keyword. The first Next after a keyword is set fetches
 * all results in one call and buffers them. Each later call hands out the following slice and
 * advances a cursor, and setting Keyword drops the buffer and restarts at zero. The constructor
 * also removes the download folder with all of its content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using LogicLayer.MyCloud;

namespace LogicLayer
{
    public class MyCloudSearchFacade
    {
        /// <summary>
        /// Index of the next buffered result to hand out.
        /// </summary>
        private int Start;
        private List<CloudImageInfo> Buffer;

        private string _Keyword;
        public string Keyword
        {
            get
            {
                return _Keyword;
            }
            set
            {
                _Keyword = value;
                Buffer = null;
                Start = 0;
            }
        }

        private int DefaultSize = 9;

        public MyCloudSearchFacade(string keyword)
        {
            Keyword = keyword;
            try
            {
                if (System.IO.Directory.Exists(ImageDownloader.DefaultDownloadPath))
                {
                    System.IO.Directory.Delete(ImageDownloader.DefaultDownloadPath, true);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
            }
        }

        public List<CloudImageInfo> Search()
        {
            return Search(DefaultSize);
        }

        /// <summary>
        /// Does not restart the search; it continues from the cursor, like Next.
        /// </summary>
        public List<CloudImageInfo> Search(int size)
        {
            return Next(size);
        }

        /// <summary>
        /// A size of zero or less gives null. Short or empty lists mark the end: with 20 results
        /// and size 9, calls return 9, 9, 2 and then empty lists.
        /// </summary>
        public List<CloudImageInfo> Next(int size)
        {
            if (size <= 0)
            {
                return null;
            }
            if (Buffer == null)
            {
                Buffer = Search(Keyword);
            }
            List<CloudImageInfo> result = new List<CloudImageInfo>();
            for (int i = 0; i < size; i++ )
            {
                if (Start < Buffer.Count)
                {
                    result.Add(Buffer[Start]);
                    Start++;
                }
            }
            return result;
        }

        public List<CloudImageInfo> Next()
        {
            return Next(DefaultSize);
        }

        /// <summary>
        /// Check if a file exists on the server
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        bool RemoteFileExists(string url)
        {
            // A failed request of any kind counts as missing, and so does any status other than
            // 200.
            try
            {
                // Create a request for the URL. 
                var request = WebRequest.Create(url) as HttpWebRequest;
                // We want to check the headers rather than actually downloading the content
                // so we specify head
                request.Method = "HEAD";
                // Get the response.
                var response = request.GetResponse() as HttpWebResponse;
                return response.StatusCode == HttpStatusCode.OK;
            }
            catch
            {
                return false;
            }
        }

        private List<CloudImageInfo> Search(String text)
        {
            try
            {
                return EinsApi.Instance.SearchImages(text);
            }
            catch (System.Net.WebException e)
            {
                // Network failures become an ApplicationException with a message meant for the
                // user; other errors give no results.
                throw new ApplicationException("Network problem occured! Please check your internet connection.");
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
            }
            return new List<CloudImageInfo>();
        }
    }
}
