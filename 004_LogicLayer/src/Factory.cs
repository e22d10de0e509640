/*
 * Creates canvas elements, pages and page folders, and announces each one through the Added event,
 * so a listener decides where new elements go. Every creation path ends in OnAdded, which also
 * marks the element tracked unless IsSilent is set. OpenFile picks the kind of element from the
 * file type. NewFolder loads a saved project and fills the folder's pages through further NewPage
 * calls.
 */
using ComponentLayer;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using LogicLayer.Data;
using LogicLayer.Data.Persistence;
using System;

namespace LogicLayer
{
    public class Factory : IFactory
    {
        public Factory()
        {

        }

        /// <summary>
        /// While true, new elements are created untracked; Project exposes this as its own
        /// IsSilent.
        /// </summary>
        public bool IsSilent
        {
            get;
            set;
        }

        public event CanvasEventHandler Added;

        public IPolygonElement NewPolygon()
        {
            ICanvasElement element = new ShapeElement();
            OnAdded(ref element);
            return element as IPolygonElement;
        }

        public IStrokeElement NewStroke()
        {
            ICanvasElement element = new StrokeElement();
            OnAdded(ref element);
            return element as IStrokeElement;
        }

        public IEllipseElement NewEllipse()
        {
            ICanvasElement element = new EllipseElement();
            OnAdded(ref element);
            return element as IEllipseElement;
        }

        public IImageElement NewImage(String path)
        {
            ICanvasElement element = new ImageElement(path);
            OnAdded(ref element);
            return element as IImageElement;
        }

        public ITextElement NewText()
        {
            ICanvasElement element = new TextElement();
            OnAdded(ref element);
            return element as ITextElement;
        }
        
        public IVideoElement NewVideo(String path)
        {
            ICanvasElement element = new VideoElement(path);
            OnAdded(ref element);
            return element as IVideoElement;
        }

        /// <summary>
        /// Returns null for file types other than project, palette, image and movie; palettes open
        /// as images.
        /// </summary>
        public ICanvasElement OpenFile(string path)
        {
            var format = EFileTypeParser.Parse(path);
            switch (format)
            {
                case EFileType.ePROJECT:
                    return NewFolder(path);
                case EFileType.ePALETTE:
                case EFileType.eIMAGE:
                    return NewImage(path);
                case EFileType.eMOVIE:
                    return NewVideo(path);
                default:
                    break;
            }
            return null;
        }

        public IElementPageFolder NewFolder()
        {
            return NewFolder(null);
        }

        /// <summary>
        /// An empty or null path gives an empty folder. A load that throws is written to the
        /// console and yields null with no Added event, and so does a file holding zero top-level
        /// elements. A result that is not an element group is treated like no file and gives an
        /// empty folder named after the path.
        /// </summary>
        public virtual IElementPageFolder NewFolder(string path)
        {
            ICanvasElement element = new ElementPageFolder(this);
            ElementGroup pageGroup = null;
            bool hasError = false;
            if (!String.IsNullOrEmpty(path))
            {
                try
                {
                    pageGroup = XmlPersistence.Deserialize(path) as ElementGroup;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    Console.WriteLine(e.StackTrace);
                    hasError = true;
                }
            }
            
            if (!hasError && element != null)
            {
                if (pageGroup == null || pageGroup.Count > 0)
                {
                    (element as IElementPageFolder).Name = path;
                    // Announced before the pages are added, so a listener can adopt this folder
                    // first and the pages raised by AddPages reach it.
                    OnAdded(ref element);
                    if (pageGroup != null && pageGroup.Count > 0)
                    {
                        (element as IElementPageFolder).AddPages(pageGroup);
                    }
                    return element as IElementPageFolder;
                }
            }
            return null;
        }

        /// <summary>
        /// A null content gives an empty page; otherwise the page is built from the given group.
        /// </summary>
        public IElementPage NewPage(IElementGroup content)
        {
            ICanvasElement element = null;
            if (content != null)
            {
                element = new ElementPage(content);
            }
            else
            {
                element = new ElementPage();
            }
            OnAdded(ref element);
            return element as IElementPage;
        }

        public IElementPage NewPage()
        {
            return NewPage(null);
        }

        /// <summary>
        /// IsTracked is set before Added is raised, so handlers already see the final tracking
        /// state.
        /// </summary>
        protected virtual void OnAdded(ref ICanvasElement element)
        {
            element.IsTracked = !IsSilent;
            if (Added != null)
            {
                Added(this, new CanvasEventArgs(element));
            }
        }
    }
}
