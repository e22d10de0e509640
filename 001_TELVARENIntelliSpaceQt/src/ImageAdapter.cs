/*
 * Wraps an ImageElement so the Qt layer can treat it as a canvas element, forwarding Path, Data,
 * ScaleRatio and ClippingArea to the wrapped element. The constructors load an image from one of
 * three sources: a path, a native buffer whose bytes are read back into Data, or raw bytes.
 * LoadImage either decodes Data through QtInterface into a new native Buffer, or redraws a freshly
 * decoded image onto the existing Buffer with the current transform. Invalidate calls Init again,
 * which reloads the image, when no buffer exists yet or when RedrawBuffer is set.
 */
using System;
using  System.Runtime.InteropServices;
using ComponentLayer;
using System.IO;
using ComponentLayer.Elements;
using System.Runtime.InteropServices.ComTypes;
using ComponentLayer.Elements.Interface;
using LogicLayer;

namespace TELVAREN.IntelliSpace.Qt
{
	public class ImageAdapter : ElementAdapter, IImageElement, ISerializableElement
	{
		public event EventHandler DataChanged;

		public bool RedrawBuffer {get; set;}
		/// <summary>
		/// Reads always return 5, and assignments are discarded.
		/// </summary>
		public override double StrokeThickness {
			get { return 5; }
			set {  }
		}
		
		private ImageElement InnerImage;
		
		/// <summary>
		/// Passed as the size limits on every decode in LoadImage.
		/// </summary>
		private static int MaxWidth = 640;
		private static int MaxHeight = 480;

		public string Path {
			get {
				return InnerImage.Path;
			}
			set {
				InnerImage.Path = value;
			}
		}

		public static readonly string ImageBufferPath = "temp";
		public ComponentLayer.Elements.Interface.CanvasElement SerializableType {
			get {
				return InnerImage;
			}
		}

		#region IImageElement implementation

		public double ScaleRatio {
			get {
				return this.InnerImage.ScaleRatio;
			}
			set {
				this.InnerImage.ScaleRatio = value;
			}
		}

		#endregion

		/// <summary>
		/// With localResource the path is ignored and the empty element from the base call is kept.
		/// Otherwise a new element for the path replaces Inner. It is loaded at once unless
		/// delayedloading is set, in which case only NeedsInvalidate is set and Init is not called.
		/// </summary>
		public ImageAdapter (string path, bool localResource, bool delayedloading) : base (new ImageElement ()) {
			if (localResource) {
				InnerImage = Inner as ImageElement;
				return;
			}
			Inner = new ImageElement (path);
			InnerImage = Inner as ImageElement;
			if (!delayedloading) {
				Init (InnerImage);
			} else {
				NeedsInvalidate = true;
			}
		}

		public ImageAdapter (string path, bool localResource) : this (path, localResource, false) {}
		/// <summary>
		/// A non-zero buffer is read back through ReadData and copied into Data, so the managed
		/// element holds the same bytes. LoadImage is not called, so the existing Buffer is kept.
		/// </summary>
		public ImageAdapter (IntPtr buf, double width, double height) : base (new ImageElement ()) {
			InnerImage = Inner as ImageElement;
			Buffer = buf;
			Width = width;
			Height = height;

			if (Buffer != IntPtr.Zero) {
				int bufLength = 0;
				IntPtr ptr = QtInterface.Instance.ReadData (Buffer, out bufLength);
				byte[] bytebuf = new byte [bufLength];
				System.Runtime.InteropServices.Marshal.Copy (ptr, bytebuf, 0, bufLength);
				Data = bytebuf;
			}
		}
		/// <summary>
		/// InnerImage stays unassigned here, so Init must run before Path, Data or the other
		/// forwarding members are used.
		/// </summary>
		public ImageAdapter() : base (new ImageElement ())
		{

		}
		
		public ImageAdapter (string path) : this (new ImageElement (path))
		{

		}

		public ImageAdapter (ImageElement element) : base(element)
		{
			Init (element);
		}
		
		public ImageAdapter (byte[] data) : base (new ImageElement ())
		{
			InnerImage = Inner as ImageElement;
			Data = data;
			LoadImage ();
		}

		/// <summary>
		/// Copies exactly size bytes, so size must not exceed the readable unmanaged region.
		/// </summary>
		public static byte[] PointerToBytes (IntPtr buffer, int size)
		{
			byte[] res = new byte[size];
			Marshal.Copy (buffer, res, 0, size);
			return res;
		}

		public void Init (ImageElement element)
		{
			Inner = element;
			InnerImage = element;
			InnerImage.DownloadProgress += (sender, e) => 
			{
			};
			LoadImage();
			
			InnerImage.DataChanged += (a,b) => {
			};
		}

		private void LoadImage ()
		{
			try {
				// The format defaults to PNG when there is no path. Otherwise it comes from the
				// extension without its dot and in upper case, so "photo.jpg" gives "JPG", and CNP
				// is treated as PNG.
				string ext = "PNG";
				if (!string.IsNullOrEmpty (Path))
					ext = System.IO.Path.GetExtension (Path).Replace(".","").ToUpper();

				if (ext == "CNP")
					ext = "PNG";
				// With no buffer yet, Data is decoded into a new buffer whose size sets Width and
				// Height. Nothing happens when Data is null or empty.
				if (this.Buffer == IntPtr.Zero)
				{
					if (this.Data != null && this.Data.Length > 0) {
						
							int width, height;
							Buffer = QtInterface.Instance.LoadImage (Data, ext, MaxWidth, MaxHeight, out width, out height);
							Width = width;
							Height = height;
							HasChanged = true;
					}
				}
				else {
					// With an existing buffer, the image is decoded into a temporary pixbuf and
					// drawn onto Buffer using the transform's angle, scales and offsets.
					QtInterface qt = QtInterface.Instance;
					IntPtr context = qt.CreateContext (Buffer);
					IntPtr pixbuf = IntPtr.Zero;
					try {
						int width, height;
						pixbuf = QtInterface.Instance.LoadImage (Data, ext, MaxWidth, MaxHeight, out width, out height);
						qt.DrawBuffer (context, pixbuf, Transform.Angle, Transform.ScaleX, Transform.ScaleY, Transform.OffsetX, Transform.OffsetY);
					} finally {
						// The context is closed before it is disposed; the decoded image is freed.
						qt.CloseContext (context);
						qt.DisposeContext (context);
						qt.DisposeBuffer (pixbuf);
					}
				}
			}
			catch (Exception e) {
				// Failures are only printed to the console, so Buffer may remain zero.
				Console.WriteLine (e.Message);
				Console.WriteLine (e.StackTrace);
			}
		}

		public ShapeElement ClippingArea {
			get {
				return InnerImage.ClippingArea;
			}
			set {
				InnerImage.ClippingArea = value;
			}
		}

		public byte[] Data {
			get {
				return InnerImage.Data;
			}
			set {
				InnerImage.Data = value;
			}
		}

		public void InitImage (Stream stream) {
			InnerImage.InitImage (stream);
		}

		public void InitImage (Stream stream, long length) {
			InnerImage.InitImage (stream, length);
		}

		public override void Invalidate ()
		{
			// Reloads only when nothing has been decoded yet or a redraw was requested.
			if (Buffer == IntPtr.Zero || RedrawBuffer)
				Init (InnerImage);

		}
	}
}
