using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using LogicLayer;
using LogicLayer.Data;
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
            Program.Join();
            Server = new ImageSearchServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "images"), 8098);
            Server.Start();
            Settings.Instance.SearchAddress = Server.SearchAddress;
        }

        public void Dispose()
        {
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
            while (img == null && watch.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(50);
                img = Program.Page.Children.OfType<ImageAdapter>().FirstOrDefault();
            }
            Assert.NotNull(img);
            Assert.Equal(new[] { 90.0, 120 }, new[] { img.Width, img.Height });
        }

        [Fact]
        public void TheSearchIsHandedOutInSlices()
        {
            var facade = new MyCloudSearchFacade("sun");
            Assert.Equal(4, facade.Next(4).Count);
            Assert.Equal(2, facade.Next(4).Count);
            Assert.Empty(facade.Next(4));
            facade.Keyword = "sun";
            Assert.Equal(6, facade.Next().Count);
            Assert.Empty(facade.Next());
            facade.Keyword = "moon";
            Assert.Equal("The moon at night", facade.Next().Single().Title);
        }

        [Fact]
        public void AReplyThatIsNoSearchResultGivesNoImages()
        {
            Settings.Instance.SearchAddress = Server.SearchAddress.Replace("search/getResults", "images/sun.png");
            Assert.Empty(EinsApi.Instance.SearchImages("sun"));
        }
    }
}
