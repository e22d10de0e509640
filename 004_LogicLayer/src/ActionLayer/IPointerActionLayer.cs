/*
 * Contract for tool layers driven by pointer input: each down, move and up call carries a pointer
 * id, a position and a source, and the layer reports its progress through ActionUpdate.
 */
using ComponentLayer;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using TELVAREN.Tools.Maths;

namespace LogicLayer.ActionLayer
{
    public interface IPointerActionLayer
    {
        event ActionUpdateEventHandler ActionUpdate;

        bool IsDown { get; set; }
        void PointerDown(int id, EVector p, object source);
        void PointerMove(int id, EVector p, object source);
        void PointerUp(int id, EVector p, object source);
    }
}
