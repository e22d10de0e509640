/*
 * Base for a document project. It owns a factory and a page folder and routes every element the
 * factory creates to its place: new folders replace the folder, pages join the folder and other
 * elements go on the current page. Editing methods such as Add, Delete and HitTest work on the
 * current page. The creation methods just call the factory, whose Added event brings each result
 * back through HandleAdded. It also picks a free default file name, keeps a shared backup path and
 * saves the folder as XML, while subclasses supply backup handling, a parameterless Save and
 * AddToTopPanel.
 */
using ComponentLayer;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using TELVAREN.Tools.Maths;
using LogicLayer.Data;
using LogicLayer.Data.Persistence;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace LogicLayer
{
    public abstract class Project : IProject
    {
        /// <summary>
        /// Projects and the backup file live under the user's personal folder.
        /// </summary>
        public static string DefaultFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/TelleLix IntelliSpace/Projects";
        public static string DefaultFolderName = "IntelliSpaceProject";

        /// <summary>
        /// Static, so it is shared by all projects; each constructor call sets it again.
        /// </summary>
        public static string BackupPath;


        protected IFactory Factory;
        public bool IsSilent
        {
            get
            {
                return Factory.IsSilent;
            }
            set
            {
                Factory.IsSilent = value;
            }
        }

        /// <summary>
        /// Null until it is first read or set; a read at that point picks a default name.
        /// </summary>
        private string _Path = null;
        public String Path
        {
            get
            {
                // Looks for the first counter with no existing file; with IntelliSpaceProject0 and
                // IntelliSpaceProject1 present it picks IntelliSpaceProject2. The name is stored
                // through the setter so the extension rules apply.
                if (_Path == null)
                {
                    int counter = 0;
                    while (File.Exists(DefaultFolderPath + "/" + DefaultFolderName + counter.ToString() + "." + EFileTypeParser.Parse(EFileType.ePROJECT)[0]))
                    {
                        counter++;
                    }

                    Path = DefaultFolderPath + "/" + DefaultFolderName + counter.ToString() + "." + EFileTypeParser.Parse(EFileType.ePROJECT)[0];
                }
                return _Path;
            }
            set
            {
                _Path = value;
                var ext = System.IO.Path.GetExtension(_Path).Replace(".", "");
                if (!EFileTypeParser.Parse(EFileType.ePROJECT).Contains(ext))
                {
                    if (!String.IsNullOrEmpty(ext))
                    {
                        _Path = _Path.Substring(0, _Path.Length - ext.Length - 1);
                    }
                    // A path whose extension does not match gets the project extension in its
                    // place, e.g. "a.txt" becomes "a." plus the project extension.
                    _Path += "." + EFileTypeParser.Parse(EFileType.ePROJECT)[0];
                }
            }
        }

        private IElementPageFolder _Folder;
        /// <summary>
        /// The setter forwards the folder's page events as the project's own, with the folder as
        /// sender; HandleAdded uses the setter to swap folders.
        /// </summary>
        public virtual IElementPageFolder Folder
        {
            get
            {
                return _Folder;
            }
            set
            {
                _Folder = value;
                if (_Folder != null)
                {
                    _Folder.PageAdded += delegate(object s, EventArgs e)
                    {
                        if (PageAdded != null)
                        {
                            PageAdded(_Folder, null);
                        }
                    };
                    _Folder.PageDeleted += delegate(object s, EventArgs e)
                    {
                        if (PageDeleted != null)
                        {
                            PageDeleted(_Folder, null);
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Requires a folder; a null page is ignored by the folder's setter.
        /// </summary>
        public IElementPage CurrentPage
        {
            get
            {
                return Folder.CurrentPage;
            }
            set
            {
                Folder.CurrentPage = value;
            }
        }
        
        /// <summary>
        /// event for adding elements
        /// </summary>
        public event CanvasEventHandler Added;
        
        /// <summary>
        /// event for removing elements
        /// </summary>
        public event CanvasEventHandler Removed;

        /// <summary>
        /// event when project changed
        /// </summary>
        public event EventHandler ProjectChanged;

        /// <summary>
        /// event when page added
        /// </summary>
        public event EventHandler PageAdded;

        /// <summary>
        /// event when page deleted
        /// </summary>
        public event EventHandler PageDeleted;

        /// <summary>
        /// Constructor for an Project
        /// </summary>
        /// <param name="factory"></param>
        public Project(IFactory factory)
        {
            // Order matters here. The first folder is made before the Added handler is attached,
            // so it is assigned directly and does not pass through HandleAdded. The first page is
            // made afterwards, so it reaches the folder through HandleAdded and becomes current.
            Factory = factory;
            Folder = Factory.NewFolder(null);
            Factory.Added += new CanvasEventHandler(HandleAdded);
            BackupPath = DefaultFolderPath + "/temp/backup." + EFileTypeParser.Parse(EFileType.ePROJECT)[0];
            NewPage();
            
            // Reading Path here picks the default file name, whose directory is then created.
            if (!Directory.Exists(System.IO.Path.GetDirectoryName(Path)))
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
            }
            if (!Directory.Exists(System.IO.Path.GetDirectoryName(BackupPath)))
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(BackupPath));
            }
            // OnBackupFound runs before the derived class's constructor body, so an override
            // cannot rely on fields that body sets.
            if (File.Exists(BackupPath))
            {
                OnBackupFound();
            }
        }

        /// <summary>
        /// Handles elements created by the factory
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected virtual void HandleAdded(object sender, CanvasEventArgs args)
        {
            // A folder or page that arrives while Folder is null is ignored.
            if (args.AddedElement is IElementPageFolder)
            {
                if (Folder != null && args.AddedElement != null)
                {
                    // The old folder is emptied before it is replaced; the new folder is assigned
                    // through the property so its page events are forwarded, and it takes over
                    // the old folder's update source, so undo goes on working.
                    ActionLayer.IActionLayer source = this.Folder.UpdateSource;
                    this.Folder.Dispose();
                    this.Folder = args.AddedElement as IElementPageFolder;
                    if (source != null)
                    {
                        this.Folder.UpdateSource = source;
                    }
                    return;
                }
            }
            else if (args.AddedElement is IElementPage)
            {
                if (Folder != null)
                {
                    Folder.NewPage((args.AddedElement as IElementPage));
                    return;
                }
            }
            else
            {
                CurrentPage.Add(args.AddedElement);

                if (Added != null)
                {
                    Added(this, args);
                }
            }
        }

        /// <summary>
        /// Load a project from path
        /// </summary>
        /// <param name="path"></param>
        public virtual void Load(string path)
        {
            // Only records the path, with the project extension applied; loading the content is
            // left to overrides.
            Path = path;
        }

        public virtual void LoadBackup()
        {

        }

        protected abstract void OnBackupFound();

        /// <summary>
        /// Saves a project to the path
        /// </summary>
        /// <param name="path">The path to the file to write to</param>
        public virtual void Save(string path)
        {
            // The file written can differ from the argument, because the Path setter adjusts the
            // extension.
            Path = path;
            try
            {
                // The folder is saved as a plain element group of the serializable form of each
                // page, under Path, which carries the project extension. A failure is written to
                // the console and passed on to the caller.
                XmlPersistence.Serialize(Path, Folder.SerializableType);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
                if (e.InnerException != null)
                {
                    Console.WriteLine(e.InnerException.Message);
                    Console.WriteLine(e.StackTrace);
                }
                throw;
            }
        }

        public abstract void Save();

        public abstract void AddToTopPanel(ICanvasElement element);

        protected void OnProjectChanged()
        {
            if (ProjectChanged != null)
            {
                ProjectChanged(this, null);
            }
        }

        public virtual IPolygonElement NewPolygon()
        {
            return Factory.NewPolygon();
        }

        public virtual IStrokeElement NewStroke()
        {
            return Factory.NewStroke();
        }

        public virtual IEllipseElement NewEllipse()
        {
            return Factory.NewEllipse();
        }

        public virtual IImageElement NewImage(string path)
        {
            return Factory.NewImage(path);
        }

        public virtual ITextElement NewText()
        {
            return Factory.NewText();
        }

        public virtual ICanvasElement OpenFile(string path)
        {
            return Factory.OpenFile(path);
        }

        public virtual IElementPageFolder NewFolder()
        {
            return Factory.NewFolder();
        }

        public virtual IElementPageFolder NewFolder(string path)
        {
            return Factory.NewFolder(path);
        }

        public virtual IElementPage NewPage()
        {
            return Factory.NewPage();
        }

        public virtual IElementPage NewPage(IElementGroup content)
        {
            return Factory.NewPage(content);
        }

        public virtual IVideoElement NewVideo(string path)
        {
            return Factory.NewVideo(path);
        }

        /// <summary>
        /// Falls back to the current page itself when nothing on it is hit, so a non-null page
        /// always gives a non-null result.
        /// </summary>
        public virtual ICanvasElement HitTest(EVector point)
        {
            return HitTest(point, false);
        }

        public virtual ICanvasElement HitTest(EVector point, bool handleStrokesAsFilled)
        {
            var element = HitTestHelper.HitTest(CurrentPage, point, handleStrokesAsFilled);
            if (element == null)
            {
                return CurrentPage;
            }
            return element;
        }

        /// <summary>
        /// Pages are never deleted here, and an element without a parent is left alone. Removed is
        /// raised before the element leaves the current page and, if it is still attached, its
        /// parent.
        /// </summary>
        public virtual void Delete(ICanvasElement element)
        {
            element.Execute(delegate(ICanvasElement e)
            {
                if (!(e is IElementPage))
                {
                    if (e.Parent != null)
                    {
                        e.MarkedDeleted = false;
                        OnDeleted(ref e);
                        CurrentPage.Remove(e);
                        if (e.Parent != null)
                        {
                            e.Parent.Remove(e);
                        }
                    }
                }
            }, false, false);
        }

        public virtual void Cut(ICanvasElement element)
        {
            Delete(element);
        }

        public virtual void Copy(ICanvasElement element)
        {
        }

        public virtual void Paste(ICanvasElement element)
        {
            CurrentPage.Add(element);

        }

        public virtual void CopyHere(ICanvasElement element)
        {
            CurrentPage.Add(element);
        }

        public virtual void CopyToNewPage(ICanvasElement element)
        {
            CurrentPage.Add(element);
        }

        /// <summary>
        /// Clears only the current page; other pages keep their content.
        /// </summary>
        public virtual void RemoveAll()
        {
            CurrentPage.Clear();
        }

        /// <summary>
        /// Unlike factory creation, this adds the element to the current page directly and raises
        /// the project's Added itself, without going through HandleAdded.
        /// </summary>
        public virtual void Add(ICanvasElement element)
        {
            CurrentPage.Add(element);
            OnAdded(ref element);
        }

        public virtual List<ICanvasElement> IntersectsWith(List<EVector> polygon)
        {
            return HitTestHelper.IntersectsWith(CurrentPage, polygon);
        }

        /// <summary>
        /// Raises the project's Added event, not the factory's.
        /// </summary>
        protected void OnAdded(ref ICanvasElement element)
        {
            if (Added != null)
            {
                Added(this, new CanvasEventArgs(element));
            }
        }

        protected void OnDeleted(ref ICanvasElement element)
        {
            if (Removed != null)
            {
                Removed(this, new CanvasEventArgs(element));
            }
        }
    }
}
