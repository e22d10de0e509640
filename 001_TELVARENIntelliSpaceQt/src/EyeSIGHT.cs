/*
 * Runs a document camera through the native capture library. Play finds the device, opens and
 * initializes it at the requested size, and starts capturing. It then launches a background thread
 * that reads YUV422 frames, converts them to RGB888 and streams them to Qt about every 30 ms.
 * Pause makes the thread idle, and a later Play resumes it. Stop ends the loop, and the thread
 * then stops capture and closes the device. MakeSnapshot and the thread read Config and YuvPointer
 * only under Lock, so their frame reads do not overlap.
 */
using Gdk;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using TELVAREN.VideoDev;

namespace TELVAREN.IntelliSpace.Qt
{
	public class EyeSIGHT
	{
		private static EyeSIGHT _Instance;
		
		public static EyeSIGHT Instance {
			get {
				if (_Instance == null) 
				{
					_Instance = new EyeSIGHT ();
				}
				return _Instance;
			}
		}
		
		[DllImport("capture")]
		private static extern IntPtr open_device(string name);
		[DllImport("capture")]
		private static extern int init_device(IntPtr conf, int width, int height);
		[DllImport("capture")]
		private static extern int start_capturing(IntPtr conf);
		[DllImport("capture")]
		private static extern IntPtr close_device(IntPtr conf);
		[DllImport("capture")]
		private static extern int uninit_device(IntPtr conf);
		[DllImport("capture")]
		private static extern int stop_capturing(IntPtr conf);
		[DllImport("capture")]
		private static extern IntPtr read_frame(IntPtr conf);
		
		[DllImport("capture")]
		private static extern IntPtr YUV422toRGB888(int width, int height, IntPtr src);
		
		[DllImport("capture")]
		private static extern IntPtr ShowVideoWindow(int width, int height);
		[DllImport("capture")]
		private static extern void DrawFrame(IntPtr window, IntPtr buffer, int width, int height, int size);
		[DllImport("capture")]
		private static extern void CloseVideoWindow(IntPtr window);
		
		/// <summary>
		/// Play sets this and Stop clears it, as does a failed start. The worker loop runs only
		/// while it is true.
		/// </summary>
		private bool Alive;
		
		private IntPtr Config;
		
		private int Width;
		private int Height;

		/// <summary>
		/// While true, the worker sleeps 300 ms per pass without reading. Play clears it and
		/// returns at once instead of reopening the device.
		/// </summary>
		private bool IsPaused = false;
		
		private String DevPath;

		public bool IsPlaying {
			get {
				return Alive;
			}
		}
		
		/// <summary>
		/// Holds the latest converted frame. The worker passes the previous one to
		/// QDisposeByteArray before converting the next.
		/// </summary>
		private IntPtr RgbPointer = IntPtr.Zero;
		private IntPtr YuvPointer = IntPtr.Zero;
		
		private Object Lock = new Object();
		
		private EyeSIGHT()
		{
		}

		/// <summary>
		/// Rescans every device and keeps the path of the last one whose name matches. DevPath
		/// stays empty if none matches, and Play reports that as not connected.
		/// </summary>
		private void Init()
		{
			this.DevPath = "";

			DeviceExplorer explorer = new DeviceExplorer();
			VideoDevice[] devices = explorer.EnumerateAllDevices();
			for (int i = 0; i < devices.Length; i++) {
				try {
					if (devices[i] != null) {
						Console.WriteLine("DEvice: Name: " + devices[i].Name+ " ID: " + devices[i].ID);
					}
					if (devices[i] != null && devices[i].Name.Contains("Solvenex EyeSIGHT")) {
						DevPath = devices[i].Path;
					}
				} catch (Exception e) {
					System.Console.WriteLine (e.Message);
					System.Console.WriteLine (e.StackTrace);
				}
			}
		}
		
