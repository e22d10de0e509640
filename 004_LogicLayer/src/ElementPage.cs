/*
 * Makes an element group serve as an editable page. It can take its fill, background and children
 * from another group, passes undo and redo to its own history, and raises Selected or Closed when
 * asked.
 */
using System;
using ComponentLayer.Elements;
using ComponentLayer;
using ComponentLayer.Elements.Interface;

namespace LogicLayer
{
    public class ElementPage : ElementGroup, IElementPage, ISerializableElement
    {
        public event EventHandler Selected;
        public event EventHandler Closed;

        public HistoryWorker HistoryList { get; set; }
        /// <summary>
        /// With no source group, the page starts white and empty.
        /// </summary>
        public ElementPage()
            : this(null)
        {
            
        }
        public ElementPage(IElementGroup egroup )
            : base()
        {
            HistoryList = new HistoryWorker();
            // White is the default and stays only when the source group has no Fill.
            Fill = EColor.White;
            if (egroup != null)
            {
                if (egroup.Fill != null) this.Fill = egroup.Fill;
                BackGroundStyle = egroup.BackGroundStyle;
                if (egroup.BackGroundImage != null) BackGroundImage = egroup.BackGroundImage;
                foreach (ICanvasElement e in egroup.Children)
                {
                    this.Add(e);
                }
            }
        }
        public void Select()
        {
            // Raises the event with null event data; when no handler is attached, the call does
            // nothing.
            if (Selected != null)
                Selected(this, null);
        }
        public void Close()
        {
            if (Closed != null)
                Closed(this, null);
        }
        public void Undo()
        {
            // Undo and Redo act on whatever HistoryList holds, so setting that property changes
            // the history used.
            HistoryList.Undo();
        }
        public void Redo()
        {
            HistoryList.Redo();
        }
        public override void Add(ComponentLayer.Elements.Interface.ICanvasElement e, bool virtually)
        {
            base.Add(e, virtually);
            // Only a real add makes this page the element's parent; a virtual add leaves Parent
            // unchanged.
            if (!virtually) e.Parent = this;

        }

        /// <summary>
        /// Each read builds a new plain ElementGroup, so the saved copy leaves out the page's
        /// history and events. The group saves each adapter as the element it wraps.
        /// </summary>
        public CanvasElement SerializableType
        {
            get
            {
                ElementGroup ele = new ElementGroup();
                ele.Fill = Fill;
                ele.BackGroundStyle = BackGroundStyle;
                ele.BackGroundImage = BackGroundImage;
                foreach (ICanvasElement c in Children)
                {
                    ele.Add(c);
                }
                return ele;
            }
        }
    }
}
