/*
 * Checks the component layer on its own, without the running program. It covers ETransform
 * geometry, ElementGroup trees and the order in which they are visited, hit and intersection tests
 * for each element kind, file-type mapping, and an XML round trip of every element type. The
 * helpers Stroke and Square build elements in local coordinates and place them only through their
 * transform. That is why the tests check transform offsets and map points to the world rather than
 * reading raw points.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ComponentLayer;
using ComponentLayer.Attributes;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using TELVAREN.Tools;
using TELVAREN.Tools.Maths;
using Xunit;

namespace IntelliSpace.Tests
{
    public class ComponentLayerTests
    {
        /// <summary>
        /// Reads the values in x,y pairs. An odd count throws at xy[i + 1]. The thickness of 2
        /// decides how near the line a point must be to hit it.
        /// </summary>
        static StrokeElement Stroke(params double[] xy)
        {
            var s = new StrokeElement { StrokeThickness = 2 };
            for (int i = 0; i < xy.Length; i += 2) s.Add(new EVector(xy[i], xy[i + 1]));
            return s;
        }

        static ShapeElement Square(double x, double y, double size)
        {
            var s = new ShapeElement();
            // The corners run from 0,0 to size,size. Position is kept only in the transform, so
            // the points stay local.
            foreach (var p in new ERectangle(0, 0, size, size).ToPolygon()) s.AddPoint(p);
            s.Transform.DoTranslate(x, y);
            return s;
        }

        [Fact]
        public void TransformAndInverseGiveThePointBack()
        {
            var t = new ETransform().DoTranslate(10, 20).DoRotate(30, new EVector(5, 5)).DoScale(2, 3, new EVector(1, 1));
            var p = new EVector(7, -4);
            // Mapping to the world and back through Inverse must give the point back to 9
            // decimals, whatever mix of translate, rotate and scale came before.
            var back = t.Inverse.Transform(t.Transform(p));
            Assert.Equal(7, back.X, 9);
            Assert.Equal(-4, back.Y, 9);
            Assert.Equal(30, new ETransform().DoRotate(30).Angle, 9);
            // ScaleX reads back 2 after a rotation, so the scale is not mixed up with the
            // rotation.
            Assert.Equal(2, new ETransform().DoRotate(30).DoScale(2, 2).ScaleX, 9);
        }

        [Fact]
        public void RotationMatchesVectorRotate()
        {
            var t = new ETransform().DoRotate(90, new EVector(10, 10));
            var p = t.Transform(new EVector(20, 10));
            // The transform's rotation about a centre and EVector.Rotate must agree on the
            // direction and the result.
            var v = new EVector(20, 10).Rotate(90, new EVector(10, 10));
            Assert.Equal(v.X, p.X, 9);
            Assert.Equal(v.Y, p.Y, 9);
        }

        [Fact]
        public void TranslateInTransMovesAlongTheRotatedAxes()
        {
            var t = new ETransform().DoRotate(90).DoTranslate(100, 0);
            // After a 90° rotation, 10 along the element's own x axis moves the world y. The
            // offset goes from 100,0 to 100,10.
            t.DoTranslateInTrans(10, 0);
            Assert.Equal(100, t.OffsetX, 9);
            Assert.Equal(10, t.OffsetY, 9);
        }

        [Fact]
        public void TransformBoundsOfARotatedRectangle()
        {
            // The corners of the 10×10 square rotated 45° land at 0,0, 7.07,7.07, 0,14.14 and
            // -7.07,7.07. The bounds are therefore x = -√50, y = 0, width = height = √200.
            var r = new ETransform().DoRotate(45).TransformBounds(new ERectangle(0, 0, 10, 10));
            Assert.Equal(-System.Math.Sqrt(50), r.X, 9);
            Assert.Equal(0, r.Y, 9);
            Assert.Equal(System.Math.Sqrt(200), r.Width, 9);
            Assert.Equal(System.Math.Sqrt(200), r.Height, 9);
        }

        [Fact]
        public void GroupExecuteVisitsInTheOrderItsOptionsSay()
        {
            var a = Stroke(0, 0, 1, 1); a.Name = "a";
            var b = Stroke(0, 0, 1, 1); b.Name = "b";
            var inner = new ElementGroup { Name = "inner" };
            inner.Add(b);
            var g = new ElementGroup { Name = "g" };
            g.Add(a);
            g.Add(inner);
            var seen = new List<string>();
            VisitorDel d = e => seen.Add(e.Name);
            g.Execute(d);
            // By default each group is visited before its children, depth first.
            Assert.Equal("g a inner b", string.Join(" ", seen));
            seen.Clear();
            g.Execute(d, false, true);
            // These options reverse the walk: the deepest child comes first and the root last.
            Assert.Equal("b inner a g", string.Join(" ", seen));
            seen.Clear();
            g.Execute(d, true, false, true);
            // These options keep to the first level, so inner is visited but its child b is not.
            Assert.Equal("g a inner", string.Join(" ", seen));
            // A leaf given startFromTop visits its parent's whole tree.
            seen.Clear();
            a.Execute(d);
            Assert.Equal("g a inner b", string.Join(" ", seen));
        }

        [Fact]
        public void GroupAddRemoveCountAndParents()
        {
            var g = new ElementGroup();
            var a = Stroke(0, 0, 1, 1);
            var b = Stroke(0, 0, 1, 1);
            g.Add(a);
            // With true, b is counted and contained but its Parent stays null. Remove(a) clears
            // a's Parent.
            g.Add(b, true);
            Assert.Equal(2, g.Count);
            Assert.Same(g, a.Parent);
            Assert.Null(b.Parent);
            g.Remove(a);
            Assert.Equal(1, g.Count);
            Assert.Null(a.Parent);
            Assert.False(g.Contains(a));
            Assert.True(g.Contains(b));
        }

        [Fact]
        public void NestedGroupHitTestAndBounds()
        {
            var inner = new ElementGroup();
            inner.Add(Square(100, 100, 20));
            var g = new ElementGroup();
            g.Add(Square(0, 0, 10));
            g.Add(inner);
            // The hit test goes down into the nested group, whose square spans 100..120.
            Assert.True(g.HitTest(new EVector(110, 110)));
            Assert.False(g.HitTest(new EVector(50, 50)));
            // The width runs from 0 to 120, across both squares, yet the group's own offset stays
            // 0. The group's transform is not moved to its bounds.
            Assert.Equal(120, g.Width);
            Assert.Equal(0, g.Transform.OffsetX);
        }

        [Fact]
        public void ChangingAGroupTransformChangesItsChildren()
        {
            var a = Square(0, 0, 10);
            var b = Square(20, 0, 10);
            var g = new ElementGroup();
            g.Add(a);
            g.Add(b);
            // A translation of the group moves each child's translation: a goes from 0/0 to 5/7
            // and b from 20/0 to 25/7.
            g.Transform.DoTranslate(5, 7);
            Assert.Equal("5/7 25/7", a.Transform.Translation + " " + b.Transform.Translation);
            // Rotating 180° about x = 20 sends a's offset 5 to 2·20−5 = 35 and b's 25 to 15. The
            // angle may read back as +180 or −180.
            g.Transform.DoRotate(180, new EVector(20, 12));
            Assert.Equal(35, a.Transform.OffsetX, 9);
            Assert.Equal(15, b.Transform.OffsetX, 9);
            Assert.Equal(180, System.Math.Abs(a.Transform.Angle), 9);
        }

        [Fact]
        public void StrokeHitsNearItsLineOnly()
        {
            var s = Stroke(0, 0, 100, 0);
            s.Transform.DoTranslate(10, 10);
            // The line lies along y = 10 once translated. 60,11 is 1 away and hits, while 60,30 is
            // 20 away and misses.
            Assert.True(s.HitTest(new EVector(60, 11)));
            Assert.False(s.HitTest(new EVector(60, 30)));
            // The first rectangle spans y 0..20 and crosses the line. The second starts at y = 20
            // and does not.
            Assert.True(s.IntersectsWith(new ERectangle(40, 0, 5, 20).ToPolygon()));
            Assert.False(s.IntersectsWith(new ERectangle(40, 20, 5, 20).ToPolygon()));
        }

        [Fact]
        public void ShapeHitsInsideAndIntersectsByEdges()
        {
            var s = Square(10, 10, 50);
            Assert.True(s.HitTest(new EVector(30, 30)));
            Assert.False(s.HitTest(new EVector(70, 30)));
            // A thin bar crossing the square with no vertex inside either one.
            Assert.True(s.IntersectsWith(new List<EVector> { new EVector(0, 30), new EVector(100, 30), new EVector(100, 31), new EVector(0, 31) }));
            Assert.False(s.IntersectsWith(new ERectangle(100, 100, 5, 5).ToPolygon()));
        }

        [Fact]
        public void EllipseHitsInsideItsRadii()
        {
            var e = new EllipseElement { RadiusX = 20, RadiusY = 10 };
            e.Transform.DoTranslate(100, 100);
            // The translation places the ellipse's bounding corner, which puts the centre at
            // 120,110. For 135,110: (15/20)² = 0.56 ≤ 1, inside. For 102,102: (18/20)² + (8/10)² =
            // 1.45 > 1, outside.
            Assert.True(e.HitTest(new EVector(135, 110)));
            Assert.False(e.HitTest(new EVector(102, 102)));
            Assert.True(e.IntersectsWith(new ERectangle(90, 90, 200, 200).ToPolygon()));
            Assert.False(e.IntersectsWith(new ERectangle(0, 0, 10, 10).ToPolygon()));
        }

        [Fact]
        public void ImageHitsItsRectangle()
        {
            var img = new ImageElement { Width = 40, Height = 30 };
            // The 40×30 image is first moved to 10,10, then turned 90° about that corner, so it
            // covers x −20..10 and y 10..50. 0,45 is inside, 30,20 is outside, and the small
            // rectangle at −5,30 overlaps it.
            img.Transform.DoTranslate(10, 10).DoRotate(90, new EVector(10, 10));
            Assert.True(img.HitTest(new EVector(0, 45)));
            Assert.False(img.HitTest(new EVector(30, 20)));
            Assert.True(img.IntersectsWith(new ERectangle(-5, 30, 3, 3).ToPolygon()));
        }

        [Fact]
        public void AnImageReadsAStreamOfNoFileWhole()
        {
            var bytes = File.ReadAllBytes(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "res", "play.png"));
            // With a stream and a null path, Data holds every byte of the stream.
            Assert.Equal(bytes, new ImageElement(new MemoryStream(bytes), null).Data);
        }

        [Fact]
        public void FileTypesMapBothWays()
        {
            // The mapping runs in both directions. For a type it gives its extensions with "cnp"
            // first, and for a path it reads the extension without regard to case.
            Assert.Equal("cnp", EFileTypeParser.Parse(EFileType.ePROJECT)[0]);
            Assert.Equal(EFileType.ePROJECT, EFileTypeParser.Parse("/a/board.cnp"));
            Assert.Equal(EFileType.ePROJECT, EFileTypeParser.Parse("board.ISPROJ"));
            Assert.Equal(EFileType.eIMAGE, EFileTypeParser.Parse("photo.JPG"));
            Assert.Equal(EFileType.eMOVIE, EFileTypeParser.Parse("clip.mp4"));
            Assert.Equal(EFileType.ePALETTE, EFileTypeParser.Parse("p.cnpi"));
            // An unknown extension maps to Any, and the All type has no extensions, so the result
            // is null.
            Assert.Equal(EFileType.Any, EFileTypeParser.Parse("notes.txt"));
            Assert.Null(EFileTypeParser.Parse(EFileType.All));
        }

        [Fact]
        public void GroupOfEveryElementRoundTripsThroughXml()
        {
            var g = new ElementGroup { IsTemporary = true, BackGroundStyle = PageBackgroundStyle.Gridded };
            g.Add(Stroke(1, 2, 3, 4));
            g.Add(Square(5, 6, 7));
            g.Add(new EllipseElement { RadiusX = 3, RadiusY = 4, Fill = EColor.Red });
            g.Add(new TextElement { Text = "Hello", IsBold = true });
            g.Add(new ImageElement { StringData = "AAEC", Width = 3, Height = 2 });
            var inner = new ElementGroup();
            inner.Add(new VideoElement("/v/clip.mp4"));
            g.Add(inner);
            // The serializer is built for the base CanvasElement, so every derived element kind
            // must deserialize through it.
            var ser = new XmlSerializer(typeof(CanvasElement));
            var w = new StringWriter();
            ser.Serialize(w, g);
            var back = (ElementGroup)ser.Deserialize(new StringReader(w.ToString()));

            // Each element is checked by one property of its own kind, and its position in the
            // group is kept.
            Assert.True(back.IsTemporary);
            Assert.Equal(PageBackgroundStyle.Grid, back.BackGroundStyle);
            Assert.Equal("3/4", ((StrokeElement)back[0]).Points[1].ToString());
            Assert.Equal(5, back[1].Transform.OffsetX);
            Assert.Equal("255,255,0,0", back[2].Fill.ToString());
            Assert.Equal("Hello", ((TextElement)back[3]).Text);
            Assert.Equal(new byte[] { 0, 1, 2 }, ((ImageElement)back[4]).Data);
            Assert.Equal("/v/clip.mp4", ((VideoElement)((ElementGroup)back[5])[0]).VideoFile);
            // Parents are set again after reading, down to the child of the nested group.
            Assert.Same(back, back[0].Parent);
            Assert.Same(back[5], ((ElementGroup)back[5])[0].Parent);
        }
    }
}
