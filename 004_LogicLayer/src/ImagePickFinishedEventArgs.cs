using System;
using System.Collections.Generic;
using ComponentLayer.Elements.Interface;

namespace LogicLayer
{
    /// <summary>
    /// The elements made from the images picked in a dialog.
    /// </summary>
    public class ImagePickFinishedEventArgs : EventArgs
    {
        public List<ICanvasElement> Results { get; private set; }

        public ImagePickFinishedEventArgs(List<ICanvasElement> results)
        {
            Results = results;
        }
    }
}
