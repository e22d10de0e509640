/*
 * Wraps a menu element as a canvas element whose visibility drives a native context menu. Showing
 * it sends the headers of the visible children, together with the element's translation, to the Qt
 * interface, and hiding it hides that menu. The constructor subscribes to the Qt interface's
 * selection event. The handler maps the chosen index back to a visible child, clicks it, and then
 * deselects and redraws. Header, children and selected element are all read from, or written to,
 * the wrapped menu element.
 */
using System;
using ComponentLayer.Elements.Interface;
using ComponentLayer.Elements;
using System.Collections.Generic;
using TELVAREN.Tools.Maths;
using LogicLayer;

namespace TELVAREN.IntelliSpace.Qt
{
    public class MenuAdapter : ElementAdapter, ComponentLayer.Elements.Interface.IMenuElement, ISerializableElement
    {
        MenuElement InnerMenuElement;

        public override bool IsVisible
        {
            get
            {
                return base.IsVisible;
            }
            set
            {
                base.IsVisible = value;
                if (value)
                {
                    // With no inner menu, Children is null and no menu is shown, although base
                    // visibility is still set.
                    if (Children != null)
                    {
                        List<String> headers = new List<string>();
                        foreach (IMenuElement child in Children)
                        {
                            if (child.IsVisible)
                            {
                                headers.Add(child.Header);
                            }
                        }
                        // Example: children A (visible), B (hidden) and C (visible) send the
                        // headers A and C, which the selection handler receives as indices 0 and
                        // 1.
                        QtInterface.Instance.SetContextMenu(headers, Transform.Translation);
                    }
                }
                else
                {
                    QtInterface.Instance.HideContextMenu();
                }
            }
        }

        public MenuAdapter(MenuElement menu)
            : base(menu)
        {
            InnerMenuElement = menu;
            this.Header = menu.Header;
            // The index counts the entries shown, which are the visible children only.
            QtInterface.Instance.ContextMenuItemSelected += (object source, IndexSelectedEventArgs args) =>
            {
                List<IMenuElement> shown = Children.FindAll(child => child.IsVisible);
                // An index beyond the visible entries clicks nothing, yet the selection is still
                // cleared and the canvas redrawn. Each adapter that is constructed adds its own
                // handler to the singleton's event.
                if (args.Index < shown.Count)
                {
                    shown[args.Index].OnClick();
                }
                LayerFacade.Instance.Deselect();
                LayerFacade.Instance.Redraw();
            };
        }

        public void OnClick()
        {
            InnerMenuElement.OnClick();
        }

        public string Header
        {
            get
            {
                return InnerMenuElement.Header;
            }
            set
            {
                InnerMenuElement.Header = value;
            }
        }

        public List<IMenuElement> Children
        {
            get
            {
                if (InnerMenuElement != null)
                {
                    return InnerMenuElement.Children;
                }
                return null;
            }
        }

        public ICanvasElement SelectedElement
        {
            get
            {
                return InnerMenuElement.SelectedElement;
            }
            set
            {
                // After the inner element takes the selection, its visibility is copied through
                // the IsVisible setter, which may show or hide the native menu. Then every child
                // receives the same element.
                InnerMenuElement.SelectedElement = value;
                Header = InnerMenuElement.Header;
                IsVisible = InnerMenuElement.IsVisible;
                foreach (IMenuElement me in Children)
                {
                    me.SelectedElement = value;
                }
            }
        }

        public override void Add(ICanvasElement e)
        {
            base.Add(e);
        }

        public ComponentLayer.Elements.Interface.CanvasElement SerializableType
        {
            get { return null; }
        }

    }
}
