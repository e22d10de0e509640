/*
 * Checks the geometry and helper routines one value at a time: `ERectangle` growth, hit tests and
 * corners, `EVector` rotation and arithmetic, polygon normalising and point containment, angle
 * conversion, quad corners, smoothing and MAC lookup. Each test builds its inputs by hand, and no
 * test depends on another.
 */
using System.Collections.Generic;
using System.Linq;
using TELVAREN.Tools;
using TELVAREN.Tools.Maths;
using Xunit;

namespace IntelliSpace.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void ExpandGrowsEverySide()
        {
            var r = new ERectangle(10, 20, 30, 40);
            r.Expand(2);
            // Each side moves out by 2, so the width and height grow by 4 (30→34, 20→18).
            Assert.Equal(new[] { 8.0, 18, 34, 44 }, new[] { r.X, r.Y, r.Width, r.Height });
        }

        [Fact]
        public void IntersectsOnOverlapAndTouchOnly()
        {
            var r = new ERectangle(0, 0, 10, 10);
            Assert.True(r.Intersects(new ERectangle(5, 5, 10, 10)));
            // A rectangle that starts exactly at x = 10 only touches the edge, and that still
            // counts as intersecting.
            Assert.True(r.Intersects(new ERectangle(10, 0, 5, 5)));
            Assert.False(r.Intersects(new ERectangle(11, 0, 5, 5)));
            // This rectangle spans y −6 to −1, so it ends above the top edge and does not meet it.
            Assert.False(r.Intersects(new ERectangle(0, -6, 5, 5)));
        }

        [Fact]
        public void ContainsIncludesEdges()
        {
            var r = new ERectangle(0, 0, 10, 10);
            // A point on the right edge counts as inside, while 0.5 beyond it does not.
            Assert.True(r.Contains(new EVector(10, 5)));
            Assert.False(r.Contains(new EVector(10.5, 5)));
        }

        [Fact]
        public void ToPolygonGivesCornersClockwise()
        {
            var p = new ERectangle(1, 2, 3, 4).ToPolygon();
            // The corners run top-left, top-right, bottom-right, bottom-left, with y growing
            // downward.
            Assert.Equal("1/2 4/2 4/6 1/6", string.Join(" ", p));
        }

        [Fact]
        public void VectorRotateAndAngleAreInDegrees()
        {
            var v = new EVector(1, 0).Rotate(90);
            Assert.Equal(0, v.X, 9);
            Assert.Equal(1, v.Y, 9);
            Assert.Equal(90, new EVector(1, 0).AngleBetween(new EVector(0, 1)), 9);
            Assert.Equal(-90, new EVector(0, 1).AngleBetween(new EVector(1, 0)), 9);
            // Rotating (2,1) by 180° about (1,1) reflects its offset (1,0) to (−1,0), which gives
            // (0,1).
            var r = new EVector(2, 1).Rotate(180, new EVector(1, 1));
            Assert.Equal(0, r.X, 9);
            Assert.Equal(1, r.Y, 9);
        }

        [Fact]
        public void VectorOperatorsAndInPlaceForms()
        {
            var a = new EVector(3, 4);
            Assert.Equal(5, a.Length);
            Assert.Equal("4/6", (a + new EVector(1, 2)).ToString());
            Assert.Equal("2/2", (a - new EVector(1, 2)).ToString());
            // `*` multiplies component by component, and none of these operators change `a`.
            Assert.Equal("6/12", (a * new EVector(2, 3)).ToString());
            Assert.Equal("3/4", a.ToString());
            // `_Add` changes `a` itself.
            a._Add(new EVector(1, 1));
            Assert.Equal("4/5", a.ToString());
        }

        [Fact]
        public void NormalizeShiftsToTheMinimumCorner()
        {
            var result = PolygonHelper.Normalize(new List<EVector> { new EVector(3, 5), new EVector(7, 2) });
            // Subtracts the minimum corner (3,2) from every point.
            Assert.Equal("0/3 4/0", string.Join(" ", result));
        }

        [Fact]
        public void PointInPolygonOnAConcavePolygon()
        {
            // A U shape: the notch between the arms is outside.
            var u = new[] { new EVector(0, 0), new EVector(3, 0), new EVector(3, 3), new EVector(2, 3),
                new EVector(2, 1), new EVector(1, 1), new EVector(1, 3), new EVector(0, 3) };
            Assert.True(GeometryHelper.PointInPolygon(new EVector(0.5, 2), u));
            Assert.True(GeometryHelper.PointInPolygon(new EVector(1.5, 0.5), u));
            // (1.5,2) lies in the notch between the arms, while (1.5,0.5) is in the base below it.
            Assert.False(GeometryHelper.PointInPolygon(new EVector(1.5, 2), u));
            Assert.False(GeometryHelper.PointInPolygon(new EVector(4, 1), u));
        }

        [Fact]
        public void AnglesConvertBothWays()
        {
            Assert.Equal(System.Math.PI, Angles.ToRadians(180), 9);
            Assert.Equal(45, Angles.ToDegrees(System.Math.PI / 4), 9);
        }

        [Fact]
        public void AQuadTakesEachPointAsOneCorner()
        {
            var diamond = new Quad(new List<EVector> { new EVector(0, 10), new EVector(10, 0), new EVector(20, 10), new EVector(10, 20) });
            var corners = new[] { diamond.TopLeft, diamond.TopRight, diamond.BottomRight, diamond.BottomLeft };
            // Each diamond point must become a different corner, with no corner taken twice.
            Assert.Equal(4, corners.Select(c => c.ToString()).Distinct().Count());
        }

        [Fact]
        public void TheAverageOfOneEntryIsThatEntry()
        {
            var one = new List<double[]> { new[] { 3.0, 4.0 } };
            Assert.Equal(new[] { 3.0, 4.0 }, Utils.Smoothing.Interpolation.AvgSmooth(one));
            Assert.Equal(new[] { 3.0, 4.0 }, Utils.Smoothing.Interpolation.AverageSmooth(one, 5));
        }

        [Fact]
        public void TheFirstMACIsAnAddressOfThisMachine()
        {
            // Reads every interface address under /sys/class/net, so this test runs only on Linux;
            // addresses are uppercased to match the helper's format.
            var addresses = System.IO.Directory.GetDirectories("/sys/class/net")
                .Select(d => System.IO.File.ReadAllText(System.IO.Path.Combine(d, "address")).Trim().ToUpperInvariant());
            string mac = InformationHelper.GetFirstMAC();
            Assert.NotEqual("00:00:00:00:00:00", mac);
            Assert.Contains(mac, addresses);
        }
    }
}
