/*
 * Places elements on the canvas through Add, AddToTopPanel or Delete, raises Removed, and includes
 * hit testing.
 */
using ComponentLayer.Elements.Interface;
using LogicLayer.Data;

namespace LogicLayer
{
    public interface IContainer : IHitTest
    {
        event CanvasEventHandler Removed;
        void Delete(ICanvasElement element);
        void AddToTopPanel(ICanvasElement element);
        void Add(ICanvasElement element);
    }
}
