/*
 * Adapts a text element for drawing. Every text property reads and writes straight through to the
 * wrapped TextElement, and Invalidate measures the text to size the element before drawing the
 * text into its buffer.
 */
using ComponentLayer;
using ComponentLayer.Attributes;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;

using TELVAREN.Tools.Maths;

using LogicLayer;

namespace TELVAREN.IntelliSpace.Qt
{
	public class TextElementAdapter: ElementAdapter, ITextElement, ISerializableElement
	{
		/// <summary>
		/// Null when the base's Inner is not a TextElement, since it is set with "as"; Invalidate
		/// returns early in that case.
		/// </summary>
		TextElement InnerText;

		#region ITextElement implementation

		public string Text {
			get {
				return InnerText.Text;
			}
			set {
				InnerText.Text = value;
			}
		}

		public int PointSize {
			get {
				return InnerText.PointSize;
			}
			set {
				InnerText.PointSize = value;
			}
		}

		public string FontFamily {
			get {
				return InnerText.FontFamily;
			}
			set {
				InnerText.FontFamily = value;
			}
		}

		public bool IsBold {
			get {
				return InnerText.IsBold;
			}
			set {
				InnerText.IsBold = value;
			}
		}

		public bool IsItalic {
			get {
				return InnerText.IsItalic;
			}
			set {
				InnerText.IsItalic = value;
			}
		}

		public bool IsUnderline {
			get {
				return InnerText.IsUnderline;
			}
			set {
				InnerText.IsUnderline = value;
			}
		}

		public TextInfo Info {
			get {
				return InnerText.Info;
			}
			set {
				InnerText.Info = value;
			}
		}
		#endregion
		#region ISerializable members

		public CanvasElement SerializableType {
			get {
				// Serialization is handed the wrapped element itself, not this adapter.
				return InnerText;
			}
		}

		#endregion

		public TextElementAdapter()
			: this(new TextElement())
		{
		}

		public TextElementAdapter(ITextElement text)
			: base(text)
		{
			InnerText = Inner as TextElement;
            // A new adapter draws in black until Stroke is set again.
            Stroke = EColor.Black;
		}

		public override void Invalidate()
		{
			if (!IsVisible || InnerText == null) {
				return;
			}

			// A provisional 100 by 100 size is set before the first base.Invalidate, because a
			// context on Buffer is needed before the text can be measured.
			Width = 100d;
			Height = 100d;
			base.Invalidate();
			var qt = QtInterface.Instance;
			var context = qt.CreateContext(Buffer);
			var size = qt.GetTextSize(context, Text, FontFamily, PointSize, IsBold, IsItalic, IsUnderline);
			qt.CloseContext(context);

			// Adds 5 units of width margin. For example, a measured 80 by 20 gives 85 by 20, and
			// base.Invalidate runs again at that size before the text is drawn at the origin.
			Width = size.Width + 5;
			Height = size.Height;
			base.Invalidate();

			context = qt.CreateContext(Buffer);
			qt.DrawText(context, Text, FontFamily, new EVector(0, 0), Stroke, PointSize, IsBold, IsItalic, IsUnderline);
			qt.CloseContext(context);
		}
	}
}
