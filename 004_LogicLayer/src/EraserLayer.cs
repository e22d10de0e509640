/*
 * Adds an eraser on top of a wrapped selection layer: while enabled it takes over pointer events,
 * and otherwise passes them to the wrapped layer. In stroke mode every down, move and up hit-tests
 * the owner at the pointer and marks a stroke element under it as deleted. In area mode the
 * gesture draws a lasso stroke on the owner's top panel, and on release the hit tester's matches
 * for the lasso points are marked deleted. Progress is reported through OnActionUpdate with Eraser
 * actions.
 */
using ComponentLayer;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using TELVAREN.Tools.Maths;
using LogicLayer.ActionLayer.Interface;
using System.Collections.Generic;

namespace LogicLayer
{
    public class EraserLayer : SelectionLayerDecorator, IEnable
    {
        #region public get, set
        /// <summary>
        /// Checked on every pointer event, so turning it off sends the next event to the wrapped
        /// layer, even in the middle of a press.
        /// </summary>
        public bool IsEnabled
        {
            get;
            set;
        }
        /// <summary>
        /// Starts as Stroke and is read on each event, so a change takes effect from the next
        /// pointer event.
        /// </summary>
        public EraseMode Mode
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Receives the lasso on its top panel and answers the point hit tests in stroke mode.
        /// </summary>
        public IContainer Owner;

        private IStrokeElement AreaLasso;
        private IFactory InnerFactory;
        private IHitTest HitTester;

        /// <summary>
        /// Set only by a PointerDown the eraser handled, so a press that began while disabled stays
        /// with the wrapped layer until its release; every PointerUp clears it.
        /// </summary>
        private bool IsDownAndEnabled;

        public EraserLayer(ISelectionLayer selection, IContainer owner, IFactory factory, IHitTest hitTester)
            : base(selection)
        {
            this.Owner = owner;
            this.Mode = EraseMode.Stroke;
            this.InnerFactory = factory;
            this.HitTester = hitTester;

            // One lasso is built and added once, hidden, and then reused for every area gesture.
            this.AreaLasso = InnerFactory.NewStroke();
            this.AreaLasso.Stroke = new EColor(255, 255, 0, 0);
            this.AreaLasso.StrokeThickness = 2.0;
            this.AreaLasso.Fill = new EColor(100, 200, 50, 50);
            this.AreaLasso.IsVisible = false;

            this.Owner.AddToTopPanel(this.AreaLasso);
        }

        public override void PointerDown(int id, EVector p, object source)
        {
            if (IsEnabled)
            {
                IsDownAndEnabled = true;

                switch (this.Mode)
                {
                    case EraseMode.Stroke:
                        this.Erase(p);
                        break;

                    case EraseMode.Area:
                        this.AreaLasso.IsVisible = true;
                        // Clearing first keeps the points of the previous gesture out of the new
                        // lasso.
                        this.AreaLasso.Clear();
                        this.AreaLasso.Add(p.Clone);
                        Update();
                        break;
                }

                this.IsDown = true;
            }
            else
                base.PointerDown(id, p, source);
        }
        public override void PointerMove(int id, EVector p, object source)
        {
            if (IsEnabled && IsDownAndEnabled)
            {
                // IsDown is the inherited flag that PointerDown sets and PointerUp clears.
                if (IsDown)
                {
                    switch (this.Mode)
                    {
                        case EraseMode.Stroke:
                            this.Erase(p);
                            break;

                        case EraseMode.Area:
                            this.AreaLasso.Add(p.Clone);
                            Update();
                            break;
                    }

                }
            }
            else
                base.PointerMove(id, p, source);
        }
        public override void PointerUp(int id, EVector p, object source)
        {
            if (IsEnabled && IsDownAndEnabled)
            {
                switch (this.Mode)
                {
                    case EraseMode.Stroke:
                        this.Erase(p);
                        break;

                    case EraseMode.Area:
                        this.AreaLasso.Add(p.Clone);
                        // The release point is added before the test, so the hit tester sees the
                        // lasso's full path through the end of the gesture.
                        List<ICanvasElement> hits = this.HitTester.IntersectsWith(AreaLasso.Points);

                        this.AreaLasso.IsVisible = false;

                        if (hits.Count > 0)
                        {
                            // Matches are only flagged through MarkedDeleted; nothing is removed
                            // from the owner here.
                            foreach (ICanvasElement e in hits)
                                e.MarkedDeleted = true;
                        }

                        Update();
                        break;
                }

                this.IsDown = false;
            }
            else
                base.PointerUp(id, p, source);

            IsDownAndEnabled = false;
        }

        #region private functions
        /// <summary>
        /// Finds the topmost element at p, resolves a group to a child under p, and deletes it only
        /// if it is a stroke.
        /// </summary>
        private void Erase(EVector p)
        {
            if (IsEnabled)
            {
                ICanvasElement hit;

                hit = this.Owner.HitTest(p);
                if (hit != null)
                {
                    // A group is searched for a non-group child under the point; if none matches,
                    // hit stays the group, which is not a stroke and so is not deleted.
                    if (hit is ElementGroup)
                    {
                        // Each non-group element handed to the delegate that contains p overwrites
                        // hit, so the last such element visited is the one kept.
                        hit.Execute(delegate(ICanvasElement args)
                        {
                            if (!(args is ElementGroup) && args.HitTest(p))
                                hit = args;
                        }, false, false);
                    }

                    // Hits that are not IStrokeElement are left untouched, so this mode only
                    // removes strokes.
                    if (hit is IStrokeElement)
                    {
                        hit.MarkedDeleted = true;
                        OnActionUpdate(ActionType.Eraser, ActionState.Finish, hit);
                    }
                }

            }
        }
        /// <summary>
        /// Reports a Change so listeners can redraw the lasso as it grows or is hidden.
        /// </summary>
        private void Update()
        {
            OnActionUpdate(ActionType.Eraser, ActionState.Change);
        }

        #endregion

    }
}
