/*
 * Drives the running program through `Program`'s taps, drags, button presses and raised callbacks,
 * then checks what `LayerFacade`'s selection and the page's children hold afterwards. xUnit builds
 * a new instance for each test, so the constructor runs before every test. It draws two rectangles
 * and switches back to the cursor, so each test starts with those two on the page and nothing
 * selected. Several tests reuse the same screen points, and their meaning comes from the
 * rectangles' known positions: one spans 100–200 on both axes, the other 400–500 across and
 * 100–200 down.
 */
using System.Linq;
using System.Threading;
using ComponentLayer;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using LogicLayer;
using TELVAREN.IntelliSpace.Qt;
using TELVAREN.Tools.Maths;
using Xunit;

namespace IntelliSpace.Tests
{
    public class SelectionJobTests
    {
        /// <summary>
        /// The two rectangles drawn in the constructor, in page order; tests compare the selection
        /// and page children against them by reference.
        /// </summary>
        IPolygonElement Rect, Rect2;

        public SelectionJobTests()
        {
            Program.Join();
            Program.Button(ButtonType.RectangleShape);
            // Each drag with the rectangle tool adds one element, so the first is `Page[0]` and
            // the second `Page[1]`.
            Program.Drag(100, 100, 200, 200);
            Program.Drag(400, 100, 500, 200);
            Rect = (IPolygonElement)Program.Page[0];
            Rect2 = (IPolygonElement)Program.Page[1];
            Program.Button(ButtonType.Cursor);
            // Waits 60 ms after the setup gestures before the test sends its own input.
            Thread.Sleep(60);
        }

        /// <summary>
        /// Reads the current selection from the `LayerFacade` singleton each time; it is null when
        /// nothing is selected.
        /// </summary>
        static ICanvasElement Selected { get { return LayerFacade.Instance.Selection.SelectedElement; } }

        /// <summary>
        /// Picks a context-menu entry by position, as the UI callback would. Going by the asserts
        /// below, 3 copies, 0 deletes, 5 groups or ungroups, and 4 adds a folder page.
        /// </summary>
        static void Menu(int index) { Program.Raise("ContextMenuItemSelectedCB", index); }

        [Fact]
        public void ATapSelectsAndATapOnEmptyPageDeselects()
        {
            Program.Tap(150, 150);
            Assert.Same(Rect, Selected);
            // (800,600) lies outside both rectangles, so this tap lands on empty page.
            Program.Tap(800, 600);
            Assert.Null(Selected);
        }

        [Fact]
        public void DragMovesTheHandlesRotateAndScaleAndUndoPutsBack()
        {
            Program.Tap(150, 150);
            // Moves the rectangle by (20,40), so its translation goes from 100/100 to 120/140.
            Program.Drag(150, 150, 170, 190);
            Assert.Equal("120/140", Rect.Transform.Translation.ToString());
            // The rotation handle is centred 20 px above the frame's top, the scale handle at its
            // bottom-right corner.
            Thread.Sleep(60);
            // The frame now spans x 120–220 and y 140–240, so the rotation handle sits at
            // (170,120). The path sweeps around the centre (170,190) from straight above to
            // straight right, which is a quarter turn.
            Program.Drag(170, 120, 195, 137, 220, 155, 245, 172, 270, 190);
            Assert.Equal(90, Rect.Transform.Angle, 0);
            Program.Button(ButtonType.Undo);
            Assert.Equal(0, Rect.Transform.Angle, 9);
            Program.Tap(170, 190);
            var b = Rect.Transform.TransformBounds(new TELVAREN.Tools.ERectangle(0, 0, 100, 100));
            // Starts 10 px past the transformed bottom-right corner and pulls 50 px further out on
            // each axis, so the 100-wide rectangle should grow by at least half.
            Program.Drag(b.X + b.Width + 10, b.Y + b.Height + 10, b.X + b.Width + 60, b.Y + b.Height + 60);
            Assert.True(Rect.Transform.ScaleX > 1.5);
        }

        [Fact]
        public void ALassoSelectsTheElementsItSurrounds()
        {
            // Closes a loop from (90,90) to (600,250) that encloses both rectangles completely.
            Program.Drag(90, 90, 600, 90, 600, 250, 90, 250, 90, 95);
            var group = Assert.IsType<ElementGroup>(Selected);
            Assert.True(group.IsTemporary);
            // The temporary group holds the enclosed elements in page order.
            Assert.Equal(new ICanvasElement[] { Rect, Rect2 }, group.Children.ToArray());
        }

