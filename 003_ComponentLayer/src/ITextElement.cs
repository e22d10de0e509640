/*
 * Text element contract: text with point size, font family, bold, italic and underline flags, and
 * a TextInfo.
 */
namespace ComponentLayer
{
    using Elements.Interface;

    public interface ITextElement:ICanvasElement,IInvalidateable
    {
        string Text { get; set; }

        int PointSize { get; set; }

        string FontFamily { get; set; }

        bool IsBold { get; set; }

        bool IsItalic { get; set; }

        bool IsUnderline { get; set; }

        TextInfo Info{get;set;}
    }
}
