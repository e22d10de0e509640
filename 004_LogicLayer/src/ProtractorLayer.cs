/*
 * Draws a protractor as one group of canvas elements and handles pointer events before the wrapped
 * selection layer does. Enabling the protractor rebuilds the group through Init and shows it.
 * Pointer down picks one mode by hit-testing the handles, the close icon, the body and the outer
 * ring. Anything else goes to the base layer. Pointer move applies the chosen mode and replaces
 * Start each time. Pointer up ends all modes and finishes any stroke. Drawing turns the pointer's
 * angle into points on the arc, using FullAngle and translationForStroke, which rotation and
 * moving keep in step.
 */
using System.Xml.Linq;
using System;
using TELVAREN.Tools.Maths;
using ComponentLayer;
using ComponentLayer.Attributes;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using LogicLayer.ActionLayer;
using LogicLayer.ActionLayer.Interface;
using LogicLayer.Data;
namespace LogicLayer
{
    public class ProtractorLayer : SelectionLayerDecorator, IEnable
    {
        bool pickangle = true;
        /// <summary>
        /// 999 means no arc angle has been recorded yet. FillVirtualPointInStroke adds no points
        /// while it holds, and PointerUp restores it after each stroke.
        /// </summary>
        double strokeStartAngle = 999;
        private bool _IsEnabled;
        private ElementGroup Full;
        IImageElement CloseIcon;
        IImageElement RotateIcon;
        IImageElement indicatorRotationIcon;
        IImageElement BaseIcon;

        /// <summary>
        /// PointerDown sets at most one of these flags, and PointerUp clears all of them together.
        /// </summary>
        bool isIndicatorRotating, IsRotating, IsMoving, IsDraw, CloseIconPressed;
        /// <summary>
        /// Holds the last pointer position. Each handled move measures from it and then replaces
        /// it, so every step is incremental.
        /// </summary>
        EVector Start;

