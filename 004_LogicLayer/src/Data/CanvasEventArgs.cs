/*
 * Carries the canvas element that an event reports as added; AddedElement can be replaced after
 * construction.
 */
using ComponentLayer.Elements.Interface;

namespace LogicLayer.Data
{
    public class CanvasEventArgs
    {
        public ICanvasElement AddedElement
        {
            get;
            set;
        }

        public CanvasEventArgs(ICanvasElement addedElement)
        {
            AddedElement = addedElement;
        }

    }
}
