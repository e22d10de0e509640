/*
 * Gives every canvas element its shared state: name, stroke and fill colours, visibility,
 * tracking, a lazily created transform and a parent link. It also supplies rectangle-based hit
 * testing over Width by Height in local space. The container methods are leaf defaults that do
 * nothing or report emptiness, and group types override them. Execute runs a visitor delegate, but
 * when asked to start from the top it hands the call to the parent chain instead.
 */
using System;
using TELVAREN.Tools.Maths;
using ComponentLayer.Attributes;
using ComponentLayer.Elements.Interface;
using System.Xml.Serialization;
using ComponentLayer.Helpers;
namespace ComponentLayer.Elements.Interface
{
    /// <summary>
    /// XmlSerializer can only write or read a subclass through a CanvasElement-typed reference if
    /// that subclass is listed here; a new element type needs its own entry.
    /// </summary>
    [XmlInclude(typeof(ShapeElement))]
    [XmlInclude(typeof(ElementGroup))]
    [XmlInclude(typeof(StrokeElement))]
    [XmlInclude(typeof(TextElement))]
    [XmlInclude(typeof(EllipseElement))]
    [XmlInclude(typeof(ImageElement))]
    [XmlInclude(typeof(VideoElement))]
    public abstract class CanvasElement : ICanvasElement
    {
        public string Name
        {
            get;
            set;
        }
        private EColor _Stroke, _Fill;
        /// <summary>
        /// Stroke and Fill keep a copy of the colour they are given, so a colour shared with the
        /// settings or another element never recolours this one later.
        /// </summary>
        public virtual EColor Stroke
        {
            get { return _Stroke; }
            set { _Stroke = value == null ? null : value.Clone; }
        }
        public virtual bool IsTracked
        { get; set; }
        public virtual EColor Fill
        {
            get { return _Fill; }
            set { _Fill = value == null ? null : value.Clone; }
        }
        public virtual double StrokeThickness
        {
            get;
            set;
        }
        public virtual bool IsVisible
        {
            get;
            set;
        }
        /// <summary>
        /// The parent is not serialized, so it is null after deserialization until it is set again.
        /// </summary>
        [XmlIgnore]
        public ICanvasElement Parent
        {
            get;
            set;
        }
        protected ETransform _Transform;
        public virtual ETransform Transform
        {
            get
            {
                // The transform is created on first read, so Transform never returns null, even
                // after null was assigned.
                if (_Transform == null) _Transform = new ETransform();
                return _Transform;
            }
            set
            {
                _Transform = value;
                // TransformChanged is raised with null event args after the new transform is
                // stored.
                if (TransformChanged != null) TransformChanged(this, null);
            }
        }
        public event EventHandler TransformChanged;
        public virtual EVector Position
        {
            get
            {
                // The origin is pulled back by the stroke thickness so that the outline counts
                // too; OffsetX 10 with thickness 2 gives X 8.
                return new EVector(Transform.OffsetX - StrokeThickness, Transform.OffsetY - StrokeThickness);
            }
        }
        public virtual double Width
        {
            get;
            set;
        }
        public virtual double Height
        {
            get;
            set;
        }
        public string Thumbnail
        {
            get;
            set;
        }
        public CanvasElement()
        {
            // New elements start visible and tracked.
            IsVisible = true;
            IsTracked = true;
        }


        /// <summary>
        /// Leaf defaults: adding, inserting and removing do nothing, IndexOf returns -1 and Count
        /// is 0.
        /// </summary>
        public virtual void Add(ICanvasElement e)
        {
        }
        public virtual void Add(ICanvasElement e, bool virtually)
        {
        }
        public virtual void Insert(int index, ICanvasElement e)
        {
        }
        public virtual int IndexOf(ICanvasElement e)
        {
            return -1;
        }
        public virtual void Remove(ICanvasElement e)
        {
        }

        public virtual void Clear()
        {
        }

        public virtual bool Contains(ICanvasElement e)
        {
            // A leaf contains only itself.
            if (this == e) return true;
            return false;
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual void Execute(VisitorDel d, bool startFromTop, bool invert)
        {
            // With a parent, the call is handed to the parent's one-argument Execute, which again
            // starts from the top, so it keeps climbing to the root. This element itself is not
            // visited here. The invert flag is not read in this method.
            if (startFromTop && Parent != null)
            {
                Parent.Execute(d);
                return;
            }
            d.Invoke(this);
        }

        public virtual void Execute(VisitorDel d, bool startFromTop)
        {
            Execute(d, startFromTop, false);
        }

        /// <summary>
        /// The short form starts from the top by default.
        /// </summary>
        public virtual void Execute(VisitorDel d)
        {
            Execute(d, true);
        }

        #region Hit Testing

        public virtual bool HitTest(TELVAREN.Tools.Maths.EVector point)
        {
            return ComponentLayer.Helpers.EGeometryHelper.RectHitTest(
                Width, Height, Transform, point);
        }
        /// <summary>
        /// First checks whether any corner of the local Width by Height rectangle, once
        /// transformed, lies inside the polygon, then whether any polygon vertex hits the element.
        /// </summary>
        public virtual bool IntersectsWith(System.Collections.Generic.List<TELVAREN.Tools.Maths.EVector> polygon)
        {
            System.Collections.Generic.List<EVector> rbounds = new System.Collections.Generic.List<EVector>();
            rbounds.Add(new EVector(0, 0));
            rbounds.Add(new EVector(Width, 0));
            rbounds.Add(new EVector(Width, Height));
            rbounds.Add(new EVector(0, Height));
            foreach (EVector p in rbounds)
            {
                if (ComponentLayer.Helpers.EGeometryHelper.PointInPolygon(Transform.Transform(p), polygon))
                    return true;
            }
            foreach (EVector p in polygon)
            {
                if (HitTest(p)) return true;
            }
            return false;
        }
        #endregion

        public virtual void Invalidate()
        {
        }
        public virtual bool NeedsInvalidate
        {
            get;
            set;
        }


        public virtual bool MarkedDeleted
        {
            get;
            set;
        }
    }

}
