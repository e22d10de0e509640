/*
 * Handles text editing when enabled: a press followed by a release opens the text dialog, either
 * for the text element under the release point or for a new text in the current stroke color, and
 * then reports the edit as finished. Texts left blank are marked deleted. When disabled, every
 * pointer event is passed on to the wrapped selection layer.
 */
using LogicLayer.ActionLayer;
using LogicLayer.ActionLayer.Interface;
using LogicLayer.Data;
using TELVAREN.Tools.Maths;
using ComponentLayer.Elements;
using ComponentLayer;
using ComponentLayer.Elements.Interface;
namespace LogicLayer
{
    public class TextEditLayer : SelectionLayerDecorator, ITextEditLayer, IEnable
    {
        public ITextEditDialog Dialog;

        public IProject InnerProject;

        /// <summary>
        /// Tracks presses seen by this layer itself, so a release only opens the dialog after a
        /// press made while the layer was enabled.
        /// </summary>
        private bool IsDown = false;

        public bool IsEnabled { get; set; }

        public TextEditLayer(ISelectionLayer selection, ITextEditDialog dialog, IProject project) : base(selection)
        {
            this.Dialog = dialog;
            this.InnerProject = project;
        }

        public override void PointerDown(int id, EVector p, object source)
        {
            if (!IsEnabled)
            {
                base.PointerDown(id, p, source);
                return;
            }
            IsDown = true;
        }

        public override void PointerMove(int id, EVector p, object source)
        {
            if (!IsEnabled)
            {
                base.PointerMove(id, p, source);
            }
        }

        public override void PointerUp(int id, EVector p, object source)
        {
            if(IsEnabled&&IsDown)   
            {
                ICanvasElement elem = ((IHitTest)InnerProject).HitTest(p);
                if (elem != null && elem is ITextElement)
                {
                    // For an existing text the dialog opens at the element's origin rather than at
                    // the click, and the text is hidden while it is edited.
                    p = elem.Transform.Transform(new EVector());
                    elem.IsVisible = false;
                    // Start is reported only when an existing text is edited; a new text gets only
                    // the Finish update.
                    OnActionUpdate(ActionType.TextEdit, ActionState.Start);
                    Dialog.Open(elem as ITextElement, p);
                }
                else
                {
                    ITextElement txt = InnerProject.NewText();
                    txt.Stroke = Data.Settings.Instance.Stroke;
                    Dialog.Open(txt, p);
                    if (txt != null) elem = txt;
                }
                // The text is read right after Dialog.Open returns, and blank or whitespace-only
                // text is marked deleted.
                if (string.IsNullOrWhiteSpace((elem as ITextElement).Text))
                {
                    (elem as IInvalidateable).MarkedDeleted = true;
                }

                elem.IsVisible = true;
                (elem as IInvalidateable).NeedsInvalidate = true;
                
                OnActionUpdate(ActionType.TextEdit, ActionState.Finish);
            }
            else
            {
                base.PointerUp(id, p, source);
            }
            // The flag is cleared on every release, so the next edit needs a new press.
            IsDown = false;
        }
    }
}
