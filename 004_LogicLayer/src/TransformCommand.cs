using System;
using ComponentLayer.Attributes;
using ComponentLayer.Elements.Interface;

namespace LogicLayer
{
    /// <summary>
    /// A move, scale or rotation, made after it: Execute sets the current transform, UnExecute
    /// the one from before.
    /// </summary>
    public class TransformCommand : ICommand
    {
        public CommandType Type { get { return CommandType.Transform; } }
        public DateTime Timestamp { get; set; }
        public ICanvasElement Element { get; set; }
        public ETransform Current { get; set; }
        public ETransform Previous { get; set; }

        public TransformCommand(ICanvasElement element, ETransform current, ETransform fromBuffer)
        {
            Element = element;
            Current = current;
            Previous = fromBuffer;
        }

        public void Execute()
        {
            Element.Transform = Current.Clone();
        }

        public void UnExecute()
        {
            Element.Transform = Previous.Clone();
        }
    }
}
