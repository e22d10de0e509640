/*
 * Base for layers that wrap another selection layer. Every property and pointer call is passed to
 * the wrapped layer, so the selection and IsDown live there and are shared by the whole stack of
 * wrappers. Updates raised by the wrapped layer are re-raised from this object's ActionUpdate with
 * their original sender. Subclasses raise their own updates through the OnActionUpdate overloads,
 * which send this object as sender and fill any omitted argument with null.
 */
using System.Collections.Generic;
using ComponentLayer.Elements.Interface;
using TELVAREN.Tools.Maths;
namespace LogicLayer.ActionLayer.Interface
{
    public abstract class SelectionLayerDecorator : ISelectionLayer
    {
        /// <summary>
        /// The wrapped layer; it owns every value read or written through this class.
        /// </summary>
        private ISelectionLayer SelectionLayer;

        #region IActionLayer Members
        public SelectionLayerDecorator(ISelectionLayer selectionLayer) : base()
        {
            this.SelectionLayer = selectionLayer;
            // selectionLayer must not be null, because subscribing dereferences it; the
            // subscription lets listeners on this decorator see updates from the inner layer as
            // well.
            this.SelectionLayer.ActionUpdate += this.HandleActionUpdate;
        }

        #endregion
        private void HandleActionUpdate(object sender, ActionUpdateEventArgs args)
        {
            // Without the null check, an event with no handlers would throw when invoked; the
            // sender is passed through unchanged, so forwarded updates still name the inner layer.
            if (ActionUpdate != null) ActionUpdate(sender, args);
        }

        #region IActionLayerDecorator Members

        public event ActionUpdateEventHandler ActionUpdate;

        public virtual ICanvasElement SelectedElement
        {
            set { SelectionLayer.SelectedElement = value; }
            get { return SelectionLayer.SelectedElement; }
        }
        public virtual IDictionary<int,ICanvasElement> SelectedElementList
        {
            set { SelectionLayer.SelectedElementList = value; }
            get { return SelectionLayer.SelectedElementList; }
        }
        public virtual bool IsDown
        {
            set { SelectionLayer.IsDown = value; }
            get { return SelectionLayer.IsDown; }
        }

        /// <summary>
        /// Subclasses such as LassoLayer call this base first, so the wrapped layer has handled the
        /// pointer before they read SelectedElement or IsDown.
        /// </summary>
        public virtual void PointerDown(int id, EVector p, object source)
        {
            SelectionLayer.PointerDown(id, p, source);
        }

        public virtual void PointerMove(int id, EVector p, object source)
        {
            SelectionLayer.PointerMove(id, p, source);
        }

        public virtual void PointerUp(int id, EVector p, object source)
        {
            SelectionLayer.PointerUp(id, p, source);
        }

        /// <summary>
        /// The fullest overload; each shorter overload below forwards here with null for the
        /// arguments it lacks.
        /// </summary>
        protected void OnActionUpdate(ActionType type, ActionState state, ICanvasElement selected, ComponentLayer.Attributes.ETransform transform, object args)
        {
            if (ActionUpdate != null) ActionUpdate(this, new ActionUpdateEventArgs(type, state, selected, transform, args));
        }

        protected void OnActionUpdate(ActionType type, ActionState state, ICanvasElement selected, ComponentLayer.Attributes.ETransform transform)
        {
            OnActionUpdate(type, state, selected, transform, null);
        }

        protected void OnActionUpdate(ActionType type, ActionState state, object args)
        {
            OnActionUpdate(type, state, null, null, args);

        }

        protected void OnActionUpdate(ActionType type, ActionState state, ICanvasElement selected)
        {
            OnActionUpdate(type, state, selected, null, null);
        }

        protected void OnActionUpdate(ActionType type, ActionState state)
        {
            OnActionUpdate(type, state, null, null, null);
        }


        public virtual void Deselect()
        {
            SelectionLayer.Deselect();
        }
        #endregion
    }
}
