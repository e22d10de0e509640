/*
 * Draws a green frame around the selected element once a pointer is released, and hides the frame
 * while a pointer is down or moving. The polygon is built once with four points. UpdateFrame
 * rewrites those points from the element's transformed bounds. Showing and hiding raise Start and
 * Finish SelectionIndicator events.
 */
using TELVAREN.Tools;
using TELVAREN.Tools.Maths;
using ComponentLayer;
using ComponentLayer.Attributes;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using LogicLayer.ActionLayer.Interface;

namespace LogicLayer.ActionLayer
{
    public class SelectionIndicatorLayer : SelectionLayerDecorator
    {
        private IPolygonElement SelectionFrame;

        public SelectionIndicatorLayer(ISelectionLayer selectionLayer, IFactory factory, IContainer container)
            : base(selectionLayer)
        {
            SelectionFrame = factory.NewPolygon();
            SelectionFrame.Name = "Selection Frame";

            SelectionFrame.Stroke = EColor.Green;
            SelectionFrame.Fill = new EColor(1, 255, 255, 255);
            SelectionFrame.StrokeThickness = 2;

            // Exactly four points are created here, because UpdateFrame writes indexes 0 to 3 and
            // never adds points.
            for (int i = 0; i < 4; i++)
            {
                SelectionFrame.AddPoint(new TELVAREN.Tools.Maths.EVector());
            }

            container.AddToTopPanel(SelectionFrame);
        }


        public override void PointerDown(int id, TELVAREN.Tools.Maths.EVector p, object source)
        {
            IsDown = true;
            // IsDown is set before the inner layer runs, so ResetFrame below can already hide the
            // frame on this press.
            base.PointerDown(id, p, source);
            ResetFrame();
        }

        public override void PointerMove(int id, TELVAREN.Tools.Maths.EVector p, object source)
        {
            base.PointerMove(id, p, source);
            ResetFrame();
        }

        public override void PointerUp(int id, TELVAREN.Tools.Maths.EVector p, object source)
        {
            base.PointerUp(id, p, source);
            // The frame is updated after the inner layer has finished the release, so it encloses
            // the selection as it stands at that point.
            UpdateFrame();
        }

        private void UpdateFrame()
        {
            if (SelectedElement != null)
            {
                SelectionFrame.IsVisible = true;
                double Offsetx = 5;
                double Offsety = 5;
                // The points are local to the frame: a box padded by 5 on each side, then
                // translated to the bounds' position minus the padding. For bounds at (100,50)
                // sized 200 x 80, the points are (0,0), (210,0), (210,90) and (0,90), and the
                // frame is translated to (95,45).
                ERectangle bounds = SelectedElement.Transform.TransformBounds(new ERectangle(new TELVAREN.Tools.Maths.EVector(0, 0), new ESize(SelectedElement.Width, SelectedElement.Height)));
                SelectionFrame[0] = new TELVAREN.Tools.Maths.EVector(0, 0);
                SelectionFrame[1] = new TELVAREN.Tools.Maths.EVector(bounds.Size.Width + Offsetx * 2, 0);
                SelectionFrame[2] = new TELVAREN.Tools.Maths.EVector(bounds.Size.Width + Offsetx * 2, bounds.Size.Height + Offsety * 2);
                SelectionFrame[3] = new TELVAREN.Tools.Maths.EVector(0, bounds.Size.Height + Offsety * 2);
                SelectionFrame.Transform = new ETransform().DoTranslate(bounds.Position.Sub(new TELVAREN.Tools.Maths.EVector(Offsetx, Offsety)));
                if (SelectionFrame != null)
                {
                    SelectionFrame.Invalidate();
                }
                OnActionUpdate(ActionType.SelectionIndicator, ActionState.Start);
            }
        }

        private void ResetFrame()
        {
            // Only a visible frame is hidden, so Finish is raised once per hide and not on every
            // move.
            if (IsDown && SelectionFrame.IsVisible)
            {
                SelectionFrame.IsVisible = false;
                OnActionUpdate(ActionType.SelectionIndicator, ActionState.Finish);
            }

        }

        /// <summary>
        /// Hides the frame and raises the Deselect event before the inner layer deselects.
        /// </summary>
        public override void Deselect()
        {
            SelectionFrame.IsVisible = false;
            if (SelectionFrame != null)
            {
                SelectionFrame.Invalidate();
            }
            OnActionUpdate(ActionType.SelectionIndicator, ActionState.Deselect);
            base.Deselect();
            
        }


    }
}
