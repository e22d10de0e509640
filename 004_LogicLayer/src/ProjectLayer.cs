/*
 * Passes the project's add and remove notifications into the action stream as one-shot Add and
 * Remove actions that carry the event's element.
 */
using System.Collections.Generic;
using LogicLayer.ActionLayer.Interface;
using LogicLayer.Data;
using TELVAREN.Tools.Maths;
using ComponentLayer.Elements.Interface;

namespace LogicLayer
{
    public class ProjectLayer : SelectionLayerDecorator
    {
        public ProjectLayer(ISelectionLayer selection, IProject project)
            : base(selection)
        {
            // These handlers are anonymous methods, so they cannot be detached from the project
            // later.
            project.Added += delegate(object sender, CanvasEventArgs args)
            {
                OnActionUpdate(ActionType.Add, ActionState.Once, args.AddedElement);
            };
            project.Removed += delegate(object sender, CanvasEventArgs args)
            {
                OnActionUpdate(ActionType.Remove, ActionState.Once, args.AddedElement);
            };
        }
    }
}
