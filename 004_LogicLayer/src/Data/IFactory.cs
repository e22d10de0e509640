/*
 * Creates canvas elements of each kind, pages and page folders, and opens a file from a path as an
 * element. It exposes an Added event and an IsSilent switch. LassoLayer uses NewStroke to build
 * its lasso outline.
 */
using ComponentLayer;
using ComponentLayer.Elements.Interface;
using LogicLayer.Data;

namespace LogicLayer.Data
{
    public delegate void CanvasEventHandler(object sender, CanvasEventArgs args);
}

namespace LogicLayer
{
    public interface IFactory
    {
        event CanvasEventHandler Added;
        bool IsSilent { get; set; }
        IPolygonElement NewPolygon();
        IStrokeElement NewStroke();
        IEllipseElement NewEllipse();
        IImageElement NewImage(string path);
        ITextElement NewText();
        IVideoElement NewVideo(string path);
        ICanvasElement OpenFile(string path);
        IElementPageFolder NewFolder(string path);
        IElementPageFolder NewFolder();
        IElementPage NewPage();
        IElementPage NewPage(IElementGroup content);
    }
}
