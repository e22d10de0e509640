/*
 * Turns pointer input on the selected element into move, scale and rotate changes, and shows a
 * scale thumb and a rotation thumb beside the selection. PointerDown picks the mode: a press on a
 * thumb starts scaling or rotating, and any other press goes to the inner selection layer and
 * starts a move. PointerMove applies a step for each pointer and then sets that pointer's
 * StartDrag entry to the new point. PointerUp reports Finish with the transforms saved at press
 * time and clears the per-pointer state. Every step raises Manipulation events through
 * OnActionUpdate.
 */
using System;
using System.Collections.Generic;
using TELVAREN.Tools;
using TELVAREN.Tools.Maths;
using ComponentLayer;
using ComponentLayer.Attributes;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using LogicLayer.ActionLayer.Interface;

namespace LogicLayer.ActionLayer
{
    public class ManipulationLayer : SelectionLayerDecorator
    {
        /// <summary>
        /// Both thumbs are created in the constructor and live in the container's top panel for the
        /// whole life of the layer; only their visibility and transform change.
        /// </summary>
        private IEllipseElement ScaleThumb;
        private IEllipseElement RotationThumb;

        /// <summary>
        /// Last known position of each pointer id. It is advanced after every handled move, so each
        /// move works on the step since the previous event.
        /// </summary>
        private IDictionary<int, TELVAREN.Tools.Maths.EVector> StartDrag;
        private bool IsScaling;
        private bool IsRotating;
        private bool IsMoving;
        /// <summary>
        /// The element grabbed by a thumb press. PointerUp puts it back as SelectedElement after
        /// the inner layer has handled the release, so grabbing a thumb does not lose the
        /// selection.
        /// </summary>
        private ICanvasElement ElementBuffer;
        /// <summary>
        /// Per pointer id, copies of the transforms of the selected, non-group elements as they
        /// were when the manipulation began. They are sent with the Finish event.
        /// </summary>
        private IDictionary<int, List<ETransform>> TransformBuffer;

        private GestureAnalyzer Gestures;

        public ManipulationLayer(ISelectionLayer selectionLayer, IFactory factory, IContainer cont)
            : base(selectionLayer)
        {
            StartDrag = new Dictionary<int, TELVAREN.Tools.Maths.EVector>();

            // The analyzer gets the same StartDrag instance, so the points it reads are the ones
            // this layer updates in PointerMove.
            Gestures = new GestureAnalyzer(SelectedElementList, StartDrag);

            ScaleThumb = factory.NewEllipse();
            ScaleThumb.Name = "Scale Thumb";
            RotationThumb = factory.NewEllipse();
            RotationThumb.Name = "Rotation Thumb";

            RotationThumb.Fill = EColor.Green;
            RotationThumb.StrokeThickness = 2;
            RotationThumb.Stroke = EColor.Black;

            ScaleThumb.Stroke = EColor.Black;
            ScaleThumb.StrokeThickness = 2;
            ScaleThumb.Fill = EColor.White;

            ScaleThumb.IsVisible = false;
            RotationThumb.IsVisible = false;

            // A radius of 10 on both axes makes round thumbs about 20 units across.
            ScaleThumb.RadiusX = 10;
            ScaleThumb.RadiusY = 10;
            RotationThumb.RadiusX = 10;
            RotationThumb.RadiusY = 10;

            cont.AddToTopPanel(ScaleThumb);
            cont.AddToTopPanel(RotationThumb);

            TransformBuffer = new Dictionary<int, List<ETransform>>();


        }

        /// <summary>
        /// Creates the list for this pointer if needed, empties it, and fills it with clones of the
        /// transforms of the elements under the selection. A second press with the same id
        /// therefore overwrites the earlier snapshot.
        /// </summary>
        private void BufferTransform(int id)
        {
            if (!TransformBuffer.ContainsKey(id))
            {
                TransformBuffer.Add(id, new List<ETransform>());
            }

            TransformBuffer[id].Clear();
            SelectedElement.Execute((e) =>
            {
                // Group elements are skipped, so the snapshot holds only the transforms of the
                // non-group elements that Execute visits.
                if (!(e is IElementGroup))
                {
                    TransformBuffer[id].Add(e.Transform.Clone());
                }
            }, false, false);
        }

