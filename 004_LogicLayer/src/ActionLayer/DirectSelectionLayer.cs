/*
 * Selects single elements by hit-testing pointer presses against Owner and reports them through
 * OnActionUpdate. PointerDown picks or keeps an element and records it per pointer id. PointerMove
 * marks the gesture as moved once the pointer strays more than 5 units. PointerUp decides whether
 * the element stays selected and may fire a click. StartPoint, HasMoved and IsDrag carry state
 * from press to release and are reset by each PointerUp, and page elements are never kept as a
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LogicLayer.ActionLayer.Interface;
using TELVAREN.Tools;
using TELVAREN.Tools.Maths;
using ComponentLayer.Elements.Interface;
using ComponentLayer.Attributes;
using ComponentLayer.Elements;

namespace LogicLayer.ActionLayer
{
    public class DirectSelectionLayer : SelectionLayerDecorator
    {
        public IHitTest Owner { get; set; }
        EVector StartPoint;
        bool HasMoved = false;
        /// <summary>
        /// Cleared by a press inside the current selection, so moving that element does not drop
        /// the selection on release.
        /// </summary>
        bool IsDrag = true;

        public DirectSelectionLayer(ISelectionLayer selection, IHitTest owner)
            : base(selection)
        {
            Owner = owner;
        }

        public override void PointerDown(int id, EVector p, object source)
        {
            base.PointerDown(id, p, source);
            if (Owner != null)
            {
                StartPoint = p.Clone;
                IsDown = true;
                if (SelectedElement != null)
                {
                    ERectangle bounds = new ERectangle(new EVector(), new ESize(SelectedElement.Width, SelectedElement.Height));
                    bounds = SelectedElement.Transform.TransformBounds(bounds);
                    // A press outside the current element's transformed bounds hit-tests again;
                    // hitting nothing or a page deselects and raises the Deselect update.
                    if(!bounds.Contains(p)){
                        SelectedElement = Owner.HitTest(p);
                        if (SelectedElement == null || SelectedElement is IElementPage) {
                            base.OnActionUpdate(ActionType.Selection, ActionState.Deselect);
                            SelectedElement = null;
                        }

                    }
                    else
                    {
                        OnActionUpdate(ActionType.Selection, ActionState.Select, SelectedElement);
                        IsDrag = false;
                    }
                }
                else
                {
                    SelectedElement = Owner.HitTest(p);
                    if (SelectedElement is IElementPage)
                    {
                        SelectedElement = null;
                    }
                }
                // Remembers which element each pointer id pressed; PointerUp removes the entry.
                if (!SelectedElementList.ContainsKey(id))
                {
                    SelectedElementList.Add(id, SelectedElement);
                }
                else
                {
                    SelectedElementList[id] = SelectedElement;
                }
            }
        }

        public override void PointerMove(int id, TELVAREN.Tools.Maths.EVector p, object source)
        {
            base.PointerMove(id, p, source);
            if (Owner != null && SelectedElement != null && IsDown && !HasMoved)
            {
                // Once true, HasMoved stays set until PointerUp, even if the pointer comes back.
                if ((StartPoint.Sub(p)).Length > 5)
                {
                    HasMoved = true;
                }
            }

        }

        public override void PointerUp(int id, EVector p, object source)
        {
            base.PointerUp(id, p, source);
            if (SelectedElementList.ContainsKey(id))
            {
                SelectedElementList.Remove(id);
            }
            // && binds tighter than ||, so a page is always dropped. Otherwise the selection is
            // dropped only when Owner and StartPoint are set, IsDrag is still true, and the
            // pointer moved more than 5 units.
            if (Owner != null && StartPoint != null && IsDrag && (HasMoved || (StartPoint.Sub(p)).Length > 5) || SelectedElement is IElementPage)
            {
                SelectedElement = null;
            }
            if (SelectedElement != null)
            {
                OnActionUpdate(ActionType.Selection, ActionState.Select, SelectedElement);
            }
            IsDown = false;
            IsDrag = true;
            HasMoved = false;

            // Exactly 5 units of travel neither clears a drag selection above nor counts as a
            // click here, because the tests are > 5 and < 5.
            if (StartPoint != null && (StartPoint.Sub(p)).Length < 5 && SelectedElement != null && SelectedElement is ComponentLayer.IClickable)
            {
                (SelectedElement as ComponentLayer.IClickable).Clicked(p);
            }
        }

        public override void Deselect()
        {
            SelectedElement = null;
            SelectedElementList.Clear();
        }


    }

}
