/*
 * Wraps a ShapeElement polygon for Qt drawing, forwarding point access to it and exposing it as
 * the serializable form. Invalidate normalizes the points once, moving the offset into the
 * element's transform, then builds a closed native path through the points and draws it into the
 * buffer. Point edits through the indexer or the Points setter set HasChanged rather than
 * redrawing at once.
 */
using System;
using System.Collections.Generic;
using ComponentLayer;
using ComponentLayer.Attributes;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using TELVAREN.Tools.Maths;
using Gdk;

namespace TELVAREN.IntelliSpace.Qt
{
  public class ShapeAdapter : 
    ElementAdapter,
    IPolygonElement,
    IPathElement,
    ISerializableElement
  {
    private ShapeElement InnerPoly;
    public ComponentLayer.Elements.Interface.CanvasElement SerializableType { get { return InnerPoly; } }
    public IntPtr PainterPath
    {
      get
      {
        return _PainterPath;
      }
    }

    private IntPtr _PainterPath = IntPtr.Zero;

    public ShapeAdapter(
      ) : this(new ShapeElement())
    {
    }

    public ShapeAdapter(
      ShapeElement element)
      : base(element)
    {
      InnerPoly = element;
    }

    /// <summary>
    /// Unlike the indexer and the Points setter, adding a point does not set HasChanged.
    /// </summary>
    public void AddPoint(EVector p)
    {
      InnerPoly.AddPoint(p);
    }

    public EVector this[int index]
    {
      get
      {
        return InnerPoly[index];
      }
      set
      {
        InnerPoly[index] = value;
        HasChanged = true;
      }
    }

    public List<EVector> Points
    {
      get
      {
        return InnerPoly.Points;
      }
      set
      {
        InnerPoly.Points = value;
        HasChanged = true;
      }
    }


    public override void Invalidate()
    {
      if (InnerPoly == null)
        return;
      base.Invalidate();
      
      ETransform t;
      List<EVector> pnts;
      // NormalizePoints returns an offset that is added to the transform as a translation; setting
      // IsNormalized keeps this from repeating on later calls.
      if (InnerPoly.IsNormalized==false)
      {
        EVector offset = LogicLayer.PositionHelper.NormalizePoints(Points);
        base.Transform.DoTranslate(offset);
        InnerPoly.IsNormalized = true;
      }
      
      // Shifts the points by the stroke thickness so the outline starts that far inside the
      // buffer.
      t = new ComponentLayer.Attributes.ETransform().DoTranslate(new EVector(StrokeThickness,StrokeThickness));
      
      
      // With DoNotResetBuffer the element's own transform is applied instead of the thickness
      // offset.
      if (DoNotResetBuffer)
      {
        pnts = Transform.Transform(Points);
      }
      else
      {
        pnts = t.Transform(Points);
      }
      
      if (IsVisible && pnts.Count > 0)
      {
        QtInterface @interface = QtInterface.Instance;
        IntPtr ctx = @interface.CreateContext(Buffer);

        if (_PainterPath != IntPtr.Zero)
        {
          @interface.DisposePath(_PainterPath);
        }
        _PainterPath = @interface.CreatePath();

        // The first point is both the MoveTo target and the first LineTo, giving a zero-length
        // first segment; ClosePath then joins the last point back to the start.
        @interface.MoveTo(_PainterPath,pnts[0]);
        
        foreach (EVector point in pnts)
        {
          @interface.LineTo(_PainterPath,point);
        }
        @interface.ClosePath(_PainterPath);

        @interface.DrawPath(ctx, _PainterPath, Stroke, StrokeThickness, Fill, PenStyle.Standard);
            

        @interface.CloseContext(ctx);
        @interface.DisposeContext(ctx);
        
      }
    }
  }
}