        public override void PointerDown(int id, TELVAREN.Tools.Maths.EVector p, object source)
        {
            // An entry that already exists for this id is left alone, so a repeated press keeps
            // its earlier start point.
            if (!StartDrag.ContainsKey(id))
            {
                StartDrag.Add(id, p);
            }

            if (SelectedElement != null)
            {
                ScaleThumb.IsVisible = false;
                RotationThumb.IsVisible = false;
                IsDown = true;

                // A thumb press returns before the inner layer sees it. The selection therefore
                // cannot change while a thumb is being dragged.
                if (ScaleThumb.HitTest(p))
                {
                    IsScaling = true;
                    RotationThumb.IsVisible = false;
                    BufferTransform(id);
                    ElementBuffer = SelectedElement;
                    OnActionUpdate(ActionType.Manipulation, ActionState.Start, SelectedElement);
                    return;
                }
                else if (RotationThumb.HitTest(p))
                {
                    IsRotating = true;
                    ScaleThumb.IsVisible = false;
                    BufferTransform(id);
                    ElementBuffer = SelectedElement;
                    OnActionUpdate(ActionType.Manipulation, ActionState.Start, SelectedElement);
                    return;
                }
            }

            // The inner layer may select a different element here. The move mode and the thumbs
            // follow whatever is selected after this call.
            base.PointerDown(id, p, source);

            if (SelectedElement != null)
            {
                IsMoving = true;
                BufferTransform(id);
                MoveThumbs();
                OnActionUpdate(ActionType.Manipulation, ActionState.Start, SelectedElement);
            }
        }

        public override void PointerMove(int id, TELVAREN.Tools.Maths.EVector p, object source)
        {
            base.PointerMove(id, p, source);

            // Nothing happens unless a press is active, this pointer has a start point, and it has
            // actually moved, even by a tiny amount.
            if (IsDown && StartDrag.ContainsKey(id) && StartDrag[id].Sub(p).Length > 0)
            {
                bool scaled = false;
                bool rotated = false;

                // First the analyzer tries to scale and rotate the element held by this pointer.
                // The rotation is tried only when the analyzer returns a pivot through pos.
                if (SelectedElementList.ContainsKey(id) && SelectedElementList[id] != null)
                {
                    scaled = ScaleElement(Gestures.GetScale(id, p), GetAbsCenter(SelectedElementList[id]), SelectedElementList[id]);
                    EVector pos = null;

                    double deltaAngle = Gestures.GetAngle(id, p, out pos);
                    if (pos != null)
                    {
                        rotated = RotateElement(deltaAngle, pos, SelectedElementList[id]);
                    }
                }

                // The single-pointer handlers run only when no gesture step was applied. Each is
                // further gated by its own IsScaling, IsRotating or IsMoving flag, so at most the
                // active mode takes effect.
                if (!scaled && !rotated)
                {
                    SinglePointerScale(id, p);
                    SinglePointerRotate(id, p);
                    MoveElement(id, p);
                }

                StartDrag[id] = p;

                // During a plain move both thumbs stay hidden. While scaling or rotating, the
                // dragged thumb stays visible and follows the pointer.
                if (!IsRotating && !IsScaling)
                {
                    ScaleThumb.IsVisible = false;
                    RotationThumb.IsVisible = false;
                }
                else
                {
                    if (IsScaling)
                    {
                        ScaleThumb.IsVisible = true;
                    }

                    if (IsRotating)
                    {
                        RotationThumb.IsVisible = true;
                    }
                }
            }


        }

