/*
 * Runs a keyword image search off the calling thread, keeps the results and lays them out as a
 * grid of selectable thumbnail items. PerformSearch creates a new search, and Next pulls further
 * results from that same search; when a search completes, SearchFinished is raised and, if the
 * dialog is open, ArrangeResults rebuilds the thumbnails and starts their downloads. Clicks routed
 * through the Selection layer toggle items in SelectedItems, and OnPickFinished hands the selected
 * full images to PickFinished subscribers before clearing all lists. ResultBuffer, Thumbnails and
 * StatusText are shared between the caller and the background workers.
 */
using LogicLayer.MyCloud;
using TELVAREN.Tools.Maths;
using System;
using System.Collections.Generic;
using System.ComponentModel;

using ComponentLayer.Elements.Interface;
using ComponentLayer;
using ComponentLayer.Attributes;
using ComponentLayer.Elements;
using LogicLayer;
using LogicLayer.ActionLayer.Interface;
using LogicLayer.ActionLayer;

namespace LogicLayer
{
    public abstract class MyCloudDialog : IMyCloudDialog, IHitTest
    {
        protected MyCloudSearchFacade MyCloudSearch;

        protected List<MyCloudImageElement> ResultBuffer;

        protected List<MyCloudDialogItem> Thumbnails;

        protected ITextElement StatusText;

        protected ESize ItemSize;

        protected int VMargin;

        protected int HMargin;

        /// <summary>
        /// Written by the search worker and read in its completion handler to decide whether to
        /// clear the status text.
        /// </summary>
        private bool Success = false;

        public event MyCloudSearchFinishedEventHandler SearchFinished = null;
        public event ImagePickFinishedEventHandler PickFinished = null;
        public event EventHandler FullDownloadFinished = null;

        public IFactory InnerFactory { get; set; }

        protected List<MyCloudDialogItem> SelectedItems;

