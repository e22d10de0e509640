using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;

namespace LogicLayer.Elements
{
    /// <summary>
    /// Context menu entry that runs one project operation on the menu's selected element and then
    /// raises Update with its action type, as DeleteMenu does for deleting.
    /// </summary>
    public abstract class ProjectOperationMenu : MenuElement
    {
        protected Data.IProject Factory;
        private readonly string Title;
        private readonly ActionType Action;

        protected ProjectOperationMenu(Data.IProject factory, string header, ActionType action)
        {
            Factory = factory;
            Title = header;
            Action = action;
        }

        public override string Header
        {
            get { return Title; }
        }

        public event ActionUpdateEventHandler Update;

        protected abstract void Run(ICanvasElement element);

        public override void OnClick()
        {
            // With nothing selected the click does nothing and no update is raised.
            if (SelectedElement != null)
            {
                Run(SelectedElement);
                if (Update != null)
                {
                    Update(this, new ActionUpdateEventArgs(Action, ActionState.Finish));
                }
            }
        }
    }

    /// <summary>
    /// Puts the selection into the copy buffer and removes it.
    /// </summary>
    public class CutMenu : ProjectOperationMenu
    {
        public CutMenu(Data.IProject factory) : base(factory, "Cut", ActionType.Cut) { }
        protected override void Run(ICanvasElement element) { Factory.Cut(element); }
    }

    /// <summary>
    /// Puts a copy of the selection into the buffer, for a later paste.
    /// </summary>
    public class CopyPasteMenu : ProjectOperationMenu
    {
        public CopyPasteMenu(Data.IProject factory) : base(factory, "Copy", ActionType.Copy) { }
        protected override void Run(ICanvasElement element) { Factory.Copy(element); }
    }

    /// <summary>
    /// Places a copy of the selection on the same page, beside it.
    /// </summary>
    public class CopyHereMenu : ProjectOperationMenu
    {
        public CopyHereMenu(Data.IProject factory) : base(factory, "Copy here", ActionType.CopyHere) { }
        protected override void Run(ICanvasElement element) { Factory.CopyHere(element); }
    }

    /// <summary>
    /// Adds a page and places a copy of the selection on it.
    /// </summary>
    public class CopyToNewPage : ProjectOperationMenu
    {
        public CopyToNewPage(Data.IProject factory) : base(factory, "Copy to new page", ActionType.CopyToNewPage) { }
        protected override void Run(ICanvasElement element) { Factory.CopyToNewPage(element); }
    }
}
