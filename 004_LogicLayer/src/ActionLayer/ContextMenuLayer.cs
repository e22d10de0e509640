/*
 * Shows a menu for the selection kept by the wrapped selection layer. The menu starts hidden,
 * appears beside the selected element when a pointer is released, and hides again on the next
 * press or on Deselect.
 */
using System.Linq;
using ComponentLayer.Elements.Interface;
using LogicLayer.ActionLayer.Interface;
using TELVAREN.Tools;
using TELVAREN.Tools.Maths;
using ComponentLayer.Attributes;

namespace LogicLayer.ActionLayer
{
    public class ContextMenuLayer : SelectionLayerDecorator
    {
        IMenuElement Menu;
        public ContextMenuLayer(ISelectionLayer selectionLayer, IMenuElement menu)
            : base(selectionLayer)
        {
            Menu = menu;
            Menu.IsVisible = false;
        }

        public override void PointerDown(int id, EVector p, object source)
        {
            base.PointerDown(id, p, source);
            // A visible menu is hidden on every press, and the Deselect update is raised only if
            // the menu was showing.
            if (Menu.IsVisible)
            {
                Menu.IsVisible = false;
                OnActionUpdate(ActionType.ContextMenu, ActionState.Deselect);
            }
        }

        public override void PointerUp(int id, EVector p, object source)
        {
            base.PointerUp(id, p, source);
            if (SelectedElement != null)
            {
                Menu.SelectedElement = SelectedElement;
                ERectangle bounds = new ERectangle(new EVector(), new ESize(SelectedElement.Width, SelectedElement.Height));
                bounds = SelectedElement.Transform.TransformBounds(bounds);
                // Offsets the menu 10 units up and left of the element's transformed top-left
                // corner, so bounds at (100, 50) give (90, 40).
                Menu.Transform = new ETransform().DoTranslate(bounds.Position.X-10,bounds.Position.Y-10);
                Menu.IsVisible = true;
                OnActionUpdate(ActionType.ContextMenu, ActionState.Select);
            }
        }

        public override void Deselect()
        {
            Menu.IsVisible = false;
            base.Deselect();
        }

    }
}