        private IActionLayer _Selection;
        /// <summary>
        /// Each assignment adds another handler, and that handler toggles an item in or out of
        /// SelectedItems whenever a dialog item is reported with the Select state.
        /// </summary>
        protected virtual IActionLayer Selection
        {
            get
            {
                return _Selection;
            }
            set
            {
                _Selection = value;
                _Selection.Update += ( sender, args ) =>
                {
                   
                    if ( args.SelectedElement is MyCloudDialogItem && args.State == ActionState.Select )
                    {
                        MyCloudDialogItem item = args.SelectedElement as MyCloudDialogItem;
                        if ( SelectedItems.Contains( item ) )
                        {
                            SelectedItems.Remove( item );
                            item.IsSelected = false;
                        }
                        else
                        {
                            SelectedItems.Add( item );
                            item.IsSelected = true;
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Items are 210 by 120 with 25 between columns and 13 between rows, and the status text
        /// sits at 15,20 in 32-point type.
        /// </summary>
        public MyCloudDialog(IFactory factory)
        {
            StatusText = factory.NewText();
            StatusText.PointSize = 32;
			StatusText.Transform.DoTranslate(15,20);
            SelectedItems = new List<MyCloudDialogItem>();
            ResultBuffer = new List<MyCloudImageElement>();
            Thumbnails = new List<MyCloudDialogItem>();
            InnerFactory = factory;
            ItemSize = new ESize(210,120);
            VMargin = 13;
            HMargin = 25;
        }

        /// <summary>
        /// Returns null for any polygon; only point hit tests find dialog items.
        /// </summary>
        public List<ICanvasElement> IntersectsWith(List<EVector> polygon)
        {
            return null;
        }

        public ICanvasElement HitTest(EVector point)
        {
            return HitTest(point, false);
        }

        /// <summary>
        /// The second argument is ignored, and the first thumbnail in list order that contains the
        /// point is returned.
        /// </summary>
        public ICanvasElement HitTest(EVector point, bool handleStrokesAsFilled)
        {
            foreach ( MyCloudDialogItem item in Thumbnails )
            {
                if ( item.HitTest(point) )
                {
                    return item;
                }
            }
            return null;
        }
        
        /// <summary>
        /// A new opening starts with no selection and lays out whatever results are already
        /// buffered.
        /// </summary>
        public virtual void Open()
        {
            SelectedItems.Clear();
            ArrangeResults();
        }

        protected virtual void ArrangeResults()
        {
            // The items of an earlier arrangement are replaced, not added to.
            Thumbnails.Clear();
            int i = 0;
			foreach ( MyCloudImageElement img in ResultBuffer )
	        {
                MyCloudDialogItem item = new MyCloudDialogItem(InnerFactory, img.ImageInfo.Title, ItemSize, img);
                // Three columns: for i = 4 the column is 4 % 3 = 1 and the row is floor(4 / 3) =
                // 1, giving 235,133 before the extra 16 on x; this adds to the 0,30 that each
                // item's constructor already applies.
                item.Transform.DoTranslate((ItemSize.Width + HMargin) * (i % 3), (ItemSize.Height + VMargin) * Math.Floor(i/3.0));
                item.Transform.DoTranslate(16,0);
                Thumbnails.Add(item);
                i++;
            }
            
            OnArrangeFinished();
            
            // Thumbnails download one after another off the calling thread, and each finished item
            // is reported on that worker thread. It goes through its own copy of the items, as a
            // new search clears the list meanwhile.
            MyCloudDialogItem[] items = Thumbnails.ToArray();
            BackgroundWorker bgWorker = new BackgroundWorker();
            bgWorker.DoWork += ( e, h ) =>
            {
                foreach ( MyCloudDialogItem item in items )
                {
                    item.LoadThumb();
                    OnDownloadImageFinished(item);
                }
            };
            
            bgWorker.RunWorkerAsync();
        }

        public virtual void PerformSearch(string keyword)
        {
            PerformSearch(keyword, false);
        }

        public virtual void PerformSearch(string keyword, bool isOpened)
        {
            // A new keyword always starts a new search object, while Next keeps the current one.
            MyCloudSearch = new MyCloudSearchFacade(keyword);
            PerformAsyncSearch(isOpened);
        }

        public virtual void Next()
        {
            // Nothing happens until a first search has been made.
            if ( MyCloudSearch != null )
            {
                PerformAsyncSearch(true);
            }
        }

        protected virtual void PerformAsyncSearch(bool isOpened)
        {
            BackgroundWorker bgWorker = new BackgroundWorker();
            // The buffers are cleared on the worker thread before the search runs, and a failure
            // leaves the exception message in StatusText with Success false.
            bgWorker.DoWork += ( e, h ) =>
            {
                StatusText.Text = "Searching...";
                ResultBuffer.Clear();
                Thumbnails.Clear();
                OnSearchStarted();
                try
                {
                    foreach ( CloudImageInfo element in MyCloudSearch.Next(18) )
                    {
                        MyCloudImageElement img = new MyCloudImageElement(element, InnerFactory);
                        ResultBuffer.Add(img);
                    }
                    Success = true;
                }
                catch ( Exception ex )
                {
                    StatusText.Text = ex.Message;
                    Success = false;
                }
            };
            // The completion handler raises SearchFinished whether or not the search succeeded,
            // then arranges the results only when the dialog was open.
            bgWorker.RunWorkerCompleted += ( e, h ) =>
            {
                if ( Success )
                {
                    StatusText.Text = "";
                }
                
                OnSearchFinished();
                
                if ( isOpened )
                {
                    ArrangeResults();
                }
            };
            bgWorker.RunWorkerAsync();
        }

        protected virtual void OnSearchStarted () {}

        /// <summary>
        /// With no PickFinished subscriber nothing happens and the selection is kept.
        /// </summary>
        protected virtual void OnPickFinished()
        {
            if ( PickFinished != null )
            {
                List<ICanvasElement> finishedresults = new List<ICanvasElement>();
                foreach ( MyCloudDialogItem element in SelectedItems )
                {
                    // Reading FullImage starts the full download and returns a placeholder at
                    // once, so the dialog's FullDownloadFinished tells listeners when each real
                    // image has arrived.
                    element.FullDownloadFinished += (sender, e)=>
                    {
                        if ( FullDownloadFinished != null )
                        {
                            FullDownloadFinished.Invoke(sender,e);
                        }
                    };
                    IImageElement img = element.FullImage;
                    finishedresults.Add(img);
                }
                // The lists are cleared only after the handlers have received the images.
                PickFinished.Invoke(this, new ImagePickFinishedEventArgs(finishedresults));
                Thumbnails.Clear();
				SelectedItems.Clear();
				ResultBuffer.Clear();
            }
        }

        protected virtual void OnSearchFinished()
        {
            if ( SearchFinished != null )
            {
                // Subscribers get null for both the sender and the arguments.
                SearchFinished.Invoke(null, null);
            }
        }

        protected virtual void OnArrangeFinished()
        {
        }

        protected virtual void OnDownloadImageFinished(MyCloudDialogItem item)
        {
        }
    }
}
