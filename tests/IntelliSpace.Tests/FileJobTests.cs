/*
 * Tests the project file jobs through the running program: adding, switching and deleting pages,
 * saving and opening projects, exporting pages as pictures and Office files, opening media, timed
 * backups, and the desktop and browser modes. TwoPages sets up each test's project by opening a
 * saved file with one empty page, so counts start from a known state. All files go to the Dir
 * folder under TestProject.Folder0, which the constructor creates after Program.Join.
 */
using System.IO;
using System.Linq;
using System.Threading;
using ComponentLayer;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using DocumentFormat.OpenXml.Packaging;
using LogicLayer;
using LogicLayer.Data.Persistence;
using TELVAREN.IntelliSpace.Qt;
using Xunit;

namespace IntelliSpace.Tests
{
    public class FileJobTests
    {
        static readonly string Dir = Path.Combine(TestProject.Folder0, "files");

        public FileJobTests()
        {
            Program.Join();
            Directory.CreateDirectory(Dir);
        }

        /// <summary>
        /// The folder of pages of the project now open in the program.
        /// </summary>
        static IElementPageFolder Folder { get { return ProjectAdapter.Instance.Folder; } }

        /// <summary>
        /// A new folder of two pages: a rectangle on the first, a stroke on the second.
        /// </summary>
        static void TwoPages()
        {
            // Opening a saved group with one empty page replaces whatever project the program held
            // before.
            ProjectAdapter.Instance.OpenFile(Write("empty.cnp", new ElementGroup { Children = { new ElementPage() } }));
            Program.Button(ButtonType.RectangleShape);
            Program.Drag(100, 100, 200, 200);
            Program.Button(ButtonType.AddPage);
            Program.Button(ButtonType.Pen);
            // AddPage makes the new page current, so the stroke lands on the second page and that
            // page stays current.
            Program.Drag(300, 300, 400, 350);
        }

        static string Write(string name, CanvasElement content)
        {
            string path = Path.Combine(Dir, name);
            // Written through XmlPersistence, the same format ProjectAdapter.OpenFile reads back.
            XmlPersistence.Serialize(path, content);
            return path;
        }

        [Fact]
        public void PagesAreAddedSwitchedAndDeletedOnlyWhenConfirmed()
        {
            TwoPages();
            Assert.Equal(2, Folder.Count);
            Assert.Same(Folder[1], Program.Page);
            Assert.IsAssignableFrom<IStrokeElement>(Program.Page[0]);
            Program.Raise("PageSelectedCB", 0);
            Assert.Same(Folder[0], Program.Page);
            Assert.IsAssignableFrom<IPolygonElement>(Program.Page[0]);
            Program.Button(ButtonType.RemovePage);
            // Closing the dialog with the answer 2 leaves both pages in place.
            Program.Raise("DialogClosedCB", 2, 2, 0, 0);
            Assert.Equal(2, Folder.Count);
            Program.Button(ButtonType.RemovePage);
            // The answer 1 removes the current first page, and the stroke page becomes current.
            Program.Raise("DialogClosedCB", 2, 1, 0, 0);
            Assert.Equal(1, Folder.Count);
            Assert.IsAssignableFrom<IStrokeElement>(Program.Page[0]);
        }

        [Fact]
        public void ASavedProjectOpensWithItsPagesDrawable()
        {
            TwoPages();
            // The second page is current here, so it is the one given the orange fill.
            Program.Page.Fill = EColor.Orange;
            // A name of another extension is saved under the project extension in its place.
            ProjectAdapter.Instance.Save(Path.Combine(Dir, "board.txt"));
            string path = Path.Combine(Dir, "board.cnp");
            Assert.Equal(path, ProjectAdapter.Instance.Path);
            // Drawing two pages again replaces the project in memory, so what is checked next can
            // only come from the file.
            TwoPages();
            ProjectAdapter.Instance.OpenFile(path);
            Assert.Equal(2, Folder.Count);
            var pages = Folder.Children.Cast<IElementPage>().ToList();
            // Loaded elements come back as the program's adapter types, which is what makes them
            // drawable.
            Assert.IsType<ShapeAdapter>(pages[0][0]);
            Assert.IsType<StrokeAdapter>(pages[1][0]);
            Assert.Equal(100, pages[0][0].Transform.OffsetX);
            Assert.Equal(EColor.Orange.ToString(), pages[1].Fill.ToString());

            // A save that cannot be written is not taken for one.
            Assert.ThrowsAny<System.Exception>(() => ProjectAdapter.Instance.Save(Path.Combine(Dir, "missing", "board.cnp")));
        }

