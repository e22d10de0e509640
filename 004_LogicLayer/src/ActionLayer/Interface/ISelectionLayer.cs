/*
 * A pointer layer that also holds the current selection, both as one element and as an int-keyed
 * dictionary of elements, and can clear it.
 */
using System.Collections.Generic;
using TELVAREN.Tools.Maths;
using ComponentLayer.Elements.Interface;

namespace LogicLayer.ActionLayer.Interface
{
    public interface ISelectionLayer : IPointerActionLayer
    {
        ICanvasElement SelectedElement { get; set; }
        IDictionary<int,ICanvasElement> SelectedElementList { get; set; }
        void Deselect();
    }
}
