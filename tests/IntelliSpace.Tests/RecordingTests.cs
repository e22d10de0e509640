using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using TELVAREN.IntelliSpace.Qt;
using Xunit;

namespace IntelliSpace.Tests
{
    /// <summary>
    /// Screen recording through ScreenRecorderHelper, with the stand-ins of stubs/bin first on the
    /// PATH as stubs/start.sh puts them; it grabs X display :0 (the test command's virtual display).
    /// </summary>
    public class RecordingTests
    {
        [Fact]
        public void ARecordingIsAVideoOfTheDisplay()
        {
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "bin"));
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
            string[] args = new string[0];
            Assert.True(Gdk.Global.InitCheck(ref args));
            string file = Path.Combine(TestProject.Folder0, "rec.mp4");
            Directory.CreateDirectory(TestProject.Folder0);
            // The save dialog is answered as the window answers it, while the program waits in it.
            GLib.Idle.Add(() => { Program.Raise("FilenamePickedCB", file); return false; });

            Assert.True(ScreenRecorderHelper.Instance.Start());
            Thread.Sleep(1500);
            ScreenRecorderHelper.Instance.Stop();
            // avconv writes the video's index when it has stopped: until then ffprobe finds no stream.
            var watch = Stopwatch.StartNew();
            string streams;
            do
            {
                Thread.Sleep(200);
                var probe = Process.Start(new ProcessStartInfo("ffprobe", "-v error -show_entries stream=codec_type -of csv=p=0 \"" + file + "\"")
                    { UseShellExecute = false, RedirectStandardOutput = true });
                streams = probe.StandardOutput.ReadToEnd().Trim();
            } while (streams != "video" && watch.ElapsedMilliseconds < 10000);
            Assert.Equal("video", streams);
        }
    }
}