        [Fact]
        public void MenuEntriesDeleteCopyAndGroup()
        {
            Program.Tap(150, 150);
            Menu(3);
            Assert.Equal(3, Program.Page.Count);
            // The copy lands 15 px down and right of the original.
            Assert.Equal("115/115", Program.Page[2].Transform.Translation.ToString());
            // The copy covers (150,150) and lies above the original, so this tap selects it and
            // `Menu(0)` removes it.
            Program.Tap(150, 150);
            Menu(0);
            Assert.Equal(new ICanvasElement[] { Rect, Rect2 }, Program.Page.Children.ToArray());

            Program.Drag(90, 90, 600, 90, 600, 250, 90, 250, 90, 95);
            Menu(5);
            var group = Program.Page.Children.OfType<ElementGroup>().Single();
            Assert.False(group.IsTemporary);
            Program.Tap(450, 150);
            Program.Drag(450, 150, 450, 250);
            // Dragging one member of the group moves both rectangles by 100 px, from 100 to 200 in
            // y.
            Assert.Equal(new[] { 200.0, 200 }, new[] { Rect.Transform.OffsetY, Rect2.Transform.OffsetY });
            Program.Tap(450, 250);
            Menu(5);
            // Choosing the same entry on a permanent group dissolves it.
            Assert.Empty(Program.Page.Children.OfType<ElementGroup>());

            Program.Tap(450, 250);
            int pages = ProjectAdapter.Instance.Folder.Count;
            Menu(4);
            Assert.Equal(pages + 1, ProjectAdapter.Instance.Folder.Count);
            Assert.Single(Program.Page.Children);
        }

        [Fact]
        public void TheTrashDeletesWhatIsDroppedOnItAndItsButtonDeletesTheSelection()
        {
            // Places the trash widget at (1000,600), so points around (1020,620) fall on it.
            QtInterface.Instance.WidgetMovedCB((int)WidgetType.Trash, (int)PointerType.Move, 1000, 600);
            Program.Tap(150, 150);
            Program.Drag(150, 150, 1020, 620);
            Assert.True(Rect.MarkedDeleted);
            Program.Tap(450, 150);
            Program.Button(ButtonType.Trash);
            Assert.True(Rect2.MarkedDeleted);
        }

        [Fact]
        public void ATapOnTheTrashLeavesNothingSelectedAndTheNextDragMovesAnElement()
        {
            QtInterface.Instance.WidgetMovedCB((int)WidgetType.Trash, (int)PointerType.Move, 1000, 600);
            Program.Tap(150, 150);
            // Tapping the trash while the rectangle is selected deletes it, as dropping it there
            // does.
            Program.Tap(1020, 620);
            Assert.True(Rect.MarkedDeleted);
            Assert.Null(Selected);
            // With nothing selected, this drag still moves the second rectangle by 100 px.
            Program.Drag(450, 150, 450, 250);
            Assert.Equal(200.0, Rect2.Transform.OffsetY);
        }

        [Fact]
        public void CopyAndPasteButtonsPlaceACopy()
        {
            Program.Tap(150, 150);
            Program.Button(ButtonType.Copy);
            Program.Button(ButtonType.Paste);
            Program.Button(ButtonType.Paste);
            Assert.Equal(4, Program.Page.Count);
            // Each paste is offset a further 15 px: 115/115, then 130/130.
            Assert.Equal("115/115 130/130", Program.Page[2].Transform.Translation + " " + Program.Page[3].Transform.Translation);
        }

        [Fact]
        public void PausedPointerInputIsIgnored()
        {
            Program.Button(ButtonType.PointerPaused);
            // Sends raw pointer events with pointer id 0, bypassing the `Tap` helper.
            Program.Raise("PointerCB", 0, (int)PointerType.Down, 150.0, 150.0);
            Program.Raise("PointerCB", 0, (int)PointerType.Up, 150.0, 150.0);
            Assert.Null(Selected);
            Program.Button(ButtonType.PointerResumed);
            Program.Raise("PointerCB", 0, (int)PointerType.Down, 150.0, 150.0);
            Program.Raise("PointerCB", 0, (int)PointerType.Up, 150.0, 150.0);
            Assert.Same(Rect, Selected);
        }

        [Fact]
        public void ACopiedSelectionIsPastedAsItsElementsEachTimeFurtherOff()
        {
            // Builds the same kind of temporary group a lasso produces, without any gestures.
            var lasso = new ElementGroup { IsTemporary = true };
            lasso.Add(Rect, true);
            lasso.Add(Rect2, true);
            CutCopyPasteHelper.PutElementInBuffer(lasso);
            var first = CutCopyPasteHelper.PickElementsFromBuffer();
            var second = CutCopyPasteHelper.PickElementsFromBuffer();
            // The group is unpacked into separate copies, each shifted by 15 px: 100→115 and
            // 400→415.
            Assert.Equal(new[] { "115/115", "415/115" }, first.Select(e => e.Transform.Translation.ToString()).ToArray());
            Assert.Equal("130/130", second[0].Transform.Translation.ToString());
            Assert.All(first, e => Assert.IsType<ShapeAdapter>(e));
            // Copying leaves the original rectangle's parent as the page.
            Assert.Same(Program.Page, Rect.Parent);
        }
    }
}
