/*
 * An abstract menu node that keeps child menu items in Children, apart from the canvas container
 * methods. It reports zero size, and OnClick does nothing unless a subclass overrides it. Add and
 * Remove act only on IMenuElement items.
 */
using System.Collections.Generic;
using ComponentLayer;
using TELVAREN.Tools.Maths;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
namespace ComponentLayer.Elements
{
    public abstract class MenuElement : CanvasElement, IMenuElement
    {
        private List<IMenuElement> _Children;
        public List<IMenuElement> Children
        {
            get
            {
                return this._Children;
            }
        }

        public MenuElement()
        {
            this._Children = new List<IMenuElement>();
        }
        public override void Add(ICanvasElement e)
        {
            // Elements that are not menu elements are silently ignored.
            if (e is IMenuElement)
            {
                this.Children.Add(e as IMenuElement);
            }
        }

        public override void Remove(ICanvasElement e)
        {
            if (e is IMenuElement)
            {
                this.Children.Remove(e as IMenuElement);
            }
        }

        public override void Clear()
        {
            this.Children.Clear();
        }

        /// <summary>
        /// SelectedElement is a plain property; nothing here sets it.
        /// </summary>
        public virtual ICanvasElement SelectedElement 
        {  get; set; }

        protected string _Header;
        public virtual string Header
        {
            get 
            {
                return _Header;
            }
            set 
            {
                _Header = value;
            }
        }

        public virtual void OnClick()
        {
        }

        /// <summary>
        /// Count and IndexOf are not overridden, so they still report 0 and -1 however many
        /// children there are; read Children instead.
        /// </summary>
        public override double Width
        {
            get
            {
                return 0;
            }
        }

        public override double Height
        {
            get
            {
                return 0;
            }
        }
    }
}
