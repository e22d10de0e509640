/*
 * Declares what every canvas element exposes: a tree of children with add, insert and remove,
 * traversal through Execute, hit and polygon intersection tests, size, colors, visibility, a
 * parent link and an ETransform.
 */
using System;
using System.Collections.Generic;
using ComponentLayer.Attributes;
using TELVAREN.Tools.Maths;

namespace ComponentLayer.Elements.Interface
{
    /// <summary>
    /// Called once per visited element by the Execute overloads.
    /// </summary>
    public delegate void VisitorDel(ICanvasElement args);

    public interface ICanvasElement:IInvalidateable
    {
    	/// <summary>
    	/// A plain EventHandler, unlike ETransform.TransformChanged, so handlers receive no deltas.
    	/// </summary>
    	event EventHandler TransformChanged;
        bool IsTracked { get; set; }

        void Add(ICanvasElement e, bool virtually);
        void Add(ICanvasElement e);
        void Insert(int index, ICanvasElement e);
        int IndexOf(ICanvasElement e);
        void Remove(ICanvasElement e);
        void Clear();
        int Count { get; }
        bool Contains(ICanvasElement e);
        string Thumbnail { get; set; }

        void Execute(VisitorDel d);
        void Execute(VisitorDel d, bool startFromTop);
        void Execute(VisitorDel d, bool startFromTop, bool invert);

        bool HitTest(EVector point);

        bool IntersectsWith(List<EVector> polygon);

        double Height { get; set; }
        double Width { get; set; }
        bool IsVisible { get; set; }

        EVector Position { get;  }

        double StrokeThickness { get; set; }

        EColor Stroke { get; set; }
        EColor Fill { get; set; }

        ICanvasElement Parent { get; set; }

        ETransform Transform { get; set; }
        string Name { get; set; }

    }
}
