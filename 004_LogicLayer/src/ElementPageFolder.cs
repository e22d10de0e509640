/*
 * Holds the pages of a document as the children of a group and tracks which one is current.
 * Switching, adding and closing pages raise events. Each page switch points a single history
 * connector at the new page's history list, so updates from the action layer land on the page in
 * view. Pages come in through NewPage, which subscribes to their close and select events, and
 * those handlers drive the current page from then on.
 */
using ComponentLayer;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using LogicLayer.ActionLayer;
using LogicLayer.Data.Persistence;
using System;
using System.Linq;

namespace LogicLayer
{
    public class ElementPageFolder : ElementGroup, IElementPageFolder
    {
        public event EventHandler PageSwitched;

        public event EventHandler PageDeleted;

        public event EventHandler PageAdded;

        /// <summary>
        /// Backing field; the setter ignores null, so a current page, once set, is never reset to
        /// null.
        /// </summary>
        private IElementPage _CurrentPage;

        public override double Height
        {
            get;
            set;
        }

        public override double Width
        {
            get;
            set;
        }

        public IElementPage CurrentPage
        {
            get
            {
                return _CurrentPage;
            }
            set
            {
                if (value != null)
                {
                    _CurrentPage = value;
                    if (PageSwitched != null)
                    {
                        PageSwitched(this, null);
                    }
                    // Points the history connector at the new page so updates follow the page
                    // switch; it is made here when the update source came before any page.
                    if (Connector == null && Source != null)
                    {
                        Connect();
                    }
                    if (Connector != null)
                    {
                        Connector.UpdateUser = CurrentPage.HistoryList;
                        Connector.Page = CurrentPage;
                    }
                }
            }
        }

        public IActionLayer UpdateSource
        {
            get
            {
                return Source;
            }
            set
            {
                // The connector is created when a current page exists, else as soon as one is
                // set.
                Source = value;
                if (CurrentPage != null)
                {
                    Connect();
                }
            }
        }

        /// <summary>
        /// Both callers make sure CurrentPage is set before calling, since the connector is bound
        /// to that page's history list.
        /// </summary>
        private void Connect()
        {
            Connector = new UpdateHistoryConnector(Source);
            Connector.Start();
            Connector.UpdateUser = CurrentPage.HistoryList;
            Connector.Page = CurrentPage;
        }

        private IActionLayer Source;
        private IFactory InnerFactory;
        private UpdateHistoryConnector Connector;

        /// <summary>
        /// When false, NewPage adds pages without making each one current; AddPages clears it for a
        /// bulk load.
        /// </summary>
        private bool IsSetCurrentPage = true;

        public ElementPageFolder(IFactory factory)
        {
            InnerFactory = factory;
        }

        /// <summary>
        /// The factory does not add pages here itself. Each NewPage call raises the factory's Added
        /// event, and the pages arrive only if a listener passes them to this folder's NewPage, as
        /// Project.HandleAdded does once this folder is its own. After the load the first child
        /// becomes current, so with three stored pages the first is shown rather than the third.
        /// Children that are not groups are skipped.
        /// </summary>
        public virtual void AddPages(IElementGroup pageGroup)
        {
            IsSetCurrentPage = false;
            foreach (ICanvasElement element in pageGroup.Children)
            {
                if (element is IElementGroup)
                {
                    InnerFactory.NewPage(element as IElementGroup);
                }
            }
            if (Children.Count > 0)
            {
                CurrentPage = Children[0] as IElementPage;
            }
            IsSetCurrentPage = true;
        }

        /// <summary>
        /// Takes the page over: it sets its parent, appends it and wires its Closed and Selected
        /// events, so closing or selecting it later updates this folder.
        /// </summary>
        public virtual void NewPage(IElementPage page)
        {
            page.Parent = this;
            Children.Add(page);
            page.Closed += new EventHandler(HandleClosed);
            page.Selected += new EventHandler(HandleSelected);
            if (IsSetCurrentPage)
            {
                CurrentPage = page;
            }
            if (PageAdded != null)
            {
                PageAdded(this, null);
            }
        }

        /// <summary>
        /// An index past the end or a non-page child is ignored; selection goes through the page's
        /// own Select, whose Selected event makes it current in HandleSelected.
        /// </summary>
        public void SelectPage(int index)
        {
            if (Children.Count > index && Children[index] is IElementPage)
            {
                (Children[index] as IElementPage).Select();
            }
        }

        public void ClosePage(int index)
        {
            if (Children.Count > index && Children[index] is IElementPage)
            {
                (Children[index] as IElementPage).Close();
            }
        }

        private void HandleSelected(Object sender, EventArgs e)
        {
            System.Console.WriteLine("Selected");
            CurrentPage = sender as IElementPage;
        }

        /// <summary>
        /// A page is removed only while others remain. If it was current, the page before it takes
        /// its place: closing current index 2 of three makes index 1 current, and closing index 0
        /// clamps to 0, the former second page. The last remaining page is kept and emptied
        /// instead, so closing it never leaves the folder empty. PageDeleted fires in both cases.
        /// </summary>
        private void HandleClosed(Object sender, EventArgs e)
        {
            if (Count > 0 && sender is ICanvasElement && Children.Contains(sender as ICanvasElement))
            {
                if (Count > 1)
                {
                    int index = Children.IndexOf(sender as ICanvasElement);
                    Remove(sender as ICanvasElement);
                    if (CurrentPage == sender)
                    {
                        int nextIndex = index - 1;
                        if (nextIndex < 0)
                        {
                            nextIndex = 0;
                        }
                        CurrentPage = Children[nextIndex] as IElementPage;
                    }
                }
                else if (Count == 1)
                {
                    CurrentPage = Children[0] as IElementPage;
                    CurrentPage.Clear();
                }

                if (PageDeleted != null)
                {
                    PageDeleted(this, null);
                }
            }
        }
        
        /// <summary>
        /// Builds a fresh plain group holding the serializable form of each page that provides one;
        /// other children are left out of the saved data.
        /// </summary>
        public virtual CanvasElement SerializableType
        {
            get
            {
                var result = new ElementGroup();
                foreach (ICanvasElement element in Children)
                {
                    if (element is ISerializableElement)
                    {
                        result.Add((element as ISerializableElement).SerializableType);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Disposes the history connector, then drops all pages and the factory reference, so
        /// AddPages cannot create pages afterwards.
        /// </summary>
        public virtual void Dispose()
        {
            if (Connector != null)
            {
                Connector.Dispose();
            }
            Children.Clear();
            InnerFactory = null;
        }
    }
}
