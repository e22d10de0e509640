/*
 * Exercises the cloud image search from the search call to the element placed on the page. Each
 * test gets its own ImageSearchServer, serving the images folder beside the test binaries, and the
 * constructor copies its address into the global Settings. Dispose stops that server again. Tests
 * call the search directly through EinsApi and MyCloudSearchFacade, or raise program events with
 * Program.Raise and read what the window prints. Shown catches that output by redirecting standard
 * output around an action. Image builds download URLs from the server's search address, so it is
 * only usable after the constructor has run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using ComponentLayer;
using LogicLayer;
using LogicLayer.Data;
using LogicLayer.MyCloud;
using SearchServer;
using TELVAREN.IntelliSpace.Qt;
using Xunit;

namespace IntelliSpace.Tests
{
    /// <summary>
    /// The image search against its stand-in server, started here on 127.0.0.1.
    /// </summary>
    public class CloudSearchTests : IDisposable
    {
        readonly ImageSearchServer Server;

        public CloudSearchTests()
        {
            // Program.Join runs before the server starts, as in the other test classes.
            // SearchAddress is written into the shared Settings on every construction, so the last
            // test's change to it does not carry over to the next test here.
            Program.Join();
            Server = new ImageSearchServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "images"), 8098);
            Server.Start();
            Settings.Instance.SearchAddress = Server.SearchAddress;
        }

        public void Dispose()
        {
            // The port is fixed, so the server must stop after each test for the next constructor
            // to start one on the same port.
            Server.Stop();
        }

        [Fact]
        public void ASearchFindsImagesAndAPickedImageIsPutOnThePage()
        {
            var found = EinsApi.Instance.SearchImages("sun");
            Assert.Equal(6, found.Count);
            Assert.Equal("The sun at noon", found[0].Title);
            Assert.Equal(new[] { "120", "90", "60", "45" }, new[] { found[0].Width, found[0].Height, found[0].Thumbnail.Width, found[0].Thumbnail.Height });
            Assert.Empty(EinsApi.Instance.SearchImages("zebra"));
            Assert.Empty(EinsApi.Instance.SearchImages("s"));

            Program.Raise("CloudImagePickedCB", found[2].Url);
            var watch = Stopwatch.StartNew();
            ImageAdapter img = null;
            // The picked image reaches the page asynchronously, so the page is polled every 50 ms
            // for at most 5 s rather than checked once.
            while (img == null && watch.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(50);
                img = Program.Page.Children.OfType<ImageAdapter>().FirstOrDefault();
            }
            Assert.NotNull(img);
            // The placed element's width and height are compared as doubles, against the picked
            // result found[2].
            Assert.Equal(new[] { 90.0, 120 }, new[] { img.Width, img.Height });

            // An image that cannot be downloaded is not put on the page.
            Assert.Throws<System.Net.WebException>(() => { long length; ImageDownloader.Instance.GetImageDownloadStream(Image("none.png"), out length); });
            // Shown waits up to 5 s for the load message. That gives the failed download time to
            // finish before the page is counted again, and only the image placed above may remain.
            Shown("cloud image loaded", () => Program.Raise("CloudImagePickedCB", Image("none.png")));
            Assert.Single(Program.Page.Children.OfType<ImageAdapter>());
        }

        /// <summary>
        /// These libc calls let Shown swap file descriptor 1, which limits the helper to platforms
        /// that have libc.
        /// </summary>
        [DllImport("libc")] static extern int dup(int fd);
        [DllImport("libc")] static extern int dup2(int fd, int fd2);

        /// <summary>
        /// What the window shows (its qtui: lines on standard output) while the action runs, and
        /// until the text waited for shows or 5 s have passed.
        /// </summary>
        static string Shown(string waitFor, Action action)
        {
            // FileMode.Create empties the file on each call, so only the output of this action is
            // read. FileShare.ReadWrite lets the loop below open it while this writer still holds
            // it.
            string path = Path.Combine(TestProject.Folder0, "shown.txt");
            Directory.CreateDirectory(TestProject.Folder0);
            string shown = "";
            using (var file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                // The copy of descriptor 1 is the only way to give the process its real standard
                // output back afterwards.
                int saved = dup(1);
                // From here, anything written to descriptor 1, native code included, goes to the
                // file.
                dup2((int)file.SafeFileHandle.DangerousGetHandle(), 1);
                try
                {
                    action();
                    var watch = Stopwatch.StartNew();
                    // The whole file is read again every 50 ms. The loop ends when the text
                    // appears or after 5 s, and then returns whatever was read, which may be
                    // empty.
                    while (!shown.Contains(waitFor) && watch.ElapsedMilliseconds < 5000)
                    {
                        Thread.Sleep(50);
                        using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                            shown = reader.ReadToEnd();
                    }
                }
                finally
                {
                    // This runs even if the action throws, so a failing test never leaves standard
                    // output pointed at the file.
                    dup2(saved, 1);
                }
            }
            return shown;
        }

        /// <summary>
        /// Swaps the search path for an image path, e.g. ".../search/getResults" becomes
        /// ".../images/moon.png" for "moon.png".
        /// </summary>
        string Image(string name) { return Server.SearchAddress.Replace("search/getResults", "images/" + name); }

        [Fact]
        public void ASearchWithOneResultListsIt()
        {
            string moon = Image("moon.png");
            // The single result's URL appears twice, joined by ';', and two empty fields follow.
            Assert.Contains("qtui: cloud images: " + moon + ";" + moon + " |  | \n", Shown("cloud images", () => Program.Raise("CloudSearchRequestedCB", "moon")));
        }

        [Fact]
        public void TheCloudWidgetOpensTheDialogOnADoubleTapAndSearchesADroppedText()
        {
            // The cloud widget is placed at 1000,400, so both taps at 1040,440 fall on it.
            QtInterface.Instance.WidgetMovedCB((int)WidgetType.Cloud, (int)PointerType.Move, 1000, 400);
            Program.Button(ButtonType.RectangleShape);
            Program.Drag(500, 100, 600, 200);
            var rect = Program.Page[0];
            Program.Button(ButtonType.Cursor);
            // Two taps at the same point make the double tap, and the dialog opens with no text.
            Assert.Contains("qtui: cloud dialog: \n", Shown("cloud dialog", () => { Program.Tap(1040, 440); Program.Tap(1040, 440); }));

            ITextElement text = new FactoryAdapter().NewText();
            text.Text = "moon";
            text.Transform.DoTranslate(300, 300);
            ProjectAdapter.Instance.Add(text);
            // A drawing pass measures the text.
            text.Invalidate();
            // The wait gives the drawing pass time to run, so the text has a size before the tap
            // at 305,305 has to hit it.
            Thread.Sleep(60);
            string shown = Shown("cloud images", () => { Program.Tap(305, 305); Program.Drag(305, 305, 1040, 440); });
            Assert.Contains("qtui: cloud dialog: moon\n", shown);
            Assert.Contains(Image("moon.png"), shown);
            // Either outcome is accepted: the dropped text may be marked deleted or taken off the
            // page.
            Assert.True(text.MarkedDeleted || !Program.Page.Children.Contains(text));
            // The drop ends the drag, with nothing selected: the next drag moves only its own element.
            Assert.Null(LayerFacade.Instance.Selection.SelectedElement);
            Program.Drag(550, 150, 570, 250);
            // The rectangle was drawn from 500,100. The drag 550,150→570,250 moves it by 20,100 to
            // 520/200, which shows the text dropped earlier is not moved along with it.
            Assert.Equal("520/200", rect.Transform.Translation.ToString());
        }

        [Fact]
        public void TheSearchIsHandedOutInSlices()
        {
            var facade = new MyCloudSearchFacade("sun");
            // Six results in slices of four: 4, then the 2 left, then an empty list.
            Assert.Equal(4, facade.Next(4).Count);
            Assert.Equal(2, facade.Next(4).Count);
            Assert.Empty(facade.Next(4));
            // Setting Keyword starts the slices again, even for the same keyword. Next() with no
            // count then hands out all six here.
            facade.Keyword = "sun";
            Assert.Equal(6, facade.Next().Count);
            Assert.Empty(facade.Next());
            facade.Keyword = "moon";
            Assert.Equal("The moon at night", facade.Next().Single().Title);
            // ParseImages takes the URL from the raw "unescapedUrl" field text, with the hyphens
            // in it kept as they are.
            Assert.Equal("http://my-host.example/a-b.png", GoogleApiParser.ParseImages("\"unescapedUrl\":\"http://my-host.example/a-b.png\"").Single().Url);
        }

        [Fact]
        public void AReplyThatIsNoSearchResultGivesNoImages()
        {
            // Pointing the search at an image file makes the reply something other than a search
            // result, and the search returns an empty list rather than throwing.
            Settings.Instance.SearchAddress = Server.SearchAddress.Replace("search/getResults", "images/sun.png");
            Assert.Empty(EinsApi.Instance.SearchImages("sun"));
        }
    }
}
