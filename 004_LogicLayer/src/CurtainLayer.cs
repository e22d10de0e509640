/*
 * Overlays a movable, resizable gray panel on the canvas while enabled, and otherwise passes
 * pointer input through to the wrapped selection layer. Enabling rebuilds the panel from the
 * factory and adds it to the project's top panel, and disabling hides it. PointerDown picks one
 * mode (a handle, the body or the close button) and records StartPoint. PointerMove applies the
 * delta since the last event and advances StartPoint, and PointerUp clears every mode. After each
 * resize step, Update re-places the handles and close button from the body's current size.
 */
using System;
using ComponentLayer;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using TELVAREN.Tools.Maths;
using LogicLayer.ActionLayer.Interface;
using LogicLayer.Data;

namespace LogicLayer
{
    public class CurtainLayer : SelectionLayerDecorator, IEnable
    {
        #region Variables
        private bool _IsEnabled;
        /// <summary>
        /// Enabling discards the previous elements and builds new ones, so the curtain opens at its
        /// default size each time. In both directions the group's visibility follows the value and
        /// a Ruler change is reported.
        /// </summary>
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                _IsEnabled = value;
                if (Full != null)
                {
                    if (value)
                    {
                        Full.Clear();
                        Build();
                    }
                    Full.IsVisible = value;
                    OnActionUpdate(ActionType.Ruler, ActionState.Change);
                }
            }
        }

        /// <summary>
        /// Group holding the body, the four handles and the close button; it is never reassigned
        /// after construction, and Build only replaces its children.
        /// </summary>
        private IElementGroup Full;
        private IEllipseElement TopScaleBtn;
        private IEllipseElement LeftScaleBtn;
        private IEllipseElement RightScaleBtn;
        private IEllipseElement BottomScaleBtn;
        private IImageElement CloseBtn;
        private IPolygonElement Body;

        /// <summary>
        /// PointerDown sets at most one of these six flags, PointerMove acts on the drag ones, and
        /// PointerUp clears them all.
        /// </summary>
        private bool IsScalingUp;
        private bool IsScalingRight;
        private bool IsScalingDown;
        private bool IsScalingLeft;
        private bool IsMoving;
        private bool IsClosingPressed;

        /// <summary>
        /// Pointer position at the previous down or move event; it advances on every handled move,
        /// so each step adds only the new movement.
        /// </summary>
        private EVector StartPoint;
        #endregion

        #region Properties
        public IFactory InnerFactory { get; set; }
        public IProject InnerProject { get; set; }
        #endregion

        #region Constructor
        public CurtainLayer(ISelectionLayer selection, IFactory factory, IProject project)
            : base(selection)
        {
            this.InnerFactory = factory;
            this.InnerProject = project;
            // Full must exist before IsEnabled is set, because the setter only hides the group and
            // reports when the group is present.
            this.Full = new ElementGroup();
            this.IsEnabled = false;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Vertices are added top-left, top-right, bottom-right, bottom-left, and PointerMove
        /// relies on these indices: 0 and 1 for the top edge, 2 and 3 for the bottom, 1 and 2 for
        /// the right, 0 and 3 for the left. The body starts 1200 wide (length + 500) and 700 tall.
        /// </summary>
        private void Build()
        {
            this.CloseBtn = this.InnerFactory.NewImage("res/closebutton.png");
            this.TopScaleBtn = CreateDragButton();
            this.LeftScaleBtn = CreateDragButton();
            this.RightScaleBtn = CreateDragButton();
            this.BottomScaleBtn = CreateDragButton();

            int length = 700;
            this.Body = this.InnerFactory.NewPolygon();
            this.Body.AddPoint(new EVector());
            this.Body.AddPoint(new EVector(length + 500, 0));
            this.Body.AddPoint(new EVector(length + 500, length));
            this.Body.AddPoint(new EVector(0, length));
            this.Body.Fill = EColor.Gray;
            this.Body.Stroke = EColor.Black;
            this.Body.StrokeThickness = 5;

            this.Full.Add(this.Body);
            this.Full.Add(this.TopScaleBtn);
            this.Full.Add(this.LeftScaleBtn);
            this.Full.Add(this.BottomScaleBtn);
            this.Full.Add(this.RightScaleBtn);
            this.Full.Add(this.CloseBtn);

            // The group offset moves every child together; later dragging adds to this same group
            // transform.
            this.Full.Transform.DoTranslate(30, 20);

            this.Update();

            this.InnerProject.AddToTopPanel(this.Full);
        }

        private IEllipseElement CreateDragButton()
        {
            IEllipseElement btn = this.InnerFactory.NewEllipse();
            btn.RadiusX = 15;
            btn.RadiusY = 15;
            btn.Stroke = new EColor(200, 218, 165, 32);
            btn.StrokeThickness = 4;
            btn.Fill = new EColor(200, 220, 230, 240);
            return btn;
        }

        /// <summary>
        /// Hit tests run in a fixed priority: top, bottom, left and right handles, then the body
        /// outside the close button, then the close button. A point over both a handle and the body
        /// therefore resizes rather than moves.
        /// </summary>
        public override void PointerDown(int id, EVector p, object source)
        {
            if (IsEnabled)
            {
                // Reported on every press while enabled, even one that misses the curtain.
                OnActionUpdate(ActionType.Curtain, ActionState.Start);
                // Scaling
                if (this.TopScaleBtn.HitTest(p))
                {
                    this.IsScalingUp = true;
                }
                else if (this.BottomScaleBtn.HitTest(p))
                {
                    this.IsScalingDown = true;
                }
                else if (this.LeftScaleBtn.HitTest(p))
                {
                    this.IsScalingLeft = true;
                }
                else if (this.RightScaleBtn.HitTest(p))
                {
                    this.IsScalingRight = true;
                }
                // Moving
                else if ((this.Body.HitTest(p) && !this.CloseBtn.HitTest(p)))
                {
                    this.IsMoving = true;
                }
                // Closing
                else if (this.CloseBtn.HitTest(p))
                {
                    this.IsClosingPressed = true;
                }

                // A resize or move claims the press and returns without forwarding; a close press
                // or a miss still reaches the wrapped layer.
                if (this.IsMoving || this.IsScalingUp || this.IsScalingRight || this.IsScalingDown || this.IsScalingLeft)
                {
                    this.StartPoint = p.Clone;
                    return;
                }
            }
            base.PointerDown(id, p, source);
        }
        
        public override void PointerMove(int id, EVector p, object source)
        {
            if (IsEnabled)
            {
                OnActionUpdate(ActionType.Curtain, ActionState.Change);
                // Scaling
                #region Scaling
                if (this.IsScalingUp)
                {
                    // Only the vertical part of the delta moves the top edge. Shrinking (dragging
                    // down) needs the current height above 110, checked before the step is
                    // applied, while growing is never limited. Example: height 300 and a 5-unit
                    // drag down move vertices 0 and 1 by 5, leaving 295.
                    EVector vec = new EVector(0, p.Sub(this.StartPoint).Y);
                    if (vec.Y > 0 && this.Body.Height > 110)
                    {
                        this.Body[0]._Add(vec);
                        this.Body[1]._Add(vec);
                    }
                    if (vec.Y < 0)
                    {
                        this.Body[0]._Add(vec);
                        this.Body[1]._Add(vec);

                    }
                }
                else if (this.IsScalingDown)
                {
                    // The bottom edge mirrors the top: dragging up shrinks it and is allowed only
                    // while the height is above 110.
                    EVector vec = new EVector(0, p.Sub(this.StartPoint).Y);
                    System.Console.WriteLine(vec);
                    if (vec.Y < 0 && this.Body.Height > 110)
                    {
                        this.Body[2]._Add(vec);
                        this.Body[3]._Add(vec);

                    }
                    if (vec.Y > 0)
                    {
                        this.Body[2]._Add(vec);
                        this.Body[3]._Add(vec);
                    }
                }
                else if (this.IsScalingRight)
                {
                    // The right edge moves vertices 1 and 2 horizontally; dragging left shrinks it
                    // and needs a width above 110.
                    EVector vec = new EVector(p.Sub(this.StartPoint).X, 0);
                    if (vec.X < 0 && this.Body.Width > 110)
                    {
                        this.Body[1]._Add(vec);
                        this.Body[2]._Add(vec);
                    }
                    if (vec.X > 0)
                    {
                        this.Body[1]._Add(vec);
                        this.Body[2]._Add(vec);

                    }
                }
                else if (this.IsScalingLeft)
                {
                    // The left edge moves vertices 0 and 3; dragging right shrinks it and needs a
                    // width above 110.
                    EVector vec = new EVector(p.Sub(this.StartPoint).X, 0);
                    System.Console.WriteLine(vec.X);
                    if (vec.X > 0 && this.Body.Width > 110)
                    {
                        this.Body[0]._Add(vec);
                        this.Body[3]._Add(vec);
                    }
                    if (vec.X < 0)
                    {
                        this.Body[0]._Add(vec);
                        this.Body[3]._Add(vec);
                    }
                }
                #endregion
                // Moving
                if (this.IsMoving)
                {
                    // Moving shifts the whole group's transform, so the body keeps its vertices
                    // and the handles follow without being re-placed.
                    this.Full.Transform.DoTranslate(p.Sub(this.StartPoint));
                }

                if (this.IsMoving || this.IsScalingUp || this.IsScalingRight || this.IsScalingDown || this.IsScalingLeft)
                {
                    this.StartPoint = p.Clone;
                    // Only a resize changes the body's size, so only then must the handles and
                    // close button be repositioned.
                    if (!this.IsMoving)
                    {
                        this.Update();
                    }
                    return;
                }
            }
            base.PointerMove(id, p, source);
        }

        /// <summary>
        /// Closing needs both the press and the release on the close button; releasing elsewhere
        /// only clears the flag. The event is always forwarded afterwards.
        /// </summary>
        public override void PointerUp(int id, EVector p, object source)
        {
            if (IsEnabled)
            {
                OnActionUpdate(ActionType.Curtain, ActionState.Finish);
                this.IsScalingUp = false;
                this.IsScalingDown = false;
                this.IsScalingRight = false;
                this.IsScalingLeft = false;
                this.IsMoving = false;
                if (this.CloseBtn.HitTest(p) && this.IsClosingPressed)
                {
                    this.IsEnabled = false;
                }
                this.IsClosingPressed = false;
            }
            base.PointerUp(id, p, source);
        }

        /// <summary>
        /// Each control's transform is a copy of the body's transform shifted to its spot. The
        /// close button is centred, the top and bottom handles are centred horizontally 8 units
        /// inside those edges, and the side handles are centred vertically 8 units inside. Example:
        /// a body 1200 wide puts the top handle's x at 600 minus half its width.
        /// </summary>
        private void Update()
        {
            double offSet = 8;
            double bWidth = this.Body.Width;
            double bHeight = this.Body.Height;
            this.CloseBtn.Transform = this.Body.Transform.Clone().DoTranslate(
                 bWidth / 2 - this.CloseBtn.Width / 2,
                 bHeight / 2 - this.CloseBtn.Height / 2);
            this.TopScaleBtn.Transform = this.Body.Transform.Clone().DoTranslate(
                new EVector(bWidth / 2 - this.TopScaleBtn.Width / 2, offSet));
            this.LeftScaleBtn.Transform = this.Body.Transform.Clone().DoTranslate(
                new EVector(offSet, bHeight / 2 - this.LeftScaleBtn.Height / 2));
            this.RightScaleBtn.Transform = this.Body.Transform.Clone().DoTranslate(
                new EVector(bWidth - offSet - this.RightScaleBtn.Width, bHeight / 2 - this.RightScaleBtn.Height / 2));
            this.BottomScaleBtn.Transform = this.Body.Transform.Clone().DoTranslate(
                new EVector(bWidth / 2 - this.BottomScaleBtn.Width / 2, bHeight - offSet - this.BottomScaleBtn.Height));

            // Children are invalidated one by one so each redraws at its new place; nested groups
            // are skipped.
            foreach (ICanvasElement element in this.Full.Children)
            {
                if (element != null && !(element is IElementGroup))
                {
                    element.Invalidate();
                }
            }
        }
        #endregion
    }
}
