/*
 * Makes a cloud icon that can be dragged, on top of a wrapped selection layer: a press on the icon
 * moves it, and any other press goes to the wrapped layer. When a text element is released over
 * the icon, its text is passed to the dialog's search and the element is deleted. Two short taps
 * within 600 ms open the cloud dialog. Dialog events report MyCloud actions, and picked results
 * are added to the project.
 */
using ComponentLayer;
using ComponentLayer.Elements;
using ComponentLayer.Elements.Interface;
using TELVAREN.Tools.Maths;
using LogicLayer.ActionLayer.Interface;
using LogicLayer.Data;
using System;

namespace LogicLayer
{
    public class MyCloudLayer : SelectionLayerDecorator
    {
        private ICanvasElement Icon;
        /// <summary>
        /// Holds the last pointer position of an icon drag and advances on each move, so the icon
        /// is translated in steps; null means no icon drag is active.
        /// </summary>
        private EVector StartPoint;
        /// <summary>
        /// The press position on the icon, used for the 5-unit threshold between a tap and a move.
        /// </summary>
        private EVector InitialPoint;
        private bool IsMoving;
        private DateTime LastTap;
        /// <summary>
        /// The selection the wrapped layer held after its PointerDown, put back on release so the
        /// dragged element is still known at PointerUp.
        /// </summary>
        private ICanvasElement BufferSelection;
        /// <summary>
        /// Together with LastTap this pairs taps: the first stores the time, and the second, fast
        /// or not, clears the flag.
        /// </summary>
        private bool IsTap;
        private IProject InnerProject;
        private IMyCloudDialog CloudDialog;

        public MyCloudLayer(ISelectionLayer selectionLayer, ICanvasElement icon, IProject project, IMyCloudDialog cloudDialog)
            : base(selectionLayer)
        {
            this.Icon = icon;
            this.InnerProject = project;
            this.CloudDialog = cloudDialog;

            // These handlers are hooked up once in the constructor and stay in place for the life
            // of the layer.
            this.CloudDialog.FullDownloadFinished += new EventHandler(delegate(object sender, EventArgs e) { this.OnActionUpdate(ActionType.MyCloud, ActionState.Finish); });
            this.CloudDialog.PickFinished += new ImagePickFinishedEventHandler(delegate(object sender, ImagePickFinishedEventArgs args)
            {
                this.OnActionUpdate(ActionType.MyCloud, ActionState.Once);
                foreach (ICanvasElement result in args.Results)
                    InnerProject.Add(result);
            });
            this.CloudDialog.SearchFinished += new MyCloudSearchFinishedEventHandler(delegate(object e, MyCloudSearchFinishedEventArgs h)
            {
                this.OnActionUpdate(ActionType.MyCloud, ActionState.Once);
            });
        }

        public override void PointerDown(int id, EVector p, object source)
        {
            if (this.Icon.HitTest(p))
            {
                InitialPoint = p;
                IsDown = true;
                StartPoint = p;
                this.OnActionUpdate(ActionType.MyCloud, ActionState.Start);
            }
            else
            {
                base.PointerDown(id, p, source);
                BufferSelection = this.SelectedElement;
            }
        }
        public override void PointerMove(int id, EVector p, object source)
        {
            if (IsDown && StartPoint != null)
            {
                // Example: with StartPoint (10,10) and p (13,14), the icon moves by (3,4) and
                // StartPoint becomes (13,14).
                EVector dragVector = p.Sub(StartPoint);

                this.Icon.Transform.DoTranslate(dragVector);

                StartPoint = p;

                // The distance is measured from the press point; a press at (0,0) moved to (3,4)
                // has length 5, which is not over 5, so it still counts as a tap.
                if (InitialPoint.Sub(p).Length > 5) IsMoving = true;
                this.OnActionUpdate(ActionType.MyCloud, ActionState.Change);
            }
            else
                base.PointerMove(id, p, source);
        }
        public override void PointerUp(int id, EVector p, object source)
        {
            StartPoint = null;

            if (IsMoving)
            {
                IsMoving = false;
            }

            if (BufferSelection != null)
            {
                this.SelectedElement = BufferSelection;
            }

            if (this.SelectedElement != null)
            {
                if (!IsMoving || InitialPoint.Sub(p).Length < 5)
                {
                    // The release point must be over the icon and also over a text element in the
                    // project, which is the dragged element dropped onto the icon.
                    if (this.Icon.HitTest(p))
                    {
                        ICanvasElement hit = this.InnerProject.HitTest(p);
                        if (hit != null && hit is ITextElement)
                        {
                            CloudDialog.PerformSearch((hit as ITextElement).Text);
                            // The text element is removed once its text has been handed to the
                            // search, and the drag that brought it ends with nothing selected.
                            InnerProject.Delete(hit);
                            base.PointerUp(id, p, source);
                            this.OnActionUpdate(ActionType.MyCloud, ActionState.Once, this.SelectedElement);
                            Deselect();
                            return;
                        }
                    }
                }
            }

            // A release within 5 units of the press is a tap and is not passed to the wrapped
            // layer. Example: a second tap 400 ms after the first opens the dialog; at 700 ms it
            // does not, and with IsTap reset the next tap starts a new pair.
            if (InitialPoint != null && InitialPoint.Sub(p).Length < 5)
            {
                if (IsTap)
                {
                    if ((DateTime.Now - LastTap).TotalMilliseconds < 600)
                    {
                        this.CloudDialog.Open();
                        this.OnActionUpdate(ActionType.MyCloud, ActionState.Once, this.SelectedElement);
                    }

                    IsTap = false;
                }
                else
                {
                    LastTap = DateTime.Now;
                    IsTap = true;
                }
            }
            else
                base.PointerUp(id, p, source);
        }
    }
}
