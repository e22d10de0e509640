/*
 * Draws an interactive compass on the project's top panel over a wrapped selection layer, and
 * turns pointer input on it into moves, rotations, leg spreads and arc strokes. Enabling rebuilds
 * the compass from scratch in Init and shows it, while disabling hides it. PointerDown picks one
 * drag mode from what was hit. PointerMove applies that mode to the step since the last pointer
 * position, which is held in StartPos, and PointerUp finishes the stroke or closes the compass and
 * then clears the modes. Input that misses the compass, or arrives while it is disabled, goes on
 * to the base selection layer. TotalTransform repeats each move and rotation applied to the whole
 * compass so that Scale can undo the compass's turn.
 */
using System;
using LogicLayer.ActionLayer;
using LogicLayer.ActionLayer.Interface;
using ComponentLayer;

using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using ComponentLayer.Attributes;


using E=ComponentLayer.Elements.Interface;

using TELVAREN.Tools.Maths;




namespace LogicLayer
{ 
    public class CompassLayer:SelectionLayerDecorator,IEnable
    {
        public IFactory InnerFactory{get; set;}
        
        public Data.IProject InnerProject{get; set;}
		
		private bool _IsEnabled = false;
		/// <summary>
		/// Each enable calls Init, so the compass is rebuilt at (400,300) with zero angle rather
		/// than resumed. The constructor creates Full before it assigns false here, so that first
		/// assignment already hides the group and reports a Change.
		/// </summary>
		public bool IsEnabled
		{
			get{return _IsEnabled;}
			set
			{
				_IsEnabled = value;

				if(Full != null)
				{
					if(value) Init();
					Full.IsVisible = value;
					OnActionUpdate(ActionType.Compass,ActionState.Change);
				}
			}
		}
        
        /// <summary>
        /// These are the three subgroups of Full. Scale turns LeftLeg and RightLeg in opposite
        /// directions about the body centre, while Body is only moved along with Full.
        /// </summary>
        ElementGroup LeftLeg;
        ElementGroup Body;
        ElementGroup RightLeg;
        ElementGroup Full;
        
        IImageElement CloseIcon;
        IImageElement RotateCompassIcon;
        IImageElement RadiusIcon;
        IImageElement PenIcon;
        						
		/// <summary>
		/// Mirrors every translation and rotation applied to Full, but not the leg turns made in
		/// Scale, so its Angle is the compass's total turn, which Scale reads.
		/// </summary>
		private ETransform TotalTransform = new ETransform();
		private IStrokeElement CurrentStroke;

		/// <summary>
		/// PointerDown sets a drag mode from what was hit. PointerMove runs only the first mode
		/// that is set, in the order scaling, rotating, drawing, moving, and PointerUp clears them
		/// all.
		/// </summary>
		private bool IsMoving = false;
		private bool IsScaling = false;
		private bool IsRotating = false;
		private bool IsDrawing;
		
		/// <summary>
		/// Set when a press starts on the close icon; the compass closes only if the release also
		/// lands on that icon.
		/// </summary>
		private bool CloseIconPressed;
		
        private ComponentLayer.ITextElement  RadiusLabel;
        private ComponentLayer.ITextElement  AngleLabel;
        
        private ESize ThumbSize = new ESize(12,12);
        
		/// <summary>
		/// Fixed reference points for Scale, captured once in Init and never changed afterwards.
		/// </summary>
		private EVector RightPointUt;
		private EVector BodyPointUt;
        
		private IPolygonElement LeftNeedle;
		private IPolygonElement RightPen;
		private IPolygonElement BodyRect;
		

		
		
		/// <summary>
		/// Distance between the needle tip and the pen tip, which Draw uses as the arc radius.
		/// </summary>
		private  double Radius
		{
			get{return (LeftPoint.Sub(RightPoint)).Length;}
		}
		
        private EVector LeftPoint
        {
        	// Vertex 2 of the needle triangle, (0,33), is its tip; it is mapped through the
        	// needle's transform.
        	get{return LeftNeedle.Transform.Transform(LeftNeedle[2]);}
        }
        
        private EVector RightPoint
        {
        	// Vertex 2 of the pen triangle, (3,33), is its tip; it is mapped through the pen's
        	// transform.
        	get{return RightPen.Transform.Transform(RightPen[2]);}
        }
        
