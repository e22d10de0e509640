using TELVAREN.Tools.Maths;
using ComponentLayer.Elements.Interface;

namespace ComponentLayer.Attributes
{
    public enum EOrientation
    { Horizontal, Vertical }

    /// <summary>
    /// Carries the translation, scale and rotation of a transform change together with the point it
    /// is applied around.
    /// </summary>
    public delegate void TransformChangedEventHandler
        (object sender,
                        double deltaX, double deltaY,
                        double scaleX, double scaleY,

        double angle, EVector controlPoint );
}
