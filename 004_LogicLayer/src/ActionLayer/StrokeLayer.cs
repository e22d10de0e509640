/*
 * Records freehand strokes, one per pointer id, while IsEnabled is true. With drawing disabled,
 * events go to the inner selection layer. A press creates a stroke from the factory and styles it
 * from Settings, and with auto-grouping may put it in a group with the element under the pointer.
 * Moves append points. The release appends the last point, finishes and corrects the stroke, and
 * forgets it. Start, Change and Finish Stroke events report each stage.
 */
using System.Collections.Generic;
using TELVAREN.Tools.Maths;
using ComponentLayer;
using ComponentLayer.Attributes;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using LogicLayer.ActionLayer.Interface;
using LogicLayer.Data;

namespace LogicLayer.ActionLayer
{
    public class StrokeLayer : SelectionLayerDecorator, IStrokeLayer, IEnable
    {
        /// <summary>
        /// Strokes in progress, keyed by pointer id, so several pointers can draw at the same time.
        /// </summary>
        protected Dictionary<int, IStrokeElement> CurrentStrokes;
        public IFactory Factory { get; set; }
        public bool IsEnabled { get; set; }
        public bool TrackChildren { get; set; }
        private bool _IsAutoGrouping;
        public bool IsAutoGrouping { get { return _IsAutoGrouping; } set { _IsAutoGrouping = value; } }

        public Data.IProject Proj { get; set; }

        public StrokeLayer(ISelectionLayer selection, IFactory factory, Data.IProject proj)
            : base(selection)
        {
            CurrentStrokes = new Dictionary<int, IStrokeElement>();
            TrackChildren = true;
            Factory = factory;
            Proj = proj;
        }

        public override void PointerDown(int id, TELVAREN.Tools.Maths.EVector p, object source)
        {
            // A second press with an id that is already drawing is passed to the inner layer and
            // does not start a new stroke.
            if (IsEnabled && !CurrentStrokes.ContainsKey(id))
            {
                IsDown = true;
                Factory.IsSilent = !TrackChildren;
                IStrokeElement stroke = Factory.NewStroke();

                if (IsAutoGrouping)
                {
                    // Proj must also implement IHitTest, since it is cast with as and used at
                    // once.
                    ICanvasElement el = (Proj as IHitTest).HitTest(p);
                    if (el != null)
                    {
                        // Over a group that is not a page, Proj.Delete is called on the new stroke
                        // and the stroke is added to that group. Over a polygon, ellipse or image,
                        // Proj.Delete is called on both, and they are put into a new non-temporary
                        // group that is added to the project.
                        if (el is ElementGroup && !(el is IElementPage))
                        {
                            Proj.Delete(stroke);
                            (el as ElementGroup).Add(stroke);
                        }
                        else if (el is IPolygonElement || el is IEllipseElement || el is IImageElement)
                        {
                            Proj.Delete(stroke);
                            Proj.Delete(el);
                            ElementGroup newG = new ElementGroup();
                            newG.IsTemporary = false;
                            newG.Add(el);
                            newG.Add(stroke);
                            Proj.Add(newG);
                        }
                    }
                }

                Factory.IsSilent = false;
                stroke.StrokeThickness = Settings.Instance.StrokeThickness;
                // Colour is taken through Clone, while thickness and pen are assigned from
                // Settings as they are.
                stroke.Stroke = Settings.Instance.Stroke.Clone;
                stroke.Pen = Settings.Instance.Pen;
                stroke.Add(p);
                CurrentStrokes.Add(id, stroke);

                OnActionUpdate(ActionType.Stroke, ActionState.Start, stroke);
            }
            else
            {
                base.PointerDown(id, p, source);
            }
        }

        public override void PointerMove(int id, TELVAREN.Tools.Maths.EVector p, object source)
        {
            // While enabled, moves of pointers that have no stroke are dropped and not passed to
            // the inner layer.
            if (IsEnabled)
            {
                if (CurrentStrokes.ContainsKey(id))
                {
                    CurrentStrokes[id].Add(new TELVAREN.Tools.Maths.EVector(p.X, p.Y));
                    OnActionUpdate(ActionType.Stroke, ActionState.Change, CurrentStrokes[id]);
                }
            }
            else
            {
                base.PointerMove(id, p, source);
            }
        }

        public override void PointerUp(int id, TELVAREN.Tools.Maths.EVector p, object source)
        {
            // IsDown is cleared on every release, including releases that are passed to the inner
            // layer.
            IsDown = false;
            if (IsEnabled && CurrentStrokes.ContainsKey(id))
            {
                CurrentStrokes[id].Add(new TELVAREN.Tools.Maths.EVector(p.X, p.Y));
                CurrentStrokes[id].FinishStroke();
                CorrectStroke(CurrentStrokes[id]);
                OnActionUpdate(ActionType.Stroke, ActionState.Finish, CurrentStrokes[id]);
                CurrentStrokes.Remove(id);
            }
            else
            {
                base.PointerUp(id, p, source);
            }
        }

        /// <summary>
        /// Sets the stroke's transform to a translation by the offset that
        /// PositionHelper.NormalizePoints returns for its points, replacing any earlier transform,
        /// and then closes the stroke.
        /// </summary>
        public static void CorrectStroke(IStrokeElement stroke)
        {
            EVector pos = PositionHelper.NormalizePoints(stroke.Points);
            stroke.Transform = new ETransform().DoTranslate(pos);
            stroke.CloseStroke();
        }
    }
}
