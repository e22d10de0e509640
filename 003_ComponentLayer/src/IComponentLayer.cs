/*
 * Declares two interfaces: one for objects that take a click position, and one for a group element
 * with indexed children, a concrete-typed child array, and a page background style and image.
 */
using System.Collections.Generic;
using ComponentLayer.Elements.Interface;
using ComponentLayer.Elements;
using TELVAREN.Tools.Maths;
namespace ComponentLayer
{
    public interface IClickable
    {
        void Clicked(EVector pos);
    }
    public interface IElementGroup : ICanvasElement, IInvalidateable
    {
        CanvasElement[] ConcreteChildren { get; set; }
        List<ICanvasElement> Children { get; set; }
        ICanvasElement this[int index] { get; set; }
        PageBackgroundStyle BackGroundStyle { get; set; }
        ImageElement BackGroundImage { get; set; }
    }
}
