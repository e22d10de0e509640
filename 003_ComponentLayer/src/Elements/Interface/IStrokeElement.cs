/*
 * Freehand stroke contract: points edited one at a time, then closed or finished, with a pen
 * style, a dash array and a filled hit test.
 */
using System.Collections.Generic;
using TELVAREN.Tools.Maths;

namespace ComponentLayer.Elements.Interface
{
    /// <summary>
    /// Only two distinct values: Standard, Regular, PenNormal and Solid equal BallPointPen, and
    /// Highlighter equals MarkerPen.
    /// </summary>
    public enum PenStyle
    {
        MarkerPen,
        BallPointPen,
        Standard = BallPointPen,
        Regular = BallPointPen,
        PenNormal = BallPointPen,
        Solid = BallPointPen,
        Highlighter = MarkerPen
    }

    public interface IStrokeElement:ICanvasElement,IInvalidateable
    {
        PenStyle Pen { get; set; }
        void Add(EVector point);
        void RemoveAt(int index);
        void CloseStroke();
        void FinishStroke();
        void InsertPoint(int index, EVector point);

        EVector this[int index] { get; set; }
        List<EVector> Points { get; }
        double[] StrokeDashArray { get; set; }
        bool HitTestAsFilled(EVector point);

    }

}
