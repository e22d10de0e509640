/*
 * Lets an element report a CanvasElement value through SerializableType.
 */
namespace ComponentLayer.Elements.Interface
{
    public interface ISerializableElement
    {
        CanvasElement SerializableType { get; }

    }
}
