/*
 * Extends the canvas element contract with two radii and a start and end angle.
 */
namespace ComponentLayer.Elements.Interface
{
    public interface IEllipseElement : ICanvasElement,IInvalidateable
    {
        double RadiusX { get; set; }
        double RadiusY { get; set; }
        double StartAngle { get; set; }
        double EndAngle { get; set; }


    }
}
