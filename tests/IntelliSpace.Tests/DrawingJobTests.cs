/*
 * Drives the drawing tools the way a user would, through Program's button, drag and tap helpers on
 * the current page. The tests then check the elements on Program.Page, or the colours on screen
 * through DrawnAt. Each test first calls Program.Join in the constructor. Children are read in the
 * order they were drawn, so an assertion by index follows the order of the drags. A few tests
 * build elements directly with FactoryAdapter and ProjectAdapter, and one runs the TextEditLayer
 * alone against a TestProject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using ComponentLayer;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using LogicLayer;
using LogicLayer.ActionLayer;
using LogicLayer.Data;
using TELVAREN.IntelliSpace.Qt;
using TELVAREN.Tools;
using TELVAREN.Tools.Maths;
using Xunit;

namespace IntelliSpace.Tests
{
    public class DrawingJobTests
    {
        public DrawingJobTests()
        {
            Program.Join();
        }

        static List<T> OnPage<T>() { return Program.Page.Children.OfType<T>().ToList(); }

        /// <summary>
        /// Maps a stroke's local points to page coordinates, the same coordinates the drags use.
        /// </summary>
        static List<EVector> World(IStrokeElement s) { return s.Transform.Transform(s.Points); }

        [Fact]
        public void PenThicknessColourAndMarker()
        {
            Program.Button(ButtonType.Pen);
            Program.Button(ButtonType.ThickStroke);
            QtInterface.Instance.ColorChangedCB(255, 200, 0, 0);
            Program.Drag(10, 10, 50, 50);
            Program.Button(ButtonType.MarkerPen);
            Program.Drag(10, 100, 50, 150);
            // The marker again after the eraser is as wide as before.
            Program.Button(ButtonType.Eraser);
            Program.Button(ButtonType.MarkerPen);
            Program.Drag(100, 100, 150, 150);
            Program.Button(ButtonType.NormalPen);
            Program.Drag(10, 200, 50, 250);
            var s = OnPage<IStrokeElement>();
            // The thick stroke is 9 wide and the marker 14, both before and after the eraser. The
            // normal pen goes back to 9.
            Assert.Equal(new[] { 9.0, 14, 14, 9 }, s.Select(e => e.StrokeThickness).ToArray());
            // The marker keeps the chosen red but with alpha 100. The normal pen draws at full
            // alpha again.
            Assert.Equal(new[] { "255,200,0,0", "100,200,0,0", "100,200,0,0", "255,200,0,0" }, s.Select(e => e.Stroke.ToString()).ToArray());
            Assert.Equal(PenStyle.Highlighter, ((StrokeAdapter)s[1]).Pen);
        }

        [Fact]
        public void EraserModesAndEraseAll()
        {
            Program.Button(ButtonType.Pen);
            Program.Drag(0, 0, 100, 0);
            Program.Drag(0, 100, 100, 100);
            Program.Button(ButtonType.RectangleShape);
            Program.Drag(200, 200, 250, 250);
            Program.Button(ButtonType.Eraser);
            Program.Button(ButtonType.StrokeEraser);
            // A vertical drag at x = 50 crosses only the first line, at y = 0.
            Program.Drag(50, -10, 50, 0, 50, 10);
            Program.Tap(220, 220);
            var all = Program.Page.Children.ToList();
            // The tap inside the rectangle with the stroke eraser leaves the rectangle in place.
            Assert.Equal(new[] { true, false, false }, all.Select(e => e.MarkedDeleted).ToArray());
            Program.Button(ButtonType.AreaEraser);
            // This area reaches from y = 90 to 300, so it covers the second line and the
            // rectangle. The first line is already marked.
            Program.Drag(-10, 90, 300, 90, 300, 300, -10, 300);
            Assert.Equal(new[] { true, true, true }, all.Select(e => e.MarkedDeleted).ToArray());
            // All three marks are cleared first, so the check below shows EraseAll marks every
            // element itself.
            all[0].MarkedDeleted = all[1].MarkedDeleted = all[2].MarkedDeleted = false;
            Program.Button(ButtonType.EraseAll);
            Assert.True(all.All(e => e.MarkedDeleted));
        }

        [Fact]
        public void ShapesHaveTheirCornersAtTheDrag()
        {
            Program.Button(ButtonType.RectangleShape);
            // The middle drag point is ignored. The rectangle takes the start and the last point
            // as corners: 100,100 to 160,140.
            Program.Drag(100, 100, 130, 120, 160, 140);
            Program.Button(ButtonType.TriangleShape);
            Program.Drag(200, 100, 260, 160);
            Program.Button(ButtonType.HexagonShape);
            Program.Drag(300, 100, 340, 140);
            Program.Button(ButtonType.Shape);
            Program.Drag(400, 100, 440, 140);
            Program.Button(ButtonType.EllipseShape);
            Program.Drag(500, 100, 530, 120);
            var shapes = OnPage<IPolygonElement>();
            // The plain Shape button also gives six points, like the hexagon.
            Assert.Equal(new[] { 4, 3, 6, 6 }, shapes.Select(s => s.Points.Count).ToArray());
            var rect = shapes[0].Transform.Transform(shapes[0].Points);
            Assert.Equal("100/100 160/100 160/140 100/140", string.Join(" ", rect));
            var e = OnPage<IEllipseElement>().Single();
            Assert.Equal(new[] { 30.0, 20 }, new[] { e.RadiusX, e.RadiusY });
            // The drag start is the centre, so the translation is the centre minus the radii:
            // 500−30 = 470 and 100−20 = 80.
            Assert.Equal("470/80", e.Transform.Translation.ToString());
            // Drawn to the left, the hexagon is the mirror of one drawn to the right.
            Program.Button(ButtonType.HexagonShape);
            Program.Drag(700, 100, 660, 140);
            var hex = OnPage<IPolygonElement>().Last();
            Assert.Equal("690/100 670/100 660/120 670/140 690/140 700/120", string.Join(" ", hex.Transform.Transform(hex.Points)));
        }

        [Fact]
        public void LinesAndArrowsHaveTheirHeadsWhereNamed()
        {
            Program.Button(ButtonType.StartArrowShape);
            Program.Drag(100, 100, 200, 100);
            Program.Button(ButtonType.TwoEndBentArrow);
            Program.Drag(100, 300, 200, 400);
            Program.Button(ButtonType.LineShape);
            Program.Drag(300, 300, 400, 300);
            var arrows = OnPage<ElementGroup>();
            // The start arrow is 3 strokes, the arrow with two bent ends is 6, and a line is a
            // group of a single stroke.
            Assert.Equal(new[] { 3, 6, 1 }, arrows.Select(a => a.Count).ToArray());
            // The head of the first arrow is at the end of the drag.
            var head = World((IStrokeElement)arrows[0][1]);
            Assert.Equal("200/100", head[0].ToString());
            // The head's second point lies back along the shaft, between 180 and 200.
            Assert.True(head[1].X < 200 && head[1].X > 180);
            var legs = arrows[1].Children.Take(2).Cast<IStrokeElement>().Select(World).ToList();
            // The bent arrow's first leg runs along the drag start's y, and the second turns down
            // at the drag end's x.
            Assert.Equal("100/300 200/300", string.Join(" ", legs[0]));
            Assert.Equal("200/300 200/400", string.Join(" ", legs[1]));
        }

        /// <summary>
        /// Drawing passes as the program's draw loop runs them, once the updates have been handled
        /// (a pass that makes an element's buffer leaves the element for the next one); then the
        /// screen's colour at x,y.
        /// </summary>
        static string DrawnAt(int x, int y)
        {
            // Iteration(false) does not block. The loop keeps dispatching pending events until
            // none is left, so updates queued by the tools are handled before drawing.
            while (GLib.MainContext.Iteration(false)) { }
            var engine = new SmartDrawingEngine();
            engine.Draw();
            engine.Draw();
            int size;
            // A 1×1 screenshot at x,y comes back as PNG bytes. Gdk.Pixbuf decodes them, and the
            // first three bytes of its pixels are red, green and blue.
            IntPtr png = QtInterface.Instance.ReadData(QtInterface.Instance.MakeScreenshot(new ERectangle(x, y, 1, 1)), out size);
            byte[] bytes = new byte[size];
            Marshal.Copy(png, bytes, 0, size);
            IntPtr rgb = new Gdk.Pixbuf(bytes).Pixels;
            return Marshal.ReadByte(rgb) + "," + Marshal.ReadByte(rgb, 1) + "," + Marshal.ReadByte(rgb, 2);
        }

        [Fact]
        public void AStrokeOfEightPointsEndsOnItsLastWithoutTurningBack()
        {
            var stroke = new FactoryAdapter().NewStroke();
            stroke.Stroke = new EColor(255, 1, 2, 200);
            stroke.StrokeThickness = 4;
            // The points run along y = 600 to 300,600, then down to 300,700.
            var xy = new double[] { 100, 600, 120, 600, 140, 600, 160, 600, 180, 600, 300, 600, 300, 650, 300, 700 };
            for (int i = 0; i < xy.Length; i += 2) stroke.Points.Add(new EVector(xy[i], xy[i + 1]));
            ProjectAdapter.Instance.Add(stroke);
            // The curves cut the corner at (300,600); the last line runs on to (300,700).
            Assert.Equal("1,2,200", DrawnAt(300, 690));
            // 299,603 is just inside the corner, which the curve cuts, so the stroke's colour must
            // not be there.
            Assert.NotEqual("1,2,200", DrawnAt(299, 603));
        }

        [Fact]
        public void AnArrowWithALegOfNoLengthHasNoHeadAndDrawingGoesOn()
        {
            Program.Button(ButtonType.EndBentArrow);
            // A horizontal drag gives one of the bent arrow's legs no length.
            Program.Drag(100, 500, 200, 500);
            var points = OnPage<ElementGroup>().Single().Children.Cast<IStrokeElement>().SelectMany(World).ToList();
            // The leg of no length must not put NaN into any point. The last point still ends at
            // the drag's end.
            Assert.DoesNotContain(points, p => double.IsNaN(p.X) || double.IsNaN(p.Y));
            Assert.Equal("200/500", points.Last().ToString());
            QtInterface.Instance.ColorChangedCB(255, 1, 2, 200);
            Program.Button(ButtonType.Pen);
            Program.Drag(300, 520, 400, 520);
            // The later pen stroke is still on screen, which shows drawing carried on after that
            // arrow.
            Assert.Equal("1,2,200", DrawnAt(350, 520));
        }

        [Fact]
        public void FillFillsTheShapeUnderTheTapAndThePageBesideIt()
        {
            Program.Button(ButtonType.RectangleShape);
            Program.Drag(100, 100, 200, 200);
            QtInterface.Instance.ColorChangedCB(255, 0, 160, 0);
            Program.Button(ButtonType.Fill);
            Program.Tap(150, 150);
            var shape = OnPage<IPolygonElement>().Single();
            // The shape takes the current colour, and the page keeps its white.
            Assert.Equal("255,0,160,0", shape.Fill.ToString());
            Assert.Equal("255,255,255,255", Program.Page.Fill.ToString());
            // A tap beside every element fills the page, which is drawn.
            Assert.Equal("255,255,255", DrawnAt(600, 650));
            Program.Tap(600, 650);
            Assert.Equal("0,160,0", DrawnAt(600, 650));
        }

        [Fact]
        public void StampPlacesTheImageCentredOnTheTap()
        {
            string path = System.IO.Path.Combine(TestProject.Folder0, "stamp.png");
            System.IO.Directory.CreateDirectory(TestProject.Folder0);
            System.IO.File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
            Program.Raise("StampPickedCB", path);
            Program.Button(ButtonType.StampSelected);
            Program.Tap(300, 200);
            var img = OnPage<IImageElement>().First();
            Assert.Equal(path, img.Path);
            // The stamp is centred on the tap: OffsetX = 300 − Width/2.
            Assert.Equal(300 - img.Width / 2, img.Transform.OffsetX);
            // Without its file the stamp stamps nothing, and a drag moves what it holds.
            System.IO.File.Delete(path);
            Program.Drag(300, 200, 400, 200);
            // The drag moves the placed image by 100, so OffsetX becomes 400 − Width/2.
            Assert.Equal(400 - img.Width / 2, img.Transform.OffsetX);
        }

        [Fact]
        public void BackgroundButtonsSetThePageStyle()
        {
            Program.Button(ButtonType.LineBackground);
            Assert.Equal(PageBackgroundStyle.Ruled, Program.Page.BackGroundStyle);
            Program.Button(ButtonType.GridBackground);
            Assert.Equal(PageBackgroundStyle.Gridded, Program.Page.BackGroundStyle);
            Program.Button(ButtonType.BlankBackground);
            Assert.Equal(PageBackgroundStyle.Blank, Program.Page.BackGroundStyle);
        }

        [Fact]
        public void UndoAndRedoButtonsTakeBackTheLastStroke()
        {
            Program.Button(ButtonType.Pen);
            Program.Drag(0, 0, 100, 0);
            Thread.Sleep(60);
            Program.Drag(0, 100, 100, 100);
            Program.Button(ButtonType.Undo);
            // Undo removes only the second stroke, and Redo brings the count back to two.
            Assert.Single(Program.Page.Children);
            Program.Button(ButtonType.Redo);
            Assert.Equal(2, Program.Page.Count);
        }

        /// <summary>
        /// The text tool as its layer runs it, with a dialog that answers at once.
        /// </summary>
        class Answer : ITextEditDialog
        {
            public string Text;
            /// <summary>
            /// Writes the preset text into the element the layer passes in, as if the user had
            /// typed it.
            /// </summary>
            public void Open(ITextElement existingText, EVector pos) { existingText.Text = Text; }
            public ITextElement Open(EVector pos) { return null; }
        }

        [Fact]
        public void TextToolMakesATextAtTheTapAndDropsAnEmptyOne()
        {
            var p = new TestProject();
            var dialog = new Answer { Text = "Hello" };
            // The layer is enabled directly and works on the TestProject's current page, with no
            // program running.
            var layer = new TextEditLayer(new SelectionLayerDecorationBase(), dialog, p) { IsEnabled = true };
            layer.PointerDown(0, new EVector(50, 60), null);
            layer.PointerUp(0, new EVector(50, 60), null);
            dialog.Text = " ";
            layer.PointerDown(0, new EVector(300, 60), null);
            layer.PointerUp(0, new EVector(300, 60), null);
            var texts = p.CurrentPage.Children.Cast<ITextElement>().ToList();
            Assert.Equal(new[] { "Hello", " " }, texts.Select(t => t.Text).ToArray());
            // A text of only a space stays in the page's children but is marked deleted.
            Assert.Equal(new[] { false, true }, texts.Select(t => t.MarkedDeleted).ToArray());
        }
    }
}
