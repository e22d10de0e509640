/*
 * Tests device access against files built by the test itself. DeviceExplorer lists cameras from a
 * video4linux-style folder under TestProject.Folder0. The EyeSIGHT singleton plays, takes a
 * snapshot, pauses, stops and plays again. KeyboardHelper reads its command from a kbd file in the
 * working directory.
 */
using System;
using System.IO;
using System.Linq;
using LogicLayer.Data;
using TELVAREN.IntelliSpace.Qt;
using TELVAREN.VideoDev;
using Xunit;

namespace IntelliSpace.Tests
{
    public class DeviceTests
    {
        static string Devices()
        {
            string dir = Path.Combine(TestProject.Folder0, "video4linux");
            // The "other" folder has no number and no name file. The two device folders are made
            // in reverse order, so the listing has to sort them itself.
            foreach (var d in new[] { "video2", "video0", "other" }) Directory.CreateDirectory(Path.Combine(dir, d));
            File.WriteAllText(Path.Combine(dir, "video2", "name"), "USB Camera\n");
            File.WriteAllText(Path.Combine(dir, "video0", "name"), "Solvenex EyeSIGHT\n");
            return dir;
        }

        [Fact]
        public void TheVideoDevicesAreListedFromTheKernelsFolder()
        {
            var devices = new DeviceExplorer { DeviceFolder = Devices() }.EnumerateAllDevices();
            // The ID comes from the folder's number and the path from /dev plus the folder name.
            // The newline at the end of the name is dropped, "other" is left out, and the list is
            // in ID order.
            Assert.Equal(new[] { "0 Solvenex EyeSIGHT /dev/video0", "2 USB Camera /dev/video2" },
                devices.Select(d => d.ID + " " + d.Name + " " + d.Path).ToArray());
            // A folder that does not exist gives an empty list rather than an exception.
            Assert.Empty(new DeviceExplorer { DeviceFolder = "/nonexistent" }.EnumerateAllDevices());
        }

        [Fact]
        public void TheCameraGivesASnapshotOfTheSizeAsked()
        {
            Program.Join();
            Settings.Instance.VideoDeviceFolder = Devices();
            EyeSIGHT.Instance.Play(320, 240);
            try
            {
                var picture = EyeSIGHT.Instance.MakeSnapshot();
                Assert.Equal(new[] { 320, 240 }, new[] { picture.Width, picture.Height });
                // The camera delivers its picture upside down: the page's red mark is at the top
                // left, on the brown desk.
                var rgb = new byte[picture.Rowstride * picture.Height];
                System.Runtime.InteropServices.Marshal.Copy(picture.Pixels, rgb, 0, rgb.Length);
                // Row 50, column 100, at 3 bytes per pixel, taken from the start of that row by
                // Rowstride.
                int at = 50 * picture.Rowstride + 100 * 3;
                Assert.InRange(rgb[at], 180, 255);
                Assert.InRange(rgb[at + 1], 0, 90);
                Assert.InRange(rgb[4], 60, 120);

                // Paused, then closed, the camera opens again.
                EyeSIGHT.Instance.Pause();
                EyeSIGHT.Instance.Stop();
                // The wait gives the closed device time to be released before Play opens it again.
                System.Threading.Thread.Sleep(500);
                EyeSIGHT.Instance.Play(320, 240);
                Assert.True(EyeSIGHT.Instance.IsPlaying);
            }
            finally
            {
                // Stopping here means a failed assertion never leaves the camera running for other
                // tests.
                EyeSIGHT.Instance.Stop();
            }
        }

        [Fact]
        public void TheKeyboardToStartIsReadFromKbd()
        {
            File.WriteAllText("kbd", "true --visible\n");
            try
            {
                // KeyboardCMD is cleared first, so the command can only come from the file. It is
                // read without its newline.
                KeyboardHelper.KeyboardCMD = null;
                KeyboardHelper.ExecuteKeyBoard();
                Assert.Equal("true --visible", KeyboardHelper.KeyboardCMD);
            }
            finally
            {
                File.Delete("kbd");
            }
        }
    }
}
