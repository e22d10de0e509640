/*
 * Deletes the selected element through a trash icon and lets the icon be dragged around. A press
 * on the icon starts dragging it, and any other press goes to the inner layer, which may select an
 * element. A release over the icon marks that selection deleted and deselects it. Dropping a
 * dragged element on the icon, or tapping the icon while something is selected, both delete it.
 */
using TELVAREN.Tools.Maths;
using ComponentLayer;
using ComponentLayer.Attributes;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using LogicLayer.ActionLayer.Interface;

namespace LogicLayer.ActionLayer
{
    public class TrashbinLayer : SelectionLayerDecorator
    {
        private ICanvasElement Icon;

        private EVector StartPoint;
        private EVector InitialPoint;

        private bool IsMoving;
        /// <summary>
        /// Saved after each press that is not on the icon and restored on release. An icon press
        /// does not clear it, so a tap on the icon still finds the element selected by the earlier
        /// press.
        /// </summary>
        private ICanvasElement BufferSelection;

        public TrashbinLayer(ISelectionLayer selectionLayer, ICanvasElement icon)
            : base(selectionLayer)
        {
            Icon = icon;
        }

        public override void PointerDown(int id, TELVAREN.Tools.Maths.EVector p, object source)
        {
            InitialPoint = p;
            if (Icon.HitTest(p))
            {
                IsMoving = true;
                StartPoint = p;

                OnActionUpdate(ActionType.Trash, ActionState.Start);
            }
            else
            {
                base.PointerDown(id, p, source);
                BufferSelection = SelectedElement;
            }
        }

        public override void PointerMove(int id, TELVAREN.Tools.Maths.EVector p, object source)
        {
            if (IsMoving)
            {
                // The icon moves by the step since the last event, and StartPoint moves with it.
                EVector diff = p.Sub(StartPoint);
                Icon.Transform.DoTranslate(diff);
                StartPoint = p;
                OnActionUpdate(ActionType.Trash, ActionState.Change);
            }
            else
            {
                base.PointerMove(id, p, source);
            }
        }

        public override void PointerUp(int id, TELVAREN.Tools.Maths.EVector p, object source)
        {
            if (BufferSelection != null)
            {
                SelectedElement = BufferSelection;
            }
            if (SelectedElement != null)
            {
                // After an icon drag, the deletion counts only if the pointer ended less than 5
                // units from where it was pressed. A press at (10,10) released at (13,14), a
                // distance of 5, does not delete.
                if (!IsMoving || InitialPoint.Sub(p).Length < 5)
                {
                    if (Icon.HitTest(p))
                    {
                        // The element is marked and not removed. The inner layer then handles the
                        // release, and Deselect clears the selection.
                        SelectedElement.MarkedDeleted = true;
                        IsMoving = false;
                        BufferSelection = null;
                        base.PointerUp(id, p, source);
                        OnActionUpdate(ActionType.Trash, ActionState.Finish, SelectedElement);
                        // Nothing stays selected, as after the Trash button.
                        Deselect();
                        return;
                    }
                }
            }
            // The release that ends an icon drag is not passed to the inner layer, because that
            // layer never received the matching press.
            if (IsMoving)
            {
                IsMoving = false;
            }
            else
            {
                base.PointerUp(id, p, source);
            }
        }
    }
}
