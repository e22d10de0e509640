/*
 * Menu entry labelled Delete that removes the attached SelectedElement from the project and then
 * raises Update with Delete and Finish. With no element attached, a click does nothing.
 */
using ComponentLayer.Elements;

namespace LogicLayer.Elements
{
    public class DeleteMenu : MenuElement
    {
        Data.IProject Factory;
        public DeleteMenu(Data.IProject factory) {
            Factory = factory;
        }

        public override string Header
        {
            get
            {
                return "Delete";
            }
        }

        public event ActionUpdateEventHandler Update;

        public override void OnClick()
        {
            if (SelectedElement != null)
            {
                Factory.Delete(SelectedElement);
                // Raised only after the deletion, and only if a handler is subscribed.
                if (Update != null) {
                    Update(this, new ActionUpdateEventArgs(ActionType.Delete, ActionState.Finish));
                }
            }
        }
    }
}
