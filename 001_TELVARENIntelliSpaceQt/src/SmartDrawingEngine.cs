/*
 * Redraws only the changed area of the current page and the top canvas. A pass walks both
 * elements, collects the elements flagged as changed, deleted or needing invalidation, and
 * re-renders those that need it. It then clears the union of this pass's dirty area and the
 * previous one, and draws every visible element's buffer into it. Elements marked deleted are
 * removed at the end of every pass. A background thread posts a pass to the Gtk main loop about
 * every 30 ms, never posting another until the last one has run.
 */
using System;
using TELVAREN.Tools;
using ComponentLayer;
using ComponentLayer.Attributes;
using ComponentLayer.Elements;
using LogicLayer;
using LogicLayer.Data;
using System.Threading;

namespace TELVAREN.IntelliSpace.Qt
{
    public class SmartDrawingEngine
    {
        QtInterface Qt;
        /// <summary>
        /// Dirty area of the previous pass, merged into the next pass so that whatever was drawn
        /// there earlier is cleared as well.
        /// </summary>
        ERectangle PreDirty;
        /// <summary>
        /// Guards against re-entry; while it is true, Draw returns at once. UpdateDrawConnector
        /// also sets it to hold passes off during strokes.
        /// </summary>
        public bool IsNowDrawing;
        bool IsRunning;
        /// <summary>
        /// True while no draw loop runs; StopThread waits on it.
        /// </summary>
        bool HasStopped = true;

        public SmartDrawingEngine()
        {
            Qt = QtInterface.Instance;
        }

        public void Draw()
        {
            if (IsNowDrawing) return;
            IsNowDrawing = true;

            IElementGroup changed = new ElementGroup();
            IElementGroup all = new ElementGroup();
            all.Add(ProjectAdapter.Instance.CurrentPage);
            all.Add(ProjectAdapter.Instance.TopCanvas);
            all.Execute((args) =>
                {
                    if (args is ElementAdapter)
                    {
                        ElementAdapter elementAdapter = args as ElementAdapter;
                        if (elementAdapter.HasChanged || elementAdapter.MarkedDeleted || elementAdapter.NeedsInvalidate)
                        {
                            // Changed elements are gathered in a temporary group only so that
                            // their joint bounds can be measured.
                            changed.Add(args, true);
                            elementAdapter.HasChanged = false;
                            // A page fill with alpha below 255 forces every changed element to
                            // re-render, as do a missing buffer and an explicit request.
                            if (elementAdapter.Buffer == IntPtr.Zero || elementAdapter.NeedsInvalidate
                                || ProjectAdapter.Instance.CurrentPage.Fill.A < 255)
                            {
                                elementAdapter.Invalidate();
                                elementAdapter.NeedsInvalidate = false;
                            }
                        }
                    }
                });

            if (changed.Count > 0)
            {
            // The dirty area is the bounding box of the changed elements. If the box is empty,
            // nothing is redrawn, but deletion below still runs.
            ERectangle dirtyArea = new ERectangle (changed.Transform.OffsetX, changed.Transform.OffsetY, changed.Width, changed.Height);
			if (dirtyArea.Width > 0 && dirtyArea.Height > 0) {
				if (PreDirty == null) {
					PreDirty = dirtyArea;
				}
				dirtyArea.Expand (2);
				ERectangle area = Combine (dirtyArea, PreDirty);
								// The page's background style is set for this redraw, and the end
								// of each pass sets Marble again.
								Qt.SetBackgroundStyle(ProjectAdapter.Instance.CurrentPage.BackGroundStyle, Settings.Instance.Stroke.Clone, 2.0);     
								Qt.ClearCanvas (area, ProjectAdapter.Instance.CurrentPage.Fill);
								all.Execute((args) => {
                    						if (args is ElementAdapter) {
						ElementAdapter elementAdapter = args as ElementAdapter; 
                        						if (!elementAdapter.MarkedDeleted && args.IsVisible) {
							ETransform trans = args.Transform;
															
						
							// Each element is wrapped in a group only to read its position and
							// size as a region.
							ElementGroup eGroup = new ElementGroup();
							eGroup.Add(elementAdapter);				
							ERectangle dirtyRegion = new ERectangle
								(eGroup.Position.X, eGroup.Position.Y, eGroup.Width, eGroup.Height);	
							
							
							Qt.DrawCanvas (elementAdapter.Buffer, dirtyRegion, trans.Angle, trans.ScaleX, trans.ScaleY, (int)args.Position.X, (int)args.Position.Y);
						}
					}
				});
				// The expanded dirty area, not the combined one, becomes the previous area for the
				// next pass.
				PreDirty = dirtyArea;
				Qt.Update (area);
			}
        }
			// Deletion runs on every pass, whether or not anything was redrawn.
			all.Execute((args) => {
				if(args.MarkedDeleted)
				{
					ProjectAdapter.Instance.Delete(args);
				}
				});
	            Qt.SetBackgroundStyle(PageBackgroundStyle.Marble, Settings.Instance.Stroke.Clone, 2.0);
            IsNowDrawing = false;
        }

        public void ClearCanvas()
        {
            ERectangle area = new ERectangle(0, 0, QtInterface.Instance.GetScreenSize().Width, QtInterface.Instance.GetScreenSize().Height);
            Qt.ClearCanvas(area, ProjectAdapter.Instance.CurrentPage.Fill);
            Qt.Update(area);
        }

		/// <summary>
		/// Takes the smaller X and Y, adds the difference in position to the larger width and
		/// height, and pads the result. Example: r1 (10,10,20,20) and r2 (0,5,30,10) give x 0, y 5,
		/// width 30 and height 20, so the result is (-5,0,45,30).
		/// </summary>
		ERectangle Combine(ERectangle r1, ERectangle r2) {
			double x = r1.X;
			double y = r1.Y;
			double width = r1.Width;
			double height = r1.Height;
			if(r2.X < x)
				x = r2.X;
			if(r2.Y < y)
				y = r2.Y;
			if(r2.Width > width)
				width = r2.Width;
			if(r2.Height > height)
				height = r2.Height;
			return new ERectangle(x-5, y-5, width+Math.Abs(r1.X-r2.X)+5, height+Math.Abs(r1.Y-r2.Y)+5);
		}

        public void StartThread()
        {
            // A second start while the loop is running is ignored.
            if (IsRunning) return;
            IsRunning = true;
            Thread thread = new Thread(DrawLoop);
            thread.Start();
        }

        public void StopThread()
        {
            IsRunning = false;
            // Blocks the caller until the loop notices the flag and exits, checking every 10 ms.
            // If no loop is running, it returns at once.
            while (!HasStopped)
            {
                Thread.Sleep(10);
            }
        }

        private void DrawLoop()
        {
            HasStopped = false;
            bool isDone = true;
            while (IsRunning)
            {
                if (isDone)
                {
                    isDone = false;
                    // Draw runs on the Gtk main thread. The loop keeps sleeping and posts no new
                    // call until isDone shows that the last one has finished.
                    Gtk.Application.Invoke((a, b) =>
                    {
                        this.Draw();
                        isDone = true;
                    });
                }
                Thread.Sleep(30);
            }
            HasStopped = true;
        }

        private long Milliseconds()
        {
            // Ticks count 100 ns each, so dividing by 10000 gives milliseconds.
            return DateTime.Now.Ticks / 10000;
        }
    }
}