        public override void PointerUp(int id, TELVAREN.Tools.Maths.EVector p, object source)
        {
            // The release point is applied as a final scale or move step. No rotation step is
            // taken here.
            SinglePointerScale(id, p);
            MoveElement(id, p);

            // Finish is raised only for a pointer that has a snapshot and while some mode is
            // active, and it carries that pointer's saved transforms.
            if (SelectedElement != null && TransformBuffer.ContainsKey(id) && (IsScaling || IsRotating || IsMoving))
            {
                ScaleThumb.IsVisible = false;
                RotationThumb.IsVisible = false;

                OnActionUpdate(ActionType.Manipulation, ActionState.Finish, SelectedElement,
                    null,
                    TransformBuffer[id]
                    );
            }

            if (TransformBuffer.ContainsKey(id))
            {
                TransformBuffer.Remove(id);
            }

            base.PointerUp(id, p, source);

            // This runs after base.PointerUp, so a selection saved by a thumb press replaces
            // whatever the inner layer chose on release.
            if (ElementBuffer != null)
            {
                SelectedElement = ElementBuffer;
            }

            // Thumbs are placed and shown for any selected element except a page.
            if (SelectedElement != null && !(SelectedElement is IElementPage))
            {
                MoveThumbs();
                ScaleThumb.IsVisible = true;
                RotationThumb.IsVisible = true;

                if (ScaleThumb != null)
                {
                    ScaleThumb.Invalidate();
                }
                if (RotationThumb != null)
                {
                    RotationThumb.Invalidate();
                }
            }

            // All mode flags and ElementBuffer are shared by every pointer, so any release ends
            // the manipulation.
            IsScaling = false;
            IsRotating = false;
            IsMoving = false;
            ElementBuffer = null;

            if (StartDrag.ContainsKey(id))
            {
                StartDrag.Remove(id);
            }
        }

        /// <summary>
        /// Translates this pointer's element by the step from its previous point. For example, from
        /// (100,100) to (104,97) the step is (4,-3). The Change event carries only that step as a
        /// new translation.
        /// </summary>
        private void MoveElement(int id, TELVAREN.Tools.Maths.EVector p)
        {
            if (IsMoving && SelectedElementList.ContainsKey(id) && StartDrag.ContainsKey(id) && SelectedElementList[id] != null)
            {
                SelectedElementList[id].Transform.DoTranslate(p.Sub(StartDrag[id]));
                OnActionUpdate(ActionType.Manipulation, ActionState.Change, SelectedElementList[id], new ETransform().DoTranslate(p.Sub(StartDrag[id])));
            }
        }

        /// <summary>
        /// Maps the centre of the untransformed box through the element's transform. A 200 x 100
        /// element that is only translated by (50,20) has its centre at (150,70).
        /// </summary>
        private TELVAREN.Tools.Maths.EVector GetAbsCenter(ICanvasElement element)
        {
            TELVAREN.Tools.Maths.EVector relCenter = new TELVAREN.Tools.Maths.EVector(element.Width / 2, element.Height / 2);
            return element.Transform.Transform(relCenter);
        }

        private void SinglePointerScale(int id, TELVAREN.Tools.Maths.EVector p)
        {
            if (IsScaling && SelectedElement != null)
            {
                TELVAREN.Tools.Maths.EVector absCenter = GetAbsCenter(SelectedElement);
                TELVAREN.Tools.Maths.EVector updatedCenter = absCenter.Sub(p);
                TELVAREN.Tools.Maths.EVector startCenter = absCenter.Sub(StartDrag[id]);

                // The ratio compares distances from the centre. Moving from 50 px to 60 px away
                // scales by 1.2. From the centre itself no ratio can be told, so nothing scales.
                double ratio = startCenter.Length == 0 ? 1 : updatedCenter.Length / startCenter.Length;
                // The thumb is shifted by half its size, so it sits centred on the pointer.
                ScaleThumb.Transform = new ETransform().DoTranslate(p.Sub(new TELVAREN.Tools.Maths.EVector(ScaleThumb.Width / 2, ScaleThumb.Height / 2)));
                ScaleElement(ratio, absCenter, SelectedElement);
            }
        }

