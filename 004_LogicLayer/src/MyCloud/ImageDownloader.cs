/*
 * Downloads a URL into a temporary file by running wget, then returns an open stream on that file
 * along with its length. The temp folder is under the working directory and is created when
 * needed. A failed download deletes its file and throws WebException. The caller owns the stream
 * and must dispose it, and the file stays on disk.
 */
using System;

namespace LogicLayer.MyCloud
{
    public class ImageDownloader
    {
        public static readonly string DefaultDownloadPath = "mycloudtemp/";
        private static ImageDownloader _instance;
        private System.Random Rand;
        public static ImageDownloader Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ImageDownloader();
                }
                return _instance;
            }
        }

        private ImageDownloader()
        {
            Rand = new Random();
        }

        public System.IO.Stream GetImageDownloadStream(string url, out long length)
        {
            if (!System.IO.Directory.Exists(DefaultDownloadPath))
            {
                System.IO.Directory.CreateDirectory(DefaultDownloadPath);
            }
            // Names run from tmp0 to tmp999, since Next excludes its upper bound.
            string destination = DefaultDownloadPath + "tmp" + Rand.Next(0, 1000);
            // The -- ends wget's options, so a URL that begins with a dash is read as an address.
            System.Diagnostics.Process downloadProcess = new System.Diagnostics.Process()
            {
                StartInfo = new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = "wget",
                    Arguments = "-O \""+destination+"\" -- "+QuoteUrl(url),
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            };
            
            downloadProcess.Start();
            downloadProcess.WaitForExit();
            // Only exit code 0 counts as success, and the code is read before Dispose.
            bool downloaded = downloadProcess.ExitCode == 0;
            downloadProcess.Dispose();
            if (!downloaded)
            {
                System.IO.File.Delete(destination);
                throw new System.Net.WebException("Could not download " + url);
            }

            System.IO.FileStream fs = new System.IO.FileStream(destination, System.IO.FileMode.Open);
            length = fs.Length;
            return fs;
        }

        private static string QuoteUrl(string url)
        {
            // A null URL becomes empty. Double quotes and backslashes are percent-escaped so the
            // URL cannot end the quoting early, so a"b becomes "a%22b".
            string value = (url ?? string.Empty).Replace("\"", "%22").Replace("\\", "%5C");
            return "\"" + value + "\"";
        }
    }
}