        private EVector BodyPoint
        {
        	// Centre of the body rectangle mapped through its transform; Scale turns both legs
        	// about this point.
        	get{return BodyRect.Transform.Transform(new EVector(BodyRect.Width/2,BodyRect.Height/2));}
        }

		/// <summary>
		/// Running sum of every rotation step since Init. Draw treats it as degrees when it places
		/// arc points.
		/// </summary>
		private double FullAngle = 0;
        public CompassLayer(ISelectionLayer selection,IFactory factory, Data.IProject project):base(selection)
        {
			InnerFactory = factory;
			InnerProject = project;
			
			Full = new ElementGroup();
			
			// The group is added to the panel only once; later Init calls refill this same group
			// instead of adding another.
			InnerProject.AddToTopPanel(Full);
			
			IsEnabled = false;
		}
		
		
		
		private void Init()
		{
			// Clearing first lets a repeated enable replace the old parts instead of stacking a
			// second compass.
			Full.Clear();
			
			FullAngle = 0;
			
			TotalTransform.Reset();
			
			
			
			LeftLeg = new ElementGroup();
			RightLeg = new ElementGroup();
			Body = new ElementGroup();
			
			
			var pCompassTop = InnerFactory.NewPolygon();
			pCompassTop.AddPoint(new EVector());
			pCompassTop.AddPoint(new EVector(10,0));
			pCompassTop.AddPoint(new EVector(10,200));
			pCompassTop.AddPoint(new EVector(0,200));
			pCompassTop.StrokeThickness = 1;
			pCompassTop.Stroke = new EColor(255,0,0,0);
			pCompassTop.Fill = new EColor(255,100,100,100);
			pCompassTop.Transform.DoRotate(14);
			pCompassTop.Transform.DoTranslate(14,15);
			
			var eCompassTop1 = InnerFactory.NewEllipse();
			eCompassTop1.RadiusX = 10;
			eCompassTop1.RadiusY = 10;
			eCompassTop1.StrokeThickness = 1;
			eCompassTop1.Stroke = new EColor(255,0,0,0);
			eCompassTop1.Fill = new EColor(255,150,150,150);
			eCompassTop1.Transform.DoRotate(-14);
			eCompassTop1.Transform.DoTranslate(-44,212);
			
			var eCompassTop2 = InnerFactory.NewEllipse();
			eCompassTop2.RadiusX = 5;
			eCompassTop2.RadiusY = 5;
			eCompassTop2.StrokeThickness = 1;
			eCompassTop2.Stroke = new EColor(255,100,100,100);
			eCompassTop2.Fill = new EColor(255,0,0,0);
			eCompassTop2.Transform.DoTranslate(-37,214);
			
			
			LeftNeedle = InnerFactory.NewPolygon();
			LeftNeedle.AddPoint(new EVector());
			LeftNeedle.AddPoint(new EVector(10,0));
			LeftNeedle.AddPoint(new EVector(0,33));
			LeftNeedle.Transform.DoRotate(14);
			LeftNeedle.StrokeThickness = 1;
			LeftNeedle.Stroke = new EColor(255,0,0,0);
			LeftNeedle.Fill = new EColor(255,100,100,100);
			LeftNeedle.Transform.DoTranslate(-38,227);
			
			var pCompassTop1 = InnerFactory.NewPolygon();
			pCompassTop1.AddPoint(new EVector());
			pCompassTop1.AddPoint(new EVector(10,0));
			pCompassTop1.AddPoint(new EVector(10,160));
			pCompassTop1.AddPoint(new EVector(0,160));
			pCompassTop1.StrokeThickness = 1;
			pCompassTop1.Stroke = new EColor(255,0,0,0);
			pCompassTop1.Fill = new EColor(255,100,100,100);
			pCompassTop1.Transform.DoRotate(-14);
			pCompassTop1.Transform.DoTranslate(24,17);
			
			var e1 = InnerFactory.NewEllipse();
			ConfigureThumb(e1);
			e1.Transform.DoTranslate(40,94);
			
			RotateCompassIcon = InnerFactory.NewImage("res/rotateicon.png");
			RotateCompassIcon.Transform.DoTranslate(43,96)
						.DoScale(0.4,0.4,new EVector(43,96));
			
			var e2 = InnerFactory.NewEllipse();
			ConfigureThumb(e2);
			e2.Transform.DoTranslate(48,130);
			
			RadiusIcon = InnerFactory.NewImage("res/scale_leftright.png");
			RadiusIcon.Transform.DoTranslate(50,132)
						.DoScale(0.4,0.4,new EVector(50,132));

			var e3 = InnerFactory.NewEllipse();
			ConfigureThumb(e3);
			e3.Transform.DoTranslate(63,187);
			
			
			PenIcon = InnerFactory.NewImage("res/pen2.png");
			PenIcon.Transform.DoTranslate(65,188)
						.DoScale(0.4,0.4,new EVector(65,188));

			
			var pCompassBottom = InnerFactory.NewPolygon();
			pCompassBottom.AddPoint(new EVector());
			pCompassBottom.AddPoint(new EVector(4,0));
			pCompassBottom.AddPoint(new EVector(4,15));
			pCompassBottom.AddPoint(new EVector(0,15));
			pCompassBottom.Stroke = new EColor(255,0,0,0);
			pCompassBottom.Fill = new EColor( 255 , 0 , 0 , 0);
			pCompassBottom.Transform.DoRotate(-14);
			pCompassBottom.Transform.DoTranslate(66,171);
			
			var pCompassBottom1 = InnerFactory.NewPolygon();
			pCompassBottom1.AddPoint(new EVector());
			pCompassBottom1.AddPoint(new EVector(18,0));
			pCompassBottom1.AddPoint(new EVector(13,18));
			pCompassBottom1.AddPoint(new EVector(5,18));
			pCompassBottom1.StrokeThickness = 1;
			pCompassBottom1.Stroke = new EColor( 255, 0 , 0 , 0);
			pCompassBottom1.Fill = new EColor( 255 , 100,100,100);
			pCompassBottom1.Transform.DoRotate(-14);
			pCompassBottom1.Transform.DoTranslate(70,214);
			
			
			RightPen = InnerFactory.NewPolygon();
			RightPen.AddPoint(new EVector());
			RightPen.AddPoint(new EVector(5,0));
			RightPen.AddPoint(new EVector(3,33));
			RightPen.Stroke = new EColor(255,100,100,100);
			RightPen.Fill = new EColor(255,0,0,0);
			RightPen.Transform.DoRotate(-14);
			RightPen.Transform.DoTranslate(81,230);
			
			// Captured right after the pen's own transforms are set, before any grouping or the
			// move to (400,300).
			RightPointUt = RightPoint;
			
			
			var pCompassBottom2 = InnerFactory.NewPolygon();
			pCompassBottom2.AddPoint(new EVector());
			pCompassBottom2.AddPoint(new EVector(7,0));
			pCompassBottom2.AddPoint(new EVector(7,20));
			pCompassBottom2.AddPoint(new EVector(0,20));
			pCompassBottom2.StrokeThickness = 1;
			pCompassBottom2.Stroke = new EColor( 255, 0 , 0 , 0);
			pCompassBottom2.Fill = new EColor( 255 , 100,100,100 );
			pCompassBottom2.Transform.DoRotate(-14);
			pCompassBottom2.Transform.DoTranslate(71,131);
			
			var eCompassBottom1 = InnerFactory.NewEllipse();
			eCompassBottom1.RadiusX = 10;
			eCompassBottom1.RadiusY = 10;
			eCompassBottom1.StrokeThickness = 1;
			eCompassBottom1.Stroke = new EColor( 255 , 0 , 0 , 0);
			eCompassBottom1.Fill = new EColor(255,150,150,150);
			eCompassBottom1.Transform.DoTranslate(14,-69);
			
			var pCompassBottom3 = InnerFactory.NewPolygon();
			pCompassBottom3.AddPoint(new EVector());
			pCompassBottom3.AddPoint(new EVector(20,0));
			pCompassBottom3.AddPoint(new EVector(20,40));
			pCompassBottom3.AddPoint(new EVector(0,40));
			pCompassBottom3.StrokeThickness = 1;
			pCompassBottom3.Stroke = new EColor(255,0,0,0);
			pCompassBottom3.Fill = new EColor(255,100,100,100);
			pCompassBottom3.Transform.DoTranslate(14,-60);
			
			var pCompassBottom4 = InnerFactory.NewPolygon();
			pCompassBottom4.AddPoint(new EVector());
			pCompassBottom4.AddPoint(new EVector(8,0));
			pCompassBottom4.AddPoint(new EVector(8,20));
			pCompassBottom4.AddPoint(new EVector(0,20));
			pCompassBottom4.StrokeThickness = 1;
			pCompassBottom4.Stroke = new EColor(255,0,0,0);
			pCompassBottom4.Fill = new EColor(255,100,100,100);
			pCompassBottom4.Transform.DoTranslate(20,-20);
			
			BodyRect = InnerFactory.NewPolygon();
			BodyRect.AddPoint(new EVector());
			BodyRect.AddPoint(new EVector(35,0));
			BodyRect.AddPoint(new EVector(35,65));
			BodyRect.AddPoint(new EVector(0,65));
			BodyRect.StrokeThickness = 1;
			BodyRect.Stroke = new EColor(255,100,100,100);
			BodyRect.Fill = new EColor(255,0,0,0);
			BodyRect.Transform.DoTranslate(6,-10);
			
			BodyPointUt = BodyPoint;
			
			var p = new EVector(11,-1);
			
			var glossy = InnerFactory.NewImage("res/Glossybg.png");
			glossy.Transform = new ETransform()
									.DoTranslate(p)
									.DoScale(0.4,0.4,p);

			CloseIcon = InnerFactory.NewImage("res/closeicon.png");
			CloseIcon.Transform = new ETransform()
									.DoTranslate(p.Add(new EVector(3,3)))
									.DoScale(0.4,0.4,p.Add(new EVector(3,3)));
			
									
			LeftLeg .Add(pCompassTop);
			LeftLeg.Add(eCompassTop1);
			LeftLeg.Add(eCompassTop2);
			LeftLeg.Add(LeftNeedle);
			
			Body.Add(eCompassBottom1);
			Body.Add(pCompassBottom3);
			Body.Add(pCompassBottom4);
			Body.Add(BodyRect);
			Body.Add(glossy);
			Body.Add(CloseIcon);
			
			RightLeg.Add(pCompassTop1);
			RightLeg.Add(pCompassBottom);
			RightLeg.Add(pCompassBottom1);
			RightLeg.Add(RightPen);
			RightLeg.Add(pCompassBottom2);
			
			RightLeg.Add(e1);
			RightLeg.Add(e2);
			RightLeg.Add(e3);

			RightLeg.Add(RotateCompassIcon);
			RightLeg.Add(RadiusIcon);
			RightLeg.Add(PenIcon);
            
            
			Full.Add(LeftLeg);
			Full.Add(RightLeg);
			Full.Add(Body);
			
			AddLabels();
			
			// Full and TotalTransform get the same start offset, and every later Move and Rotate
			// updates both so they stay in step.
			Full.Transform.DoTranslate(400,300);
			TotalTransform.DoTranslate(400,300);

			
			StartPos = new EVector();

			// Invalidates every element in the rebuilt tree so that it redraws at once.
			Full.Execute((item)=>{ if(item!=null) item.Invalidate();});
				
		}
		
		
		private void AddLabels()
		{
			AngleLabel = InnerFactory.NewText();
			AngleLabel.Text = "0";
			AngleLabel.FontFamily = "Arial";
			AngleLabel.StrokeThickness = 5;
			AngleLabel.PointSize = 8;
			AngleLabel.Stroke = new EColor(255,255,255,255);
			AngleLabel.Transform.DoTranslate(new EVector(20,30));
			Full.Add(AngleLabel);
			
			RadiusLabel = InnerFactory.NewText();
			RadiusLabel.Text = "4.2 cm";
			RadiusLabel.StrokeThickness = 5;
			RadiusLabel.PointSize = 7;
			RadiusLabel.Stroke = new EColor(255,255,255,255);
			RadiusLabel.Transform.DoTranslate(new EVector(14,45));
			Full.Add(RadiusLabel);
		}
		


		
		public override void PointerDown(int id, EVector p, object source)
		{
			// Start is reported on every press while enabled, even one passed to the base layer.
			// The icons are tested before Full because they belong to Full and would otherwise
			// start a move. A pen press adds a new stroke, styled from the shared settings, to the
			// project before it has any points; Draw fills it in. A close press sets no drag mode,
			// so its moves and release still go on to the base layer.
			if(IsEnabled)
			{
				OnActionUpdate(ActionType.Compass,ActionState.Start);
				
				if(RotateCompassIcon.HitTest(p)) IsRotating = true;
				else if(RadiusIcon.HitTest(p)) IsScaling = true;
				else if(PenIcon.HitTest(p))
				{
					CurrentStroke = InnerFactory.NewStroke();
					CurrentStroke.Stroke = Data.Settings.Instance.Stroke;
					CurrentStroke.StrokeThickness = Data.Settings.Instance.StrokeThickness;
					InnerProject.Add(CurrentStroke);
					
				    IsDrawing = true;
				}
				else if(CloseIcon.HitTest(p))     CloseIconPressed = true;
				else if(Full.HitTest(p)) IsMoving = true;
				else base.PointerDown(id, p, source);
				
				// Recorded on every press so that the first move measures its step from the press
				// point.
				StartPos = p;
			}
			else base.PointerDown(id, p, source);
		}


