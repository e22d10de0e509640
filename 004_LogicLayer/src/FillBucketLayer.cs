/*
 * When enabled, a pointer press sets the fill of the element under the pointer to the current fill
 * setting and reports the change as an action update carrying the previous fill; moves and
 * releases are then ignored. When disabled, every pointer event is passed on to the wrapped
 * selection layer.
 */
using LogicLayer.ActionLayer;
using LogicLayer.ActionLayer.Interface;
using TELVAREN.Tools.Maths;
using ComponentLayer.Elements;
using ComponentLayer;
using ComponentLayer.Elements.Interface;
using ComponentLayer.Attributes;

namespace LogicLayer
{
    public class FillBucketLayer : SelectionLayerDecorator, IEnable
    {
        private IHitTest HitTestTarget;

        public bool IsEnabled { get; set; }

        public FillBucketLayer(ISelectionLayer selection, IHitTest hittest) : base(selection)
        {
            HitTestTarget = hittest;
        }

        /// <summary>
        /// The fill happens on the press, so nothing is passed to the wrapped layer while the tool
        /// is enabled.
        /// </summary>
        public override void PointerDown(int id, EVector p, object source)
        {
            if ( IsEnabled )
            {
                Fill(p);
                return;
            }
            base.PointerDown(id, p, source);
        }

        public override void PointerMove(int id, EVector p, object source)
        {
            if ( !IsEnabled )
            {
                base.PointerMove(id, p, source);
            }
        }

        public override void PointerUp(int id, EVector p, object source)
        {
            if ( !IsEnabled )
            {
                base.PointerUp(id, p, source);
            }
        }

        private void Fill(EVector p)
        {
            ICanvasElement elem = HitTestTarget.HitTest(p, true);

            if ( elem != null )
            {
                // A group hit (other than a page) is narrowed to a non-group child containing the
                // point; if several match, the last one visited wins.
                if ( elem is ElementGroup && !(elem is IElementPage) )
                {
                    elem.Execute(
                        delegate(ICanvasElement args)
                        {
                            if ( !(args is ElementGroup) && args.HitTest(p) )
                            {
                                elem = args;
                            }
                        }
                    );
                }

                // The old fill is kept for the update event, with Transparent standing in when the
                // element had none.
                EColor fillBuffer = EColor.Transparent;
                if ( elem.Fill != null )
                {
                    fillBuffer = elem.Fill.Clone;
                }

                elem.Fill = Data.Settings.Instance.Fill;

                OnActionUpdate(ActionType.Fill, ActionState.Change, elem, null, fillBuffer);
            }
        }
    }
}
