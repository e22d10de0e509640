/*
 * Creates a new shape from a press-drag-release while IsEnabled is true. When it is false, every
 * pointer event goes to the inner selection layer. On press, a polygon or ellipse is made through
 * InnerFactory, given the Settings stroke and no fill, and translated to the press point. On each
 * move and on release, UpdatePolygon reshapes it from the press point to the pointer. The finished
 * shape is announced with Finish and then released by the layer. Start, Change and Finish Shape
 * events report each stage.
 */
using System;
using TELVAREN.Tools.Maths;
using ComponentLayer.Attributes;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using LogicLayer.ActionLayer.Interface;
using LogicLayer.Data;


namespace LogicLayer.ActionLayer
{
    /// <summary>
    /// For the creation of Shape, triangle, rectangle and circle.
    /// </summary>
    public class ShapeLayer : SelectionLayerDecorator, IShapeLayer, IEnable
    {
        /// <summary>
        /// CurrentShape is set to whichever of CurrentPolygon or CurrentEllipse was created.
        /// UpdatePolygon tells the kind apart by which of those two fields is non-null.
        /// </summary>
        private IPolygonElement CurrentPolygon;         // for polygon types
        private IEllipseElement CurrentEllipse;         // for ellipse type
        private ICanvasElement CurrentShape;            // for any shape type
        private bool IsDownAndEnabled;
        /// <summary>
        /// Holds the translation to the press point. Every drag position is measured relative to
        /// it.
        /// </summary>
        private ETransform StartTransform;

        public ShapeType Type { get; set; }
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Should shapes be tracked by collection manager.
        /// </summary>
        public bool TrackChildren { get; set; }

        /// <summary>
        /// To use a different factory than the default one, but this layer should be bottom of the layer stack
        /// </summary>
        public IFactory InnerFactory { get; set; }

        public ShapeLayer(ISelectionLayer selection, IFactory factory)
            : base(selection)
        {
            IsEnabled = false;
            InnerFactory = factory;
            Type = ShapeType.Square;
            TrackChildren = true;
        }

        public override void PointerDown(int id, TELVAREN.Tools.Maths.EVector p, object source)
        {
            if (IsEnabled)
            {
                // IsSilent follows TrackChildren only while the shape is created, and is set back
                // to false right after.
                InnerFactory.IsSilent = !TrackChildren;
                IsDownAndEnabled = true;

                if (Type == ShapeType.Ellipse)
                {
                    CurrentEllipse = InnerFactory.NewEllipse();
                    CurrentShape = CurrentEllipse;
                }
                else
                {
                    CurrentPolygon = InnerFactory.NewPolygon();
                    CurrentShape = CurrentPolygon;
                }

                if (CurrentShape != null)
                {
                    CurrentShape.Fill = null;
                    CurrentShape.Stroke = Settings.Instance.Stroke;
                    CurrentShape.StrokeThickness = Settings.Instance.StrokeThickness;
                }

                // The polygon gets as many points as the integer value of Type, all at the local
                // origin. UpdatePolygon writes up to index 3 for Square, 2 for Triangle and 5 for
                // Star.
                if (CurrentPolygon != null)
                {
                    TELVAREN.Tools.Maths.EVector vec = new TELVAREN.Tools.Maths.EVector(0, 0);
                    for (int i = 0; i < (int)Type; i++)
                    {
                        CurrentPolygon.AddPoint(vec);
                    }
                }
                InnerFactory.IsSilent = false;

                // For polygons the shape holds this same transform instance. The ellipse path
                // works on a clone, so StartTransform keeps the press point.
                StartTransform = new ETransform().DoTranslate(p);
                CurrentShape.Transform = StartTransform;

                OnActionUpdate(ActionType.Shape, ActionState.Start, CurrentShape);
            }
            else
            {
                // With drawing disabled, the press goes to the inner layer. With it enabled, the
                // inner layer never sees the press.
                base.PointerDown(id, p, source);
            }
        }

        public override void PointerMove(int id, TELVAREN.Tools.Maths.EVector p, object source)
        {
            // A move while enabled but with no press started here goes to the inner layer.
            if (IsEnabled && IsDownAndEnabled)
            {
                UpdatePolygon(p);
                OnActionUpdate(ActionType.Shape, ActionState.Change, CurrentShape);
            }
            else
            {
                base.PointerMove(id, p, source);
            }
        }

        public override void PointerUp(int id, TELVAREN.Tools.Maths.EVector p, object source)
        {
            if (IsEnabled && IsDownAndEnabled)
            {
                UpdatePolygon(p);
                OnActionUpdate(ActionType.Shape, ActionState.Finish, CurrentShape);
                // Dropping the references ends this layer's hold on the finished shape; the next
                // press creates a new one.
                CurrentPolygon = null;
                CurrentEllipse = null;
                CurrentShape = null;
            }
            else
            {
                base.PointerUp(id, p, source);
            }

            // Cleared in both branches, so a press made while disabled cannot leave drawing
            // half-active.
            IsDownAndEnabled = false;
        }

