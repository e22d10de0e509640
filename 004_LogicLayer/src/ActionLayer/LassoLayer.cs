/*
 * Adds lasso selection on top of a wrapped selection layer. On pointer down with nothing selected,
 * it starts a fresh lasso stroke on the top panel; moves extend it while the pointer is down; on
 * pointer up it hit-tests the outline, grouping several hits into a temporary group or selecting a
 * single hit directly, then hides the lasso. Lasso events go out as Start, Change and Finish. It
 * also listens to the settings singleton and applies stroke colour and thickness changes to the
 * current selection, passing the previous values along with the update.
 */
using System;
using System.Collections.Generic;
using ComponentLayer.Elements.Interface;
using ComponentLayer.Elements;
using ComponentLayer;
using TELVAREN.Tools.Maths;
using LogicLayer.ActionLayer.Interface;


namespace LogicLayer.ActionLayer
{
    public class LassoLayer : SelectionLayerDecorator
    {
        /// <summary>
        /// Built once by the factory and reused: each new lasso clears it rather than creating
        /// another stroke.
        /// </summary>
        IStrokeElement Lasso;
        /// <summary>
        /// Temporary group that collects hits when a lasso catches more than one element; it is
        /// cleared and refilled, never replaced.
        /// </summary>
        public ElementGroup LassoSelection;
        public IHitTest HitTester { get; set; }

        public LassoLayer(ISelectionLayer selectionLayer, IHitTest hitTester, IFactory factory, IContainer cont) : base(selectionLayer)
        {
            // create an instance of the Hittester
            this.HitTester = hitTester;
            // create the lasso to use for selection
            this.Lasso = factory.NewStroke();
            Lasso.Name = "Lasso";
            Lasso.Stroke = new EColor(100, 255, 100, 100);
            Lasso.StrokeThickness = 2;
            Lasso.Fill = new EColor(30, 65, 76, 255);
            Lasso.StrokeDashArray = new double[] { 4 };
            // create a post selection
            this.LassoSelection = new ElementGroup();
            this.LassoSelection.IsTemporary = true;

            // From here on, any stroke setting change while something is selected is applied to
            // that selection.
            Data.Settings.Instance.StrokeChanged += Instance_StrokeChanged;
            Data.Settings.Instance.StrokeThicknessChanged += Instance_StrokeThicknessChanged;

            cont.AddToTopPanel(Lasso);
        }

        /// <summary>
        /// Only non-group elements are changed, so inside a group just the leaves take the new
        /// value. The buffer holds their old thicknesses in visiting order: two strokes at 2 and 5
        /// with a setting of 3 give a buffer of [2, 5], and both end at 3.
        /// </summary>
        void Instance_StrokeThicknessChanged(object sender, EventArgs e)
        {
            if (SelectedElement != null)
            {
                List<double> buffer = new List<double>();
                SelectedElement.Execute(el =>
                {
                    if (!(el is IElementGroup))
                    {
                        buffer.Add(el.StrokeThickness);
                        el.StrokeThickness = Data.Settings.Instance.StrokeThickness;
                    }
                }, false);
                // The old values go out as event args with the selection that was changed.
                OnActionUpdate(ActionType.StrokeThickness, ActionState.Change, SelectedElement, null, buffer);
            }
        }

        /// <summary>
        /// Same walk as the thickness handler, but for stroke colour; old colours are buffered in
        /// visiting order.
        /// </summary>
        void Instance_StrokeChanged(object sender, EventArgs e)
        {
            if (SelectedElement != null)
            {
                List<EColor> buffer = new List<EColor>();
                SelectedElement.Execute(el =>
                {
                    if (!(el is IElementGroup))
                    {
                        buffer.Add(el.Stroke);
                        el.Stroke = Data.Settings.Instance.Stroke;
                    }
                }, false);
                OnActionUpdate(ActionType.StrokeColor, ActionState.Change, SelectedElement, null, buffer);
            }
        }

        public override void PointerDown(int id, EVector p, object source)
        {
            // The wrapped layer runs first. A press inside an existing non-empty lasso group then
            // reselects that group, so the group survives a press on it.
            base.PointerDown(id, p, source);
            // check if a selection exists
            if (LassoSelection.Count > 0 && LassoSelection.HitTest(p))
            {
                // set the selected element on a valid selection
                SelectedElement = this.LassoSelection;
            }
            // if no selection
            if (SelectedElement == null)
            {
                // A new lasso starts only when neither the wrapped layer nor the existing group
                // has provided a selection; the old group and outline are emptied first.
                OnActionUpdate(ActionType.Lasso, ActionState.Start);
                // clear the current selection
                LassoSelection.Clear();
                // clear the lasso
                Lasso.Clear();
                // PointerUp hides the lasso, so it has to be shown again for each new one.
                Lasso.IsVisible = true;
                // add the first point to the lasso
                Lasso.Add(p);
            }
        }

        public override void PointerMove(int id, EVector p, object source)
        {
            base.PointerMove(id, p, source);
            // draw the lasso
            if (SelectedElement == null && IsDown)
            {
                // Points are added only while the pointer is down and nothing is selected; each
                // added point raises a Change.
                Lasso.Add(p);
                OnActionUpdate(ActionType.Lasso, ActionState.Change);
            }
        }

        /// <summary>
        /// At least two points are needed, so a tap that only added its first point makes no
        /// selection and sends no Finish.
        /// </summary>
        public override void PointerUp(int id, EVector p, object source)
        {
            base.PointerUp(id, p, source);

            // did we make a selection?
            if (SelectedElement == null && Lasso.Points.Count > 1)
            {
                // The group is emptied again because PointerDown leaves it alone when a selection
                // already exists.
                LassoSelection.Clear();
                // detect selection; pages are kept out so a lasso never gathers the page that holds
                // the elements.
                List<ICanvasElement> hits = HitTester.IntersectsWith(Lasso.Points).FindAll(hit => !(hit is IElementPage));
                // Two or more hits become the group, so three hits give a group of three. One hit
                // is selected on its own, with no group. With zero hits SelectedElement stays
                // null.
                if (hits.Count > 1)
                {
                    foreach (ICanvasElement hit in hits)
                    {
                        LassoSelection.Add(hit, true);
                    }
                    SelectedElement = LassoSelection;
                }
                else if (hits.Count == 1)
                {
                    SelectedElement = hits[0];
                }

                // hide the lasso
                Lasso.IsVisible = false;
                OnActionUpdate(ActionType.Lasso, ActionState.Finish);
            }
        }

        /// <summary>
        /// The lasso state is cleared before the wrapped layer deselects, and the Deselect update
        /// follows.
        /// </summary>
        public override void Deselect()
        {
            Lasso.Clear();
            LassoSelection.Clear();
            base.Deselect();
            OnActionUpdate(ActionType.Lasso, ActionState.Deselect);
        }
    }
}
