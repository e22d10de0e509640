using ComponentLayer;
using System;

namespace TELVAREN.IntelliSpace.Qt
{
	#region Delegates
	public delegate void PointerEventHandler (object source, PointerEventArgs args);
	public delegate void ButtonClickedEventHandler (object source, ButtonClickedEventArgs args);
	public delegate void ColorChangedEventHandler (object source, EColor newColor);
	public delegate void TextEditFinishedEventhandler (object source, TextEditFinishedArgs args);
	public delegate void StringEventHandler (object source, string text);
	public delegate void DialogClosedEventHandler (object source, DialogClosedEventArgs args);
	public delegate void IndexSelectedEventHandler (object source, IndexSelectedEventArgs args);
	#endregion
	
	#region Type Enums
	/// <summary>
	/// The numeric values are exchanged with the native toolbar, so they must not be renumbered.
	/// Values are grouped in ranges by menu, such as 1001+ for shapes and 2001+ for eraser actions.
	/// </summary>
	public enum ButtonType {
		// Main Buttons
		Cursor = 0,
		Pen = 1,
		Eraser = 2,
		Shape = 3,
		Text=4,
		Fill = 5,
		
		// Color
		Black = 6,
		Red = 7,
		Blue = 8,
		Green = 9,
		DarkBlue =10,
		White =11,
		
		// Stroke Width
		ThinStroke = 12,
		MediumStroke = 13,
		ThickStroke = 14,
		
		Extras = 15,
		
		// Used during dragging
		PointerPaused = 16,
		PointerResumed =17,
		
		// Sub Buttons Shape Actions
		EllipseShape = 1001,
		RectangleShape = 1002,
		TriangleShape = 1003,
		HexagonShape = 1004,
		LineShape = 1005,
		StartArrowShape = 1006, // From Point A to Point B with Arrow at Point B
		TwoEndArrow = 1007, // Arrows on both ends
		BentLine = 1008, // Corner in middle
		EndBentArrow = 1009, // From Point A with corner in the middle and end with arrow
		TwoEndBentArrow = 1010, // Arrows on both ends with corner in the middle
		HandwritingShapeRecognition = 1011,
		
		// Eraser Actions
		StrokeEraser = 2001,
		AreaEraser = 2002,
		EraseAll = 2003,
		
		// Page Actions
		AddPage = 3001,
		/// <summary>
		/// RemovePage was added after Exit and takes 3008 even though it sits second in the page
		/// group.
		/// </summary>
		RemovePage = 3008,
		Save = 3002,
		Open = 3003,
		Record = 3004,
		Undo = 3005,
		Redo = 3006,
		Exit = 3007,
		ToDesktop = 3009,
		Print = 3010,
		
		// Edit Actions
		Copy=4001,
		Paste = 4002,
		
		// Input Actions
		TextReco = 5001,
		KeyboardText = 5002,
		
		// Screenshot
		ToCanvas = 6001,
		Screenshot = 6002,
		Keyboard = 6003,
		CancelScreenshot = 6004,
		
		// Layer Actions
		Ruler = 7001,
		Compass = 7002,
		Protractor = 7003,
		EyeSIGHT = 7004,
		Browser = 7005,
		Curtain = 7006,
		
		// Onscreen
		FreehandScreenshot = 7007,
		RectangleScreenshot  = 7008,
		EllipseScreenshot = 7009,
		FullScreenshot = 7010,
		
		// Trash Widget
		Trash = 8000,
		
		// Layer Internal
		LineBackground = 9001,
		GridBackground = 9002,
		BlankBackground = 9003,
		
		// EyeSIGHT
		EyeSIGHTClose = 1101,
		EyeSIGHTPlay = 1102,
		EyeSIGHTPause = 1103,
		EyeSIGHTCapture = 1104,
		BrowserClosed = 1201,
		
		NormalPen = 1301,
		MarkerPen = 1302,
		StampSelected = 1303,
	}
	
	public enum WidgetType {
		Trash = 1,
		Cloud = 2,
	}
	
	public enum DialogType {
		RulerUnitDialog = 1,
		MessageDialog = 2,
		SaveBeforeExitDialog = 3,
	}
	
	public enum AcceptedType {
		Ok = 1,
		Cancelled = 2,
	}
	
	/// <summary>
	/// Start chooses the capture mode from this value; only Full captures without a drawn shape.
	/// </summary>
	public enum ScreenshotType {
		Freehand = 0,
		Rect = 1,
		Ellipse = 2,
		Full = 3,
	}
	
	/// <summary>
	/// The values match the pointer type codes sent by the native side; TrashWidgetAdapter compares
	/// against Move by its integer value.
	/// </summary>
	public enum PointerType {
		Down = 0,
		Move = 1,
		Up = 2,
	}
	#endregion
	
	#region Interfaces
	/// <summary>
	/// Implemented by elements whose outline can clip a screenshot; PainterPath is a native path
	/// handle passed to ClipBuffer.
	/// </summary>
	public interface IPathElement
	{
		IntPtr PainterPath{get;}
	}
	#endregion
}
