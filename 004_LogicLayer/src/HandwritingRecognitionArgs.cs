/*
 * Holds a group of strokes together with a text element; both are set in the constructor and can
 * be replaced later.
 */
using ComponentLayer;

namespace LogicLayer
{
    public class HandwritingRecognitionArgs
    {
        public IElementGroup Strokes { get; set; }
        public ITextElement Text { get; set; }

        public HandwritingRecognitionArgs(IElementGroup strokes, ITextElement text)
        {
            this.Strokes = strokes;
            this.Text = text;
        }
    }
}
