/*
 * Contracts for the dialogs the logic layer opens. The text dialog opens at a position. The cloud
 * dialog searches by keyword, pages with Next and reports picks, search results and full
 * downloads. The resource library reports picked images, and the ruler dialog sets a unit.
 */
using System;

namespace LogicLayer
{
    public interface ITextEditDialog
    {
        // a method to open the dialog to create either a new text element or to edit an existing one
        void Open(ComponentLayer.ITextElement existingText, TELVAREN.Tools.Maths.EVector pos);
        /// <summary>
        /// This overload returns an ITextElement, while the overload that takes an existing text
        /// returns nothing.
        /// </summary>
        ComponentLayer.ITextElement Open(TELVAREN.Tools.Maths.EVector pos);
    }

    public interface IMyCloudDialog
    {
        event ImagePickFinishedEventHandler PickFinished;
        void Open();
        event MyCloudSearchFinishedEventHandler SearchFinished;
        void PerformSearch(string keyword);
        event EventHandler FullDownloadFinished;
        void Next();
    }

    public delegate void ImagePickFinishedEventHandler(object sender, ImagePickFinishedEventArgs args);

    public delegate void MyCloudSearchFinishedEventHandler(object sender, MyCloudSearchFinishedEventArgs args);

    public interface IResourceLibraryDialog
    {
        event ImagePickFinishedEventHandler ImagePicked;
        void Open();
    }

    public interface IRulerUnitDialog
    {
        UnitType Type { get; set; }
        void Open();
    }

}
