/*
 * Editable text element contract: a canvas element with settable Text.
 */
using ComponentLayer.Elements.Interface;

namespace ComponentLayer
{
    public interface ITextEditElement:ICanvasElement,IInvalidateable
    {
        string Text { get; set; }
    }
}