		public Pixbuf MakeSnapshot()
		{
			lock (Lock) {
				// Width*Height*3 bytes, for example 921600 for 640x480. If no frame is read, this
				// zero-filled buffer is still returned.
				byte[] rgbArray = new byte[Width * Height * 3];
				YuvPointer = read_frame(Config);
				if (YuvPointer.ToInt64() == -1) {
					CheckError(-1, "Capturing from EyeSIGHT failed!");
				}
				if (YuvPointer != IntPtr.Zero) {
					Marshal.Copy(YUV422toRGB888(Width, Height, YuvPointer), rgbArray, 0, Width * Height * 3);
					Int32 mWidth;
					Int32 mHeight;
					QtInterface.Instance.LoadImage(rgbArray, "RGB24", Width, Height, out mWidth, out mHeight);
				}
				return new Pixbuf (rgbArray, Colorspace.Rgb, false, 8, Width, Height, Width * 3);
			}
		}

		public void Play(int camW, int camH)
		{
			if (IsPaused) {
				IsPaused = false;
				return;
			}
			Init ();
			if(String.IsNullOrEmpty(DevPath))
			{
				QtInterface.Instance.ShowMessageBox("Could not find EyeSIGHT document camera. Please connect it first.", false);
				return;
			}
			this.Width = camW;
			Height = camH;
			
			Alive = true;
			
			int result = -1;
			int count = 0;
			// Allows at most 11 attempts, with count running from 0 to 10.
			while (result == -1 && count <= 10) {
				Config = open_device(DevPath);
				if (Config.ToInt64() == -1) {
					this.CheckError(-1, "Could not open device.");
				}

				result = init_device(Config, camW, camH);

				if (result == -1) {
					close_device(Config);
				}
				count++;
			}

			Console.WriteLine (count);
			CheckError(result, "Could not initialize device.");
			// After the last failed attempt the device is already closed.
			if (result == -1) {
				Alive = false;
				return;
			}
			result = start_capturing(Config);
			if(result == -1)
			{
				// If capture will not start, Play releases the device and calls itself at half
				// size. For example, 1280x720 goes to 640x360, then 320x180, then 160x90. It gives
				// up once the halved width falls below 160.
				camW = camW/2;
				camH = camH/2;
				uninit_device(Config);
				close_device(Config);
				if(camW < 160)
				{
					CheckError(result, "Could not start capturing from device.");
					Alive = false;
					return;
				}
				Play(camW, camH);
				return;
			}
			QtInterface.QOpenEyeSIGHT();

			Thread worker = new Thread(delegate() {
				while (this.Alive) {
					try {
						if (!IsPaused) {
							lock (Lock) {
								YuvPointer = read_frame(Config);
								if (YuvPointer.ToInt64() == -1) {
									CheckError(-1, "Capturing from EyeSIGHT failed!");
								}
								if (YuvPointer != IntPtr.Zero) {
									if (RgbPointer != IntPtr.Zero) {
										QtInterface.QDisposeByteArray(RgbPointer);
									}
									RgbPointer = YUV422toRGB888(Width, Height, YuvPointer);
									if (RgbPointer != IntPtr.Zero) {
										QtInterface.QStreamToEyeSIGHT(RgbPointer, Width, Height);
									}
								}
							}
							// The sleep is outside the lock, so MakeSnapshot can take it between
							// frames.
							Thread.Sleep (30);
						} else {
							Thread.Sleep(300);
						}
					} catch (Exception e) {
						Console.WriteLine (e.Message);
						// An exception ends the loop by clearing Alive, so the teardown below
						// still runs.
						Stop ();
					}
				}
				
				// Teardown runs on the worker, so the device closes some time after Stop returns.
				// Uninit and close happen only when stop_capturing does not return -1.
				result = stop_capturing(Config);
				if(result != -1)
				{
					uninit_device(Config);
					close_device(Config);
				}
			});
			worker.Name = "Grabbing Thread";
			worker.Start();
		}
		
		public void Stop()
		{
			Alive = false;
			// Clearing the pause makes the next Play start a new session instead of resuming.
			IsPaused = false;
		}
		
		public void Pause()
		{
			this.IsPaused = true;
		}
		
		/// <summary>
		/// Only -1 counts as a failure, and any other result is ignored.
		/// </summary>
		private void CheckError(int result, string msg)
		{	
			if(result == -1)
			{
				QtInterface.Instance.ShowMessageBox("Could not start EyeSIGHT document camera: " + msg, false);
			}
		}
	}
}
