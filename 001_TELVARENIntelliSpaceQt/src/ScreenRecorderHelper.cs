/*
 * Records the whole screen to an MP4 file by running avconv, and stops the recording by
 * interrupting that process. The single instance is created lazily, and on creation it subscribes
 * Stop to the Qt interface's exit event, so a running recording is stopped when the application
 * exits. Start asks for a target file and records whether avconv was launched. Stop acts only
 * after a successful Start, and afterwards opens the folder holding the video.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace TELVAREN.IntelliSpace.Qt
{
    public class ScreenRecorderHelper
    {
        private static ScreenRecorderHelper _Instance;
        public static ScreenRecorderHelper Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ScreenRecorderHelper();
                    QtInterface.Instance.Exiting += (a, b) =>
                    {
                        _Instance.Stop();
                    };
                }
                return _Instance;
            }
        }

        string LastVideoFile;
        bool HasStarted;

        private ScreenRecorderHelper()
        {
        }

        private static string QuoteArgument(string value)
        {
            // Wraps a value in double quotes and puts a backslash before each inner quote, so a
            // path with spaces stays one argument. Example: a"b becomes "a\"b". Null becomes "".
            return "\"" + (value ?? "").Replace("\"", "\\\"") + "\"";
        }

        public bool Start()
        {
            try
            {
                // The flag is cleared first, so after a cancelled or failed start Stop does
                // nothing.
                HasStarted = false;

                int width = Gdk.Screen.Default.Width;
                int height = Gdk.Screen.Default.Height;

                // A null or empty path means no file was chosen, and the Qt interface's record
                // button is then toggled.
                string file = FileHelper.SaveFileDialog("*.mp4");

                if (!String.IsNullOrEmpty(file))
                {
                    if (File.Exists(file)) File.Delete(file);

                    Process process = new Process();
                    ProcessStartInfo info = new ProcessStartInfo();
                    info.FileName = "avconv";
                    // Example: on a 1920x1080 screen the arguments are -f x11grab -s 1920x1080 -r
                    // 30 -i :0.0 "file", which captures display :0.0 at 30 frames per second.
                    info.Arguments = "-f x11grab -s " + width + "x" + height + " -r 30 -i :0.0 " + QuoteArgument(file);
                    info.UseShellExecute = true;
                    info.RedirectStandardOutput = false;
                    info.CreateNoWindow = true;
                    process.StartInfo = info;
                    LastVideoFile = file;
                    process.Start();
                    HasStarted = true;
                    return true;
                }
                else
                {
                    QtInterface.Instance.ToggleRecordBtn();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
                // Any failure, such as avconv not being found, shows this message, and Start
                // returns false.
                QtInterface.Instance.ShowMessageBox("Could not start the screen recorder. Try `sudo apt-get install libav-tools`.", false);
            }
            return false;
        }

        public void Stop()
        {
            // The flag is cleared before the work, so a second call, such as the one on exit, does
            // nothing.
            if (!HasStarted) return;
            HasStarted = false;
            try
            {
                Process stop = new Process();
                ProcessStartInfo stopInfo = new ProcessStartInfo();
                stopInfo.FileName = "killall";
                // killall sends SIGINT to every avconv process, letting it end the recording, and
                // -w makes killall wait until those processes are gone. The killall process itself
                // is not waited on here.
                stopInfo.Arguments = "-INT -w avconv";
                stopInfo.UseShellExecute = false;
                stopInfo.RedirectStandardOutput = false;
                stopInfo.CreateNoWindow = true;
                stop.StartInfo = stopInfo;
                stop.Start();

                Process open = new Process();
                ProcessStartInfo openInfo = new ProcessStartInfo();
                openInfo.FileName = "gnome-open";
                // Opens the directory of the last chosen video file.
                openInfo.Arguments = QuoteArgument(Path.GetDirectoryName(LastVideoFile));
                openInfo.UseShellExecute = false;
                openInfo.RedirectStandardOutput = false;
                openInfo.CreateNoWindow = true;
                open.StartInfo = openInfo;
                open.Start();
            }
            catch (Exception e)
            {
                Console.WriteLine("Probably you have to execute: sudo apt-get install libgnome*", false);
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
            }
        }
    }
}