        private void UpdatePolygon(TELVAREN.Tools.Maths.EVector updatepos)
        {
            if (CurrentShape != null)
            {
                TELVAREN.Tools.Maths.EVector endpos = updatepos;
                TELVAREN.Tools.Maths.EVector offset = StartTransform.Translation;
                // endpos is the drag in local coordinates. A press at (100,100) and a pointer at
                // (160,140) give (60,40).
                endpos = new TELVAREN.Tools.Maths.EVector(endpos.X - offset.X, endpos.Y - offset.Y);


                if (CurrentPolygon != null)
                {

                    // Point 0 stays at the origin. With endpos (60,40) the corners become (0,0),
                    // (60,0), (60,40) and (0,40), and dragging left or up gives negative
                    // coordinates.
                    if (Type == ShapeType.Square)
                    {
                        CurrentPolygon[1] = new TELVAREN.Tools.Maths.EVector(endpos.X, CurrentPolygon[1].Y);
                        CurrentPolygon[2] = new TELVAREN.Tools.Maths.EVector(endpos.X, endpos.Y);
                        CurrentPolygon[3] = new TELVAREN.Tools.Maths.EVector(CurrentPolygon[3].X, endpos.Y);
                    }
                    else if (Type == ShapeType.Triangle)
                    {
                        // Point 0's X is never changed, so it stays 0. With endpos (60,40) the
                        // points become (0,40), (30,0) and (60,40): the middle point sits on the
                        // top edge, halfway across.
                        CurrentPolygon[2] = new TELVAREN.Tools.Maths.EVector(endpos.X, endpos.Y);
                        CurrentPolygon[1] = new TELVAREN.Tools.Maths.EVector((CurrentPolygon[0].X + endpos.X) / 2, CurrentPolygon[1].Y);
                        CurrentPolygon[0] = new TELVAREN.Tools.Maths.EVector(CurrentPolygon[0].X, endpos.Y);
                    }
                    else if (Type == ShapeType.Star)
                    {
                        // isLeft compares points from the previous update. It becomes true once
                        // point 2 lies left of point 5, which holds X 0, and it swaps the 0.25 and
                        // 0.75 factors.
                        bool isLeft = CurrentPolygon[5].X > CurrentPolygon[2].X;
                        // Point 5's X and point 1's Y are never changed from 0. With endpos
                        // (80,40) and isLeft false, the six points become (20,0), (60,0), (80,20),
                        // (60,40), (20,40) and (0,20).
                        CurrentPolygon[5] = new TELVAREN.Tools.Maths.EVector(CurrentPolygon[5].X, (CurrentPolygon[1].Y + endpos.Y) * 0.5);
                        CurrentPolygon[0] = new TELVAREN.Tools.Maths.EVector((CurrentPolygon[5].X + endpos.X) * (isLeft ? 0.75 : 0.25), CurrentPolygon[0].Y);
                        CurrentPolygon[1] = new TELVAREN.Tools.Maths.EVector((CurrentPolygon[5].X + endpos.X) * (isLeft ? 0.25 : 0.75), CurrentPolygon[1].Y);
                        CurrentPolygon[2] = new TELVAREN.Tools.Maths.EVector(endpos.X, (CurrentPolygon[1].Y + endpos.Y) * 0.5);
                        CurrentPolygon[3] = new TELVAREN.Tools.Maths.EVector((CurrentPolygon[5].X + endpos.X) * (isLeft ? 0.25 : 0.75), endpos.Y);
                        CurrentPolygon[4] = new TELVAREN.Tools.Maths.EVector((CurrentPolygon[5].X + endpos.X) * (isLeft ? 0.75 : 0.25), endpos.Y);

                    }
                }
                else if (CurrentEllipse != null)
                {
                    // The radii are the absolute drag distances, so dragging in any direction
                    // gives a positive size. The shape is shifted up and left by the radii from
                    // the press point; with a drag of (-30,20) it moves by (-30,-20) and gets
                    // radii 30 and 20.
                    endpos = new TELVAREN.Tools.Maths.EVector(Math.Abs(endpos.X), Math.Abs(endpos.Y));
                    CurrentShape.Transform = StartTransform.Clone().DoTranslate(-endpos.X, -endpos.Y);

                    CurrentEllipse.RadiusX = endpos.X;
                    CurrentEllipse.RadiusY = endpos.Y;
                }

                CurrentShape.Invalidate();
            }
        }
    }
}
