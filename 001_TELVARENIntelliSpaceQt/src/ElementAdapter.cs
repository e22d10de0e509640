/*
 * Decorates an ICanvasElement: nearly every member forwards to Inner, while setters that affect
 * appearance raise HasChanged, and Invalidate recreates a native drawing buffer through the Qt
 * interface. Transform changes on the inner element are re-raised as this adapter's
 * TransformChanged, and the change handler is re-attached to whichever transform is current. This
 * class sets HasChanged to true but never back to false.
 */
using System.Collections.Generic;
using ComponentLayer;
using ComponentLayer.Attributes;
using ComponentLayer.Elements.Interface;
using TELVAREN.Tools.Maths;
using TELVAREN.Tools;

namespace TELVAREN.IntelliSpace.Qt
{
	/// <summary>
	/// Wraps a canvas element and keeps a drawing buffer for it.
	/// </summary>
	public abstract class ElementAdapter : ICanvasElement, IInvalidateable
	{
		// external events // forwarding
		public event System.EventHandler TransformChanged;


		#region Adapter
		/// <summary>
		/// The wrapped element that all members forward to.
		/// </summary>
		public virtual ICanvasElement Inner { get; set; }
		#endregion

		/// <summary>
		/// The adapter owns this native handle: Invalidate disposes the old one before creating its
		/// replacement, and System.IntPtr.Zero means no buffer exists yet.
		/// </summary>
		public System.IntPtr Buffer { get; set; }

		public bool IsTracked
		{
			get { return Inner.IsTracked; }
			set { Inner.IsTracked = value; }
		}

		public bool HasChanged { get; set; }
		/// <summary>
		/// When true, Invalidate keeps the existing buffer and only marks the element changed.
		/// </summary>
		public bool DoNotResetBuffer { get; set; }

		protected ElementAdapter(ICanvasElement inner)
		{
			this.Inner = inner;
			// These self-assignments go through the setters, so Fill, Stroke and StrokeThickness
			// also set NeedsInvalidate, and a new adapter starts flagged for invalidation and
			// change.
			this.Fill = this.Inner.Fill;
			this.Stroke = this.Inner.Stroke;
			this.IsVisible = this.Inner.IsVisible;
			this.StrokeThickness = this.Inner.StrokeThickness;

			TransformChangedEventHandler changed = (sender, deltaX, deltaY, scaleX, scaleY, angle, controlPoint) => HasChanged = true;
			Inner.TransformChanged += (s, e) =>
			{
				if (TransformChanged != null)
					TransformChanged(this, null);
				
				HasChanged = true;
				// The handler follows the transform that is set, once however often it is set.
				Transform.TransformChanged -= changed;
				Transform.TransformChanged += changed;
			};

			// Attaches the handler to the inner element's current transform; the next line writes
			// that same transform back through the setter, which sets HasChanged.
			this.Transform.TransformChanged += changed;
			this.Transform = Inner.Transform;
		}

		public virtual void Invalidate()
		{
			if (!DoNotResetBuffer)
			{
				if (Buffer != System.IntPtr.Zero)
					QtInterface.Instance.DisposeBuffer(Buffer);

				// The buffer is padded by the stroke on each side so an outline fits inside it:
				// Width 100, Height 50 and StrokeThickness 4 give 108 by 58, with fractions
				// truncated by the int casts. Going by the argument order Converter uses for
				// EColor, the fill has alpha 0.
				Buffer = QtInterface.Instance.CreateBuffer((int)(this.Width + StrokeThickness * 2), (int)(this.Height + StrokeThickness * 2), new EColor(0, 255, 255, 255));
			}
				
			HasChanged = true;
		}

		#region ICanvasElement implementation

		public virtual EVector Position
		{
			get { return Inner.Position; }
		}

		public virtual void Add(ICanvasElement e)
		{
			Inner.Add(e);
			HasChanged = true;
		}

		public virtual void Remove(ICanvasElement e)
		{
			Inner.Remove(e);
		}

		public virtual void Clear()
		{
			Inner.Clear();
		}

		public virtual int Count
		{
			get
			{
				return Inner.Count;
			}

		}

		public virtual bool Contains(ICanvasElement e)
		{
			return Inner.Contains(e);
		}

		public virtual string Thumbnail
		{
			get
			{
				return Inner.Thumbnail;
			}

			set
			{
				Inner.Thumbnail = value;
			}
		}

		public virtual void Execute(VisitorDel d)
		{
			Execute(d, true);
		}

		public virtual void Execute(VisitorDel d, bool startFromTop)
		{
			Execute(d, startFromTop, false);
		}

		public virtual void Execute(VisitorDel d, bool startFromTop, bool invert)
		{
			Execute(d, startFromTop, invert, false);
		}

		/// <summary>
		/// The shorter overloads end here with startFromTop true and the other flags false; a null
		/// visitor does nothing.
		/// </summary>
		public virtual void Execute(VisitorDel d, bool startFromTop, bool invert, bool skipFixedGroup)
		{
			if (d == null) return;

			// When startFromTop is set and a parent exists, the visitor goes to the parent, and
			// this element does not call it directly.
			if (startFromTop && Parent != null)
			{
				Parent.Execute(d);
				return;
			}

			d(this);
		}

		public virtual bool HitTest(EVector point)
		{
			return Inner.HitTest(point);
		}

		public virtual bool IntersectsWith(List<EVector> polygon)
		{
			return Inner.IntersectsWith(polygon);
		}

		public virtual double Height
		{
			get { return Inner.Height; }
			set { Inner.Height = value; }
		}

		public virtual double Width
		{
			get { return Inner.Width; }
			set { Inner.Width = value; }
		}

		public virtual ICanvasElement Parent
		{
			get { return Inner.Parent; }
			set { Inner.Parent = value; }
		}

		public virtual bool IsVisible
		{
			get { return Inner.IsVisible; }
			set
			{
				// Only a real change of visibility marks the element changed, but the value is
				// forwarded either way.
				if (value != Inner.IsVisible)
				{
					HasChanged = true;
				}

				Inner.IsVisible = value;
			}
		}

		public virtual EColor Fill
		{
			get { return Inner.Fill; }
			set { Inner.Fill = value; NeedsInvalidate = true; }
		}

		public virtual EColor Stroke
		{
			get { return Inner.Stroke; }
			set { Inner.Stroke = value; NeedsInvalidate = true; }
		}

		public virtual double StrokeThickness
		{
			get { return Inner.StrokeThickness; }
			set { Inner.StrokeThickness = value; NeedsInvalidate = true; }
		}

		public virtual ETransform Transform
		{
			get { return Inner.Transform; }
			set { Inner.Transform = value; HasChanged = true; }
		}

		public virtual void Add(ICanvasElement e, bool virtually)
		{
			Inner.Add(e, virtually);
		}

		public void Insert(int index, ICanvasElement e)
		{
			Inner.Insert(index, e);
		}

		public int IndexOf(ICanvasElement e)
		{
			return Inner.IndexOf(e);
		}

		public string Name
		{
			get
			{
				return Inner.Name;
			}
			set
			{
				Inner.Name = value;
			}
		}

		#endregion

		/// <summary>
		/// Setting this to either true or false also marks the element changed.
		/// </summary>
		public bool NeedsInvalidate
		{
			get { return Inner.NeedsInvalidate; }
			set
			{
				Inner.NeedsInvalidate = value;
				HasChanged = true;
			}
		}

		public bool MarkedDeleted
		{
			get { return Inner.MarkedDeleted; }
			set { Inner.MarkedDeleted = value; }
		}
	}
}
