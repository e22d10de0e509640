using System;
using ComponentLayer.Elements.Interface;

namespace LogicLayer
{
    /// <summary>
    /// An element removed from the page or from a group on it; made before the removal, it keeps
    /// where the element stood. UnExecute puts it back there, Execute removes it again.
    /// </summary>
    public class RemoveCommand : ICommand
    {
        public CommandType Type { get { return CommandType.Remove; } }
        public DateTime Timestamp { get; set; }
        public ICanvasElement Element { get; set; }
        public ICanvasElement Container { get; set; }
        private int Index;

        public RemoveCommand(IElementPage page, ICanvasElement element)
        {
            Element = element;
            Container = element.Parent != null && element.Parent.IndexOf(element) >= 0 ? element.Parent : page;
            Index = Container.IndexOf(element);
        }

        public void Execute()
        {
            Index = PageEdit.Remove(Container, Element);
        }

        public void UnExecute()
        {
            Index = PageEdit.Insert(Container, Index, Element);
        }
    }
}
