using ComponentLayer.Elements.Interface;

namespace ComponentLayer
{
    public interface IVideoElement : ICanvasElement, IInvalidateable,IClickable
    {
        /// <summary>
        /// the location of the video file starting after document root
        /// </summary>
        string VideoFile
        {
            get; set;
        }

    }
}
