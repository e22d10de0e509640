/*
 * Menu entry that either makes a permanent group from a temporary one or dissolves a permanent
 * group, depending on the attached element. The SelectedElement setter picks the label, the
 * IsUngroup mode and the visibility, and OnClick relies on it having run. Both actions take the
 * group's children out and delete the group from the project. The children are then added back
 * either inside a new group or one by one.
 */
using System.Collections.Generic;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using LogicLayer.Data;

namespace LogicLayer.Elements
{
    public class GroupMenu : MenuElement
    {
        IProject Factory;
        /// <summary>
        /// Set only by the SelectedElement setter; true means a click dissolves the group.
        /// </summary>
        bool IsUngroup;

        public GroupMenu(IProject factory) {
            Factory = factory;
            _Header = "Group";
        }

        public override ICanvasElement SelectedElement
        {
            get
            {
                return base.SelectedElement;
            }
            set
            {
                base.SelectedElement = value;
                if (value is ElementGroup)
                {
                    IsVisible = true;
                    if ((value as ElementGroup).IsTemporary)
                    {
                        _Header = "Group";
                        IsUngroup = false;
                    }
                    else
                    {
                        _Header = "Ungroup";
                        IsUngroup = true;
                    }
                }
                else {
                    // Any element that is not a group hides the entry.
                    IsVisible = false;
                }
            }
        }

        public event ActionUpdateEventHandler Update;

        public override void OnClick()
        {
            if (SelectedElement is ElementGroup)
            {
                if (!IsUngroup)
                {
                    // A fresh group replaces the temporary one, and IsTemporary false makes the
                    // setter offer Ungroup for it next time.
                    ElementGroup group = new ElementGroup();
                    group.IsTemporary = false;
                    // Children are copied first, so Delete and Add never run while Children is
                    // being enumerated.
                    List<ICanvasElement> list = new List<ICanvasElement>();
                    foreach (ICanvasElement item in (SelectedElement as ElementGroup).Children)
                    {
                        list.Add(item);
                    }
                    Factory.Delete(SelectedElement);
                    foreach (ICanvasElement item in list)
                    {
                        group.Add(item);
                    }
                    Factory.Add(group);
                    if (Update != null)
                    {
                        Update(this, new ActionUpdateEventArgs(ActionType.Group, ActionState.Finish, group));
                    }
                }
                else
                {
                    List<ICanvasElement> list = new List<ICanvasElement>();
                    foreach (ICanvasElement item in (SelectedElement as ElementGroup).Children)
                    {
                        list.Add(item);
                    }
                    Factory.Delete(SelectedElement);
                    foreach (ICanvasElement item in list)
                    {
                        Factory.Add(item);
                    }
                    if (Update != null)
                    {
                        // Reports the removed group itself rather than its children.
                        Update(this, new ActionUpdateEventArgs(ActionType.UnGroup, ActionState.Finish, SelectedElement));
                    }
                }
            }
        }
    }
}
