/*
 * Tests shape and handwriting recognition. Strokes are built from flat x,y arrays and are either
 * dragged through the program's layers with a recognition tool enabled, or handed straight to
 * Ink2TextHandwritingRecognition and RecognizeShape. Letters and Word turn a word into
 * block-letter strokes, and Outline closes a polygon back to its first corner. Recognise and
 * RecogniseAll wrap strokes in a group for RecognizeShape. The constructor calls Program.Join, so
 * each test starts on a new page with the pointer tool and a reset pen.
 */
using System;
using System.Collections.Generic;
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
    public class RecognitionTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so Join runs before each one.
        /// </summary>
        public RecognitionTests()
        {
            Program.Join();
        }

        /// <summary>
        /// Block letters as strokes on a 10 by 14 grid.
        /// </summary>
        static readonly Dictionary<char, double[][]> Letters = new Dictionary<char, double[][]>
        {
            { 'H', new[] { new double[] { 0, 0, 0, 14 }, new double[] { 10, 0, 10, 14 }, new double[] { 0, 7, 10, 7 } } },
            { 'E', new[] { new double[] { 10, 0, 0, 0, 0, 14, 10, 14 }, new double[] { 0, 7, 7, 7 } } },
            { 'L', new[] { new double[] { 0, 0, 0, 14, 10, 14 } } },
            { 'O', new[] { Enumerable.Range(0, 21).SelectMany(a => new[] { 5 + 5 * Math.Cos(a * Math.PI / 10), 7 - 7 * Math.Sin(a * Math.PI / 10) }).ToArray() } },
        };

        /// <summary>
        /// The strokes of a word in block letters, 5 units to a grid step, from (x, y).
        /// </summary>
        static IEnumerable<double[]> Word(string text, double x, double y)
        {
            // Letter i is shifted right 14 grid units and every value is scaled by 5; even indices
            // are x and odd ones y. With x at 100, the second letter starts at 100 + 14*5 = 170.
            for (int i = 0; i < text.Length; i++)
                foreach (var s in Letters[text[i]])
                    yield return s.Select((v, k) => (k % 2 == 0 ? x + (i * 14 + v) * 5 : y + v * 5)).ToArray();
        }

        static double[] Outline(params double[] corners)
        {
            // Appends the first corner so the drag ends where it began: (0,0,10,0,10,10) becomes
            // (0,0,10,0,10,10,0,0).
            return corners.Concat(corners.Take(2)).ToArray();
        }

        [Fact]
        public void RoughShapesBecomeCleanShapesAndAScribbleStays()
        {
            LayerFacade.Instance.Enable(ActionType.ShapeRecognition);
            // A circle of radius 80 round (200,200); its 37 points make the last equal the first,
            // and a%3 jitters x by up to 2 units.
            var circle = Enumerable.Range(0, 37).SelectMany(a => new[] { 200 + 80 * Math.Cos(a * Math.PI / 18) + (a % 3), 200 + 80 * Math.Sin(a * Math.PI / 18) }).ToArray();
            Program.Drag(circle);
            // A rectangle with corners up to 2 units off true.
            Program.Drag(Outline(400, 120, 602, 118, 600, 270, 398, 272));
            Program.Drag(Outline(800, 100, 900, 280, 700, 282));
            // Two segments almost in a line, expected to become a two-point line.
            Program.Drag(100, 450, 300, 523, 500, 600);
            // A Z-shaped path about 935 units long, which Drag's 5-unit moves turn into far more
            // than 10 points.
            Program.Drag(300, 550, 600, 550, 300, 700, 600, 700);
            // Replaced strokes stay among the children marked deleted, so only the unmarked ones
            // are counted.
            var live = Program.Page.Children.Where(e => !e.MarkedDeleted).ToList();
            Assert.IsAssignableFrom<IEllipseElement>(live[0]);
            // The rectangle and then the triangle, in the order they were dragged.
            Assert.Equal(new[] { 4, 3 }, live.OfType<IPolygonElement>().Select(p => p.Points.Count).ToArray());
            var strokes = live.OfType<IStrokeElement>().ToList();
            // The first live stroke is the straight line.
            Assert.Equal(new[] { 2 }, strokes.Take(1).Select(s => s.Points.Count).ToArray());
            Assert.True(strokes.Last().Points.Count > 10);
            Assert.Equal(5, live.Count);
        }

        [Fact]
        public void Ink2TextReadsAWordThroughTheRecogniser()
        {
            // Each flat array becomes a list of EVector pairs, one list per stroke.
            var strokes = Word("HELLO", 100, 100).Select(s => Enumerable.Range(0, s.Length / 2).Select(k => new EVector(s[2 * k], s[2 * k + 1])).ToList()).ToList();
            Assert.Equal("HELLO", new Ink2TextHandwritingRecognition().Recognise(strokes)[0]);
            // An empty stroke list throws ApplicationException.
            Assert.Throws<ApplicationException>(() => new Ink2TextHandwritingRecognition().Recognise(new List<List<EVector>>()));
        }

        [Fact]
        public void HandwritingBecomesTextAfterAPause()
        {
            LayerFacade.Instance.Enable(ActionType.TextReco);
            foreach (var s in Word("HELL", 100, 400)) Program.Drag(s);
            // Waits long enough for the pause to pass and for the strokes to be read as text.
            Thread.Sleep(3500);
            var text = Program.Page.Children.OfType<ITextElement>().Single();
            Assert.Equal("HELL", text.Text);
            // H starts at x 100, and the text element is placed between 90 and 100.
            Assert.InRange(text.Transform.OffsetX, 90, 100);
            // The read strokes stay among the children, marked deleted.
            Assert.All(Program.Page.Children.OfType<IStrokeElement>(), s => Assert.True(s.MarkedDeleted));
        }

        [Fact]
        public void TheRecogniseEntryReplacesTheSelectedStrokes()
        {
            LayerFacade.Instance.Enable(ActionType.Pen);
            foreach (var s in Word("HELLO", 100, 100)) Program.Drag(s);
            // A temporary group holding every element on the page serves as the menu's selection.
            var group = new ElementGroup { IsTemporary = true };
            foreach (var s in Program.Page.Children.ToList()) group.Add(s, true);
            var menu = new RecogniseMenu(ProjectAdapter.Instance) { SelectedElement = group };
            Assert.True(menu.IsVisible);
            menu.OnClick();
            Assert.Equal("HELLO", Program.Page.Children.OfType<ITextElement>().Single().Text);
            // Unlike recognition after a pause, the menu entry removes the strokes from the
            // children altogether.
            Assert.Empty(Program.Page.Children.OfType<IStrokeElement>());
        }

        static Shape Recognise(params double[] xy) { return RecogniseAll(xy).RecognizedAs; }

        static RecognizeShape RecogniseAll(params double[][] strokes)
        {
            // The strokes go only into a group, with no page or layer chain, and RecognizeShape
            // works on that group.
            var g = new ElementGroup();
            foreach (var xy in strokes)
            {
                var s = new StrokeElement();
                for (int i = 0; i < xy.Length; i += 2) s.Add(new EVector(xy[i], xy[i + 1]));
                g.Add(s);
            }
            return new RecognizeShape(g);
        }

        [Fact]
        public void RecognitionCountsCornersAndTellsOpenFromClosed()
        {
            // Corners filled: a rectangle; corners empty: an ellipse.
            Assert.Equal(Shape.Rectangle, Recognise(Outline(0, 0, 100, 0, 100, 60, 0, 60)));
            // An ellipse 100 by 60, closed because its 37 points bring the last back onto the
            // first.
            var round = Enumerable.Range(0, 37).SelectMany(a => new[] { 50 + 50 * Math.Cos(a * Math.PI / 18), 30 + 30 * Math.Sin(a * Math.PI / 18) }).ToArray();
            Assert.Equal(Shape.Ellipse, Recognise(round));
            // No points in the top corners: a triangle with its apex up.
            Assert.Equal(Shape.Triangle, Recognise(Outline(50, 0, 100, 80, 0, 80)));
            // Open from corner to corner: a line, unless its points leave the diagonal.
            Assert.Equal(Shape.Line, Recognise(0, 0, 50, 31, 100, 60));
            var zigzag = new List<double>();
            // The y value alternates between 0 and 60 every 5 units of x and then ends at
            // (100,60): open and corner to corner, but off the diagonal.
            for (int i = 0; i <= 20; i++) zigzag.AddRange(new double[] { i * 5, i % 2 == 0 ? 0 : 60 });
            zigzag.AddRange(new double[] { 100, 60 });
            Assert.Equal(Shape.None, Recognise(zigzag.ToArray()));
            // In a group the last stroke tells, whatever an earlier one was.
            Assert.Equal(Shape.None, RecogniseAll(Outline(50, 0, 100, 80, 0, 80), zigzag.ToArray()).RecognizedAs);
            // An apex-down triangle and then an apex-up one: the last stroke decides, so the
            // result is upright and not flipped.
            var upright = RecogniseAll(Outline(0, 0, 100, 0, 50, 80), Outline(50, 0, 100, 80, 0, 80));
            Assert.Equal(Shape.Triangle, upright.RecognizedAs);
            Assert.False(upright.IsFlipped);
            // A point inside a triangle of fractional corners is inside, rounding aside.
            Assert.True(PointLocationFinder.CheckPointInsideTriangle(new EVector(10.1, 15.2), new EVector(0.3, 0.7), new EVector(33.3, 21.1)));
        }
    }
}
