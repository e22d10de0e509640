/*
 * Renders one canvas element to an image file path and returns a bool result.
 */
using ComponentLayer.Elements.Interface;

namespace LogicLayer
{
    public interface IImagePersistence
    {
        bool ExportToImage(ICanvasElement e, string imgPath);
    }

}
