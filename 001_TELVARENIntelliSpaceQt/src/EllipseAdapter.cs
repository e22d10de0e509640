/*
 * Wraps an EllipseElement so it can be drawn through the Qt interface, forwarding radii and angles
 * to the wrapped element and exposing it as the serializable form. Invalidate rebuilds a native
 * painter path as an arc spanning the element's width and height, inset by the stroke thickness,
 * and draws it into the adapter's buffer. The path handle is kept after drawing so PainterPath can
 * be read later, and the previous handle is disposed before each rebuild.
 */
using System;
using TELVAREN.Tools.Maths;
using ComponentLayer;
using ComponentLayer.Attributes;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using Gdk;

namespace TELVAREN.IntelliSpace.Qt
{
	public class EllipseAdapter : 
	  ElementAdapter,
	  IEllipseElement,
  	IPathElement,
  	ISerializableElement
	{
		private EllipseElement InnerEllipse;
    public ComponentLayer.Elements.Interface.CanvasElement SerializableType { get { return InnerEllipse; } }

		public PenStyle Pen { get; set; }
		
		public EllipseAdapter () : this(new EllipseElement())
		{
		}

		/// <summary>
		/// Native path handle owned by this adapter; zero until the first visible Invalidate,
		/// replaced on each later one.
		/// </summary>
		private IntPtr _PainterPath = IntPtr.Zero;

		public EllipseAdapter (EllipseElement element) : base(element)
		{
			Pen = PenStyle.Standard;
		  InnerEllipse = element;
		}


    public IntPtr PainterPath
    {
      get
      {
        return _PainterPath;
      }
    }

    public double RadiusX
    {
      get
      {
        return InnerEllipse.RadiusX;
      }
      set
      {
        InnerEllipse.RadiusX = value;
      }
    }
    
    public double RadiusY
    {
      get
      {
        return InnerEllipse.RadiusY;
      }
      set
      {
        InnerEllipse.RadiusY = value;
      }
    }
    
    public double StartAngle
    {
      get
      {
        return InnerEllipse.StartAngle;
      }
      set
      {
        InnerEllipse.StartAngle = value;
      }
    }
    
    public double EndAngle
    {
      get
      {
        return InnerEllipse.EndAngle;
      }
      set
      {
        InnerEllipse.EndAngle = value;
      }
    }
		
		public override void Invalidate ()
		{
			
		  // Nothing is drawn for a zero-sized ellipse or before the Qt interface has started, and
		  // base.Invalidate is skipped as well in those cases.
		  if(InnerEllipse==null || Width == 0 || Height == 0 || QtInterface.Instance.HasStarted==false)
         return;
      
    base.Invalidate();
      
      if (IsVisible)
      {
        QtInterface @interface = QtInterface.Instance;
        IntPtr ctx = @interface.CreateContext(Buffer);

        if (_PainterPath != IntPtr.Zero)
        {
          @interface.DisposePath(_PainterPath);
        }
        _PainterPath = @interface.CreatePath();
        
        // The path starts at the right edge, vertically centred; e.g. width 100, height 50 and
        // thickness 2 give (102, 27).
        @interface.MoveTo(_PainterPath,new EVector(Width+StrokeThickness,(Height/2)+StrokeThickness));
        // Angles are held in radians and converted to degrees for the arc call; the bounding box
        // origin is offset by the stroke thickness.
        @interface.ArcTo(_PainterPath,new EVector(StrokeThickness,StrokeThickness),new ESize(Width,Height),Angles.ToDegrees(StartAngle),Angles.ToDegrees(EndAngle));
        
        @interface.DrawPath(ctx,_PainterPath, Stroke, StrokeThickness, Fill, Pen);
        
        // The context is closed and then disposed, in that order, after every draw.
        @interface.CloseContext(ctx); 
        @interface.DisposeContext(ctx);
      }
    }
	}
}
