/*
 * Drives each drawing aid (ruler, compass, protractor and curtain) through `LayerFacade` and
 * simulated gestures. Each test then checks the strokes or texts left on the page, and that a tap
 * on the aid's close handle hides it again. `Shown` walks the top canvas to find what is currently
 * visible, and `Arc` turns a circular motion into the flat coordinate list that `Program.Drag`
 * takes. The ruler-unit theory is the exception: it builds a `RulerLayer` directly on a
 * `TestProject` and reads that project's top canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ComponentLayer;
using ComponentLayer.Elements.Interface;
using LogicLayer;
using TELVAREN.IntelliSpace.Qt;
using TELVAREN.Tools.Maths;
using Xunit;

namespace IntelliSpace.Tests
{
    /// <summary>
    /// Each tool as LayerFacade shows it (at 400,300, or the whole page for the curtain), used and
    /// then closed with its close handle.
    /// </summary>
    public class ToolTests
    {
        public ToolTests()
        {
            Program.Join();
        }

        /// <summary>
        /// Visits every element under the top canvas and keeps the visible ones of type T. Groups
        /// are skipped, so only leaf elements are counted.
        /// </summary>
        static List<T> Shown<T>() where T : class
        {
            var found = new List<T>();
            ProjectAdapter.Instance.TopCanvas.Execute(e => { if (e is T && e.IsVisible && !(e is IElementGroup)) found.Add(e as T); });
            return found;
        }

        static List<string> ShownTexts() { return Shown<ITextElement>().Select(t => t.Text).ToList(); }

        /// <summary>
        /// Returns 11 points (i = 0..10) on the circle around (cx,cy) through (x,y), sweeping
        /// `degrees` from the start angle, as x,y pairs. For example, Arc(600,500,600,380,30) has r
        /// = 120 and starts at −90°, so it ends at about (660,396).
        /// </summary>
        static double[] Arc(double cx, double cy, double x, double y, double degrees)
        {
            double r = Math.Sqrt((x - cx) * (x - cx) + (y - cy) * (y - cy)), a0 = Math.Atan2(y - cy, x - cx);
            var xy = new List<double>();
            for (int i = 0; i <= 10; i++)
            {
                double a = a0 + degrees * Math.PI / 180 * i / 10;
                xy.Add(cx + r * Math.Cos(a));
                xy.Add(cy + r * Math.Sin(a));
            }
            return xy.ToArray();
        }

        [Fact]
        public void TheRulerDrawsStraightAlongItsEdgeAndCloses()
        {
            LayerFacade.Instance.Enable(ActionType.Ruler);
            // The drag wanders between y 285 and 295, yet the stroke is laid straight along the
            // ruler's edge at y = 300.
            Program.Drag(500, 290, 600, 285, 700, 295);
            var line = Program.Page.Children.OfType<IStrokeElement>().Last();
            var points = line.Transform.Transform(line.Points);
            Assert.Equal("500/300 700/300", string.Join(" ", points));
            // A tap on the close handle hides the ruler's images.
            Program.Tap(912, 387);
            Assert.Empty(Shown<IImageElement>());
            // Opened again, it closes only on a press on its close handle.
            LayerFacade.Instance.Enable(ActionType.Ruler);
            // A drag that only ends on the close handle leaves the ruler open.
            Program.Drag(100, 700, 912, 387);
            Assert.NotEmpty(Shown<IImageElement>());
            Program.Tap(912, 387);
        }

        /// <summary>
        /// Answers the ruler's unit dialog with a fixed unit; `Open` does nothing.
        /// </summary>
        class UnitAnswer : IRulerUnitDialog
        {
            public UnitType Type { get; set; }
            public void Open() { }
        }

        [Theory]
        [InlineData(UnitType.cm, 33.0)]
        [InlineData(UnitType.mm, 3.3)]
        [InlineData(UnitType.Inch, 5.23875)]
        public void TheRulersTicksFollowItsUnit(UnitType unit, double tick)
        {
            var p = new TestProject();
            // Builds the ruler directly on a test project, so its tick lines can be read from that
            // project's top canvas.
            var ruler = new RulerLayer(new LogicLayer.SelectionLayerDecorationBase(), new Factory(), new UnitAnswer { Type = unit }, p);
            ruler.IsEnabled = true;
            // The unit button is at (420,50) on the ruler, which stands at (400,300).
            ruler.PointerDown(0, new EVector(820, 350), null);
            ruler.PointerUp(0, new EVector(820, 350), null);
            var ticks = new List<double>();
            // Treats each two-point polygon as a tick and records its x offset.
            p.Top.Execute(e => { var l = e as IPolygonElement; if (l != null && l.Points.Count == 2) ticks.Add(l.Transform.OffsetX); });
            ticks.Sort();
            Assert.True(ticks.Count > 10);
            // The spacing between the two smallest offsets is the tick step; the mm step is a
            // tenth of the cm step.
            Assert.Equal(tick, ticks[1] - ticks[0], 3);
        }

        [Fact]
        public void TheCompassDrawsAnArcAroundItsNeedle()
        {
            LayerFacade.Instance.Enable(ActionType.Compass);
            // The needle tip is at (354,559); the pen handle at (478,501).
            Program.Drag(Arc(354, 559, 478, 501, 90));
            var arc = Program.Page.Children.OfType<IStrokeElement>().Last();
            var radii = arc.Transform.Transform(arc.Points).Select(p => p.Sub(new EVector(354, 559)).Length).ToList();
            Assert.True(radii.Count > 10);
            Assert.All(radii, r => Assert.InRange(r, 135, 139));
            // The sweep is 90°, and that angle is shown as text.
            Assert.Contains("90", ShownTexts());
            LayerFacade.Instance.Enable(ActionType.Compass);
            Program.Tap(423, 311);
            Assert.Empty(Shown<IImageElement>());
        }

        [Fact]
        public void TheProtractorShowsTheAngleBetweenItsArms()
        {
            LayerFacade.Instance.Enable(ActionType.Protractor);
            var types = new List<ActionType>();
            ActionUpdateEventHandler update = (s, e) => types.Add(e.Type);
            LayerFacade.Instance.Update += update;
            // The indicator's handle is at (600,380), above the centre (600,500).
            Program.Drag(Arc(600, 500, 600, 380, 30));
            LayerFacade.Instance.Update -= update;
            Assert.Contains(ActionType.Protractor, types);
            // Only protractor updates may fire during the drag, not ruler ones.
            Assert.DoesNotContain(ActionType.Ruler, types);
            Assert.Contains("120", ShownTexts());
            Assert.Contains("60", ShownTexts());
            Program.Tap(734, 529);
            Assert.Empty(Shown<IImageElement>());
            LayerFacade.Instance.Enable(ActionType.Protractor);
            Program.Drag(100, 700, 734, 529);
            Assert.NotEmpty(Shown<IImageElement>());
            Program.Tap(734, 529);
        }

        [Fact]
        public void TheCurtainUncoversWhereItsEdgeIsDragged()
        {
            LayerFacade.Instance.Enable(ActionType.Curtain);
            // With the curtain open, its body is the only visible polygon.
            var body = Shown<IPolygonElement>().Single();
            Program.Drag(630, 43, 630, 200, 630, 300);
            var top = body.Transform.Transform(body.Points).Min(p => p.Y);
            Assert.Equal(277, top, 0);
            // Shrinking stops at a height of 110.
            Program.Drag(630, 300, 630, 700, 630, 780);
            // Dragging the edge far down stops shrinking the body near that minimum height.
            Assert.InRange(body.Height, 100, 115);
            var corners = body.Transform.Transform(body.Points);
            // Taps the vertical middle of the remaining body, which closes the curtain.
            Program.Tap(630, (corners.Min(p => p.Y) + corners.Max(p => p.Y)) / 2);
            Assert.Empty(Shown<IPolygonElement>());
        }
    }
}
