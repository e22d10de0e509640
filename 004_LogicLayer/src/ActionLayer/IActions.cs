using System;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;

namespace LogicLayer.ActionLayer
{
    /// <summary>
    /// Settings of the shape tool.
    /// </summary>
    public interface IShapeLayer
    {
        ShapeType Type { get; set; }
        bool TrackChildren { get; set; }
    }
}

namespace LogicLayer
{
    /// <summary>
    /// Settings of the stroke tool.
    /// </summary>
    public interface IStrokeLayer
    {
        bool TrackChildren { get; set; }
    }

    /// <summary>
    /// The text tool: a tap opens its dialog on a new or an existing text.
    /// </summary>
    public interface ITextEditLayer
    {
    }

    /// <summary>
    /// Settings of the arrow tool.
    /// </summary>
    public interface IArrowLayer
    {
        LogicLayer.ArrowEnds Ends { get; set; }
        LogicLayer.LineType Type { get; set; }
    }
}