		public override void PointerMove( int id , EVector p , object source )
		{
			if(IsEnabled)
			{
			    if(IsScaling)
			    {
			        Scale(p);
			    }
			    else
			    if(IsRotating)
			    {
			        Rotate(p);
			    }
			    else
			    if(IsDrawing)
			    {
			        Draw(p);
			    }
			    else if(IsMoving)
			    {
			        Move(p);
			    }
			    // Updated after each move, so every handler sees only the step since the last
			    // event and not the whole drag.
			    StartPos = p;
			    
			    if(IsScaling || IsRotating || IsMoving || IsDrawing)
					OnActionUpdate(ActionType.Compass,ActionState.Change);
			    else
					base.PointerMove(id, p, source);
			}
			else base.PointerMove(id, p, source);
		}
		
		public override void PointerUp( int id , EVector p , object source )
		{
			if(IsEnabled)
			{
				// Finish is reported on every release while enabled.
				OnActionUpdate(ActionType.Compass,ActionState.Finish);
				
				if(CloseIconPressed && CloseIcon.HitTest(p))
				{
					IsEnabled = false;
				}
				else if(IsDrawing)
				{
					ActionLayer.StrokeLayer.CorrectStroke(CurrentStroke);
				}
				
				CloseIconPressed = false;
				
			    // Only a release that ends a drag mode stops here; any other release goes on to
			    // the base layer.
			    if(IsScaling || IsRotating || IsMoving || IsDrawing)
			    {
			        IsScaling = false;
			        IsRotating = false;
			        IsMoving = false;
			        IsDrawing = false;
			    }
			    else
					base.PointerUp(id, p, source);
			}
			else base.PointerUp(id, p, source);

		}		
		
