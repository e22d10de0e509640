/*
 * Tests the logic layer against a TestProject. In some tests a layer chain built by Join takes
 * pointer input and selection changes, and the page's Undo and Redo are checked against the state
 * before and after each action. Other tests call the hit-test helpers, saving and opening, the
 * numbered default path and the menu entries directly. xUnit makes a new class instance for each
 * test, so P, Chain and Fill start fresh every time. Pause puts time between actions so that they
 * become separate undo steps, while actions close together undo as one step.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ComponentLayer;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using LogicLayer;
using LogicLayer.ActionLayer;
using LogicLayer.ActionLayer.Interface;
using LogicLayer.Data;
using LogicLayer.Elements;
using TELVAREN.Tools.Maths;
using Xunit;

namespace IntelliSpace.Tests
{
    public class LogicLayerTests
    {
        /// <summary>
        /// The project each test works on; it starts empty because every test gets its own
        /// instance.
        /// </summary>
        TestProject P = new TestProject();
        /// <summary>
        /// The outermost layer after Join; it stays null in tests that never call Join.
        /// </summary>
        ISelectionLayer Chain;
        /// <summary>
        /// A reference to the fill-bucket link kept so a test can enable it; it is also wrapped
        /// inside Chain.
        /// </summary>
        FillBucketLayer Fill;

        /// <summary>
        /// The selection, lasso, manipulation and fill layers with the project layer outside, as
        /// the program joins them, feeding the folder's history.
        /// </summary>
        void Join()
        {
            // Each layer wraps the one made before it, so the order of these lines sets the
            // nesting: direct selection is innermost and the project layer, the one the tests
            // call, is outermost.
            Chain = new DirectSelectionLayer(new SelectionLayerDecorationBase(), P);
            Chain = new LassoLayer(Chain, P, new Factory(), P);
            Chain = new ManipulationLayer(Chain, new Factory(), P);
            Chain = Fill = new FillBucketLayer(Chain, P);
            Chain = new ProjectLayer(Chain, P);
            // The folder takes its updates from the chain's ActionUpdate events through this
            // adapter, which is what gives the page the undo steps checked below.
            P.Folder.UpdateSource = new UpdateSource(Chain);
        }

        /// <summary>
        /// Sixty milliseconds is long enough that the next action becomes its own undo step instead
        /// of merging with the previous one.
        /// </summary>
        static void Pause() { Thread.Sleep(60); }

        /// <summary>
        /// Undoes the latest step on the current page and checks the state before it, then redoes
        /// that step and checks the state after it.
        /// </summary>
        void UndoRedo(System.Action check0, System.Action check1)
        {
            P.CurrentPage.Undo();
            check0();
            P.CurrentPage.Redo();
            check1();
        }

        [Fact]
        public void UndoAndRedoOfAddAndRemove()
        {
            Join();
            var s = P.NewStroke();
            Assert.Equal(1, P.CurrentPage.Count);
            // Redo restores the very same stroke instance, not a copy.
            UndoRedo(() => Assert.Equal(0, P.CurrentPage.Count), () => Assert.Same(s, P.CurrentPage[0]));
            // Without this pause, the delete would undo together with the add.
            Pause();
            P.Delete(s);
            Assert.Equal(0, P.CurrentPage.Count);
            UndoRedo(() => Assert.Same(s, P.CurrentPage[0]), () => Assert.Equal(0, P.CurrentPage.Count));
        }

        [Fact]
        public void UndoAndRedoOfAMove()
        {
            Join();
            var sq = P.Square(100, 100, 50);
            Pause();
            // The press at (110,110) is inside the square at (100,100) of side 50, so the chain
            // moves the square; press to release is (40,40), giving 140/140.
            Chain.PointerDown(0, new EVector(110, 110), null);
            Chain.PointerMove(0, new EVector(130, 140), null);
            Chain.PointerUp(0, new EVector(150, 150), null);
            Assert.Equal("140/140", sq.Transform.Translation.ToString());
            UndoRedo(() => Assert.Equal("100/100", sq.Transform.Translation.ToString()),
                () => Assert.Equal("140/140", sq.Transform.Translation.ToString()));
        }

        [Fact]
        public void UndoOfAFillAndAStrokeColourGoesBackToTheColourBefore()
        {
            Join();
            var sq = P.Square(0, 0, 50);
            // Red is set before the pause, so it is the colour the fill's undo must return to.
            sq.Fill = EColor.Red;
            Pause();
            Settings.Instance.Fill = new EColor(255, 0, 0, 255);
            Fill.IsEnabled = true;
            // With the bucket enabled, a press at (20,20), inside the 50-wide square at the
            // origin, paints it with Settings.Instance.Fill.
            Chain.PointerDown(0, new EVector(20, 20), null);
            Assert.Equal("255,0,0,255", sq.Fill.ToString());
            // 255,255,0,0 is the EColor.Red set above, so undo returns the previous fill rather
            // than some default.
            UndoRedo(() => Assert.Equal("255,255,0,0", sq.Fill.ToString()), () => Assert.Equal("255,0,0,255", sq.Fill.ToString()));

            Pause();
            sq.Stroke = EColor.Black;
            // Changing Settings.Instance.Stroke while sq is selected recolours sq and records an
            // undo step; clearing the selection afterwards keeps the new colour.
            Chain.SelectedElement = sq;
            Settings.Instance.Stroke = new EColor(255, 0, 200, 0);
            Chain.SelectedElement = null;
            Assert.Equal("255,0,200,0", sq.Stroke.ToString());
            // Undo returns to the black set before the selection.
            UndoRedo(() => Assert.Equal("255,0,0,0", sq.Stroke.ToString()), () => Assert.Equal("255,0,200,0", sq.Stroke.ToString()));
        }

        [Fact]
        public void UndoAndRedoOfAThicknessChange()
        {
            Join();
            var s = P.NewStroke();
            s.StrokeThickness = 3;
            Pause();
            // The same selection pattern as the stroke colour: the thickness setting applies to
            // the selected stroke.
            Chain.SelectedElement = s;
            Settings.Instance.StrokeThickness = 9;
            Chain.SelectedElement = null;
            UndoRedo(() => Assert.Equal(3, s.StrokeThickness), () => Assert.Equal(9, s.StrokeThickness));
        }

        [Fact]
        public void CommandsCloseInTimeUndoTogether()
        {
            Join();
            // Two adds with no pause between them form one undo step, so a single Undo empties the
            // page.
            P.NewStroke();
            P.NewStroke();
            P.CurrentPage.Undo();
            Assert.Equal(0, P.CurrentPage.Count);
        }

        [Fact]
        public void HitTestPicksTheTopElementOrNothing()
        {
            // b is added after a and covers (25,25) to (75,75), so it lies on top wherever the two
            // overlap.
            var a = P.Square(0, 0, 50);
            var b = P.Square(25, 25, 50);
            // (30,30) lies in both squares, and the later one, b, is returned.
            Assert.Same(b, HitTestHelper.HitTest(P.CurrentPage, new EVector(30, 30), false));
            Assert.Same(a, HitTestHelper.HitTest(P.CurrentPage, new EVector(10, 10), false));
            // The helper returns null on empty space, while the project's own HitTest falls back
            // to the page itself.
            Assert.Null(HitTestHelper.HitTest(P.CurrentPage, new EVector(200, 200), false));
            Assert.Same(P.CurrentPage, P.HitTest(new EVector(200, 200)));
            b.IsVisible = false;
            // With b hidden, the same point now falls through to a.
            Assert.Same(a, HitTestHelper.HitTest(P.CurrentPage, new EVector(30, 30), false));
        }

        [Fact]
        public void AClosedStrokeIsHitInsideOnlyWhenTakenAsFilled()
        {
            // No Join is needed, because hit testing uses no layer chain.
            var s = P.NewStroke();
            s.StrokeThickness = 2;
            // A closed 100 by 100 path whose last point repeats the first.
            foreach (var p in new[] { new EVector(0, 0), new EVector(100, 0), new EVector(100, 100), new EVector(0, 100), new EVector(0, 0) }) s.Add(p);
            // Taken as a line, the centre (50,50) is 50 units from every edge and misses; taken as
            // filled, the enclosed area counts.
            Assert.Null(HitTestHelper.HitTest(P.CurrentPage, new EVector(50, 50), false));
            Assert.Same(s, HitTestHelper.HitTest(P.CurrentPage, new EVector(50, 50), true));
        }

        [Fact]
        public void LassoIntersectionListsTheElementsItTouches()
        {
            var a = P.Square(0, 0, 20);
            P.Square(100, 100, 20);
            // The lasso points lie around the 20-wide square at the origin and far from the square
            // at (100,100), so only a is listed.
            var hits = HitTestHelper.IntersectsWith(P.CurrentPage, new List<EVector> { new EVector(-5, -5), new EVector(30, -5), new EVector(30, 30) });
            Assert.Equal(new ICanvasElement[] { a }, hits);
        }

        [Fact]
        public void AFolderOfTwoPagesRoundTrips()
        {
            // The square goes on the first page; NewPage makes the second page current, so the
            // stroke and the text go there.
            P.Square(5, 5, 10);
            P.NewPage();
            var s = P.NewStroke();
            s.Add(new EVector(1, 2));
            P.NewText().Text = "two";
            string path = Path.Combine(TestProject.Folder0, "round.cnp");
            P.Save(path);

            // A second project reads the file back; the checks cover each page's element order,
            // types and values, and that the first page is current after opening.
            var q = new TestProject();
            q.OpenFile(path);
            Assert.Equal(2, q.Folder.Count);
            var first = (IElementPage)q.Folder[0];
            var second = (IElementPage)q.Folder[1];
            Assert.Same(first, q.CurrentPage);
            Assert.IsType<ShapeElement>(first[0]);
            // Five is the translation Square gave the first square.
            Assert.Equal(5, first[0].Transform.OffsetX);
            Assert.Equal("1/2", ((StrokeElement)second[0]).Points[0].ToString());
            Assert.Equal("two", ((TextElement)second[1]).Text);
        }

        [Fact]
        public void PathTakesTheFirstFreeNumberedName()
        {
            Directory.CreateDirectory(TestProject.Folder0);
            // Deletes earlier numbered project files so that numbering starts from 0 again.
            foreach (var f in Directory.GetFiles(TestProject.Folder0, "IntelliSpaceProject*")) File.Delete(f);
            // Replace removes a doubled slash the project's path can carry; with no file present,
            // the first free number is 0.
            Assert.Equal(Path.Combine(TestProject.Folder0, "IntelliSpaceProject0.cnp"), new TestProject().Path.Replace("//", "/"));
            // An empty file that takes number 0 pushes the next new project on to number 1.
            File.WriteAllText(Path.Combine(TestProject.Folder0, "IntelliSpaceProject0.cnp"), "");
            Assert.EndsWith("/IntelliSpaceProject1.cnp", new TestProject().Path);
        }

        [Fact]
        public void EachMenuEntryDoesItsOperation()
        {
            // Collects the ActionType of each Update event in the order raised, for the sequence
            // check at the end.
            var done = new List<ActionType>();
            ActionUpdateEventHandler record = (s, a) => done.Add(a.Type);
            var sq = P.Square(0, 0, 10);

            var copyHere = new CopyHereMenu(P) { SelectedElement = sq };
            copyHere.Update += record;
            copyHere.OnClick();
            Assert.Equal(2, P.CurrentPage.Count);

            var toNewPage = new CopyToNewPage(P) { SelectedElement = sq };
            toNewPage.Update += record;
            toNewPage.OnClick();
            Assert.Equal(3, P.CurrentPage.Count);

            var copy = new CopyPasteMenu(P) { SelectedElement = sq };
            copy.Update += record;
            copy.OnClick();
            // Copy leaves the page's count unchanged at three.
            Assert.Equal(3, P.CurrentPage.Count);

            var other = P.Square(50, 50, 10);
            var cut = new CutMenu(P) { SelectedElement = other };
            cut.Update += record;
            cut.OnClick();
            Assert.DoesNotContain(other, P.CurrentPage.Children);

            // This entry has no selection and no handler, so it adds nothing to done; the call
            // only shows that such a click does not throw.
            new CutMenu(P).OnClick();
            Assert.Equal(new[] { ActionType.CopyHere, ActionType.CopyToNewPage, ActionType.Copy, ActionType.Cut }, done.ToArray());
            Assert.Equal(new[] { "Copy here", "Copy to new page", "Copy", "Cut" }, new MenuElement[] { copyHere, toNewPage, copy, cut }.Select(m => m.Header));
        }
    }
}
