/*
 * Connects the logic layer's update events to the drawing engine. Each update is handled on the
 * thread that constructed the connector, and is posted through Gtk when it is raised on another
 * thread. Handling marks the project unsaved, triggers a redraw, a deselection or a canvas clear
 * for some actions, and holds drawing off during pen strokes. The first update in the Before state
 * starts the drawing thread, and Stop ends it.
 */
using System;
using LogicLayer;
using LogicLayer.Data;
using ComponentLayer;
using System.Threading;
using System.Timers;

namespace TELVAREN.IntelliSpace.Qt
{
    public class UpdateDrawConnector
    {
        SmartDrawingEngine Engine;
        /// <summary>
        /// Id of the thread that built the connector, which Start compares against to decide
        /// whether to post an update.
        /// </summary>
        int UIThread;
        bool FirstDraw = false;
        System.Timers.Timer StrokeTimer;
        bool StrokeFinished = true;

        public UpdateDrawConnector()
        {
            // After a stroke ends, drawing resumes once, 500 ms after the last stroke ended, if no
            // new stroke has begun in the meantime.
            StrokeTimer = new System.Timers.Timer(500);
            StrokeTimer.AutoReset = false;
            StrokeTimer.Elapsed += (a, b) =>
            {
                // The same lock is taken when a stroke begins, so checking StrokeFinished and
                // resuming cannot interleave with a new stroke pausing the drawing.
                lock (StrokeTimer)
                {
                    if (StrokeFinished) Engine.IsNowDrawing = false;
                }
            };
            Engine = new SmartDrawingEngine();
            UIThread = Thread.CurrentThread.ManagedThreadId;
        }

        public void Start()
        {
            LayerFacade.Instance.Update += (object sender, ActionUpdateEventArgs args) =>
                {
                    // An update raised on another thread is posted to the Gtk main loop and
                    // handled there later.
                    if (UIThread != Thread.CurrentThread.ManagedThreadId)
                    {
                        Gtk.Application.Invoke((a, b) =>
                            {
                                this.HandleUpdate(args);
                            });
                        return;
                    }
                    HandleUpdate(args);
                };
        }

        public void Stop()
        {
            Engine.StopThread();
        }

        public void Clear()
        {
            Engine.ClearCanvas();
        }

        private void HandleUpdate(ActionUpdateEventArgs args)
        {
            ProjectAdapter.Instance.HasSaved = false;

            // A new page, or a fill of the page, is drawn again, as the page is no element that the
            // drawing pass redraws.
            if ((args.Type == ActionType.AddPage || args.Type == ActionType.Fill)
                && args.SelectedElement is IElementPage)
            {
                LayerFacade.Instance.Redraw();
            }

            if (args.Type == ActionType.AddVideo)
            {
                LayerFacade.Instance.Deselect();
            }

            if (args.Type == ActionType.ClearAll
                && args.State == ActionState.Finished)
            {
                Engine.ClearCanvas();
            }

            // While a stroke is in progress, drawing passes are paused.
            if (args.Type == ActionType.Stroke && args.State == ActionState.Before)
            {
                lock (StrokeTimer)
                {
                    StrokeFinished = false;
                    Engine.IsNowDrawing = true;
                }
            }

            if (args.Type == ActionType.Stroke && args.State == ActionState.After)
            {
                // Restarting the timer moves the resume later. Example: strokes ending at 0 ms and
                // at 300 ms resume drawing at 800 ms.
                StrokeFinished = true;
                StrokeTimer.Stop();
                StrokeTimer.Start();
            }

            // Any other action resumes drawing at once and cancels a pending resume.
            if (args.Type != ActionType.Stroke)
            {
                StrokeTimer.Stop();
                Engine.IsNowDrawing = false;
            }

            // The draw loop starts on the first Before update, and FirstDraw stops the engine from
            // being started again.
            if (args.State == ActionState.Before && !FirstDraw)
            {
                FirstDraw = true;
                Engine.StartThread();
            }
        }
    }
}
