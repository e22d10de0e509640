/*
 * Qt-side project singleton built with a FactoryAdapter and a fresh ElementGroup as the top
 * canvas. On first access outside embedded mode, it reopens a leftover backup file, then starts
 * backups through BackupManager. Clipboard operations go through CutCopyPasteHelper: elements are
 * put into its buffer, and copy-here, copy-to-new-page and paste take elements back out and pass
 * each one to the base method followed by OnAdded.
 */
using System.IO;
using ComponentLayer;
using LogicLayer;
using LogicLayer.Data;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;

namespace TELVAREN.IntelliSpace.Qt
{
	public class ProjectAdapter : Project 
	{
		private static ProjectAdapter _Instance = null;
		/// <summary>
		/// Created on first access without locking, so that first access may show a message box and
		/// open the backup file.
		/// </summary>
		public static ProjectAdapter Instance { get { if (ProjectAdapter._Instance == null) ProjectAdapter._Instance = new ProjectAdapter(); return ProjectAdapter._Instance; } }
		
		public ICanvasElement TopCanvas { get; private set; }
		
		/// <summary>
		/// Starts true and is set again only after a successful base save.
		/// </summary>
		public bool HasSaved = true;
		
		private ProjectAdapter () : base (new FactoryAdapter()) 
		{
			TopCanvas = new ElementGroup();

			if (!MainClass.IsEmbedded) {
				if (File.Exists(BackupPath))
				{
					QtInterface.Instance.ShowMessageBox("The application crashed last time. A backup was loaded.", false);
					OpenFile(BackupPath);
				}

				BackupManager.Instance.StartBackups(this);
			}

		}
		
		protected override void OnBackupFound ()
		{
		
		}
		
		public override void Save ()
		{
			string result = SaveAsHelper.SaveProject(Instance.Folder);
			
			// An empty name from SaveAsHelper skips saving. Otherwise the folder is named with the
			// result plus the first extension listed for the CNP type.
			if (result != "") {
				this.Folder.Name = result + "." + EFileTypeParser.Parse(EFileType.CNP)[0];
				try {
					base.Save (this.Folder.Name);
					HasSaved = true;
				} catch (System.Exception e) {
					// A failed save is reported in a message box, and HasSaved is left unchanged.
					QtInterface.Instance.ShowMessageBox("Could not save: " + e.Message, false);
				}
			}
		}
		
		public override void AddToTopPanel (ICanvasElement element)
		{
			// A null element is not invalidated but is still added to TopCanvas.
			if (element != null)
				element.Invalidate ();
			TopCanvas.Add(element);
		}
	
		public override void Cut (ICanvasElement element)
		{
			// The element is buffered before the base cut runs, so it can be pasted afterwards.
			CutCopyPasteHelper.PutElementInBuffer (element);
			base.Cut(element);
		}
		
		public override void Copy (ICanvasElement element)
		{
			// Copy only fills the buffer and does not change the canvas.
			CutCopyPasteHelper.PutElementInBuffer(element);
		}
		
		public override void CopyHere (ICanvasElement element)
		{
			CutCopyPasteHelper.PutElementInBuffer(element);
			
			// The elements picked from the buffer, not the argument itself, are passed to the base
			// method and announced through OnAdded.
			foreach (var e in  CutCopyPasteHelper.PickElementsFromBuffer())
			{
				base.CopyHere (e);
					ICanvasElement currentElement = e;
					base.OnAdded(ref currentElement);
			}
		}
		
		public override void CopyToNewPage (ICanvasElement element)
		{
			CutCopyPasteHelper.PutElementInBuffer(element);
			// A Qt page and a project page are both added before the buffered elements are passed
			// on.
			QtInterface.Instance.AddPage();
			Instance.NewPage();
			
			foreach (var e in  CutCopyPasteHelper.PickElementsFromBuffer())
			{
				base.CopyToNewPage (e);
					ICanvasElement currentElement = e;
					base.OnAdded(ref currentElement);
			}
		}

		public override void Paste (ComponentLayer.Elements.Interface.ICanvasElement element)
		{
				// The argument is ignored, and only buffered elements are pasted. A null result
				// pastes nothing.
				var result = CutCopyPasteHelper.PickElementsFromBuffer();
				if (result != null)
					foreach (var e in result)
					{
						base.Paste(e);
						{
							ICanvasElement currentElement = e;
							base.OnAdded(ref currentElement);
						}
					}

		}
	}
}
