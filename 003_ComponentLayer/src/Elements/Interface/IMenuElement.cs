/*
 * Menu entry contract: a header, a click action, child entries and a selected canvas element.
 */
using System.Collections.Generic;
namespace ComponentLayer.Elements.Interface
{
    public interface IMenuElement : ICanvasElement, IInvalidateable
    {
        string Header { get; set; }
        void OnClick();
        List<IMenuElement> Children { get; }
        ICanvasElement SelectedElement { get; set; }



    }
}
