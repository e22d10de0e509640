/*
 * Carries the details of an action update to event handlers: the kind of action, its state, the
 * element it concerns, a transform and a free-form argument object. The shorter constructors pass
 * null for the missing values through to the full one.
 */
using ComponentLayer.Attributes;
using ComponentLayer.Elements.Interface;
using LogicLayer.ActionLayer;
using System;

namespace LogicLayer
{
    public class ActionUpdateEventArgs : EventArgs
    {
        public ICanvasElement SelectedElement { get; set; }
        public ActionType Type { get; set; }
        public ActionState State { get; set; }
        public ETransform Transform { get; set; }
        public object Args { get; set; }

        public ActionUpdateEventArgs(ActionType type, ActionState state, ICanvasElement element, ETransform transform, object args)
        {
            Type = type;
            State = state;
            SelectedElement = element;
            Transform = transform;
            Args = args;
        }

        public ActionUpdateEventArgs(ActionType type, ActionState state, ICanvasElement element)
            : this(type, state, element, null, null)
        { }

        public ActionUpdateEventArgs(ActionType type, ActionState state)
            : this(type, state, null)
        { }

        public override string ToString()
        {
            // Null members format as empty text, so the string still names every field.
            return String.Format("[ActionUpdateEventArgs: SelectedElement={0}, Type={1}, State={2}, Transform={3}, Args={4}]", SelectedElement, Type, State, Transform, Args);
        }
    }
}