        [Fact]
        public void PagesAreSavedAsImagesAndOfficeFilesWithAPicturePerPage()
        {
            TwoPages();
            string dir = Path.Combine(Dir, "pages");
            // Pages are written as Page1, Page2 and so on, numbered from 1.
            SaveAsHelper.SaveAllPages(dir, "png", Folder);
            Assert.Equal(new[] { "Page1.png", "Page2.png" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(f => f).ToArray());

            string doc = Path.Combine(Dir, "b.docx"), ppt = Path.Combine(Dir, "b.pptx"), xls = Path.Combine(Dir, "b.xlsx");
            // Each export draws every page at 1280×800 through SaveAsHelper.
            new OpenXML().ExportToDoc(Folder, new SaveAsHelper(), 1280, 800, doc);
            new OpenXML().ExportToPPT(Folder, new SaveAsHelper(), 1280, 800, ppt);
            new OpenXML().ExportToXLS(Folder, new SaveAsHelper(), 1280, 800, xls);
            using (var d = WordprocessingDocument.Open(doc, false))
            {
                Assert.Equal(2, d.MainDocumentPart.ImageParts.Count());
                Assert.Equal(2, d.MainDocumentPart.Document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.Drawing>().Count());
            }
            using (var p = PresentationDocument.Open(ppt, false))
            {
                var slides = p.PresentationPart.SlideParts.ToList();
                Assert.Equal(2, slides.Count);
                Assert.All(slides, s => Assert.Single(s.ImageParts));
            }
            using (var x = SpreadsheetDocument.Open(xls, false))
            {
                var sheets = x.WorkbookPart.WorksheetParts.ToList();
                Assert.Equal(2, sheets.Count);
                Assert.All(sheets, s => Assert.Single(s.DrawingsPart.ImageParts));
            }
            // The picture of the first page shows its rectangle.
            using (var p = PresentationDocument.Open(ppt, false))
            using (var img = p.PresentationPart.SlideParts.First().ImageParts.First().GetStream())
            {
                var bytes = new MemoryStream();
                img.CopyTo(bytes);
                // More than 1000 bytes rules out an empty picture for the first page.
                Assert.True(bytes.Length > 1000);
            }
        }

        [Fact]
        public void OpeningAnImageOrAVideoPutsItOnThePage()
        {
            string image = Path.Combine(Dir, "photo.png");
            File.Copy(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "res", "play.png"), image, true);
            ProjectAdapter.Instance.OpenFile(image);
            var img = Program.Page.Children.OfType<ImageAdapter>().Last();
            Assert.Equal(new[] { 64.0, 64 }, new[] { img.Width, img.Height });
            // The file opened stays, though its folder's name holds "tmp".
            Assert.True(File.Exists(image));
            // clip.mp4 is never written. Opening it still adds a video element that holds the
            // path.
            ProjectAdapter.Instance.OpenFile(Path.Combine(Dir, "clip.mp4"));
            Assert.Equal(Path.Combine(Dir, "clip.mp4"), Program.Page.Children.OfType<IVideoElement>().Last().VideoFile);
            int count = Program.Page.Count;
            // An unsupported file returns null and adds nothing to the page.
            Assert.Null(ProjectAdapter.Instance.OpenFile(Path.Combine(Dir, "notes.txt")));
            Assert.Equal(count, Program.Page.Count);
        }

        [Fact]
        public void BackupsRunWhileStartedAndStopWhenStopped()
        {
            TwoPages();
            // An interval of 50 ms gives several backups within the 300 ms the timer runs.
            BackupManager.Instance.Interval = 50;
            File.Delete(Project.BackupPath);
            BackupManager.Instance.StartBackups(ProjectAdapter.Instance);
            Thread.Sleep(300);
            BackupManager.Instance.StopBackups();
            // A backup being written as the timer stops is let finish.
            Thread.Sleep(100);
            var saved = (ElementGroup)XmlPersistence.Deserialize(Project.BackupPath);
            // The backup holds both pages of the project.
            Assert.Equal(2, saved.Count);
            File.Delete(Project.BackupPath);
            // After this wait no new backup appears, which shows the timer really stopped.
            Thread.Sleep(200);
            Assert.False(File.Exists(Project.BackupPath));
        }

        [Fact]
        public void DesktopAndBrowserUseATransparentPageAndComeBack()
        {
            TwoPages();
            var page = Program.Page;
            // The desktop mode puts in a new page whose fill has alpha 0.
            Program.Button(ButtonType.ToDesktop);
            Assert.NotSame(page, Program.Page);
            Assert.Equal(0, Program.Page.Fill.A);
            QtInterface.Instance.ColorChangedCB(255, 0, 0, 255);
            Program.Button(ButtonType.ToCanvas);
            Assert.Same(page, Program.Page);
            // After the colour change on the desktop, coming back to the canvas restores the old
            // page, and the stroke setting reads 255,10,10,10.
            Assert.Equal("255,10,10,10", LogicLayer.Data.Settings.Instance.Stroke.ToString());
            Program.Button(ButtonType.Browser);
            // The browser mode also uses a transparent page, and closing it restores the canvas
            // page.
            Assert.Equal(0, Program.Page.Fill.A);
            Program.Button(ButtonType.BrowserClosed);
            Assert.Same(page, Program.Page);
        }
    }
}