        ITextElement text;
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                _IsEnabled = value;
                // Enabling calls Init before showing the group. Init clears and rebuilds every
                // element and resets FullAngle, displayAngle and translationForStroke, so rotation
                // and indicator state never carry over from one session to the next.
                if (Full != null)
                {
                    if (value)
                        Init();
                    Full.IsVisible = value;
                    OnActionUpdate(ActionType.Protractor, ActionState.Change);
                }
            }
        }
        public IFactory InnerFactory
        {
            get;
            set;
        }
        /// <summary>
        /// Full is created before IsEnabled is set to false, so the setter only hides the empty
        /// group and builds nothing. The element fields stay null until the first enable, and
        /// PointerDown only touches them while enabled.
        /// </summary>
        public ProtractorLayer(ISelectionLayer selection, IFactory factory, IProject project)
            : base(selection)
        {
            InnerFactory = factory;
            InnerProject = project;
            Full = new ElementGroup();
            IsEnabled = false;
        }
        public IProject InnerProject
        {
            get;
            set;
        }
        IStrokeElement ProtractorStroke;
        IEllipseElement Body;
        IPolygonElement Base;
        IPolygonElement line;
        IPolygonElement smallline;
        IEllipseElement Outer, RotateEllipse, indicatorRotationEllipse;
        double FullAngle;
        /// <summary>
        /// Builds everything in local coordinates around the centre (200,200): a half disc of
        /// radius 200, and a base bar from x 0 to 400 and y 200 to 225. The whole group is moved
        /// afterwards.
        /// </summary>
        void Init()
        {
            Full.Clear();
            FullAngle = 0;
            displayAngle = 0;
            Body = InnerFactory.NewEllipse();
            Body.EndAngle = Math.PI;
            Body.RadiusX = 200;
            Body.RadiusY = 200;
            Body.StrokeThickness = 1;
            Body.Stroke = EColor.Black;
            Body.Fill = new EColor(200, 240, 240, 240);
            Outer = InnerFactory.NewEllipse();
            Outer.EndAngle = Math.PI;
            Outer.RadiusX = 215;
            Outer.RadiusY = 215;
            Outer.Stroke = EColor.Transparent;
            Outer.StrokeThickness = 0;
            // Outer is 15 larger and shifted by -15, so it shares Body's centre. The band between
            // them is the ring where PointerDown starts drawing.
            Outer.Transform.DoTranslate(new EVector(-15, -15));
            Full.Add(Body);
            Full.Add(Outer);

            Base = InnerFactory.NewPolygon();
            Base.AddPoint(new EVector(0, 200));
            Base.AddPoint(new EVector(400, 200));
            Base.AddPoint(new EVector(400, 225));
            Base.AddPoint(new EVector(0, 225));


            Base.Fill = new EColor(200, 240, 240, 240);
            Base.Stroke = new EColor(255, 0, 0, 255);
            Full.Add(Base);

            //for inside protractor

            AddAngleLines();

            AddBGForAngleIndicator(true);
            AddBGForAngleIndicator(false);



            //for left indication
            LeftAngleLabel = InnerFactory.NewText();
            LeftAngleLabel.Text = "90";
            LeftAngleLabel.Stroke = new EColor(255, 0, 0, 0);
            LeftAngleLabel.StrokeThickness = 1;
            LeftAngleLabel.PointSize = 10;
            LeftAngleLabel.Transform.DoTranslate(new EVector(124, 203));
            Full.Add(LeftAngleLabel);


            //for right indication
            RightAngleLabel = InnerFactory.NewText();
            RightAngleLabel.Text = "90";
            RightAngleLabel.Stroke = new EColor(255, 0, 0, 0);
            RightAngleLabel.StrokeThickness = 1;
            RightAngleLabel.PointSize = 10;
            RightAngleLabel.Transform.DoTranslate(new EVector(256, 203));
            Full.Add(RightAngleLabel);


            AddIcons();

            InnerProject.AddToTopPanel(Full);

            // With the group shifted by (400,300), the local centre (200,200) sits at (600,500).
            Full.Transform.DoTranslate(400, 300);


            // GetCircularPoint adds 300 to each part of this vector, giving (600,500), which is
            // the same centre as the shifted group. Moving the protractor then only has to add
            // deltas here.
            translationForStroke = new EVector(300, 200);

            // Invalidates every element of the rebuilt group so that it repaints.
            Full.Execute(new VisitorDel((ICanvasElement args) =>
            {
                if (args != null)
                {
                    args.Invalidate();
                }
            }));
        }

        private IEllipseElement DebugE;
        private void AddDebugPoint()
        {
            DebugE = InnerFactory.NewEllipse();
            DebugE.RadiusX = 5;
            DebugE.RadiusY = 5;
            DebugE.Stroke = EColor.Orange;
            DebugE.StrokeThickness = 4;
            DebugE.Fill = EColor.Green;
            Full.Add(DebugE);
        }

        //for indication of angle

        private void AddAngleLines()
        {
            // A disc of radius 20 translated by (180,180) covers the centre, where the major ticks
            // begin.
            IEllipseElement el = InnerFactory.NewEllipse();
            el.RadiusX = 20;
            el.RadiusY = 20;
            el.StrokeThickness = 1;
            el.Stroke = EColor.Black;
            el.Fill = new EColor(200, 240, 240,240);
            el.Transform.DoTranslate(180, 180);
            Full.Add(el);

            // Major ticks every 10 degrees from 180 to 360 are computed around (300,300) and
            // shifted by (-100,-100) onto the centre. With y pointing down, these angles fall on
            // the upper half.
            for (int i = 180; i <= 360; i += 10)
            {
                line = InnerFactory.NewPolygon();
                // point, point1 and point2 lie 50, 40 and 30 inside Body's half width. point is
                // the tick's outer end, and the other two place the two rows of labels. point3
                // lies on the rim of the 20-radius centre disc.
                EVector point = new EVector(System.Math.Cos(Angles.ToRadians(i)) * (Body.Width / 2.0 - 50) + 300, System.Math.Sin(Angles.ToRadians(i)) * (Body.Height / 2.0 - 50) + 300);
                EVector point1 = new EVector(System.Math.Cos(Angles.ToRadians(i)) * (Body.Width / 2.0 - 40) + 300, System.Math.Sin(Angles.ToRadians(i)) * (Body.Height / 2.0 - 40) + 300);
                EVector point2 = new EVector(System.Math.Cos(Angles.ToRadians(i)) * (Body.Width / 2.0 - 30) + 300, System.Math.Sin(Angles.ToRadians(i)) * (Body.Height / 2.0 - 30) + 300);
                EVector point3 = new EVector(System.Math.Cos(Angles.ToRadians(i)) * (20) + 300, System.Math.Sin(Angles.ToRadians(i)) * (20) + 300);

                switch (i)
                {
                    case 180:
                    case 270:
                    case 360:
                        // 180, 270 and 360 run from the centre; 270 starts 20 above it so the
                        // vertical tick clears the centre disc.
                        if (i == 270)
                            line.AddPoint(new EVector(300, 280));
                        else
                            line.AddPoint(new EVector(300, 300));
                        break;
                    default:
                        line.AddPoint(point3);
                        break;
                }
                line.AddPoint(point.Clone);
                line.StrokeThickness = 1;
                line.Stroke = new EColor(255, 0, 0, 0);
                line.Transform.DoTranslate(new EVector(-100, -100));
                Full.Add(line);
                // The 90-degree tick gets one larger label and then skips the paired labels,
                // because both scales read 90 there.
                if (i == 270)
                {
                    text = InnerFactory.NewText();
                    text.Text = Convert.ToString(90);
                    text.Stroke = new EColor(255, 0, 0, 0);
                    text.StrokeThickness = 1;
                    text.PointSize = 15;
                    text.Transform.DoTranslate(new EVector(point.X - 110, point.Y - 128));
                    Full.Add(text);
                    continue;
                }
                // The outer row reads angle-180 and the inner row reads 360-angle, so the two
                // scales run in opposite directions. For i = 200 they read 20 and 160.
                AddAngleText(i, point2, true);

                AddAngleText(i, point1, false);
            }
            // One-degree ticks run inward from the rim. Every fifth tick starts at radius 180
            // instead of 190, so it is twice as long.
            for (int i = 180; i <= 360; i++)
            {
                smallline = InnerFactory.NewPolygon();
                EVector point = new EVector(System.Math.Cos(Angles.ToRadians(i)) * (Body.Width / 2.0) + 300, System.Math.Sin(Angles.ToRadians(i)) * (Body.Height / 2.0) + 300);
                if (i % 5 == 0)
                {
                    smallline.AddPoint(new EVector(System.Math.Cos(Angles.ToRadians(i)) * 180.0 + 300, System.Math.Sin(Angles.ToRadians(i)) * 180.0 + 300));
                }
                else
                {
                    smallline.AddPoint(new EVector(System.Math.Cos(Angles.ToRadians(i)) * 190.0 + 300, System.Math.Sin(Angles.ToRadians(i)) * 190.0 + 300));
                }
                smallline.AddPoint(point);
                smallline.StrokeThickness = 1;
                smallline.Stroke = new EColor(255, 0, 0, 0);
                smallline.Transform.DoTranslate(new EVector(-100, -100));
                Full.Add(smallline);
            }
            // Bottom edge of the base bar, followed by its left and right ends.
            line = InnerFactory.NewPolygon();
            line.AddPoint(new EVector(0, 225));
            line.AddPoint(new EVector(400, 225));
            line.StrokeThickness = 1;
            line.Stroke = new EColor(255, 0, 0, 0);
            Full.Add(line);

            line = InnerFactory.NewPolygon();
            line.AddPoint(new EVector(0, 200));
            line.AddPoint(new EVector(0, 225));
            line.StrokeThickness = 1;
            line.Stroke = new EColor(255, 0, 0, 0);
            Full.Add(line);

            line = InnerFactory.NewPolygon();
            line.AddPoint(new EVector(400, 200));
            line.AddPoint(new EVector(400, 225));
            line.StrokeThickness = 1;
            line.Stroke = new EColor(255, 0, 0, 0);
            Full.Add(line);

            // Points straight up from the centre. The indicator handle turns it about the centre.
            IndicatorLine = InnerFactory.NewPolygon();
            IndicatorLine.AddPoint(new EVector(200, 200));
            IndicatorLine.AddPoint(new EVector(200, 0));
            IndicatorLine.StrokeThickness = 2;
            IndicatorLine.Stroke = new EColor(255, 255, 0, 0);
            Full.Add(IndicatorLine);
        }
        IPolygonElement IndicatorLine;
        private void AddIcons()
        {
            // The rotate handle sits on the base bar near its right end. Each icon is scaled by
            // 0.5 about its own translate point, so it stays anchored there.
            RotateEllipse = InnerFactory.NewEllipse();
            RotateEllipse.RadiusX = 15;
            RotateEllipse.RadiusY = 15;
            RotateEllipse.Stroke = new EColor (200,218, 165, 32);
            RotateEllipse.StrokeThickness = 4;
            RotateEllipse.Fill = new EColor(200,220,230,240);
            RotateEllipse.Transform.DoTranslate(358, 213);
            RotateIcon = InnerFactory.NewImage("res/rotateicon.png");
            RotateIcon.Transform = new ETransform().DoTranslate(362, 215).DoScale(0.5, 0.5, new EVector(362, 215));

            indicatorRotationEllipse = InnerFactory.NewEllipse();
            indicatorRotationEllipse.RadiusX = 15;
            indicatorRotationEllipse.RadiusY = 15;
            indicatorRotationEllipse.Stroke = new EColor(200,218, 165, 32);
            indicatorRotationEllipse.StrokeThickness = 4;
            indicatorRotationEllipse.Fill = new EColor(200,220,230,240);
            // Sits near the top of IndicatorLine so that it can be dragged with the line.
            indicatorRotationEllipse.Transform.DoTranslate(185, 65);
            indicatorRotationIcon = InnerFactory.NewImage("res/scale_leftright.png");
            indicatorRotationIcon.Transform = new ETransform().DoTranslate(188, 68).DoScale(0.5, 0.5, new EVector(188, 68));


            BaseIcon = InnerFactory.NewImage("res/Glossybg.png");
            BaseIcon.Transform = new ETransform().DoTranslate(319, 214).DoScale(0.5, 0.5, new EVector(319, 214));
            
            CloseIcon = InnerFactory.NewImage("res/closeicon.png");
            CloseIcon.Transform = new ETransform().DoTranslate(325, 220).DoScale(0.4f, 0.4f, new EVector(325, 220));

            Full.Add(RotateEllipse);
            Full.Add(RotateIcon);
            Full.Add(indicatorRotationEllipse);
            Full.Add(indicatorRotationIcon);
            Full.Add(BaseIcon);
            Full.Add(CloseIcon);

        }
        /// <summary>
        /// Turns the label by angle+90 degrees, for example 270 at the left end, so that it lies
        /// along the radius. The pivot is at half an estimated width: offsetx is 10, 7 or 4 for 3,
        /// 2 or 1 characters. The label is then moved to p less 105, which is the ticks' -100 shift
        /// and 5 more.
        /// </summary>
        private void AddAngleText(double angle, EVector p, bool toplayer)
        {
            text = InnerFactory.NewText();
            if (!toplayer)
                text.Text = Convert.ToString(360 - angle);
            else
                text.Text = Convert.ToString(angle - 180);
            text.Stroke = new EColor(255, 0, 0, 0);
            text.StrokeThickness = 1;
            text.PointSize = 9;
            double offsetx;
            if (text.Text.Length == 3)
                offsetx = 10;
            else if (text.Text.Length == 2)
                offsetx = 7;
            else offsetx = 4;
            EVector location = new EVector(p.X - 105, p.Y - 105);

            text.Transform.DoRotate(angle + 90, new EVector(offsetx / 2, 2));
            text.Transform.DoTranslate(location);

            Full.Add(text);
        }

        ITextElement LeftAngleLabel, RightAngleLabel;
        /// <summary>
        /// A 65 by 40 box scaled by 0.5 becomes 32.5 by 20 at (120,200) or (250,200). It sits
        /// behind LeftAngleLabel at (124,203) or RightAngleLabel at (256,203).
        /// </summary>
        private void AddBGForAngleIndicator(bool isLeft)
        {
            IPolygonElement background = InnerFactory.NewPolygon();
            background.AddPoint(new EVector());
            background.AddPoint(new EVector(65, 0));
            background.AddPoint(new EVector(65, 40));
            background.AddPoint(new EVector(0, 40));
            background.StrokeThickness = 1;
            background.Stroke = EColor.Black;
            background.Fill = new EColor(200, 255, 255, 255);
            if (!isLeft)
            {
                background.Transform = new ETransform().DoTranslate(250, 200).DoScale(0.5, 0.5, new EVector(250, 200));
            }
            else
            {
                background.Transform = new ETransform().DoTranslate(120, 200).DoScale(0.5, 0.5, new EVector(120, 200));
            }
            Full.Add(background);
        }
        /// <summary>
        /// The order of checks decides which part wins when parts overlap. Handles and the close
        /// icon come before Body and Base, and Outer comes last, so drawing starts only in the ring
        /// outside the body. A drawing stroke is created and added to the project right away, with
        /// the current settings.
        /// </summary>
        public override void PointerDown(int id, EVector p, object source)
        {

            if (IsEnabled)
            {

                if (RotateEllipse.HitTest(p))
                {
                    IsRotating = true;
                }
                else if (indicatorRotationEllipse.HitTest(p))
                {
                    isIndicatorRotating = true;
                }
                else if (CloseIcon.HitTest(p))
                {
                    CloseIconPressed = true;
                }
                else if (Body.HitTest(p) || Base.HitTest(p))
                {
                    IsMoving = true;
                }
                else if (Outer.HitTest(p))
                {
                    IsDraw = true;
                    ProtractorStroke = InnerFactory.NewStroke();
                    ProtractorStroke.Stroke = LogicLayer.Data.Settings.Instance.Stroke;
                    ProtractorStroke.StrokeThickness = Settings.Instance.StrokeThickness;
                    InnerProject.Add(ProtractorStroke);
                }
                else
                {
                    base.PointerDown(id, p, source);
                    return;
                }
                // Start is recorded only when a protractor part was hit. Misses return above,
                // after passing the event to the base layer.
                Start = p;
                OnActionUpdate(ActionType.Protractor, ActionState.Start);
            }
            else
            {
                base.PointerDown(id, p, source);
            }
        }

        public override void PointerMove(int id, EVector p, object source)
        {
            if (IsEnabled)
            {

                // The centre is local (200,200) passed through Body.Transform. The angle between
                // the centre-to-Start and centre-to-pointer vectors turns the whole group, and
                // FullAngle keeps a running total that Draw uses.
                if (IsRotating)
                {
                    var v = new EVector(200, 200);
                    var t = Body.Transform.Transform(v);
                    double rotationAngle = t.Sub(Start).AngleBetween(t.Sub(p));
                    FullAngle += rotationAngle;
                    Full.Transform.DoRotate(rotationAngle, t);
                }
                else if (isIndicatorRotating)
                {
                    var v = new EVector(200, 200);
                    var t = Body.Transform.Transform(v);
                    double rotationAngle = t.Sub(Start).AngleBetween(t.Sub(p));
                    // The indicator handle, its icon and the line turn only if the label update
                    // accepts the step. This keeps the indicator within about 90 degrees either
                    // side of vertical.
                    if (ManagedAngleBoxDisplayText(rotationAngle))
                    {
                        indicatorRotationEllipse.Transform.DoRotate(rotationAngle, t);
                        indicatorRotationIcon.Transform.DoRotate(rotationAngle, t);
                        IndicatorLine.Transform.DoRotate(rotationAngle, t);
                    }
                }
                else if (IsMoving)
                {
                    Full.Transform.DoTranslate(p.Sub(Start).X, p.Sub(Start).Y);
                    // Kept in step with the group's translation, so that arc points from
                    // GetCircularPoint follow the moved protractor.
                    translationForStroke.X += p.Sub(Start).X;
                    translationForStroke.Y += p.Sub(Start).Y;
                }
                else if (IsDraw)
                {
                    Draw(p);
                }
                // Handled moves update Start and return without reaching the base layer. Unhandled
                // moves fall through to it.
                if (IsMoving || isIndicatorRotating || IsRotating || IsDraw)
                {
                    Start = p;
                    OnActionUpdate(ActionType.Protractor, ActionState.Start);
                    return;
                }
            }
            base.PointerMove(id, p, source);
        }
        public override void PointerUp(int id, EVector p, object source)
        {
            if (IsEnabled)
            {
                // Resets the start angle so that the next stroke begins fresh, then hands the
                // finished stroke to StrokeLayer.CorrectStroke.
                if (IsDraw && ProtractorStroke != null)
                {
                    pickangle = true;
                    strokeStartAngle = 999;
                    StrokeLayer.CorrectStroke(ProtractorStroke);
                }


                // A press on the close icon sets none of these flags, so that release also reaches
                // the base layer.
                if (!IsMoving && !isIndicatorRotating && !IsRotating && !IsDraw)
                    base.PointerUp(id, p, source);
                IsMoving = false;
                IsRotating = false;
                isIndicatorRotating = false;
                IsDraw = false;

                // Closing needs both the press and the release on the close icon. Releasing
                // elsewhere only clears the pressed flag.
                if (CloseIconPressed && CloseIcon.HitTest(p))
                {
                    CloseIconPressed = false;
                    IsEnabled = false;
                }
                else
                    CloseIconPressed = false;
            }
            else
            {
                base.PointerUp(id, p, source);
            }

        }

        double displayAngle;
        /// <summary>
        /// Adds the step to the running total. If the total stays strictly between -91 and 91, the
        /// labels show 90 minus and 90 plus its truncated value: 45.7 gives 44 and 135. Otherwise
        /// the step is undone and false is returned. For example, at 85 a step of 10 is rejected
        /// and the total stays 85.
        /// </summary>
        private bool ManagedAngleBoxDisplayText(double angle)
        {
            displayAngle += angle;
            if (displayAngle < 91 && displayAngle > -91)
            {
                RightAngleLabel.Text = Convert.ToString(90 - (int)displayAngle);
                LeftAngleLabel.Text = Convert.ToString(90 + (int)displayAngle);
                if (RightAngleLabel != null)
                    RightAngleLabel.Invalidate();
                if (LeftAngleLabel != null)
                    LeftAngleLabel.Invalidate();
                return true;
            }
            displayAngle -= angle;
            return false;
        }


        //for drawing related stuff
        EVector translationForStroke;
        /// <summary>
        /// Point on Body's rim at the given angle in degrees, centred on 300 plus
        /// translationForStroke. Rotation is not applied here; Draw adds FullAngle to the angle
        /// instead.
        /// </summary>
        private EVector GetCircularPoint(double angle)
        {
            return new EVector(System.Math.Cos(Angles.ToRadians(angle)) * (Body.Width / 2.0) + 300 + translationForStroke.X, System.Math.Sin(Angles.ToRadians(angle)) * (Body.Height / 2.0) + 300 + translationForStroke.Y);
        }
        /// <summary>
        /// Angle at the centre between the direction of local (100,200), which lies along the base
        /// to the left, and the pointer. Draw accepts only results between -1 and 181.
        /// </summary>
        private double GetAngleFromBase(EVector p)
        {
            var v = new EVector(200, 200);
            var t = Body.Transform.Transform(v);
            double rotationAngle = t.Sub(Body.Transform.Transform(new EVector(100, 200))).AngleBetween(t.Sub(p));
            return rotationAngle;
        }
        /// <summary>
        /// Adds one rim point for each whole degree from the previous angle towards the new one, in
        /// either direction, so quick moves still leave a continuous arc. From 190 to 193.5 it adds
        /// 190, 191, 192 and 193, then records 193.5.
        /// </summary>
        private void FillVirtualPointInStroke(double angle)
        {
            if (strokeStartAngle != 999)
            {
                if (angle > strokeStartAngle)
                {
                    for (double i = strokeStartAngle; i <= angle; i++)
                        ProtractorStroke.Add(GetCircularPoint(i));
                }
                else
                {
                    for (double i = strokeStartAngle; i >= angle; i--)
                        ProtractorStroke.Add(GetCircularPoint(i));
                }
            }
            strokeStartAngle = angle;
        }
        private void Draw(EVector p)
        {
            var angle = GetAngleFromBase(p);
            // Adding 180 moves the base-relative angle into the 180 to 360 range used by the
            // ticks, and FullAngle follows the protractor's rotation. A base angle of 90 with no
            // rotation gives 270, the top of the arc.
            if (angle > -1 && angle < 181)
                angle += FullAngle + 180;
            else
                return;
            FillVirtualPointInStroke(angle);
            // The first sample of each stroke records its angle and clears pickangle, which
            // PointerUp sets again.
            if (pickangle)
            {
                strokeStartAngle = angle;
                pickangle = false;
            }
        }
    }
    /// <summary>
    /// Event data carrying one button name, given through the constructor.
    /// </summary>
    public class CameraBtnEventsArg : EventArgs
    {
        public string ActionBtnName { get; set; }

        public CameraBtnEventsArg(string val)
        {
            ActionBtnName = val;
        }
    }
}
