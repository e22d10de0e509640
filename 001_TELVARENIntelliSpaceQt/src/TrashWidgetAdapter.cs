using ComponentLayer.Attributes;
using ComponentLayer.Elements.Interface;
using System;

namespace TELVAREN.IntelliSpace.Qt
{
	/// <summary>
	/// A canvas element that follows one native widget (the trash or the cloud widget), moving
	/// only on that widget's pointer Move events.
	/// </summary>
	public class TrashWidgetAdapter : ComponentLayer.Elements.Interface.CanvasElement
	{
		public TrashWidgetAdapter (double width, double height, WidgetType widget)
		{
			Width = width;
			Height = height;
			
			QtInterface.Instance.WidgetMoved += delegate(object source, PointerEventArgs args) {
				if (args.Id == (int)widget && args.Type == (int)PointerType.Move)
				{
					// The whole transform is replaced, so the position is absolute and any scale
					// or rotation is discarded.
					Transform = new ETransform().DoTranslate(args.Position);
				}
			};
		}
	}
}
