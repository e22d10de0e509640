/*
 * Holds one fill or stroke colour change for the undo history: the constructor stores Clone
 * results of the new and the old colour, and Execute or UnExecute passes a further Clone of one of
 * them to the element, setting Fill when IsFill is true and Stroke otherwise.
 */
using System;
using ComponentLayer;
using ComponentLayer.Elements.Interface;

namespace LogicLayer
{
    /// <summary>
    /// A stroke or fill colour change, made after the change: Execute sets the new colour,
    /// UnExecute the colour before the change.
    /// </summary>
    public class BrushCommand : ICommand
    {
        public CommandType Type { get { return CommandType.Brush; } }
        public DateTime Timestamp { get; set; }
        public ICanvasElement Element { get; set; }
        public EColor Color { get; set; }
        public EColor PrevColor { get; set; }
        public bool IsFill { get; set; }

        public BrushCommand(ICanvasElement element, EColor newColor, EColor oldColor, bool isFill)
        {
            Element = element;
            Color = newColor == null ? null : newColor.Clone;
            PrevColor = oldColor == null ? null : oldColor.Clone;
            IsFill = isFill;
        }

        public void Execute()
        {
            Apply(Color);
        }

        public void UnExecute()
        {
            Apply(PrevColor);
        }

        private void Apply(EColor color)
        {
            // A null colour is passed on as null, so undoing a change from no colour clears the
            // fill or stroke again.
            EColor c = color == null ? null : color.Clone;
            if (IsFill) Element.Fill = c;
            else Element.Stroke = c;
        }
    }
}
