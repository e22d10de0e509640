using TELVAREN.Tools.Maths;
using ComponentLayer.Elements.Interface;

namespace ComponentLayer.Elements
{
    /// <summary>
    /// A video placed on the page; playing it on a click is left to the view that shows it.
    /// </summary>
    public class VideoElement : CanvasElement, IVideoElement
    {
        public string VideoFile { get; set; }

        public VideoElement()
        {
        }

        public VideoElement(string path)
        {
            VideoFile = path;
        }

        public virtual void Clicked(EVector pos)
        {
        }
    }
}
