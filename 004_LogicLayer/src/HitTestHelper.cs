using System.Collections.Generic;
using System.Linq;
using ComponentLayer.Elements.Interface;
using TELVAREN.Tools.Maths;

namespace LogicLayer
{
    public static class HitTestHelper
    {
        /// <summary>
        /// The topmost visible element of the page under the point, null for none. With
        /// handleStrokesAsFilled a stroke is hit anywhere inside the area it encloses.
        /// </summary>
        public static ICanvasElement HitTest(IElementPage root, EVector point, bool handleStrokesAsFilled)
        {
            for (int i = root.Children.Count - 1; i >= 0; i--)
            {
                ICanvasElement e = root.Children[i];
                if (!e.IsVisible || e.MarkedDeleted) continue;
                IStrokeElement stroke = e as IStrokeElement;
                if (e.HitTest(point) || (handleStrokesAsFilled && stroke != null && stroke.HitTestAsFilled(point)))
                {
                    return e;
                }
            }
            return null;
        }

        /// <summary>
        /// The visible elements of the page that the polygon touches, bottom first.
        /// </summary>
        public static List<ICanvasElement> IntersectsWith(IElementPage root, List<EVector> polygon)
        {
            return root.Children.Where(e => e.IsVisible && !e.MarkedDeleted && e.IntersectsWith(polygon)).ToList();
        }
    }
}