		private EVector StartPos;
		
		/// <summary>
		/// Translates Full and TotalTransform by the same step. For example, StartPos (100,100) and
		/// pos (103,98) shift both by (3,-2).
		/// </summary>
		private void Move(EVector pos)
		{
			 Full.Transform.DoTranslate(pos.Sub(StartPos));
			 TotalTransform.DoTranslate(pos.Sub(StartPos));
		}
		
		/// <summary>
		/// Turns the compass about the needle tip by the angle between the last and the current
		/// pointer positions, as seen from the tip. The needle stays put while the pen swings.
		/// Returns this step's angle for Draw.
		/// </summary>
		private double Rotate(EVector pos)
		{
			var origin = LeftPoint;
		    var prev = StartPos.Sub(origin);
		    var curr = pos.Sub(origin);
		    
		    var angle = prev.AngleBetween(curr);
		
			Full.Transform.DoRotate(angle,origin);
		    TotalTransform.DoRotate(angle,origin);
		    
		    FullAngle += angle;
		    
		    DisplayAngle(FullAngle);
			
			return angle;
		}
		
		public void Draw(EVector pos)
		{
		
			// Turns the compass first, then adds arc points for the swept step on a circle about
			// the needle tip. start is FullAngle before this step, and points go every 5 degrees
			// in the direction of travel, from start up to but not reaching start+angle. For
			// example, angle 12 gives start, start+5 and start+10; angle -3 gives one point at
			// start; angle 0 gives none.
			var angle = Rotate(pos);

		    var start = FullAngle - angle;
		    var radius = Radius;
		    
		    var origin = LeftPoint;
		    
		    var f = 1;
		    if(angle<0) f=-1;
		    for(var i=0 ; i<Math.Abs(angle) ; i+=5)
		    {
		        var p = new EVector(Math.Cos(Angles.ToRadians(start+i*f)) * radius + origin.X,
		                            Math.Sin(Angles.ToRadians(start+i*f)) * radius + origin.Y);
		        
		        CurrentStroke.Add(p);
		        
		        CurrentStroke.Invalidate();
		    }
		}


