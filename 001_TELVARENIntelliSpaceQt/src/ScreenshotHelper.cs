/*
 * Captures parts of the screen as canvas images. Start marks the interface as capturing, and Init
 * switches the stroke to red at width 3, turns off child tracking and listens to layer updates.
 * For freehand, ellipse and rectangle captures the user draws an outline. When that outline is
 * finished, the handler removes it, grabs that screen area, clips it to the outline's path and
 * adds the image. A full capture happens at once. Finished captures call Stop, which restores the
 * saved settings, and raise ScreenshotFinished.
 */
using ComponentLayer;
using ComponentLayer.Attributes;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using TELVAREN.Tools;
using TELVAREN.Tools.Maths;
using LogicLayer;
using LogicLayer.Data;
using System;
using System.ComponentModel;

namespace TELVAREN.IntelliSpace.Qt
{
	public class ScreenshotHelper
	{
		/// <summary>
		/// When false, captured images are only passed to ScreenshotFinished and are not added to
		/// the project.
		/// </summary>
		public bool AddScreenshotToProject {get;set;}
		
		private EColor LastColor;
		private double LastThickness;
		
		public event LogicLayer.ActionUpdateEventHandler ScreenshotFinished;
		
		private bool IsInit;

		public ScreenshotHelper ()
		{
			AddScreenshotToProject = true;
		}


		void Init ()
		{
			// An unfinished capture is stopped first, so LastColor and LastThickness save the
			// user's own settings and not the red capture pen.
			if (IsInit)
			{
				Stop();
			}
			
			IsInit = true;
			LayerFacade facade = LayerFacade.Instance;
			Settings settings = Settings.Instance;
			
			LastColor = settings.Stroke.Clone;
			LastThickness = settings.StrokeThickness;
			settings.Stroke = EColor.Red;
			settings.StrokeThickness = 3;
			
			facade.TrackChildren = false;
			
			// Subscribe to layer events. The helper will be notified when the
			// capture shape is done.
			LayerFacade.Instance.Update += HandleActionLayerUpdate;
		}
		
		public void Stop()
		{
			if (IsInit)
			{
				IsInit = false;
				// Unsubscribe from layer events before we shutdown the capture screen
				LayerFacade.Instance.Update-=HandleActionLayerUpdate;
				
				LayerFacade facade = LayerFacade.Instance;
				Settings settings = Settings.Instance;
				
				settings.Stroke = LastColor;
				settings.StrokeThickness = LastThickness;
				// Tracking comes back on here too, for a full or cancelled screenshot.
				facade.TrackChildren = true;
				facade.Enable (ActionType.Pen);
				
				QtInterface.QSelectButton((int)ButtonType.Cursor);
				
				QtInterface.Instance.SetIsMakingScreenshot(false);
			}
		}
		
		public void Start (ScreenshotType type)
		{
			QtInterface.Instance.SetIsMakingScreenshot(true);
			Init();
			
			switch (type)
			{
				case ScreenshotType.Freehand:
					// Freehand captures use the Eilipse action as their drawing tool.
					LayerFacade.Instance.Enable (ActionType.Eilipse);
					break;
				case ScreenshotType.Ellipse:
					LayerFacade.Instance.Enable (ActionType.Shape, ShapeType.Circle);
					break;
				case ScreenshotType.Rect:
					LayerFacade.Instance.Enable (ActionType.Shape, ShapeType.Rectangle);
					break;
				case ScreenshotType.Full:
					QtInterface qtInterface = QtInterface.Instance;
					ESize size = qtInterface.GetScreenSize();
					IntPtr ptr = qtInterface.MakeScreenshot(new ERectangle(new TELVAREN.Tools.Maths.EVector(0,0), size));
					ImageAdapter element = null;
					
					if (ptr != IntPtr.Zero)
					{
						element = new ImageAdapter(ptr, size.Width, size.Height);
						// The full-screen image is scaled to 80 percent. If the capture fails, the
						// event still fires, with a null element.
						element.Transform.DoScale(.8,.8);
						if (AddScreenshotToProject) ProjectAdapter.Instance.Add(element as ICanvasElement);
					}
					
					if (ScreenshotFinished != null)
					{
						ScreenshotFinished(this, new ActionUpdateEventArgs(ActionType.Image, ActionState.FreeElementMade, element));
					}
					
					Stop();
					break;
			}
		}
		
		void HandleActionLayerUpdate (object sender, ActionUpdateEventArgs args)
		{
			// Only a finished Eilipse or Shape element counts as a capture outline; other updates
			// are ignored.
			if (args.Type == ActionType.Eilipse || args.Type == ActionType.Shape)
			{
				if (args.State == ActionState.FreeElementMade)
				{
					QtInterface qtInterface = QtInterface.Instance;
					// Unsubscribing at once keeps later layer updates from starting a second
					// capture.
					LayerFacade.Instance.Update-=HandleActionLayerUpdate;
					LayerFacade.Instance.TrackChildren = true;
					
					if (args.SelectedElement != null)
					{
						// The outline is deleted and redrawn before the capture so that it does
						// not appear in the screenshot.
						ProjectAdapter.Instance.Delete(args.SelectedElement);
						args.SelectedElement.MarkedDeleted = true;
						LayerFacade.Instance.Redraw();
						
						// need a delay here for redraw
						BackgroundWorker bw = new BackgroundWorker ();
						bw.DoWork += delegate(object workSender, DoWorkEventArgs e)
						{
							System.Threading.Thread.Sleep(200);
							// The capture runs on the GTK main loop after the wait.
							Gtk.Application.Invoke (delegate {
								// Grabs the outline's bounding box, taken from its transform
								// offset and its size.
								IntPtr ptr = qtInterface.MakeScreenshot(new ERectangle(args.SelectedElement.Transform.OffsetX, args.SelectedElement.Transform.OffsetY, args.SelectedElement.Width, args.SelectedElement.Height));
								ImageAdapter adapterElement = null;
								
								if (ptr != IntPtr.Zero)
								{		
									IntPtr clipped = IntPtr.Zero;
									// Only elements with a painter path produce an image. For any
									// other element the raw buffer is disposed and the event
									// reports null.
									if ((ptr != IntPtr.Zero) && (args.SelectedElement as IPathElement) != null)
									{
										// clip pixbuf with selected path
										clipped = qtInterface.ClipBuffer((args.SelectedElement as IPathElement).PainterPath, ptr);
										 
										if (clipped != IntPtr.Zero)
										{
											adapterElement = new ImageAdapter(clipped, args.SelectedElement.Width, args.SelectedElement.Height);
											adapterElement.Transform = args.SelectedElement.Transform.Clone();
											if (AddScreenshotToProject) ProjectAdapter.Instance.Add(adapterElement as ICanvasElement);
										}
									}
									
									// The unclipped buffer is freed whether or not clipping
									// produced an image.
									qtInterface.DisposeBuffer(ptr);
								}

								Stop();
								
								if (ScreenshotFinished != null)
								{
									ScreenshotFinished(this, new ActionUpdateEventArgs(ActionType.Image, ActionState.FreeElementMade, adapterElement));
								}
							});
						};
						
						bw.RunWorkerAsync();
					}
				}
			}
		}
	}
}
