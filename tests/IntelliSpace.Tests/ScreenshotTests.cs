/*
 * Tests the screenshot buttons through the joined program. A button press arms a screenshot tool
 * and an outline is dragged with it; the resulting ImageAdapter appears on the page once the GLib
 * loop has run. Outlined checks the image's position, size and data, and that the outline is gone
 * and the pen is restored. The full-screen and cancel tests check the image's scale and the pen's
 * state after cancelling.
 */
using System;
using System.Diagnostics;
using System.Linq;
using ComponentLayer;
using ComponentLayer.Elements.Interface;
using LogicLayer.Data;
using TELVAREN.IntelliSpace.Qt;
using Xunit;

namespace IntelliSpace.Tests
{
    /// <summary>
    /// Screenshots as ButtonClickedManager starts them; the capture after the outline is drawn runs
    /// on the GLib loop, which the test lets run.
    /// </summary>
    public class ScreenshotTests
    {
        /// <summary>
        /// Selects the pen first, so each test begins from the pen whose settings the asserts
        /// expect back.
        /// </summary>
        public ScreenshotTests()
        {
            Program.Join();
            Program.Button(ButtonType.Pen);
        }

        static ImageAdapter WaitForImage()
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 3000)
            {
                // Runs one pending GLib event without blocking so the queued capture can finish;
                // it checks after each event for up to 3 seconds and returns null on timeout.
                GLib.MainContext.Iteration(false);
                var img = Program.Page.Children.OfType<ImageAdapter>().FirstOrDefault();
                if (img != null) return img;
            }
            return null;
        }

        static void Outlined(ButtonType kind, double[] outline, double x, double y, double w, double h)
        {
            Program.Button(kind);
            // The screenshot tool draws its outline in its own colour, not in the pen's.
            Assert.Equal("255,255,0,0", Settings.Instance.Stroke.ToString());
            Program.Drag(outline);
            var img = WaitForImage();
            Assert.NotNull(img);
            // The image sits 20 units right of and below the outline's box; precision 0 compares
            // rounded values.
            Assert.Equal(x + 20, img.Transform.OffsetX, 0);
            Assert.Equal(y + 20, img.Transform.OffsetY, 0);
            Assert.Equal(w, img.Width, 0);
            Assert.Equal(h, img.Height, 0);
            Assert.NotNull(img.Data);
            // The outline is gone and the pen is as it was.
            Assert.Single(Program.Page.Children, e => !e.MarkedDeleted);
            Assert.Equal("255,10,10,10 4", Settings.Instance.Stroke + " " + Settings.Instance.StrokeThickness);
        }

        [Fact]
        public void AFreehandScreenshotTakesTheRegionInsideTheLoop()
        {
            var loop = Enumerable.Range(0, 37).SelectMany(a => new[] { 200 + 100 * Math.Cos(a * Math.PI / 18), 200 + 80 * Math.Sin(a * Math.PI / 18) }).ToArray();
            // The loop's own box, from its smallest point to its largest plus the pen's width.
            Outlined(ButtonType.FreehandScreenshot, loop, 100, 120, 203, 163);
        }

        [Fact]
        public void ARectangleScreenshot()
        {
            // The press at (300,100) and release at (400,180) give a 100 by 80 box.
            Outlined(ButtonType.RectangleScreenshot, new double[] { 300, 100, 350, 150, 400, 180 }, 300, 100, 100, 80);
        }

        /// <summary>
        /// The press (600,300) is the centre and the release (660,340) gives half-sizes of 60 and
        /// 40, so the box starts at (540,260) and is 120 by 80.
        /// </summary>
        [Fact]
        public void AnEllipseScreenshot()
        {
            // The ellipse tool's press point is the centre.
            Outlined(ButtonType.EllipseScreenshot, new double[] { 600, 300, 640, 330, 660, 340 }, 540, 260, 120, 80);
        }

        [Fact]
        public void AFullScreenshotIsTheScreenAtEightyPercent()
        {
            // A full screenshot needs no outline; the image appears right after the button press.
            Program.Button(ButtonType.FullScreenshot);
            var img = Program.Page.Children.OfType<ImageAdapter>().Single();
            // The image keeps the full screen size of 1280 by 800 but is scaled by 0.8 on the page
            // and offset 20 units like the outlined images.
            Assert.Equal(new[] { 1280.0, 800 }, new[] { img.Width, img.Height });
            Assert.Equal(0.8, img.Transform.ScaleX, 9);
            Assert.Equal("20/20", img.Transform.Translation.ToString());
        }

        [Fact]
        public void CancellingAScreenshotRestoresThePen()
        {
            Program.Button(ButtonType.FreehandScreenshot);
            // Cancels before any outline is drawn.
            Program.Button(ButtonType.CancelScreenshot);
            Assert.Equal("255,10,10,10 4", Settings.Instance.Stroke + " " + Settings.Instance.StrokeThickness);
            Program.Drag(100, 100, 200, 200);
            var stroke = Program.Page.Children.OfType<IStrokeElement>().Single();
            Assert.Equal("255,10,10,10", stroke.Stroke.ToString());
            // A stroke drawn after cancelling is an ordinary tracked pen stroke in the pen's
            // colour.
            Assert.True(stroke.IsTracked);
        }
    }
}
