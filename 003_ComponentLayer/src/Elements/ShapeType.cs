#region NameSpaces

using System;
using ComponentLayer.Elements.Interface;
using TELVAREN.Tools.Maths;
using ComponentLayer.Attributes;
using System.Runtime.CompilerServices;

#endregion

namespace ComponentLayer.Elements
{
	#region ShapeType Enum
	
	/// <summary>
	/// Values are not sequential: Ellipse is 0 and the polygon kinds equal their vertex count
	/// (Triangle 3, Hexagon 6), so the numbers may be used as side counts and must not be
	/// renumbered.
	/// </summary>
	public enum ShapeType
	{
		/// <summary>
		/// None is -1 so it stays clear of Ellipse, which takes 0.
		/// </summary>
		None = -1,
		Line = 1,
		Triangle = 3,
		Rectangle = 4,
		Ellipse = 0,
		Pentagon = 5,
		Hexagon = 6,
		Circle = Ellipse,
		Square = Rectangle,
		Polygon = Hexagon,
		/// <summary>
		/// Six corners: two on top, one at each side and two below, so the shape tool draws it
		/// as the hexagon.
		/// </summary>
		Star = Hexagon,
	}
	
#endregion
}
