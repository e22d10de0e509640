/*
 * Finds the element at a point, optionally treating strokes as filled, or every element that
 * intersects a polygon, as LassoLayer does with its outline points.
 */
using TELVAREN.Tools.Maths;
using ComponentLayer;
using ComponentLayer.Elements.Interface;
using System.Collections.Generic;

namespace LogicLayer
{
    public interface IHitTest
    {
        ICanvasElement HitTest(EVector p);
        ICanvasElement HitTest(EVector p, bool handleStrokesAsFilled);
        List<ICanvasElement> IntersectsWith(List<EVector> polygon);
    }
}
