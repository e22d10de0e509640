using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TELVAREN.Tools;
using TELVAREN.Tools.Maths;
using ComponentLayer.Attributes;
using ComponentLayer.Elements.Interface;

namespace ComponentLayer.Elements
{
    /// <summary>
    /// A group of elements. Its bounds are those of its children, its transform starts at their
    /// top-left corner, and every change made through that transform is applied to each child.
    /// A real Add makes the group the parent of a child that has none, while a child that already
    /// stands on a page or in a group keeps its parent, so a group made only to draw, measure or
    /// copy elements does not take them over; a virtual Add only lists the child.
    /// </summary>
    public class ElementGroup : CanvasElement, IElementGroup
    {
        private List<ICanvasElement> _Children = new List<ICanvasElement>();
        private bool _IsVisible = true;

        /// <summary>
        /// Marks a group that only gathers a selection, as opposed to one the user made.
        /// </summary>
        public bool IsTemporary { get; set; }

        public PageBackgroundStyle BackGroundStyle { get; set; }

        public ElementGroup()
        {
            BackGroundStyle = PageBackgroundStyle.None;
        }

        public ImageElement BackGroundImage { get; set; }

        [XmlIgnore]
        public List<ICanvasElement> Children
        {
            get { return _Children; }
            set { _Children = value ?? new List<ICanvasElement>(); }
        }

        /// <summary>
        /// The children in their saved form: an adapter is saved as the element it wraps. Setting
        /// it replaces the children and makes this group their parent.
        /// </summary>
        public CanvasElement[] ConcreteChildren
        {
            get
            {
                return Children.Select(c => c is ISerializableElement ? (c as ISerializableElement).SerializableType : c as CanvasElement)
                    .Where(c => c != null).ToArray();
            }
            set
            {
                Children = new List<ICanvasElement>();
                if (value != null) foreach (CanvasElement c in value) Add(c);
            }
        }

        [XmlIgnore]
        public ICanvasElement this[int index]
        {
            get { return Children[index]; }
            set
            {
                Children[index] = value;
                value.Parent = this;
            }
        }

        public override void Add(ICanvasElement e)
        {
            Add(e, false);
        }

        public override void Add(ICanvasElement e, bool virtually)
        {
            Children.Add(e);
            if (!virtually && e.Parent == null) e.Parent = this;
        }

        public override void Insert(int index, ICanvasElement e)
        {
            Children.Insert(index, e);
            e.Parent = this;
        }

        public override int IndexOf(ICanvasElement e)
        {
            return Children.IndexOf(e);
        }

        public override void Remove(ICanvasElement e)
        {
            if (Children.Remove(e) && e.Parent == this) e.Parent = null;
        }

        public override void Clear()
        {
            foreach (ICanvasElement e in Children.Where(c => c.Parent == this).ToList()) e.Parent = null;
            Children.Clear();
        }

        public override int Count
        {
            get { return Children.Count; }
        }

        /// <summary>
        /// True for the group itself and for any element at any depth below it.
        /// </summary>
        public override bool Contains(ICanvasElement e)
        {
            return this == e || Children.Any(c => c.Contains(e));
        }

        /// <summary>
        /// Visits the group and every element below it. startFromTop visits each group before its
        /// children, otherwise after them; invert visits the children last to first, that is from
        /// the topmost down.
        /// </summary>
        public override void Execute(VisitorDel d, bool startFromTop, bool invert)
        {
            Execute(d, startFromTop, invert, false);
        }

        /// <summary>
        /// With skipFixedGroup, a group below this one that the user made (not temporary) is
        /// visited as a whole, without its children.
        /// </summary>
        public virtual void Execute(VisitorDel d, bool startFromTop, bool invert, bool skipFixedGroup)
        {
            if (startFromTop) d(this);
            List<ICanvasElement> list = new List<ICanvasElement>(Children);
            if (invert) list.Reverse();
            foreach (ICanvasElement c in list)
            {
                ElementGroup g = c as ElementGroup;
                if (g != null && !(skipFixedGroup && !g.IsTemporary))
                    g.Execute(d, startFromTop, invert, skipFixedGroup);
                else if (g != null)
                    d(g);
                else
                    c.Execute(d, false, invert);
            }
            if (!startFromTop) d(this);
        }

        public override bool HitTest(EVector point)
        {
            return Children.Any(c => c.HitTest(point));
        }

        public override bool IntersectsWith(List<EVector> polygon)
        {
            return Children.Any(c => c.IntersectsWith(polygon));
        }

        public override bool IsVisible
        {
            get { return _IsVisible; }
            set
            {
                _IsVisible = value;
                foreach (ICanvasElement c in Children) c.IsVisible = value;
            }
        }

        /// <summary>
        /// Marking a group for removal marks every element in it.
        /// </summary>
        public override bool MarkedDeleted
        {
            get { return base.MarkedDeleted; }
            set
            {
                base.MarkedDeleted = value;
                foreach (ICanvasElement c in Children) c.MarkedDeleted = value;
            }
        }

        /// <summary>
        /// The page area the children cover, their stroke included; empty at the origin for no
        /// children.
        /// </summary>
        public ERectangle Bounds
        {
            get
            {
                if (Children.Count == 0) return new ERectangle();
                List<ERectangle> all = Children.Select(c => c.Transform.TransformBounds(new ERectangle(
                    -c.StrokeThickness, -c.StrokeThickness, c.Width + 2 * c.StrokeThickness, c.Height + 2 * c.StrokeThickness))).ToList();
                double minx = all.Min(r => r.X), miny = all.Min(r => r.Y);
                return new ERectangle(minx, miny, all.Max(r => r.X + r.Width) - minx, all.Max(r => r.Y + r.Height) - miny);
            }
        }

        public override double Width
        {
            get { return Bounds.Width; }
            set { }
        }

        public override double Height
        {
            get { return Bounds.Height; }
            set { }
        }

        /// <summary>
        /// A new transform at the children's top-left corner on every read. Moving, scaling or
        /// rotating it does the same to every child; setting a transform moves the children by
        /// the difference of the offsets.
        /// </summary>
        public override ETransform Transform
        {
            get
            {
                ERectangle b = Bounds;
                ETransform t = new ETransform().DoTranslate(b.X, b.Y);
                t.TransformChanged += ApplyToChildren;
                return t;
            }
            set
            {
                if (value == null || Children.Count == 0) return;
                ERectangle b = Bounds;
                ApplyToChildren(this, value.OffsetX - b.X, value.OffsetY - b.Y, 1, 1, 0, null);
            }
        }

        private void ApplyToChildren(object sender, double deltaX, double deltaY, double scaleX, double scaleY, double angle, EVector controlPoint)
        {
            foreach (ICanvasElement c in Children.ToList())
            {
                if (deltaX != 0 || deltaY != 0) c.Transform.DoTranslate(deltaX, deltaY);
                if (scaleX != 1 || scaleY != 1) c.Transform.DoScale(scaleX, scaleY, controlPoint);
                if (angle != 0) c.Transform.DoRotate(angle, controlPoint);
            }
        }
    }
}
