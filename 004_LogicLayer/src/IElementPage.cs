/*
 * A page is both a group of elements and a canvas element. It keeps its own HistoryWorker for Undo
 * and Redo and raises Selected and Closed.
 */
using ComponentLayer;
using System;
using ComponentLayer.Elements.Interface;

namespace LogicLayer
{
    public interface IElementPage :  IElementGroup, ICanvasElement
    {
        void Select();
        void Close();
        void Undo();
        void Redo();

        HistoryWorker HistoryList { get; set; }
        event EventHandler Selected;
        event EventHandler Closed;
    }
}
