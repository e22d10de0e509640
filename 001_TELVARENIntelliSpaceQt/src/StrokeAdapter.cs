/*
 * Wraps a StrokeElement freehand stroke for Qt drawing, smoothing it with midpoints and curve
 * segments. While a stroke is drawn, Add appends a point and LiveDraw inserts midpoints and draws
 * the newest curve directly through the live calls; FinishStroke draws the trailing straight
 * segments and then finishes the wrapped stroke. Invalidate rebuilds the whole path from the
 * stored points into the buffer with the same midpoint rule. BezierCounter is state carried
 * between LiveDraw calls.
 */
using System;
using ComponentLayer;
using ComponentLayer.Attributes;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using TELVAREN.Tools.Maths;
using Gdk;
using System.Collections.Generic;

namespace TELVAREN.IntelliSpace.Qt
{
  public class StrokeAdapter : 
    ElementAdapter,
    IStrokeElement,
    IPathElement,
    ISerializableElement
    
  {
    /// <summary>
    /// Incremented on each LiveDraw call that sees two or more points and reset to zero after each
    /// live curve.
    /// </summary>
    private int BezierCounter = 0;

    private StrokeElement InnerStroke;
    public ComponentLayer.Elements.Interface.CanvasElement SerializableType { get { return InnerStroke; } }
    
    public IntPtr PainterPath
    {
      get
      {
        return _PainterPath;
      }
    }

    private IntPtr _PainterPath = IntPtr.Zero;

    public PenStyle Pen { get; set; }

    public List<EVector> Points
    {
      get
      {
        return InnerStroke.Points;
      }
    }

    public double[] StrokeDashArray
    {
      get
      {
        return InnerStroke.StrokeDashArray;
      }
      set
      {
        InnerStroke.StrokeDashArray = value;
      }
    }

    public EVector this[int index]
    {
      get
      {
        return InnerStroke[index];
      }
      set
      {
        InnerStroke[index] = value;
        // Setting a point redraws the buffer at once, unlike ShapeAdapter, which only flags a
        // change.
        Invalidate();
      }
    }

    public StrokeAdapter(
      StrokeElement element) : base(element)
    {
      Pen = PenStyle.Standard;
      InnerStroke = element;
    }

    /// <summary>
    /// Removing or inserting a point does not redraw.
    /// </summary>
    public void RemoveAt(int index)
    {
      InnerStroke.RemoveAt(index);
    }

    public void Add(EVector p)
    {
      InnerStroke.Add(p);
      
      // Live drawing runs after the point is stored, since LiveDraw reads and changes the wrapped
      // point list.
      LiveDraw();
    }

    public void InsertPoint(int index, EVector point)
    {
      InnerStroke.InsertPoint(index, point);
    }

    public void FinishStroke()
    {
      if (InnerStroke.Points.Count > 0)
      {
        QtInterface @interface = QtInterface.Instance;
        
        // Draw
        if (InnerStroke.Points.Count < 4)
        {
          // With fewer than four points, each point is joined by a straight live line from the
          // first point.
          foreach (EVector end in InnerStroke.Points)
          {
            @interface.LiveLineTo(InnerStroke.Points[0], end, Stroke, StrokeThickness);
          }
        }
        else
        {
          int pointCount = InnerStroke.Points.Count;
          // offset is 1 for an even count and 2 for an odd one; e.g. 7 points gives lines from
          // point 4 to points 5 and 6, and 8 points a line from point 6 to point 7.
          int offset = (pointCount % 2)+1;
          for (int i = pointCount - offset; i < pointCount; i++)
          {
            @interface.LiveLineTo(InnerStroke.Points[pointCount - offset-1], InnerStroke.Points[i], Stroke, StrokeThickness);
          }
        }
      }
      // The wrapped stroke is finished after the trailing live lines, and also when there are no
      // points.
      InnerStroke.FinishStroke();
    }

    public void CloseStroke()
    {
      InnerStroke.CloseStroke();
      Invalidate();
    }

    public bool HitTestAsFilled(EVector point)
    {
      return InnerStroke.HitTestAsFilled(point);
    }
    
    private void LiveDraw()
    {
      if (InnerStroke.Points.Count > 1)
      {
        BezierCounter = BezierCounter + 1;

        if (InnerStroke.Points.Count > 2)
        {
          EVector last = InnerStroke[InnerStroke.Points.Count - 1];
          EVector prev = InnerStroke[InnerStroke.Points.Count - 2];
          EVector newprev = new EVector((last.X + prev.X) / 2, (last.Y + prev.Y) / 2);
          // From three points on, a midpoint between the last two is inserted before the last, so
          // the list grows by one extra point per call; e.g. A,B,C becomes A,B,M,C with M halfway
          // between B and C.
          InnerStroke.Points.Insert(InnerStroke.Points.Count - 1, newprev);
        }
        // From four points on, the second-to-last point is replaced by the midpoint of the last
        // and third-to-last, and a live curve runs through the fourth-to-last, third-to-last and
        // that midpoint; for A,B,M,C this draws A, B, M.
        if (InnerStroke.Points.Count >= 4 && BezierCounter >= 1)
        {
          EVector last = InnerStroke[InnerStroke.Points.Count - 1];
          EVector prev = InnerStroke[InnerStroke.Points.Count - 2];
          EVector prev2 = InnerStroke[InnerStroke.Points.Count - 3];

          // This calculates the midpoints
          prev = new EVector((last.X + prev2.X) / 2, (last.Y + prev2.Y) / 2);
          InnerStroke[InnerStroke.Points.Count - 2] = new EVector(prev.X, prev.Y);
          EVector prev3 = InnerStroke[InnerStroke.Points.Count - 4];
          
          QtInterface.Instance.LiveCurveTo(prev3, prev2, prev, Stroke, StrokeThickness,Pen);
          BezierCounter = 0;
        }
      }
    }

		public override void Invalidate()
	  {
	  	// HasChanged is cleared even when drawing is skipped because Qt has not started.
	  	HasChanged = false;
      
      if(QtInterface.Instance.HasStarted==false)
        return;
      
      base.Invalidate();

  		
      if (Buffer != IntPtr.Zero && InnerStroke != null && IsVisible)
      {
        List<EVector> new_pnts = new ETransform().DoTranslate(new EVector(StrokeThickness,StrokeThickness)).Transform(Points);
        if (new_pnts.Count>0)
        {
          QtInterface @interface = QtInterface.Instance;
          IntPtr ctx = @interface.CreateContext(Buffer);

          if (_PainterPath != IntPtr.Zero)
          {
            @interface.DisposePath(_PainterPath);
          }
          _PainterPath = @interface.CreatePath();

          @interface.MoveTo(_PainterPath,new_pnts[0]);

          if (new_pnts.Count >= 4)
          {
            // Steps two points at a time: for each i from 3, point i-1 becomes the midpoint of
            // points i and i-2, and a curve is added from points i-3 and i-2 to that midpoint.
            // With 5 points only i=3 runs, then offset 2 joins points 3 and 4 with lines.
            for (int i = 3; i < new_pnts.Count; i += 2)
            {
              EVector c = new_pnts[i];
              EVector b = new_pnts[i - 1];
              EVector a = new_pnts[i - 2];
              EVector a0 = new_pnts[i - 3];

              b = new EVector((c.X + a.X) / 2, (c.Y + a.Y) / 2);
              new_pnts[i - 1] = b;
              @interface.CurveTo(_PainterPath,a0,a,b);
            }
            // Leftover points after the last curve are joined with straight lines. For example,
            // with 7 points the offset is 2, so points 5 and 6 get LineTo; with 8 only point 7.
            int offset = (new_pnts.Count%2)+1;
            for (int i = new_pnts.Count - offset; i < new_pnts.Count; i++)
            {
              EVector c = new_pnts[i];
              @interface.LineTo(_PainterPath,c);
            }
          }
          else
          {
            // Below four points the path is made of straight lines only, the first repeating the
            // MoveTo point.
            for (int i = 0; i < new_pnts.Count; i++)
            {
              EVector c = new_pnts[i];
              @interface.LineTo(_PainterPath,c);
            }
          }

          // Strokes are drawn with null passed as the fill, so only the outline is painted.
          @interface.DrawPath(ctx, _PainterPath, Stroke, StrokeThickness, null, Pen);

          @interface.CloseContext(ctx);
          @interface.DisposeContext(ctx);
        }
      }
    }


	}
}
