using System;
using ComponentLayer.Elements.Interface;

namespace LogicLayer
{
    /// <summary>
    /// An element added to a page: UnExecute takes it off the page, Execute puts it back where it
    /// was.
    /// </summary>
    public class AddCommand : ICommand
    {
        public CommandType Type { get { return CommandType.Add; } }
        public DateTime Timestamp { get; set; }
        public ICanvasElement Element { get; set; }
        public ICanvasElement Container { get; set; }
        private int Index = -1;

        public AddCommand(IElementPage page, ICanvasElement element)
        {
            Element = element;
            Container = page;
        }

        public void Execute()
        {
            Index = PageEdit.Insert(Container, Index, Element);
        }

        public void UnExecute()
        {
            Index = PageEdit.Remove(Container, Element);
        }
    }

    /// <summary>
    /// Puts an element into, or takes it out of, the group that holds it, keeping its place.
    /// </summary>
    internal static class PageEdit
    {
        /// <summary>
        /// Inserts at index, or appends when the index is past the end or -1; returns the index.
        /// </summary>
        public static int Insert(ICanvasElement container, int index, ICanvasElement element)
        {
            int present = container.IndexOf(element);
            if (present >= 0) return present;
            if (index < 0 || index > container.Count) index = container.Count;
            container.Insert(index, element);
            return index;
        }

        /// <summary>
        /// Removes the element and returns the index it had, -1 when it was not there.
        /// </summary>
        public static int Remove(ICanvasElement container, ICanvasElement element)
        {
            int index = container.IndexOf(element);
            container.Remove(element);
            return index;
        }
    }
}