		private void Scale(EVector pos)
		{
			var left = LeftPoint;
			var center = BodyPoint;
			
			var right = RightPoint;

			var scaleVector = pos.Sub(StartPos);
			// Undoes the compass's total turn so the drag is measured along the compass's own
			// axes. Zeroing Y then keeps only the part of the drag along the legs' spread.
			scaleVector._Rotate(-TotalTransform.Angle);
			
			scaleVector.Y = 0;
			
			var rad = (right.Sub(left)).Length;
			
			// Clamps the step so the radius stays between 23 and 470. For example, rad 460 with a
			// step of 20 becomes 10, reaching 470; rad 30 with a step of -15 becomes -7, reaching
			// 23.
			if(rad+scaleVector.X > 470) scaleVector.X = 470-rad;
			if(rad+scaleVector.X < 23) scaleVector.X = 23-rad;
		    
			// The angle is taken between m1 plus the step minus BodyPointUt, and m0. Both are
			// built from the fixed reference points, so the angle depends only on this step's
			// size.
			var m1 = (BodyPointUt.Sub(RightPointUt)).Rescale(0.5,0.5);
			var m0 = (m1.Sub(BodyPointUt));

			var angle = m1.Add(scaleVector).Sub(BodyPointUt).AngleBetween(m0);
		
			// Each leg turns by half the angle in opposite directions about the body centre, so
			// together they open or close by the full angle.
			LeftLeg.Transform.DoRotate(-angle/2,center);
			RightLeg.Transform.DoRotate(angle/2,center);

			// The leg turn moves the needle tip; translating Full by the tip's old position minus
			// its new one puts the tip back where it was.
			Full.Transform.DoTranslate(left.Sub(LeftPoint));
			
			// rad was measured before this step's turn, so the label shows the radius as it was at
			// the start of the step.
			DisplayRadius(rad);
			
		
		}
		
