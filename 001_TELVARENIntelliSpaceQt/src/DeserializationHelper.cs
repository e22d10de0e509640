/*
 * Replaces plain canvas elements with their Qt adapter wrappers, either one element at a time or
 * across everything an element group reaches. AdaptGroup walks the group with Execute and swaps
 * each qualifying child, within its parent, for the result of Adapt, so the order of children in
 * that parent is kept.
 */
using System;
using System.Collections.Generic;
using ComponentLayer;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using LogicLayer;

namespace TELVAREN.IntelliSpace.Qt
{
	public static class DeserializationHelper
	{
    public static void AdaptGroup(IElementGroup egroup)
    {
      egroup.Execute(
        (e) => 
          {
            // Skips the group itself, anything already an adapter, nested ElementGroup instances
            // and elements with no parent, since the swap needs a parent to remove from and insert
            // into.
            if (e!=egroup && (e is ElementAdapter) == false && (e is ElementGroup) == false && e != null && e.Parent != null)
            {
              ICanvasElement parent = e.Parent;
              // The index is read before Remove so Insert puts the adapter back in the same slot.
              int old_location = e.Parent.IndexOf(e);
              parent.Remove(e);
              parent.Insert(old_location,Adapt(e));
            }
          return;
        }, false, false);
    }
    
    
    /// <summary>
    /// An element of none of the listed types, including null, is returned unchanged.
    /// </summary>
    public static ICanvasElement Adapt(ICanvasElement element)
    {
      if (element is ShapeElement)
      {
        return new ShapeAdapter(element as ShapeElement);
      }
      else if (element is StrokeElement)
      {
        return new StrokeAdapter(element as StrokeElement);
      }
      else if (element is EllipseElement)
      {
        return new EllipseAdapter(element as EllipseElement);
      }
      else if (element is ImageElement)
      {
        return new ImageAdapter(element as ImageElement);
      }
      else if (element is TextElement)
      {
        return new TextElementAdapter(element as TextElement);
      }
      else if (element is VideoElement)
      {
        return new VideoElementAdapter(element as VideoElement);
      }
      else return element;
    }
	}
}
