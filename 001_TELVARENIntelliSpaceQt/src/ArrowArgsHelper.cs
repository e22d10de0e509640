/*
 * Bundles an ArrowEnds value and a LineType into one mutable object, both set by the constructor
 * and changeable afterwards.
 */
using System;
using LogicLayer;
using Gdk;
using TELVAREN.Tools.Maths;
using ComponentLayer;
using ComponentLayer.Attributes;

namespace TELVAREN.IntelliSpace.Qt
{
  public class ArrowArgsHelper
  {
    public ArrowEnds Ends
    {
      get;
      set;
    }

    public LineType Type
    {
      get;
      set;
    }

    public ArrowArgsHelper(ArrowEnds ends,LineType type)
    {
      Ends = ends;
      Type = type;
    }
  }
}
