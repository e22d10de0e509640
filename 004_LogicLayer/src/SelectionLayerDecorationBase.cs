/*
 * Gives the layers a base with selection state and a pointer-down flag: pressing sets IsDown,
 * releasing clears it, moving does nothing, and Deselect clears both the flag and the selected
 * element. The ActionUpdate event is declared but never raised here.
 */
using TELVAREN.Tools.Maths;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using LogicLayer.ActionLayer;
using LogicLayer.ActionLayer.Interface;
using System.Collections.Generic;

namespace LogicLayer
{
    public class SelectionLayerDecorationBase : ISelectionLayer, IPointerActionLayer
    {
        public event ActionUpdateEventHandler ActionUpdate;

        public virtual bool IsDown { get; set; }

        public ICanvasElement SelectedElement { get; set; }

        public IDictionary<int,ICanvasElement> SelectedElementList { get; set; }

        /// <summary>
        /// The selection dictionary starts out empty rather than null.
        /// </summary>
        public SelectionLayerDecorationBase()
        {
            SelectedElementList = new Dictionary<int,ICanvasElement>();
        }

        public virtual void Deselect()
        {
            IsDown = false;
            SelectedElement = null;
        }

        public virtual void PointerDown(int id, EVector p, object source)
        {
            IsDown = true;
        }

        public virtual void PointerMove(int id, EVector p, object source)
        {
        }


        public virtual void PointerUp(int id, EVector p, object source)
        {
            IsDown = false;
        }
    }
}
