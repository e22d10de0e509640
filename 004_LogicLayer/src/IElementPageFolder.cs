/*
 * A folder groups pages and tracks CurrentPage. Pages are selected or closed by index and added
 * singly or from a group, with events for switches, deletions and additions. UpdateSource links an
 * action layer, and SerializableType gives a CanvasElement form.
 */
using System;
using ComponentLayer;
using ComponentLayer.Elements.Interface;

namespace LogicLayer
{
    public interface IElementPageFolder : IElementGroup , ICanvasElement
    {
        event EventHandler PageSwitched;
        event EventHandler PageDeleted;
        event EventHandler PageAdded;

        IElementPage CurrentPage { get; set; }
        /// <summary>
        /// The action layer whose updates go into the pages' histories.
        /// </summary>
        ActionLayer.IActionLayer UpdateSource { get; set; }
        void SelectPage(int index);
        void ClosePage(int index);
        void NewPage(IElementPage egroup);
        void AddPages(IElementGroup pageGroup);
        void Dispose();
        CanvasElement SerializableType { get; }
    }
}