        /// <summary>
        /// Scale elements by a specified ratio, if the resulting size of the scaled elements
        /// are too small for utilization, the scaling won't occur
        /// </summary>
        /// <param name="ratio">Scaling ratio</param>
        /// <param name="absCenter">The point away the scaling takes place</param>
        /// <param name="element">The ICanvasElement to be scaled</param>
        /// <returns>True: the scaling is carried out; False: not performed</returns>
        private bool ScaleElement(double ratio, TELVAREN.Tools.Maths.EVector absCenter, ICanvasElement element)
        {
            // MINSIZE is an area limit on the transformed bounding box. Growing is always allowed.
            // Shrinking is allowed only while area times ratio stays above 800: a 40 x 30 box
            // (area 1200) may take ratio 0.8 (960) but not 0.5 (600).
            const int MINSIZE = 800;
            ERectangle bounds = null;

            if (ratio != 1)
            {
                bounds = element.Transform.TransformBounds(new ERectangle(0, 0, element.Width, element.Height));
                if (ratio > 1 || bounds.Width * bounds.Height * ratio > MINSIZE)
                {
                    element.Transform.DoScale(ratio, ratio, absCenter);
                    OnActionUpdate(ActionType.Manipulation, ActionState.Change, element, new ETransform().DoScale(ratio, ratio, absCenter));
                    return true;

                }
            }
            return false;
        }

        private void SinglePointerRotate(int id, TELVAREN.Tools.Maths.EVector p)
        {
            if (IsRotating && SelectedElement != null)
            {
                TELVAREN.Tools.Maths.EVector absCenter = GetAbsCenter(SelectedElement);

                TELVAREN.Tools.Maths.EVector startCenter = absCenter.Sub(StartDrag[id]);
                TELVAREN.Tools.Maths.EVector updatedCenter = absCenter.Sub(p);
                // The step angle is the angle between the vectors from the previous point to the
                // centre and from the current point to the centre, so dragging around the centre
                // turns the element.
                double deltaAngle = startCenter.AngleBetween(updatedCenter);

                RotationThumb.Transform = new ETransform().DoTranslate(p.Sub(new TELVAREN.Tools.Maths.EVector(RotationThumb.Width / 2, RotationThumb.Height / 2)));
                RotateElement(deltaAngle, absCenter, SelectedElement);
            }
        }

        /// <summary>
        /// Rotate the specified element by the deltaAngle around the absCenter
        /// </summary>
        /// <param name="angle">Angle used for rotation</param>
        /// <param name="absCenter">Points where the rotation takes place</param>
        /// <param name="element">The element to be rotated</param>
        /// <returns>True: the element is rotated. False: not done</returns>
        private bool RotateElement(double angle, TELVAREN.Tools.Maths.EVector absCenter, ICanvasElement element)
        {
            // Steps whose magnitude is 0.1 or less are not applied. Because PointerMove advances
            // StartDrag after every move, a skipped step is not added to the next one.
            const double MINANGLE = 0.1;

            if (Math.Abs(angle) > MINANGLE)
            {
                element.Transform.DoRotate(angle, absCenter);
                // Unlike ScaleElement and MoveElement, which report only the step, this call
                // passes the element's whole current transform.
                OnActionUpdate(ActionType.Manipulation, ActionState.Change, element, element.Transform);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Places the thumbs from the transformed bounds. For bounds at (100,50) sized 200 x 80 and
        /// a 20 x 20 thumb, the scale thumb is translated to the bottom-right corner (300,130), and
        /// the rotation thumb is centred above the top edge at (190,20).
        /// </summary>
        private void MoveThumbs()
        {
            if (SelectedElement != null)
            {
                ERectangle bounds = new ERectangle(new EVector(), new ESize(SelectedElement.Width, SelectedElement.Height));
                bounds = SelectedElement.Transform.TransformBounds(bounds);

                ScaleThumb.Transform = new ETransform().DoTranslate(new TELVAREN.Tools.Maths.EVector(bounds.Position.X + bounds.Size.Width, bounds.Position.Y + bounds.Size.Height));
                RotationThumb.Transform = new ETransform().DoTranslate(new TELVAREN.Tools.Maths.EVector(bounds.Position.X + bounds.Size.Width / 2 - RotationThumb.Width / 2, bounds.Position.Y - RotationThumb.Height - 10));

            }
        }

        public override void Deselect()
        {
            // ElementBuffer is cleared so that a later PointerUp cannot bring the deselected
            // element back.
            ElementBuffer = null;
            RotationThumb.IsVisible = false;
            ScaleThumb.IsVisible = false;
            OnActionUpdate(ActionType.Manipulation, ActionState.Deselect);

            base.Deselect();
        }
    }
}
