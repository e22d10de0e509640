/*
 * Bundles the text, font settings and position of a finished text edit as event data. The
 * TextEditFinished handler copies each value onto the edited text element and uses Position as the
 * element's only translation.
 */
using System;

using ComponentLayer;
using ComponentLayer.Attributes;
using ComponentLayer.Elements.Interface;

using TELVAREN.Tools.Maths;

using LogicLayer;

namespace TELVAREN.IntelliSpace.Qt
{
	public class TextEditFinishedArgs: EventArgs
	{
		public string Text { get; set; }
		public EVector Position { get; set; }
		public int PointSize { get; set; }
		public string FontFamily { get; set; }
		public bool IsBold { get; set; }
		public bool IsItalic { get; set; }
		public bool IsUnderline { get; set; }

		public TextEditFinishedArgs(string text, double x, double y, int pointSize, string fontFamily, bool isBold, bool isItalic, bool isUnderline)
		{
			Text = text;
			// X and y arrive separately and are joined into one vector here.
			Position = new EVector(x, y);
			PointSize = pointSize;
			FontFamily = fontFamily;
			IsBold = isBold;
			IsItalic = isItalic;
			IsUnderline = isUnderline;
		}
	}
}
