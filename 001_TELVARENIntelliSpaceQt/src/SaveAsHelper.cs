/*
 * Renders canvas elements and pages to image files, and dispatches a "save as" request by file
 * extension. A single element is saved from its own render buffer. A page is composed by drawing
 * each element's buffer into a new screen-sized buffer filled with the page colour, which is then
 * written out and released. SaveProject asks for a path and hands Office formats to the OpenXML
 * exporter, passing a SaveAsHelper for its images. Other extensions are written as one image per
 * page into a directory named after the file.
 */
using System;
using System.IO;
using TELVAREN.Tools.Maths;
using LogicLayer;
using LogicLayer.Data.Persistence;
using ComponentLayer;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using System.Diagnostics;
using ComponentLayer.Attributes;

namespace TELVAREN.IntelliSpace.Qt
{

    public class SaveAsHelper : IImagePersistence
    {
        public bool ExportToImage(ICanvasElement e, string imgPath)
        {
            if (e is ElementAdapter)
            {
                ElementAdapter elementAdapter = e as ElementAdapter;
                // A zero buffer means the element has no rendering yet, so it is invalidated to
                // create one before the buffer is saved.
                if (elementAdapter.Buffer == IntPtr.Zero)
                {
                    elementAdapter.Invalidate();
                }
                QtInterface.Instance.SaveBuffer(elementAdapter.Buffer, imgPath, "PNG");
            }
            else if (e is IElementPage)
            {
                // A page is exported as SaveAllPages saves it.
                SavePage(e, imgPath, "PNG");
            }
            // This returns true even for another element, when nothing has been written.
            return true;
        }

        /// <summary>
        /// Only "png" is handled. The image is captured from the drawing area's window at its
        /// requested size and written to currentPage.png, relative to the working directory.
        /// </summary>
        public static void SaveCurrentPage(String format, Gtk.DrawingArea ob)
        {
            if (format.Equals("png"))
            {
                Gdk.Pixbuf pixbuf = Gdk.Pixbuf.FromDrawable(ob.GdkWindow, Gdk.Colormap.System, 0, 0, 0, 0,
                                                            ob.WidthRequest, ob.HeightRequest);
                pixbuf.Save("currentPage." + format, format);
            }
        }

        public static void SaveAllPages(String dirName, String format, IElementPageFolder folder)
        {
            // Example: dirName "out/slides", format "png" and three pages give
            // out/slides/Page1.png to Page3.png, numbered from 1.
            Directory.CreateDirectory(dirName);
            for (int i = 0; i < folder.Count; ++i)
            {
                SavePage(folder[i], dirName + "/" + "Page" + (i + 1) + "." + format, format);
            }
        }

        private static void SavePage(ICanvasElement page, String path, String format)
        {
            QtInterface qtInterface = QtInterface.Instance;
            // The image always has the screen's size, whatever the page's size, and starts out
            // filled with the page's fill colour.
            ESize size = qtInterface.GetScreenSize();
            IntPtr imgBuffer = qtInterface.CreateBuffer((int)size.Width, (int)size.Height, page.Fill);
            IntPtr imgContext = qtInterface.CreateContext(imgBuffer);
            page.Execute((e) =>
            {
                if (e is ElementAdapter)
                {
                    ElementAdapter ea = e as ElementAdapter;
                    // Each element is re-rendered before its buffer is drawn at its own angle,
                    // scale and translation.
                    ea.Invalidate();
                    qtInterface.DrawBuffer(imgContext, ea.Buffer, e.Transform.Angle,
                                           e.Transform.ScaleX, e.Transform.ScaleY, e.Transform.Translation.X, e.Transform.Translation.Y);
                }
            });
            qtInterface.SaveBuffer(imgBuffer, path, format);
            // The buffer is released for every page.
            qtInterface.DisposeBuffer(imgBuffer);
        }

        public static String SaveProject(IElementPageFolder folder)
        {
            try
            {
                string filename = FileHelper.SaveFileDialog();

                if (filename != "")
                {
                    // Example: "/data/Talk.pptx" gives newFileName "/data/Talk" and ext ".pptx".
                    // Exports are written to newFileName plus the normalized extension.
                    string newFileName = System.IO.Path.GetDirectoryName(filename) + "/" + System.IO.Path.GetFileNameWithoutExtension(filename);
                    string ext = System.IO.Path.GetExtension(filename);

                    // A project extension returns the path without its extension, and nothing is
                    // written here. Every other outcome returns an empty string: a cancelled
                    // dialog, an export, an image save or an error.
                    if (ext.Contains(".isproj"))
                    {
                        return newFileName;
                    }
                    else if (ext.Contains(".docx"))
                    {
                        ext = ".docx";
                        new OpenXML().ExportToDoc(folder, new SaveAsHelper(), Gdk.Screen.Default.Width, Gdk.Screen.Default.Height, newFileName + ext);
                    }
                    else if (ext.Contains(".pptx"))
                    {
                        ext = ".pptx";
                        new OpenXML().ExportToPPT(folder, new SaveAsHelper(), Gdk.Screen.Default.Width, Gdk.Screen.Default.Height, newFileName + ext);
                    }
                    else if (ext.Contains(".xlsx"))
                    {
                        ext = ".xlsx";
                        new OpenXML().ExportToXLS(folder, new SaveAsHelper(), Gdk.Screen.Default.Width, Gdk.Screen.Default.Height, newFileName + ext);
                    }
                    else if (ext != "")
                    {
                        // Image extensions are reduced to format names without the dot. Example:
                        // "/data/Talk.jpg" saves the pages as /data/Talk/Page1.jpg and so on. An
                        // empty extension saves nothing.
                        if (ext.Contains(".jpg")) ext = "jpg";
                        if (ext.Contains(".jpeg")) ext = "jpeg";
                        if (ext.Contains(".png")) ext = "png";
                        SaveAllPages(newFileName, ext, folder);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
                // Failures are shown to the user in a message box as well as printed.
                QtInterface.Instance.ShowMessageBox("Could not save: " + e.Message, false);
            }
            return "";
        }
    }

}