		private void DisplayRadius(double len)
		{
			// Computes len·4.1/135 rounded to one decimal. For example, 135 gives 4.1 and 300
			// gives 9.1.
			var dist = Math.Round(len*4.1/135,1);
		 	RadiusLabel.Text = Convert.ToString(dist)+" cm";
		 	
		 	if(RadiusLabel!=null) RadiusLabel.Invalidate();
		}
		
		private void DisplayAngle(double angle)
		{
			// Wraps into 0 to 360 however many turns FullAngle holds. For example, 730 shows 10 and
			// -30 shows 330.
			angle %= 360;
		 	if(angle<0) angle+=360;
		 	
			// After the wrap the angle is never negative, so the else branch is reached only for 0
			// and shows 0. Convert.ToInt16 rounds to the nearest whole number, so 359.6 shows 360.
			if(angle > 0)
			 	AngleLabel.Text = Convert.ToString(Convert.ToInt16(angle));
			else
			 	AngleLabel.Text = Convert.ToString(-1*Convert.ToInt16(angle));
			 	
		 	if(AngleLabel!=null) AngleLabel.Invalidate();
		}
		
		
		
		/// <summary>
		/// Sets both radii from ThumbSize (12 by 12) and applies the shared thumb colours; each
		/// caller places its thumb with its own translate.
		/// </summary>
		private void ConfigureThumb(E.IEllipseElement element)
		{
			element.RadiusX = ThumbSize.Width;
			element.RadiusY = ThumbSize.Height;
			
			element.Stroke = new EColor(255,218,165,32);
			element.StrokeThickness = 4;
			element.Fill = new EColor(255,220,230,240);
		}
	}
}
