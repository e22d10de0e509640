/*
 * Polygon contract: points reachable as a whole list, by index, or appended one at a time.
 */
using System.Collections.Generic;
using TELVAREN.Tools.Maths;

namespace ComponentLayer.Elements.Interface
{
    public interface IPolygonElement: ICanvasElement, IInvalidateable
    {
        void AddPoint(EVector p);

        EVector this[int index] { get; set; }
        List<EVector> Points { get; set; }
    }
}
