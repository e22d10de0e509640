/*
 * Wraps a native library named QtUI through P/Invoke and gives the rest of the program one managed
 * object for drawing, windows, dialogs and user input. Native drawing objects (buffers, contexts,
 * paths, images) travel as IntPtr handles that callers get from the Create/Load methods, pass to
 * the drawing methods, and release through the matching Close/Dispose methods. Run must be called
 * first: it hands managed delegates to native code as callbacks, then calls Start while a
 * background worker sets HasStarted and triggers the layer start after 300 ms. Most wrappers check
 * HasStarted and do nothing or return IntPtr.Zero until then. Native callbacks come back in as the
 * public events declared here.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;
using ComponentLayer;
using ComponentLayer.Attributes;
using ComponentLayer.Elements.Interface;
using TELVAREN.Tools;
using TELVAREN.Tools.Maths;

namespace TELVAREN.IntelliSpace.Qt
{
	/// <summary>
	/// Reached only through Instance, because the constructor is private.
	/// </summary>
	public class QtInterface
	{
		private static QtInterface _Instance;
		/// <summary>
		/// The instance is created on the first read of Instance and reused for every later read.
		/// </summary>
		public static QtInterface Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new QtInterface();
				}
				return QtInterface._Instance;
			}
		}

		//QtInterface functions
		[DllImport("QtUI")]
		private static extern void Start();
		[DllImport("QtUI")]
		private static extern void QToggleRecordBtn();
		[DllImport("QtUI")]
		private static extern void QToCanvas();
		[DllImport("QtUI")]
		private static extern void DrawRect(int x, int y);
		/// <summary>
		/// Each Set...Callback receives a raw function pointer made from a managed delegate in Run;
		/// native code can call it at any later time, so the delegate behind it must stay
		/// reachable.
		/// </summary>
		[DllImport("QtUI")]
		private static extern void SetDialogClosedCallback (IntPtr del);
		[DllImport("QtUI")]
		private static extern void SetCloudSearchRequestedCallback (IntPtr del);
		[DllImport("QtUI")]
		private static extern void SetCloudImagePickedCallback (IntPtr del);
		[DllImport("QtUI")]
		private static extern void SetStampPickedCallback (IntPtr del);
		[DllImport("QtUI")]
		private static extern void SetPointerCallback (IntPtr pcb);
		[DllImport("QtUI")]
		private static extern void SetButtonClickedCallback (IntPtr pcb);
		[DllImport("QtUI")]
		private static extern void SetTextEditFinishedCallback (IntPtr pcb);
		[DllImport("QtUI")]
		private static extern void SetWidgetMovedCallback (IntPtr pcb);
		[DllImport("QtUI")]
		private static extern void SetPageSelectedCallback (IntPtr pcb);
		[DllImport("QtUI")]
		private static extern void SetContextItemSelectedCallback (IntPtr pcb);
		[DllImport("QtUI")]
		private static extern void SetExitingCallback (IntPtr pcb);
		[DllImport("QtUI")]
		private static extern void SetFilenamePickedCallback (IntPtr pcb);

		/// <summary>
		/// Colour channels arrive here alpha first (a, r, g, b), while QDrawPath, QDrawText,
		/// QClearCanvas and the live drawing calls take alpha last.
		/// </summary>
		[DllImport("QtUI")]
		private static extern IntPtr QCreateBuffer (int width, int height, int a, int r, int g, int b);
		[DllImport("QtUI")]
		private static extern IntPtr QCreateContext(IntPtr buffer);
		[DllImport("QtUI")]
		private static extern IntPtr QCreatePath();
		[DllImport("QtUI")]
		private static extern void QMoveTo(IntPtr path, double x, double y);
		[DllImport("QtUI")]
		private static extern void QLineTo(IntPtr path, double x, double y);
		[DllImport("QtUI")]
		private static extern void QDrawPath(IntPtr ctx, IntPtr path, int r, int g, int b, int a, double thickness, int br, int bg, int bb, int ba, int penstyle);
		[DllImport("QtUI")]
		private static extern void QDrawBuffer(IntPtr ctx, IntPtr otherBuffer, double rotation, double scaleX, double scaleY, double translateX, double translateY, bool lowQuality);
		[DllImport("QtUI")]
		private static extern void QDrawClippedBuffer(IntPtr ctx, IntPtr otherBuffer, int clipx, int clipy, int clipw, int cliph);
		[DllImport("QtUI")]
		private static extern void QDrawCanvas(IntPtr buffer, int clipx, int clipy, int clipw, int cliph, double angle, double scaleX, double scaleY, int translateX, int translateY, bool lowQuality);
		[DllImport("QtUI")]
		private static extern void QCloseContext(IntPtr ctx);
		[DllImport("QtUI")]
		private static extern void QDisposeBuffer(IntPtr p);
		[DllImport("QtUI")]
		private static extern void QDisposeContext(IntPtr p);
		[DllImport("QtUI")]
		private static extern void QDisposePath(IntPtr p);
		[DllImport("QtUI")]
		private static extern void QClosePath(IntPtr p);

		[DllImport("QtUI")]
		private static extern void QClearCanvas(int x, int y, int w, int h, int r, int g, int b, int a);
		[DllImport("QtUI")]
		private static extern void QCurveTo(IntPtr path, double x1, double y1, double x2, double y2, double x3, double y3);
		[DllImport("QtUI")]
		private static extern void QLiveCurveTo(double x1, double y1, double x2, double y2, double x3, double y3, int r, int g, int b, int a, double thickness, int capstyle);
		[DllImport("QtUI")]
		private static extern void QLiveLineTo(double x1, double y1, double x2, double y2, int r, int g, int b, int a, double thickness);
		[DllImport("QtUI")]
		private static extern void QArcTo(IntPtr path, double x, double y, double w, double h, double a, double alen);

		/// <summary>
		/// bytes is a raw address plus length, so the managed array must stay pinned for the whole
		/// call; width and height of the loaded image come back through the out parameters.
		/// </summary>
		[DllImport("QtUI")]
		private static extern IntPtr QLoadImage(IntPtr bytes, int length, string format, int maxW, int maxH, out int outWidth, out int outHeight);
		[DllImport("QtUI")]
		private static extern void QDrawText(IntPtr context, string text, string font, double x, double y, int r, int g, int b, int a, int thickness, bool isBold, bool isItalic, bool isUnderline);
		[DllImport("QtUI")]
		private static extern void QGetTextSize(IntPtr context, string text, string font, int pointSize, bool isBold, bool isItalic, bool isUnderline, out int width, out int height);

		/// <summary>
		/// The array is marshalled together with an explicit count, so length must match the number
		/// of entries in items.
		/// </summary>
		[DllImport("QtUI")]
		private static extern void QSetContextMenu(string[] items, int length, int x, int y);
		[DllImport("QtUI")]
		private static extern void QHideContextMenu();
		[DllImport("QtUI")]
		private static extern void QAddPage();
		[DllImport("QtUI")]
		private static extern void QUpdate(int x, int y, int w, int h);
		[DllImport("QtUI")]
		private static extern bool QSavePixmap(IntPtr buffer, string filename, string format);
		[DllImport("QtUI")]
		private static extern bool QGetScreenSize(out int w, out int h);
		[DllImport("QtUI")]
		private static extern IntPtr QMakeScreenshot(int x, int y, int w, int h);

		[DllImport("QtUI")]
		private static extern IntPtr QClipBuffer(IntPtr path, IntPtr buffer);

		[DllImport("QtUI")]
		private static extern void QSetMaingridVisible(bool isTrue);

		/// <summary>
		/// Returns a pointer to data read from the buffer, with its byte count written to size.
		/// </summary>
		[DllImport("QtUI")]
		private static extern IntPtr QReadData(IntPtr buffer, out int size);

		[DllImport("QtUI")]
		private static extern void QShowCloudDialog(string keyword);
		[DllImport("QtUI")]
		private static extern void QCloudDialogLoadImages(string urldata1, string urldata2, string urldata3);
		[DllImport("QtUI")]
		private static extern void QLoadingCloudImageFinished(string url);
		[DllImport("QtUI")]
		private static extern void QSetBackgroundStyle(int id, int r, int g, int b, int a, double thickness);

		[DllImport("QtUI")]
		private static extern void SetColorChangedCallback (IntPtr pcb);
		[DllImport("QtUI")]
		private static extern void QColorAt(int x, int y);

		[DllImport("QtUI")]
		private static extern void QShowMessageBox(string text);
		[DllImport("QtUI")]
		private static extern void QShowVideo(string url);

		// EyeSIGHT
		[DllImport("QtUI")]
		public static extern void QStreamToEyeSIGHT(IntPtr data, int w, int h);
		/// <summary>
		/// Public externs in this group are called directly by other code, without the HasStarted
		/// checks that the wrapper methods below apply.
		/// </summary>
		[DllImport("QtUI")]
		public static extern void QDisposeByteArray(IntPtr data);
		[DllImport("QtUI")]
		public static extern void QOpenEyeSIGHT();

		[DllImport("QtUI")]
		public static extern void QShowOpenFileDialog(string filter);

		[DllImport("QtUI")]
		public static extern void QShowSaveFileDialog(string filter);

		//open web GUI
		[DllImport("QtUI")]
		public static extern void QOpenWebBrowser();
		[DllImport("QtUI")]
		public static extern void QProcessEvents();

		[DllImport("QtUI")]
		public static extern void QSetCanvasVisible(bool isVisible);
		[DllImport("QtUI")]
		public static extern void QShowTextEditor(int x, int y);
		[DllImport("QtUI")]
		public static extern void QOpenRulerUnitDialog();

		[DllImport("QtUI")]
		public static extern void QSetPageNumber(int no);
		[DllImport("QtUI")]
		public static extern void QOpenMessageDialog(string message);
		[DllImport("QtUI")]
		public static extern void QExit();

		[DllImport("QtUI")]
		public static extern void QSelectButton(int id);
		[DllImport("QtUI")]
		public static extern void QShowTextEditorConfigured(int x, int y, int r, int g, int b, string text, string fontFamily, int pointSize, bool isBold, bool isItalic, bool isUnderline);

		[DllImport("QtUI")]
		public static extern void QDrawRect(double x, double y, double width, double height);
		[DllImport("QtUI")]
		public static extern void QRemoveLastPage();

		[DllImport("QtUI")]
		private static extern void QSetIsMakingScreenshot(bool isMaking);
		[DllImport("QtUI")]
		public static extern void QActivateWindow();

		//properties
		public bool HasStarted
		{
			// Only the worker started in Run sets this, so it stays false until about 300 ms after
			// Run begins.
			get;
			private set;
		}

		//event
		public event PointerEventHandler PointerUpdate;
		public event PointerEventHandler WidgetMoved;
		public event ButtonClickedEventHandler ButtonClickedUpdate;
		/// <summary>
		/// Both events carry one int index, matching the single-int native callback shared with
		/// button clicks.
		/// </summary>
		public event IndexSelectedEventHandler PageSelected, ContextMenuItemSelected;
		public event StringEventHandler CloudSearchRequested, CloudImagePicked;
		public event StringEventHandler StampPicked;
		public event StringEventHandler FilenamePicked;
		public event EventHandler Exiting;
		public event ColorChangedEventHandler ColorChanged;
		public event TextEditFinishedEventhandler TextEditFinished;
		public event DialogClosedEventHandler DialogClosed;

		//delegate
		private delegate void PointerCBDelegate(int id, int type, double x, double y);
		/// <summary>
		/// The marshaller builds the native call frame from these signatures, so each one must
		/// match what the native side passes to its callback.
		/// </summary>
		private delegate void VoidCBDelegate();
		private delegate void TextEditFinishedCBDelegate(string text, double x, double y, int pointSize, string fontFamily, bool isBold, bool isItalic, bool isUnderline);
		private delegate void ButtonClickedCBDelegate(int id);
		private delegate void StringCBDelegate(string keyword);
		/// <summary>
		/// Used for two callbacks: colour changes (a, r, g, b) and dialog closing (id, accepted,
		/// result, arg).
		/// </summary>
		private delegate void QuadIntCBDelegate(int a, int r, int g, int b);


		//members
		public int NumDropInputs;
		private int NumInputs;
		private Stack<PointerEventArgs> PointerInputs = new Stack<PointerEventArgs>();
		/// <summary>
		/// Keeps every delegate handed to native code reachable from this singleton; without it the
		/// locals in Run could be collected and native code would call freed thunks.
		/// </summary>
		private Delegate[] Callbacks;

		//constructor
		private QtInterface ()
		{
			// HasStarted begins false so that the wrappers drop calls made before the native
			// window is ready.
			HasStarted = false;
		}

		//public methods
		public void Run()
		{
			// Each delegate is bound to this instance, so native callbacks are routed to the
			// singleton's event-raising methods.
			PointerCBDelegate pointercb = new PointerCBDelegate(this.PointerCB);
			PointerCBDelegate widgetmovedcb = new PointerCBDelegate(this.WidgetMovedCB);
			ButtonClickedCBDelegate buttonclickedcb = new ButtonClickedCBDelegate(this.ButtonClickedCB);
			// Page and context-menu selection reuse the button delegate type because all three
			// receive a single int.
			ButtonClickedCBDelegate pageselectedcb = new ButtonClickedCBDelegate(this.PageSelectedCB);
			ButtonClickedCBDelegate contextItemSelectedcb = new ButtonClickedCBDelegate(this.ContextMenuItemSelectedCB);
			StringCBDelegate cloudsearchrequestedcb = new StringCBDelegate(this.CloudSearchRequestedCB);
			StringCBDelegate cloudimagepickedcb = new StringCBDelegate(this.CloudImagePickedCB);
			StringCBDelegate stamppickedcb = new StringCBDelegate(this.StampPickedCB);
			VoidCBDelegate exitingcb = new VoidCBDelegate(this.ExitingCB);
			QuadIntCBDelegate colorChanged = new QuadIntCBDelegate(this.ColorChangedCB);
			StringCBDelegate filenamePicked = new StringCBDelegate(this.FilenamePickedCB);
			QuadIntCBDelegate dialogClosed = new QuadIntCBDelegate(this.DialogClosedCB);
			TextEditFinishedCBDelegate textEditFinished = new TextEditFinishedCBDelegate(this.TextEditFinishedCB);
			// Held for as long as the window runs, so the collector never frees what native code calls.
			Callbacks = new Delegate[] { pointercb, widgetmovedcb, buttonclickedcb, pageselectedcb, contextItemSelectedcb, cloudsearchrequestedcb,
				cloudimagepickedcb, stamppickedcb, exitingcb, colorChanged, filenamePicked, dialogClosed, textEditFinished };

			//set callbacks
			SetPointerCallback(Marshal.GetFunctionPointerForDelegate(pointercb));
			// Registration happens before Start, so native code already holds every callback when
			// the window starts.
			SetButtonClickedCallback(Marshal.GetFunctionPointerForDelegate(buttonclickedcb));
			SetPageSelectedCallback(Marshal.GetFunctionPointerForDelegate(pageselectedcb));
			SetContextItemSelectedCallback(Marshal.GetFunctionPointerForDelegate(contextItemSelectedcb));
			SetCloudSearchRequestedCallback(Marshal.GetFunctionPointerForDelegate(cloudsearchrequestedcb));
			SetCloudImagePickedCallback(Marshal.GetFunctionPointerForDelegate(cloudimagepickedcb));
			SetExitingCallback(Marshal.GetFunctionPointerForDelegate(exitingcb));
			// Widget moves share the pointer signature (id, type, x, y) and are sent through
			// WidgetMovedCB instead of PointerCB.
			SetWidgetMovedCallback(Marshal.GetFunctionPointerForDelegate(widgetmovedcb));
			SetColorChangedCallback(Marshal.GetFunctionPointerForDelegate(colorChanged));
			SetFilenamePickedCallback(Marshal.GetFunctionPointerForDelegate(filenamePicked));
			SetTextEditFinishedCallback(Marshal.GetFunctionPointerForDelegate(textEditFinished));
			SetDialogClosedCallback(Marshal.GetFunctionPointerForDelegate(dialogClosed));
			SetStampPickedCallback(Marshal.GetFunctionPointerForDelegate(stamppickedcb));

			//start a thread
			System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
            // The worker runs on a thread-pool thread, so HasStarted is written from that thread
            // and read from whatever threads call the wrappers.
            worker.DoWork += (object sender, System.ComponentModel.DoWorkEventArgs e) =>
            {
				// A fixed 300 ms delay, not a signal from native code, decides when HasStarted
				// becomes true.
				System.Threading.Thread.Sleep(300);
				HasStarted = true;
				// The window can be drawn on now: the draw loop starts and shows the page.
				LayerFacade.Instance.TriggerStart();
			};
			// The worker is queued before Start is called, so the flag can change while Start is
			// still running on the calling thread.
			worker.RunWorkerAsync();
			Start();
		}

		/// <summary>
		/// Native x and y become an EVector; the sender is this instance, unlike WidgetMovedCB,
		/// which sends null.
		/// </summary>
		private void PointerCB(int id, int type, double x, double y)
		{
			if (this.PointerUpdate != null)
			{
				PointerUpdate(this, new PointerEventArgs(id, type, new EVector(x,y)));
			}
		}

		/// <summary>
		/// Both outs are set to 0 first so they are defined on the early return, where IntPtr.Zero
		/// means no image.
		/// </summary>
		public IntPtr LoadImage(byte[] bytes, string format, int maxW, int maxH, out int w, out int h)
		{
			w = 0;
			h = 0;
			if (!HasStarted)
			{
				return IntPtr.Zero;
			}
			// Pinning stops the collector from moving the array while native code reads it; the
			// pin is released right after the call, so the address is valid only during
			// QLoadImage.
			GCHandle data = GCHandle.Alloc(bytes, GCHandleType.Pinned);
			var pinned = data.AddrOfPinnedObject();
			var img = QLoadImage(pinned, bytes.Length, format, maxW, maxH, out w, out h);
			data.Free();
			return img;
		}

		/// <summary>
		/// Returns IntPtr.Zero both before start and for a zero buffer, so callers see one failure
		/// value for either case.
		/// </summary>
		public IntPtr CreateContext(IntPtr buffer)
		{
			if (!HasStarted || buffer == IntPtr.Zero)
			{
				return IntPtr.Zero;
			}
			return QCreateContext(buffer);
		}

		/// <summary>
		/// No HasStarted check here; the rectangle is truncated toward zero, so X 10.7 and Width
		/// 5.9 are sent as 10 and 5.
		/// </summary>
		public void Update(ERectangle dirty)
		{
			QUpdate((int)dirty.X, (int)dirty.Y, (int)dirty.Width, (int)dirty.Height);
		}

		public void AddPage()
		{
			if(!HasStarted)
			{
				return;
			}
			QAddPage();
		}

		public void HideContextMenu()
		{
			if(!HasStarted)
			{
				return;
			}
			QHideContextMenu();
		}

		/// <summary>
		/// The list is copied to an array and its Count passed as the length; the position is
		/// truncated to whole pixels.
		/// </summary>
		public void SetContextMenu(List<string> items, EVector p)
		{
			if (!HasStarted)
			{
				return;
			}
			QSetContextMenu(items.ToArray(), items.Count, (int)p.X,  (int)p.Y);
		}

		/// <summary>
		/// Checks only for a zero handle, not HasStarted, so a context can still be closed after
		/// the flag changes.
		/// </summary>
		public void CloseContext(IntPtr ctx)
		{
			if (ctx == IntPtr.Zero)
			{
				return;
			}
			QCloseContext(ctx);
		}

		/// <summary>
		/// Before start this returns IntPtr.Zero, and the drawing methods that check for a zero
		/// handle then skip it.
		/// </summary>
		public IntPtr CreateBuffer(int width, int height, EColor c)
		{
			if (!HasStarted)
			{
				return IntPtr.Zero;
			}
			return QCreateBuffer(width, height, c.A, c.R, c.G, c.B);
		}

		/// <summary>
		/// Creates a path even before start, while MoveTo, LineTo and the other path methods do
		/// nothing until HasStarted is true.
		/// </summary>
		public IntPtr CreatePath()
		{
			return QCreatePath();
		}

		/// <summary>
		/// A null colour skips drawing, because its channels are read for the native call.
		/// </summary>
		public void DrawText(IntPtr ctx, string text, string font, EVector pos, EColor c, int thickness, bool isBold, bool isItalic, bool isUnderline)
		{
			if (!HasStarted)
			{
				return;
			}
			if (c == null)
			{
				return;
			}
			QDrawText(ctx, text, font, pos.X, pos.Y, c.R, c.G, c.B, c.A, thickness, isBold, isItalic, isUnderline);
		}

		/// <summary>
		/// Strokes the path with no fill colour and a solid pen by delegating to the full overload.
		/// </summary>
		public void DrawPath(IntPtr ctx, IntPtr path, EColor c, double thickness)
		{
			if (!HasStarted)
			{
				return;
			}
			DrawPath(ctx, path, c, thickness, null, PenStyle.Solid);
		}


		/// <summary>
		/// A null fill is replaced before the context and colour checks, so the native call always
		/// receives four fill ints, here all -1.
		/// </summary>
		public void DrawPath(IntPtr ctx, IntPtr path, EColor c, double thickness, EColor fillColor, PenStyle penstyle)
		{
			if (!HasStarted)
			{
				return;
			}
			if (fillColor == null)
			{
				fillColor = new EColor(-1, -1, -1, -1);
			}
			if (ctx == IntPtr.Zero || c == null)
			{
				return;
			}
			QDrawPath(ctx, path, c.R, c.G, c.B, c.A, thickness, fillColor.R, fillColor.G, fillColor.B, fillColor.A, (int)penstyle);
		}

		/// <summary>
		/// No HasStarted check; the native out values become the ESize as returned.
		/// </summary>
		public ESize GetTextSize (IntPtr context, string text, string font, int pointSize, bool isBold, bool isItalic, bool isUnderline)
		{
			int w, h;
			QGetTextSize(context, text, font, pointSize, isBold, isItalic, isUnderline, out w, out h);
			return new ESize(w, h);
		}

		/// <summary>
		/// MoveTo, LineTo, CurveTo, ClosePath and ArcTo add to a path handle from CreatePath;
		/// DrawPath later renders it into a context.
		/// </summary>
		public void MoveTo(IntPtr path, EVector v)
		{
			if (!HasStarted)
			{
				return;
			}
			QMoveTo(path, v.X, v.Y);
		}

		public void LineTo(IntPtr path, EVector v)
		{
			if (!HasStarted)
			{
				return;
			}
			QLineTo(path, v.X, v.Y);
		}

		public void CurveTo(IntPtr path, EVector v1, EVector v2, EVector v3)
		{
			if (!HasStarted)
			{
				return;
			}
			QCurveTo(path, v1.X, v1.Y, v2.X, v2.Y, v3.X, v3.Y);
		}

		/// <summary>
		/// Draws straight away with no path handle; the PenStyle value goes into the native
		/// argument named capstyle.
		/// </summary>
		public void LiveCurveTo(EVector v1, EVector v2, EVector v3, EColor c, double thickness, PenStyle pen)
		{
			if (!HasStarted)
			{
				return;
			}
			QLiveCurveTo(v1.X, v1.Y, v2.X, v2.Y, v3.X, v3.Y, c.R, c.G, c.B, c.A, thickness, (int)pen);
		}

		public void LiveLineTo(EVector v1, EVector v2, EColor c, double thickness)
		{
			if (!HasStarted)
			{
				return;
			}
			QLiveLineTo(v1.X, v1.Y, v2.X, v2.Y, c.R, c.G, c.B, c.A, thickness);
		}

		public void ClosePath(IntPtr path)
		{
			if (!HasStarted)
			{
				return;
			}
			QClosePath(path);
		}

		/// <summary>
		/// Nothing happens for a null colour or an empty rectangle, so a 0 by 50 area is skipped
		/// before any native call.
		/// </summary>
		public void ClearCanvas(ERectangle dirty, EColor c)
		{
			if (!HasStarted || c == null || dirty.Width <= 0 || dirty.Height <= 0)
			{
				return;
			}
			QClearCanvas((int)dirty.X, (int)dirty.Y, (int)dirty.Width, (int)dirty.Height, c.R, c.G, c.B, c.A);
		}

		/// <summary>
		/// Draws with an identity transform: rotation 0, scale 1 by 1, no translation, full
		/// quality.
		/// </summary>
		public void DrawBuffer(IntPtr context, IntPtr otherBuffer)
		{
			if (!HasStarted)
			{
				return;
			}
			QDrawBuffer(context, otherBuffer, 0, 1, 1, 0, 0, false);
		}

		/// <summary>
		/// Copies only the dirty rectangle of otherBuffer; a zero buffer or empty rectangle is
		/// skipped.
		/// </summary>
		public void DrawBuffer(IntPtr context, IntPtr otherBuffer, ERectangle dirty)
		{
			if (!HasStarted || otherBuffer == IntPtr.Zero || dirty.Width <= 0 || dirty.Height <= 0)
			{
				return;
			}
			QDrawClippedBuffer(context, otherBuffer, (int)dirty.X, (int)dirty.Y, (int)dirty.Width, (int)dirty.Height);
		}

		public void DrawBuffer(IntPtr context, IntPtr otherBuffer, double rotation, double scaleX, double scaleY, double translateX, double translateY, bool lowQuality)
		{
			if (!HasStarted || otherBuffer == IntPtr.Zero)
			{
				return;
			}
			QDrawBuffer(context, otherBuffer, rotation, scaleX, scaleY, translateX, translateY, lowQuality);
		}

		/// <summary>
		/// Same as the full overload with lowQuality set to false.
		/// </summary>
		public void DrawBuffer(IntPtr context, IntPtr otherBuffer, double rotation, double scaleX, double scaleY, double translateX, double translateY)
		{
			DrawBuffer(context, otherBuffer, rotation, scaleX, scaleY, translateX, translateY, false);
		}

		/// <summary>
		/// Renders the buffer to the window canvas, clipped to dirty; translation is in whole
		/// pixels, and lowQuality is always sent as false.
		/// </summary>
		public void DrawCanvas(IntPtr buffer, ERectangle dirty, double angle, double scaleX, double scaleY, int transX, int transY)
		{
			if (!HasStarted || buffer == IntPtr.Zero || dirty.Width <= 0 || dirty.Height <= 0)
			{
				return;
			}

			QDrawCanvas(buffer, (int)dirty.X, (int)dirty.Y, (int)dirty.Width, (int)dirty.Height, angle, scaleX, scaleY, transX, transY, false);
		}

		/// <summary>
		/// The handle named context is forwarded as the path argument of QArcTo, so it must be a
		/// path from CreatePath.
		/// </summary>
		public void ArcTo(IntPtr context, EVector pos, ESize size, double a, double alen)
		{
			if (!HasStarted)
			{
				return;
			}
			QArcTo(context, pos.X, pos.Y, size.Width, size.Height, a, alen);
		}

		/// <summary>
		/// Disposal is skipped before start, so a handle released then is not passed to native
		/// code.
		/// </summary>
		public void DisposeBuffer(IntPtr p)
		{
			if (!HasStarted)
			{
				return;
			}
			QDisposeBuffer(p);
		}

		public void DisposePath(IntPtr p)
		{
			if (!HasStarted)
			{
				return;
			}
			QDisposePath(p);
		}

		public void DisposeContext(IntPtr p)
		{
			if (!HasStarted)
			{
				return;
			}
			QDisposeContext(p);	
		}

		//internal listener method
		private long MilliSeconds()
		{
			// Local time, so the result counts milliseconds since year 1 in the local clock;
			// integer division drops sub-millisecond ticks, e.g. 25,000 ticks give 2.
			DateTime t = DateTime.Now;
			return t.Ticks / 10000; // convert 100-nanosecond ticks to milliseconds
		}

		/// <summary>
		/// Handlers of Exiting run first and the recognition server is stopped after they return;
		/// the event args are null.
		/// </summary>
		private void ExitingCB()
		{
			if (Exiting != null)
			{
				Exiting(this, null);
			}
			HandwritingRecognitionHelper.StopRecognitionServer();
		}

		/// <summary>
		/// The native int is cast to ButtonType without a range check, so an undefined id reaches
		/// handlers as its numeric value.
		/// </summary>
		private void ButtonClickedCB(int id)
		{
			if (ButtonClickedUpdate != null)
			{
				ButtonClickedUpdate(this, new ButtonClickedEventArgs((ButtonType)id));
			}
		}

		private void PageSelectedCB(int index)
		{
			if (this.PageSelected != null)
			{
				this.PageSelected(this, new IndexSelectedEventArgs(index));
			}
		}

		private void ContextMenuItemSelectedCB(int index)
		{
			if (this.ContextMenuItemSelected != null)
			{
				this.ContextMenuItemSelected(this, new IndexSelectedEventArgs(index));
			}
		}

		private void CloudSearchRequestedCB(string keyword)
		{
			if (CloudSearchRequested != null)
			{
				CloudSearchRequested(this, keyword);
			}
		}

		private void CloudImagePickedCB(string url)
		{
			if (CloudImagePicked != null)
			{
				CloudImagePicked(this, url);
			}
		}

		private void StampPickedCB(string url)
		{
			if (StampPicked != null)
			{
				StampPicked(this, url);
			}
		}

		/// <summary>
		/// accepted arrives as an int, not a bool, and all four values are passed on unchanged.
		/// </summary>
		private void DialogClosedCB(int dialogId, int accepted, int result, int arg)
        {
			if (DialogClosed != null)
			{
				DialogClosed(this, new DialogClosedEventArgs(dialogId, accepted, result, arg));
			}
		}

		private void FilenamePickedCB(string filename)
		{
			if (FilenamePicked != null)
			{
				FilenamePicked(this, filename);
			}
		}

		private void TextEditFinishedCB(string text, double x, double y, int pointSize, string fontFamily, bool isBold, bool isItalic, bool isUnderline)
		{
			if (TextEditFinished != null)
			{
				TextEditFinished(this, new TextEditFinishedArgs(text, x, y, pointSize, fontFamily, isBold, isItalic, isUnderline));
			}
		}

		/// <summary>
		/// No HasStarted check; the native bool result is returned unchanged.
		/// </summary>
		public bool SaveBuffer(IntPtr buffer, string filename, string format)
        {
			return QSavePixmap(buffer, filename, format);
		}

		/// <summary>
		/// The bool returned by the native call is ignored; whatever w and h it wrote become the
		/// size.
		/// </summary>
		public ESize GetScreenSize()
        {
			int w, h;
			QGetScreenSize(out w, out h);
			return new ESize(w, h);
		}

		/// <summary>
		/// A zero or negative size returns IntPtr.Zero without calling native code; other values
		/// are truncated to whole pixels.
		/// </summary>
		public IntPtr MakeScreenshot(ERectangle rect)
        {
			if (rect.Width <= 0 || rect.Height <= 0)
            {
				return IntPtr.Zero;
            }

			return QMakeScreenshot((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
		}

		public IntPtr ClipBuffer(IntPtr path, IntPtr buffer)
        {
			return QClipBuffer(path, buffer);
		}

		public void SetMaingridVisible(bool isTrue)
        {
			QSetMaingridVisible(isTrue);
        }

		/// <summary>
		/// size is preset only to satisfy the out rule; the native call overwrites it.
		/// </summary>
		public IntPtr ReadData(IntPtr buffer, out int size)
        {
			size = 0;
			return QReadData(buffer, out size);
        }

		public void ShowCloudDialog(string keyword)
        {
			QShowCloudDialog(keyword);
        }

		public void CloudDialogLoadImages(string urldata1, string urldata2, string urldata3)
        {
			QCloudDialogLoadImages(urldata1, urldata2, urldata3);
        }

		public void LoadingCloudImageFinished(string url)
        {
			QLoadingCloudImageFinished(url);
        }

		/// <summary>
		/// Raised with a null sender, so handlers cannot rely on the sender to reach this instance.
		/// </summary>
		public void WidgetMovedCB(int id, int type, double x, double y)
		{
			if (this.WidgetMoved != null)
			{
				WidgetMoved(null, new PointerEventArgs(id, type, new EVector(x, y)));
			}
		}

		public void ToCanvas()
		{
			QToCanvas();
		}

		public void ToggleRecordBtn()
		{
			QToggleRecordBtn();
		}

		public void SetBackgroundStyle(PageBackgroundStyle style, EColor c, double thickness)
		{
			QSetBackgroundStyle((int)style, c.R, c.G, c.B, c.A, thickness);
		}

		/// <summary>
		/// Arguments arrive alpha first and are passed to EColor in the same order.
		/// </summary>
		public void ColorChangedCB(int a, int r, int g, int b)
		{
			if (this.ColorChanged != null)
			{
				this.ColorChanged(this, new EColor(a, r, g, b));
			}
		}

		public void ColorAt(EVector v)
		{
			QColorAt((int)v.X, (int)v.Y);
		}

		/// <summary>
		/// intern shows the box through the native library; otherwise a separate program is started
		/// from the relative path ./CyMessageDialog, which resolves against the current working
		/// directory.
		/// </summary>
		public void ShowMessageBox(string text, bool intern)
		{
			if (intern)
			{
				QShowMessageBox(text);
			}
			else
			{
				// Backslashes are doubled before quotes are escaped, so the backslash added for a
				// quote is not doubled again: a"b becomes a\"b, and null becomes an empty
				// argument.
				string escaped = text == null ? "" : text.Replace("\\", "\\\\").Replace("\"", "\\\"");
				// char 34 is a double quote, so the whole text is passed as one quoted argument.
				System.Diagnostics.Process.Start("./CyMessageDialog", (char)34 + escaped + (char)34);
			}
		}

		public void ShowVideo(string url)
        {
			QShowVideo(url);
        }

		/// <summary>
		/// No HasStarted check; the rectangle is passed as doubles, without truncation.
		/// </summary>
		public void DrawRect(ERectangle rect)
		{
			QDrawRect(rect.X, rect.Y, rect.Width, rect.Height);
		}

		public void RemoveLastPage()
        {
			QRemoveLastPage();
        }

		public void SetIsMakingScreenshot(bool isMaking)
        {
			QSetIsMakingScreenshot(isMaking);
		}
	}

	/// <summary>
	/// Carries one pointer or widget event from native code: Id and Type are the raw native ints,
	/// and Position is built from the native x and y.
	/// </summary>
	public class PointerEventArgs : EventArgs
	{
		public int Type
		{
			get;
			set;
		}
		public EVector Position
		{
			get;
			set;
		}
		public int Id
		{
			get;
			set;
		}

		public PointerEventArgs (int id, int type, EVector position)
		{
			Id = id;
			Type = type;
			Position = position;
		}
	}

	/// <summary>
	/// Type holds the native button id cast to ButtonType in ButtonClickedCB.
	/// </summary>
	public class ButtonClickedEventArgs : EventArgs
	{
		public ButtonType Type
		{
			get;
			set;
		}

		public ButtonClickedEventArgs(ButtonType type)
		{
			Type = type;
		}
	}
}
