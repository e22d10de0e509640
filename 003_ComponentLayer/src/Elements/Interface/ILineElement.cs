/*
 * Line contract with end points and a direction, whose settable Position hides the inherited
 * read-only one.
 */
using TELVAREN.Tools.Maths;


namespace ComponentLayer.Elements.Interface
{
	public interface ILineElement:ICanvasElement,IInvalidateable
	{
		EVector Direction { get; set; }
		EVector P1 { get; set; }
		EVector P2 { get; set; }
		EVector Position { get; set; }


 
	}
}
