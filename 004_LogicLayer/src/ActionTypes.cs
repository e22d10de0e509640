/*
 * Declares the event delegates and enums the action layers use to say what happened. ActionType
 * names the tool or operation, ActionState the phase, and ActionUpdateEventHandler carries both in
 * ActionUpdateEventArgs.
 */
namespace LogicLayer
{
    public delegate void ActionUpdateEventHandler(object sender, ActionUpdateEventArgs args);

    public delegate void CameraBtnEventHandler(object sender, CameraBtnEventsArg args);

    /// <summary>
    /// Started and Before are aliases of Start, while After, Finished, Completed and
    /// FreeElementMade are aliases of Finish. An aliased value is indistinguishable from its target
    /// in comparisons, and Enum.ToString may return either name.
    /// </summary>
    public enum ActionState
    {
        Start,
        Change,
        Finish,
        Once,
        Deselect,
        Select,
        Error,
        All,
        Clear,
        Deleted,
        Started = Start,
        Before = Start,
        After = Finish,
        Finished = Finish,
        Completed = Finish,
        FreeElementMade = Finish
    }
    public enum ActionType
    {
        /// <summary>
        /// Values are numbered from zero in listed order, with None at 0, so inserting or
        /// reordering members changes the numbers of all later ones.
        /// </summary>
        None, Lasso, Direct, Shape, Arrow, Stroke, StrokeColor, StrokeThickness, Eraser, Manipulation,
        SelectionIndicator, ContextMenu, Compass, Ruler, Protractor, MyCloud, TextEdit, Fill, Selection,
        ResourceLibrary, Group, UnGroup, PointEraser, Cut, Copy, CopyHere, CopyToNewPage, Delete, Trash,
        HandwritingRecognition, ShapeRecognition, Curtain, Canvas, Add, Remove, Screenshot, Extras, Stamp,
        Pointer, Image, All, Start, AddPage, AddVideo, ClearAll, DebugRedraw, AppearanceMenu, Pan, Scroll, Reset,
        SelectAll, ZoomIn, ZoomOut,
        /// <summary>
        /// Each alias shares its target's value; Pen equals Stroke, and InkRecognition and TextReco
        /// both equal HandwritingRecognition.
        /// </summary>
        Pen = Stroke, Line = Arrow, FillBucket = Fill, ImageStamp = Stamp, InkRecognition = HandwritingRecognition,
        TextReco = HandwritingRecognition, KeyboardText = TextEdit,
        /// <summary>
        /// The outline of a freehand screenshot, drawn with the pen.
        /// </summary>
        Eilipse = Stroke

    }
    public enum ArrowEnds
    {
        None, Start, End, Both,
        EndArrow = End
    }
    /// <summary>
    /// Item is the same value as Stroke, and Segment the same as Area.
    /// </summary>
    public enum EraseMode
    {
        Stroke,
        Point,
        Area,
        Item = Stroke,
        Segment = Area
    }
    public enum KBShortCuts
    {
        BackSpace, Copy, Paste, Cut, Undo, Redo, Delete, none
    }
    public enum CommandType
    {
        Add, Remove, Brush, Group, UnGroup, LineStyle, Transform, List, TextEdit
    }

    public enum UnitType
    {
        cm, mm, inch,
        Inch = inch
    }
    public enum Shape
	{ 
	None,
	Line,
	Triangle,
	Rectangle,
	Ellipse,
    Pentagon,
    Hexagon
	}
    public enum LineType
    {
        Straight, Bent
    }
}

namespace LogicLayer.ActionLayer
{
    /// <summary>
    /// Its event is named Update, separate from ActionUpdate on pointer layers;
    /// IElementPageFolder.UpdateSource takes this type.
    /// </summary>
    public interface IActionLayer
    {
        event ActionUpdateEventHandler Update;
    }
}
